/*
 * Emits short-lived flame particles in a ring and can fade them out. Init sets the ring size and
 * the base rate, and Play starts emitting at that rate. Stop uses a HOTween tween to bring
 * maxEmitCount down to zero. Dissipate does the same, and until that fade ends, Update also pushes
 * live particles sideways. Update spreads the rate over frames by carrying fractional particles
 * forward.
 */
using Holoville.HOTween;
using PrimitivesPro.GameObjects;
using UnityEngine;

public class FireDeathRingAnimation : MonoBehaviour {
    private readonly Color32 flameColor = new Color32(255, 255, 255, 255);

    private ParticleSystem     ps;
    private Tweener            tween;
    private bool               isPlaying;
    private float              ringRadius;
    private float              ringThickness;
    [System.NonSerialized] public float maxEmitCount; // particles per sec
    private float              oMaxEmitCount;
    private float              emitCount;
    private bool               isDissipating;
    private miraTo.Direction    dragonBreathDirection;

    private void Awake() {
        ps = GetComponent<ParticleSystem>();
    }

    public void Init(Tube ringShape, float radius, float thickness) {
        ringRadius    = radius;
        ringThickness = thickness;
        // The base rate grows with the ring size; a radius of 2 gives 1000 particles per second.
        oMaxEmitCount = 500 * radius;
    }

    public void Play() {
        if (isPlaying) return;
        // Killing a running stop tween keeps it from lowering maxEmitCount again after the
        // restart.
        KillTweens();
        isDissipating = false;
        isPlaying     = true;
        emitCount     = 0f;
        maxEmitCount  = oMaxEmitCount;
    }

    public void Stop(float duration = 2f) {
        if (!isPlaying) return;
        isPlaying = false;
        // HOTween finds the field by the string "maxEmitCount", so renaming that field would break
        // the fade.
        tween = HOTween.To(
            this, 
            duration,
            new TweenParms().Prop("maxEmitCount", 0f).OnComplete(OnStopComplete)
        );
    }

    private void OnStopComplete() {
        tween = null;
        // Ending the dissipation here makes the wind push last exactly as long as the fade.
        isDissipating = false;
    }

    private void Update() {
        if (isDissipating) {
            var particles = new ParticleSystem.Particle[ps.particleCount];
            int count = ps.GetParticles(particles);
            // The push is 7.5 units per second squared, negative unless the wind direction is
            // right.
            float amount = (dragonBreathDirection == miraTo.Direction.right ? 7.5f : -7.5f) * Time.deltaTime;

            // Since cos(360−z) equals cos z and sin(360−z) equals −sin z, the push points along
            // the object's z angle mirrored.
            float zRot = (360 - transform.rotation.eulerAngles.z) * Mathf.Deg2Rad;
            float ax = amount * Mathf.Cos(zRot);
            float ay = amount * Mathf.Sin(zRot);

            for (int i = 0; i < count; i++) {
                Vector3 vel = particles[i].velocity;
                vel.x += ax;
                vel.y += ay;
                particles[i].velocity = vel;
            }
            ps.SetParticles(particles, count);
        }
        if (maxEmitCount > 0f) {
            float sec = Time.deltaTime;
            emitCount += maxEmitCount * sec;
            // Fractions carry over between frames; at 500 per second and a 0.011 s frame, 5.5
            // builds up, so 5 are emitted and 0.5 is kept.
            if (emitCount > 0f) {
                int toEmit = (int)emitCount;
                emitCount -= toEmit;
                EmitFire(toEmit);
            }
        }
    }

    private void EmitFire(int count) {
        var ep = new ParticleSystem.EmitParams();
        for (int i = 0; i < count; i++) {
            ep.startColor    = flameColor;
            ep.startLifetime = 0.45f;
            // A random angle and a distance between ringRadius − ringThickness and ringRadius
            // place the spawn inside the ring band; radius 2 and thickness 0.5 give 1.5 to 2.
            ep.position      = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * new Vector3(Random.Range(ringRadius - ringThickness, ringRadius), 0f, 0f);
            ep.rotation      = Random.Range(0f, 360f);
            ep.startSize     = Random.Range(0.3f, 0.5f);
            ps.Emit(ep, 1);
        }
    }

    private void KillTweens() {
        if (tween != null) {
            HOTween.Kill(tween);
            tween = null;
        }
    }

    public void Dissipate(miraTo.Direction windDirection) {
        isDissipating = true;
        dragonBreathDirection = windDirection;
        Stop();
    }

    private void OnDestroy() {
        // The tween holds this component as its target, so it is killed when the component is
        // destroyed.
        KillTweens();
    }
}
