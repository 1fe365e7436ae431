namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    using System;
    using System.Windows.Forms;

    using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

    /// <summary>
    /// Provides information about a slice click event within a protocol view control
    /// </summary>
    public class SliceClickedEventArgs : EventArgs
    {
        public ProtocolSliceTemplate slice = null;              // The slice that was clicked
        public MouseEventArgs mouseEvents = null;               // The button click AND double click events that occurred for the click

    }

    /// <summary>
    /// Provides information about a segment click event within a protocol view control
    /// </summary>
    public class SegmentClickedEventArgs : EventArgs
    {
        public ProtocolSegmentTemplate segment = null;          // The segment that was clicked
        public MouseEventArgs mouseEvents = null;               // The button click AND double click events that occurred for the click

    }

}
