/*
 * Swings the camera sideways around the origin by a fraction of maxAngleX, keeping it 10 units
 * away and aimed at the origin.
 */
using UnityEngine;

public class CameraRotater : MonoBehaviour 
{
    public float maxAngleX = 25f;
    public float maxAngleY = 20f;

    private Vector3 camWorldPosition = new Vector3(0, 0, -10);

    public void Rotate(float ratioX)
    {
        var angleX = -ratioX * maxAngleX;
        
        // Always starts from the fixed base position, so calls don't accumulate. A magnitude delta
        // of 0 keeps the distance, and a negative angle turns away from +x: ratioX 1 gives -25
        // degrees and moves the camera toward -x.
        transform.position = Vector3.RotateTowards(camWorldPosition, Vector3.right, angleX * Mathf.Deg2Rad, 0f);
        transform.LookAt(Vector3.zero);
    }
}
