/*
 * Draws a horizontal bar as one four-corner quad mesh and moves its right edge to show a remaining
 * percentage. Init must run first: it chooses one of two texture, material and size sets by which
 * preset width is closest, scales the object and builds the full quad. SetPercentage then compares
 * the new value with the stored one. A drop cuts off the right strip as a separate object that is
 * pushed by physics and gets a glow copy. A rise widens the bar and adds a glow strip over the new
 * part. Reset tweens the bar back to full, and a looping background glow warns when little is
 * left.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Ixtefen;

#pragma warning disable 618

public class SliceBar : MonoBehaviour
{
	/// <summary>
	/// Counts pieces cut off since the last Reset; it is only used to give the spawned objects
	/// distinct names.
	/// </summary>
	private int removedSliceBarCount = 0;
	
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	
	private MeshBuilder meshBuilder;
	private MeshBuilder meshBuilderRemoved;
	
	protected Vector2 _size = Vector2.zero;
	public Vector2 size { get { return _size; } }
	
	/// <summary>
	/// Fractions of the texture width kept at the bar's left end. The last-slash value is used when
	/// the percentage reaches 0; both are set in Init.
	/// </summary>
	private float _barOffset;
	private float _barOffsetForLastSlash;
	
	protected Vector2 textureSize;
	
	protected float currentPercentage = 1f;
	
	protected RemovedSliceBar lastRemovedPiece;
	private Material glowMaterial;
	
	/// <summary>
	/// Corners in the order lower-left, upper-left, upper-right, lower-right. After Init only
	/// indices 2 and 3, the right edge, are moved.
	/// </summary>
	protected Vector3[] points;
	private Vector2[] uv;
	private Vector3 center;
	private Vector2 pivot = new Vector2(0.5f, 0.5f);
	
	private SoundManager soundManager;
	
	/// <summary>
	/// Public so HOTween can drive it by the name "_percentAnim" in Reset; renaming the field
	/// breaks that tween.
	/// </summary>
	[NonSerialized]
	public float _percentAnim = 0f;
	
	public float sliceOffsetMinX = 0.05f;
	public float sliceOffsetMaxX = 0.1f;
	public Vector3 sliceForceMin = new Vector3(0.25f, 2.5f, -0.5f);
	public Vector3 sliceForceMax = new Vector3(2.50f, 5.0f, -1.25f);
	public Vector3 sliceTorqueMin = new Vector3(0.00f, 0.00f, -15f);
	public Vector3 sliceTorqueMax = new Vector3(0.00f, 0.00f, 15f);
	
	/// <summary>
	/// Reference sizes of the two bar textures; Init picks whichever width lies closer to the
	/// requested width.
	/// </summary>
	private Vector2 textureSize_iPhone = new Vector2(5.89f, 0.28f);
	private Vector2 textureSize_iPad = new Vector2(6.82f, 0.28f);
	
	public GameObject bar;
	public GameObject bg;
	public GameObject bgGlow;
	public Sprite bgSprite_iPhone;
	public Sprite bgSprite_iPad;
	public Material barMaterial_iPhone;
	public Material barMaterial_iPad;
	public Material glowMaterial_iPhone;
	public Material glowMaterial_iPad;
	
	public float barOffsetInWorldPoint;
	public float lastSlashBarOffsetInWorldPoint = 0f;
	
	public AudioClip percentageNoticeSound;
	
	protected virtual void Awake()
	{
		meshFilter = bar.GetComponent<MeshFilter>();
		meshRenderer = bar.GetComponent<MeshRenderer>();
		
		meshBuilder = new MeshBuilder();
		meshBuilderRemoved = new MeshBuilder();
	}

	protected virtual void Start()
	{
		soundManager = SoundManager.Instance;
	}
	
	public virtual void Init(float width)
	{
		Sprite bgSprite = null;
		Material barMaterial = null;
		
		// Example: width 6.0 is 0.11 from 5.89 and 0.82 from 6.82, so the iPhone set is chosen; an
		// exact tie goes to the iPad set.
		if(Mathf.Abs(width - textureSize_iPhone.x) < Mathf.Abs(width - textureSize_iPad.x))	// iPhone
		{
			bgSprite = bgSprite_iPhone;
			barMaterial = barMaterial_iPhone;
			
			textureSize = textureSize_iPhone;
			glowMaterial = glowMaterial_iPhone;
			
			_barOffset = barOffsetInWorldPoint;
			_barOffsetForLastSlash = lastSlashBarOffsetInWorldPoint;
		}
		else	// iPad
		{
			bgSprite = bgSprite_iPad;
			barMaterial = barMaterial_iPad;
			textureSize = textureSize_iPad;
			glowMaterial = glowMaterial_iPad;
			
			// On the iPad set both offsets are scaled by 5.89/6.82, about 0.864, relative to the
			// inspector values.
			_barOffset = textureSize_iPhone.x / textureSize_iPad.x * barOffsetInWorldPoint;
			_barOffsetForLastSlash = textureSize_iPhone.x / textureSize_iPad.x * lastSlashBarOffsetInWorldPoint;
		}
		
		bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
		bar.GetComponent<MeshRenderer>().material = barMaterial;
		
		// A scale within 5% of 1 is snapped to 1 and the transform is left untouched; otherwise
		// the object is stretched on x only, and positive offsets are divided by the scale.
		float scale = width / bgSprite.bounds.size.x;
		
		if (Mathf.Abs(1f - scale) <= 0.05f)
		{
			scale = 1f;
		}
		else
		{
			transform.localScale = new Vector3(scale, 1f, 1f);
		}

		if (Mathf.Abs(bgSprite.bounds.size.x - textureSize_iPhone.x) > 0.05f)
		{
			bgGlow.transform.localScale = new Vector3(3 * (bgSprite.bounds.size.x / textureSize_iPhone.x) - 0.05f, 3f, 1f);
		}
		
		_size = (Vector2)bgSprite.bounds.size * scale;

		if (_barOffset > 0f) _barOffset /= scale;
		if (_barOffsetForLastSlash > 0f) _barOffsetForLastSlash /= scale;

		// With pivot (0.5, 0.5) this puts the lower-left corner at minus half the texture size, so
		// the quad is centered on the local origin. The +0.5 in every uv.x formula below relies on
		// that.
		center = new Vector3(-textureSize.x * pivot.x, -textureSize.y * pivot.x, 0f);
		
		points = new Vector3[4];
		points[0] = center;
		points[1] = new Vector3(center.x, center.y + textureSize.y, 0f);
		points[2] = new Vector3(center.x + textureSize.x, center.y + textureSize.y, 0f);
		points[3] = new Vector3(center.x + textureSize.x, center.y, 0f);
		
		uv = new Vector2[]{Vector2.zero, new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f)};
		
		UpdateShape(meshBuilder);
		
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}
	
	/// <summary>
	/// Negative input is clamped to 0, and an exactly equal value does nothing, so repeated calls
	/// spawn no extra pieces. A drop goes to CreateSlice and a rise to Enlarge; after that the
	/// stored value and the background glow are updated.
	/// </summary>
	public virtual void SetPercentage(float percentage, float slicePower)
	{
		if (percentage < 0f) percentage = 0f;
		
		if (currentPercentage == percentage) return;
		
		if (currentPercentage > percentage)
		{
			CreateSlice(percentage, slicePower);
		}
		else
		{
			Enlarge(percentage);
		}
		
		currentPercentage = percentage;
		
		CheckGlow(percentage);
	}
	
	protected RemovedSliceBar CreateSlice(float percentage, float slicePower)
	{
		Vector3 leftTop = points[2];
		Vector3 leftBottom = points[3];
		Vector2 leftTopUV = uv[2];
		Vector2 leftBottomUV = uv[3];
		
		// Example with iPhone textures (width 5.89, center.x -2.945) and a barOffset of 0:
		// percentage 0.5 gives leftTopX 0 and uv.x 0.5.
		float barOffset = percentage > 0f ? _barOffset : _barOffsetForLastSlash;
		
		float leftTopX = center.x + textureSize.x * (barOffset + ((1f - barOffset) * percentage));
		// The lower corner sits a random 0.05 to 0.1 left of the upper one, which gives a slanted
		// cut. It is clamped so it cannot pass the previous lower corner or the left offset edge.
		float maxLeftBottomX = leftTopX  - UnityEngine.Random.Range(sliceOffsetMinX, sliceOffsetMaxX);

		float leftBottomX = Mathf.Min(maxLeftBottomX, points[3].x);
		leftBottomX = Mathf.Max(leftBottomX, center.x + textureSize.x * barOffset);
		
		points[2].x = leftTopX;
		points[3].x = leftBottomX;
		
		uv[2].x = leftTopX / textureSize.x + 0.5f;
		uv[3].x = leftBottomX / textureSize.x + 0.5f;
				
		// Reading meshFilter.mesh gives this renderer its own mesh instance, so the shared mesh
		// built in Init is not altered.
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
		
		meshBuilderRemoved.Clear();
		// The removed quad spans from the new right edge to the old corners saved before the
		// points were moved.
		MeshTools.BuildQuad(meshBuilderRemoved, points[3], points[2], leftTop, leftBottom, uv[3], uv[2], leftTopUV, leftBottomUV);
		
		Mesh meshRemoved = meshBuilderRemoved.CreateMesh();
		
		GameObject removedBarGo = new GameObject("RemovedSliceBar_" + removedSliceBarCount);
		
		removedBarGo.layer = gameObject.layer;
		RemovedSliceBar removedBar = removedBarGo.AddComponent<RemovedSliceBar>();
		removedBar.Init(meshRemoved, meshRenderer.material);
		
		Vector3 newPosition = transform.position;
		// Offset 0.1 toward negative z from the bar.
		newPosition.z -= 0.1f;

		Transform removedBarTransform = removedBarGo.transform;
		removedBarTransform.position = newPosition;
		removedBarTransform.localScale = transform.localScale;

		// slicePower is the Lerp factor, which Mathf.Lerp clamps to 0..1. A value of 0 gives the
		// Min vectors and 1 the Max; 0.5 gives halfway, e.g. a y force of 3.75 with the defaults.
		// The obsolete rigidbody shortcut is why warning 618 is disabled.
		removedBar.rigidbody.AddForce(
			new Vector3(Mathf.Lerp(sliceForceMin.x, sliceForceMax.x, slicePower),
			Mathf.Lerp(sliceForceMin.y, sliceForceMax.y, slicePower), 
			Mathf.Lerp(sliceForceMin.z, sliceForceMax.z, slicePower)), ForceMode.Impulse);

		removedBar.rigidbody.AddTorque(
			new Vector3(Mathf.Lerp(sliceTorqueMin.x, sliceTorqueMax.x, slicePower),
			Mathf.Lerp(sliceTorqueMin.y, sliceTorqueMax.y, slicePower), 
			Mathf.Lerp(sliceTorqueMin.z, sliceTorqueMax.z, slicePower)), ForceMode.Impulse);

		// The glow copy reuses the removed mesh but stays at the bar's z and gets no force.
		GameObject glowGo = new GameObject("RemovedSliceBarGlow_" + removedSliceBarCount);
		glowGo.layer = gameObject.layer;
		RemovedSliceBarGlow glowScript = glowGo.AddComponent<RemovedSliceBarGlow>();
		glowScript.Init(meshRemoved, glowMaterial);
		
		Transform glowTransform = glowGo.transform;
		glowTransform.position = transform.position;
		glowTransform.localScale = transform.localScale;
		
		removedSliceBarCount++;
		
		return removedBar;
	}

	protected void Enlarge(float percentage)
	{
		Vector3 leftTop = points[2];
		Vector3 leftBottom = points[3];
		Vector2 leftTopUV = uv[2];
		Vector2 leftBottomUV = uv[3];
		
		// Enlarge always uses _barOffset. At 1 or above, both right corners share one x, so a full
		// bar has a straight edge; below 1 the lower corner gets the same random slant as a cut.
		float leftTopX = center.x + textureSize.x * (_barOffset + ((1f - _barOffset) * percentage));
		float leftBottomX = percentage < 1f ? leftTopX - UnityEngine.Random.Range(sliceOffsetMinX, sliceOffsetMaxX) : leftTopX;
		
		points[2].x = leftTopX;
		points[3].x = leftBottomX;
		
		uv[2].x = leftTopX / textureSize.x + 0.5f;
		uv[3].x = leftBottomX / textureSize.x + 0.5f;
		
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
		
		meshBuilderRemoved.Clear();
		// The glow strip covers the added area, from the old right edge to the new one, and is
		// tinted pale yellow.
		MeshTools.BuildQuad(meshBuilderRemoved, leftBottom, leftTop, points[2], points[3], leftBottomUV, leftTopUV, uv[2], uv[3]);
		
		Mesh meshRemoved = meshBuilderRemoved.CreateMesh();
		
		GameObject glowGo = new GameObject("EnlargedSliceBarGlow");
		glowGo.layer = gameObject.layer;
		RemovedSliceBarGlow glowScript = glowGo.AddComponent<RemovedSliceBarGlow>();
		
		glowScript .Init(meshRemoved, glowMaterial);
		glowScript.renderer.material.color = new Color(1f, 0.988f, 0.666f);

		Transform enlargedBarTransform = glowGo.transform;
		enlargedBarTransform.position = transform.position;
		enlargedBarTransform.localScale = transform.localScale;
	}
	
	private void UpdateShape(MeshBuilder meshBuilder)
	{
		MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
	}
	
	public virtual void Reset()
	{
		if (currentPercentage == 1f) return;
		
		_percentAnim = currentPercentage;
		currentPercentage = 1f;
		removedSliceBarCount = 0;

		// The duration is the missing fraction in seconds with a 0.2 s floor: from 0.3 it takes
		// 0.7 s, and from 0.9 it takes 0.2 s. currentPercentage becomes 1 at once, before the
		// tween ends.
		float time = Mathf.Max(1f - _percentAnim, 0.2f);
		HOTween.To(this, time, new TweenParms().Prop("_percentAnim", 1f).OnUpdate(OnUpdatePercent));
		
		HideGlow(false);
	}
	
	private void OnUpdatePercent()
	{
		// Both right corners get the same x, so the refilling bar has a vertical edge and the
		// slanted cut is not kept.
		float barOffset = _percentAnim > 0f ? _barOffset : _barOffsetForLastSlash;
		float x = center.x + textureSize.x * (barOffset + ((1f - barOffset) * _percentAnim));
		
		points[2].x = x;
		points[3].x = x;

		uv[2].x = x / textureSize.x + 0.5f;
		uv[3].x = x / textureSize.x + 0.5f;
		
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
	}
	
	#region GLOW_EFFECT
	
	protected void CheckGlow(float remainingPercentage)
	{
		// The glow shows only for a remaining share above 0 and up to 0.075; an empty bar hides
		// it.
		if (remainingPercentage <= 0.075f && remainingPercentage > 0f)
		{
			ShowGlow(remainingPercentage);
		}
		else
		{
			HideGlow(true);
		}
	}
	
	private Tweener glowTweener;
	private bool isGlowVisible = false;
	
	private void ShowGlow(float remainingPercentage)
	{
		// The flag keeps repeated calls from stacking tweens or sounds while the glow is already
		// on.
		if (isGlowVisible) return;
		
		isGlowVisible = true;
		
		bgGlow.SetActive(true);
		
		SpriteRenderer bgGlowRenderer = bgGlow.GetComponent<SpriteRenderer>();
		bgGlowRenderer.color = new Color(1f, 1f, 1f, 0.75f);
		// Swings alpha between 0.75 and 0.25 every 0.3 s, looping until HideGlow kills the tween.
		glowTweener = HOTween.To(bgGlowRenderer, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.25f)).Loops(-1, LoopType.Yoyo).UpdateType(UpdateType.Update));
		
		// The notice sound waits 0.3 s using a wait that ignores the time scale.
		StartCoroutine(PlayPercentageNoticeSound(0.3f));
	}
	
	private void HideGlow(bool withAnimation)
	{
		if ( ! isGlowVisible) return;
		
		isGlowVisible = false;
		
		// The animated path fades alpha to 0 over 0.2 s and deactivates the glow in
		// OnGlowFadeAnimFinish. The immediate path kills the tween and deactivates at once.
		if (withAnimation)
		{
			if (glowTweener != null)
			{
				HOTween.Kill(glowTweener);
			}
			
			glowTweener = HOTween.To(bgGlow.GetComponent<SpriteRenderer>(), 0.2f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).OnComplete(OnGlowFadeAnimFinish).UpdateType(UpdateType.Update));
		}
		else
		{
			if (glowTweener != null)
			{
				HOTween.Kill(glowTweener);
				glowTweener = null;
			}
			
			bgGlow.SetActive(false);	
		}
	}
	
	private void OnGlowFadeAnimFinish()
	{
		glowTweener = null;
		
		bgGlow.SetActive(false);
	}
	
	private IEnumerator PlayPercentageNoticeSound(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		
		soundManager.Play(percentageNoticeSound, 1f);
	}
	
	#endregion
	
	
	#region EVENTS
	
	/// <summary>
	/// Finishing or failing a stage fades the glow out; a game reset hides it without animation.
	/// </summary>
	private void OnStageCompleted(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		HideGlow(true);
	}
	
	private void OnStageFailed(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		HideGlow(true);
	}
	
	private void OnGameReset()
	{
		HideGlow(false);
	}
	
	/// <summary>
	/// Handlers are added on enable and removed on both disable and destroy, so stage events reach
	/// the bar only while it is enabled.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnStageCompleted += OnStageCompleted;
		EventManager.OnStageFailed += OnStageFailed;
		EventManager.OnGameReset += OnGameReset;
	}
	
	private void OnDisable()
	{
		UnregisterEvents();
	}
	
	private void OnDestroy()
	{
		UnregisterEvents();
	}
	
	private void UnregisterEvents()
	{
		EventManager.OnStageCompleted -= OnStageCompleted;
		EventManager.OnStageFailed -= OnStageFailed;
		EventManager.OnGameReset -= OnGameReset;
	}
	
	#endregion
}
