// String helpers shared by the social screens.
public static class StringUtils
{
    // Trims the name and cuts it to maxChars characters, marking a cut with "...".
    public static string TrimPlayerName(this string name, int maxChars)
    {
        if (name == null)
            return string.Empty;
        name = name.Trim();
        if (maxChars <= 0 || name.Length <= maxChars)
            return name;
        return name.Substring(0, maxChars).TrimEnd() + "...";
    }
}
