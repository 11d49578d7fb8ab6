using UnityEngine;

// Sits on the doom star's explosion effect: at the blast it lets the star burn into its children,
// then removes the effect.
public class DoomStarExplosionHelper : MonoBehaviour
{
	[System.NonSerialized] public DoomStar star;

	public float burnTime = 0.3f;
	public float lifeTime = 2f;

	private void Start()
	{
		Invoke("BurnStars", burnTime);
		Destroy(gameObject, lifeTime);
	}

	private void BurnStars()
	{
		if (star)
			star.BurnStars();
	}
}
