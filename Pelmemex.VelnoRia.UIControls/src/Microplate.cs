#region Using directives

using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Microplate class - encapsulates information and defines drawing primitives
    /// for 96,384 and 1536 well format plates.
    /// For this code we define it from an SBS standard footprint {127.76mm x 85.46mm}
    /// with coordinates in millimeters
    /// We assume the plate has a bounding border, with a chamfered corner. This gives
    /// us a rectangle together with a chamfer and well spacing information to derive
    /// well locations.
    /// </summary>
    public class Microplate: IChipControlAnchor
    {
        #region Private objects

        //
        // Standard SBS dimensions that all microplates will share
        //  width = 127.76 mm plate width
        //  height = 85.46 mm plate height
        //
        float plateBorderWidth = 1.27f;
        float chamfersWidth = 8.0f;
        SizeF plateSize = new SizeF(127.76f, 85.46f);

        // Border color
        Color colorBorder = Color.Black;

        float fZoom = 5f;
        #endregion

        #region Debug 
        private bool drawMiddleLines;
        #endregion

        #region Public properties
        public Color BorderColor
        {
            get { return colorBorder; }
            set { colorBorder = value; }
        }

        private float PlateWidth
        {
            get { return plateSize.Width * fZoom; }
        }

        private float PlateHeight
        {
            get { return plateSize.Height * fZoom; }
        }

        private float PlateBorderWidth
        {
            get { return plateBorderWidth * fZoom; }
        }

        private SizeF PlateSize
        {
            get { return new SizeF(plateSize.Width * fZoom, plateSize.Height * fZoom); }
        }

        public SizeF SBSPlateSize
        {
            get { return plateSize; }
        }

        RectangleF rectFrame;

        private RectangleF FrameRect
        {
            get { return rectFrame; }
        }

        RectangleF drawRect;
        private RectangleF DrawRect
        {
            get { return drawRect; }
        }


        FlexMode flexMode;

        public FlexMode FlexMode
        {
            get { return flexMode; }
            set { flexMode = value; }
        }
        #endregion

        //====================================================================================
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Microplate()
        {
            rectFrame = new RectangleF(new PointF(0, 0), SBSPlateSize);
        }

        #endregion

        //====================================================================================
        #region Public methods

        /// <summary>
        /// Set the graphics context needed to render the object
        /// 1) Draw bounding rectangle
        /// </summary>
        /// <param name="gc"></param>
        public void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            fZoom = zoom;

            Pen penBlack = new Pen(colorBorder, 1.0f);
            Pen penGray = new Pen(colorBorder, 1.0f);

            penBlack.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            penBlack.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

            penGray.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
            penGray.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

            PointF start = new PointF(0, 0);

            drawRect = new RectangleF(start, new SizeF(PlateSize.Width - 1, PlateSize.Height - 1));

            // Draw the outline
            System.Drawing.Drawing2D.GraphicsPath gp = DrawingUtils.GetRoundedRect(drawRect, 5 * zoom);
            gc.DrawPath(penBlack, gp);
            gp.Dispose();

            // We use the inset border as the cell size to emphasize the
            // outer boundary is controlled by the microplate pitch
            RectangleF rfInner = drawRect;
            rfInner.Inflate(-zoom * 0.5f, -zoom * 0.5f);
            gp = DrawingUtils.GetRoundedRect(rfInner, 5 * zoom);
            gc.DrawPath(penBlack, gp);
            gp.Dispose();

            gp = new System.Drawing.Drawing2D.GraphicsPath();
            PointF pt1 = new PointF(9.000f * zoom, 2.25f * zoom);
            PointF pt2 = new PointF(2.25f * zoom, 9.000f * zoom);

            gp.StartFigure();

            //
            // We now draw the path with a new border size
            //
            float offsetBorder = 5.0f * zoom;
            SizeF sfInner = new SizeF(PlateWidth - 4.5f * zoom, PlateHeight - 4.5f * zoom);
            gp.AddArc(pt2.X + sfInner.Width - offsetBorder, pt1.Y, offsetBorder, offsetBorder, 270, 90);
            gp.AddArc(pt2.X + sfInner.Width - offsetBorder, pt1.Y + sfInner.Height - offsetBorder, offsetBorder, offsetBorder, 0, 90);
            gp.AddArc(pt2.X, pt1.Y + sfInner.Height - offsetBorder, offsetBorder, offsetBorder, 90, 90);
                        
            gp.AddLine(pt2, pt1);

            gp.CloseFigure();
            Brush b = new SolidBrush(Color.White);
            gc.FillPath(b, gp);
            b.Dispose();

            gc.DrawPath(penGray, gp);
            gp.Dispose();

            //
            // Draw some center lines to help layout wells
            //
            if (drawMiddleLines)
            {
                gc.DrawLine(Pens.Red, drawRect.Width / 2.0f, 0, drawRect.Width/2.0f, drawRect.Height);
                gc.DrawLine(Pens.Red, 0, drawRect.Height/2.0f, drawRect.Width, drawRect.Height / 2.0f);
            }

            penGray.Dispose();
            penBlack.Dispose();

        }

        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(rectFrame, anchor);
        }
        #endregion
    }
}
