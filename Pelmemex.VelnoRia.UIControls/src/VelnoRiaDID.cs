/*
 * Lays out a 384-well plate that has a single usable column. InitializeWellplate hides every
 * container from the base format and puts twelve wells of column 21 into both a Reagents and a
 * Samples container. Draw adds two rounded outlines that mark registration zones over blocks of
 * wells. Both steps look up wells by row letter and column, and each outline is skipped when one
 * of its corner wells is not found.
 */
#region Using directives

using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;

#endregion

namespace Pelmemex.VelnoRia.UIControls
{
    public class VelnoRiaDID : SBS384Format
    {
        #region Constructors
        public VelnoRiaDID() 
        {
        }

        #endregion

        #region Overrides
        public override string ToString()
        {
            return "VelnoRiaDID";
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            // Base drawing runs first, so the zone outlines are painted over the wells.
            base.Draw(gc, e, zoom);

            // Drawing a plate type specific arrangement

            // Reagent registration zone
            UIWell well1 = GetWell("E", 9);
            UIWell well2 = GetWell("L", 16);
            if (well1 != null && well2 != null)
            {
                PointF topLeft = well1.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                PointF bottomRight = well2.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                // Anchor points are in unzoomed plate units and are scaled here. The rectangle
                // runs from well E9's top-left corner to L16's bottom-right corner, with a corner
                // radius of 2 zoomed units.
                GraphicsPath gp = DrawingUtils.GetRoundedRect(new RectangleF(topLeft.X * zoom, topLeft.Y * zoom, (bottomRight.X - topLeft.X) * zoom, (bottomRight.Y - topLeft.Y) * zoom), 2 * zoom);
                // Pens from the Pens class are shared stock objects and are not disposed; only the
                // path is.
                gc.DrawPath(System.Drawing.Pens.DimGray, gp);
                gp.Dispose();
            }

            // Sample registration zone
            well1 = GetWell("D", 8);
            well2 = GetWell("M", 17);
            if (well1 != null && well2 != null)
            {
                PointF topLeft = well1.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                PointF bottomRight = well2.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                GraphicsPath gp = DrawingUtils.GetRoundedRect(new RectangleF(topLeft.X * zoom, topLeft.Y * zoom, (bottomRight.X - topLeft.X) * zoom, (bottomRight.Y - topLeft.Y) * zoom), 2 * zoom);
                gc.DrawPath(System.Drawing.Pens.Gray, gp);
                gp.Dispose();
            }
        }


        public override void InitializeWellplate(Microplate parentPlate)
        {
            base.InitializeWellplate(parentPlate);

            // By default, turn off all wells in the plate.
            for (int i = 0; i < WellContainers.Count; i++)
            {
                ((WellContainer)WellContainers[i]).Visible = false;
            }

            WellContainer reagentWells = new WellContainer("Reagents");
            reagentWells.Label = "Reagents";
            reagentWells.ShowLabel = true;
            reagentWells.LabelColor = Color.Black;
            reagentWells.AnchorLabel = AnchorPosition.Point.Bottom;
            reagentWells.AnchorLabelTo = AnchorPosition.Point.Top;
            reagentWells.DrawBounds = true;
            WellContainers.Add(reagentWells);
            reagentWells.Visible = true;

            WellContainer sampleWells = new WellContainer("Samples");
            sampleWells.Label = "Samples";
            sampleWells.ShowLabel = true;
            sampleWells.LabelColor = Color.Black;
            // The sample label is anchored the opposite way from the reagent label, Top to Bottom
            // instead of Bottom to Top.
            sampleWells.AnchorLabel = AnchorPosition.Point.Top;
            sampleWells.AnchorLabelTo = AnchorPosition.Point.Bottom;
            sampleWells.DrawBounds = true;
            WellContainers.Add(sampleWells);
            sampleWells.Visible = true;

            for (int i = 0; i < 12; i++)
            {
                // (char)(67 + i) gives the row names 'C' through 'N' for i from 0 to 11; a row
                // that the grid lacks is skipped.
                UIWell ww = GetWell(Convert.ToString((char)(67 + i)), 21);
                if (ww != null)
                {
                    // Indexes run from 1 to 12. The same well object goes into both containers, so
                    // a change to it shows in either one.
                    ww.Index = i + 1;
                    ww.ShowIndexAsLabel = true;
                    ww.Type = ContainerWell.WellType.SampleAndReagent;
                    reagentWells.Wells.Add(ww);
                    sampleWells.Wells.Add(ww);
                }
            }
        }
        #endregion
    }
}
