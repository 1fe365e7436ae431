/*
 * Holds the SliceViews of one protocol segment and runs them through two passes.
 * CalculateDrawRectangle sizes each slice and sums their widths. Draw then places the slices left
 * to right from a given x and paints a label band beneath them. Both passes take a ref SliceView,
 * so the last slice of one segment becomes the predecessor of the next segment's first slice.
 * MouseMove and MouseClick test rectangles saved by the latest Draw. A confirmed edit tells the
 * parent control the protocol changed and refreshes it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// View of one protocol segment: lays out and draws the SliceViews of its slices side by side,
    /// with a label band below them that names the segment and its repeat count.
    /// </summary>
    public class SegmentView
    {
        /// <summary>
        /// Shared by every SegmentView. Slices get the segment height minus this band, and the edit
        /// icon is centred vertically in it.
        /// </summary>
        public static float labelHeight = 20;

        private static Pen penBorder = new Pen(System.Drawing.Color.FromArgb(255, 123, 133, 167));
        private static Pen penHighlight = new Pen(System.Drawing.Color.FromArgb(240, 170, 38, 46), 2);
        private static Brush brushLabel = new SolidBrush(System.Drawing.Color.FromArgb(211, 214, 225));
        private static Brush brushAnnotation = new SolidBrush(System.Drawing.Color.FromArgb(32, 32, 32));
        private static Font fontLabel = new Font("Segoe UI", 9, FontStyle.Bold);

        /// <summary>
        /// Filled by LoadSegment with only those SliceViews whose LoadSlice returned true.
        /// </summary>
        public ArrayList arSlices = new ArrayList();

        private ProtocolControl parentControl = null;
        private ProtocolSegmentTemplate segment = null;

        private RectangleF drawRect = new RectangleF();
        /// <summary>
        /// rectRendered, rectLabel and rectEditIcon are set by Draw and read by the mouse handlers
        /// and callers. rectEditIcon stays empty unless the segment is highlighted and editable.
        /// </summary>
        private RectangleF rectRendered = new RectangleF();
        private RectangleF rectLabel = new RectangleF();
        private RectangleF rectEditIcon = new RectangleF();
        private bool editIconHot = false;

        /// <summary>
        /// AllowEdit and EnableImageCapture are copied into each SliceView when LoadSegment creates
        /// it, so they must be set before loading. A later AllowEdit change affects only this
        /// segment's edit icon.
        /// </summary>
        public bool AllowEdit { get; set; } = false;
        public bool EnableImageCapture { get; set; } = true;
        /// <summary>
        /// Unlike AllowEdit, these are pushed into every slice on each CalculateDrawRectangle call.
        /// </summary>
        public bool UseStaticSliceWidth { get; set; } = false;
        public int StaticSliceWidth { get; set; } = 100;
        public bool Highlight { get; set; } = false;

        public ProtocolSegmentTemplate Segment { get { return this.segment; } }
        public RectangleF DrawRectangle { get { return this.drawRect; } }
        public RectangleF RenderedRect { get { return this.rectRendered; } }

        public SegmentView(ProtocolControl parent)
        {
            this.parentControl = parent;
        }

        /// <summary>
        /// Replaces any previous slices. Slices that fail to load are skipped, and the result is
        /// always true.
        /// </summary>
        public bool LoadSegment(ProtocolSegmentTemplate segment)
        {
            this.segment = segment;
            arSlices.Clear();
            foreach (ProtocolSliceTemplate slice in segment.Slices)
            {
                SliceView sView = new SliceView(this, parentControl);
                sView.AllowEdit = AllowEdit;
                sView.EnableImageCapture = EnableImageCapture;
                if (sView.LoadSlice(slice))
                {
                    arSlices.Add(sView);
                }
            }
            return true;
        }

        public override string ToString()
        {
            if (segment == null)
            {
                return "Invalid Segment";
            }
            return segment.Name;
        }

        public void ClearHighlight()
        {
            // Also drops the hot state, so a later highlight does not start with the icon lit.
            Highlight = false;
            editIconHot = false;
        }

        public string GetHighlightTooltip()
        {
            // Returns text only while the pointer is over the edit icon, as last recorded by
            // MouseMove.
            if (editIconHot) { return "Edit segment"; }
            return String.Empty;
        }

        /// <summary>
        /// Lays out the slices from x = 0; the slices take the height above the label band.
        /// last carries the previous slice across segments (for the ramp between them).
        /// </summary>
        public void CalculateDrawRectangle(float top, float height, ref SliceView last)
        {
            float width = 0;
            foreach (SliceView slice in arSlices)
            {
                slice.UseStaticSliceWidth = UseStaticSliceWidth;
                slice.StaticSliceWidth = StaticSliceWidth;
                // Example: with height 120, each slice gets 100 above the 20-unit band. Slices 100
                // and 60 wide then give drawRect (0, top, 160, 120).
                slice.CalculateDrawRectangle(top, height - labelHeight, last);
                width += slice.DrawRectangle.Width;
                last = slice;
            }
            // X is always 0; the horizontal offset is applied only in Draw.
            drawRect = new RectangleF(0, top, width, height);
        }

        public void Draw(Graphics g, float x, ref SliceView prev)
        {
            float sx = x;
            foreach (SliceView slice in arSlices)
            {
                // Slices advance by the width their own Draw rendered, not by the width computed
                // in CalculateDrawRectangle.
                slice.Draw(g, sx, prev);
                sx += slice.RenderedRect.Width;
                prev = slice;
            }
            // Spans the width actually drawn and the full height from CalculateDrawRectangle.
            rectRendered = new RectangleF(x, drawRect.Top, sx - x, drawRect.Height);

            // label band: segment name and repeat count
            rectLabel = new RectangleF(x, rectRendered.Bottom - labelHeight, rectRendered.Width, labelHeight);
            g.FillRectangle(brushLabel, rectLabel);
            g.DrawRectangle(penBorder, rectLabel.X, rectLabel.Y, rectLabel.Width, rectLabel.Height);

            string lbl = segment.Name;
            // A single run shows only the name; Repeat 3 appends " x3".
            if (segment.Repeat > 1)
            {
                lbl += " x" + segment.Repeat.ToString();
            }
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            // The label stays on one line; a name too long for the segment width is cut with an
            // ellipsis.
            sf.FormatFlags = StringFormatFlags.NoWrap;
            g.DrawString(lbl, fontLabel, brushAnnotation, rectLabel, sf);

            // Reset on each draw so an icon from an earlier highlight cannot be clicked.
            rectEditIcon = new RectangleF();
            if (Highlight)
            {
                if (AllowEdit)
                {
                    // The icon sits 2 units in from the band's left, with its top (labelHeight -
                    // imageSize) / 2 below the band's top.
                    rectEditIcon = new RectangleF(rectLabel.Left + 2, rectLabel.Top + (labelHeight - SliceView.imageSize) / 2, SliceView.imageSize, SliceView.imageSize);
                    g.DrawImage(parentControl.images.Images["Ledit"], rectEditIcon);
                    if (editIconHot)
                    {
                        // A translucent white ellipse over the icon marks it as hot.
                        using (Brush b = new SolidBrush(Color.FromArgb(64, Color.White)))
                        {
                            g.FillEllipse(b, rectEditIcon);
                        }
                    }
                }
                // The width-2 highlight pen is inset by 1 so it stays inside the rendered rect.
                g.DrawRectangle(penHighlight, rectRendered.X + 1, rectRendered.Y + 1, rectRendered.Width - 2, rectRendered.Height - 2);
            }
        }

        public Cursor MouseMove(Point pt)
        {
            // The hot state shows only on the next Draw; the cursor stays the default.
            editIconHot = rectEditIcon.Contains(pt);
            return Cursors.Default;
        }

        public void MouseClick(Point pt)
        {
            // Only clicks on the edit icon count, and the icon exists only while the segment is
            // highlighted and editable.
            if (!AllowEdit || !rectEditIcon.Contains(pt))
            {
                return;
            }
            SegmentPropEditorForm dlg = new SegmentPropEditorForm(segment, parentControl.ProtocolModel);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Runs only on OK; after Cancel the model and the display are left as they were.
                parentControl.OnProtocolModified();
                parentControl.RefreshProtocol();
            }
            dlg.Dispose();
        }
    }
}
