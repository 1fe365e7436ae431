/*
 * Places one line of text on the chip drawing and paints it at the widget's zoom. Its position
 * comes from an anchor object, a chosen corner or side of that anchor, and an offset. Every setter
 * that changes placement or size (text, font, anchor, anchor side, offsets) reruns
 * CalculatePosition, which stores the unzoomed center point and a frame sized by measuring the
 * text. Draw turns that frame into the zoomed DrawRect on every paint, and InvalidateRect derives
 * the repaint area from the last DrawRect. The overlay is itself an IChipControlAnchor, so other
 * items can be placed relative to its unzoomed frame.
 */
namespace Pelmemex.VelnoRia.UIControls
{
    using System.Drawing;
    using System;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;


    public class TextOverlay: IChipControlAnchor
    {
        private string                  text = "";
        private bool                    bVisible = true;
        private Color                   color = Color.Black;
        /// <summary>
        /// Field initializers run before any setter, so text measured before TextFont is assigned
        /// uses this 5 point sans serif font.
        /// </summary>
        private Font                    font = new Font(FontFamily.GenericSansSerif, 5);
        /// <summary>
        /// Unzoomed point: the anchor's point plus the offset, or the offset alone when there is no
        /// anchor.
        /// </summary>
        private System.Drawing.PointF   ptCenterPoint;
        /// <summary>
        /// Top-left corner is the center point and the size is the measured text size in pixels; it
        /// is rebuilt only by CalculatePosition.
        /// </summary>
        private RectangleF              rectFrame;
        /// <summary>
        /// Zoomed rectangle written by Draw; InvalidateRect reads it, so it is empty until the
        /// first Draw.
        /// </summary>
        private RectangleF              rectDraw;
        private IChipControlAnchor      anchor;
        private AnchorPosition.Point    anchorTo = AnchorPosition.Point.Center;
        private SizeF                   szOffset = new SizeF(0,0);

        #region Public Member

