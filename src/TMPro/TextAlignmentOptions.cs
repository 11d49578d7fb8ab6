namespace TMPro
{
    /// <summary>
    /// Horizontal alignment options.
    /// </summary>
    public enum _HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8, Flush = 0x10, Geometry = 0x20 }

    /// <summary>
    /// Vertical alignment options.
    /// </summary>
    public enum _VerticalAlignmentOptions { Top = 0x100, Middle = 0x200, Bottom = 0x400, Baseline = 0x800, Geometry = 0x1000, Capline = 0x2000 }
}
