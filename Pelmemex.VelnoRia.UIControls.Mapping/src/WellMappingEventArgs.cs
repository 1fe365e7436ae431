/*
 * What ChipMappingUI.WellsMapped hands its listeners: the two anchor wells of one mapping step and
 * the pipette that expanded them.
 */
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.UIControls
{
    public class WellMappingEventArgs : System.EventArgs
    {
        public UIWell sourceWell;
        public UIWell targetWell;
        public float spacing;
        public DispensingOrientation orientation;
        public DispensingPipette pipette;
        public bool overrideMapping;

        public WellMappingEventArgs()
        {
        }
    }
}
