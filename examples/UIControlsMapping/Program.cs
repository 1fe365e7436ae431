// Example host of the dispense-mapping screens: a hand-made recording (two 8-tip steps from a
// 96-well plate onto the reagent inlets of an M48 chip) shown in the mapping view, and the
// dispense-map editor with the shipped chip definitions on a second tab. The well maps are
// printed and the recording is saved as a .dsp file in the temp folder. The form closes itself
// after a few seconds (pass a number of milliseconds to change that, 0 to keep it open).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.UIControls;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        int closeAfterMs = args.Length > 0 ? int.Parse(args[0]) : 3000;

        DispenseRecording rec = new DispenseRecording
        {
            Name = "Demo map", Description = "Plate columns 1-2 onto inlet columns 4-5",
            MappingType = DispenseRecording.DispensingType.Reagents,
            Pipette = DispensingPipette.Standard8, PipetteOrientation = DispensingOrientation.Vertical,
            SourcePlateContainerType = eContainerType.PlateFormat, SourcePlateContainerFormat = eContainerFormat.SBS96,
            TargetPlateContainerType = eContainerType.PlateFormat, TargetPlateContainerFormat = eContainerFormat.D48
        };
        rec.RecordStep(new ContainerWell("A", 4), new ContainerWell("A", 1), true);   // target first
        rec.RecordStep(new ContainerWell("A", 5), new ContainerWell("A", 2), true);

        Form form = new Form { Text = "Dispense mapping", ClientSize = new Size(900, 650) };
        TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        TabPage viewPage = new TabPage("Mapping");
        TabPage editPage = new TabPage("Editor");
        ChipMappingUI view = new ChipMappingUI { Dock = DockStyle.Fill };
        RecordMappingUI editor = new RecordMappingUI { Dock = DockStyle.Fill };
        viewPage.Controls.Add(view);
        editPage.Controls.Add(editor);
        tabs.TabPages.Add(viewPage);
        tabs.TabPages.Add(editPage);
        form.Controls.Add(tabs);

        if (closeAfterMs > 0)
        {
            Timer timer = new Timer { Interval = closeAfterMs };
            timer.Tick += (s, e) => form.Close();
            timer.Start();
        }
        form.Shown += (s, e) =>
        {
            view.LoadRecording(rec);
            view.BeginRecording();
            view.StopRecording();       // rebuilds the well maps from the replayed steps
            var maps = new System.Collections.Generic.List<string>();
            foreach (WellMap m in view.Recording.WellMaps)
                maps.Add(string.Format("Source {0} -> target {1}", m.SourceWell, m.TargetWell));
            maps.Sort();
            maps.ForEach(Console.WriteLine);
            view.ShowAllMappingsOnPlates();
            string file = Path.Combine(Path.GetTempPath(), "DemoMap.dsp");
            Console.WriteLine("Saved {0}: {1}", file, view.SaveRecordingToFile(file));
            using (Bitmap bmp = view.GetCompositePlateBitmap(300))
                Console.WriteLine("Plates picture: {0}x{1}", bmp.Width, bmp.Height);
        };
        Application.Run(form);
    }
}
