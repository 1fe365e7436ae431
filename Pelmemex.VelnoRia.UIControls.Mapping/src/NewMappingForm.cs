/*
 * The dialog behind RecordMappingUI.CreateNew: asks for the name, description, source plate,
 * target chip, mapping type, pipette orientation and tips of a new dispense map. The plate, chip
 * and tip lists are filled by the editor's own loaders. OK copies them into the public fields the caller reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// The public fields hold defaults until OK is pressed, and only buttonOK_Click overwrites
    /// them. A cancelled dialog therefore leaves these starting values in place, so a caller should
    /// read them only after ShowDialog returns OK.
    /// </summary>
    public class NewMappingForm : Form
    {
        public DispenseRecording.DispensingType dispensingType = DispenseRecording.DispensingType.Reagent;
        public string description = "";
        public string name = "";
        public DispensingOrientation dispensingOrientation = DispensingOrientation.Vertical;
        public DispensingPipette dispensingPipette = DispensingPipette.One;
        public eContainerFormat sourcePlate = eContainerFormat.SBS96;
        /// <summary>
        /// This can still be null after OK. With an empty chip list, cbTargetPlate has no
        /// selection, and the as-cast in buttonOK_Click yields null.
        /// </summary>
        public ChipDefinition targetDef = null;

        private TextBox textName = new TextBox();
        private TextBox textDescription = new TextBox();
        private ComboBox cbSourcePlate = new ComboBox();
        private ComboBox cbTargetPlate = new ComboBox();
        private ComboBox cbMappingType = new ComboBox();
        private ComboBox cbOrientation = new ComboBox();
        private ComboBox cbTips = new ComboBox();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public NewMappingForm()
        {
            Text = "New Dispense Mapping";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 250);
            MinimizeBox = false;
            MaximizeBox = false;

            // The labels and fields are paired by index, so both arrays must keep the same order
            // and length.
            string[] labels = { "Name", "Description", "Source Plate", "Target Chip", "Mapping Type", "Orientation", "Tips" };
            Control[] fields = { textName, textDescription, cbSourcePlate, cbTargetPlate, cbMappingType, cbOrientation, cbTips };
            for (int i = 0; i < fields.Length; i++)
            {
                // Row i puts its label at y = 12 + 28i and its field 4 pixels higher, at 8 + 28i.
                // For the last row (i = 6), the label is at 180 and the field spans 176 to 197,
                // which leaves room for the buttons at y 215 in the 250-high client area.
                Controls.Add(new Label { Text = labels[i], Location = new Point(8, 12 + i * 28), AutoSize = true });
                fields[i].Location = new Point(96, 8 + i * 28);
                fields[i].Size = new Size(192, 21);
                ComboBox box = fields[i] as ComboBox;
                // A drop-down list accepts no typed text, so each combo can hold only one of its
                // loaded items. The unboxing casts in buttonOK_Click depend on that.
                if (box != null)
                    box.DropDownStyle = ComboBoxStyle.DropDownList;
                Controls.Add(fields[i]);
            }

            buttonOK.Text = "OK";
            buttonOK.Location = new Point(132, 215);
            // OK has no DialogResult of its own. Its click handler sets one after copying the
            // values. Cancel closes through its DialogResult without touching the fields.
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Text = "Cancel";
            buttonCancel.Location = new Point(213, 215);
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            RecordMappingUI.LoadComboBoxWithSBSPlates(cbSourcePlate);
            // Selecting index 0 assumes the loader added at least one plate.
            cbSourcePlate.SelectedIndex = 0;
            cbOrientation.Items.Add(DispensingOrientation.Vertical);
            cbOrientation.Items.Add(DispensingOrientation.Horizontal);
            cbOrientation.SelectedIndex = 0;
            RecordMappingUI.LoadComboBoxWithChipDefs(cbTargetPlate);
            // The chip handler is attached before the first chip is selected, so that selection
            // already runs LoadDispensings. The explicit call below covers an empty chip list,
            // where no selection event fires.
            cbTargetPlate.SelectedIndexChanged += new EventHandler(cbTargetPlate_SelectedIndexChanged);
            // The source handler is attached only after the initial source selection, so that
            // selection does not reload the tips. The explicit LoadTips call at the end does it
            // once.
            cbSourcePlate.SelectedIndexChanged += new EventHandler(cbSourcePlate_SelectedIndexChanged);
            if (cbTargetPlate.Items.Count > 0)
                cbTargetPlate.SelectedIndex = 0;
            LoadDispensings();
            // Runs after the source plate has a selection. It runs again on every later source
            // change.
            RecordMappingUI.LoadTips(cbTips, cbSourcePlate);
        }

        /// <summary>
        /// A chip that mixes any pair offers the mix type only; others offer reagents and samples.
        /// </summary>
        private void LoadDispensings()
        {
            // Cleared first because this runs again on every chip change.
            cbMappingType.Items.Clear();
            ChipDefinition def = cbTargetPlate.SelectedItem as ChipDefinition;
            // Example: a chip whose Sample_Reagent_MixMethod is AnyPair lists only Any. With no
            // chip selected, def is null and Reagent and SampleInlet are offered.
            if (def != null && def.Sample_Reagent_MixMethod == ChipDefinition.eMixMethod.AnyPair)
            {
                cbMappingType.Items.Add(DispenseRecording.DispensingType.Any);
            }
            else
            {
                cbMappingType.Items.Add(DispenseRecording.DispensingType.Reagent);
                cbMappingType.Items.Add(DispenseRecording.DispensingType.SampleInlet);
            }
            // Resetting to the first entry keeps a selection after every reload, which the cast in
            // buttonOK_Click relies on.
            cbMappingType.SelectedIndex = 0;
        }

        private void cbTargetPlate_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadDispensings();
        }

        private void cbSourcePlate_SelectedIndexChanged(object sender, EventArgs e)
        {
            RecordMappingUI.LoadTips(cbTips, cbSourcePlate);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Name and description are stored as typed; an empty name is accepted here.
            name = textName.Text;
            description = textDescription.Text;
            // Each unboxing cast requires its list to have a selected item of exactly that enum
            // type.
            sourcePlate = (eContainerFormat)cbSourcePlate.SelectedItem;
            targetDef = cbTargetPlate.SelectedItem as ChipDefinition;
            dispensingType = (DispenseRecording.DispensingType)cbMappingType.SelectedItem;
            dispensingOrientation = (DispensingOrientation)cbOrientation.SelectedItem;
            dispensingPipette = (DispensingPipette)cbTips.SelectedItem;
            // Setting DialogResult closes the modal dialog, and ShowDialog returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
