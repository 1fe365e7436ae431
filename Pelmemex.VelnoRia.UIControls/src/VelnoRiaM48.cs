/*
 * Lays out a 384-well plate with reagent and sample areas. InitializeWellplate hides the base
 * containers and gathers the wells of three column strips on each side into Reagents and Samples
 * containers. It numbers those wells row by row across each group of three strips. Draw outlines
 * the same two registration zones as VelnoRiaDID.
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
    public class VelnoRiaM48 : SBS384Format
    {
        #region Constructors
        public VelnoRiaM48() 
        {
        }

        #endregion

        #region Overrides
        public override string ToString()
        {
            return "VelnoRiaM48";
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            base.Draw(gc, e, zoom);

            // Drawing a plate type specific arrangement

            // Reagent registration zone
            UIWell well1 = GetWell("E", 9);
            UIWell well2 = GetWell("L", 16);
            if (well1 != null && well2 != null)
            {
                PointF topLeft = well1.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                PointF bottomRight = well2.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                // The using block disposes the path even if DrawPath throws; the stock pen is
                // shared and is not disposed.
                using (GraphicsPath gp = DrawingUtils.GetRoundedRect(new RectangleF(topLeft.X * zoom, topLeft.Y * zoom, (bottomRight.X - topLeft.X) * zoom, (bottomRight.Y - topLeft.Y) * zoom), 2 * zoom))
                    gc.DrawPath(System.Drawing.Pens.DimGray, gp);
            }

            // Sample registration zone
            well1 = GetWell("D", 8);
            well2 = GetWell("M", 17);
            if (well1 != null && well2 != null)
            {
                PointF topLeft = well1.GetAnchorPoint(AnchorPosition.Point.TopLeft);
                PointF bottomRight = well2.GetAnchorPoint(AnchorPosition.Point.BottomRight);
                using (GraphicsPath gp = DrawingUtils.GetRoundedRect(new RectangleF(topLeft.X * zoom, topLeft.Y * zoom, (bottomRight.X - topLeft.X) * zoom, (bottomRight.Y - topLeft.Y) * zoom), 2 * zoom))
                    gc.DrawPath(System.Drawing.Pens.Gray, gp);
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

            // Strips are found by the names "Col(4)" to "Col(6)". A strip that is not found is
            // skipped, which leaves gaps in the numbering.
            for (int colOffset = 0; colOffset < 3; colOffset++)
            {
                // For reagents, use columns 4,5,6
                WellContainer wstrip = GetWellContainer("Col(" + (colOffset + 4).ToString() + ")");
                if (wstrip != null)
                {
                    // Number the wells from 1-48 and add them to the container for reagents
                    for (int i = 0; i < wstrip.Wells.Count; i++)
                    {
                        UIWell well = ((UIWell)wstrip.Wells[i]);
                        // The index counts across the three strips before moving down: the first
                        // wells of the strips get 1, 2 and 3, and the second wells get 4, 5 and 6.
                        // With 16 wells per strip, the last index is 15*3 + 2 + 1 = 48.
                        well.Index = i * 3 + colOffset + 1;
                        well.ShowIndexAsLabel = true;
                        well.Type = ContainerWell.WellType.SampleInlet;
                        // Wells are added strip by strip, so their order in the container differs
                        // from their index order.
                        reagentWells.Wells.Add(well);
                    }
                }
            }

            WellContainer sampleWells = new WellContainer("Samples");
            sampleWells.Label = "Samples";
            sampleWells.ShowLabel = true;
            sampleWells.LabelColor = Color.Black;
            sampleWells.AnchorLabel = AnchorPosition.Point.Bottom;
            sampleWells.AnchorLabelTo = AnchorPosition.Point.Top;
            sampleWells.DrawBounds = true;
            WellContainers.Add(sampleWells);
            sampleWells.Visible = true;

            // Uses the same numbering over strips 19 to 21, so the sample indexes repeat the
            // reagent indexes 1, 2, 3 and onward.
            for (int colOffset = 0; colOffset < 3; colOffset++)
            {
                // for samples, use columns 19, 20, 21
                WellContainer wstrip = GetWellContainer("Col(" + (colOffset + 19).ToString() + ")");
                if (wstrip != null)
                {
                    // Number the wells from 1-48 and add them to the container for samples
                    for (int i = 0; i < wstrip.Wells.Count; i++)
                    {
                        UIWell well = ((UIWell)wstrip.Wells[i]);
                        well.Index = i * 3 + colOffset + 1;
                        well.ShowIndexAsLabel = true;
                        well.Type = ContainerWell.WellType.SampleWell;
                        sampleWells.Wells.Add(well);
                    }
                }
            }
        }
        #endregion
    }
}
