// Stand-in for Unibill's initialisation result (headless billing; see README).
public enum UnibillState
{
    SUCCESS,
    SUCCESS_WITH_ERRORS,
    CRITICAL_ERROR
}
