using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.UIControls;
using Xunit;

namespace Pelmemex.Tests.UIControls
{
    // The plate and mapping screens share one display: run them one at a time.
    [CollectionDefinition("UIControls", DisableParallelization = true)]
    public class UIControlsCollection
    {
    }

    internal static class UIControlsSupport
    {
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
                Application.DoEvents();
        }

        // A left (or other) mouse click at a client point, delivered as the control's own click.
        public static void Click(Control control, PointF at, MouseButtons button = MouseButtons.Left)
        {
            MouseEventArgs e = new MouseEventArgs(button, 1, (int)at.X, (int)at.Y, 0);
            Invoke(control, "OnMouseClick", e);
            Pump();
        }

        public static void KeyUp(Control control, Keys key)
        {
            Invoke(control, "OnKeyUp", new KeyEventArgs(key));
            Pump();
        }

        // Holds Keys.ControlKey or Keys.ShiftKey down on the display's keyboard, with the pointer
        // over the control, until disposed: the widgets read it through Control.ModifierKeys.
        public static IDisposable HoldKey(Control over, Keys key)
        {
            Cursor.Position = over.PointToScreen(new Point(over.Width / 2, over.Height / 2));
            return new HeldKey(key == Keys.ShiftKey ? 0xffe1 : 0xffe3, key == Keys.ShiftKey ? Keys.Shift : Keys.Control);
        }

        sealed class HeldKey : IDisposable
        {
            [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
            [DllImport("libX11")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
            [DllImport("libX11")] static extern int XSetInputFocus(IntPtr display, IntPtr focus, int revertTo, IntPtr time);
            [DllImport("libX11")] static extern int XSync(IntPtr display, bool discard);
            [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, IntPtr delay);

            readonly IntPtr display = XOpenDisplay(IntPtr.Zero);
            readonly uint keycode;
            readonly Keys modifier;

            public HeldKey(int keysym, Keys modifier)
            {
                this.modifier = modifier;
                keycode = XKeysymToKeycode(display, (IntPtr)keysym);
                XSetInputFocus(display, (IntPtr)1, 1, IntPtr.Zero);    // PointerRoot: keys go to the window under the pointer
                Send(true);
            }

            public void Dispose()
            {
                Send(false);
                XCloseDisplay(display);
            }

            // Until the key's state reaches WinForms (at most a second).
            void Send(bool press)
            {
                XTestFakeKeyEvent(display, keycode, press, IntPtr.Zero);
                XSync(display, false);
                for (int i = 0; i < 200 && ((Control.ModifierKeys & modifier) != 0) != press; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(5);
                }
            }
        }

        public static void Invoke(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            m.Invoke(target, args);
        }

        // A named child control of a screen (the designer's field).
        public static T Field<T>(object owner, string name)
        {
            Type t = owner.GetType();
            while (t != null)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(owner);
                t = t.BaseType;
            }
            throw new ArgumentException(name);
        }

        public static PointF Center(RectangleF r)
        {
            return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        // A chip of one SBS96 plate: block "1" (reagents A1-A2, samples C1-C2) and block "2"
        // (reagents A5-A6, samples C5-C6); block 1 is available, block 2 was used.
        public static ChipUIRenderingDefinition NewChip()
        {
            ChipUIRenderingDefinition def = new ChipUIRenderingDefinition { format = eContainerFormat.SBS96, Name = "T" };
            int index = 1;
            for (int b = 0; b < 2; b++)
            {
                foreach (string row in new[] { "A", "C" })
                {
                    for (int c = 1; c <= 2; c++)
                    {
                        def.Wells.Add(new ChipUIRenderingDefinitionWell
                        {
                            type = row == "A" ? ChipUIRenderingDefinitionWell.WellType.Reagent : ChipUIRenderingDefinitionWell.WellType.Sample,
                            sbsRowIndex = row, sbsColIndex = b * 4 + c, index = index++,
                            blockIndex = b, blockTitle = (b + 1).ToString(), blockColor = b == 0 ? Color.Blue : Color.Green,
                            Usage = b == 0 ? ChipDefinition.ChamberInfo.eBlockUsage.AVAILABLE : ChipDefinition.ChamberInfo.eBlockUsage.DISABLED,
                            LastUseDateTime = new DateTime(2026, 1, 2, 3, 4, 0)
                        });
                    }
                }
            }
            return def;
        }
    }
}
