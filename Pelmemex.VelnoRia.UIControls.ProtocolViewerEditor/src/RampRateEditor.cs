/*
 * Applies one ramp rate definition from the model's system configuration to a protocol template.
 * The constructor loads the configuration if needed and lists its definitions by display name. It
 * preselects the one whose Name equals the protocol's current ramp rate type. The dialog helpers
 * come from SlicePropEditorFOrm.
 */
using System;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Chooses one ramp rate of the instrument's system configuration for the whole protocol.
    /// OK sets it on every slice (RampRate and ramp type) and names it on every segment and on the protocol.
    /// </summary>
    public class RampRateEditor : Form
    {
        private ProtocolModelTemplate model;
        private ComboBox comboBoxRampRate = new ComboBox();

        public RampRateEditor(ProtocolModelTemplate model)
        {
            this.model = model;
            TableLayoutPanel table = SlicePropEditorFOrm.SetUpDialog(this, "Ramp Rate", 80, new EventHandler(buttonOK_Click));

            comboBoxRampRate.Name = "comboBoxRampRate";
            comboBoxRampRate.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list shows each definition's DisplayName, while matching and storing use Name.
            comboBoxRampRate.DisplayMember = "DisplayName";
            model.LoadSystemConfigIfNeeded();
            // With no configuration the list stays empty. OK then finds no selection and closes as
            // Cancel, changing nothing.
            if (model.SystemConfiguration != null)
            {
                foreach (ProtocolSystemConfiguration.RampRateDefinition def in model.SystemConfiguration.RampRates)
                {
                    comboBoxRampRate.Items.Add(def);
                    // If several definitions share the current Name, the last one stays selected.
                    // If none match, nothing is selected until the user picks one.
                    if (def.Name == model.ProtocolRampRateType)
                        comboBoxRampRate.SelectedItem = def;
                }
            }

            SlicePropEditorFOrm.AddRow(table, "Ramp rate", comboBoxRampRate);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            ProtocolSystemConfiguration.RampRateDefinition def = comboBoxRampRate.SelectedItem as ProtocolSystemConfiguration.RampRateDefinition;
            if (def == null)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            foreach (ProtocolSegmentTemplate segment in model.Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    // Slices receive the stored numeric rate as well as the name; segments and the
                    // model receive only the name.
                    slice.RampRate = def.StoredRampRate;
                    slice.ProtocolRampRateType = def.Name;
                }
                segment.ProtocolRampRateType = def.Name;
            }
            model.ProtocolRampRateType = def.Name;
            DialogResult = DialogResult.OK;
        }
    }
}
