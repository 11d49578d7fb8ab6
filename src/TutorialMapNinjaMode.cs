/*
 * The ninja mode tutorial on the map: a pointer with a hint that bobs under the ninja mode tab
 * until the player taps it. Init places it below the tab, kept inside the camera's view.
 */
using UnityEngine;
using Holoville.HOTween;
using I2.Loc;

public class TutorialMapNinjaMode : MonoBehaviour
{
    [Header("Linked Objects")]
    public Transform pointer;
    public TMPro.TextMeshPro label;

    public float offsetBelowTarget = 1f;
    public float margin = 1.5f;

    public void Init(Vector3 targetPosition, Camera camera)
    {
        var position = targetPosition;
        position.y -= offsetBelowTarget;
        position.z -= 1f;

        var halfWidth = camera.orthographicSize * camera.aspect;
        position.x = Mathf.Clamp(position.x, camera.transform.position.x - halfWidth + margin, camera.transform.position.x + halfWidth - margin);
        transform.position = position;

        if (pointer != null)
        {
            // The pointer stays on the tab's x while the hint may have moved inwards.
            pointer.position = new Vector3(targetPosition.x, pointer.position.y, pointer.position.z);
            HOTween.To(pointer, 0.5f, new TweenParms().Prop("localPosition", pointer.localPosition + new Vector3(0f, 0.2f, 0f)).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
        }

        if (label != null)
            label.text = LocalizationManager.GetTermTranslation("TUTORIAL/NINJA_MODE");
    }

    public void Hide()
    {
        if (pointer != null)
            HOTween.Kill(pointer);

        Destroy(gameObject);
    }
}
