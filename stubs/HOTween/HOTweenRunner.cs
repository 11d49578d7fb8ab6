// Stand-in helper for HOTween: the hidden "HOTween" object whose frames step the tweens (headless; see README).
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal sealed class HOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            Holoville.HOTween.HOTween.Step(Holoville.HOTween.UpdateType.Update, Time.deltaTime);
            Holoville.HOTween.HOTween.Step(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
        }

        private void LateUpdate()
        {
            Holoville.HOTween.HOTween.Step(Holoville.HOTween.UpdateType.LateUpdate, Time.deltaTime);
        }

        private void FixedUpdate()
        {
            Holoville.HOTween.HOTween.Step(Holoville.HOTween.UpdateType.FixedUpdate, Time.fixedDeltaTime);
        }

        private void OnDestroy()
        {
            Holoville.HOTween.HOTween.Clear(this);
        }
    }
}
