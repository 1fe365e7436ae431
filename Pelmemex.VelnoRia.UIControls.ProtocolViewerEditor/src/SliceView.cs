/*
 * Lays out and paints one protocol slice as a column, with a header, a temperature line, optional
 * step-increment lines, an image-capture strip and a duration band, and turns clicks on its header
 * icons into slice edits. CalculateDrawRectangle must run first: it builds the layout in unzoomed
 * units, with x starting at 0. Draw then applies the parent control's ZoomFactor and a startX
 * offset, paints, and records icon rectangles in hitRectangles. MouseMove and MouseClick test the
 * pointer against the rectangles from the most recent Draw. A previous SliceView, once drawn,
 * supplies the point its temperature line ended at, so neighbouring slices are drawn in order and
 * joined by a transition line.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public class SliceView
    {
        /// <summary>
        /// Keys of hitRectangles. highlightEnum holds the entry under the pointer as found by the
        /// last MouseMove.
        /// </summary>
        private enum hitEnumeration
        {
            none = 0,
            sliceLabel,
            durationLabel,
            tempLabel,
            image,
            addleft,
            addright,
            remove,
            edit,
            camera
        }

        /// <summary>
        /// Only the width is read: 25 layout units are added to a slice whose capture mode is not
        /// onComplete, and scaled by zoom when the capture strip is drawn.
        /// </summary>
        private static SizeF CaptureImageIconSize = new SizeF(25, 25);
        /// <summary>
        /// Height of the bottom band that shows the duration and the step-increment label. It is
        /// subtracted from the body in both layout and drawing.
        /// </summary>
        private static float durationHeight = 16;
        /// <summary>
        /// Edge length of each toolbar icon and the height of each icon row in the header. When
        /// editing is allowed, the header grows by two of these rows.
        /// </summary>
        public static float imageSize = 16;

        /// <summary>
        /// These drawing objects are static and shared by every SliceView. Draw sets Alignment on
        /// penBorder and penAnnotationLine, which changes them for all instances.
        /// </summary>
        private static Pen penBorder = new Pen(System.Drawing.Color.FromArgb(255, 123, 133, 167));
        private static Brush brushBackground = new SolidBrush(System.Drawing.Color.FromArgb(209, 210, 216));
        private static Brush brushImageCapture = new SolidBrush(System.Drawing.Color.FromArgb(192, System.Drawing.Color.WhiteSmoke));
        private static Brush brushSlice = new SolidBrush(System.Drawing.Color.FromArgb(233, 234, 240));
        private static Brush brushSliceLabel = new SolidBrush(System.Drawing.Color.FromArgb(211, 214, 225));
        private static Brush brushTempLine = new SolidBrush(System.Drawing.Color.FromArgb(240, 170, 38, 46));
        private static Pen penSliceTransition = new Pen(System.Drawing.Color.FromArgb(240, 170, 38, 46), 2);
        private static Pen penAnnotationLine = new Pen(System.Drawing.Color.FromArgb(32, 0, 0, 0), 1);
        private static Font fontLabel = new Font("Segoe UI", 10, FontStyle.Regular);
        private static Font fontNumeric = new Font("Segoe UI", 9, FontStyle.Regular);
        private static Brush brushAnnotation = new SolidBrush(System.Drawing.Color.FromArgb(32, 32, 32));

        private static Pen penSegmentTransition = new Pen(System.Drawing.Color.FromArgb(240, 255, 0, 0), 2);
        private static Pen penBoundingBorder = new Pen(System.Drawing.Color.Red, 1);

        /// <summary>
        /// Passed to every slice editor dialog opened from MouseClick.
        /// </summary>
        public bool EnableImageCapture { get; set; } = true;

        private bool useStaticSliceWidth = false;
        /// <summary>
        /// When true, CalculateDrawRectangle gives every slice StaticSliceWidth units and a fixed
        /// ramp of 10, instead of widths taken from durations.
        /// </summary>
        public bool UseStaticSliceWidth
        {
            get { return useStaticSliceWidth;  }
            set { useStaticSliceWidth = value;  }
        }

        /// <summary>
        /// headerHeight is recomputed from headerHeightBase in CalculateDrawRectangle according to
        /// AllowEdit. headerOffset is a gap between the header and the top of the temperature
        /// scale.
        /// </summary>
        private float headerHeightBase = 24;
        private float headerHeight = 24;
        private float headerOffset = 10;

        private int staticSliceWidth = 100;

        public int StaticSliceWidth
        {
            get { return staticSliceWidth; }
            set { staticSliceWidth = value; }
        }

        /// <summary>
        /// Resets both the hovered icon and the Highlight flag, so the next Draw paints no toolbar
        /// and records no icon rectangles.
        /// </summary>
        public void ClearHighlight()
        {
			highlightEnum = hitEnumeration.none;
            highlight = false;
        }
        
        private bool highlight = false;
        /// <summary>
        /// DrawToolbar only paints icons, and registers their click rectangles, while this is true
        /// and AllowEdit is set. Without it a click finds nothing to hit.
        /// </summary>
        public bool Highlight
        {
            get
            {
                return highlight;
            }
            set
            {
                highlight = value;
            }
        }

        /// <summary>
        /// Reads the icon found by the last MouseMove. Labels and no hit give an empty string.
        /// </summary>
        public string GetHighlightTooltip()
		{
            if (highlightEnum == hitEnumeration.addleft) { return "Insert slice before"; }
			if (highlightEnum == hitEnumeration.addright) { return "Insert slice after"; }
			if (highlightEnum == hitEnumeration.edit) { return "Edit slice"; }
			if (highlightEnum == hitEnumeration.remove) { return "Remove slice"; }

			return String.Empty;
		}

		/// <summary>
		/// Returns 0 until LoadSlice has supplied a slice.
		/// </summary>
		public float Duration
        {
            get
            {
                if (slice == null)
                {
                    return 0;
                }
                return slice.Duration;
            }
        }

        public float Temperature
        {
            get
            {
                if (slice == null)
                {
                    return 0;
                }
                return (float)slice.Temperature;
            }
        }

        /// <summary>
        /// Decides the header height in CalculateDrawRectangle, so layout must be recalculated
        /// after changing it. MouseClick ignores all clicks while it is false.
        /// </summary>
        protected bool bAllowEdit = false;
        public bool AllowEdit
        {
            get
            {
                return bAllowEdit;
            }
            set
            {
                bAllowEdit = value;
            }
        }

        private RectangleF drawRect = new RectangleF();
        /// <summary>
        /// Unzoomed layout of the whole column, including ramp, capture strip and increment width,
        /// with x starting at 0.
        /// </summary>
        public RectangleF DrawRectangle
        {
            get
            {
                return this.drawRect;
            }
            set
            {
                this.drawRect = value;
            }
        }

        private RectangleF rectRendered = new RectangleF();
        /// <summary>
        /// Screen-space rectangle of the column after Draw applied zoom and startX. Only x and
        /// width are scaled, not heights.
        /// </summary>
        public RectangleF RenderedRect
        {
            get
            {
                return this.rectRendered;
            }
            set
            {
                this.rectRendered = value;
            }
        }

        private RectangleF rectBorder = new RectangleF();
        public RectangleF BorderRect
        {
            get
            {
                return drawRect;
            }
        }
        private ProtocolSliceTemplate slice = null;
        public ProtocolSliceTemplate Slice
        {
            get
            {
                return this.slice;
            }
        }


        private SegmentView parentSeg = null;
        public SegmentView ParentSegmentView
        {
            get
            {
                return this.parentSeg;
            }
        }

        /// <summary>
        /// Supplies the temperature range, zoom factor, image list and protocol model, and is
        /// notified after every edit.
        /// </summary>
        private ProtocolControl parentControl = null;

        /// <summary>
        /// Unzoomed rectangles of the step-increment lines built by CalculateDrawRectangle, one per
        /// temperature step, left to right.
        /// </summary>
        private ArrayList m_arTemperatureLines = new ArrayList();

        /// <summary>
        /// Unzoomed rectangle of the slice's own temperature line, 3 units tall.
        /// </summary>
        private RectangleF rcTempLine = new RectangleF();
        /// <summary>
        /// Screen-space end segment of the temperature line as last drawn. The next slice reads it
        /// through LastTempLine to draw the transition line.
        /// </summary>
        private RectangleF rcLastTempLineRendered = new RectangleF();
        private RectangleF rcFirstTempLineRendered = new RectangleF();
        /// <summary>
        /// Unzoomed area to the right of the slice body that holds the increment lines. It stays
        /// empty when there is no increment end slice.
        /// </summary>
        private RectangleF rectTemperatureLinesBorder = new RectangleF();

        private hitEnumeration highlightEnum = hitEnumeration.none;
        /// <summary>
        /// Maps a hitEnumeration key to its screen rectangle. Draw replaces it on each call and
        /// DrawToolbar fills it.
        /// </summary>
        private Hashtable hitRectangles = new Hashtable();

        /// <summary>
        /// Screen-space rectangles computed during Draw and reused by the helper methods it calls
        /// afterwards.
        /// </summary>
        private RectangleF shiftedBorderRect = new RectangleF();
        private RectangleF stepincrect = new RectangleF();
        private RectangleF durationrect = new RectangleF();
        private RectangleF headerRect = new RectangleF();

        /// <summary>
        /// Only stores the owners. A slice is attached later through LoadSlice.
        /// </summary>
        public SliceView(SegmentView seg, ProtocolControl parent)
        {
            this.parentSeg = seg;
            this.parentControl = parent;
        }

        /// <summary>
        /// Stores the slice and reports success without recalculating layout.
        /// CalculateDrawRectangle has to be called before the next Draw.
        /// </summary>
        public bool LoadSlice(ProtocolSliceTemplate slice)
        {
            this.slice  = slice;
            return true;
        }

        public override string ToString()
        {
            if (slice == null)
            {
                return "Invalid Slice";
            }
            return this.slice.Name;
        }

        /// <summary>
        /// Read by the following slice's Draw as the start point of its transition line, so this
        /// slice must be drawn first.
        /// </summary>
        public RectangleF LastTempLine
        {
            get
            {
                return this.rcLastTempLineRendered;
            }
            set
            {
                this.rcLastTempLineRendered = value;
            }
        }

        public RectangleF FirstTempLine
        {
            get
            {
                return this.rcFirstTempLineRendered;
            }
            set
            {
                this.rcFirstTempLineRendered = value;
            }
        }

        /// <summary>
        /// Computes the time spent ramping from the previous slice's temperature, capped at this
        /// slice's duration. Returns 0 for the first slice or when the model cannot give a ramp
        /// rate.
        /// </summary>
        public float GetRampOffset( SliceView previousSlice)
        {
            float rampOffset = 0.0f;

            if (previousSlice != null)
            {
                float ROCS = 1.0f;
                // ROCS is filled in by the model as degrees per time unit. A false return means no
                // ramp is drawn.
                if (!parentControl.ProtocolModel.CalculateRampRate(slice, ref ROCS))
                {
                    return 0.0f;
                }
                // The absolute value makes the ramp length the same for heating and cooling.
                float deltaDegrees = (float)Math.Abs(slice.Temperature - previousSlice.Temperature);

                try
                {
                    // Worked case: a previous slice at 60 and this one at 95 with a rate of 5
                    // gives 35 / 5 = 7. With a duration of 5 the result is capped to 5.
                    rampOffset = deltaDegrees / ROCS ;

                    if (rampOffset > slice.Duration)
                    {
                        rampOffset = slice.Duration;
                    }
                }
                catch
                {
                    rampOffset = 0;
                }
            }

            return rampOffset;

        }

        /// <summary>
        /// Builds the unzoomed layout. Width comes from the duration (or the static width), plus
        /// the ramp when the slice waits for temperature, plus the capture strip, plus any
        /// step-increment area. The vertical position follows a scale that maps TempMax to the top
        /// of the value area.
        /// </summary>
        public void CalculateDrawRectangle( float top, float height, SliceView previousSlice )
        {
            // Cleared before the null check, so a view without a slice or control draws no
            // increment lines, while drawRect keeps its previous value.
            m_arTemperatureLines.Clear();

            if (slice != null && parentControl != null)
            {
                float rampOffset = GetRampOffset(previousSlice);

                float widthSlice = (float)slice.Duration;
                if (UseStaticSliceWidth)
                {
                    // In static mode the ramp is a fixed 10 units whenever a previous slice
                    // exists, whatever the temperature difference.
                    if (previousSlice != null)
                    {
                        rampOffset = 10;
                    }
                    widthSlice = staticSliceWidth;

                }
                float width = widthSlice;

                // Waiting for temperature adds the ramp before the hold, so the column grows.
                // Without waiting, the ramp eats into the hold, as the temp-line rectangle below
                // shows.
                if (slice.WaitToReachTemp)
                {
                    // account for ramp rate left to right.
                    width = widthSlice + rampOffset;
                }

                // Capture modes other than onComplete get an extra 25-unit strip at the right.
                if (slice.CaptureImage && slice.ImageCaptureMode != eCaptureMode.onComplete)
                {
                    width += CaptureImageIconSize.Width;
                }
                
	            float incrementDwell = 0;

                // Counts each step from Temperature + increment up to the end temperature
                // inclusive. Every step dwells for the end slice's duration. Example: 60 to 65 by
                // 1 gives steps 61 through 65, five steps, and with an end duration of 10 the
                // dwell is 50.
                if (slice.TempIncrementEndSlice != null && slice.TemperatureIncrement > 0) 
	            {
					double deltaTemp = slice.TempIncrementEndSlice.Temperature - slice.Temperature;
					float increment = (float)slice.TemperatureIncrement;			
                    if (deltaTemp > 0)
                    {
                        float t = (float)slice.Temperature + increment;
                        while (t <= slice.TempIncrementEndSlice.Temperature)
                        {
                            incrementDwell += slice.TempIncrementEndSlice.Duration;
                            t += increment;
                        }
		            }
	            }

                float incrementWidth = 0;
                // In static mode the body shrinks to a fifth of the static width, at least 30, and
                // the steps share the rest. Example: width 100 gives 20, raised to 30. The unit is
                // 70 / 50 = 1.4, each step is 10 × 1.4 = 14 wide, and five steps fill 70, so the
                // total stays 100.
                if (UseStaticSliceWidth && slice.TempIncrementEndSlice != null)
                {
                    if (incrementDwell > 0)
                    {
                        widthSlice = this.StaticSliceWidth / 5;
                        if (widthSlice < 30)
                        {
                            widthSlice = 30;
                        }
                        float incrementWidthUnit = (staticSliceWidth - widthSlice) / incrementDwell;
                        incrementWidth = (float)((float)slice.TempIncrementEndSlice.Duration * incrementWidthUnit);
                    }
                }
                else
                {
                    // In duration mode each step is as wide as the end slice's duration, and the
                    // whole dwell extends the column.
                    if (slice.TempIncrementEndSlice != null)
                    {
                        incrementWidth = (float)slice.TempIncrementEndSlice.Duration;
                    }
                    width += incrementDwell;
                }

                float heightTemperature = 0;
                // When editing is allowed, the header holds an icon row above and below the name:
                // 16 × 2 + 24 = 56 instead of 24.
                if (!this.bAllowEdit)
                {
               		headerHeight = headerHeightBase;
				}  
				else
				{
                	headerHeight = (imageSize * 2) + headerHeightBase;
                }

                heightTemperature = headerHeight + headerOffset;
                // Vertical space left for the temperature scale after the header, the gap and the
                // duration band.
                float heightValues = height - heightTemperature - durationHeight;

                // A zero range becomes 1 so the division below cannot fail. Adding 2 leaves spare
                // space below TempMin, because positions are measured down from TempMax.
                float range = parentControl.TempMax - parentControl.TempMin;
                if (range == 0)
                {
                    range = 1;
                }
                range = range + 2;
                float degree = heightValues / range;
                // Example: height 300 without editing gives 300 − 34 − 16 = 250. TempMax 95 and
                // TempMin 55 give a range of 42, about 5.95 per degree, so 60 degrees sits 35 ×
                // 5.95 ≈ 208 below the scale top.
                float yTemp = (parentControl.TempMax - (float)slice.Temperature) * degree;

                // When waiting, the body starts after the ramp and the line spans the full width.
                // Otherwise the body starts at 0 and the line starts at rampOffset, shortened by
                // the ramp.
                if (slice.WaitToReachTemp)
                {
                    rectBorder = new RectangleF(rampOffset, top, widthSlice, height);
                    rcTempLine = new RectangleF(rampOffset, top + yTemp + heightTemperature, widthSlice, 3);
                }
                else
                {
                    rectBorder = new RectangleF(0, top, widthSlice, height);
                    rcTempLine = new RectangleF(rampOffset, top + yTemp + heightTemperature, widthSlice - rampOffset, 3);
                }
 
                // Increment lines continue from the right end of the slice's own line.
                float xIncrement = rcTempLine.Right;
               
                rectTemperatureLinesBorder = new RectangleF(0, 0, 0, 0); // ret as init.. set to 0 distance below if there is an increment step

                if (slice.TempIncrementEndSlice != null)
                {
                    float incrementWidthRendered = 0;
                    if (slice.TemperatureIncrement > 0)
                    {
                        double deltaTemp = slice.TempIncrementEndSlice.Temperature - slice.Temperature;
                        float increment = (float)slice.TemperatureIncrement;
                        if (deltaTemp > 0)
                        {
                            float t = (float)slice.Temperature + increment;
                            // Uses the same stepping as the dwell count above, so the number of
                            // lines matches the steps counted there. Each line drops or rises to
                            // its own temperature level.
                            while (t <= slice.TempIncrementEndSlice.Temperature)
                            {
                                yTemp = (parentControl.TempMax - t) * degree;

                                RectangleF rcT = new RectangleF(xIncrement, top + yTemp + heightTemperature, incrementWidth, 3);
                                m_arTemperatureLines.Add(rcT);
                                xIncrement += incrementWidth;
                                incrementWidthRendered += incrementWidth;
                                t += increment;
                            }
                        }
                    }
                    // Spans the increment lines to the right of the body, over the full column
                    // height.
                    rectTemperatureLinesBorder = new RectangleF(rectBorder.Right, top, incrementWidthRendered, height);
                }

                // The column always starts at x 0. Ramp and increments are inside it rather than
                // before it.
                drawRect = ( new RectangleF(0, top, width, height));
            }
        }


        /// <summary>
        /// Acts on the first recorded icon rectangle that contains the point. The rectangles come
        /// from the last Draw, so a click works only on icons painted while highlighted.
        /// </summary>
        public void MouseClick(Point pt)
        {
			if (!bAllowEdit)
			{
				return;
			}

            // Hashtable order is unspecified, but the toolbar icons sit in separate corners, so at
            // most one of them contains a point.
            IDictionaryEnumerator v = this.hitRectangles.GetEnumerator();

            while (v.MoveNext())
            {
                hitEnumeration key = (hitEnumeration)v.Key;
                RectangleF rc = (RectangleF)v.Value;

                if (rc.Contains(pt))
                {
                    // Only flips the flag. No modification notice or refresh is raised here.
                    if (key == hitEnumeration.camera)
                    {
                        slice.WaitToReachTemp = !slice.WaitToReachTemp;
                        break;
                    }

                    if (key == hitEnumeration.edit)
                    {
                        // The dialog works on this slice. The control is notified and redrawn only
                        // when the user confirms with OK.
                        SlicePropEditorFOrm dlg = new SlicePropEditorFOrm(parentSeg.Segment, this.Slice, parentControl.ProtocolModel);
                        dlg.EnableImageCapture(EnableImageCapture);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            parentControl.OnProtocolModified();
                            parentControl.RefreshProtocol();
                        }
                        dlg.Dispose();
                        break;
                    }

                    if (key == hitEnumeration.remove)
                    {
                        // The control is notified and refreshed even when DeleteSlice throws,
                        // after its message has been shown.
                        DialogResult result = MessageBox.Show("Are you sure you wish to remove this slice?", "Remove Slice", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                        if (result == DialogResult.OK)
                        {
                        // delete the slice.
                        try
                        {
                                parentSeg.Segment.DeleteSlice(this.Slice);
                            }
                            catch (Exception ex)
                            {
                                // Failure is reported to the user rather than passed up to the
                                // caller.
                                MessageBox.Show(ex.Message);
                            }

                            parentControl.OnProtocolModified();
                            parentControl.RefreshProtocol();
                        }
                        break;
                    }

                    if (key == hitEnumeration.addleft)
                    {
                        // The new slice is built from the current one and renamed. It is added
                        // before the current slice only if the dialog returns OK. On cancel it is
                        // discarded.
                        ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate(this.slice);
                        newSlice.Name = "New Slice";
                        SlicePropEditorFOrm dlg = new SlicePropEditorFOrm(parentSeg.Segment, newSlice, parentControl.ProtocolModel);
                        dlg.EnableImageCapture(EnableImageCapture);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // insert this new slice.
                            parentSeg.Segment.AddSlice(slice, ProtocolSegmentTemplate.AddSliceType.insertBefore, newSlice);
                            parentControl.OnProtocolModified();
                            parentControl.RefreshProtocol();
                        }
                        dlg.Dispose();
                        break;
                    }
                
                    if (key == hitEnumeration.addright)
                    {
                        ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate(this.slice); 
                        newSlice.Name = "New Slice";
                        SlicePropEditorFOrm dlg = new SlicePropEditorFOrm(parentSeg.Segment, newSlice, parentControl.ProtocolModel);
                        dlg.EnableImageCapture(EnableImageCapture);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // insert this new slice.
                            parentSeg.Segment.AddSlice(slice, ProtocolSegmentTemplate.AddSliceType.insertAfter, newSlice);
                            parentControl.OnProtocolModified();
                            parentControl.RefreshProtocol();
                        }
                        dlg.Dispose();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Records which icon or label lies under the point for GetHighlightTooltip and
        /// DrawHighlight, and chooses the cursor. It does not repaint, so the caller has to redraw
        /// to show the change.
        /// </summary>
        public Cursor MouseMove(Point pt)
        {
            highlightEnum = hitEnumeration.none;
            IDictionaryEnumerator v = this.hitRectangles.GetEnumerator();
            while (v.MoveNext())
            {
                hitEnumeration key = (hitEnumeration)v.Key;
                RectangleF rc = (RectangleF)v.Value;

                if (rc.Contains(pt))
                {
                    highlightEnum = key;
                    if ((highlightEnum == hitEnumeration.sliceLabel) ||
                        (highlightEnum == hitEnumeration.tempLabel) ||
		                (highlightEnum == hitEnumeration.durationLabel))
                    {
                        return Cursors.IBeam;
                    }
                    else
                    {
                        return Cursors.Default;
                    }
                }
            }
            return Cursors.Default;
        }

        /// <summary>
        /// Paints the slice at startX using the layout from CalculateDrawRectangle. Later steps
        /// read rectangles set by earlier ones, so the order of the calls below matters.
        /// </summary>
        public void Draw(Graphics gc, float startX, SliceView previousSlice)
        {
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // A fresh table each draw drops icon rectangles from earlier paints. A slice that is
            // not highlighted therefore has nothing to click.
            this.hitRectangles = new Hashtable();
            if (slice == null || parentControl == null)
            {
                return;
            }

            penBorder.Alignment = PenAlignment.Inset;
		    penAnnotationLine.Alignment = PenAlignment.Inset;

            // SLICE 
            rectRendered = new RectangleF(drawRect.Left, drawRect.Top, drawRect.Width * parentControl.ZoomFactor, drawRect.Height);
            // The column is shifted to its horizontal position in the control. Zoom was applied
            // only to the width.
            rectRendered.Offset(startX, 0);
            gc.FillRectangle(brushBackground, rectRendered);

            // top border
            shiftedBorderRect = new RectangleF(rectBorder.Left * parentControl.ZoomFactor, rectBorder.Top + headerHeight, rectBorder.Width * parentControl.ZoomFactor, rectBorder.Height - headerHeight - durationHeight);
            // The body between the header and the duration band, scaled and shifted the same way.
            shiftedBorderRect.Offset(startX, 0);
            gc.FillRectangle(brushSlice, shiftedBorderRect);

            // include increment sections in the highlight rectangle

            if (m_arTemperatureLines.Count > 0)
            {
                // The increment area is filled and outlined separately to the right of the body.
                RectangleF rect4 = new RectangleF(rectTemperatureLinesBorder.Left * parentControl.ZoomFactor, rectTemperatureLinesBorder.Top + headerRect.Height, rectTemperatureLinesBorder.Width * parentControl.ZoomFactor, rectTemperatureLinesBorder.Height - headerRect.Height);
                rect4.Offset(startX, 0);
                gc.FillRectangle(brushSlice, rect4);
                gc.DrawRectangle(penBorder, rect4.Left, rect4.Top, rect4.Width, rect4.Height);
            }

            float xOffsetRectWidth = 0;

            // xOffsetRectWidth stays 0 unless there is a capture strip, and is used later to
            // extend the temperature line across it.
            if (slice.CaptureImage && slice.ImageCaptureMode != eCaptureMode.onComplete)
            {
                xOffsetRectWidth = (CaptureImageIconSize.Width * parentControl.ZoomFactor);

                // On step
                RectangleF rectCaptureSlice = new RectangleF(rectRendered.Right - (CaptureImageIconSize.Width * parentControl.ZoomFactor), rectRendered.Top + headerHeight, CaptureImageIconSize.Width * parentControl.ZoomFactor, rectRendered.Height);
                gc.FillRectangle(brushImageCapture, rectCaptureSlice);
                gc.DrawRectangle(penBorder, rectCaptureSlice.Left, rectCaptureSlice.Top, rectCaptureSlice.Width, rectCaptureSlice.Height);
            }

            // Temp line 
            rcFirstTempLineRendered = new RectangleF(rcTempLine.Left * parentControl.ZoomFactor, rcTempLine.Top, rcTempLine.Width * parentControl.ZoomFactor, rcTempLine.Height);
            // The slice's own line is drawn first and starts out as the last segment.
            rcFirstTempLineRendered.Offset(startX, 0);
            gc.FillRectangle(brushTempLine, rcFirstTempLineRendered);
            // Each increment line drawn below replaces this, so it ends as the rightmost segment.
            rcLastTempLineRendered = rcFirstTempLineRendered;

            // minor increments
            for (int i = 0; i < m_arTemperatureLines.Count; i++)
            { 
                // Increment rectangles keep their unzoomed heights and tops. Only x and width are
                // zoomed.
                RectangleF rcll = (RectangleF)m_arTemperatureLines[i];
                RectangleF rect3 = new RectangleF(rcll.Left * parentControl.ZoomFactor, rcll.Top, rcll.Width * parentControl.ZoomFactor, rcll.Height);
                rect3.Offset(startX, 0);
                gc.FillRectangle(brushTempLine, rect3);
                rcLastTempLineRendered = rect3;
            }

            // Called before the line is extended over the capture strip, so the step label ends at
            // the last increment line.
            DrawStepIncrement(gc, rcLastTempLineRendered);
                        

		    // Extends the temperature line across the capture strip. This extension becomes the
		    // end the next slice connects to.
		    if ( xOffsetRectWidth > 0)
		    {
                RectangleF rectCapture = new RectangleF(rcLastTempLineRendered.Right, rcLastTempLineRendered.Top, xOffsetRectWidth, rcLastTempLineRendered.Height);
                rcLastTempLineRendered = rectCapture;
                gc.FillRectangle(brushTempLine, rectCapture);
            }
							
			// Drawn after the line extension because the icon is placed relative to the final end
			// segment.
			DrawCamera(gc);

            // Duration banner
            DrawDuration(gc);

            // temperature value
            DrawRect(gc, penBorder, rectRendered);
            DrawRect(gc, penBorder, shiftedBorderRect);

            // Header
            DrawHeader(gc);

            // draw transition between slices.
            if (previousSlice != null)
            {
                // Joins the previous slice's end segment to this slice's first segment at the
                // vertical centre of the 3-unit line.
                gc.DrawLine(penSliceTransition, previousSlice.LastTempLine.Right, previousSlice.LastTempLine.Top + 1, rcFirstTempLineRendered.Left, rcFirstTempLineRendered.Top + 1);
            }

            // Drawn last so the hover mark sits on top of the toolbar icons.
            DrawHighlight(gc);
        }

        /// <summary>
        /// Labels the increment area in the duration band with the step size and the dwell per
        /// step.
        /// </summary>
        private void DrawStepIncrement( Graphics gc, RectangleF rcLineRectRendered )
        {
		    if (slice.TempIncrementEndSlice == null)
		    {
                // Only get here if the template has a temp increment but the increment section is switched off.
                return;
		    }

            float rcLineRenderedStart = rcFirstTempLineRendered.X;

		    // Uses the fields rather than the parameter. If the rendered line spans less than 1
		    // unit, no label is drawn.
		    if (rcLastTempLineRendered.X + rcLastTempLineRendered.Width - rcLineRenderedStart < 1)
		    {
                // No rendered room for the step increment section
                return;
            }
            
            StringFormat sf = new StringFormat();
            sf.Trimming = StringTrimming.EllipsisWord;
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;

            // Step increment section
            stepincrect = new RectangleF(shiftedBorderRect.Right + 1, shiftedBorderRect.Bottom, rcLastTempLineRendered.X + rcLastTempLineRendered.Width - shiftedBorderRect.Right, durationHeight);
            // Starts one unit right of the body and reaches the end of the last increment line.
            gc.FillRectangle(brushSliceLabel, stepincrect);
            DrawRect(gc, penBorder, stepincrect);

            // Example: an increment of 1 with a 10-second end slice reads "1C / 10s".
            string strDuration = string.Format("{0}C / {1}s", slice.TemperatureIncrement, slice.TempIncrementEndSlice.Duration);
            gc.DrawString(strDuration, fontNumeric, brushAnnotation, stepincrect, sf);

        }
        
        /// <summary>
        /// Writes the duration into the band under the body, then writes the temperature next to
        /// the temperature line.
        /// </summary>
        private void DrawDuration(Graphics gc)
        {
            StringFormat sf = new StringFormat();
            sf.Trimming = StringTrimming.EllipsisWord;
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;

            // The format keeps at most one decimal, so 30 shows as "30" and 12.5 as "12.5".
            string strDuration = slice.Duration.ToString("0.#");

            durationrect = new RectangleF(shiftedBorderRect.X, shiftedBorderRect.Bottom, shiftedBorderRect.Width, durationHeight);
            gc.FillRectangle(brushSliceLabel, durationrect);
            DrawRect(gc, penBorder, durationrect);
            gc.DrawString(strDuration, fontNumeric, brushAnnotation, durationrect, sf);

            // A band 16 units above and below the temperature line, across the body, to hold the
            // temperature text.
            RectangleF rect5 = new RectangleF(shiftedBorderRect.Left, rcFirstTempLineRendered.Top, shiftedBorderRect.Width, rcFirstTempLineRendered.Height);
            rect5.Inflate(0, 16);
            sf.LineAlignment = StringAlignment.Near;

            float rectTop = drawRect.Top;
            // Near alignment puts the text at the top of the band, above the line. Far puts it at
            // the bottom, below the line.
            if (rcTempLine.Top >= rectTop + 1)
            {
                // above
                sf.LineAlignment = StringAlignment.Near;
            }
            else
            {
                // below
                sf.LineAlignment = StringAlignment.Far;
            }

            gc.DrawString(slice.Temperature.ToString("0.#"), fontNumeric, brushAnnotation, rect5, sf);
        }

        /// <summary>
        /// Draws the first image from the parent's image list near the end of the temperature line,
        /// with a caption saying when images are taken.
        /// </summary>
        private void DrawCamera(Graphics gc)
        {
            if (slice.CaptureImage)
            {
                // Last slice
				RectangleF rectCapture = new RectangleF(rectRendered.Right - 18, rcLastTempLineRendered.Bottom, 16, 16);				
                // If the icon and caption would run past the bottom of the column, the icon moves
                // above the line instead.
                if (rcLastTempLineRendered.Bottom + CaptureImageIconSize.Width > rectRendered.Bottom)
                {
                    rectCapture = new RectangleF(rectRendered.Right - CaptureImageIconSize.Width + 3, rcLastTempLineRendered.Top - CaptureImageIconSize.Width, 16, 16);
                }

                // The icon rectangle is a fixed 16 × 16 and is not zoomed.
                gc.DrawImage(parentControl.images.Images[0], rectCapture);

                StringFormat sf2 = new StringFormat();
                sf2.LineAlignment = StringAlignment.Far;
                sf2.Alignment = StringAlignment.Far;
                sf2.FormatFlags = StringFormatFlags.NoClip;

                string strText = "last\nslice";
                // An increment end slice overrides both earlier captions, so step slices always
                // read "each step".
                if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.imageEveryN)
                {
                    strText = "each\nslice";
                }
                if (slice.TempIncrementEndSlice != null)
                {
                    strText = "each\nstep";
                }

                // The caption is measured so it can be right-aligned under the icon.
                Size s = TextRenderer.MeasureText(strText, fontNumeric);
                RectangleF lblDuration = new RectangleF(rectCapture.Right - s.Width, rectCapture.Bottom, s.Width, s.Height);
                gc.DrawString(strText, fontNumeric, brushAnnotation, lblDuration, sf2);

                if (slice.TempIncrementEndSlice != null)
                {
                    // The end temperature of the steps is written just left of and above the last
                    // line segment.
                    string strText2 = string.Format("{0}", slice.TempIncrementEndSlice.Temperature.ToString("0.#"));

                    s = TextRenderer.MeasureText(strText2, fontNumeric);
                    RectangleF lblDuration2 = new RectangleF(rcLastTempLineRendered.Left - s.Width, rcLastTempLineRendered.Top - s.Height, s.Width, s.Height);

                    gc.DrawString(strText2, fontNumeric, brushAnnotation, lblDuration2, sf2);

                }

            }
        }
        
        /// <summary>
        /// Fills the header band, draws the toolbar, then centres the slice name.
        /// </summary>
        private void DrawHeader(Graphics gc)
        {
            this.headerRect = new RectangleF(this.rectRendered.Left, this.rectRendered.Top, this.rectRendered.Width, this.headerHeight);
            gc.FillRectangle(brushSliceLabel, headerRect);
            gc.DrawRectangle(penBorder, (float)headerRect.Left, (float)headerRect.Top, (float)headerRect.Width, (float)headerRect.Height);

            // The toolbar is drawn before the name so the text lies over the icon rows.
            this.DrawToolbar(gc);

            string lbl = this.Slice.Name;

            RectangleF rcLabelText = new RectangleF(headerRect.Left + 1, headerRect.Top, headerRect.Width - 2, headerRect.Height);
            // When editing is allowed, the name is confined to the middle row, between the two
            // icon rows.
            if (bAllowEdit)
            {
                rcLabelText = new RectangleF(headerRect.Left + 1, headerRect.Top + imageSize, headerRect.Width - 2, headerRect.Height - (imageSize * 2));
            }
           
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisWord;

            gc.DrawString(lbl, fontLabel, brushAnnotation, rcLabelText, sf);
        }

        /// <summary>
        /// Paints the edit, remove and add icons in the header corners and records each in
        /// hitRectangles. It does this only when editing is allowed and the slice is highlighted.
        /// </summary>
        private void DrawToolbar(Graphics gc)
        {
            if (bAllowEdit)
            {
                RectangleF rectDegree = new RectangleF(this.rectRendered.Left, this.rectRendered.Top, this.rectRendered.Width, this.headerHeight);
                string highlight = "";

                // Leaving early keeps hitRectangles empty, which disables MouseClick for this
                // slice.
                if (this.highlight == false)
                {
                    return;
                }

                RectangleF rect3 = new RectangleF(rectDegree.Left, rectDegree.Top, imageSize, imageSize);
                // The suffix is empty, so the icons are looked up by the keys "Ledit", "Ldelete"
                // and "Ladd".
                gc.DrawImage(parentControl.images.Images["Ledit" + highlight], rect3);
                this.hitRectangles[hitEnumeration.edit] = rect3;

                if (!parentControl.ProtocolModel.ConstrainedModel)
                {
                    // Removal is offered only when the segment would still have a slice left.
                    if (parentSeg.Segment.Slices.Count > 1)
                    {
                        rect3 = new RectangleF(rectDegree.Right - imageSize, rectDegree.Top, imageSize, imageSize);
                        gc.DrawImage(parentControl.images.Images["Ldelete" + highlight], rect3);
                        this.hitRectangles[hitEnumeration.remove] = rect3;
                    }

                    bool canAdd = true;

                    // Segments of type hotCycling or touchdown never get add icons.
                    if (parentSeg.Segment.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.hotCycling || parentSeg.Segment.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.touchdown)
                    {
                        canAdd = false;
                    }

                    if (canAdd)
                    {
                        // The add icons sit in the bottom corners: the left one inserts before
                        // this slice and the right one after it.
                        rect3 = new RectangleF(rectDegree.Left, rectDegree.Bottom - imageSize, imageSize, imageSize);
                        gc.DrawImage(parentControl.images.Images["Ladd" + highlight], rect3);
                        this.hitRectangles[hitEnumeration.addleft] = rect3;

                        rect3 = new RectangleF(rectDegree.Right - imageSize, rectDegree.Bottom - imageSize, imageSize, imageSize);
                        gc.DrawImage(parentControl.images.Images["Ladd" + highlight], rect3);
                        this.hitRectangles[hitEnumeration.addright] = rect3;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the hovered entry with a dashed outline for label kinds or a translucent white
        /// disc for icons. It only draws when that entry was recorded during this Draw.
        /// </summary>
        private void DrawHighlight(Graphics gc)
        {
            if (this.highlight && this.bAllowEdit)
            {
                if (hitRectangles.ContainsKey(this.highlightEnum))
                {
                    RectangleF rect = (RectangleF)this.hitRectangles[this.highlightEnum];
                    // These label kinds share the outline style used for text fields.
                    if ((highlightEnum == hitEnumeration.sliceLabel) ||
                        (highlightEnum == hitEnumeration.tempLabel) ||
                        (highlightEnum == hitEnumeration.durationLabel))
                    {
                        using (Pen p = new Pen(Color.Gray, 2))
                        {
                            p.Alignment = PenAlignment.Inset;
                            p.DashStyle = DashStyle.Dash;
                            DrawRect(gc, p, rect);
                        }
                    }
                    else
                    {
                        // 64 of 255 alpha lightens the icon beneath without hiding it.
                        using (Brush b = new SolidBrush(Color.FromArgb(64, Color.White)))
                        {
                            gc.FillEllipse(b, rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a RectangleF into the float overload of DrawRectangle.
        /// </summary>
        private void DrawRect(Graphics gc, Pen pen, RectangleF rectF)
        {
            RectangleF rect = rectF;
            gc.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
