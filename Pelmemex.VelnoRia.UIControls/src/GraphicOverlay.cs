/*
 * Positions and draws one simple shape (an outline, rounded or filled rectangle, or an ellipse)
 * relative to a point taken from another IChipControlAnchor. Setting the anchor, anchor point,
 * offset, bounds or label recomputes a cached center point and frame rectangle in unzoomed
 * coordinates. Draw later scales that frame by the zoom into DrawRect and paints it, and
 * InvalidateRect derives a repaint area from the last DrawRect. The overlay is itself an anchor,
 * exposing points on its frame so other items can be placed against it. Because the frame is
 * cached, it follows a moving anchor only when one of those setters runs again.
 */
#region Using directives

using System;
using System.Drawing;

#endregion

namespace Pelmemex.VelnoRia.UIControls
{
    public class GraphicOverlay : IChipControlAnchor
    {
        #region Private and protected members
        string label = "";
        bool bVisible = true;
        Color color = Color.Black;
        OverlayType type;
        RectangleF bounds;

        /// <summary>
        /// Anchor point plus AnchorOffset, refreshed by CalculatePosition; it is (0,0) plus the
        /// offset when there is no anchor.
        /// </summary>
        PointF ptCenterPoint;
        /// <summary>
        /// Bounds moved by the center point, in unzoomed units; both Draw and GetAnchorPoint read
        /// it.
        /// </summary>
        RectangleF rectFrame;
        /// <summary>
        /// Zoomed rectangle from the last Draw call, which InvalidateRect reads; it is updated even
        /// when the shape is not painted.
        /// </summary>
        RectangleF rectDraw;
        AnchorPosition.Point anchorTo = AnchorPosition.Point.Center;
        IChipControlAnchor anchor;
        SizeF szOffset = new SizeF(0, 0);
        #endregion

        #region Public properties

        public enum OverlayType
        {
            Rectangle,
            RoundedRectangle,
            FilledRectangle,
            Ellipse,
            /// <summary>
            /// Has no case in Draw, so an overlay of this type paints nothing there.
            /// </summary>
            Label
        }


