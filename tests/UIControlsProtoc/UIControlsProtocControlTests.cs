using System;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;
using Xunit;
using static Pelmemex.Tests.UIControlsProtoc.UIControlsProtocSupport;

namespace Pelmemex.Tests.UIControlsProtoc
{
    [Collection("UIControlsProtoc")]
    public class UIControlsProtocControlTests
    {
        // Static slices of 100 px: slice i spans x = 100i .. 100i+100; on a 400 px high control the
        // slices take y = 0 .. 379 and the segment label band y = 379 .. 399. In edit mode a hovered
        // slice shows its icons: edit top left, remove top right, insert before/after at y = 40 .. 56.
        static ProtocolControl NewControl(ProtocolModelTemplate pm, bool edit)
        {
            ProtocolControl ctl = new ProtocolControl();
            Host(ctl, 700, 400);
            ctl.Zoom = ProtocolControl.FitTypeEnum.StaticSlice;
            ctl.StaticSliceSize = 100;
            ctl.AllowEdit = edit;
            ctl.LoadProtocol(pm);
            return ctl;
        }

        // Draw a protocol as temperature over time; in edit mode insert, remove and edit
        // slices and segments, with SliceClicked, SegmentClicked and ProtocolModified.
        [Fact]
        public void ProtocolIsDrawnAndEditedInPlace()
        {
            RunOnUiThread(() =>
            {
                ProtocolModelTemplate pm = NewModel();
                ProtocolSegmentTemplate pcr = (ProtocolSegmentTemplate)pm.Segments[0];
                ProtocolControl ctl = NewControl(pm, false);
                SliceView slice = null;
                SegmentView segment = null;
                int modified = 0;
                ctl.SliceClicked += (s, e) => slice = e.slice;
                ctl.SegmentClicked += (s, e) => segment = e.segment;
                ctl.ProtocolModified += (s, e) => modified++;

                Click(ctl, 50, 150);
                Assert.Null(slice);                 // view only

                ctl.AllowEdit = true;
                ctl.RefreshProtocol();
                Click(ctl, 50, 150);
                Assert.Equal("Denature", slice.ToString());
                Assert.Same(pcr, segment.Segment);
                SliceView denature = slice;
                Click(ctl, 150, 150);
                Assert.Equal("Anneal", slice.ToString());
                Assert.True(slice.FirstTempLine.Left >= denature.FirstTempLine.Right);   // later in time
                Assert.True(slice.FirstTempLine.Top > denature.FirstTempLine.Top);       // 60 C drawn below 95 C

                // insert after Anneal through its dialog
                WhenShown<SlicePropEditorFOrm>(f =>
                {
                    Find<TextBox>(f, "textBoxName").Text = "Extend";
                    Find<NumericUpDown>(f, "numericTemperature").Value = 72;
                    Find<Button>(f, "buttonOK").PerformClick();
                });
                Move(ctl, 150, 150);
                Click(ctl, 192, 48);
                Assert.Equal(new[] { "Denature", "Anneal", "Extend" }, pcr.Slices.Cast<ProtocolSliceTemplate>().Select(x => x.Name));
                Assert.Equal(72.0, ((ProtocolSliceTemplate)pcr.Slices[2]).Temperature);
                Assert.Equal(1, modified);

                // remove Denature, confirming the question
                WhenShown(f => f.Text == "Remove Slice", f => f.DialogResult = DialogResult.OK);
                Move(ctl, 50, 150);
                Click(ctl, 92, 8);
                Assert.Equal(new[] { "Anneal", "Extend" }, pcr.Slices.Cast<ProtocolSliceTemplate>().Select(x => x.Name));
                Assert.Equal(2, modified);

                // double-click the PCR segment's label band and set its cycles
                WhenShown<SegmentPropEditorForm>(f =>
                {
                    Find<NumericUpDown>(f, "numericRepeat").Value = 40;
                    Find<Button>(f, "buttonOK").PerformClick();
                });
                DoubleClick(ctl, 50, 390);
                Assert.Equal(40, pcr.Repeat);
                Assert.Equal(3, modified);
                ctl.FindForm().Close();
            });
        }

        // Zoom 300% scales the drawing 3x; a static segment size copes with a segment without slices.
        [Fact]
        public void ZoomLevelsScaleAndEmptySegmentsLayOut()
        {
            RunOnUiThread(() =>
            {
                ProtocolModelTemplate pm = NewModel();
                pm.Segments.Add(new ProtocolSegmentTemplate { Name = "Empty" });
                ProtocolControl ctl = NewControl(pm, false);
                ctl.Zoom = ProtocolControl.FitTypeEnum.Zoom200;
                Assert.Equal(2.0f, ctl.ZoomFactor);
                ctl.Zoom = ProtocolControl.FitTypeEnum.Zoom300;
                Assert.Equal(3.0f, ctl.ZoomFactor);
                ctl.Zoom = ProtocolControl.FitTypeEnum.StaticSegment;
                Assert.Equal(1.0f, ctl.ZoomFactor);
                ctl.FindForm().Close();
            });
        }

        // Hovering names the slice in the hit-info label and, after a rest, an edit icon's tooltip.
        [Fact]
        public void HoverShowsHitInfoAndIconTooltip()
        {
            RunOnUiThread(() =>
            {
                ProtocolControl ctl = NewControl(NewModel(), true);
                ctl.ShowHitInfo = true;
                Label info = ctl.Controls.OfType<Label>().Single();
                Move(ctl, 150, 150);
                Assert.True(info.Visible);
                Assert.StartsWith("PCR - Anneal - 30", info.Text);

                Move(ctl, 192, 48);                 // the insert-after icon of Anneal
                DateTime until = DateTime.Now.AddMilliseconds(1500);
                SingleTooltipForm tip = null;
                while (tip == null && DateTime.Now < until)
                {
                    Pump();
                    tip = Application.OpenForms.OfType<SingleTooltipForm>().FirstOrDefault(f => f.Visible && f.TipText == "Insert slice after");
                }
                Assert.NotNull(tip);

                Move(ctl, 650, 150);
                Assert.False(info.Visible);
                ctl.FindForm().Close();
            });
        }
    }
}
