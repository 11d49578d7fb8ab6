// Stand-in for HOTween's SequenceParms (headless; see README).
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class SequenceParms : ABSTweenParms<SequenceParms>
    {
    }
}
