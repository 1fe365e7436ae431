// Example host of the protocol viewer: a form showing a hand-made two-step PCR protocol with a melt,
// checked by the validator first. The form closes itself after a few seconds (pass a number of
// milliseconds to change that, 0 to keep it open).
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // The first argument, if given, is the close delay in milliseconds; 0 or a negative number
        // keeps the form open, and a non-numeric argument makes int.Parse throw.
        int closeAfterMs = args.Length > 0 ? int.Parse(args[0]) : 3000;

        ProtocolModelTemplate pm = new ProtocolModelTemplate { Name = "Demo qPCR" };
        ProtocolSegmentTemplate hot = new ProtocolSegmentTemplate { Name = "Hot Start", SegmentType = ProtocolSegmentTemplate.SegmentTypeEnum.HotStart };
        hot.Slices.Add(new ProtocolSliceTemplate { Name = "Hot Start", Temperature = 95, Duration = 60 });
        // Only the PCR segment sets Repeat (40); its two slices are Denature and Anneal, while the
        // hot start and melt segments leave Repeat at its default.
        ProtocolSegmentTemplate pcr = new ProtocolSegmentTemplate { Name = "PCR", Repeat = 40, SegmentType = ProtocolSegmentTemplate.SegmentTypeEnum.PCR };
        pcr.Slices.Add(new ProtocolSliceTemplate { Name = "Denature", Temperature = 95, Duration = 15 });
        pcr.Slices.Add(new ProtocolSliceTemplate { Name = "Anneal", Temperature = 60, Duration = 30 });
        ProtocolSegmentTemplate melt = new ProtocolSegmentTemplate { Name = "Melt", SegmentType = ProtocolSegmentTemplate.SegmentTypeEnum.MeltingCurve };
        melt.Slices.Add(new ProtocolSliceTemplate { Name = "Melt", Temperature = 65, Duration = 20 });
        pm.Segments.Add(hot);
        pm.Segments.Add(pcr);
        pm.Segments.Add(melt);

        // The validation result is only printed; the protocol is loaded into the viewer below
        // whatever it returns.
        Console.WriteLine("Protocol '{0}' valid: {1}", pm.Name, new ProtocolValidator(pm).ValidateProtocol());

        Form form = new Form { Text = "Protocol viewer", ClientSize = new Size(800, 450) };
        ProtocolViewer viewer = new ProtocolViewer { Dock = DockStyle.Fill, AxisLabelX = "Time (s)", AxisLabelY = "Temperature (C)" };
        form.Controls.Add(viewer);
        viewer.LoadProtocol(pm);
        // The handler reads the clicked slice from e.slice and prints its name.
        viewer.SliceClicked += (s, e) => Console.WriteLine("Slice clicked: {0}", e.slice.Name);

        // A Windows Forms Timer raises Tick on the UI thread through the message loop, so
        // form.Close runs there once Application.Run is going, and Application.Run returns when
        // the form closes.
        if (closeAfterMs > 0)
        {
            Timer timer = new Timer { Interval = closeAfterMs };
            timer.Tick += (s, e) => form.Close();
            timer.Start();
        }
        // Reads the segment count back from the model the viewer's ViewControl holds after
        // LoadProtocol; three segments were added above.
        form.Shown += (s, e) => Console.WriteLine("Showing {0} segments", viewer.ViewControl.ProtocolModel.Segments.Count);
        Application.Run(form);
    }
}
