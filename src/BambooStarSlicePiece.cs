/*
 * Handles a slice by giving each new top-level piece a rigidbody and a box collider where missing,
 * plus a Remover, then an impulse of force and spin. The x and y force are randomly scaled between
 * 0.8 and 1.2. PreSplit does nothing.
 */
using UnityEngine;

public class BambooStarSlicePiece : MonoBehaviour {

	public Vector3 force = new Vector3(-2,1.5f,1);
	public Vector3 torque = new Vector3(0,0,15);



	public void PreSplit (Plane[] planes) {
	}
	
	public void PostSplit (GameObject[] newGameObjects) {


		int forceSign = (Random.Range(0,2) == 0) ? 1 : -1;


		foreach (GameObject g in newGameObjects) {
			// Don't do anything for the original GameObject
			if (g.transform.parent != null) {
				continue;
			}

			Rigidbody r = g.GetComponent<Rigidbody>();


			// Every child without a rigidbody needs colliders and rigidbodies added
			if( r == null ) {
				r = g.AddComponent<Rigidbody>();
			}

			if (g.GetComponent<Collider>() == null ) {
				g.AddComponent<BoxCollider>();
			}

			g.AddComponent<Remover>();
			
			// Each piece starts from the set force
			Vector3 force = this.force;
			force.x *= Random.Range(0.8f, 1.2f);
			force.y *= Random.Range(0.8f, 1.2f);
			
			// Pieces alternate sides: if forceSign starts at 1, the first piece is pushed along
			// the set force's x and the next against it.
			force.x *= forceSign;
			forceSign *= -1;
			
			
			r.AddForce( force, ForceMode.Impulse );
			r.AddTorque( torque, ForceMode.Impulse );
		}
	}
}
