/*
 * Kick turns a cut-off piece into a physics body: it adds a Remover for its model, a collider of
 * the chosen type, and a Rigidbody hit with impulse force and torque.
 */
using UnityEngine;
using miraTo;
using Ixtefen;

public class RemovedObstacle : DynamicShape
{
    public ShapeColliderType shapeColliderType = ShapeColliderType.MeshCollider;

    public void Kick(Vector3 force, Vector3 torque)
    {
        var r = gameObject.AddComponent<Remover>();
        r.model = _shape;

        AddCollider(shapeColliderType, shapeColliderType == ShapeColliderType.MeshCollider ? _meshFilter.mesh : null);
        var rB = gameObject.AddComponent<Rigidbody>();
        rB.AddForce(force, ForceMode.Impulse);
        rB.AddTorque(torque, ForceMode.Impulse);
    }
}
