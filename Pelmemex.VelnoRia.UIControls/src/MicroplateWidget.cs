/*
 * Presents a microplate or chip as a user control. A format object (plate) and a plate model
 * (microPlate) are rebuilt from PlateFormat or loaded from a chip definition. Paint and bitmap
 * export draw the model, then the format, then an optional text overlay, all at the current zoom.
 * Mouse clicks and moves hit-test through the format object and raise well events, and hot
 * tracking keeps exactly one well highlighted and labeled. ShowMessage creates a centered overlay
 * that a timer fades out and then discards.
 */
namespace Pelmemex.VelnoRia.UIControls
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Pelmemex.VelnoRia.DataModel;

    [Serializable]
    public class MicroplateWidget : System.Windows.Forms.UserControl
    {
        public delegate void WellHotTrackedEventHandler( object sender, WellHotTrackedEventArgs e );
        public delegate void WellClickedEventHandler( object sender, WellClickedEventArgs e);
        public delegate void WellDoubleClickedEventHandler( object sender, WellDoubleClickedEventArgs e );

        /// <summary>
        /// Default format; the constructor's InitializeWellplate builds the plate from this value.
        /// </summary>
        protected MicroplateFormatTypes     plateFormat = MicroplateFormatTypes.SBS1536;
        public virtual MicroplateFormatTypes PlateFormat
        {
            get { return plateFormat; }
            set
            {
                // Every assignment rebuilds both the format and the model, even for the same
                // value, which discards any chip definition loaded earlier.
                plateFormat = value;
                InitializeWellplate();
            }
        }

        protected ChipUIRenderingDefinition chipDefinition;
        protected Microplate microPlate= null;
        protected MicroPlateFormat plate = null;
        public MicroPlateFormat Plate {get {return plate;}}

        /// <summary>
        /// A null definition routes through the PlateFormat property, which rebuilds an empty
        /// Undefined plate and returns false. Otherwise the field is written directly, so
        /// InitializeWellplate does not run and the Microplate from the last rebuild is handed to
        /// the custom format. Refresh then repaints synchronously.
        /// </summary>
        public virtual bool LoadPlateFromChipDefinition(ChipUIRenderingDefinition chipDef)
        {
            chipDefinition = chipDef;
            if (chipDefinition == null)
            {
                PlateFormat = MicroplateFormatTypes.Undefined;
                return false;
            }
            plateFormat = MicroplateFormatTypes.VelnoRiaCustom;
            VelnoRiaCustom plateBioCustom = new VelnoRiaCustom();
            plateBioCustom.InitializeFromChipDefintion(chipDefinition, microPlate);
            plate = plateBioCustom;
            Refresh();
            return true;
        }

        public event WellHotTrackedEventHandler WellHotTracked;
        /// <summary>
        /// Called in response to a well get hot tracked by the mouse.
        /// </summary>
        /// <param name="well">well likely to hold the hot track position</param>
        /// <param name="e">other information from the mouse even</param>
        public virtual void OnWellHotTracked(UIWell well, MouseEventArgs e)
        {
            // The arguments are built even when no handler is attached; the null check below keeps
            // raising the event from throwing when the list is empty.
            WellHotTrackedEventArgs args = new WellHotTrackedEventArgs();
            args.HitWell = well;
            args.mouseEvents = e;
            
            if (WellHotTracked != null)
            {
                // Invokes the delegates.
                WellHotTracked(this, args);
            }
        }

        public event WellClickedEventHandler WellClicked;
        /// <summary>
        /// Called in response to a well get being clicked by the mouse.
        /// </summary>
        /// <param name="well">well likely to hold the hot track position</param>
        /// <param name="e">other information from the mouse even</param>
        public virtual void OnWellClicked(UIWell well, MouseEventArgs e)
        {
            WellClickedEventArgs args = new WellClickedEventArgs();
            args.HitWell = well;
            args.mouseEvents = e;
            
            if (WellClicked != null)
            {
                // Invokes the delegates.
                WellClicked(this, args);
            }
        }

        public event WellDoubleClickedEventHandler WellDoubleClicked;
        /// <summary>
        /// Called in response to a well get being clicked by the mouse.
        /// </summary>
        /// <param name="well">well likely to hold the hot track position</param>
        /// <param name="e">other information from the mouse even</param>
        public virtual void OnWellDoubleClicked(UIWell well, MouseEventArgs e)
        {
            WellDoubleClickedEventArgs args = new WellDoubleClickedEventArgs();
            args.HitWell = well;
            args.mouseEvents = e;
            
            if (WellDoubleClicked != null)
            {
                // Invokes the delegates.
                WellDoubleClicked(this, args);
            }
        }


        /// <summary>
        /// Starting zoom; on Load and Resize it is replaced by SetZoomToFitFactor while ZoomToFit
        /// is on.
        /// </summary>
        private float   fZoom = 5.0f;
        public float Zoom
        {
            get { return fZoom; }
            set
            {
                fZoom = value;
                // Invalidate only schedules a repaint; callers that need it drawn at once call
                // Refresh or Update.
                Invalidate();
            }
        }

        private bool bHotTrack = true;
        /// <summary>
        /// Read only by MouseMove; turning it off while a well is hot-tracked leaves that well
        /// highlighted, because nothing else clears it.
        /// </summary>
        public bool HotTrackEnabled
        {
            get { return bHotTrack; }
            set { bHotTrack = value;}
        }

        private bool zoomToFit = true;
        public bool ZoomToFit
        {
            get { return zoomToFit; }
            // The setter does not recompute zoom; the new value is applied on the next Load or
            // Resize.
            set { zoomToFit = value; }
        }

        /// <summary>
        /// Well currently highlighted by the mouse; it is compared by reference so that moves
        /// inside the same well do nothing.
        /// </summary>
        private UIWell HotTrackWell = null;

        public MicroplateWidget()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // User painting with double buffering makes the Paint handler the only source of
            // drawing, and ResizeRedraw repaints the whole control whenever its size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer , true);
            InitializeWellplate();
        }

        /// <summary>
        /// Both references are cleared first, so a format missing from the switch leaves plate and
        /// microPlate null; painting and hit testing then skip them. VelnoRiaCustom yields an empty
        /// format here, so the real custom layout only comes from LoadPlateFromChipDefinition.
        /// </summary>
        private void InitializeWellplate()
        {
            plate = null;
            microPlate  = null;
            switch (plateFormat)
            {
                case MicroplateFormatTypes.Undefined:
                    plate = new MicroPlateFormat();
                    break;
                case MicroplateFormatTypes.SBS384:
                    plate = new SBS384Format();
                    break;
                case MicroplateFormatTypes.SBS384Mod:
                    plate = new SBS384FormatModified();
                    break;
                case MicroplateFormatTypes.SBS96:
                    plate = new SBS96Format();
                    break;
                case MicroplateFormatTypes.SBS1536:
                    plate = new SBS1536Format();
                    break;
                case MicroplateFormatTypes.VelnoRiaM48:
                    plate = new VelnoRiaM48();
                    break;
                case MicroplateFormatTypes.VelnoRiaDID:
                    plate = new VelnoRiaDID();
                    break;
                case MicroplateFormatTypes.VelnoRiaCustom:
                    plate = new MicroPlateFormat(); // Handled explicitly in LoadPlateFromChipDefinition.
                    break;
            }
            if (plate == null)
            {
                return;
            }

            microPlate  = new Microplate();
            // The format fills the fresh model with its wells.
            plate.InitializeWellplate(microPlate);
            Invalidate();
        }

        /// <summary>
        /// Draws the graphical presentation of the microplate and returns the bitmap.
        /// </summary>
        /// <param name="width">Width of the bitmap which will be provided</param>
        /// <returns>Bitmap as an instance of Bitmap.</returns>
        public Bitmap GetBitmap(int width)
        {
            // Widths under 100 are raised to 100. The plate is rendered at control size and
            // scaled: a 520 by 404 control gives a ratio of 0.7769, so width 300 gives height 233.
            // The intermediate bitmap is disposed, and the caller owns the returned one.
            if (width < 100)
            {
                width = 100;
            }
            Bitmap bitmap = GetBitmap();
            if (bitmap == null)
            {
                return null;
            }
            if (bitmap.Width <= 0)
            {
                return null;
            }

            // The check above keeps this division away from a zero width.
            float aspectRatio = (float)bitmap.Height/(float)bitmap.Width;

            // Keep the aspect ratio of the original bitmap for the requested width.
            int height = (int)(width*aspectRatio);
            Bitmap resizedBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics gc = Graphics.FromImage(resizedBitmap);
            
            // Resize it to the optimal viewing size.
            Rectangle originalRect = new Rectangle(0, 0, bitmap.Width,  bitmap.Height);
            Rectangle destRect = new Rectangle(0, 0, resizedBitmap.Width, resizedBitmap.Height);

            gc.DrawImage(bitmap, destRect, originalRect, GraphicsUnit.Pixel);
            gc.Dispose();
            bitmap.Dispose();

            return resizedBitmap;
        }

        public Bitmap GetBitmap()
        {
            // Draws the same layers in the same order as the Paint handler, over a white fill. The
            // clip covers the whole client area, so the overlay is captured with its current fade
            // alpha.
            Bitmap offScreenBitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Graphics gc = Graphics.FromImage((Image)offScreenBitmap);
            PaintEventArgs e = new PaintEventArgs(gc, ClientRectangle);
            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            gc.FillRectangle(Brushes.White, ClientRectangle);
            
            if (microPlate != null)
            {
                microPlate.Draw(gc, e, Zoom);
            }
            if (plate != null)
            {
                plate.Draw(gc, e, Zoom);
            }
            if (textOverlay != null)
            {
                textOverlay.Draw(gc, Zoom, true, e.ClipRectangle);
            }
            gc.Dispose();
            return offScreenBitmap;
        }

        private void MicroplateWidget_Load(object sender, System.EventArgs e)
        {
            SetZoomToFitFactor();
        }

        /// <summary>
        /// Fits by width first and falls back to height. For a plate size of 100 by 80 in a 520 by
        /// 404 client, 520/100 = 5.2, but 5.2 × 80 = 416 exceeds 404, so zoom becomes 404/80 =
        /// 5.05. It reads microPlate.SBSPlateSize, so a model must exist whenever Load or Resize
        /// fires with ZoomToFit on.
        /// </summary>
        private void SetZoomToFitFactor()
        {
            if (zoomToFit)
            {
                float zoom = ClientRectangle.Width/(float)microPlate.SBSPlateSize.Width;
                if (zoom*microPlate.SBSPlateSize.Height > ClientRectangle.Height)
                {
                    zoom = ClientRectangle.Height/(float)microPlate.SBSPlateSize.Height;
                }
                Zoom = zoom;
                Refresh();
            }
        }

        /// <summary>
        /// Sets the outline color of the wells in the container.
        /// </summary>
        /// <param name="container">WellContainer or the sub_container as a set of wells.</param>
        /// <param name="color">Color to be applied to the outline of the wells.</param>
        public void SetWellsColor(WellContainer container, Color color)
        {
            // Every entry is cast to UIWell and null entries are skipped. Only wells whose color
            // actually changes are invalidated, so repeating a call with the same color triggers
            // no repaint.
            if (container == null)
            {
                return;
            }
            
            for (int i = 0; i < container.Wells.Count; ++i)
            {
                UIWell w = (UIWell) container.Wells[i];
                if (w != null)
                {
                    if (w.WellColor != color)
                    {
                        w.WellColor = color;
                        Invalidate(w.InvalidateRect());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the showLabels property of the wells in the container.
        /// </summary>
        /// <param name="container">WellContainer or the sub_container as a set of wells.</param>
        /// <param name="bShow">Enables or disables showing of well labels</param>
        public void SetShowLabels(WellContainer container, bool bShow)
        {
            // Works like SetWellsColor for the label flag: only changed wells are invalidated.
            if (container == null)
            {
                return;
            }

            for (int i = 0; i < container.Wells.Count; ++i)
            {
                UIWell w = (UIWell) container.Wells[i];
                if (w != null)
                {
                    if (w.ShowLabel != bShow)
                    {
                        w.ShowLabel = bShow;
                        Invalidate(w.InvalidateRect());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected property of the wells in the container.
        /// </summary>
        /// <param name="container">WellContainer or the sub_container as a set of wells.</param>
        /// <param name="bSelect">enables or disables setting selected well</param>
        public void SetSelectedWells(WellContainer container, bool bSelect)
        {
            // Works like SetWellsColor for the selection flag: only changed wells are invalidated.
            if (container == null)
            {
                return;
            }

            for (int i = 0; i < container.Wells.Count; ++i)
            {
                UIWell w = (UIWell) container.Wells[i];
                if (w != null)
                {
                    if (w.Selected != bSelect)
                    {
                        w.Selected = bSelect;
                        Invalidate(w.InvalidateRect());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the highlighted property of the wells in the container.
        /// </summary>
        /// <param name="container">WellContainer or the sub_container as a set of wells.</param>
        /// <param name="bHighlight">enables or disables setting selected well</param>
        public void SetHighlightedWells(WellContainer container, bool bHighlight)
        {
            // Only wells whose highlight flag changes are invalidated.
            if (container == null)
            {
                return;
            }

            for (int i = 0; i < container.Wells.Count; ++i)
            {
                UIWell w = (UIWell) container.Wells[i];
                if (w.Highlighted != bHighlight)
                {
                    w.Highlighted = bHighlight;
                    Invalidate(w.InvalidateRect());
                }
            }
        }

        /// <summary>
        /// Returns null when no format exists; otherwise the format object decides which well, if
        /// any, lies under the point.
        /// </summary>
        private UIWell HitWell(PointF mousePt)
        {
            if (plate == null)
            {
                return null;
            }

            return plate.HitWell(mousePt);
        }

        /// <summary>
        /// Only one message exists at a time; a new ShowMessage replaces the current overlay and
        /// restarts the fade at full opacity.
        /// </summary>
        private TextOverlay textOverlay = null;
        private Font messageFont = new Font("Arial", 20);
        public void ShowMessage(string strMsg, Color clr, int interval)
        {
            if (textOverlay != null) { Invalidate(textOverlay.InvalidateRect()); }
            textOverlay = new TextOverlay();
            textOverlay.Text = strMsg;
            textOverlay.TextFont = messageFont;
	 
            // Alpha is forced to 255 so the fade always starts from opaque, whatever alpha the
            // given color had.
            textOverlay.TextColor = Color.FromArgb(255, clr.R, clr.G, clr.B);
	 
            // Anchor is set last, so the final CalculatePosition centers the text on the model;
            // the earlier setters measured it against the origin.
            textOverlay.AnchorTo = AnchorPosition.Point.Center;
            textOverlay.Anchor = microPlate;
            // The first Update flushes pending paints; the overlay region is then invalidated and
            // the second Update paints it at once.
            Update();
            Invalidate(textOverlay.InvalidateRect());
            Update();
            // The caller's interval is only the delay before the first fade step; every later tick
            // uses 20 ms.
            messageTimer.Enabled = true;
            messageTimer.Interval = interval;
        }

        #region Windows.Forms Generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Timer messageTimer;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // The components container owns messageTimer, so the timer is disposed here too.
                if (components != null) 
                {
                    components.Dispose();
                }
                if (messageFont != null)
                {
                    messageFont.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the hidden status strip and the message timer, then wires the load, paint, mouse
        /// and resize handlers that drive the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.messageTimer = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.Transparent;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 382);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(520, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            this.statusStrip1.Visible = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BackColor = System.Drawing.Color.Transparent;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(100, 17);
            this.toolStripStatusLabel1.Text = "labelHitContainer";
            // 
            // messageTimer
            // 
            this.messageTimer.Tick += new System.EventHandler(this.messageTimer_Tick);
            // 
            // MicroplateWidget
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.statusStrip1);
            this.DoubleBuffered = true;
            this.Name = "MicroplateWidget";
            this.Size = new System.Drawing.Size(520, 404);
            this.Load += new System.EventHandler(this.MicroplateWidget_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MicroplateWidget_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseDoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MicroplateWidget_MouseMove);
            this.Resize += new System.EventHandler(this.MicroplateWidget_Resize);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Layers drawn later cover earlier ones: model, then format, then the message overlay.
        /// </summary>
        private void MicroplateWidget_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics gc = e.Graphics;

            gc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            if (microPlate != null)
            {
                microPlate.Draw(gc, e, Zoom);
            }

            // Draw the base layer second.
            if (plate != null)
            {
                plate.Draw(gc, e, Zoom);
            }

            // Draws the text overlays.
            if (textOverlay != null)
            {
                textOverlay.Draw(gc, Zoom, true, e.ClipRectangle);
            }
        }

        private void MicroplateWidget_Resize(object sender, System.EventArgs e)
        {
            // With ZoomToFit on, every size change recomputes the zoom so the whole plate stays
            // visible.
            SetZoomToFitFactor();
        }

        /// <summary>
        /// The event is raised before the well is invalidated, so changes a handler makes to the
        /// well are painted by the Update that follows. A click outside every well raises nothing.
        /// </summary>
        private void MicroplateWidget_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // evaluate mouse location to see if it is on a sample...
            UIWell w = HitWell(new Point(e.X, e.Y));
            if (w != null)
            {
                OnWellClicked(w, e);
                Rectangle r = w.InvalidateRect();
                Invalidate(r);
                Update();
            }
        }

        private void MicroplateWidget_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // evaluate mouse location to see if it is on a sample...
            UIWell w = HitWell(new Point(e.X, e.Y));
            if (w != null)
            {
                OnWellDoubleClicked(w, e);
                Rectangle r = w.InvalidateRect();
                Invalidate(r);
                Update();
            }
        }

        /// <summary>
        /// Returning early when the well is unchanged means WellHotTracked fires only on entering a
        /// new well. Moving onto empty space clears the old well's highlight and label without
        /// raising any event, and those flags are cleared even if SetHighlightedWells or
        /// SetShowLabels set them.
        /// </summary>
        private void MicroplateWidget_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (HotTrackEnabled == true)
            {
                // Got to compute the client rectangle mouse position to
                // get the correct point in the drawing area...
                PointF ptl = PointToClient(MousePosition);

                // evaluate mouse location to see if it is on a sample...
                UIWell w = HitWell(ptl);
                if (w == HotTrackWell)
                {
                    return;
                }

                // If we had a previous hottrack, unhighlight it...
                if (HotTrackWell != null)
                {
                    HotTrackWell.Highlighted = false;
                    HotTrackWell.ShowLabel = false;
                    Rectangle r = HotTrackWell.InvalidateRect();
                    Invalidate(r);
                    HotTrackWell = null;
                }

                // Only highlight if selected or offered to be selected...
                if (w != null)
                {
                    w.Highlighted = true;
                    w.ShowLabel = true;
                    Rectangle r = w.InvalidateRect();
                    Invalidate(r);
                    HotTrackWell = w;

                    OnWellHotTracked(w, e);
                }
                Update();
            }
        }

        /// <summary>
        /// Alpha drops by 10 per tick and is clamped at 0. From 255 it runs 245, 235, … 5, then -5
        /// becomes 0, so it takes 26 ticks: the first after the caller's interval, then 25 more at
        /// 20 ms, about 500 ms of fading.
        /// </summary>
        private void messageTimer_Tick(object sender, System.EventArgs e)
        {
            if (textOverlay == null)
            {
                return;
            }
            int alpha = textOverlay.TextColor.A;
            alpha -= 10;
            if (alpha <= 0)
            {
                alpha = 0;
            }

            textOverlay.TextColor = Color.FromArgb(alpha, textOverlay.TextColor.R, textOverlay.TextColor.G, textOverlay.TextColor.B);
            // The region is invalidated before the overlay is dropped, so the next paint, which no
            // longer draws it, clears the text.
            Invalidate(textOverlay.InvalidateRect());

	        if (textOverlay.TextColor.A <= 0)
	        {
		        // Stop the timer..this is the end.
		        messageTimer.Enabled = false;
		        textOverlay = null;
	        }
	        else
	        {
		        // Set next iteration time.
		        messageTimer.Interval = 20;
	        }

        }
    }
}
