/*
 * Draws a blinking, scrolling border line around the visible screen and fades it in and out. Awake
 * builds the line and its material, and Start and Stop fade the effective colour through SetAlpha.
 * Tweens drive the public `_color` and `_alphaFactor` fields, and UpdateColor copies their product
 * onto the material. When a fade-in finishes, a looping blink takes over. When a fade to zero
 * finishes, the line is hidden. Reset drops straight to transparent and kills any running tweens.
 */
using UnityEngine;
using System;

using Vectrosity;
using Holoville.HOTween;

public class BuddhaBonusWarning : MonoBehaviour {

	public delegate void OnAnimComplete();

	[Header("Linked Objects")]
	public Material material;

	private VectorLine line;
	private Material lineMaterial;
	/// <summary>
	/// Length in seconds of one leg of the blink yoyo started after a fade-in.
	/// </summary>
	private float blinkAnimTime = 1f;
	private Color lineColor;
	private Tweener alphaTweener				= null;
	private Tweener blinkTweener				= null;
	private OnAnimComplete onAnimComplete		= null;

	[NonSerialized]
	public Color _color							= Color.white;
	[NonSerialized]
	public float _alphaFactor					= 1f;

/* MONOBEHAVE
* _____________________________________________________________________
*/
	private void Awake ()
	{
		line			= InitLine();
		lineMaterial	= line.vectorObject.GetComponent<Renderer>().material;
		lineColor		= lineMaterial.color;
		// The border starts fully transparent and hidden, so the first Start fades it in from
		// zero.
		_color.a		= 0f;

		UpdateColor();
		LineVisible(false);
	}

	// Vectors
	private VectorLine InitLine ()
	{
		// The half-height comes from the orthographic camera size, and the half-width is scaled by
		// the screen aspect. For example, size 5 on 16:9 gives x ≈ 8.89, and the five points close
		// the rectangle back on its first corner.
		float y	= GameController.cameraOrthographic.orthographicSize;
		float x	= ((float)Screen.width / Screen.height) * y;

		Vector3[] lineVectorPoints	= new Vector3[]{
										new Vector3(-x, y, 0f),
										new Vector3(x, y, 0f),
										new Vector3(x, -y, 0f),
										new Vector3(-x, -y, 0f),
										new Vector3(-x, y, 0f)
									};

		VectorLine.SetCamera(GameController.cameraPerspective);
		VectorLine lineVector		= new VectorLine("Line", lineVectorPoints, material, Screen.width/3f, LineType.Continuous);
		GameObject lineVectorObject	= lineVector.vectorObject;
		lineVector.layer			= gameObject.layer;
		lineVectorObject.transform.parent	= transform;
		Renderer lineVectorRenderer	= lineVectorObject.GetComponent<Renderer>();
		lineVectorRenderer.sortingLayerName	= miraTo.Config.sortingLayerNameBackground;
		lineVectorRenderer.sortingOrder	= 10;
		lineVector.textureScale		= 2f;
		lineVector.continuousTexture = true;
		lineVector.Draw3D();

		return lineVector;
	}

	/// <summary>
	/// Scrolls the texture along the line at half a repeat per second. At Time.time 3 the offset is
	/// -(1.5 % 1) = -0.5.
	/// </summary>
	private void Update () {	line.textureOffset = -((Time.time) * 0.5f) % 1;  }

//////////////////////////////////
/////////// PUBLIC API ///////////
//////////////////////////////////
	public void Start () {	SetAlpha(0.65f, 0.2f, true, null);  }
//////////////////////////////////
	public void Stop (bool withAnimation = false, OnAnimComplete onAnimCompleteFunc = null) {	SetAlpha(0.0f, 0.5f, withAnimation, onAnimCompleteFunc);  }
//////////////////////////////////
	public void SetColor (Color color, float forTime = 0.50f) {
		if (forTime > 0) {
			TweenParms parms	= new TweenParms();
			parms.Prop("_color", color);

			if (blinkTweener == null) {
				parms.OnUpdate(UpdateColor);
			}

			this.alphaTweener	= HOTween.From(this, forTime, parms);
		} else {
			_color				= color;
			UpdateColor();
		}
	}
//////////////////////////////////
	private void SetAlpha (float alpha, float time, bool withAnimation, OnAnimComplete onAnimCompleteFunc) {
		// A request for the alpha already set does nothing and does not invoke the callback.
		if (_color.a == alpha) {  return;  }
		// The line is re-shown only when fading up from fully transparent.
		if (_color.a == 0 && alpha > _color.a) {  LineVisible(true);  }
		// A fade-up restores the full blink factor so the target alpha is reached undimmed.
		if (alpha > _color.a) {  _alphaFactor = 1f;  }
		// Any blink is stopped before the new fade so the two tweens do not both rewrite the
		// colour.
		this.StopBlink();
		this.onAnimComplete				= onAnimCompleteFunc;
		Color color						= _color;
		color.a							= alpha;

		if (withAnimation) {
			TweenParms parms				= new TweenParms();
			parms.Prop("_color", color);

			if (blinkTweener == null) {
				parms.OnUpdate(UpdateColor);
			}

			parms.OnComplete(OnAlphaAnimDidFinish);
			this.alphaTweener	= HOTween.To(this, time, parms);
		} else {
			_color			= color;
			OnAlphaAnimDidFinish();
		}
	}
//////////////////////////////////
	private void UpdateColor ()
	{
		// The material alpha is the target alpha scaled by the blink factor. With 0.65 and a blink
		// trough of 0.8, that gives 0.52.
		lineColor			= new Color(_color.r, _color.g, _color.b, _color.a * _alphaFactor);
		lineMaterial.color	= lineColor;
	}
//////////////////////////////////
	private void OnAlphaAnimDidFinish ()
	{
		alphaTweener		= null;

		// A finished fade to zero hides the line, and any other finished fade hands over to the
		// blink.
		if (_color.a == 0) {
			LineVisible(false);
		} else {
			StartBlink(this.blinkAnimTime);
		}

		if (this.onAnimComplete != null) {  this.onAnimComplete();  }
	}
//////////////////////////////////
	private void StartBlink (float time) {
		if (blinkTweener != null) {  return;  }
		// Loops forever, yoyoing `_alphaFactor` toward 0.8 and back, with UpdateColor pushing each
		// step to the material.
		blinkTweener		= HOTween.To(this, time, new TweenParms().Prop("_alphaFactor", 0.8f).OnUpdate(UpdateColor).Loops(-1, LoopType.Yoyo));
	}
//////////////////////////////////
	private void StopBlink () {
		if (blinkTweener == null) {  return;  }
		HOTween.Kill(blinkTweener);
		blinkTweener		= null;
	}
//////////////////////////////////
	private void LineVisible (bool visible) {	line.vectorObject.SetActive(visible);  }
//////////////////////////////////
	public void Reset () {
		if (_color.a == 0) {  return;  }
		_color.a			= 0;
		this._alphaFactor	= 1f;
		LineVisible(false);

		if (this.alphaTweener != null) {
			HOTween.Kill(this.alphaTweener);
			this.alphaTweener		= null;
		}

		if (this.blinkTweener != null) {
			HOTween.Kill(this.blinkTweener);
			this.blinkTweener		= null;
		}
	}
}
