/*
 * Internal contract for a tweened value that takes progress through TweenValue, reports duration
 * and time-scale handling, and checks its target.
 */
namespace TMPro
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();
    }
}
