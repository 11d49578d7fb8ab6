/*
 * Blinks a dragon's eyes and plays its flame particles at random intervals. Each timer counts down
 * in Update, and when it expires the state flips or the flame plays, then a new wait is drawn.
 */
using UnityEngine;

public class MapDragonAnimation : MonoBehaviour {
    private float _eyesAnimTime;
    private float _flameAnimTime;
    private bool _isEyesOpen = true;

    [Header("Linked Objects")]
    public GameObject eyeOff;
    public ParticleSystem flame;

    void Start () {
        SetEyes(true);
        _flameAnimTime = GetFlameAnimTime();
    }
	
	void Update () {
        float dT = Time.deltaTime;
        _eyesAnimTime -= dT;
        if (_eyesAnimTime <= 0f) {
            SetEyes(!_isEyesOpen);
        }
        _flameAnimTime -= dT;
        if (_flameAnimTime <= 0f) {
            flame.Play();
            _flameAnimTime = GetFlameAnimTime();
        }
    }
    /// <summary>
    /// Showing eyeOff means closed; eyes stay open 1 to 8 seconds but closed only 0.1 to 0.25, so
    /// each close reads as a blink.
    /// </summary>
    private void SetEyes(bool open) {
        _isEyesOpen = open;
        if (open) {
            eyeOff.SetActive(false);
            _eyesAnimTime = Random.Range(1f, 8f);
        } else {
            eyeOff.SetActive(true);
            _eyesAnimTime = Random.Range(0.1f, 0.25f);
        }
    }
    private float GetFlameAnimTime() {
        return Random.Range(5f, 15f);
    }
}
