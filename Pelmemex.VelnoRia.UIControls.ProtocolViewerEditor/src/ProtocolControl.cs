/*
 * Renders a protocol template as a horizontal strip of segment views, each holding slice views,
 * and lets the user inspect it with the mouse and, when editing is allowed, change it.
 * RefreshProtocol rebuilds every view object from the template, picks a zoom factor and calls
 * CalculateDrawRectangle to size slices and the scroll area. Size changes, the zoom and size
 * properties, clicks and accepted edit dialogs all go through that rebuild. Paint draws the
 * segments left to right, plus optional group header bands. The mouse handlers convert input
 * points into the same scrolled coordinates and hit-test slices before segments for highlighting,
 * tooltips, click events and modal property editors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using DevExpress.XtraEditors;


namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public partial class ProtocolControl : XtraUserControl
    {
        /// <summary>
        /// Created on the first mouse move, not in the constructor; from then on it asks
        /// tooltip_UpdateTooltip for its text.
        /// </summary>
        private SingleTooltipForm tooltip = null;

        /// <summary>
        /// A named band drawn above the segments when ShowSegmentGroupHeader is on; Paint matches
        /// it to segments by SegmentGroupName and widens StartX..EndX to cover every matching
        /// segment.
        /// </summary>
        public class SegmentGroup
        {
            public string Name;
            public Color DisplayColor;
            /// <summary>
            /// Resets the span to an empty range, with start above end, so the Min/Max accumulation
            /// in Paint starts fresh and a group with no drawn segment stays empty and is skipped.
            /// </summary>
            public void Clear()
            {
                StartX = float.MaxValue;
                EndX = float.MinValue;
            }
            public float StartX = Single.MaxValue;
            public float EndX = Single.MinValue;
        }

        /// <summary>
        /// Only entries whose Name equals a segment's SegmentGroupName get a header; the control
        /// never adds or removes entries itself.
        /// </summary>
        public List<SegmentGroup> SegmentGroups = new List<SegmentGroup>();

        /// <summary>
        /// Static, so it is shared by every instance; CalculateDrawRectangle reserves this height
        /// at the top and bottom when headers are shown, and Paint uses it as the header band
        /// height.
        /// </summary>
        public static float SegmentGroupLabelHeight = 22.0f;

        // misc variables
        protected bool bShowHitInfo;
        /// <summary>
        /// Set only by RefreshProtocol from ZoomLevel; CalculateDrawRectangle multiplies the
        /// content width by it to size the scroll area.
        /// </summary>
        protected float fZoomFactor = 1.0f;
        protected float fTempMin = 0.0f;
        protected float fTempMax = 100.0f;
        /// <summary>
        /// Copied into each SegmentView at rebuild and checked by the click handlers, so a change
        /// reaches the views only on the next RefreshProtocol.
        /// </summary>
        protected bool bAllowEdit = false;
        protected bool bAnnotateTimes = true;

        // drawing variables
        private RectangleF drawRect = new RectangleF();
        /// <summary>
        /// Rebuilt by CalculateDrawRectangle to the same rectangle as drawRect.
        /// </summary>
        private RectangleF rectTemperatureRegion = new RectangleF();
        static Pen penBorder = new Pen(Color.Black, 1f);

        private ProtocolModelTemplate template = null;
        /// <summary>
        /// Holds SegmentView objects in template order; it is cleared and refilled on every
        /// RefreshProtocol, so view references kept from an earlier rebuild no longer match what is
        /// drawn.
        /// </summary>
        private ArrayList arSegments = new ArrayList();

        /// <summary>
        /// Passed to each SegmentView at rebuild and to the slice editor dialog.
        /// </summary>
        public bool EnableImageCapture { get; set; } = true;
#pragma warning disable 0108
        public float ZoomFactor { get { return fZoomFactor; } }
#pragma warning restore 0108
        public bool ShowHitInfo { get { return bShowHitInfo; } set { bShowHitInfo = value; } }
        public float TempMin { get { return fTempMin; } set { fTempMin = value; } }
        public float TempMax { get { return fTempMax; } set { fTempMax = value; } }
        public bool ShowSegmentGroupHeader { get; set; } = false;
        public bool AllowEdit { get { return bAllowEdit; } set { bAllowEdit = value; } }
        public bool AnnotateTimes { get { return bAnnotateTimes; } set { bAnnotateTimes = value; } }
        /// <summary>
        /// Exposes the designer image list, whose 14 images are given name keys in
        /// InitializeComponent.
        /// </summary>
        public ImageList images { get { return this.imageList1; } }

        /// <summary>
        /// Any value set here is replaced by the next CalculateDrawRectangle.
        /// </summary>
        public RectangleF DrawRectangle { get { return drawRect; } set { drawRect = value; } }
        public RectangleF TemperatureRegion { get { return rectTemperatureRegion; } }

        public ProtocolModelTemplate ProtocolModel { get { return template; } }

        FitTypeEnum ZoomLevel = FitTypeEnum.ZoomToFit;
        /// <summary>
        /// Setting the zoom mode rebuilds and repaints at once.
        /// </summary>
        public FitTypeEnum Zoom { get { return ZoomLevel; } set { ZoomLevel = value; RefreshProtocol(); } }

        /// <summary>
        /// Lower bound on slice width in the ZoomToFit and StaticSlice modes; StaticSegment ignores
        /// it.
        /// </summary>
        private int slicesizeMin = 50;
        private int staticslicesize = 50;
        private int staticsegmentsize = 200;
        /// <summary>
        /// Each of these setters triggers a full rebuild.
        /// </summary>
        public int SliceSizeMin { get { return slicesizeMin; } set { slicesizeMin = value; RefreshProtocol(); } }
        public int StaticSliceSize { get {return staticslicesize; } set {staticslicesize = value; RefreshProtocol();} }
        public int StaticSegmentSize { get {return staticsegmentsize; } set {staticsegmentsize = value; RefreshProtocol();} }

        /// <summary>
        /// ZoomToFit, StaticSlice and StaticSegment fix slice widths in CalculateDrawRectangle;
        /// every other mode leaves widths to the views and only sets the zoom factor in
        /// RefreshProtocol.
        /// </summary>
        public enum FitTypeEnum
        {
            Zoom100,
            Zoom150,
            Zoom200,
            Zoom300,
            Zoom50,
            ZoomToFit,
            StaticSlice,
            StaticSegment,
        }

        public ProtocolControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the tooltip asks for text. mouseLocation gets the same scroll correction as in
        /// the mouse handlers. A slice hit wins over the segment that contains it, and the tip
        /// stays cleared when nothing is hit.
        /// </summary>
        void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e)
        {
            tooltip.ClearTooltip();

            Size scrollOffset = new Size(this.AutoScrollPosition);
            Point pt = e.mouseLocation;
            pt.X -= scrollOffset.Width;
            pt.Y -= scrollOffset.Height;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);

            if (sliceHit != null)
            {
                tooltip.TipText = sliceHit.GetHighlightTooltip();
            }
            else if (segmentHit != null)
            {
                tooltip.TipText = segmentHit.GetHighlightTooltip();
            }
        }

        /// <summary>
        /// Works in two passes: the first measures how much width each slice needs beyond a fixed
        /// 100 px placeholder, the second sets each segment's slice width for the zoom mode and
        /// lays the segments out. Example for ZoomToFit: a client width of 520, an extra width of
        /// 110.4 (ceiling 111) and 8 slices give floor((510 - 111) / 8) = 49, which is then raised
        /// to the default minimum of 50.
        /// </summary>
        public void CalculateDrawRectangle()
        {
            int iTotalSlices = 0;
            float fStaticSliceWidth = 0.0f;         // slice width from slices with static size
            // With headers shown, the layout starts below the top header band and ends
            // SegmentGroupLabelHeight above the bottom.
            float fStartY = ShowSegmentGroupHeader?SegmentGroupLabelHeight:0;
            float fEndY = ShowSegmentGroupHeader ? this.ClientRectangle.Height - SegmentGroupLabelHeight:this.ClientRectangle.Height;

            SliceView prevSliceView = null;

            // calculate total slices
            for(int i=0; i<arSegments.Count; i++)
            {
                SegmentView sView = (SegmentView)arSegments[i];
                for(int j=0; j<sView.arSlices.Count; j++)
                {
                    SliceView slView = (SliceView)sView.arSlices[j];
                    // places holder to calculate actual static width
                    slView.StaticSliceWidth = 100;
                    slView.UseStaticSliceWidth = true;
                    
                    slView.CalculateDrawRectangle(fStartY, fEndY, prevSliceView);
                    fStaticSliceWidth += (slView.DrawRectangle.Width-100.0f);
                    prevSliceView = slView;
                }
                iTotalSlices += sView.arSlices.Count;
            }
 
            // second pass, calculate static slice width
            float fx = 0.0f;
            SliceView lastSlice = null;

            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView seg = (SegmentView)arSegments[i];
                if (Zoom == FitTypeEnum.ZoomToFit)
                {
                    // The inputs don't change inside this loop, so every segment gets the same
                    // slice width here.
                    int sw = (int)(Math.Ceiling(fStaticSliceWidth));
                    int newsw = (int)(Math.Floor(((float)(this.ClientRectangle.Width - 10) - (float)sw) / iTotalSlices));
                    seg.UseStaticSliceWidth = true;
                    seg.StaticSliceWidth = newsw;
                    if (seg.StaticSliceWidth < slicesizeMin)
                    {
                        seg.StaticSliceWidth = slicesizeMin;
                    }
                }
                else if (Zoom == FitTypeEnum.StaticSlice)
                {
                    seg.UseStaticSliceWidth = true;
                    seg.StaticSliceWidth = StaticSliceSize;
                    if (seg.StaticSliceWidth < slicesizeMin)
                    {
                        seg.StaticSliceWidth = slicesizeMin;
                    }
                }
                else if (Zoom == FitTypeEnum.StaticSegment)
                {
                    seg.UseStaticSliceWidth = true;
                    // Integer division: 200 over 3 slices gives 66. A segment with no slices keeps
                    // whatever StaticSliceWidth it already had.
                    if (seg.arSlices.Count > 0)
                        seg.StaticSliceWidth = staticsegmentsize / seg.arSlices.Count;
                }
                else
                {
                    // The fixed-percentage zoom modes let each view size its own slices.
                    seg.UseStaticSliceWidth = false;
                }
                // lastSlice is passed by reference so the next segment is laid out after this
                // one's last slice; fx totals the segment widths.
                seg.CalculateDrawRectangle(fStartY, fEndY - 1f, ref lastSlice);
                fx += seg.DrawRectangle.Width;
            }

            // Adds 5 px of padding to the total width; both rectangles start at the client's left
            // edge.
            rectTemperatureRegion = new RectangleF(this.ClientRectangle.Left + 0, fStartY, fx + 5.0f, fEndY - 1f);
            drawRect = new RectangleF(this.ClientRectangle.Left + 0, fStartY, fx + 5.0f, fEndY - 1f);

            // Only the width drives scrolling. When the scaled content fits the client width, the
            // minimum scroll size is cleared; otherwise the scaled width becomes the minimum, e.g.
            // 600 px at Zoom150 gives 900.
            Size size = new Size();
            size.Height = 1;
            size.Width = (int)(drawRect.Width * fZoomFactor);
            if (this.ClientRectangle.Width > size.Width)
            {
                this.AutoScrollMinSize = new Size(0, 0);
            }
            else
            {
                this.AutoScrollMinSize = size;
            }
        }


        /// <summary>
        /// Refreshing a protocol involves laying out the template
        /// into view objects that know how to draw themselves 
        /// with the appropriate scaling constants
        /// </summary>
        public bool RefreshProtocol()
        {
            // Views are rebuilt from scratch each time, so highlight flags and any other state
            // held only in the old views are lost.
            arSegments.Clear();

            // Load protocol -> segment & slice templates
            // Load segments -> slice templates 
            if(template != null)
            {
                for (int i = 0; i < template.Segments.Count; i++)
                {
                    ProtocolSegmentTemplate st = (ProtocolSegmentTemplate)template.Segments[i];
                    SegmentView sView = new SegmentView(this);
                    sView.AllowEdit = bAllowEdit;
                    sView.EnableImageCapture = EnableImageCapture;
                    // A segment whose LoadSegment returns false is left out of layout, hit-testing
                    // and drawing.
                    if (sView.LoadSegment(st) == true)
                    {
                        arSegments.Add(sView);
                    }
                }
            }
 

            //zoom based on enumeration
            switch(ZoomLevel)
            {
                case FitTypeEnum.Zoom100:
                    fZoomFactor = 1.0f;
                    break;
                case FitTypeEnum.Zoom150:
                    fZoomFactor = 1.50f;
                    break;
                case FitTypeEnum.Zoom200:
                    fZoomFactor = 2.0f;
                    break;
                case FitTypeEnum.Zoom300:
                    fZoomFactor = 3.0f;
                    break;
                case FitTypeEnum.Zoom50:
                    fZoomFactor = 0.5f;
                    break;
                case FitTypeEnum.ZoomToFit:
                    fZoomFactor = 1.0f;
                    break;
                case FitTypeEnum.StaticSlice:
                case FitTypeEnum.StaticSegment:
                    fZoomFactor = 1.0f;
                    break;
            }
           
        
            // Layout must run after the views are rebuilt and the factor is set; Invalidate
            // followed by Update and Refresh repaints before the method returns. The result is
            // always true.
            CalculateDrawRectangle();
            this.Invalidate();
            this.Update();
            this.Refresh();
            return true;
        }

        /// <summary>
        /// Stores the template and rebuilds; with null, no views are built and Paint draws nothing.
        /// </summary>
        public bool LoadProtocol(ProtocolModelTemplate protocol)
        {
            // Load protocol
            this.template = protocol;
            return RefreshProtocol();
        }



        /// <summary>
        /// Draws in content coordinates. AutoScrollPosition is zero or negative when scrolled, so
        /// translating by it shifts the picture left; the mouse handlers undo the same offset on
        /// input points.
        /// </summary>
        private void ProtocolView_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;


            // draw protocol
            g.TranslateTransform(this.AutoScrollPosition.X , this.AutoScrollPosition.Y);

            // draw 
            if (template == null) return;

            // Group spans are recomputed on every paint from the segments' current rendered
            // rectangles.
            foreach (var itm in SegmentGroups)
            {
                itm.Clear();
            }

            SliceView prevSlice = null;
            float fx = 0.0f;
            for (int i = 0; i < arSegments.Count; i++)
            {

                SegmentView seg = (SegmentView)arSegments[i];
                // Each segment is drawn at the running offset fx and receives the last slice of
                // the previous segment through prevSlice; fx then advances by the width the
                // segment actually rendered.
                seg.Draw(g, fx, ref prevSlice);
                if (ShowSegmentGroupHeader)
                {
                    SegmentGroup item = SegmentGroups.FirstOrDefault(x => x.Name == seg.Segment.SegmentGroupName);
                    if (item != null)
                    {
                        item.StartX = Math.Min(item.StartX, fx);
                        item.EndX = Math.Max(item.EndX, fx + seg.RenderedRect.Width);
                    }
                }
                
                fx += seg.RenderedRect.Width;
                // When the control is disabled, a half-transparent gray layer is drawn over each
                // segment.
                if (!Enabled)
                {
                    using (Brush b = new SolidBrush(Color.FromArgb(128, Color.DimGray)))
                    {
                        g.FillRectangle(b, seg.RenderedRect);
                    }
                }
            }
            if (ShowSegmentGroupHeader)
            {
                foreach (var item in SegmentGroups)
                {
                    // A group matched by no segment still has StartX at float.MaxValue and is
                    // skipped.
                    if (item.StartX <= item.EndX)
                    {
                        // The band sits at y 0, in the space CalculateDrawRectangle leaves above
                        // the segments; long names are cut with an ellipsis.
                        RectangleF labelrect = new RectangleF(item.StartX, 0, item.EndX - item.StartX, ProtocolControl.SegmentGroupLabelHeight);
                        using (SolidBrush brush = new SolidBrush(Color.LightSteelBlue))
                        {
                            g.FillRectangle(brush, labelrect);
                            g.DrawRectangle(Pens.SteelBlue, labelrect.X, labelrect.Y, labelrect.Width, labelrect.Height);
                            using (Brush bxt = new SolidBrush(Color.FromArgb(32, 32, 32)))
                            {
                                using (Font ft = new Font("Segoe UI", 9, FontStyle.Bold))
                                {
                                    StringFormat sf = new StringFormat();
                                    sf.Alignment = StringAlignment.Center;
                                    sf.Trimming = StringTrimming.EllipsisCharacter;
                                    sf.LineAlignment = StringAlignment.Center;                        
                                    g.DrawString(item.Name, ft, bxt, labelrect, sf);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On each move the point is mapped into content coordinates, hit-tested, highlighted and
        /// repainted. Example: scrolled 100 px right, AutoScrollPosition.X is -100, so a mouse X of
        /// 20 becomes 120.
        /// </summary>
        private void ProtocolView_MouseMove(object sender, MouseEventArgs e)
        {

            // The tooltip is built once and bound to this control; it waits 500 ms before asking
            // tooltip_UpdateTooltip for text.
            if (tooltip == null)
            {
                tooltip = new SingleTooltipForm();
                tooltip.TooltipFont = new System.Drawing.Font("Segoe UI", 8, FontStyle.Regular);
                tooltip.UpdateTooltip += new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                tooltip.TipDelayMS = 500;
                tooltip.Offset = new System.Drawing.Point(20, 20);
                tooltip.AddControl(this);
            }

            Size scrollOffset = new Size(this.AutoScrollPosition);
            Point pt = e.Location;
            pt.X -= scrollOffset.Width;
            pt.Y -= scrollOffset.Height;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);
 

            // A slice hit means its segment's RenderedRect contains the point, so segmentHit is
            // not null in this branch; the slice chooses the cursor.
            if (sliceHit != null)
            {
                // invalidate here
                HighlightSlice(sliceHit);
                this.Cursor = sliceHit.MouseMove(pt);

                if (ShowHitInfo)
                {
                    labelMouseOver.Show();
                    // The temperature is added to the hit label only when the point lies on the
                    // slice's first temperature line.
                    if (sliceHit.FirstTempLine.Contains(pt))
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString() + " - " + sliceHit.Temperature.ToString();
                    else
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString();
                }
                this.Refresh();
            }
            else if (segmentHit != null)
            {
                HighlightSegment(segmentHit);
                this.Cursor = segmentHit.MouseMove(pt);
                this.Refresh();
            }
            else
            {
                ClearHighlight();
                this.Refresh();
            }

            // The hit label is hidden and emptied whenever no slice is under the mouse, even if
            // ShowHitInfo is on.
            if (sliceHit == null)
            {
                labelMouseOver.Hide();
                labelMouseOver.Text = "";
            }
            


        }

        /// <summary>
        /// Checks a segment's rectangle before its slices and returns the first slice containing
        /// the point, or null; the point must already be in content coordinates.
        /// </summary>
        private SliceView SliceHitTest(Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView seg = (SegmentView)arSegments[i];
                if (seg.RenderedRect.Contains(pt))
                {
                    for (int j = 0; j < seg.arSlices.Count; j++)
                    {
                        SliceView slice = (SliceView)seg.arSlices[j];
                        if (slice.RenderedRect.Contains(pt))
                        {
                            return slice;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the first segment whose rendered rectangle contains the point, or null.
        /// </summary>
        private SegmentView SegmentHitTest(Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView seg = (SegmentView)arSegments[i];
                if (seg.RenderedRect.Contains(pt))
                {
                    return seg;
                }
            }
            return null;
        }




        #region ClickHandlers


        // a generic mechanism, so clients can do somerthing interesting here
        public delegate void SliceClickedEventHandler(object sender, SliceClickedEventArgs e);
        public class SliceClickedEventArgs : EventArgs
        {
            public SliceView slice;
            public MouseEventArgs mouseEvents;
        }
        public event SliceClickedEventHandler SliceClicked;
        /// <summary>
        /// Raised by the click handler after the slice has handled the click itself; nothing is
        /// raised without subscribers.
        /// </summary>
        public virtual void OnSliceClicked(SliceView slice, MouseEventArgs e)
        {
            SliceClickedEventArgs args = new SliceClickedEventArgs();
            args.slice = slice;
            args.mouseEvents = e;
            if (SliceClicked != null)
                SliceClicked(this, args);
        }


        // a generic mechanism, so clients can do somerthing interesting here
        public delegate void SegmentClickedEventHandler(object sender, SegmentClickedEventArgs e);
        public class SegmentClickedEventArgs : EventArgs
        {
            public SegmentView segment;
            public MouseEventArgs mouseEvents;
        }
        public event SegmentClickedEventHandler SegmentClicked;
        public virtual void OnSegmentClicked(SegmentView segment, MouseEventArgs e)
        {
            SegmentClickedEventArgs args = new SegmentClickedEventArgs();
            args.segment = segment;
            args.mouseEvents = e;
            if (SegmentClicked != null)
                SegmentClicked(this, args);
        }

        public event EventHandler ProtocolModified;
        /// <summary>
        /// Subscribers get null as EventArgs, not EventArgs.Empty.
        /// </summary>
        public virtual void OnProtocolModified()
        {
            if (ProtocolModified != null)
                ProtocolModified(this, null);
        }

        /// <summary>
        /// Resets the highlight on every segment and on every slice in it.
        /// </summary>
        void ClearHighlight()
        {
            // clear highlight from all slices
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView seg = (SegmentView)arSegments[i];
                seg.ClearHighlight();
                for (int j = 0; j < seg.arSlices.Count; j++)
                {
                    SliceView slice = (SliceView)seg.arSlices[j];
                    slice.ClearHighlight();
                }
            }
        }

        /// <summary>
        /// Clears all highlights first, so only this slice and its parent segment stay lit.
        /// </summary>
        void HighlightSlice(SliceView sliceHit)
        {
            ClearHighlight();
            if (sliceHit != null)
            {
                sliceHit.ParentSegmentView.Highlight = true;
                sliceHit.Highlight = true;
            }
        }

        void HighlightSegment(SegmentView segmentHit)
        {
            ClearHighlight();
            if (segmentHit != null)
            {
                segmentHit.Highlight = true;
            }
        }


        /// <summary>
        /// One click can raise both SliceClicked and SegmentClicked, since a slice hit also lies
        /// inside a segment. The rebuild runs afterwards whether or not anything was hit.
        /// </summary>
        private void ProtocolControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (bAllowEdit == false) return;

            Size scrollOffset = new Size(this.AutoScrollPosition);
            Point pt = e.Location;
            pt.X -= scrollOffset.Width;
            pt.Y -= scrollOffset.Height;


            SliceView sliceHit = SliceHitTest(pt);
            if (sliceHit != null)
            {
                sliceHit.MouseClick(pt);
                OnSliceClicked(sliceHit, e);
            }

            SegmentView segmentHit = SegmentHitTest(pt);
            if (segmentHit != null)
            {
                segmentHit.MouseClick(pt);
                OnSegmentClicked(segmentHit, e);
            }

            RefreshProtocol();
        }


        #endregion

        /// <summary>
        /// A slice hit opens the slice editor; otherwise a segment hit opens the segment editor.
        /// Both editors work on the template objects, and only OK raises ProtocolModified and
        /// rebuilds. The dialog is disposed after either OK or cancel.
        /// </summary>
        private void ProtocolControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (bAllowEdit == false) return;

            Size scrollOffset = new Size(this.AutoScrollPosition);
            Point pt = e.Location;
            pt.X = pt.X - scrollOffset.Width;
            pt.Y = pt.Y - scrollOffset.Height;

            // Disable editing in view mode
            if (!AllowEdit)
                return;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);

            if (sliceHit != null)
            {
                SlicePropEditorFOrm frm = new SlicePropEditorFOrm(sliceHit.ParentSegmentView.Segment, sliceHit.Slice, this.ProtocolModel);
                frm.EnableImageCapture(EnableImageCapture);
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    OnProtocolModified();
                    RefreshProtocol();
                }
                frm.Dispose();
            }
            else if (segmentHit != null)
            {
                SegmentPropEditorForm frm = new SegmentPropEditorForm(segmentHit.Segment, this.ProtocolModel);
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    OnProtocolModified();
                    RefreshProtocol();
                }
                frm.Dispose();
            }
        }



        /// <summary>
        /// Resize, SizeChanged and ClientSizeChanged each trigger a full rebuild, so one size
        /// change can cause several rebuilds.
        /// </summary>
        private void ProtocolControl_Resize(object sender, EventArgs e)
        {
            RefreshProtocol();
        }





        private void ProtocolControl_SizeChanged(object sender, EventArgs e)
        {
            RefreshProtocol();
        }

        private void ProtocolControl_ClientSizeChanged(object sender, EventArgs e)
        {
            RefreshProtocol();
        }

        private void ProtocolControl_MouseHover(object sender, EventArgs e)
        {
            Size scrollOffset = new Size(this.AutoScrollPosition);
            Point pt = this.PointToClient(Control.MousePosition);
            pt.X -= scrollOffset.Width;
            pt.Y -= scrollOffset.Height;
        }

        /// <summary>
        /// Clears highlighting so nothing stays lit after the mouse leaves.
        /// </summary>
        private void ProtocolControl_MouseLeave(object sender, EventArgs e)
        {
            ClearHighlight();
            this.Refresh();
        }




        private void ProtocolControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }


       
    }
}
