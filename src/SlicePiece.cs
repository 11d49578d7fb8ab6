/*
 * Prepares the pieces left after a split so they fall: PostSplit handles each new object that has
 * no parent. It adds Remover to that object and makes sure it has a Rigidbody and a Collider,
 * adding a BoxCollider if none exists. It then applies impulse force and torque, either the fixed
 * vectors or, once the Enable methods were called, random values per axis. PreSplit does nothing.
 */
using UnityEngine;

public class SlicePiece : MonoBehaviour
{
	/// <summary>
	/// Random mode stays off until an Enable method is called; force and torque then act as the
	/// lower bounds.
	/// </summary>
	private bool addRandomForce = false;
	private bool addRandomTorque = false;
	private Vector3 maxForce;
	private Vector3 maxTorque;

	public Vector3 force = Vector3.zero;
	public Vector3 torque = Vector3.zero;

	public void EnableRandomForce(Vector3 aMaxForce)
	{
		addRandomForce = true;
		maxForce = aMaxForce;
	}
	
	public void EnableRandomTorque(Vector3 aMaxTorque)
	{
		addRandomTorque = true;
		maxTorque = aMaxTorque;
	}

	public void PreSplit(Plane[] planes)
	{
	}

	public void PostSplit(GameObject[] newGameObjects)
	{
		foreach (GameObject newGo in newGameObjects)
		{
			if (newGo.transform.parent == null)
			{
				newGo.AddComponent<Remover>();

				Rigidbody rb = newGo.GetComponent<Rigidbody>();
				if (rb == null)
				{
					rb = newGo.AddComponent<Rigidbody>();
				}

				if (newGo.GetComponent<Collider>() == null)
				{
					newGo.AddComponent<BoxCollider>();
				}
				
				// A zero vector skips the impulse even in random mode. Otherwise each random axis
				// lies between force and maxForce; e.g. force.y 1 and maxForce.y 3 gives a y
				// impulse between 1 and 3.
				if (force.x != 0 || force.y != 0 || force.z != 0)
				{
					if (addRandomForce)
					{
						rb.AddForce(new Vector3(Random.Range(force.x, maxForce.x), Random.Range(force.y, maxForce.y), Random.Range(force.z, maxForce.z)), ForceMode.Impulse);
					}
					else
					{
						rb.AddForce(force, ForceMode.Impulse);
					}
				}

				if (torque.x != 0 || torque.y != 0 || torque.z != 0)
				{
					if (addRandomTorque)
					{
						rb.AddTorque(new Vector3(Random.Range(torque.x, maxTorque.x), Random.Range(torque.y, maxTorque.y), Random.Range(torque.z, maxTorque.z)), ForceMode.Impulse);
					}
					else
					{
						rb.AddTorque(torque, ForceMode.Impulse);
					}
				}
			}
		}
	}
}
