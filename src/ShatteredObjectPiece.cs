/*
 * Reacts to a split that produced new objects: it first passes the whole array to
 * onObjectsCreated, then gives each parentless piece a Rigidbody, a collider and a Remover wired
 * to onObjectDestroyed. It then pushes each such piece with an impulse, alternating the x
 * direction from piece to piece.
 */
using System;
using UnityEngine;

public class ShatteredObjectPiece : MonoBehaviour
{
    public delegate void ActionDelegate(GameObject[] objs);

    public ActionDelegate onObjectsCreated;
    public Remover.ActionDelegate onObjectDestroyed;

    public Vector3 force = new Vector3(-2, 1.5f, 1);

    public Vector3 torque = new Vector3(0, 0, 15);

    public void PreSplit(Plane[] planes)
    {
    }

    public void PostSplit(GameObject[] newGameObjects)
    {
        if (onObjectsCreated != null)
        {
            onObjectsCreated(newGameObjects);
        }

        // The integer Range excludes its maximum, so this picks 0 or 1, giving a random starting
        // side of +1 or -1.
        int pushDir = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;

        foreach (GameObject piece in newGameObjects)
        {
            // Only root pieces get physics.
            if (piece.transform.parent == null)
            {
                Rigidbody rigidbody = piece.GetComponent<Rigidbody>();
                if (rigidbody == null)
                {
                    rigidbody = piece.AddComponent<Rigidbody>();
                }

                if (piece.GetComponent<Collider>() == null)
                {
                    piece.AddComponent<BoxCollider>();
                }

                Remover remover = piece.AddComponent<Remover>();
                remover.onDestroyed = this.onObjectDestroyed;

                //force, each piece from the set one
                Vector3 force = this.force;
                // Only x and y are jittered, so the default x of -2 ends between -1.6 and -2.4; z
                // stays as set.
                force.x *= UnityEngine.Random.Range(0.8f, 1.2f);
                force.y *= UnityEngine.Random.Range(0.8f, 1.2f);
                force.x *= pushDir;
                // Flipping the sign here makes consecutive root pieces fly to opposite sides.
                pushDir *= -1;

                rigidbody.AddForce(force, ForceMode.Impulse);
                rigidbody.AddTorque(torque, ForceMode.Impulse);
            }
        }
    }
}
