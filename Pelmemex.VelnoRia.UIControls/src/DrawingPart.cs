/*
 * The parts of a chip block that get painted; combined as flags.
 */
using System;

namespace Pelmemex.VelnoRia.UIControls
{
    [Flags]
    public enum DrawingPart
    {
        Container = 1,
        Label = 2,
        Border = 4,
        Wells = 8,
        DateTime = 16
    }
}
