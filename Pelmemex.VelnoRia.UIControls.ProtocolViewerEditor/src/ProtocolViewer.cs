/*
 * Wraps a ProtocolControl in a grid with painted axis labels on the left and bottom and a title
 * panel on top that shows the protocol name and a ramp-rate button. LoadProtocol clamps slice
 * temperatures when editing is allowed, hands the model to the inner control, then recalculates
 * the layout and repaints. Painting the title panel stores the hit rectangles of the edit and ramp
 * icons. Mouse moves over the panel set highlight flags from those rectangles, and clicks inside
 * them open the inline name editor or the ramp-rate dialog. Slice and segment clicks from the
 * inner control are unwrapped and raised again, and edits made here or in the inner control raise
 * ProtocolModified.
 */
namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;
    using Pelmemex.VelnoRia.DataModel.Protocol.Templates;


    /// <summary>
    /// View for a  control to capture and display protocol information
    /// </summary>
    public partial class ProtocolViewer : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Created on the first mouse move over the title panel; its text is chosen in
        /// tooltip_UpdateTooltip from the highlight flags.
        /// </summary>
        SingleTooltipForm tooltip = null;
        /// <summary>
        /// Both hit rectangles are in panelName client coordinates and are assigned while panelName
        /// paints, so they stay empty until that first paint.
        /// </summary>
        private RectangleF rectNameEditIcon = new System.Drawing.RectangleF();
        private Rectangle rectRampRateIcon = new Rectangle();


        /// <summary>
        /// Set by the mouse move and leave handlers; read when painting the icons, when choosing
        /// tooltip text and when handling a double-click.
        /// </summary>
        private bool highlightEditIcon = false;
        private bool highlightRampIcon = false;

        public ProtocolViewer()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it measures with this control and sets
            // panelName's height.
            CalculateLayout();

            // Replaces the designer's 52-pixel title row with the same heights the ShowTitle
            // setter uses, without calling RefreshProtocol.
            if( bShowTitle )
                this.tableLayoutPanel1.RowStyles[0].Height = 40;
            else
                this.tableLayoutPanel1.RowStyles[0].Height = 20;

        }

        /// <summary>
        /// Changes the passed model in place and only when editing is allowed. Each slice's
        /// LowerTemp is raised to at least TemperatureMin and its UpperTemp lowered to at most
        /// TemperatureMax; with a range of 4 to 99, a slice of 0 to 105 becomes 4 to 99.
        /// </summary>
        public void PreLoadProtocolUpdate(ProtocolModelTemplate protocol)
        {
            if (protocol == null)
                return;

            if (!this.protocolView.AllowEdit)
                return;

            // if there are any temps outside the min max set the slice to the min max
            foreach (ProtocolSegmentTemplate segment in protocol.Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
					slice.LowerTemp = Math.Max(slice.LowerTemp, protocol.SystemConfiguration.TemperatureMin);
                    slice.UpperTemp = Math.Min(slice.UpperTemp, protocol.SystemConfiguration.TemperatureMax);
                }
            }

        }

        public bool LoadProtocol(ProtocolModelTemplate protocol)
        {
            // Clamping happens before the inner control receives the model, so it loads the
            // adjusted values.
            PreLoadProtocolUpdate(protocol);

            // The inner control's result is returned as is; layout and repaint still run when it
            // reports failure.
            bool bResult = this.ViewControl.LoadProtocol(protocol);
            CalculateLayout();
            Refresh();
            return bResult;

        }

        /// <summary>
        /// Redraws the dislay with the currrent protocol
        /// </summary>
        public void RefreshProtocol()
        {
            // ViewControl returns the designer field, which is null until InitializeComponent has
            // run.
            if (this.ViewControl == null)
                return;

            this.ViewControl.RefreshProtocol();
            CalculateLayout();
            Refresh();

        }

        /// <summary>
        /// Reclculates the layout when the font is changed 
        /// or on initial creation
        /// </summary>
        private void CalculateLayout()
        {
            // A graphics object from CreateGraphics must be disposed, which happens after
            // measuring.
            Graphics gc = this.CreateGraphics();
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            Size sizeY = TextRenderer.MeasureText(gc, this.AxisLabelY, this.AxisLabelFont);
            Size sizeX = TextRenderer.MeasureText(gc, this.AxisLabelX, this.AxisLabelFont);
            // Only the height of this sample text is used below; it sets the title row to fit the
            // protocol label font plus 10 pixels, so a measured 22 gives 32.
            Size sizeName = TextRenderer.MeasureText(gc, "11111ABC", this.ProtocolLabelFont);

            // With the title hidden, panelName keeps whatever height it already has.
            if (ShowTitle)
            {
                this.panelName.Height = sizeName.Height + 10;
            }
            gc.Dispose();

        }

        /// <summary>
        /// The underlying visual control
        /// </summary>
        public ProtocolControl ViewControl
        {
            get { return this.protocolView; }
        }

        /// <summary>
        /// Draw the axis label
        /// </summary>
        private void panelTime_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // Covers the whole panel, so the white fill erases earlier text before the label is
            // centred, with an ellipsis if it is too wide.
            Rectangle textRect = new Rectangle(0, 0, this.panelTime.ClientRectangle.Width, this.panelTime.ClientRectangle.Height);
            gc.FillRectangle(brushBackground, textRect);
            TextFormatFlags f = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            TextRenderer.DrawText(gc, this.AxisLabelX, this.AxisLabelFont, textRect, Color.Black, f);

        }

        /// <summary>
        /// Draw the axis label
        /// </summary>
        private void panelTemp_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            SolidBrush brush = new SolidBrush(Color.Black);

            // DirectionVertical turns the text to run top to bottom, and centring both ways keeps
            // it in the middle of the narrow left column.
            StringFormat orientation = new StringFormat(StringFormatFlags.DirectionVertical);
            orientation.Alignment = StringAlignment.Center;
            orientation.LineAlignment = StringAlignment.Center;
            Rectangle textRect = new Rectangle(0, 0, this.panelTemp.ClientRectangle.Width, this.panelTemp.ClientRectangle.Height);
            gc.FillRectangle(brushBackground, textRect);

            gc.DrawString(this.AxisLabelY, this.AxisLabelFont, brushFont, textRect, orientation);
            brush.Dispose();
            orientation.Dispose();

        }

        /// <summary>
        /// Called when the viewer has changed size
        /// </summary>
        private void ProtocolViewer_SizeChanged(object sender, EventArgs e)
        {
            // Refresh forces an immediate repaint so the centred axis labels move with the new
            // size.
            this.panelTemp.Refresh();
            this.panelTime.Refresh();
        }

        /// <summary>
        /// Draw the protocol name
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            // Handles panelName's Paint; with no model loaded the title is drawn as an empty
            // string.
            string protocolText = "";
            if (this.ViewControl.ProtocolModel != null)
                protocolText = this.ViewControl.ProtocolModel.Name;

            Graphics gc = e.Graphics;
            gc.SmoothingMode = SmoothingMode.HighQuality;
            gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            Rectangle textRect = new Rectangle(0, 0, this.panelName.ClientRectangle.Width, this.panelName.ClientRectangle.Height);
            gc.FillRectangle(brushBackground, textRect);

            if (ShowTitle)
            {
				TextFormatFlags f = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
				{
					// Each side of the title reserves 80 pixels plus a 4-pixel margin, 84 in all.
					// With a 479-pixel panel the title box starts at x 84 and is 311 wide, leaving
					// the left side for the edit icon and the right for the ramp button.
					var margin = 4;
					var labelSpace = 80;
					int labelWidth = labelSpace * 1 + margin * 1;
					Rectangle brect = new Rectangle(labelWidth, 0, this.panelName.ClientRectangle.Width - labelWidth - labelWidth, this.panelName.ClientRectangle.Height);

					// Measures the name on one line; if it is wider than the box, it is drawn 2
					// points smaller with word wrapping, for example 12 points becoming 10.
					Size size = TextRenderer.MeasureText(protocolText, this.ProtocolLabelFont, new Size(brect.Width, brect.Height), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
					if (size.Width > brect.Width)
					{
						f = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.WordEllipsis;
						using (Font smallFont = new Font(this.ProtocolLabelFont.FontFamily, this.ProtocolLabelFont.Size - 2))
						{
							TextRenderer.DrawText(gc, protocolText, smallFont, brect, Color.Black, f);
						}
					}
					else
					{
						TextRenderer.DrawText(gc, protocolText, this.ProtocolLabelFont, brect, Color.Black, f);
					}

					// ramp icon on right
					rectRampRateIcon = new Rectangle(this.panelName.ClientRectangle.Width - labelSpace - margin, 4, labelSpace, this.panelName.ClientRectangle.Height - 8);
					// The ramp rectangle sits at the right edge: on a 479 by 52 panel it is at x
					// 395, y 4, 80 wide and 44 high. It is assigned on every titled paint, even
					// when the button is not drawn.
					DrawRampRateButton(gc);
				}

				// The rename icon is drawn only when a model is loaded and editing is allowed, 16
				// by 16 at the top-left. When highlighted, a white ellipse at alpha 64 of 255
				// lightens it.
				if (this.protocolView.ProtocolModel != null && this.protocolView.AllowEdit)
				{
					{
						// rename icon
						rectNameEditIcon = new Rectangle(this.panelName.ClientRectangle.Left, 1, 16, 16);
						gc.DrawImage(imageList1.Images["edit"], rectNameEditIcon);
						if (highlightEditIcon)
						{
							using (Brush b = new SolidBrush(Color.FromArgb((int)64, Color.White)))
							{
								gc.FillEllipse(b, rectNameEditIcon);
							}
						}
					}

				}


			}
        }

		/// <summary>
		/// Draws nothing without a model, and in read-only mode only when a ramp rate type is set.
		/// Image indexes: highlighted with no type uses 5, highlighted with a type uses 2, normal
		/// with no type uses 4, normal with a type uses 3.
		/// </summary>
		private void DrawRampRateButton(Graphics gc)
		{
			if (this.protocolView.ProtocolModel == null)
				return;
			if (!this.protocolView.AllowEdit && String.IsNullOrEmpty(this.protocolView.ProtocolModel.ProtocolRampRateType))
				return;

			// ramp icon
			{
				if (highlightRampIcon)
				{

					if (String.IsNullOrEmpty(this.protocolView.ProtocolModel.ProtocolRampRateType))
					{
						gc.DrawImage(imageList2.Images[5], rectRampRateIcon);

					}
					else
					{
						gc.DrawImage(imageList2.Images[2], rectRampRateIcon);

					}
				}
				else
				{
					if (String.IsNullOrEmpty(this.protocolView.ProtocolModel.ProtocolRampRateType))
					{
						gc.DrawImage(imageList2.Images[4], rectRampRateIcon);
					}
					else
					{
						gc.DrawImage(imageList2.Images[3], rectRampRateIcon);
					}
				}
			}

			// Writes the ramp type on the button, or "Mixed" when IsMixedRampRate is true. It uses
			// a 7-point font, a rectangle shrunk by 4 pixels horizontally and 2 vertically, and
			// one centred line trimmed with an ellipsis.
			if (!String.IsNullOrEmpty(this.protocolView.ProtocolModel.ProtocolRampRateType))
			{
				using (Font smallFont = new Font(this.fontProtocolLabel.FontFamily, 7.0f))
				{
					String protocolRampRateTypeText = this.protocolView.ProtocolModel.ProtocolRampRateType;
					if (this.protocolView.ProtocolModel.IsMixedRampRate())
					{
						protocolRampRateTypeText = "Mixed";
					}
					Rectangle brect = rectRampRateIcon;
					brect.Inflate(-4, -2);

					StringFormat drawFormat = new StringFormat();
					drawFormat.Alignment = StringAlignment.Center;
					drawFormat.FormatFlags = StringFormatFlags.NoWrap;
					drawFormat.Trimming = StringTrimming.EllipsisCharacter;
					drawFormat.LineAlignment = StringAlignment.Center;

					gc.DrawString(protocolRampRateTypeText, smallFont, Brushes.Black, brect, drawFormat);
					drawFormat.Dispose();

				}
			}
		}

        /// <summary>
        /// Outlines a float rectangle with the given pen.
        /// </summary>
        private void DrawRect(Graphics gc, Pen pen, RectangleF rectF)
        {
            RectangleF r = rectF;

            gc.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }

        #region SliceClickedEvents

        public delegate void SliceClickedEventHandler(object sender, SliceClickedEventArgs e);

        public event SliceClickedEventHandler SliceClicked;

        /// <summary>
        /// Virtual method to provides notification of a slice click event to listeners
        /// </summary>
        /// <param name="slice"> The slice that was clicked </param>
        /// <param name="e"> Mouse events associated with the click </param>
        public virtual void OnSliceClicked(ProtocolSliceTemplate slice, MouseEventArgs e)
        {
            SliceClickedEventArgs ev = new SliceClickedEventArgs();
            ev.slice = slice;
            ev.mouseEvents = e;

            // iff any listeners are registered for this event they will be notified.
            if (SliceClicked != null)
                SliceClicked(this, ev);

        }

        #endregion SliceClickedEvents

        #region SegmentClickedEvents

        public delegate void SegmentClickedEventHandler(object sender, SegmentClickedEventArgs e);

        public event SegmentClickedEventHandler SegmentClicked;

        /// <summary>
        /// Virtual method to provides notification of a segment click event to listeners
        /// </summary>
        /// <param name="segment"> The segment that was clicked </param>
        /// <param name="e"> Mouse events associated with the click </param>
        public virtual void OnSegmentClicked(ProtocolSegmentTemplate segment, MouseEventArgs e)
        {
            SegmentClickedEventArgs ev = new SegmentClickedEventArgs();
            ev.segment = segment;
            ev.mouseEvents = e;

            // iff any listeners are registered for this event they will be notified.
            if (SegmentClicked != null)
                SegmentClicked(this, ev);

        }

        #endregion SegmentClickedEvents

        private void protocolView_MouseClick(object sender, MouseEventArgs e)
        {
        }

		/// <summary>
		/// The inner control's arguments hold an object whose Slice member is the template; nothing
		/// is raised if either is null.
		/// </summary>
		private void protocolView_SliceClicked(object sender, ProtocolControl.SliceClickedEventArgs e)
        {
            if (e.slice == null)
                return;
            if (e.slice.Slice == null)
                return;

            OnSliceClicked(e.slice.Slice, e.mouseEvents);
        }

        /// <summary>
        /// Same unwrapping as the slice handler, using the Segment member.
        /// </summary>
        private void protocolView_SegmentClicked(object sender, ProtocolControl.SegmentClickedEventArgs e)
        {
            if (e.segment == null)
                return;
            if (e.segment.Segment == null)
                return;

            this.OnSegmentClicked(e.segment.Segment, e.mouseEvents);

        }

        /// <summary>
        /// Builds and attaches the tooltip once. The edit-icon highlight is tracked always, the
        /// ramp highlight only when editing is allowed. The panel repaints only when a flag
        /// changes, not on every move.
        /// </summary>
        private void panelName_MouseMove(object sender, MouseEventArgs e)
        {
            if (tooltip == null)
            {
                tooltip = new SingleTooltipForm();
                tooltip.TooltipFont = new Font("Segoe UI", 8.0f, FontStyle.Regular);
                tooltip.UpdateTooltip += new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                tooltip.TipDelayMS = 500;
                tooltip.Offset = new Point(20, 20);

                tooltip.AddControl(this.panelName);
            }

            bool repaint = false;
            {
                bool hot = this.rectNameEditIcon.Contains(e.Location.X, e.Location.Y);
                if (hot != this.highlightEditIcon)
                {
                    repaint = true;
                }
                highlightEditIcon = hot;
            }
            if (this.protocolView.AllowEdit)
            {
                bool hot = this.rectRampRateIcon.Contains(e.Location.X, e.Location.Y);
                if (hot != this.highlightRampIcon)
                {
                    repaint = true;
                }
                highlightRampIcon = hot;
            }
            if (repaint)
                this.panelName.Refresh();
        }

        /// <summary>
        /// The ramp check runs second, so its text wins if both flags are set; when neither is set,
        /// the previous text is kept.
        /// </summary>
        void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e)
        {
            if (highlightEditIcon)
            {
                tooltip.TipText = "Edit protocol name";
            }
            if (highlightRampIcon)
            {
                tooltip.TipText = "Edit ramp rate";
            }
        }

        /// <summary>
        /// Clears both highlights, repaints only if one was set, and restores the default cursor.
        /// </summary>
        private void panelName_MouseLeave(object sender, EventArgs e)
        {
            bool repaint = false;
            if (highlightEditIcon)
            {
                repaint = true;
            }
            highlightEditIcon = false;
            if (highlightRampIcon)
            {
                repaint = true;
            }
            highlightRampIcon = false;
            if (repaint)
                this.panelName.Refresh();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// A double-click anywhere on the title opens the name editor, except over the ramp icon so
        /// the two editors do not both open, and only when editing is allowed.
        /// </summary>
        private void panelName_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (highlightRampIcon)
            {
                return;
            }
			if( !this.protocolView.AllowEdit )
			{
				return;
			}
            ShowNameEditor();
        }

        /// <summary>
        /// Opens a modal dialog on the loaded model. Only OK repaints the title and raises
        /// ProtocolModified; the using block disposes the dialog either way.
        /// </summary>
        private void ShowRampRateEditor()
        {
            if (this.protocolView.ProtocolModel == null)
                return;
            if (!this.protocolView.AllowEdit)
                return;
            using (RampRateEditor frm = new RampRateEditor(this.protocolView.ProtocolModel))
            {
                // save the changes
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    this.panelName.Refresh();
                    OnProtocolModified();
                }
            }
        }

        /// <summary>
        /// Fills the text box with the current name and shows the edit overlay, which fills
        /// panelName. Focusing the box means a later Leave commits the edit.
        /// </summary>
        private void ShowNameEditor()
        {
            if (this.protocolView.ProtocolModel == null)
                return;
            textBoxEditName.Text = this.protocolView.ProtocolModel.Name;
            tableLayoutPanelEditName.Visible = true;
            textBoxEditName.Focus();
        }

        /// <summary>
        /// The old error is cleared first. An empty name sets a new error and leaves the editor
        /// open, unchanged. Otherwise the name is written to the model, the overlay hidden and
        /// ProtocolModified raised.
        /// </summary>
        private void ApplyNameChanges()
        {
            if (this.protocolView.ProtocolModel == null)
                return;
            this.errorProvider1.SetError(textBoxEditName, String.Empty);

            if (String.IsNullOrEmpty(this.textBoxEditName.Text))
            {
                this.errorProvider1.SetError(textBoxEditName, "Name cannot be empty.");
                return;
            }

            this.protocolView.ProtocolModel.Name = textBoxEditName.Text;
            this.tableLayoutPanelEditName.Visible = false;

            OnProtocolModified();
        }

        private void CancelNameChanges()
        {
            // Hiding the focused text box moves focus and would raise Leave, which applies the
            // edit. Detaching the handler around the hide makes Escape discard the change.
            this.textBoxEditName.Leave -= textBoxEditName_Leave;
            this.tableLayoutPanelEditName.Visible = false;
            this.textBoxEditName.Leave += textBoxEditName_Leave;
        }

        /// <summary>
        /// Escape discards and Enter applies; any other key goes to the text box. Nothing happens
        /// without a model.
        /// </summary>
        private void textBoxEditName_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (this.protocolView.ProtocolModel == null)
                return;

            if (e.KeyCode == Keys.Escape)
            {
                CancelNameChanges();

            }
            else if (e.KeyCode == Keys.Enter)
            {
                ApplyNameChanges();
            }

        }

        /// <summary>
        /// The two checks run separately; each only opens its editor when the click falls inside
        /// the rectangle stored at the last paint.
        /// </summary>
        private void panelName_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.rectNameEditIcon.Contains(e.Location.X, e.Location.Y))
            {
                ShowNameEditor();
            }
            if (this.rectRampRateIcon.Contains(e.Location.X, e.Location.Y))
            {
                ShowRampRateEditor();
            }

        }

        #region ProtocolModified Event

        public event EventHandler ProtocolModified;

        /// <summary>
        /// Passes null as the event arguments, so handlers must not read them.
        /// </summary>
        public virtual void OnProtocolModified()
        {
            // iff any listeners are registered for this event they will be notified.
            if (ProtocolModified != null)
                ProtocolModified(this, null);
        }

        /// <summary>
        /// Forwards the inner control's change notification, then repaints the title panel from the
        /// current model.
        /// </summary>
        private void protocolView_ProtocolModified(object sender, EventArgs e)
        {
            OnProtocolModified();

            this.panelName.Refresh();
        }

        #endregion  ProtocolModified Event

        /// <summary>
        /// Leaving the text box commits like Enter, so an empty name keeps the editor open with its
        /// error.
        /// </summary>
        private void textBoxEditName_Leave(object sender, EventArgs e)
        {
            ApplyNameChanges();
        }

    }
}
