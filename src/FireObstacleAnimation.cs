/*
 * Init must run before Play, because Play and EmitFire read the mesh bounds of the shape it sets.
 * Play sets an emission rate from those bounds, and Update turns that rate into whole particles
 * each frame. Stop fades the rate to zero with a HOTween tween. Dissipate does the same and also
 * pushes live particles sideways until that tween completes. The running tween is always killed
 * before a new one starts, and again on destroy.
 */
using Holoville.HOTween;
using UnityEngine;

// The flames on a burning obstacle (a death stick): particles emitted along the outline of the
// obstacle's mesh, faded out on Stop and blown sideways by the dragon-breath wind.
public class FireObstacleAnimation : MonoBehaviour {
	private readonly Color32 flameColor = new Color32(255, 255, 255, 255);

	private ParticleSystem ps;
	private ObstacleShape shape;
	private Vector3 offset;
	private Tweener tween;
	private bool isPlaying;
	[System.NonSerialized] public float maxEmitCount; // particles per sec
	private float emitCount;
	private bool isDissipating;
	private miraTo.Direction windDirection;

	private void Awake() {
		ps = GetComponent<ParticleSystem>();
	}

	public void Init(ObstacleShape obstacleShape, Vector3 anOffset) {
		shape = obstacleShape;
		offset = anOffset;
	}

	public void Play() {
		if (isPlaying) return;
		// A fade still running from an earlier Stop is killed here, or it would keep lowering the
		// rate that Play sets next.
		KillTween();
		isPlaying = true;
		isDissipating = false;
		emitCount = 0f;
		Bounds bounds = shape.meshFilter.sharedMesh.bounds;
		// The rate grows with half the bounds' perimeter: for bounds 2 wide and 1 high it is 250 ×
		// 3 = 750 particles a second.
		maxEmitCount = 250f * (bounds.size.x + bounds.size.y);
	}

	public void Stop(float duration = 2f) {
		if (!isPlaying) return;
		isPlaying = false;
		KillTween();
		// The tween drives the public field maxEmitCount by its name, so that field must keep its
		// name and stay writable. OnStopComplete clears the tween reference and ends the wind
		// push.
		tween = HOTween.To(this, duration, new TweenParms().Prop("maxEmitCount", 0f).OnComplete(OnStopComplete));
	}

	public void Dissipate(miraTo.Direction direction) {
		isDissipating = true;
		windDirection = direction;
		Stop();
	}

	private void OnStopComplete() {
		tween = null;
		isDissipating = false;
	}

	private void Update() {
		if (isDissipating) {
			// The buffer is sized to the live particle count each frame, so GetParticles fills it
			// and SetParticles writes back just that many.
			var particles = new ParticleSystem.Particle[ps.particleCount];
			int count = ps.GetParticles(particles);
			// The push is an acceleration of 7.5 units per second squared, added to each
			// particle's x velocity; any direction other than right pushes left.
			float amount = (windDirection == miraTo.Direction.right ? 7.5f : -7.5f) * Time.deltaTime;
			for (int i = 0; i < count; i++) {
				Vector3 vel = particles[i].velocity;
				vel.x += amount;
				particles[i].velocity = vel;
			}
			ps.SetParticles(particles, count);
		}
		if (maxEmitCount > 0f) {
			// The fractional part carries over between frames: at 750 a second and a 1/60 s frame,
			// 12.5 accumulates, 12 are emitted and 0.5 is kept.
			emitCount += maxEmitCount * Time.deltaTime;
			int toEmit = (int)emitCount;
			emitCount -= toEmit;
			EmitFire(toEmit);
		}
	}

	// Random points on the rectangle around the obstacle's mesh.
	private void EmitFire(int count) {
		Bounds bounds = shape.meshFilter.sharedMesh.bounds;
		Vector3 min = bounds.min, size = bounds.size;
		var ep = new ParticleSystem.EmitParams();
		for (int i = 0; i < count; i++) {
			// t is a distance along the perimeter, 2 × (width + height), starting at the
			// bottom-left corner. It runs right along the bottom, up the right side, left along
			// the top and down the left side. Each branch subtracts the edge it passed. For width
			// 2 and height 1, t = 4 gives 4 − 2 = 2, which is not below 1, then 2 − 1 = 1, which
			// is below 2, so the point is on the top edge at min.x + 1.
			float t = Random.Range(0f, 2f * (size.x + size.y));
			Vector3 p;
			if (t < size.x) p = new Vector3(min.x + t, min.y, 0f);
			else if ((t -= size.x) < size.y) p = new Vector3(min.x + size.x, min.y + t, 0f);
			else if ((t -= size.y) < size.x) p = new Vector3(min.x + size.x - t, min.y + size.y, 0f);
			else p = new Vector3(min.x, min.y + size.y - (t - size.x), 0f);
			ep.startColor = flameColor;
			ep.startLifetime = 0.45f;
			// The offset from Init shifts the outline from mesh space to where the flames should
			// sit.
			ep.position = p + offset;
			ep.rotation = Random.Range(0f, 360f);
			ep.startSize = Random.Range(0.2f, 0.35f);
			ps.Emit(ep, 1);
		}
	}

	private void KillTween() {
		if (tween != null) {
			HOTween.Kill(tween);
			tween = null;
		}
	}

	private void OnDestroy() {
		KillTween();
	}
}
