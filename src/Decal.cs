/*
 * A component on a boundary shape that can be knocked off once: Kick moves it from Normal to
 * Kicked, frees it from its parent and shape, adds a Remover and a rigidbody, and applies impulse
 * force and torque.
 */
using UnityEngine;
using DecalStatus = ObstacleStatus;

public class Decal : MonoBehaviour
{
    [System.NonSerialized]
    public BoundaryShape boundaryShape;
    
    new Rigidbody rigidbody;

    DecalStatus _status;
    public DecalStatus status
    {
        get { return _status; }
    }

    public virtual bool CollidesSegment(Vector2 point1, Vector2 point2)
    {
        // The base version never reports a hit; subclasses override it.
        return false;
    }

    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        // Any status other than Normal ignores the kick, so a decal is kicked at most once.
        if (_status != DecalStatus.Normal)
            return;
            
        _status = DecalStatus.Kicked;

        transform.parent = null;
        
        Detach();

        gameObject.AddComponent<Remover>();

        if (rigidbody == null)
            rigidbody = gameObject.AddComponent<Rigidbody>();

        rigidbody.AddForce(force, ForceMode.Impulse);
        rigidbody.AddTorque(torque, ForceMode.Impulse);
    }

    public void Detach()
    {
        if (boundaryShape != null)
            boundaryShape.DetachObject(this);
    }
}
