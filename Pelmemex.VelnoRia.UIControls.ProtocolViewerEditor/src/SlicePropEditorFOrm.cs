/*
 * Edits one slice of a protocol template. It also provides the static dialog helpers that
 * RampRateEditor and SegmentPropEditorForm reuse. SetUpDialog turns a form into a fixed dialog and
 * returns a two-column table, AddRow appends label and control rows to it, and SetRange fits a
 * NumericUpDown around a value. The slice constructor builds its rows with these helpers.
 * buttonOK_Click validates the name and only then writes every field back into the slice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Property dialog of one slice: name, temperature, duration, ramp rate, wait-to-reach and image capture.
    /// OK writes the values into the slice it was given.
    /// </summary>
    public class SlicePropEditorFOrm : Form
    {
        private ProtocolSliceTemplate slice;
        private TextBox textBoxName = new TextBox();
        private NumericUpDown numericTemperature = new NumericUpDown();
        private NumericUpDown numericDuration = new NumericUpDown();
        private NumericUpDown numericRampRate = new NumericUpDown();
        private CheckBox checkBoxWait = new CheckBox();
        private CheckBox checkBoxCapture = new CheckBox();
        private ErrorProvider errorProvider = new ErrorProvider();

        public SlicePropEditorFOrm(ProtocolSegmentTemplate segment, ProtocolSliceTemplate slice, ProtocolModelTemplate model)
        {
            this.slice = slice;
            TableLayoutPanel table = SetUpDialog(this, segment.Name + " - " + slice.Name, 230, new EventHandler(buttonOK_Click));

            // Temperature limits start from the slice's own bounds and are narrowed to the
            // instrument range when a configuration is loaded. For example, slice 0..120 with an
            // instrument range of 4..105 gives 4..105.
            double tMin = slice.LowerTemp, tMax = slice.UpperTemp;
            if (model != null && model.SystemConfiguration != null)
            {
                tMin = Math.Max(tMin, model.SystemConfiguration.TemperatureMin);
                tMax = Math.Min(tMax, model.SystemConfiguration.TemperatureMax);
            }
            textBoxName.Name = "textBoxName";
            numericTemperature.Name = "numericTemperature";
            numericDuration.Name = "numericDuration";
            numericRampRate.Name = "numericRampRate";
            checkBoxWait.Name = "checkBoxWait";
            checkBoxCapture.Name = "checkBoxCapture";
            textBoxName.Text = slice.Name;
            // Temperature shows one decimal; duration and ramp rate are whole numbers.
            SetRange(numericTemperature, tMin, tMax, slice.Temperature, 1);
            SetRange(numericDuration, slice.LowerDuration, slice.UpperDuration, slice.Duration, 0);
            // The ramp rate range is fixed at 1..1000 here, widened only if the slice's current
            // rate lies outside it.
            SetRange(numericRampRate, 1, 1000, slice.RampRate, 0);
            checkBoxWait.Text = "Wait to reach temperature";
            checkBoxWait.Checked = slice.WaitToReachTemp;
            checkBoxCapture.Text = "Capture image";
            checkBoxCapture.Checked = slice.CaptureImage;

            AddRow(table, "Name", textBoxName);
            AddRow(table, "Temperature (C)", numericTemperature);
            AddRow(table, "Duration (s)", numericDuration);
            AddRow(table, "Ramp rate", numericRampRate);
            // An empty label leaves the first column blank, so the check boxes line up under the
            // inputs.
            AddRow(table, "", checkBoxWait);
            AddRow(table, "", checkBoxCapture);
        }

        /// <summary>
        /// Makes the form a fixed 300-pixel-wide dialog with OK (okClick) and Cancel buttons at the bottom;
        /// returns the two-column table that fills the rest, for AddRow.
        /// </summary>
        internal static TableLayoutPanel SetUpDialog(Form dialog, string text, int height, EventHandler okClick)
        {
            dialog.Text = text;
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            // The chained assignment turns off maximize, minimize and the taskbar entry together.
            dialog.MaximizeBox = dialog.MinimizeBox = dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.ClientSize = new Size(300, height);

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;

            Button buttonOK = new Button();
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            // OK gets no DialogResult here. Its okClick handler sets one, so it can keep the
            // dialog open on invalid input. Cancel closes the dialog on its own.
            buttonOK.Click += okClick;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            // In right-to-left flow the first control added sits rightmost, so Cancel is on the
            // right and OK to its left.
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);

            dialog.Controls.Add(table);
            // The bottom strip is added after the fill table, so it docks first. The table then
            // fills only the space above the strip's 34 pixels.
            dialog.Controls.Add(buttons);
            dialog.AcceptButton = buttonOK;
            dialog.CancelButton = buttonCancel;
            return table;
        }

        internal static void SetRange(NumericUpDown num, double min, double max, double value, int decimals)
        {
            num.DecimalPlaces = decimals;
            // Limits are widened to include value, so assigning Value cannot fall outside them.
            // For example, min 5, max 30 and value 2 give 2..30. DecimalPlaces is set before the
            // value is assigned.
            num.Minimum = (decimal)Math.Min(min, value);
            num.Maximum = (decimal)Math.Max(max, value);
            num.Value = (decimal)value;
        }

        internal static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            Label lbl = new Label();
            lbl.Text = label;
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Left;
            control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // The label goes in column 0 and the control in column 1 of the row at the current
            // RowCount. RowCount is then raised, so rows follow the order of AddRow calls.
            table.Controls.Add(lbl, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            table.RowCount++;
        }

        /// <summary>
        /// Image capture can be set only where the caller allows it.
        /// </summary>
        public void EnableImageCapture(bool enable)
        {
            // Only disables the box. Its checked state still comes from the slice, and OK still
            // compares that state with the slice.
            checkBoxCapture.Enabled = enable;
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            // The previous error mark is cleared first, so a corrected name no longer shows it.
            errorProvider.SetError(textBoxName, String.Empty);
            if (String.IsNullOrEmpty(textBoxName.Text.Trim()))
            {
                errorProvider.SetError(textBoxName, "Name cannot be empty.");
                return;
            }

            slice.Name = textBoxName.Text.Trim();
            slice.Temperature = (double)numericTemperature.Value;
            slice.Duration = (int)numericDuration.Value;
            slice.RampRate = (int)numericRampRate.Value;
            slice.WaitToReachTemp = checkBoxWait.Checked;
            // The capture mode changes only when the check state changes, so an existing mode is
            // kept while capture stays on. Turning capture on sets EXPERT_TIME, and turning it off
            // sets CAPTURE_MODE_NONE.
            if (checkBoxCapture.Checked != slice.CaptureImage)
            {
                slice.CaptureImage = checkBoxCapture.Checked;
                slice.ImageCaptureMode = checkBoxCapture.Checked ? eCaptureMode.EXPERT_TIME : eCaptureMode.CAPTURE_MODE_NONE;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
