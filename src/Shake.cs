// Shakes its object: random offsets of the local position, at full magnitude for maxMagnitudeTime, then fading
// out until time. The offset is added on top of any other movement of the object.
using UnityEngine;

public class Shake : MonoBehaviour
{
    private float _magnitude;
    private float _time;
    private float _maxMagnitudeTime;
    private bool _useUnscaledTime;
    private float _elapsed;
    private bool _isShaking;

    private Vector3 _offset;
    private Vector3 _shakenPosition;

    public void StartShake(float magnitude, float time, float maxMagnitudeTime = 0f, bool useUnscaledTime = false)
    {
        _magnitude = magnitude;
        _time = time;
        // The clamp keeps the full-magnitude phase from outlasting the shake, and a time of zero
        // or less doesn't start a shake at all.
        _maxMagnitudeTime = Mathf.Min(maxMagnitudeTime, time);
        _useUnscaledTime = useUnscaledTime;
        _elapsed = 0f;
        _isShaking = time > 0f;
    }

    private void Update()
    {
        if (!_isShaking)
            return;

        _elapsed += _useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        Vector3 position = transform.localPosition;
        // If the position is still what the last frame set, the old offset is taken off to find
        // the rest place; if something else moved the object since then, the new position becomes
        // the rest place.
        Vector3 restPosition = position == _shakenPosition ? position - _offset : position;

        // On the last frame the offset drops to zero, so the object ends at its rest place.
        if (_elapsed >= _time)
        {
            _isShaking = false;
            _offset = Vector3.zero;
        }
        else
        {
            // Elapsed is below time here, so the divisor can't be zero; for example, time 1,
            // maxMagnitudeTime 0.4 and elapsed 0.7 give fade 1 - 0.3/0.6 = 0.5.
            float fade = _elapsed <= _maxMagnitudeTime ? 1f : 1f - (_elapsed - _maxMagnitudeTime) / (_time - _maxMagnitudeTime);
            Vector2 r = Random.insideUnitCircle * (_magnitude * fade);
            _offset = new Vector3(r.x, r.y, 0f);
        }

        _shakenPosition = restPosition + _offset;
        transform.localPosition = _shakenPosition;
    }

    public void Reset()
    {
        // The offset is taken back only if nothing moved the object since the last shake frame.
        if (_isShaking && transform.localPosition == _shakenPosition)
            transform.localPosition = _shakenPosition - _offset;

        _isShaking = false;
        _offset = Vector3.zero;
    }
}
