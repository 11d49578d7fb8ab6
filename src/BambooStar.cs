/*
 * Breaks a sliced bamboo star apart. After the base Star slice, the rope and the star ShatterTools
 * are each cut once at the star's world position, and their pieces get half the slice force and
 * torque. The star is then removed from the game controller, and a slash sound and a light haptic
 * pulse play.
 */
using System;
using UnityEngine;

public class BambooStar : Star {
	// Linked Objects
	[Header("Bamboo Star Settings")]
	[SerializeField] private ShatterTool shatter;
    [SerializeField] private ShatterTool ropeShatter;

	// Sounds
	[Header("Bamboo Star Sounds")]
	[SerializeField] private AudioClip soundSlash;

	// Internal variables
	[NonSerialized]
	public bool touched;
    /// <summary>
    /// Every BambooStar shares this value, so a blade slicing several at once plays the slash sound
    /// at most once per 0.1 s.
    /// </summary>
    private static float lastSlashSoundPlayTime = 0;

	// Properties
	public override float radiusForSlice {
		get {
			// A slice registers within 75% of the radius, e.g. a radius of 1 gives 0.75.
			return _radius * 0.75f;
		}
	}

	// Runtime methods
    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.Bamboo;
    }

    // Star methods
    public override void Slice(Plane[] slicePlane, Vector3 baseSliceForce, Vector3 baseSliceTorque)
    {
        base.Slice(slicePlane, baseSliceForce, baseSliceTorque);

        // Transforming the local origin gives the star's world position, which both shatters use.
        Vector3 shatterPosition = transform.localToWorldMatrix.MultiplyPoint(Vector3.zero);

        Vector3 force = baseSliceForce * 0.5f;
        Vector3 torque = baseSliceTorque * 0.5f;

        var s = ropeShatter.gameObject.AddComponent<ShatteredObjectPiece>();
		s.force = force;
		s.torque = torque;

        ropeShatter.Cuts = 1;
        ropeShatter.Shatter(shatterPosition);


        s = shatter.gameObject.AddComponent<ShatteredObjectPiece>();
		s.force = force;
		s.torque = torque;

        shatter.Cuts = 1;
        shatter.Shatter(shatterPosition);

        _gameController.RemoveStar(this);

        var time = Time.time;
        if (time - lastSlashSoundPlayTime > 0.1f) {
            _soundManager.Play(soundSlash);
            lastSlashSoundPlayTime = time;
        }

		HapticFeedback.Impact(HapticFeedback.ImpactType.Light);
    }
}
