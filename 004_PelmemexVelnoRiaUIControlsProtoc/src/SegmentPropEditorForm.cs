using System;
using System.Drawing;
using System.Windows.Forms;

using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Property dialog of one segment: name and repeat count (within the segment's own limits).
    /// OK writes the values into the segment it was given.
    /// </summary>
    public class SegmentPropEditorForm : Form
    {
        private ProtocolSegmentTemplate segment;
        private TextBox textBoxName = new TextBox();
        private NumericUpDown numericRepeat = new NumericUpDown();
        private ErrorProvider errorProvider = new ErrorProvider();

        public SegmentPropEditorForm(ProtocolSegmentTemplate segment, ProtocolModelTemplate model)
        {
            this.segment = segment;
            Text = (model != null ? model.Name + " - " : "") + segment.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 110);

            textBoxName.Name = "textBoxName";
            numericRepeat.Name = "numericRepeat";
            textBoxName.Text = segment.Name;
            SlicePropEditorFOrm.SetRange(numericRepeat, segment.MinRepeats, segment.MaxRepeats, segment.Repeat, 0);

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            SlicePropEditorFOrm.AddRow(table, "Name", textBoxName);
            SlicePropEditorFOrm.AddRow(table, "Repeat", numericRepeat);

            Button buttonOK = new Button();
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);

            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            errorProvider.SetError(textBoxName, String.Empty);
            if (String.IsNullOrEmpty(textBoxName.Text.Trim()))
            {
                errorProvider.SetError(textBoxName, "Name cannot be empty.");
                return;
            }
            segment.Name = textBoxName.Text.Trim();
            segment.Repeat = (int)numericRepeat.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
