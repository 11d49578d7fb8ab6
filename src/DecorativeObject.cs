/*
 * An object sitting on a boundary shape that a cut segment can slice and that can be kicked off in
 * pieces. Init caches the ShatterTool, MeshFilter and MeshRenderer of the first part. Slice uses
 * them to split the mesh by planes, keeping one hull in place and spawning the other as a separate
 * GameObject. Kick runs at most once per object, detaching it and launching the root and each
 * further part with rigidbody impulses and a Remover.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using miraTo;
using DecorativeObjectStatus = ObstacleStatus;

public class DecorativeObject : ObjectOnShape
{
    public float radius = 0.1f;
    
    DecorativeObjectStatus _status;
    public DecorativeObjectStatus status
    {
        get { return _status; }
    }

    ShatterTool shatter;

    MeshFilter meshFilter;
    MeshRenderer meshRenderer;

    public ObjectOnShape Init(GameController controller, BoundaryShape shape, Transform parent,
                                             Vector2 position, Quaternion rotation)
    {
        base.Init(controller, shape, parent, position, rotation, false);
        
        // Assumes the base Init has filled _parts and that its first element carries these
        // components.
        shatter = _parts[0].GetComponent<ShatterTool>();

        meshFilter = _parts[0].GetComponent<MeshFilter>();
        meshRenderer = _parts[0].GetComponent<MeshRenderer>();
        
        return this;
    }

    public bool CollidesSegment(Vector2 point1, Vector2 point2)
    {
        // The hit test treats the object as a circle of the given radius around its world
        // position.
        return Math.CircleCollidesSegment(transform.position, radius, point1, point2);
    }

    public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, out GameObject removedShape)
    {
        removedShape = null;

        bool collides = CollidesSegment(point1, point2);

        if (collides)
        {
            IList<IHull> results;
            shatter.Split(slicePlanes, out results);

            // With fewer than two hulls the mesh stays as it was and removedShape stays null, yet
            // the method still returns true because the segment crossed the circle.
            if (results.Count > 1)
            {
                // The first hull stays on this object and becomes the tool's new hull, so a later
                // slice splits the reduced mesh; the second goes to a new object that copies this
                // transform and shares this renderer's materials.
                IHull remainingHull = results[0];
                IHull removedHull = results[1];
                        
                Mesh mesh1 = remainingHull.GetMesh();
                Mesh mesh2 = removedHull.GetMesh();
                
                this.meshFilter.sharedMesh = mesh1;
                shatter.SetNewHull(remainingHull);

                removedShape = new GameObject("Decorative_Removed");
                removedShape.layer = gameObject.layer;
                
                Transform cutSideTransform = removedShape.transform;
                cutSideTransform.position = transform.position;
                cutSideTransform.localScale = transform.localScale;
                cutSideTransform.localRotation = transform.localRotation;
                
                MeshFilter meshFilter = removedShape.AddComponent<MeshFilter>();
                meshFilter.sharedMesh = mesh2;
                
                MeshRenderer meshRenderer = removedShape.AddComponent<MeshRenderer>();
                meshRenderer.sharedMaterials = this.meshRenderer.sharedMaterials;
            }
        }

        return collides;
    }

    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        if (_status != DecorativeObjectStatus.Normal)
            return;

        _status = DecorativeObjectStatus.Kicked;

        Detach();
        // Turning the component off stops its per-frame callbacks once the object has left the
        // shape.
        enabled = false;

        if (shadow != null)
            shadow.SetActive(false);

        GameObject part = null;
        GameObject currentGo = null;
        Vector3 partForce, partTorque;

        for (int i = 0; i < parts.Length; i++)
        {
            part = parts[i];
            // Index 0 moves this object itself with the unchanged impulse; every other part is
            // unparented and pushed with force and torque each scaled by its own random factor
            // between 1 and 1.25, e.g. 1.1 turns a force of 10 into 11.
            if (i > 0) 
            {
                currentGo = part;
                partForce = force * UnityEngine.Random.Range(1, 1.25f);
                partTorque = torque * UnityEngine.Random.Range(1, 1.25f);
            }
            else
            {
                currentGo = gameObject;
                partForce = force;
                partTorque = torque;
            }
            
            currentGo.transform.parent = null;

            Rigidbody rigidbody = currentGo.GetComponent<Rigidbody>();
            if (rigidbody == null)
                rigidbody = currentGo.AddComponent<Rigidbody>();

            rigidbody.AddForce(partForce, ForceMode.Impulse);
            rigidbody.AddTorque(partTorque, ForceMode.Impulse);

            // Every launched object, the root included, gets its own Remover pointed at its part.
            Remover remover = currentGo.AddComponent<Remover>();
            remover.model = part;
        }
    }

    public void Detach()
    {
        if (_boundaryShape != null)
            _boundaryShape.DetachObject(this);
    }
}
