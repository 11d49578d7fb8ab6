/*
 * A temporary copy of a boundary shape that slides into place and then removes itself. Init places
 * it as a sibling with the parent's local transform and builds its mesh from the given
 * MeshCreator. StartAnimation tweens it in from a start position; when the tween ends, it sends
 * the stored method name to the boundary shape and destroys this object. A game reset also
 * destroys it, and destruction kills any running tween.
 */
using UnityEngine;
using miraTo;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Ixtefen;

public class RegeneratedShape : DynamicShape
{
    private BoundaryShape boundaryShape;
    private string completeFunctionName;

    public RegeneratedShape Init(ShapePoint[] points, BoundaryShape parent, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator)
    {
        boundaryShape = parent;

        gameObject.layer = parent.gameObject.layer;

        Transform shapeTransform = parent.transform;
        
        transform.parent = shapeTransform.parent;

        transform.localPosition = shapeTransform.localPosition;
        transform.localScale = shapeTransform.localScale;
        transform.localRotation = shapeTransform.localRotation;
        
        Init(points, parent.shapeMaterials, meshSettings, mainMeshCreator);

        return this;
    }

    public void StartAnimation(Vector3 startPosition, string onCompleteFunc)
    {
        completeFunctionName = onCompleteFunc;

		// From animates from startPosition back to the current position over 0.125 seconds.
		HOTween.From(transform, 0.125f, new TweenParms().Prop("position", startPosition)
			.Ease(EaseType.EaseInQuad).OnComplete(OnAnimDidFinish));
    }

    void OnAnimDidFinish()
    {
		// SendMessage calls the named method on the boundary shape's components.
		boundaryShape.SendMessage(completeFunctionName);

        DestroyGameObject();
    }

    void DestroyGameObject()
    {
        Destroy(gameObject);
    }

    //destropying object before animation will end
    void KillAnimation()
    {
        HOTween.Kill(transform);
    }

    #region Event handling
    void OnEnable()
    {
        RegisterEvents();
    }
    void OnDisable()
    {
        UnregisterEvents();
    }
    void OnDestroy()
    {
        // Stopping the tween here keeps OnAnimDidFinish from firing for an object that is already
        // gone.
        KillAnimation();
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        EventManager.OnGameReset += DestroyGameObject;
    }
    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameReset -= DestroyGameObject;
    }
    #endregion
}
