// Example host of the plate widgets: a form showing an SBS96 plate with a coloured row and a
// selected column, beside a hand-made two-block chip drawn as blocks. Clicks on wells and blocks
// are printed. The form closes itself after a few seconds (pass a number of milliseconds to
// change that, 0 to keep it open).
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.UIControls;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        int closeAfterMs = args.Length > 0 ? int.Parse(args[0]) : 3000;

        MicroplateWidget plate = new MicroplateWidget { Dock = DockStyle.Fill };
        plate.PlateFormat = MicroplateFormatTypes.SBS96;
        plate.SetWellsColor(plate.Plate.GetWellContainer("Row(B)"), Color.LightGreen);
        plate.SetSelectedWells(plate.Plate.GetWellContainer("Col(5)"), true);
        plate.WellClicked += (s, e) => Console.WriteLine("Well clicked: {0}", e.HitWell);

        // A chip with two blocks of reagent inlets (row A) and sample inlets (row C).
        ChipUIRenderingDefinition chip = new ChipUIRenderingDefinition { format = eContainerFormat.SBS96, Name = "Demo chip" };
        for (int b = 0; b < 2; b++)
            foreach (string row in new[] { "A", "C" })
                for (int c = 1; c <= 3; c++)
                    chip.Wells.Add(new ChipUIRenderingDefinitionWell
                    {
                        type = row == "A" ? ChipUIRenderingDefinitionWell.WellType.Reagent : ChipUIRenderingDefinitionWell.WellType.Sample,
                        sbsRowIndex = row, sbsColIndex = b * 6 + c, index = chip.Wells.Count + 1,
                        blockIndex = b, blockTitle = (b + 1).ToString(), blockColor = b == 0 ? Color.RoyalBlue : Color.SeaGreen,
                        Usage = b == 0 ? ChipDefinition.ChamberInfo.eBlockUsage.AVAILABLE : ChipDefinition.ChamberInfo.eBlockUsage.DISABLED,
                        LastUseDateTime = new DateTime(2026, 1, 2, 3, 4, 0)
                    });
        FlexMicroPlateWidget blocks = new FlexMicroPlateWidget { Dock = DockStyle.Fill };
        blocks.InitializeFromChipUIRenderingDefinition(chip, FlexMode.Block);
        blocks.FlexWellContainerClicked += (s, e) => Console.WriteLine("Block clicked: {0}", e.HitFlexWellContainer.Name);

        Form form = new Form { Text = "Plate widgets", ClientSize = new Size(1040, 404) };
        TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
        panel.Controls.Add(plate, 0, 0);
        panel.Controls.Add(blocks, 1, 0);
        form.Controls.Add(panel);

        if (closeAfterMs > 0)
        {
            Timer timer = new Timer { Interval = closeAfterMs };
            timer.Tick += (s, e) => form.Close();
            timer.Start();
        }
        form.Shown += (s, e) =>
        {
            int n = 0;
            foreach (object o in blocks.PlateFormat.WellContainers)
                if (o is FlexWellContainer)
                    n++;
            Console.WriteLine("Plate {0}: {1} wells, chip '{2}': {3} blocks", plate.Plate, plate.Plate.AllWellsContainer.Wells.Count, blocks.PlateFormat, n);
            plate.ShowMessage("Hello", Color.DarkRed, 1000);
            using (Bitmap bmp = plate.GetBitmap(300))
                Console.WriteLine("Plate picture: {0}x{1}", bmp.Width, bmp.Height);
        };
        Application.Run(form);
    }
}
