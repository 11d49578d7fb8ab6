using UnityEngine;

// A piece cut off the slice bar: it falls away under its impulse and is gone after a while.
public class RemovedSliceBar : MonoBehaviour
{
	private const float lifeTime = 2f;

	private Rigidbody _rigidbody;
	public Rigidbody rigidbody { get { return _rigidbody; } }

	public void Init(Mesh mesh, Material material)
	{
		gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
		_rigidbody = gameObject.AddComponent<Rigidbody>();

		Destroy(gameObject, lifeTime);
	}
}
