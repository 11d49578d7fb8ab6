// Effect along the line where a cut-off piece joins the shape again: placed and turned along the line from
// one point to the other (in its parent's space), stretched to its length, and its particles played.
using UnityEngine;

public class ShapeRegeneraionFx : MonoBehaviour
{
    public void Play(Vector3 from, Vector3 to)
    {
        Vector3 line = to - from;

        transform.localPosition = (from + to) * 0.5f;
        transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(line.y, line.x) * Mathf.Rad2Deg);
        transform.localScale = new Vector3(line.magnitude, 1f, 1f);
        gameObject.SetActive(true);

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
            particles.Play();
    }
}
