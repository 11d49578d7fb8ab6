/*
 * Numbers a cut's direction; Both's value 3 equals Clockwise and CounterClockwise combined
 * bitwise.
 */
namespace MCShape
{
    public enum CutType
    {
        None = 0,
        Clockwise = 1,
        CounterClockwise = 2,
        Both = 3,
    }
}
