/*
 * Edits one segment's name and repeat count in a dialog built from SlicePropEditorFOrm's shared
 * helpers. The title is the model name followed by the segment name, or the segment name alone
 * when model is null. The segment is written only when OK passes the name check; Cancel leaves it
 * untouched.
 */
using System;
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
            TableLayoutPanel table = SlicePropEditorFOrm.SetUpDialog(this, (model != null ? model.Name + " - " : "") + segment.Name, 110,
                new EventHandler(buttonOK_Click));

            textBoxName.Name = "textBoxName";
            numericRepeat.Name = "numericRepeat";
            textBoxName.Text = segment.Name;
            // SetRange widens the limits to include the current Repeat, so an out-of-range stored
            // value still loads. For example, Repeat 12 with MaxRepeats 10 gives a maximum of 12.
            // Zero decimals keeps the count whole.
            SlicePropEditorFOrm.SetRange(numericRepeat, segment.MinRepeats, segment.MaxRepeats, segment.Repeat, 0);

            SlicePropEditorFOrm.AddRow(table, "Name", textBoxName);
            SlicePropEditorFOrm.AddRow(table, "Repeat", numericRepeat);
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
            // The name is stored trimmed, so leading and trailing spaces are dropped.
            segment.Name = textBoxName.Text.Trim();
            segment.Repeat = (int)numericRepeat.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
