/*
 * Lists XML element names as a serializable enum numbered from Info = 0 in declaration order.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum PELMEMEX_XML_ELEMENTS
    {
        Info = 0,
        Simulation,
        AutoFocus,
        Instruments,
        Image,
        Focus_Wavelength_Offsets,
        Monitor
    }
}