        public OverlayType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Label
        {
            get { return label; }
            set 
            { 
                label = value;
                CalculatePosition();
            }
        }
        public bool Visible
        {
            get { return bVisible; }
            set { bVisible = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Offset (X, Y) and size of the shape relative to the center point; setting it rebuilds
        /// the frame.
        /// </summary>
        public RectangleF Bounds
        {
            get { return this.bounds; }
            set
            {
                bounds = value;
                CalculatePosition();
            }
        }

        public override string ToString()
        {
            return label;
        }

        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }

        private RectangleF FrameRect
        {
            get { return rectFrame; }
        }

        public RectangleF DrawRect
        {
            get { return rectDraw; }
            set { rectDraw = value; }
        }

        /// <summary>
        /// Truncates DrawRect to whole pixels, then grows it by half its width and height on every
        /// side, which doubles its size around the same center. For example, DrawRect (16, 16, 8,
        /// 8) becomes (12, 12, 16, 16). Before any Draw, the result is an empty rectangle at the
        /// origin.
        /// </summary>
        public Rectangle InvalidateRect()
        {
            Rectangle boundsRect = new Rectangle((int)this.DrawRect.Left,
                                          (int)this.DrawRect.Top,
                                          (int)this.DrawRect.Width,
                                          (int)this.DrawRect.Height);
            boundsRect.Inflate((int)this.DrawRect.Width/2,
                                (int)this.DrawRect.Height/2);

            return boundsRect;
        }
        #endregion
        //-------------------------------------------------------------------------------------
        #region Constructors

        public GraphicOverlay()
        {
        }

        #endregion
        //-------------------------------------------------------------------------------------
        #region Public methods

        public void Draw(Graphics gc, float zoom, bool bVisible, RectangleF clip)
        {
            // The parameter hides the field of the same name, so this stores the argument as the
            // overlay's visibility, replacing any earlier value.
            Visible = bVisible;

            // Draw the figure
            // Note the offset is only a draw offset as the Geometry is relative
            // to the anchor points only. We first calculate the new drawing rect
            // as an offset from the center point we have derived from the base 
            float fXOffset = (float)FrameRect.Left * zoom - (float)FrameRect.Width*zoom / 2.0f;
            float fYOffset = (float)FrameRect.Top * zoom - (float)FrameRect.Height * zoom / 2.0f;
            float fWidthOffset = (float)FrameRect.Width*zoom;
            float fHeightOffset = (float)FrameRect.Height * zoom;
            // The scaled top-left of the frame becomes the center of the drawn shape. With frame
            // Left 10, Width 4 and zoom 2, X is 10*2 - 4*2/2 = 16 and the width is 8, so the shape
            // spans 16 to 24 around 20.
            DrawRect = new RectangleF(fXOffset, fYOffset, fWidthOffset, fHeightOffset);

            // DrawRect is already current here, so a hidden overlay still gives an up-to-date
            // InvalidateRect.
            if (Visible == false)
            {
                // quick test - return if the rect is totally invisible
                return;
            }
            else
            {
                // do the drawing
                Pen pen = new Pen(color);

                // An unmatched type such as OverlayType.Label draws nothing and still reaches the
                // pen disposal below.
                switch (type)
                {
                    case OverlayType.Rectangle:
                        {
                            gc.DrawRectangle(pen, DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                            break;
                        }
                    case OverlayType.FilledRectangle:
                        {
                            Brush b = new SolidBrush(color);
                            gc.FillRectangle(b, DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                            b.Dispose();
                            break;
                        }
                    case OverlayType.RoundedRectangle:
                        {
                            // The corner radius is 5 unzoomed units, scaled like the rectangle
                            // itself.
                            System.Drawing.Drawing2D.GraphicsPath gp = DrawingUtils.GetRoundedRect(DrawRect, 5 * zoom);
                            gc.DrawPath(pen, gp);
                            gp.Dispose();
                            break;
                        }
                    case OverlayType.Ellipse:
                        {
                            gc.DrawEllipse(pen, DrawRect.Left, DrawRect.Top, DrawRect.Width, DrawRect.Height);
                            break;
                        }
                }

                pen.Dispose();
            }
        }

        #endregion
        #region Anchor settings

        /// <summary>
        /// With a null anchor, the shape is placed relative to (0,0) plus the offset.
        /// </summary>
        public IChipControlAnchor Anchor
        {
            get { return this.anchor; }
            set { anchor = value; CalculatePosition(); }
        }

        // Position to register on the marker
        public AnchorPosition.Point AnchorTo
        {
            get { return this.anchorTo; }
            set { anchorTo = value; CalculatePosition(); }
        }

        public SizeF AnchorOffset
        {
            get { return szOffset; }
            set { szOffset = value; CalculatePosition(); }
        }

        /// <summary>
        /// Changes the Width of the offset struct field in place, then rebuilds the frame;
        /// AnchorOffsetY does the same with Height.
        /// </summary>
        public float AnchorOffsetX
        {
            get { return szOffset.Width; }
            set { szOffset.Width = value; CalculatePosition(); }
        }

        public float AnchorOffsetY
        {
            get { return szOffset.Height; }
            set { szOffset.Height = value; CalculatePosition(); }
        }


       #endregion

        // Reinitialize the control once the anchors or the bounds change
        private void CalculatePosition()
        {
            // Compute new center point must be called before the initial
            // draw in addition to when the underlying anchored member
            // changes it's value
            if (anchor != null)
            {
                ptCenterPoint = anchor.GetAnchorPoint(AnchorTo);
            }
            else
            {
                ptCenterPoint = new PointF(0, 0);
            }

            // Add the defined offsets to center point
            ptCenterPoint.X += AnchorOffsetX;
            // For example, anchor point (100, 50), offset (5, 0) and Bounds (-10, -4, 20, 8) give
            // center (105, 50) and frame (95, 46, 20, 8).
            ptCenterPoint.Y += AnchorOffsetY;

            // The geometry is translated into the frame rect representing bounds
            // relative to it's center point
            rectFrame = new RectangleF(ptCenterPoint.X + Bounds.X, ptCenterPoint.Y + Bounds.Y,
                                       Bounds.Width, Bounds.Height);
        }

        /// <summary>
        /// Points come from the unzoomed rectFrame, not the zoomed DrawRect, so they use the same
        /// coordinates as CalculatePosition.
        /// </summary>
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(rectFrame, anchor);
        }
    }
}
