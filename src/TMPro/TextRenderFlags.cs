/*
 * Chooses between no rendering at zero and rendering with all eight low bits set.
 */
namespace TMPro
{
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }
}
