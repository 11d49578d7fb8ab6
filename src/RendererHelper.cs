/*
 * Forwards this object's visibility changes to targetGameObject by calling the named methods with
 * SendMessage. A target without that method is ignored, and a null target or method name skips the
 * call.
 */
using UnityEngine;

public class RendererHelper : MonoBehaviour
{
    public GameObject targetGameObject;
    public string onBecameVisibleMethod = "OnRendererBecameVisible";
    public string onBecameInvisibleMethod = "OnRendererBecameInvisible";

    private void OnBecameVisible()
    {
        if (this.targetGameObject != null && this.onBecameVisibleMethod != null)
        {
            this.targetGameObject.SendMessage(this.onBecameVisibleMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnBecameInvisible()
    {
        if (this.targetGameObject != null && this.onBecameInvisibleMethod != null)
        {
            this.targetGameObject.SendMessage(this.onBecameInvisibleMethod, SendMessageOptions.DontRequireReceiver);
        }
    }
}
