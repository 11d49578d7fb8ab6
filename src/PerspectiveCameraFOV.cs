/*
 * Divides a 60-degree field of view by Device.contentScale when that scale is below 1.
 */
using UnityEngine;

public class PerspectiveCameraFOV : MonoBehaviour
{
    private void Awake()
    {
        float contentScale = Device.contentScale;
        if (contentScale < 1f)
        {
            base.GetComponent<Camera>().fieldOfView = 60f / contentScale;
        }
    }
}
