/*
 * Runs one borderless, top-most tooltip window for any number of controls without taking focus.
 * Each attached control's pointer movement restarts a one-shot timer. When it fires, UpdateTooltip
 * lets the owner set TipText for the hover point, and the form sizes itself to the text and shows
 * it near the pointer. The form counts attached controls and disposes itself, along with its
 * timer, once every one of them has been disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// A small tooltip window shared by the controls added to it. Once the pointer has rested
    /// TipDelayMS over one of them, UpdateTooltip asks the owner for the text (TipText); a non-empty
    /// text is shown at the pointer plus Offset.
    /// </summary>
    public class SingleTooltipForm : Form
    {
        public class TooltipUpdateEventArgs : EventArgs
        {
            public Point mouseLocation;     // client coordinates of the control under the pointer
        }
        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);
        /// <summary>
        /// Handlers are expected to set TipText; leaving it empty keeps the tooltip hidden.
        /// </summary>
        public event TooltipUpdateEventHandler UpdateTooltip;

        public Font TooltipFont { get; set; } = SystemFonts.DefaultFont;
        public Point Offset { get; set; } = new Point(16, 16);
        public string TipText { get; set; } = String.Empty;
        public int TipDelayMS
        {
            get { return timer.Interval; }
            // Clamped to at least 1 ms because a Windows Forms timer needs a positive interval;
            // for example, 0 becomes 1.
            set { timer.Interval = Math.Max(1, value); }
        }

        private Timer timer = new Timer();
        private Control hoverControl = null;
        private Point hoverLocation;
        /// <summary>
        /// The number of AddControl calls whose control has not yet raised Disposed.
        /// </summary>
        private int attachedControls = 0;

        public SingleTooltipForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            BackColor = SystemColors.Info;
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Showing the tooltip does not activate it, so focus stays with the window under the
        /// pointer.
        /// </summary>
        protected override bool ShowWithoutActivation { get { return true; } }

        public void AddControl(Control control)
        {
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseLeave += new EventHandler(control_MouseLeave);
            control.Disposed += new EventHandler(control_Disposed);
            attachedControls++;
        }

        public void ClearTooltip()
        {
            TipText = String.Empty;
            Hide();
        }

        void control_MouseMove(object sender, MouseEventArgs e)
        {
            // Repeated move events at the same point on the same control are ignored. Events
            // without real movement therefore neither hide the tip nor restart the delay.
            if (hoverControl == sender && hoverLocation == e.Location)
                return;
            hoverControl = (Control)sender;
            hoverLocation = e.Location;
            // Real movement hides the current tip, and Stop followed by Start restarts the full
            // delay.
            ClearTooltip();
            timer.Stop();
            timer.Start();
        }

        void control_MouseLeave(object sender, EventArgs e)
        {
            timer.Stop();
            hoverControl = null;
            ClearTooltip();
        }

        // the tooltip goes with the last control it serves
        void control_Disposed(object sender, EventArgs e)
        {
            control_MouseLeave(sender, e);
            if (--attachedControls == 0)
                Dispose();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopped at once, so the text is requested once per pause; the next movement starts
            // the timer again.
            timer.Stop();
            // The control may have been left or disposed during the delay.
            if (hoverControl == null || hoverControl.IsDisposed)
                return;

            TooltipUpdateEventArgs args = new TooltipUpdateEventArgs();
            args.mouseLocation = hoverLocation;
            if (UpdateTooltip != null)
                UpdateTooltip(this, args);

            if (String.IsNullOrEmpty(TipText))
                return;

            // Example: text measuring 120 x 15 gives a 126 x 19 client area. That is 3 pixels each
            // side and 2 above and below, matching the text origin used in OnPaint.
            Size size = TextRenderer.MeasureText(TipText, TooltipFont);
            ClientSize = new Size(size.Width + 6, size.Height + 4);
            // hoverLocation is in the control's client coordinates, so it is converted to screen
            // coordinates before Offset is added.
            Point screen = hoverControl.PointToScreen(hoverLocation);
            Location = new Point(screen.X + Offset.X, screen.Y + Offset.Y);
            Show();
            // Forces a repaint when the form was already visible with older text.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The border is drawn one pixel in from the right and bottom so it stays inside the
            // client area.
            e.Graphics.DrawRectangle(SystemPens.InfoText, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            TextRenderer.DrawText(e.Graphics, TipText, TooltipFont, new Point(3, 2), SystemColors.InfoText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
