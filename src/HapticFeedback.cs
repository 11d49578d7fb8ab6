// Device vibration on game events. There is no device to vibrate here, so an impact does nothing.
public static class HapticFeedback
{
    public enum ImpactType
    {
        Light,
        Medium,
        Heavy
    }

    public static void Impact(ImpactType type, bool checkSettings = true)
    {
    }
}
