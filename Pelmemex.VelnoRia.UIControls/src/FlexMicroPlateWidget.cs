/*
 * Draws a chip plate scaled to fit the control, with a centered hint label, a re-scan check box
 * and a fading text overlay, and turns mouse input into container events. Setting PlateFormatType
 * builds a standard format. InitializeFromChipUIRenderingDefinition replaces it with a custom
 * format initialized against the same Microplate that Paint draws first. Load and Resize recompute
 * the fitting zoom and re-place the child controls from positions recorded at construction. Mouse
 * input is hit-tested at that zoom and raised as events carrying the hit container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    public class FlexMicroPlateWidget : UserControl
    {
        protected DataModel.ChipUIRenderingDefinition chipDefinition;
        /// <summary>
        /// Current message overlay: null when no message is shown, replaced by ShowMessage and
        /// cleared when the fade ends.
        /// </summary>
        TextOverlay textOverlay;
        private Font messageFont = new Font("Arial", 20);
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox1;
        /// <summary>
        /// Drives the overlay fade in messageTimer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer messageTimer;

        // constructor :                      // 
        public FlexMicroPlateWidget()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the positions are recorded relative to the
            // designer size of 520 by 404.
            ReCalculateChildControls();
        }

        // Re-Initialize the chipplate widget :
        public void InitializeFromChipUIRenderingDefinition(DataModel.ChipUIRenderingDefinition chipUIRenderingDefinition, FlexMode flexMode)
        {
            // The re-scan check box is shown only in block mode.
            checkBox1.Visible = (flexMode == FlexMode.Block);
            VelnoRiaCustom plateFormat = CreateVelnoRiaCustomPlatFormat(chipUIRenderingDefinition, flexMode);
            PlateFormat = plateFormat;
            Invalidate();
        }

        private VelnoRiaCustom CreateVelnoRiaCustomPlatFormat(DataModel.ChipUIRenderingDefinition chipUIRenderingDefinition, FlexMode flexMode)
        {
            VelnoRiaCustom flexMicroPlate = new VelnoRiaCustom();
            // The same mode is set on the shared Microplate, which the new format is initialized
            // against and which Paint draws beneath it.
            flexMicroPlate.FlexMode = microPlate.FlexMode = flexMode;
            flexMicroPlate.InitializeFromChipDefintion(chipUIRenderingDefinition, microPlate);
            return flexMicroPlate;
        }

        /// <summary>
        /// Sets Checked directly; that does not raise the check box's Click event, so this call
        /// does not raise ReuseCheckBoxClicked.
        /// </summary>
        public void SetReuseCheckBox(bool checkBoxChecked, bool controlEnabled, bool controlVisible)
        {
            checkBox1.Checked = checkBoxChecked;
            checkBox1.Enabled = controlEnabled;
            checkBox1.Visible = controlVisible;
        }

        private void ReCalculateChildControls()
        {
            // Stores each child's position as a fraction of the control size. The label at
            // (211,349) in a 520 by 404 control gives about (0.41, 0.86). Only the Y fractions are
            // used later; X is recomputed to center the text.
            labelRelativeCoordinates = new PointF((float)label1.Location.X / (float)this.Size.Width, (float)label1.Location.Y / (float)this.Size.Height);
            checkBoxRelativeCoordinates = new PointF((float)checkBox1.Location.X / (float)this.Size.Width, (float)checkBox1.Location.Y / (float)this.Size.Height);
        }

        #region Plateformat & Initialization :// 

        public virtual MicroplateFormatTypes PlateFormatType
        {
            get { return plateFormatType; }
            set
            {
                // Setting the type discards the current format and builds a new one.
                plateFormatType = value;
                InitializeWellplate();
            }
        }
        private MicroplateFormatTypes plateFormatType = MicroplateFormatTypes.SBS384;

        /// <summary>
        /// Set by InitializeWellplate or by InitializeFromChipUIRenderingDefinition. It may be
        /// null, which HitTest, Paint and ChipMessage check for.
        /// </summary>
        public MicroPlateFormat PlateFormat { get; set; }

        public Microplate Microplate
        {
            get { return microPlate; }
            set { microPlate = value; }
        }
        private Microplate microPlate = new Microplate();

        public float Zoom
        {
            get { return zoom; }
            set 
            { 
                zoom = value;
                Invalidate();
            }
        }
        private float zoom = 5.0f;

        /// <summary>
        /// Backed directly by the check box, so it always reads what is shown.
        /// </summary>
        public bool ReuseEnabled
        {
            get { return checkBox1.Checked; }
            set { 
                checkBox1.Checked = value; 
            }
        }

        /// <summary>
        /// The message is kept on the plate format; with no format it reads as empty and writes are
        /// dropped.
        /// </summary>
        public string ChipMessage
        {
            get
            {
                if (PlateFormat == null)
                {
                    return string.Empty;
                }
                return PlateFormat.chipMessage;
            }
            set
            {
                if (PlateFormat == null)
                {
                    return;
                }
                PlateFormat.chipMessage = value;
            }
        }

        private PointF labelRelativeCoordinates = PointF.Empty;
        private PointF checkBoxRelativeCoordinates = PointF.Empty;
        private string chipMessage = string.Empty;

        private void InitializeWellplate()
        {
            // Cleared first, so a type matching no case leaves no format and the method returns
            // below.
            PlateFormat = null;
            switch (plateFormatType)
            {
                case MicroplateFormatTypes.Undefined:
                    PlateFormat = new MicroPlateFormat();
                    break;
                case MicroplateFormatTypes.SBS384:
                    PlateFormat = new SBS384Format();
                    break;
                case MicroplateFormatTypes.SBS384Mod:
                    PlateFormat = new SBS384FormatModified();
                    break;
                case MicroplateFormatTypes.SBS96:
                    PlateFormat = new SBS96Format();
                    break;
                case MicroplateFormatTypes.SBS1536:
                    PlateFormat = new SBS1536Format();
                    break;
                case MicroplateFormatTypes.VelnoRiaM48:
                    PlateFormat = new VelnoRiaM48();
                    break;
                case MicroplateFormatTypes.VelnoRiaDID:
                    PlateFormat = new VelnoRiaDID();
                    break;
                case MicroplateFormatTypes.VelnoRiaCustom:
                    // The custom type gets a plain format here; the custom plate itself comes from
                    // InitializeFromChipUIRenderingDefinition.
                    PlateFormat = new MicroPlateFormat();
                    break;
            }
            if (PlateFormat == null)
            {
                return;
            }
            // Recreates the Microplate if it was set to null through the Microplate property.
            if (microPlate == null)
            {
                microPlate = new Microplate();
            }
            PlateFormat.InitializeWellplate(microPlate);
            Invalidate();
        }

        #endregion

        private void FlexMicroPlateWidget_Load(object sender, EventArgs e)
        {
            RecalculateZoomFactor();
            RecalculateChildControlLocations();
        }
        /// <summary>
        /// Fits the plate into the client area, first by width and then by height if the plate
        /// would be too tall. For a plate size of 100 by 80 in a 520 by 404 client, width gives
        /// 5.2. But 5.2 times 80 is 416, more than 404, so the zoom becomes 404 / 80 = 5.05.
        /// </summary>
        private void RecalculateZoomFactor()
        {
            // Writes the field directly rather than through Zoom, so nothing is invalidated here.
            zoom = (float)ClientRectangle.Width / (float)microPlate.SBSPlateSize.Width;
            if (zoom * microPlate.SBSPlateSize.Height > ClientRectangle.Height)
            {
                zoom = (float)ClientRectangle.Height / (float)microPlate.SBSPlateSize.Height;
            }
        }
        private void RecalculateChildControlLocations()
        {
            // Fonts scale with the plate at three points per zoom unit, never below 1; a zoom of
            // 5.05 gives 15 points.
            int fontSize = (int)(3.0f * zoom);
            if (fontSize < 1)
            {
                fontSize = 1;
            }
            float plateWidth = zoom * (float)microPlate.SBSPlateSize.Width;
            float plateHeight = zoom * (float)microPlate.SBSPlateSize.Height;

            Font oldLabelFont = label1.Font;
            label1.Font = new Font(FontFamily.GenericSansSerif, (float)fontSize, FontStyle.Regular);
            if (oldLabelFont != Font) { oldLabelFont.Dispose(); }
            SizeF textSize = TextRenderer.MeasureText(label1.Text, label1.Font);
            // Centers the text across the drawn plate width, not the control width.
            int x = (int)((plateWidth - textSize.Width) / 2.0f);
            int y = (int)(plateHeight * labelRelativeCoordinates.Y);
            label1.Location = new Point(x, y);

            Font oldCheckBoxFont = checkBox1.Font;
            checkBox1.Font = new Font(FontFamily.GenericSansSerif, (float)fontSize, FontStyle.Regular);
            if (oldCheckBoxFont != Font) { oldCheckBoxFont.Dispose(); }
            textSize = TextRenderer.MeasureText(checkBox1.Text, checkBox1.Font);
            x = (int)((plateWidth - textSize.Width) / 2.0f - 10); // There's a bug for the checkbox's txt margine setting.
            y = (int)(plateHeight * checkBoxRelativeCoordinates.Y);
            checkBox1.Location = new Point(x, y);
        }

        #region Message Draw functions

        /// <summary>
        /// Show Message on well plate
        /// </summary>
        /// <param name="strMsg">Message to show</param>
        /// <param name="clr">Message text color</param>
        /// <param name="interval">Message reset timer interval</param>
        public void ShowMessage(string strMsg, Color clr, int interval)
        {
            // A new overlay replaces any message still fading.
            if (textOverlay != null) { this.Invalidate(textOverlay.InvalidateRect()); }
            textOverlay = new TextOverlay();

            textOverlay.Text = strMsg;
            textOverlay.TextFont = messageFont;
            // Alpha is forced to 255 whatever the given color's alpha, because the fade counts
            // down from full.
            textOverlay.TextColor = Color.FromArgb(255, (int)clr.R, (int)clr.G, (int)clr.B);
            textOverlay.AnchorTo = AnchorPosition.Point.Center;
            textOverlay.Anchor = microPlate;

            // Paints pending changes, invalidates only the overlay area and paints again, so the
            // message appears before this call returns.
            this.Update();
            this.Invalidate(textOverlay.InvalidateRect());
            this.Update();
            // The first tick waits for the given interval; later ticks come every 20 ms.
            messageTimer.Enabled = true;
            messageTimer.Interval = interval;
        }

        #endregion
        #region Drawing Functions ::    // 

        /// <summary>
        /// Draws in layers at the current zoom: the Microplate, then the plate format, then the
        /// overlay on top.
        /// </summary>
        private void FlexMicroPlateWidget_Paint(object sender, PaintEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            Graphics g = e.Graphics;
            if (g == null)
            {
                return;
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (microPlate != null)
            {
                microPlate.Draw(g, e, Zoom);
            }
            if (PlateFormat != null)
            {
                PlateFormat.Draw(g, e, Zoom);
            }
            if (textOverlay != null)
            {
                textOverlay.Draw(g, Zoom, true, e.ClipRectangle);
            }
        }

        #endregion

        /// <summary>
        /// The recalculation bypasses the Zoom setter, so the full repaint is requested here.
        /// </summary>
        private void FlexMicroPlateWidget_Resize(object sender, EventArgs e)
        {
            RecalculateZoomFactor();
            RecalculateChildControlLocations();
            Invalidate();
        }

        public event EventHandler ReuseCheckBoxClicked;

        /// <summary>
        /// Subscribers run first and may flip the check box back, so the line below uses the final
        /// state: container labels are drawn only while re-scan is off.
        /// </summary>
        private void checkBox1_Click(object sender, EventArgs e)
        {
            if (ReuseCheckBoxClicked != null)
            {
                ReuseCheckBoxClicked(this, e);
            }

            VelnoRiaCustom velnoRiaCustom = PlateFormat as VelnoRiaCustom;
            if (velnoRiaCustom == null)
            {
                return;
            }
            velnoRiaCustom.AllowDrawingLabel = !ReuseEnabled;
            Invalidate();
        }

        /// <summary>
        /// Fades the overlay by 10 alpha per tick. From 255 it reaches 5 after 25 ticks and 0 on
        /// the 26th; then the timer stops and the overlay is dropped. After the first interval this
        /// takes 25 ticks of 20 ms, or 500 ms.
        /// </summary>
        private void messageTimer_Tick(object sender, EventArgs e)
        {
            if (textOverlay == null)
            {
                return;
            }
            int alpha = textOverlay.TextColor.A;
            alpha = alpha - 10;
            if (alpha <= 0)
            {
                alpha = 0;
            }
            textOverlay.TextColor = Color.FromArgb(alpha, (int)textOverlay.TextColor.R, (int)textOverlay.TextColor.G, (int)textOverlay.TextColor.B);

            this.Invalidate(textOverlay.InvalidateRect());
            if (textOverlay.TextColor.A <= 0)
            {
                messageTimer.Enabled = false;
                textOverlay = null;
                return;
            }
            messageTimer.Interval = 20;
        }

        // mouse events :// // 
        public delegate void FlexWellContainerClickedEventHandler(object sender, FlexWellContainerClickedEventArgs e);
        public delegate void FlexWellContainerDoubleClickedEventHandler(object sender, FlexWellContainerDoubleClickedEventArgs e);
        public delegate void FlexWellContainerHotTrackEventHandler(object sender, FlexWellContainerHotTrackEventArgs e);

        /// <summary>
        /// Raises the click first so handlers can change usage, then repaints only the hit
        /// container's connected regions before returning. Clicks on empty space raise nothing.
        /// </summary>
        private void FlexMicroPlateWidget_MouseClick(object sender, MouseEventArgs e)
        {
            FlexWellContainer hitFlexWellContainer = HitTest(new System.Drawing.Point(e.X, e.Y));
            if (hitFlexWellContainer != null)
            {
                OnFlexWellContainerClicked(hitFlexWellContainer, e);
                List<RectangleF> rectangles = hitFlexWellContainer.GetRectanglesOfConnectedRegions(Zoom);
                foreach (RectangleF rectFloat in rectangles)
                {
                    Rectangle rect = new Rectangle((int)rectFloat.X, (int)rectFloat.Y, (int)rectFloat.Width, (int)rectFloat.Height);
                    Invalidate(rect);
                }
                Update();
            }
        }

        private void FlexMicroPlateWidget_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            FlexWellContainer hitFlexWellContainer = HitTest(new System.Drawing.Point(e.X, e.Y));
            if (hitFlexWellContainer != null)
            {
                OnFlexWellContainerDoubleClicked(hitFlexWellContainer, e);
                List<RectangleF> rectangles = hitFlexWellContainer.GetRectanglesOfConnectedRegions(Zoom);
                foreach (RectangleF rectFloat in rectangles)
                {
                    Rectangle rect = new Rectangle((int)rectFloat.X, (int)rectFloat.Y, (int)rectFloat.Width, (int)rectFloat.Height);
                    Invalidate(rect);
                }
                Update();
            }
        }

        /// <summary>
        /// Raised on every move, with null when the mouse is over no container, so subscribers can
        /// hide hover feedback.
        /// </summary>
        private void FlexMicroPlateWidget_MouseMove(object sender, MouseEventArgs e)
        {
            FlexWellContainer hitFlexWellContainer = HitTest(new System.Drawing.Point(e.X, e.Y));
            if (hitFlexWellContainer != null)
            {
                OnFlexWellContainerHotTrack(hitFlexWellContainer, e);
            }
            else
            {
                OnFlexWellContainerHotTrack(null, e);
            }
        }

        /// <summary>
        /// Returns null when no format is set; otherwise the format tests the point at the current
        /// zoom.
        /// </summary>
        private FlexWellContainer HitTest(System.Drawing.PointF mousePt)
        {
            if (PlateFormat == null)
            {
                return null;
            }
            return PlateFormat.HitFlexWellContainer(mousePt, Zoom);
        }

        public event FlexWellContainerHotTrackEventHandler FlexWellContainerHotTrack;
        public virtual void OnFlexWellContainerHotTrack(FlexWellContainer flexWellContainer, MouseEventArgs e)
        {
            FlexWellContainerHotTrackEventArgs args = new FlexWellContainerHotTrackEventArgs();
            args.HitFlexWellContainer = flexWellContainer;
            args.mouseEvents = e;
            if (FlexWellContainerHotTrack != null)
            {
                FlexWellContainerHotTrack(this, args);
            }
        }

        public event FlexWellContainerClickedEventHandler FlexWellContainerClicked;
        public virtual void OnFlexWellContainerClicked(FlexWellContainer flexWellContainer, MouseEventArgs e)
        {
            FlexWellContainerClickedEventArgs args = new FlexWellContainerClickedEventArgs();
            args.HitFlexWellContainer = flexWellContainer;
            args.mouseEvents = e;
            if (FlexWellContainerClicked != null)
            {
                FlexWellContainerClicked(this, args);
            }
        }

        public event FlexWellContainerDoubleClickedEventHandler FlexWellContainerDoubleClicked;
        public virtual void OnFlexWellContainerDoubleClicked(FlexWellContainer flexWellContainer, MouseEventArgs e)
        {
            FlexWellContainerDoubleClickedEventArgs args = new FlexWellContainerDoubleClickedEventArgs();
            args.HitFlexWellContainer = flexWellContainer;
            args.mouseEvents = e;
            if (FlexWellContainerDoubleClicked != null)
            {
                FlexWellContainerDoubleClicked(this, args);
            }
        }

        // Dispose :              // 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                messageFont.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.messageTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(211, 349);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Click to Select Arrays.";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(203, 39);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(104, 17);
            this.checkBox1.TabIndex = 1;
            this.checkBox1.Text = "Enable Re-Scan";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);
            // 
            // messageTimer
            // 
            this.messageTimer.Tick += new System.EventHandler(this.messageTimer_Tick);
            // 
            // FlexMicroPlateWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.Name = "FlexMicroPlateWidget";
            this.Size = new System.Drawing.Size(520, 404);
            this.Load += new System.EventHandler(this.FlexMicroPlateWidget_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FlexMicroPlateWidget_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FlexMicroPlateWidget_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FlexMicroPlateWidget_MouseDoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FlexMicroPlateWidget_MouseMove);
            this.Resize += new System.EventHandler(this.FlexMicroPlateWidget_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    #region mouse events ::     // 
    /// <summary>
    /// Carries the container under the mouse and the raw mouse event; the control's click handler
    /// checks the container for null.
    /// </summary>
    public class FlexWellContainerClickedEventArgs : EventArgs
    {
        public FlexWellContainer HitFlexWellContainer;
        public MouseEventArgs mouseEvents;
    }

    public class FlexWellContainerDoubleClickedEventArgs : EventArgs
    {
        public FlexWellContainer HitFlexWellContainer;
        public MouseEventArgs mouseEvents;
    }

    /// <summary>
    /// Raised on every mouse move; HitFlexWellContainer is null when the mouse is over no
    /// container.
    /// </summary>
    public class FlexWellContainerHotTrackEventArgs : EventArgs
    {
        public FlexWellContainer HitFlexWellContainer;
        public MouseEventArgs mouseEvents;
    }
    #endregion
}
