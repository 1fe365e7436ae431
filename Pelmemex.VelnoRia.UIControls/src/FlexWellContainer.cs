/*
 * Paints one chip block made of a group of wells. Draw can first derive the highlight, disable
 * color and visible parts from Usage. It then merges touching well rectangles into block regions
 * and paints them. The paint order is fill, border, wells, last-use date and label, each gated by
 * Visible and the DrawingPart flags, so later parts land on top. GetRectanglesOfConnectedRegions
 * also recomputes every well's DrawRect for the given zoom, and both the well painting here and
 * the block hit test in Microplate depend on that. The date and label passes overwrite the Font
 * property on every draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// A WellContainer drawn as one shaded block per group of touching wells, whose look is chosen
    /// by Usage or by the properties below.
    /// </summary>
    public class FlexWellContainer : WellContainer
    {
        /// <summary>
        /// Added to each side of an existing region before the overlap test, so wells up to 1 drawn
        /// unit apart still join the same block; this padding does not scale with zoom.
        /// </summary>
        private SizeF boundsPadding = new SizeF(1, 1);
        /// <summary>
        /// Default text font; DrawDateTime and DrawLabel replace it through the Font property on
        /// every pass, so a font set by a caller does not survive a date or label draw.
        /// </summary>
        private Font font = new Font("Arial", 20, FontStyle.Bold);
        private Color foreColor = Color.DimGray;
        /// <summary>
        /// Starts non-empty, so a block drawn without the default policy is filled with this color
        /// unless DisableColor is set to Color.Empty.
        /// </summary>
        private Color disabledColor = Color.Black;

        /// <summary>
        /// Read by SetDefaultDrawingPolicies and by DrawLabel, which writes "Available" only for
        /// AVAILABLE.
        /// </summary>
        public ChamberInfo.eBlockUsage Usage { get; set; }
        /// <summary>
        /// Printed as a date line then a short time line, only when DrawingPart includes DateTime,
        /// which the default policy sets for DISABLED blocks.
        /// </summary>
        public DateTime LastUseDateTime { get; set; }
        public Font Font
        {
            get { return font; }
            set { font = value; }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        /// <summary>
        /// Tints the fill at the Highlight alpha; the border pen uses only its hue.
        /// </summary>
        public Color BlockColor { get; set; }
        public Color DisableColor
        {
            get { return disabledColor; }
            set { disabledColor = value; }
        }

        /// <summary>
        /// Bit flags tested with a mask in DrawParts, so any combination of parts can be painted.
        /// </summary>
        public DrawingPart DrawingPart { get; set; }
        public Highlight Highlight { get; set; }

        /// <summary>
        /// Fill alpha chosen by the integer value of Highlight, so that value must be 0, 1 or 2.
        /// </summary>
        private int[] alphaArray = new int[3] { 64, 128, 255 };

        /// <summary>
        /// Width 2 pairs with the 1-unit inset in DrawBorders.
        /// </summary>
        private int borderPenWidth = 2;
        /// <summary>
        /// While true, every Draw overwrites Highlight, DisableColor and DrawingPart from Usage, so
        /// values set directly only take effect after this is cleared.
        /// </summary>
        private bool useDefaultDrawPolicy = true;
        private bool allowDrawingLabel = true;

        public bool UseDefaultDrawPolicy
        {
            get { return useDefaultDrawPolicy; }
            set { useDefaultDrawPolicy = value; }
        }

        /// <summary>
        /// Only gates the label; DrawingPart must still include Label for it to appear.
        /// </summary>
        public bool AllowDrawingLabel
        {
            set { allowDrawingLabel = value; }
        }

        public FlexWellContainer(string name)
            : base(name)
        {
        }

        public override void Draw(Graphics graphics, float zoom)
        {
            if (UseDefaultDrawPolicy)
            {
                SetDefaultDrawingPolicies();
            }

            // Also resets each well's DrawRect for this zoom before DrawWells reads it.
            List<RectangleF> rects = GetRectanglesOfConnectedRegions(zoom);

            int alpha = alphaArray[(int)Highlight];
            Color fillColor = Color.FromArgb(alpha, BlockColor);


            // Example: under the default policy a DISABLED block is filled LightGray at the
            // Highlight.Disabled alpha instead of BlockColor; the other usages set Color.Empty so
            // BlockColor is kept.
            if (DisableColor != Color.Empty)
            {
                fillColor = Color.FromArgb(alpha, disabledColor);
            }

            DrawParts(graphics, rects, fillColor, zoom);
        }

        /// <summary>
        /// LOADED and RUNNING get the same highlighted fill with wells, AVAILABLE shows the label,
        /// and DISABLED shows the date in gray. Any other Usage leaves the previous Highlight,
        /// DisableColor and DrawingPart unchanged.
        /// </summary>
        private void SetDefaultDrawingPolicies()
        {
            if (Usage == ChamberInfo.eBlockUsage.DISABLED)
            {
                Highlight = Highlight.Disabled;
                DisableColor = Color.LightGray;
                DrawingPart = DrawingPart.Container | DrawingPart.DateTime | DrawingPart.Border;
            }
            else if( Usage == ChamberInfo.eBlockUsage.AVAILABLE)
            {
                Highlight = Highlight.Disabled;
                DisableColor = Color.Empty;
                DrawingPart = DrawingPart.Container | DrawingPart.Label | DrawingPart.Border;
            }
            else if( Usage == ChamberInfo.eBlockUsage.LOADED)
            {
                Highlight = Highlight.Highlighted;
                DisableColor = Color.Empty;
                DrawingPart = DrawingPart.Container | DrawingPart.Wells | DrawingPart.Border;
            }
            else if( Usage == ChamberInfo.eBlockUsage.RUNNING)
            {
                Highlight = Highlight.Highlighted;
                DisableColor = Color.Empty;
                DrawingPart = DrawingPart.Container | DrawingPart.Wells | DrawingPart.Border;
            }
        }

        /// <summary>
        /// Single pass: each well joins the first region whose padded rect it intersects, or else
        /// starts a new region; regions are not combined with each other afterwards, so grouping
        /// follows well order. Example: wells (0,0,10,10) and (10.5,0,10,10): the first region
        /// padded to (-1,-1,12,12) meets the second well, giving (0,0,20.5,10).
        /// </summary>
        public List<RectangleF> GetRectanglesOfConnectedRegions(float zoom)
        {
            // Calculate the rect of every well
            for (int i = 0; i < Wells.Count; i++)
            {
                ((UIWell)Wells[i]).SetDrawRect(zoom);
            }

            // Loop through wells combining rects of wells that intersect
            List<RectangleF> connectedRegions = new List<RectangleF>();
            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell well = (UIWell)Wells[i];
                bool bAdded = false;
                for (int j = 0; j < connectedRegions.Count; j++)
                {
                    RectangleF rect = connectedRegions[j];
                    // Only a copy is padded for the test; the stored region stays unpadded because
                    // the union below uses connectedRegions[j].
                    rect.Inflate(boundsPadding);
                    if (well.DrawRect.IntersectsWith(rect))
                    {
                        connectedRegions[j] = RectangleF.Union(connectedRegions[j], well.DrawRect);
                        bAdded = true;
                        break;
                    }
                }

                if (!bAdded)
                {
                    connectedRegions.Add(well.DrawRect);
                }
            }

            return connectedRegions;
        }

        /// <summary>
        /// Steps run in a fixed order so borders cover the fill edge and text lands above the
        /// wells.
        /// </summary>
        private void DrawParts(Graphics graphics, List<RectangleF> rects, Color fillColor, float zoom)
        {
            if (Visible && (DrawingPart & DrawingPart.Container) == DrawingPart.Container)
            {
                DrawBlockContainers(graphics, rects, fillColor, zoom);
            }

            if (Visible && (DrawingPart & DrawingPart.Border) == DrawingPart.Border)
            {
                DrawBorders(graphics, rects, zoom);
            }

            if (Visible && (DrawingPart & DrawingPart.Wells) == DrawingPart.Wells)
            {
                DrawWells(graphics, fillColor, zoom);
            }

            if (Visible && (DrawingPart & DrawingPart.DateTime) == DrawingPart.DateTime)
            {
                DrawDateTime(graphics, rects, zoom);
            }

            if (Visible && allowDrawingLabel && (DrawingPart & DrawingPart.Label) == DrawingPart.Label)
            {
                DrawLabel(graphics, rects, zoom);
            }
        }

        /// <summary>
        /// Each region is filled from white at one corner to fillColor at the opposite one along
        /// the backward diagonal, clipped to a rounded outline of radius 2*zoom.
        /// </summary>
        private void DrawBlockContainers(Graphics graphics, List<RectangleF> rects, Color fillColor, float zoom)
        {
            for (int i = 0; i < rects.Count; i++)
            {
                Brush fillBrush = new LinearGradientBrush(rects[i],
                                     Color.White, fillColor,
                                     LinearGradientMode.BackwardDiagonal);

                GraphicsPath path = DrawingUtils.GetRoundedRect(rects[i], 2f * zoom);
                graphics.FillPath(fillBrush, path);
                fillBrush.Dispose();
                path.Dispose();
            }
        }

        private void DrawBorders(Graphics graphics, List<RectangleF> rects, float zoom)
        {
            float saturation = BlockColor.GetHue();
            float s = 1.0F;
            float b = 1.0F;
            // Keeps only BlockColor's hue and forces saturation and brightness to 1, so any block
            // color gives its fully saturated shade; e.g. navy (0,0,128), hue 240, becomes
            // (0,0,255).
            Pen borderPen = new Pen(HSBtoRGB(BlockColor.GetHue(), s, b), (float)borderPenWidth);
            for (int i = 0; i < rects.Count; i++)
            {
                RectangleF rect2 = rects[i];
                // The width-2 pen is centred on the path, so a 1-unit inset keeps its outer edge
                // on the region's edge.
                rect2.Inflate(-1, -1);

                GraphicsPath path = DrawingUtils.GetRoundedRect(rect2, 2f * zoom);
                graphics.DrawPath(borderPen, path);
                path.Dispose();
            }

            borderPen.Dispose();
        }

         /// <summary>
         /// Converts a hue in degrees, with saturation and brightness in 0..1, to RGB: the hue
         /// picks one of six 60-degree sectors and f is the position inside it. Example: H=120,
         /// S=1, B=1 gives sector 2, f=0, p=t=0, so R=0, G=1, B=0, i.e. (0,255,0).
         /// </summary>
         private Color HSBtoRGB(float H, float S, float B)
        {
            // hue is specified in degrees
            float R = 0, G = 0, B1 = 0;
            // Zero saturation is a gray whose channels all equal the brightness.
            if (S == 0)
            {
                float bBright = B;
                B1 = bBright;
                G = bBright;
                R = bBright;
            }
            else
            {
                float sector = H / 60;
                int i = (int)Math.Floor(sector);
                float f = sector - i;
                float p = B * (1 - S);
                float q = B * (1 - S * f);
                float t = B * (1 - S * (1 - f));
                switch (i)
                {
                    case 0:
                        R = B;
                        G = t;
                        B1 = p;
                        break;
                    case 1:
                        R = q;
                        G = B;
                        B1 = p;
                        break;
                    case 2:
                        R = p;
                        G = B;
                        B1 = t;
                        break;
                    case 3:
                        R = p;
                        G = q;
                        B1 = B;
                        break;
                    case 4:
                        R = t;
                        G = p;
                        B1 = B;
                        break;
                    case 5:
                        R = B;
                        G = p;
                        B1 = q;
                        break;
                }
            }
            // Each channel is scaled to 0..255, formatted to two decimals, parsed back and rounded
            // to the nearest integer.
            return Color.FromArgb(Convert.ToInt32((Single.Parse(String.Format("{0:0.00}",R * 255)))), Convert.ToInt32((Single.Parse(String.Format("{0:0.00}",G * 255)))), Convert.ToInt32((Single.Parse(String.Format("{0:0.00}",B1 * 255)))));
    }

        /// <summary>
        /// Each well is an ellipse inset by 0.5*zoom per side from its DrawRect, so neighbouring
        /// wells show a gap; e.g. at zoom 4 an 18-wide rect shrinks to 14. The gradient runs
        /// opposite to the block fill, from fillColor to white on the forward diagonal.
        /// </summary>
        private void DrawWells(Graphics graphics, Color fillColor, float zoom)
        {
            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell well = (UIWell)Wells[i];
                RectangleF rect = new RectangleF(well.DrawRect.X, well.DrawRect.Y, well.DrawRect.Width, well.DrawRect.Height);
                rect.Inflate(-0.5f * zoom, -0.5f * zoom);
                Brush fillBrush = new LinearGradientBrush(rect,
                                     fillColor, Color.White,
                                     LinearGradientMode.ForwardDiagonal);
                graphics.FillEllipse(fillBrush, rect);
                fillBrush.Dispose();
            }
        }

        private void DrawDateTime(Graphics graphics, List<RectangleF> rects, float zoom)
        {
            string value = LastUseDateTime.ToString("yyyy-MM-dd")+ "\n" + LastUseDateTime.ToShortTimeString();

            for (int j = 0; j < rects.Count; j++)
            {
                // The rounded outline's bounds equal the region rect, so the text is fitted to the
                // whole block.
                RectangleF layoutRect;
                using (GraphicsPath rounded = DrawingUtils.GetRoundedRect(rects[j], 2f * zoom))
                    layoutRect = rounded.GetBounds();

                // Create drawing resources
                GraphicsPath path = new GraphicsPath();
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                // Restarts from 20 pt for every region, so a font shrunk for a small region does
                // not carry over; the fitted font stays in Font.
                Font = new Font("Arial", 20, FontStyle.Regular);
                Font = FindBestFitFont(graphics, value, Font, layoutRect.Size);
                float s = Font.Size;

                // The text becomes a path centred both ways in the block and filled in black.
                path.AddString(value, Font.FontFamily, (int)Font.Style, s, layoutRect, format);
                Brush brush = new SolidBrush(Color.Black);
                graphics.FillPath(brush, path);
                brush.Dispose();
                path.Dispose();
                format.Dispose();
            }
            }

        /// <summary>
        /// Measures the text and, while it is wider or taller than proposedSize, swaps in a font
        /// 10% smaller and disposes the old one, so the font passed in may be disposed. Example: 20
        /// pt, then 18, 16.2, 14.58 and so on.
        /// </summary>
        private Font FindBestFitFont(Graphics g, string text, Font font, SizeF proposedSize)
        {
            while (true)
            {
                // Compute actual size, shrink if needed
                SizeF size = g.MeasureString(text, font);
                if (size.Height <= proposedSize.Height && size.Width <= proposedSize.Width)
                {
                    return font;
                }

                Font th = font;
                font = new Font(font.Name, (float)(font.Size * .9), font.Style);
                th.Dispose();
            }
        }

        /// <summary>
        /// Fits and draws "Available" in ForeColor for AVAILABLE blocks, fitted the same way as the
        /// date text; any other usage draws an empty string.
        /// </summary>
        private void DrawLabel(Graphics graphics, List<RectangleF> rects, float zoom)
        {
            string value = string.Empty;
            if (Usage == ChamberInfo.eBlockUsage.AVAILABLE)
            {
                value = "Available";
            }

            for (int j = 0; j < rects.Count; j++)
            {
                RectangleF layoutRect;
                using (GraphicsPath rounded = DrawingUtils.GetRoundedRect(rects[j], 2f * zoom))
                    layoutRect = rounded.GetBounds();

                // Create drawing resources
                GraphicsPath path = new GraphicsPath();
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                Font = new Font("Arial", 20, FontStyle.Regular);
                Font = FindBestFitFont(graphics, value, Font, layoutRect.Size);

                float s = Font.Size;

                path.AddString(value, Font.FontFamily, (int)Font.Style, Font.Size, layoutRect, format);
                Brush brush = new SolidBrush(ForeColor);
                graphics.FillPath(brush, path);
                brush.Dispose();
                path.Dispose();
                format.Dispose();
            }
        }
    }
}
