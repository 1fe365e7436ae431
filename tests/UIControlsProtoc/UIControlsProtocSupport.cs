using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Xunit;

namespace Pelmemex.Tests.UIControlsProtoc
{
    // The protocol screens run one at a time, each on its own UI thread.
    [CollectionDefinition("UIControlsProtoc")]
    public class UIControlsProtocCollection
    {
    }

    internal static class UIControlsProtocSupport
    {
        // A hand-made protocol: a PCR segment (95 C / 15 s, 60 C / 30 s, 3 cycles) and a one-slice melt segment.
        public static ProtocolModelTemplate NewModel()
        {
            ProtocolModelTemplate pm = new ProtocolModelTemplate { Name = "Demo" };
            pm.RampRates = new[] { new ProtocolModelRampRate { Name = "RampRate1", Rate = 10, Slope = 2.5 } };
            ProtocolSegmentTemplate pcr = new ProtocolSegmentTemplate { Name = "PCR", Repeat = 3, SegmentType = ProtocolSegmentTemplate.SegmentTypeEnum.PCR };
            pcr.Slices.Add(new ProtocolSliceTemplate { Name = "Denature", Temperature = 95, Duration = 15 });
            pcr.Slices.Add(new ProtocolSliceTemplate { Name = "Anneal", Temperature = 60, Duration = 30 });
            pm.Segments.Add(pcr);
            ProtocolSegmentTemplate melt = new ProtocolSegmentTemplate { Name = "Melt", SegmentType = ProtocolSegmentTemplate.SegmentTypeEnum.MCA };
            melt.Slices.Add(new ProtocolSliceTemplate { Name = "Melt1", Temperature = 65, Duration = 20 });
            pm.Segments.Add(melt);
            return pm;
        }

        // Runs the body on a fresh STA thread (WinForms needs one); rethrows its failure.
        public static void RunOnUiThread(Action body)
        {
            Exception failure = null;
            Thread t = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { failure = ex; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            Assert.True(t.Join(TimeSpan.FromSeconds(90)), "UI thread hung");
            if (failure != null)
                throw new Exception("UI thread failed: " + failure.Message, failure);
        }

        // Shows the control docked in a plain form, as a host application would.
        public static Form Host(Control control, int width, int height)
        {
            Form form = new Form { ClientSize = new Size(width, height), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Pump();
            return form;
        }

        public static void Pump()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // The mouse as a user drives it: move, click and double-click at a client point.
        public static void Move(Control c, int x, int y) { Raise(c, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
        public static void Click(Control c, int x, int y)
        {
            Move(c, x, y);
            Raise(c, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }
        public static void DoubleClick(Control c, int x, int y)
        {
            Move(c, x, y);
            Raise(c, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
        }
        public static void Key(Control c, Keys key) { Raise(c, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(key)); }

        static void Raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
            c.Refresh();
        }

        // Answers the next modal form of type T (a dialog or a message box) as a user would.
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> answer) where T : Form { return WhenShown(f => f is T, f => answer((T)f)); }
        public static System.Windows.Forms.Timer WhenShown(Func<Form, bool> match, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form shown;
                try { shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f)); }
                catch (InvalidOperationException) { return; }      // forms of other threads came or went
                if (shown == null)
                    return;
                timer.Stop();
                timer.Dispose();
                answer(shown);
            };
            timer.Start();
            return timer;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            Control[] found = parent.Controls.Find(name, true);
            Assert.True(found.Length == 1, "control " + name + " not found");
            return (T)found[0];
        }
    }
}
