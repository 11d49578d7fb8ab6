/*
 * Moves the object away from its start position by panFactor times the ratios given to Pan.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
    private Vector3 defaultPos;
    private Vector3 pos;
    public Vector2 panFactor;

    private void Start()
    {
        defaultPos = (pos = this.transform.position);
    }

    public void Pan(float xRatio, float yRatio)
    {
        // Example: defaultPos.x 3, panFactor.x 2 and xRatio 0.5 give x 2.
        pos.x = this.defaultPos.x - this.panFactor.x * xRatio;
        pos.y = this.defaultPos.y - this.panFactor.y * yRatio;
        this.transform.position = pos;
    }
}
