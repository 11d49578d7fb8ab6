// Stand-in for the CC_GradientRamp image effect on a camera (headless: holds its settings, draws nothing).
using UnityEngine;

public class CC_GradientRamp : MonoBehaviour
{
    public Texture rampTexture;
    public float amount = 1f;
}
