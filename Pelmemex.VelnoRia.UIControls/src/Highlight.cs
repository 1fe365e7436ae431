/*
 * Fill strength of a chip block; the value indexes the block's alpha table {64, 128, 255}.
 */
namespace Pelmemex.VelnoRia.UIControls
{
    public enum Highlight
    {
        Disabled = 0,
        Highlighted = 2
    }
}
