/*
 * How a plate is drawn: Run paints single wells (the default of every plate), Well and Block
 * leave the painting to chip blocks.
 */
namespace Pelmemex.VelnoRia.UIControls
{
    public enum FlexMode
    {
        Run = 0,
        Well,
        Block
    }
}
