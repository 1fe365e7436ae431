/*
 * Holds a Highlight, a Color for the disabled look and a DrawingPart as settable properties.
 */
using System.Drawing;

namespace Pelmemex.VelnoRia.UIControls
{
    public class DrawingStyle
    {
        // dData members :      // 
        public Highlight Highlight { get; set; }
        public Color     DisableColor { get; set; }

        // Drawing part :       // 
        public DrawingPart DrawingPart { get; set; }
    }
}
