/*
 * Anything a well, overlay or label can be placed against: it reports the point of its frame
 * named by an AnchorPosition.Point.
 */
using System.Drawing;

namespace Pelmemex.VelnoRia.UIControls
{
    public interface IChipControlAnchor
    {
        PointF GetAnchorPoint(AnchorPosition.Point anchor);
    }
}
