/*
 * Emits particles along the edges of the screen at a steady rate while playing, and drains them
 * when stopped. Play and Stop set `maxEmitCount` and the simulation speed. Each frame, Update
 * turns the rate into whole particle counts and passes them to Emit. After an animated Stop,
 * Update waits for the system to empty and then invokes the stored callback once.
 */
using UnityEngine;
using System;

using Holoville.HOTween;

public class BuddhaFx : MonoBehaviour {

	public delegate void OnAnimComplete();

	private ParticleSystem ps;
	private bool isPlaying;
	private float oMaxEmitCount		= 200f;
	private Color32 color			= new Color32(255, 255, 255, 52);
	private float emitCount;
	[NonSerialized]
	public float maxEmitCount;

	private OnAnimComplete _onAnimComplete;
	private bool _isCheckParticleToFinish;

/* MONOBEHAVE
* _____________________________________________________________________
*/
	private void Awake ()
	{
		ps = GetComponent<ParticleSystem>();
	}

/* PUBLIC API
* _____________________________________________________________________
*/
	public void Play () {
		// Repeated Play calls are ignored. Play restores normal speed after a Stop and clears the
		// fractional carry.
		if (this.isPlaying) {  return;  }
		this.isPlaying					= true;
		var main						= ps.main;
		main.simulationSpeed			= 1f;
		this.emitCount					= 0f;
		this.maxEmitCount				= this.oMaxEmitCount;
		_isCheckParticleToFinish		= false;
	}
/////////////////////////////////
	public void Stop (bool withAnimation = false, OnAnimComplete onAnimComplete = null) {
		if (!this.isPlaying) {  return;  }
		this.isPlaying			= false;
		// A zero rate halts emission, and speed 5 makes the remaining particles expire faster.
		this.maxEmitCount		= 0f;
		var main				= ps.main;
		main.simulationSpeed	= 5f;

		if (withAnimation) {
			_onAnimComplete			= onAnimComplete;
			_isCheckParticleToFinish	= true;
		} else {
			// Without animation the callback runs immediately, before the remaining particles are
			// gone.
			if (onAnimComplete != null) {  onAnimComplete();  }
		}
	}
/////////////////////////////////
	public void SetColor (Color32 color, float forTime = 0.50f) {/* Not Used */}

	private void Update ()
	{
		float dt	= Time.deltaTime;

		if (this.maxEmitCount > 0) {
			// Fractions carry between frames. At 200 per second and dt 0.016, 3.2 gives 3
			// particles now with 0.2 kept.
			this.emitCount						+= this.maxEmitCount * dt;

			if (this.emitCount > 0) {
				var count							= (int) this.emitCount;
				this.emitCount					-= count;
				this.Emit(count);
			}
		} else if (_isCheckParticleToFinish && ps.particleCount == 0) {
			_isCheckParticleToFinish		= false;
			if (_onAnimComplete != null) {  _onAnimComplete();  }
		}
	}

	private void Emit (int count)
	{
		// These are half the orthographic screen size, so the positions lie on the screen border.
		float w							= (Device.orthoScreenWidth / 2f);
		float h							= (Device.orthoScreenHeight / 2f);
		Vector3 pos						= Vector3.zero;
		ParticleSystem.EmitParams emitParams;

		for (int i = 0; i < count; i++) {
			// When PlusOrMinus returns 1, x is pinned to ±w with a random y. Otherwise y is pinned
			// to ±h with a random x.
			if (Ixtefen.Utils.PlusOrMinus() == 1f) {
				pos.x						= w * Ixtefen.Utils.PlusOrMinus();
				pos.y						= UnityEngine.Random.Range(-h, h);
			} else {
				pos.x						= UnityEngine.Random.Range(-w, w);
				pos.y						= h * Ixtefen.Utils.PlusOrMinus();
			}

			emitParams					= new ParticleSystem.EmitParams();
			emitParams.startColor		= this.color;
			emitParams.startLifetime	= UnityEngine.Random.Range(0.5f, 4f);
			emitParams.position			= pos;
			emitParams.rotation			= 180f;
			emitParams.startSize3D		= new Vector3(UnityEngine.Random.Range(0.1f, 2.5f), UnityEngine.Random.Range(0.1f, 0.8f), 1f);
			ps.Emit(emitParams, 1);
		}
	}
}
