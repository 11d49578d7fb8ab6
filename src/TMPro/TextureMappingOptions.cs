namespace TMPro
{
    /// <summary>
    /// Optional parameters used to control how the Text will be mapped onto a surface.
    /// </summary>
    public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }
}
