// Put on the model of a piece cut off a shape: destroys gameObjectWillDestroy once the model has fallen below
// the screen or behind the camera, or when the game is reset.
using UnityEngine;

public class ShapeRemover : MonoBehaviour
{
    public GameObject gameObjectWillDestroy;

    private Renderer _renderer;
    private Camera _camera;

    private void Start()
    {
        _camera = GameController.cameraPerspective ? GameController.cameraPerspective : Camera.main;
        _renderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        if (_camera == null || _renderer == null)
            return;

        Bounds bounds = _renderer.bounds;
        Vector3 top = new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
        if (_camera.WorldToScreenPoint(top).y < 0f || top.z <= _camera.transform.position.z)
            DestroyGameObject();
    }

    private void DestroyGameObject()
    {
        Destroy(gameObjectWillDestroy != null ? gameObjectWillDestroy : gameObject);
    }

    private void OnEnable()
    {
        EventManager.OnGameReset += DestroyGameObject;
    }

    private void OnDisable()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }

    private void OnDestroy()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }
}
