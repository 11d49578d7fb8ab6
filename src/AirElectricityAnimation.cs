/*
 * Moves two pods around an ellipse (radii 0.5 across, 0.15 high) on opposite sides, then rotates
 * and stretches the electricity transform to span between them. Start saves the pods' starting
 * spacing as the length at which electricity has x scale 1, and Update needs at least two pods.
 */
using UnityEngine;

public class AirElectricityAnimation : MonoBehaviour {
    public Transform[] pods;
    public Transform electricity;
    private float podDistance;
    private float podAngle;
    private float podRadiusA = 0.5f;
    private float podRadiusB = 0.15f;
    private float podSpeed = 180f;
    private float scaleFactor = 1f;
    
    void Start () {
        podDistance = Vector2.Distance(pods[0].localPosition, pods[1].localPosition);
    }
	
	void Update () {
        podAngle += podSpeed * Time.deltaTime;
        float rad1 = podAngle * Mathf.Deg2Rad;
        Vector3 pos1 = new Vector3(podRadiusA * Mathf.Cos(rad1), podRadiusB * Mathf.Sin(rad1), -0.1f);
        pods[0].localPosition = pos1;
        // Pods lower on the ellipse grow: y of 0.15 gives scale 0.85, and y of -0.15 gives 1.15.
        float scale1 = 1 - pos1.y * scaleFactor;
        pods[0].localScale = new Vector3(scale1, scale1, 1f);
        float rad2 = (podAngle + 180f) * Mathf.Deg2Rad;
        Vector3 pos2 = new Vector3(podRadiusA * Mathf.Cos(rad2), podRadiusB * Mathf.Sin(rad2), -0.1f);
        pods[1].localPosition = pos2;
        float scale2 = 1 - pos2.y * scaleFactor;
        pods[1].localScale = new Vector3(scale2, scale2, 1f);
        Vector3 dir = pos2 - pos1;
        float dirAngle = miraTo.Math.Angle2D(0, 0, dir.x, dir.y);
        Vector3 eulerAngle = electricity.eulerAngles;
        electricity.localRotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, dirAngle);
        float distance = Vector2.Distance(pos1, pos2);
        // At angle 0 the pods sit at x 0.5 and -0.5, so distance is 1.
        electricity.localScale = new Vector3(distance / podDistance, 1f, 1f);
    }
}
