using UnityEngine;
using Holoville.HOTween;

// The glow left where the slice bar changed: it fades out, then removes itself.
public class RemovedSliceBarGlow : MonoBehaviour
{
	private const float fadeTime = 0.5f;

	private Renderer _renderer;
	public Renderer renderer { get { return _renderer; } }

	public void Init(Mesh mesh, Material material)
	{
		gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		_renderer = gameObject.AddComponent<MeshRenderer>();
		_renderer.material = material;

		Material mat = _renderer.material;
		Color color = mat.color;
		color.a = 0f;
		HOTween.To(mat, fadeTime, new TweenParms().Prop("color", color).OnComplete(OnFadeDidFinish));
	}

	private void OnFadeDidFinish()
	{
		Destroy(gameObject);
	}
}
