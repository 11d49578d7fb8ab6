// How a moving object turns; (int) is stored in level XML (<rt>, <r>).
public enum MoveableRotateType
{
    DoNotRotate = 0,
    CW = 1,
    CCW = 2,
    ByDirection = 3,
    PinponOnPath = 4,
    ReversePinponOnPath = 5
}
