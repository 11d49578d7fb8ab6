/*
 * Destroys its object once the camera has seen it and it has left view, or whenever EventManager
 * raises game reset, and calls onDestroyed first. When a model is set, the check runs from the
 * start and uses the model's renderer. In each frame of the check it tests the point one renderer
 * height above the object. It destroys the object if that point has dropped below the bottom of
 * the screen or is at or behind the camera's depth.
 */
using System;
using UnityEngine;

public class Remover : MonoBehaviour
{
    public delegate void ActionDelegate(GameObject obj);

    public GameObject model;
    private new Renderer renderer;

    private Camera cam;

    private Vector3 position;

    private bool hasBecomeVisible;

    private bool checkPosition;

    public ActionDelegate onDestroyed;

    private void Start()
    {
        // Uses GameController.cameraPerspective when present, otherwise the main camera.
        this.cam = (!GameController.cameraPerspective) ? Camera.main : GameController.cameraPerspective;
        if (this.model == null)
        {
            this.renderer = base.GetComponent<Renderer>();
        }
        else
        {
            this.renderer = this.model.GetComponent<Renderer>();
            this.checkPosition = true;
        }
        if (this.renderer == null)
        {
            Debug.LogWarning("Remover: Renderer not found!");
        }
    }

    private void Update()
    {
        if (this.checkPosition)
        {
            this.position = base.transform.position;
            this.position.y = this.position.y + this.renderer.bounds.size.y;
            if (this.cam.WorldToScreenPoint(this.position).y < 0f || this.position.z <= this.cam.transform.position.z)
            {
                this.DestroyGameObject();
            }
        }
    }

    private void OnBecameVisible()
    {
        this.hasBecomeVisible = true;
    }

    private void OnBecameInvisible()
    {
        if (this.hasBecomeVisible)
        {
            this.checkPosition = true;
        }
    }

    private void DestroyGameObject()
    {
        if (this.onDestroyed != null)
        {
            this.onDestroyed(base.gameObject);
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void OnEnable()
    {
        EventManager.OnGameReset += DestroyGameObject;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }
}
