/*
 * Models a microplate layout. A format holds the well offsets, spacing, radius and grid size, and
 * InitializeWellplate builds one UIWell per grid cell. It chains their positions through anchors
 * back to the parent plate and files each well in an all-wells container plus a labelled row and
 * column container. Lookups by row and column, by name and by hit point scan those containers.
 * Draw paints every container in WellContainers, including chip blocks, then single wells only
 * when there are no blocks in Run mode, then the overlays tinted by reagent block usage, and an
 * optional chip message. InitializeWellplate must run before lookups or drawing; the SBS
 * subclasses only fill in the geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Dispensing;
using static Pelmemex.VelnoRia.DataModel.ChipDefinition;

namespace Pelmemex.VelnoRia.UIControls
{

    /// <summary>
    /// Maps an anchor name to a point on a rectangle's corner, edge midpoint or centre.
    /// </summary>
    public class AnchorPosition
    {
        /// <summary>
        /// Example: for rect (10,20,40,30), Right gives (50,35) and BottomLeft gives (10,50); a
        /// value outside the enum yields (0,0).
        /// </summary>
        public static PointF GetAnchorPointF(RectangleF rect, Point anchor)
        {
            PointF mpt = new PointF(0, 0);
            switch (anchor)
            {
                case Point.Center:
                    mpt = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            break;
                case Point.TopLeft:
                    mpt = new PointF(rect.Left, rect.Top);
                    break;
                case Point.BottomLeft:
                    mpt = new PointF(rect.Left, rect.Bottom);
                    break;
                case Point.TopRight:
                    mpt = new PointF(rect.Right, rect.Top);
                    break;
                case Point.BottomRight:
                    mpt = new PointF(rect.Right, rect.Bottom);
                    break;
                case Point.Top:
                    mpt = new PointF(rect.Left + rect.Width / 2, rect.Top);
                    break;
                case Point.Left:
                    mpt = new PointF(rect.Left, rect.Top + rect.Height / 2);
                    break;
                case Point.Right:
                    mpt = new PointF(rect.Right, rect.Top + rect.Height / 2);
                    break;
                case Point.Bottom:
                    mpt = new PointF(rect.Left + rect.Width / 2, rect.Bottom);
                    break;
            }
            return mpt;
        }
    /// <summary>
    /// Nested, so inside AnchorPosition the name Point means this enum rather than
    /// System.Drawing.Point; elsewhere it is written AnchorPosition.Point.
    /// </summary>
    public enum Point
    {
        Top = 0,
        TopLeft = 1,
        TopRight = 2,
        Bottom = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Left = 6,
        Right = 7,
        Center = 8
    }
 }

    /// <summary>
    /// Contract a plate format offers to the plate: well lookup and hit testing, geometry getters,
    /// drawing, and setup from the parent Microplate.
    /// </summary>
    public interface IMicroPlateFormat
    {
        UIWell HitWell(System.Drawing.PointF pt);
        UIWell GetWell(int nRow, int nCol);
        UIWell GetWell(string nRow, int nCol);
        UIWell GetWell(string nRowCol);
        WellContainer GetWellContainer(string strName);
        float WellSpacing();
        float WellRadius();
        float WellYOffSet();
        float WellXOffSet();
        int NumberRows();
        int NumberCols();
        void Draw(System.Drawing.Graphics gc, System.Windows.Forms.PaintEventArgs e, float zoom);
        void InitializeWellplate(Microplate parentPlate);
    }

    /// <summary>
    /// Geometry fields are public so the static SetWellFormats methods can fill them;
    /// InitializeWellplate reads them through the getter methods.
    /// </summary>
    public class MicroPlateFormat : IMicroPlateFormat
    {
        /// <summary>
        /// Number given to the first column; it drives column labels, column container names and
        /// UIWell column indexes, so 0 numbers the first column 0.
        /// </summary>
        public int numColumnStart = 1;
        private FlexMode flexMode;

        /// <summary>
        /// Offset of the first row from the plate's top-left anchor; each later row adds one
        /// wellSpacing.
        /// </summary>
        public float wellYOffSet;		//	First		(mm)
        public float wellXOffSet;		//	First		(mm)
        public float wellSpacing;
        public float wellRadius;
        public int	numWellCols;
        public int	numWellRows;

        /// <summary>
        /// Drawn over the first overlay's area only when non-empty and more than one overlay
        /// exists.
        /// </summary>
        public string chipMessage = string.Empty;

        /// <summary>
        /// Holds every well in row-major order. It is hidden and never added to WellContainers, so
        /// Draw does not paint it as a container.
        /// </summary>
        protected WellContainer containerAllWells;
        protected WellContainer[] arRowContainers = null;
        protected WellContainer[] arColContainers = null;

        protected WellContainer[] arReagentContainers = null;
        protected WellContainer[] arSampleContainers = null;

        /// <summary>
        /// Items are cast to GraphicOverlay when drawn; the first is drawn untinted and bounds the
        /// chip message, and each later one pairs with a reagent block.
        /// </summary>
        protected ArrayList GraphicOverlays = new ArrayList();
        /// <summary>
        /// InitializeWellplate adds the row and column label containers. Draw, GetWellContainer and
        /// the block lookups scan this list in order, so order decides which match is found first.
        /// </summary>
        public ArrayList WellContainers = new System.Collections.ArrayList();
   
        public MicroPlateFormat()
        {
        }

        public float WellYOffSet()
        {return wellYOffSet;}
        public float WellXOffSet()
        {return wellXOffSet;}
        public float WellSpacing()
        {return wellSpacing;}
        public float WellRadius()
        {return wellRadius;}
        public int NumberRows()
        {return numWellRows;}
        public int NumberCols()
        {return numWellCols;}
        public FlexMode FlexMode
        {
            get { return flexMode; }
            set { flexMode = value; }
        }
        /// <summary>
        /// The base class returns an empty name; each SBS subclass returns its own format name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }


        public WellContainer AllWellsContainer
        { get { return containerAllWells; } }

        /// <summary>
        /// Linear scan matching the 1-based numeric row and the column as numbered from
        /// numColumnStart, returning null when nothing matches; e.g. on SBS96, (2,3) finds B3.
        /// </summary>
        public UIWell GetWell(int nRow, int nCol)
        {
            for (int i=0; i<containerAllWells.Wells.Count; i++)
            {
                UIWell well = (UIWell)(containerAllWells.Wells[i]);

                if (well != null)
                {
                    if (well.RowNumericIndex == nRow && well.ColumnIndex == nCol)
                        return well;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan keyed by row letter, e.g. ("B", 3).
        /// </summary>
        public UIWell GetWell(string strRow, int nCol)
        {
            for (int i=0; i<containerAllWells.Wells.Count; i++)
            {
                UIWell well = (UIWell)(containerAllWells.Wells[i]);

                if (well != null)
                {
                    if (well.RowIndex == strRow && well.ColumnIndex == nCol)
                        return well;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts the row letter followed by the column either zero-padded to two digits or
        /// unpadded, so "B03" and "B3" both find row B column 3; for column 12 both forms are
        /// "B12".
        /// </summary>
        public UIWell GetWell(string strRowCol)
        {
            for (int i=0; i<containerAllWells.Wells.Count; i++)
            {
                UIWell well = (UIWell)(containerAllWells.Wells[i]);

                if (well != null)
                {
                    if ( (well.RowIndex + (well.ColumnIndex).ToString("00") == strRowCol) )
                    {
                        return well;
                    }

                    if ( (well.RowIndex + (well.ColumnIndex).ToString("0") == strRowCol) )
                    {
                        return well;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first container in WellContainers with exactly this name, such as "Row(C)"
        /// or "Col(5)", or null.
        /// </summary>
        public WellContainer GetWellContainer(string strName)
        {
            for (int i=0; i<WellContainers.Count; i++)
            {
                WellContainer cont = (WellContainer)(WellContainers[i]);

                if (cont != null)
                {
                    if (cont.Name == strName)
                        return cont;
                }
            }
            return null;

        }

        /// <summary>
        /// Tests src's CenterPoint shifted by offset against each well's HitDesignPt and returns
        /// the first hit or null; unlike HitWell it does not skip hidden wells.
        /// </summary>
        public UIWell HitWellFromWell(UIWell src, System.Drawing.PointF offset)
        {
            System.Drawing.PointF mpt = new PointF((src.CenterPoint.X + offset.X), (src.CenterPoint.Y + offset.Y));

            for (int i = 0; i < containerAllWells.Wells.Count; i++)
            {
                UIWell well = (UIWell)(containerAllWells.Wells[i]);

                if (well != null)
                {
                    if (well.HitDesignPt(mpt))
                        return well;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the point with each visible well's DrawRect, which SetDrawRect(zoom) computes,
        /// so the point must be in drawn coordinates at that zoom; returns the first hit or null.
        /// </summary>
        public UIWell HitWell(System.Drawing.PointF mousePt)
        {
            for (int i=0; i<containerAllWells.Wells.Count; i++)
            {
                UIWell well = (UIWell)(containerAllWells.Wells[i]);

                if ((well != null) && (well.Visible))
                {
                    if (well.DrawRect.Contains(mousePt))
                        return well;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first FlexWellContainer in WellContainers order with a merged region
        /// containing the point, or null. Computing the regions resets each well's DrawRect for
        /// zoom, so pass the zoom used for drawing.
        /// </summary>
        public FlexWellContainer HitFlexWellContainer(System.Drawing.PointF mousePoint, float zoom)
        {
            FlexWellContainer fwc = null;
            foreach (object o in WellContainers)
            {
                FlexWellContainer cont = o as FlexWellContainer;

                if (cont != null)
                {
                    List<RectangleF> rects = cont.GetRectanglesOfConnectedRegions(zoom);
                    foreach (RectangleF r in rects)
                    {
                        if (r.Contains(mousePoint))
                        {
                            fwc = cont;
                            break;
                        }
                    }

                    if (fwc != null)
                    {
                        break;
                    }
                }
            }

            return fwc;
        }

        //
        //   Drawing
        //

        public virtual void Draw(System.Drawing.Graphics gc, System.Windows.Forms.PaintEventArgs e, float zoom)
        {
            //  Don't Draw if AllWells is empty
            if (containerAllWells == null || containerAllWells.Wells == null)
            {   return; }

            //
            // Create a hashtable of well visibility
            //
            Hashtable wellVisibility = new Hashtable(containerAllWells.Wells.Count);

            // A well gets label text if any container holding it is visible: an entry that becomes
            // true is never set back to false. Example: a well in a hidden container and a visible
            // row container maps to true whichever is listed first.
            for (int i = 0; i < WellContainers.Count; i++)
            {
                WellContainer cont = (WellContainer)WellContainers[i];
                for (int j = 0; j < cont.Wells.Count; j++)
                {
                    UIWell well = (UIWell)cont.Wells[j];
                    if (wellVisibility.ContainsKey(well))
                    {
                        if (!((bool)wellVisibility[well]))
                        {
                            wellVisibility[well] = cont.Visible;
                        }
                    }
                    else
                    {
                        wellVisibility.Add(well, cont.Visible);
                    }
                }
            }            

            //
            //  Draw each container (includes FlexWellContainers)
            //
            for (int i = 0; i < WellContainers.Count; i++)
            {
                ((WellContainer)WellContainers[i]).Draw(gc, zoom);
            }

            //
            //  Draw Wells
            //
            if (!HasBlockContainers() && flexMode == FlexMode.Run)
            {
                // Wells are painted one by one only when there are no block containers and
                // flexMode is Run; otherwise the blocks paint their own wells. Wells missing from
                // every container in WellContainers are skipped.
                for (int i=0; i<containerAllWells.Wells.Count; i++)
                {
                    UIWell well = (UIWell)(containerAllWells.Wells[i]);

                    if (well != null && wellVisibility.ContainsKey(well))
                    {
                        bool showText = (bool)wellVisibility[well];
                        well.Draw(gc, zoom, showText, new RectangleF(e.ClipRectangle.Left, e.ClipRectangle.Top, e.ClipRectangle.Width, e.ClipRectangle.Height));                    
                    }
                }
            }

            //
            //  Draw Overlays
            //
            List<FlexWellContainer> reagentConts = GetReagentFlexWellContainers();
            for (int i = 0; i < GraphicOverlays.Count; i++)
            {
                GraphicOverlay gizmoOverlay = (GraphicOverlay)GraphicOverlays[i];
                // The first overlay keeps its own color. Each later overlay i takes reagent block
                // i-1, in WellContainers order, and is tinted with that block's color at alpha 128
                // when the block is LOADED or RUNNING.
                if (i == 0)
                {
                    gizmoOverlay.Draw(gc, zoom, true, (RectangleF)e.ClipRectangle);
                }
                else
                {
                    // Save color for restore
                    Color oldColor = gizmoOverlay.Color;

                    // An overlay without a reagent block of its own keeps its color.
                    if (i - 1 < reagentConts.Count)
                    {
                        int j = i - 1;
                        FlexWellContainer flexCont = reagentConts[j];
                        if (flexCont.Usage == ChamberInfo.eBlockUsage.LOADED || flexCont.Usage == ChamberInfo.eBlockUsage.RUNNING)
                        {
                            gizmoOverlay.Color = Color.FromArgb(128, flexCont.BlockColor);
                        }
                    }

                    // The old color is put back after drawing, so each paint's tint depends only
                    // on the block's current Usage.
                    gizmoOverlay.Draw(gc, zoom, true, (RectangleF)e.ClipRectangle);

                    // Restore old color
                    gizmoOverlay.Color = oldColor;
                }
            }

            //
            //  Draw Chip Message
            //

            if (GraphicOverlays.Count > 1 && !string.IsNullOrEmpty(chipMessage))
            {
                //  Use the overlay bounds as the max bounds for the message
                GraphicOverlay overlay = (GraphicOverlay)GraphicOverlays[0];
                // The layout box has the first overlay's size scaled by zoom and is centred on its
                // zoomed CenterPoint; e.g. center (50,30), bounds 40x20 and zoom 2 give
                // (60,40,80,40).
                PointF center = overlay.CenterPoint;
                RectangleF bounds = overlay.Bounds;

                RectangleF layoutRect = new RectangleF(center.X * zoom - bounds.Width * zoom / 2,
                    center.Y * zoom - bounds.Height * zoom / 2,
                    bounds.Width * zoom, bounds.Height * zoom);


                // Create drawing resources
                GraphicsPath path = new GraphicsPath();
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                // The font is scaled to the box width only; its height is not fitted.
                Font font = FindBestFitWidthFont(gc, chipMessage, layoutRect.Size);
                float s = font.Size;

                path.AddString(chipMessage, font.FontFamily, (int)font.Style, s, layoutRect, format);
                Brush brush = new SolidBrush(Color.Black);
                gc.FillPath(brush, path);
                brush.Dispose();
                path.Dispose();
                format.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Measures the text at 30 pt and scales the size by box width over text width, times 1.25.
        /// </summary>
        private Font FindBestFitWidthFont(Graphics g, string text, SizeF proposedSize)
        {
            Font font = new Font("Arial", 30, FontStyle.Regular);
            SizeF size = g.MeasureString(text, font);

            // Example: text 200 wide at 30 pt in a 100-wide box gives 100/200*1.25 = 0.625, so an
            // 18.75 pt font.
            float s = (proposedSize.Width/size.Width)*1.25F;
            Font th = font;
            font = new Font(font.Name, (float)(font.Size * s), font.Style);
            th.Dispose();

            return font;
        }

        /// <summary>
        /// True when any entry of WellContainers is a FlexWellContainer; Draw then leaves well
        /// painting to the blocks.
        /// </summary>
        private bool HasBlockContainers()
        {
            bool result = false;
            foreach (object o in WellContainers)
            {
                FlexWellContainer cont = o as FlexWellContainer;

                if (cont != null)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private void SetActiveBlockColor(GraphicOverlay overlay, FlexWellContainer flexWellContainer)
        {
        }

        /// <summary>
        /// Collects FlexWellContainers whose name contains "Reagent-", in list order; Draw pairs
        /// them by position with overlays 1, 2 and so on.
        /// </summary>
        private List<FlexWellContainer> GetReagentFlexWellContainers()
        {
            List<FlexWellContainer> cList = new List<FlexWellContainer>();
            string s = "Reagent-";
            foreach (object o in WellContainers)
            {
                FlexWellContainer cont = o as FlexWellContainer;

                if (cont != null && cont.Name.Contains(s))
                {
                    cList.Add(cont);
                }
            }

            return cList;
        }

        /// <summary>
        /// Rebuilds all containers from the current geometry, so the format values must be set
        /// first. Clearing WellContainers also drops any block containers added before.
        /// </summary>
        public virtual void InitializeWellplate(Microplate parentPlate)
        {
            WellContainers.Clear();

            containerAllWells = new WellContainer("All Wells");
            containerAllWells.Visible = false;

            // Create Row Container for labels
            arRowContainers = new WellContainer[NumberRows()];
            for (int i = 0; i < NumberRows(); i++)
            {
                // Row i is labelled with the character for code 65 + i, so row 0 is "A" and row 7
                // is "H"; rows past Z continue AA, AB, and so on.
                string strRow = (i < 26 ? "" : "A") + System.Convert.ToString((char)(i % 26 + 65));
                arRowContainers[i] = new WellContainer("Row(" + strRow +")");
                arRowContainers[i].Label = strRow;
                arRowContainers[i].AnchorLabel = AnchorPosition.Point.Right;
                arRowContainers[i].AnchorLabelTo = AnchorPosition.Point.Left;
                arRowContainers[i].DrawBounds = false;
                arRowContainers[i].ShowLabel = true;
                arRowContainers[i].Visible = true;
                WellContainers.Add(arRowContainers[i]);
            }

            // Create Col Container for Labels
            arColContainers = new WellContainer[NumberCols()];
            for (int i = 0; i < NumberCols(); i++)
            {
                // Names and labels count from numColumnStart, e.g. "Col(1)" to "Col(12)" on SBS96,
                // and from "Col(0)" on the modified 384 format.
                arColContainers[i] = new WellContainer("Col(" + (i + numColumnStart) + ")");
                arColContainers[i].Label = (i + numColumnStart).ToString();
                arColContainers[i].AnchorLabel = AnchorPosition.Point.Bottom;
                arColContainers[i].AnchorLabelTo = AnchorPosition.Point.Top;
                arColContainers[i].Visible = true;
                arColContainers[i].ShowLabel = true;
                arColContainers[i].DrawBounds = false;
                WellContainers.Add(arColContainers[i]);
            }

            // Well indexes run row-major from 1: on SBS96 A1 is 1, A12 is 12 and B1 is 13.
            int index = 1;

            // Create each Wells
            for (int i=0; i<NumberRows(); i++)
            {
                string strRow = (i < 26 ? "" : "A") + System.Convert.ToString((char)(i % 26 + 65));
                UIWell anchor = null;

                for(int j=0; j<NumberCols(); j++)
                {
                    // The UIWell column number starts at numColumnStart, while RowNumericIndex
                    // below is always 1-based.
                    UIWell well = new UIWell(strRow, j + numColumnStart);
                    well.Type = ContainerWell.WellType.Sample;
                    well.RowNumericIndex = i + 1;
                    well.Radius = WellRadius();
                    // Each well is anchored to the previous well in its row, one wellSpacing to
                    // the right; the first well of a row is re-anchored below.
                    well.Anchor = anchor;

                    well.AnchorOffsetX = WellSpacing();
                    well.AnchorOffsetY = 0;

                    well.Index = index++;
                    well.ShowIndexAsLabel = false;

                    // Every well sits in three containers at once, the all-wells one, its row and
                    // its column, which the visibility map in Draw depends on.
                    containerAllWells.Wells.Add(well);
                    arRowContainers[i].Wells.Add(well);	
                    arColContainers[j].Wells.Add(well);									

                    // The first column is anchored to the plate's top-left corner at wellXOffSet,
                    // with wellYOffSet plus one spacing per row. Example: on SBS96, row C (i=2)
                    // sits at X 14.38 and Y 11.24 + 2*9 = 29.24.
                    if (j == 0)
                    {
                        well.Anchor = parentPlate;
                        well.AnchorTo = AnchorPosition.Point.TopLeft;
                        well.AnchorOffsetX = WellXOffSet();
                        well.AnchorOffsetY = WellYOffSet() + (i)*(WellSpacing());
                    }

                    // The next well in this row chains its position from this one.
                    anchor = well;

                }
            }
            return;
        }
     }

    /// <summary>
    /// 12 columns by 8 rows gives 96 wells at spacing 9; the radius is half the spacing, so
    /// neighbouring wells meet.
    /// </summary>
    public class SBS96Format : MicroPlateFormat
    {
        /// <summary>
        /// Static so the same values can be applied to any MicroPlateFormat instance.
        /// </summary>
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet		=	 11.24f;	//	First		(mm)
            format.wellXOffSet		=	 14.38f;
            format.wellSpacing		=	  9.0f;
            format.wellRadius		=	  4.5f;
            format.numWellCols		=	   12;
            format.numWellRows		=	   8;
        }
        
        public SBS96Format() : base()
        {
            SetWellFormats(this);
        }
      
        public override string ToString()
        {
            return "SBS96";
        }
    }

    /// <summary>
    /// 24 columns by 16 rows gives 384 wells at half the SBS96 spacing, with the radius again half
    /// the spacing.
    /// </summary>
    public class SBS384Format : MicroPlateFormat
    {
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet		=	  8.99f;	//	First		(mm)
            format.wellXOffSet		=	 12.13f;
            format.wellSpacing		=	  4.5f;
            format.wellRadius		=	  2.25f;
            format.numWellCols		=	   24;
            format.numWellRows		=	   16;
        }

        public SBS384Format() : base()
        {
            SetWellFormats(this);
        }

        public override string ToString()
        {
            return "SBS384";
        }
    }

    /// <summary>
    /// 26 columns by 16 rows gives 416 wells numbered from column 0.
    /// </summary>
    public class SBS384FormatModified : MicroPlateFormat
    {
        public static void SetWellFormats(MicroPlateFormat format)
        {
            format.wellYOffSet = 8.99f;	//	First		(mm)
            // 7.63 is 12.13 minus one 4.5 spacing, so column 0 sits one pitch left of the SBS384
            // first column, columns 1 to 24 keep its positions, and column 25 lies one pitch past
            // its last.
            format.wellXOffSet = 7.63f;
            format.wellSpacing = 4.5f;
            format.wellRadius = 2.25f;
            format.numWellCols = 26;
            format.numWellRows = 16;
            format.numColumnStart = 0;
        }

        public SBS384FormatModified()
            : base()
        {
            SetWellFormats(this);
        }

        public override string ToString()
        {
            return "SBS384Mod";
        }
    }

    /// <summary>
    /// 48 columns by 32 rows gives 1536 wells at a quarter of the SBS96 spacing, with the radius
    /// half the spacing.
    /// </summary>
    public class SBS1536Format : MicroPlateFormat
    {
        public static void SetWellFormats( MicroPlateFormat format )
        {
            format.wellYOffSet		=	   7.865f;	//	First		(mm)
            format.wellXOffSet		=	   11.005f;
            format.wellSpacing		=	   2.25f;
            format.wellRadius		=	   1.125f;
            format.numWellCols		=	     48;
            format.numWellRows		=	     32;
        }
        
        public SBS1536Format() : base()
        {
            SetWellFormats(this);
        }
       
        public override string ToString()
        {
            return "SBS1536";
        }
    }
}