        /// <summary>
        /// Text messge to be displayed in the overlay.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // New text changes the measured size, so the frame is rebuilt at once.
                text = value;
                CalculatePosition();
            }
        }
        /// <summary>
        /// Indicates whether the overlay to be drawn or hidden
        /// </summary>
        public bool Visible
        {
            get { return bVisible; }
            // Does not rebuild the frame; Draw also overwrites this value with its own argument on
            // every call.
            set { bVisible = value;}
        }
        /// <summary>
        /// The color of the text as shown in the chip widget.
        /// </summary>
        public Color TextColor
        {
            get { return color; }
            // Neither rebuilds nor repaints, so the caller must invalidate the overlay for a new
            // color to show, as the fade timer does.
            set { color = value;}
        }
        /// <summary>
        /// Returns the text of the overlay.
        /// </summary>
        /// <returns>Text of the overlay</returns>
        public override String ToString()
        {
            return text;
        }
        /// <summary>
        /// The font used for display.
        /// </summary>
        public Font TextFont
        {
            get { return font; }
            set
            {
                font = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// The point in the chip corresponding to the center of the text.
        /// </summary>
        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }
        /// <summary>
        /// The rectangular area of the text corresponding to the displayed string.
        /// </summary>
        private RectangleF FrameRect
        {
            get { return rectFrame; }
        }

        /// <summary>
        /// The rectangular area of the text corresponding to the displayed string
        /// adjusted for the current zoom of the chip.
        /// </summary>
        public RectangleF DrawRect
        {
            get { return rectDraw; }
            // Any value set here is replaced by the next Draw.
            set { rectDraw = value; }
        }

        /// <summary>
        /// Auto-properties default to StringAlignment.Near, which is also a new StringFormat's
        /// default, so leaving them unset keeps the text's top-left corner at the drawing point.
        /// </summary>
        public StringAlignment Alignment
        {
            get; set;
        }

        public StringAlignment LineAlignment
        {
            get; set;
        }
        
        /// <summary>
        /// Returns the area on the control that could contain the text.
        /// In realityu, this is double the real width and height of the
        /// text in the overlay.
        /// </summary>
        /// <returns>Rectangle in screen pixel coordinates.</returns>
        public Rectangle InvalidateRect()
        {
            // Casting to int truncates the fractional parts of the zoomed rectangle.
            Rectangle r = new Rectangle((int)DrawRect.Left, (int)DrawRect.Top, (int)DrawRect.Width, (int)DrawRect.Height);

            // Inflate grows each side by half, so DrawRect (20, 85, 60x30) becomes (-10, 70,
            // 120x60), twice the size on the same center.
            r.Inflate((int)(DrawRect.Width/2),(int)(DrawRect.Height/2));
            return r;
        }

        /// <summary>
        /// Draw the TextOverlay in the chip widget.
        /// </summary>
        /// <param name="gc">Graphics context or the chip widget.</param>
        /// <param name="zoom">Zoom factor</param>
        /// <param name="bVisible">true to draw, false to hide</param>
        /// <param name="clip">Area to be redrawn</param>
        public void Draw(Graphics gc, float zoom, bool bVisible, RectangleF clip)
        {
            // The argument replaces the Visible property, so the last Draw call decides
            // visibility.
            Visible = bVisible;

            // Center the text in the rectangle it is contained in...
            DrawRect = new RectangleF(FrameRect.Left*zoom - FrameRect.Width/2,
                FrameRect.Top*zoom - FrameRect.Height/2, FrameRect.Width, FrameRect.Height);

            // Inflate the clip area so that more of the text can show...
            clip.Inflate(clip.Width, clip.Height);
            clip.Contains(DrawRect);
            {
                if (Visible)
                {
                    SolidBrush brush = new SolidBrush(color);
                    StringFormat stringFormat = new StringFormat();

                    // Only alignments that differ from the new format's defaults are copied.
                    if (stringFormat.Alignment != Alignment)
                    {
                        stringFormat.Alignment = Alignment;
                    }
                    if (stringFormat.LineAlignment != LineAlignment)
                    {
                        stringFormat.LineAlignment = LineAlignment;
                    }
                    // The string is drawn from DrawRect's top-left point, and alignment is applied
                    // relative to that point.
                    gc.DrawString(text, font, brush, new PointF(DrawRect.Left, DrawRect.Top), stringFormat);
                    // A new brush is created on every call, so it is released here.
                    brush.Dispose();
                    stringFormat.Dispose();
                }
            }
        }

        /// <summary>
        /// The anchor point which the absolute position of the text will reference to.
        /// </summary>
        public IChipControlAnchor Anchor
        {
            get { return anchor; }
            set
            {
                anchor = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// The corner or side of the chip to anchor the overlay to.
        /// </summary>
        public AnchorPosition.Point AnchorTo
        {
            get { return anchorTo; }
            set
            {
                anchorTo = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// The relative offset from the anchor point, in micrometers, used
        /// to compute the actual chip center point of this text overlay.
        /// </summary>
        public SizeF AnchorOffset
        {
            get { return szOffset; }
            set
            {
                szOffset = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// The X component of the AnchorPoint offset
        /// </summary>
        public float AnchorOffsetX
        {
            get { return szOffset.Width; }
            set
            {
                // Changes the offset struct field in place and then rebuilds the frame.
                szOffset.Width = value;
                CalculatePosition();
            }
        }
        /// <summary>
        /// The Y component of the AnchorPoint offset.
        /// </summary>
        public float AnchorOffsetY
        {
            get { return szOffset.Height; }
            set
            {
                szOffset.Height = value;
                CalculatePosition();
            }
        }
        #endregion

        /// <summary>
        /// Example: with an anchor point (50, 40) and offset (5, -3), the center becomes (55, 37)
        /// and the frame is (55, 37) with the measured text size. Measuring uses TextRenderer in
        /// pixels for the current font and does not depend on zoom.
        /// </summary>
        private void CalculatePosition()
        {
            if (anchor != null)
            {
                // The anchor is queried only when a setter runs, so if the anchor moves later the
                // overlay keeps its old position until one of its properties is set again.
                ptCenterPoint = anchor.GetAnchorPoint(AnchorTo);
            }
            else
            {
                ptCenterPoint = new PointF(0, 0);
            }

            ptCenterPoint.X += AnchorOffsetX;
            ptCenterPoint.Y += AnchorOffsetY;

            System.Drawing.Size sz = TextRenderer.MeasureText(text, font);
            rectFrame = new RectangleF(ptCenterPoint.X, ptCenterPoint.Y, sz.Width, sz.Height);
        }


        #region IChipControlAnchor Members

        /// <summary>
        /// The parameter hides the anchor field; the result comes from the unzoomed FrameRect, so
        /// anchoring to an overlay gives chip coordinates and not screen pixels.
        /// </summary>
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(FrameRect, anchor);
        }

        #endregion
    }
}
