using UnityEngine;

// Base of what a star carries (the ice block of a frozen star): it follows the star until detached.
public class StarAddOn : MonoBehaviour
{
	[System.NonSerialized] public Star star;

	public void Init(Star aStar)
	{
		star = aStar;
	}

	// The star has left the board (kicked or exploded) while carrying this.
	public virtual void OnStarDetached()
	{
	}

	public virtual void Detach()
	{
		transform.parent = null;
	}
}
