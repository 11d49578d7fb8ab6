// Easing curves on 0..1.
using UnityEngine;

namespace Ixtefen.Tweens
{
    public static class Tweens
    {
        public static float SineEaseInOut(float t)
        {
            // Half a cosine wave: 0 at t=0, 0.5 at t=0.5, 1 at t=1.
            return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
        }
    }
}
