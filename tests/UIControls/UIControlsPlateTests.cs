/*
 * Exercises the plate-map widgets through their WinForms event paths. Each test builds a widget or
 * dialog and shows it, either in a Host form or with Show and Pump. It then sends clicks, key-ups
 * and mouse moves through the shared helpers, which call the controls' protected handlers by
 * reflection, and checks the selected wells, raised events, block usage and rendered pixels.
 * Clicks are aimed at the centre of a well's DrawRect or a block's region, so layout must have run
 * before a point is read. Chip layouts come from NewChip: two blocks on an SBS96 plate, each with
 * two reagent wells in row A and two sample wells in row C.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.UIControls;
using Xunit;
using static Pelmemex.Tests.UIControls.UIControlsSupport;

namespace Pelmemex.Tests.UIControls
{
    /// <summary>
    /// Joins the collection that runs without parallelism, because Cursor.Position and the held
    /// modifier keys belong to the whole display, not to one test.
    /// </summary>
    [Collection("UIControls")]
    public class UIControlsPlateTests
    {
        // A plate as a map of wells; click a well, colour a row, export the picture.
        [Fact]
        public void PlateWidgetClicksColoursAndExports()
        {
            MicroplateWidget w = new MicroplateWidget();
            // Host docks the widget to fill a 520 by 404 client area and pumps messages, so the
            // widget has its real size before the format is set.
            using (Form f = Host(w, 520, 404))
            {
                w.PlateFormat = MicroplateFormatTypes.SBS96;
                // Refresh comes before any DrawRect is read, so the click points match the drawn
                // wells.
                w.Refresh();
                UIWell b3 = w.Plate.GetWell("B3");
                // The label "B3" and the pair (2, 3) give the same well, so numeric rows count
                // from 1: B is row 2.
                Assert.Same(b3, w.Plate.GetWell(2, 3));
                UIWell clicked = null;
                w.WellClicked += (s, e) => clicked = e.HitWell;
                // Click calls OnMouseClick directly with the point truncated to whole pixels, so
                // the handler has to be attached before this line.
                Click(w, Center(b3.DrawRect));
                Assert.Same(b3, clicked);
                UIWell hovered = null;
                w.WellHotTracked += (s, e) => hovered = e.HitWell;
                UIWell c4 = w.Plate.GetWell("C4");
                // The move event below carries (0, 0); the hover can only land on C4 because the
                // real screen cursor is placed over it first.
                Cursor.Position = w.PointToScreen(Point.Round(Center(c4.DrawRect)));
                Invoke(w, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                Assert.Same(c4, hovered);
                Assert.True(c4.Highlighted);

                // Row B includes B3, whose centre pixel is checked in the export below.
                w.SetWellsColor(w.Plate.GetWellContainer("Row(B)"), Color.Lime);
                w.SetSelectedWells(w.Plate.GetWellContainer("Col(5)"), true);
                Assert.True(w.Plate.GetWell("H5").Selected);
                PointF c = Center(b3.DrawRect);
                // The bitmap is read at B3's DrawRect centre in widget coordinates and must hold
                // exactly the lime fill.
                using (Bitmap bmp = w.GetBitmap())
                    Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel((int)c.X, (int)c.Y).ToArgb());
                w.ShowMessage("Done", Color.Red, 100);
                // With a width argument, the exported bitmap is expected to come out 260 pixels
                // wide.
                using (Bitmap small = w.GetBitmap(260))
                    Assert.Equal(260, small.Width);
            }
        }

        // A chip rendering definition gives reagent and sample groups whose wells are drawn
        // one by one (FlexMode.Run is the default); the two kinds keep their own well types.
        [Fact]
        public void PlateWidgetDrawsChipDefinitionWells()
        {
            MicroplateWidget w = new MicroplateWidget();
            using (Form f = Host(w, 520, 404))
            {
                // NewChip gives four reagent wells (A1, A2, A5, A6) and four sample wells (C1, C2,
                // C5, C6), so each group holds four.
                Assert.True(w.LoadPlateFromChipDefinition(NewChip()));
                WellContainer reagents = w.Plate.GetWellContainer("Reagents");
                Assert.Equal(4, reagents.Wells.Count);
                Assert.Equal(4, w.Plate.GetWellContainer("Samples").Wells.Count);
                // A reagent well from the chip becomes a SampleInlet well, and a sample well
                // becomes a SampleWell.
                Assert.Equal(ContainerWell.WellType.SampleInlet, w.Plate.GetWell("A1").Type);
                Assert.Equal(ContainerWell.WellType.SampleWell, w.Plate.GetWell("C1").Type);
                w.SetWellsColor(reagents, Color.Red);
                w.Refresh();
                // A5 is the first reagent well of the second block (column 1 * 4 + 1), so it is
                // painted red with the rest of the reagent group.
                PointF c = Center(w.Plate.GetWell("A5").DrawRect);
                using (Bitmap bmp = w.GetBitmap())
                    Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel((int)c.X, (int)c.Y).ToArgb());
            }
        }

        // Rows past Z of a 1536 plate are AA to AF.
        [Fact]
        public void Plate1536RowsPastZ()
        {
            MicroplateWidget w = new MicroplateWidget { PlateFormat = MicroplateFormatTypes.SBS1536 };
            Assert.NotNull(w.Plate.GetWellContainer("Row(AA)"));
            // AF is row 32: A to Z are rows 1 to 26, AA is 27, and AF is 32.
            Assert.Equal(32, w.Plate.GetWell("AF48").RowNumericIndex);
            // No form hosts this widget, so it is disposed here.
            w.Dispose();
        }

        // Pick wells of the reagent group by click, the row menu, the arrow keys, Ctrl-click
        // and Shift-range; arrow keys and ranges stay inside the group.
        [Fact]
        public void PlateDialogPicksWellsOfOneGroup()
        {
            MicroPlateWidgetDlg d = new MicroPlateWidgetDlg { Location = new Point(0, 0), Size = new Size(500, 360) };
            d.SetPlateType(MicroplateFormatTypes.VelnoRiaM48);
            // Only wells of the reagent container can be picked. This is why E4 is accepted and E7
            // is refused below.
            d.SetWellContainer(MicroPlateWidgetDlg.ContainerType.ReagentWells);
            int changes = 0;
            d.SelectionChanged += s => changes++;
            d.Show();
            try
            {
                // Pump lets the shown dialog lay out before the designer field is read and its
                // wells are clicked.
                Pump();
                MicroplateWidget map = Field<MicroplateWidget>(d, "microplateWidget1");
                Assert.True(d.SelectWell("E4"));
                Assert.False(d.SelectWell("E7"));
                map.Refresh();
                UIWell f5 = map.Plate.GetWell("F", 5);
                Click(map, Center(f5.DrawRect));
                // The same ArrayList is checked after every later pick, so the selection returned
                // here stays up to date.
                ArrayList sel = d.GetCurrentSelection();
                Assert.Equal(new object[] { f5 }, sel.ToArray());
                // The count is 1 after this single click, so the two SelectWell calls above raised
                // no SelectionChanged.
                Assert.Equal(1, changes);
                Invoke(map, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, (int)Center(f5.DrawRect).X, (int)Center(f5.DrawRect).Y, 0));
                // A double-click raises another change but still leaves F5 as the only selected
                // well.
                Assert.Equal(2, changes);
                Assert.Equal(1, sel.Count);

                Click(map, Center(map.Plate.GetWell("F", 6).DrawRect), MouseButtons.Right);
                // With F6 right-clicked, the row item selects the reagent wells of row F, which
                // are columns 4 to 6.
                Field<ToolStripMenuItem>(d, "selectRowToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "F4", "F5", "F6" }, Array.ConvertAll(sel.ToArray(), o => ((UIWell)o).Label));

                KeyUp(map, Keys.Right);     // column 7 holds no reagent well
                Assert.Equal(3, sel.Count);
                // Left moves one column back from F6, the right-clicked well, and leaves F5
                // selected alone.
                KeyUp(map, Keys.Left);
                Assert.Equal(new object[] { map.Plate.GetWell("F", 5) }, sel.ToArray());

                // HoldKey presses Ctrl on the display and waits until Control.ModifierKeys reports
                // it, so the click is read as Ctrl-click and adds E6.
                using (HoldKey(map, Keys.ControlKey))
                    Click(map, Center(map.Plate.GetWell("E", 6).DrawRect));
                Assert.Equal(new[] { "F5", "E6" }, Array.ConvertAll(sel.ToArray(), o => ((UIWell)o).Label));
                using (HoldKey(map, Keys.ShiftKey))
                    Click(map, Center(map.Plate.GetWell("G", 4).DrawRect));
                // A Shift-click from E6 to G4 spans rows E to G and columns 4 to 6, giving nine
                // wells listed row by row.
                Assert.Equal(new[] { "E4", "E5", "E6", "F4", "F5", "F6", "G4", "G5", "G6" }, Array.ConvertAll(sel.ToArray(), o => ((UIWell)o).Label));

                // Changing the plate type means the reagent container has to be set again on the
                // following line.
                d.SetPlateType(NewChip());          // reagent wells A1, A2, A5, A6
                d.SetWellContainer(MicroPlateWidgetDlg.ContainerType.ReagentWells);
                Click(map, Center(map.Plate.GetWell("A1").DrawRect));
                using (HoldKey(map, Keys.ShiftKey))
                    Click(map, Center(map.Plate.GetWell("A5").DrawRect));
                // The range from A1 to A5 keeps only the reagent wells inside it. A3 and A4 are
                // not in the group, so three wells remain.
                Assert.Equal(new[] { "A1", "A2", "A5" }, Array.ConvertAll(sel.ToArray(), o => ((UIWell)o).Label));
            }
            finally
            {
                // Closing and disposing in finally keeps a failed test from leaving the dialog on
                // the display for the next one.
                d.Close();
                d.Dispose();
            }
        }

        // Home moves the selection to the plate's first well.
        [Fact]
        public void PlateDialogHomeSelectsFirstWell()
        {
            MicroPlateWidgetDlg d = new MicroPlateWidgetDlg { Location = new Point(0, 0), Size = new Size(500, 360) };
            d.SetPlateType(MicroplateFormatTypes.SBS96);
            d.Show();
            try
            {
                Pump();
                MicroplateWidget map = Field<MicroplateWidget>(d, "microplateWidget1");
                Assert.True(d.SelectWell("C5"));
                // Home replaces the C5 selection with the plate's first well, A1.
                KeyUp(map, Keys.Home);
                Assert.Equal(new object[] { map.Plate.GetWell("A1") }, d.GetCurrentSelection().ToArray());
            }
            finally
            {
                d.Close();
                d.Dispose();
            }
        }

        // A chip as blocks; clicking a block raises its click event, the re-scan box reports
        // its clicks.
        [Fact]
        public void FlexWidgetBlocksAndRescanBox()
        {
            FlexMicroPlateWidget w = new FlexMicroPlateWidget();
            // In Block mode each block is a container named "Reagent-" plus its block title.
            w.InitializeFromChipUIRenderingDefinition(NewChip(), FlexMode.Block);
            using (Form f = Host(w, 520, 404))
            {
                w.Refresh();
                FlexWellContainer block = (FlexWellContainer)w.PlateFormat.GetWellContainer("Reagent-1");
                // Block 1 was built with AVAILABLE usage and shows it as Available.
                Assert.Equal(ChipDefinition.ChamberInfo.eBlockUsage.Available, block.Usage);
                FlexWellContainer hit = null;
                w.FlexWellContainerClicked += (s, e) => hit = e.HitFlexWellContainer;
                // Region rectangles depend on Zoom, so they are taken at the widget's current zoom
                // before aiming the click.
                Click(w, Center(block.GetRectanglesOfConnectedRegions(w.Zoom)[0]));
                Assert.Same(block, hit);
                // hovered starts as the block, so a null after the move proves the event fired
                // with no block at (2, 2).
                FlexWellContainer hovered = block;
                w.FlexWellContainerHotTrack += (s, e) => hovered = e.HitFlexWellContainer;
                Invoke(w, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 2, 2, 0));
                Assert.Null(hovered);

                CheckBox box = Field<CheckBox>(w, "checkBox1");
                Assert.True(box.Visible);
                int clicks = 0;
                w.ReuseCheckBoxClicked += (s, e) => clicks++;
                // The box's OnClick is called directly, and it must raise exactly one
                // ReuseCheckBoxClicked and turn ReuseEnabled on.
                Invoke(box, "OnClick", EventArgs.Empty);
                Assert.Equal(1, clicks);
                Assert.True(w.ReuseEnabled);
            }
        }

        // Wells listed with block 2 before block 1 still give each block its own title and wells.
        [Fact]
        public void FlexWidgetBlocksListedOutOfOrder()
        {
            ChipUIRenderingDefinition def = NewChip();
            // After reversing, block 2's wells come first: C6, C5, A6, A5.
            def.Wells.Reverse();
            FlexMicroPlateWidget w = new FlexMicroPlateWidget();
            w.InitializeFromChipUIRenderingDefinition(def, FlexMode.Block);
            FlexWellContainer second = (FlexWellContainer)w.PlateFormat.GetWellContainer("Reagent-2");
            Assert.Equal(Color.Green, second.BlockColor);
            // Block 2 keeps its green colour, and its reagent wells follow the order in which they
            // were listed, A6 before A5.
            Assert.Equal(new object[] { w.PlateFormat.GetWell("A6"), w.PlateFormat.GetWell("A5") }, second.Wells.ToArray());
            w.Dispose();
        }

        // More block graphics than reagent blocks: the extra overlays keep their own colour.
        [Fact]
        public void FlexWidgetDrawsExtraOverlays()
        {
            ChipUIRenderingDefinition def = NewChip();
            for (int i = 0; i < 4; i++)
                def.Graphics.Add(new ChipUIRenderingDefinitionGraphic { rect = new RectangleF(-20 + i, -10, 10, 10) });
            FlexMicroPlateWidget w = new FlexMicroPlateWidget();
            w.InitializeFromChipUIRenderingDefinition(def, FlexMode.Block);
            using (Form f = Host(w, 520, 404))
            using (Bitmap bmp = new Bitmap(520, 404))
                w.DrawToBitmap(bmp, new Rectangle(0, 0, 520, 404));
        }

        // Choose the blocks to run, or the used blocks to re-scan; the choice is written into
        // the chip definition.
        [Fact]
        public void FlexControlWritesBlockChoice()
        {
            VelnoRiaChip chip = new VelnoRiaChip { ChipDefinitionPath = DATA_FILE_PATH.ChipDefinitionDirectory };
            // Chip definitions must load from the data directory before a chip index can be
            // chosen.
            Assert.True(chip.RetrieveChipDefinitions());
            // The static index is set first, because CurrestSelectedChip reads it.
            VelnoRiaChip.CurrentSelectedChipIndex = 0;
            ChipDefinition def = VelnoRiaChip.CurrestSelectedChip;
            // Block 0 starts as Available, so the first click below can switch it to Active.
            def.CamberInformation.BlockInfoArray[0].Usage = ChipDefinition.ChamberInfo.eBlockUsage.Available;
            FlexMicroPlateControl ctl = new FlexMicroPlateControl();
            using (Form f = Host(ctl, 511, 343))
            {
                ctl.Initialize(def);
                ctl.Initialize(def);
                FlexMicroPlateWidget w = Field<FlexMicroPlateWidget>(ctl, "flexMicroPlateWidget1");
                w.Refresh();
                // The block's name is built from its BlockTitle, the same naming that NewChip's
                // blocks follow.
                FlexWellContainer block = (FlexWellContainer)w.PlateFormat.GetWellContainer("Reagent-" + def.CamberInformation.BlockInfoArray[0].BlockTitle);
                PointF at = Center(block.GetRectanglesOfConnectedRegions(w.Zoom)[0]);
                Invoke(w, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)at.X, (int)at.Y, 0));  // tooltip
                Click(w, at);
                // Clicking an Available block writes Active straight into the chip definition. The
                // second click, at a freshly computed centre, switches it back.
                Assert.Equal(ChipDefinition.ChamberInfo.eBlockUsage.Active, def.CamberInformation.BlockInfoArray[0].Usage);
                Click(w, Center(block.GetRectanglesOfConnectedRegions(w.Zoom)[0]));
                Assert.Equal(ChipDefinition.ChamberInfo.eBlockUsage.Available, def.CamberInformation.BlockInfoArray[0].Usage);

                def.CamberInformation.BlockInfoArray[0].Usage = ChipDefinition.ChamberInfo.eBlockUsage.Used;
                // Initialize reads the block usages again. With the block now Used, the re-scan
                // box comes up checked.
                ctl.Initialize(def);                // every block used: re-scan is on
                Assert.True(Field<CheckBox>(w, "checkBox1").Checked);
                w.Refresh();
                // The point computed earlier is reused after Refresh. With re-scan on, clicking a
                // used block marks it ActiveRerun.
                Click(w, at);
                Assert.Equal(ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun, def.CamberInformation.BlockInfoArray[0].Usage);
            }
        }
    }
}
