/*
 * The piece cut away from a boundary shape, turned into a physics object. Init places it as a
 * sibling with the parent's local transform, builds its mesh, and adds a collider and a rigidbody.
 * It then gives the mesh child a ShapeRemover that is handed this root object. While a Buddha
 * bonus is active, or when one is used, its materials are swapped once for transparent copies and
 * faded to half alpha. EnableCollider switches the collider and can restore the opposite state
 * after a delay that ignores time scale.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;
using System.Collections;
using Holoville.HOTween;
using Ixtefen;
using System;

public class RemovedShape : DynamicShape
{
    private GameController gameController;
    private BoundaryShape boundaryShape;

    Rigidbody _rigidbody;
    public Rigidbody rigidbody { get { return _rigidbody; } }

    bool usesTransparentMaterials;

    const float buddhaAlpha = 0.5f;

    public RemovedShape Init(GameController controller, ShapePoint[] points, BoundaryShape parentShape,
                             MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator, ShapeColliderType shapeCollider)
    {
        gameController = controller;
        boundaryShape = parentShape;

        gameObject.layer = parentShape.gameObject.layer;

        Transform shapeTransform = parentShape.transform;
        transform.parent = shapeTransform.parent;

        transform.localPosition = shapeTransform.localPosition;
        transform.localScale = shapeTransform.localScale;
        transform.localRotation = shapeTransform.localRotation;

        Init(points, parentShape.shapeMaterials, meshSettings, mainMeshCreator);

        // Needs the mesh built by the Init call above, because the collider is made from it.
        AddCollider(shapeCollider, _meshFilter.sharedMesh);

        _rigidbody = gameObject.AddComponent<Rigidbody>();

        // The remover sits on the mesh child but is handed the root object.
        ShapeRemover remover = _shape.AddComponent<ShapeRemover>();
        remover.gameObjectWillDestroy = gameObject;

		if (controller.powerUpController.activeBonus == BonusType.Buddha)
		{
			ChangeAlpha(buddhaAlpha, 0.25f);
		}
        return this;
    }

    public void EnableCollider(bool enable, float duration)
    {
        _currentShapeCollider.enabled = enable;

        // A positive duration schedules the opposite state; e.g. EnableCollider(false, 1) turns
        // the collider off now and back on one unscaled second later. Zero or less leaves the new
        // state in place.
        if (duration > 0)
            StartCoroutine(EnableColliderWithDelay(!enable, duration));
    }

    IEnumerator EnableColliderWithDelay(bool enable, float delay)
    {
        // Waits in real time, so pauses or slow motion through timeScale do not stretch the delay.
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        _currentShapeCollider.enabled = enable;
    }

    #region Bonuses handle
    void OnBonusUsed(Bonus bonus)
    {
        if (bonus.type == BonusType.Buddha)
        {
            ChangeAlpha(buddhaAlpha, 0.25f);
        }
    }
    #endregion

    #region Changing Alpha
    void ChangeAlpha(float alpha, float time = 0)
    {
        // Swaps to transparent materials first, then tweens only the alpha of each material's
        // current color to the target over time seconds.
        ChangeMaterialsToTransparent();

		Material[] mats = _shape.GetComponent<Renderer>().materials;
        for (int i = 0; i < mats.Length; i++)
        {
            Material mat = mats[i];
            Color color = mat.color;
            color.a = alpha;
            HOTween.To(mat, time, new TweenParms().Prop("color", color));
        }
    }

    void ChangeMaterialsToTransparent()
    {
        // The flag makes the swap happen once, so a later bonus only tweens the alpha again.
        if (usesTransparentMaterials)
            return;

        Renderer meshRenderer = _shape.GetComponent<Renderer>();
        AssetManager assets = gameController.assetManager;

        Material[] oldMaterials = meshRenderer.materials;
        ShapeSettingsData shapeSettings = DataManager.Instance.GetShapeSettings(boundaryShape.stageData.shape.presetId);
        Material topMaterial = assets.GetMaterial(shapeSettings.materialName + "-Transparent");
        Material bothMaterial = assets.GetMaterial(shapeSettings.insideMaterialName + "-Transparent");
        
        // Slots 0 and 2 get copies of the shape's transparent top material and slot 1 a copy of
        // its transparent inside material, each keeping the old slot's texture.
        int len = oldMaterials.Length;
        Material[] newMaterials = new Material[len];

        if(len > 0)
        {
            // Instantiate gives this piece its own material copies, so fading them leaves the
            // shared assets unchanged.
            newMaterials[0] = UnityEngine.Object.Instantiate(topMaterial);
            newMaterials[0].mainTexture = oldMaterials[0].mainTexture;
        }
        if(len > 1)
        {
            newMaterials[1] = UnityEngine.Object.Instantiate(bothMaterial);
            newMaterials[1].mainTexture = oldMaterials[1].mainTexture;
        }
        if(len > 2)
        {
            newMaterials[2] = UnityEngine.Object.Instantiate(topMaterial);
            newMaterials[2].mainTexture = oldMaterials[2].mainTexture;
        }
        
		meshRenderer.materials = newMaterials;

        usesTransparentMaterials = true;
    }
    #endregion

    #region Event handling
    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled piece does not react to bonuses.
        EventManager.OnBonusUsed += OnBonusUsed;
    }
    void OnDisable()
    {
        EventManager.OnBonusUsed -= OnBonusUsed;
    }
    #endregion
}
