/*
 * Wraps a ChipMappingUI control with combo boxes, text fields and buttons that edit the settings
 * of its Recording, start and stop recording, step or auto-play through recorded steps, and open
 * or save mapping files. Data flows both ways: LoadSettingsFromRecording copies the recording's
 * settings into the controls, and the SelectedIndexChanged and TextChanged handlers push user
 * changes back into chipMappingUI. When a change would discard recorded steps, the handlers ask
 * first and then reset the mapping control. The loading flag is shared by these paths so that
 * filling controls in code does not write back or reset. A Windows Forms timer drives playback,
 * and its Tag marks a paused state.
 */
using System;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    public partial class RecordMappingUI : UserControl
    {
        /// <summary>
        /// Pairs a DispensingType with the text shown for it. ToString returns the alias, so the
        /// combo box displays that text. The handlers compare SelectedItem against the three alias
        /// fields by reference, so these same instances must be the ones added to cbMappingType.
        /// </summary>
        class DispensingTypeAlias
        {
            public DispenseRecording.DispensingType type = DispenseRecording.DispensingType.Reagent;
            public string alias = "";
            public DispensingTypeAlias( string str, DispenseRecording.DispensingType type )
            {
                this.alias = str;
                this.type = type;
            }
            public override string ToString()
            {
                return alias;
            }
        }
        /* Declared Variables */
        private string strFilePath = "";
        /// <summary>
        /// One shared instance per mapping type. cbMappingType holds these objects, and selection
        /// checks use reference equality on them.
        /// </summary>
        DispensingTypeAlias SamplesAlias = new DispensingTypeAlias( "Sample Inlets", DispenseRecording.DispensingType.SampleInlet );
        DispensingTypeAlias ReagentsAlias = new DispensingTypeAlias( "Assay Detector Inlets", DispenseRecording.DispensingType.Reagent );
        DispensingTypeAlias AnyAlias = new DispensingTypeAlias( "Mix Inlets", DispenseRecording.DispensingType.Any );
        /// <summary>
        /// True while LoadSettingsFromRecording fills the controls. While it is set, the change
        /// handlers return early and the text handlers leave isModified alone.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Set by user edits, by starting a recording and by a confirmed reset. Cleared on load,
        /// open and save. SaveIfModified prompts only when it is true.
        /// </summary>
        bool isModified = false;
        /* Constructor */
        public RecordMappingUI()
        {
            InitializeComponent();
        }

        public string FilePath
        {
            get { return strFilePath; }
            set { strFilePath = value; }
        }

        /// <summary>
        /// Does nothing when there is no Recording. SBS plates are selected directly by their
        /// stored format. Chip definitions are matched by GUID because the combo holds
        /// ChipDefinition objects freshly read from disk, not the recording's own instances. Ends
        /// by clearing isModified, since filling the controls is not a user edit.
        /// </summary>
        private void LoadSettingsFromRecording()
        {
            if ( chipMappingUI.Recording == null )
                return;
            // Must be set before any SelectedItem or Text assignment below, or their handlers
            // would reset the mapping or mark it modified.
            loading = true;

            /* update the list and combo boxes */
            cbOrientation.SelectedItem = chipMappingUI.PipetteOrientation;
            textName.Text = chipMappingUI.Recording.Name;
            textDescription.Text = chipMappingUI.Recording.Description;
            if ( chipMappingUI.Recording.SourcePlateContainerType == eContainerType.SBSPlate )
            {
                LoadComboBoxWithSBSPlates( cbSourcePlate );
                cbSourcePlate.SelectedItem = chipMappingUI.Recording.SourcePlateContainerFormat;
            }
            else
            {
                LoadComboBoxWithChipDefs( cbSourcePlate );
                if ( chipMappingUI.Recording.SourcePlateDefinition != null )
                {
                    // Linear search by GUID. The box was just cleared, so if no definition
                    // matches, nothing is selected.
                    for ( int i = 0; i < cbSourcePlate.Items.Count; i++ )
                    {
                        DataModel.ChipDefinition def = cbSourcePlate.Items[i] as DataModel.ChipDefinition;
                        if ( def != null && def.GUID == chipMappingUI.Recording.SourcePlateDefinition.ChipDefGUID )
                        {
                            cbSourcePlate.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            if ( chipMappingUI.Recording.TargetPlateContainerType == eContainerType.SBSPlate )
            {
                LoadComboBoxWithSBSPlates( cbTargetPlate );
                cbTargetPlate.SelectedItem = chipMappingUI.Recording.TargetPlateContainerFormat;
            }
            else
            {
                LoadComboBoxWithChipDefs( cbTargetPlate );
                if ( chipMappingUI.Recording.TargetPlateDefinition != null )
                {
                    for ( int i = 0; i < cbTargetPlate.Items.Count; i++ )
                    {
                        DataModel.ChipDefinition def = cbTargetPlate.Items[i] as DataModel.ChipDefinition;
                        if ( def != null && def.GUID == chipMappingUI.Recording.TargetPlateDefinition.ChipDefGUID )
                        {
                            cbTargetPlate.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
            // Must follow the target plate selection, because the mapping-type choices depend on
            // the selected chip's mix method.
            LoadDispensings();
            // These alias instances are the ones LoadDispensings adds, so selection by reference
            // can find them.
            if ( chipMappingUI.Recording.MappingType == DispenseRecording.DispensingType.Reagent )
                cbMappingType.SelectedItem = ReagentsAlias;
            else if ( chipMappingUI.Recording.MappingType == DispenseRecording.DispensingType.SampleInlet )
                cbMappingType.SelectedItem = SamplesAlias;
            else if ( chipMappingUI.Recording.MappingType == DispenseRecording.DispensingType.Any )
                cbMappingType.SelectedItem = AnyAlias;
            // Runs after the source plate is selected, because LoadTips offers the Any option only
            // for the 384_70 format.
            LoadTips( cbTips, cbSourcePlate );
            cbTips.SelectedItem = chipMappingUI.Pipette;
            isModified = false;
            loading = false;
        }

        /// <summary>
        /// After this call the plate combo's SelectedItem values are eContainerFormat values.
        /// </summary>
        internal static void LoadComboBoxWithSBSPlates( System.Windows.Forms.ComboBox box )
        {
            box.Items.Clear();
            box.Items.Add( eContainerFormat.SBS96 );
            box.Items.Add( eContainerFormat.SBS384 );
        }

        /// <summary>
        /// Reads chip definitions from the configured chip definition directory and lists each
        /// non-null one. It walks them by setting the static CurrentSelectedChipIndex and reading
        /// CurrestSelectedChip, so it changes that shared static selection as a side effect.
        /// </summary>
        internal static void LoadComboBoxWithChipDefs( ComboBox box )
        {
            /* for now, just load the chip definitions into the combo box */

            /* remove all of the items from the combo box */
            box.Items.Clear();

            /* load the chip definitions */
            DataModel.AcquisitionDataType.VelnoRiaChip mVelnoRiaChip = new DataModel.AcquisitionDataType.VelnoRiaChip();
            Common.DATA_FILE_PATH.InitAppDirectories();
            mVelnoRiaChip.ChipDefinitionPath = Common.DATA_FILE_PATH.ChipDefinitionDirectory;
            mVelnoRiaChip.RetrieveChipDefinitions();
            for ( int i = 0; i < DataModel.AcquisitionDataType.VelnoRiaChip.NumOfChips; i++ )
            {
                DataModel.AcquisitionDataType.VelnoRiaChip.CurrentSelectedChipIndex = i;
                DataModel.ChipDefinition c = DataModel.AcquisitionDataType.VelnoRiaChip.CurrestSelectedChip;
                if ( c != null ) //Only load "valid" chips
                {
                    try
                    {
                        box.Items.Add( c );
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Stores the path before loading, so FilePath is set even when the load reports failure.
        /// The controls are then refreshed from whatever Recording the mapping control holds.
        /// </summary>
        private bool LoadDispensingRecordingFromFile( string strFile )
        {
            FilePath = strFile;
            bool res = chipMappingUI.LoadRecordingFromFile( strFile );
            LoadSettingsFromRecording();
            return res;
        }

        /// <summary>
        /// Stores the path and clears isModified, then returns the mapping control's save result.
        /// </summary>
        private bool SaveDispensingRecordingToFile( string strFile )
        {
            FilePath = strFile;
            isModified = false;
            return chipMappingUI.SaveRecordingToFile( strFile );
        }

        /// <summary>
        /// Returns true whenever a file was chosen, without checking whether loading it succeeded,
        /// and false when the dialog is cancelled.
        /// </summary>
        public bool OpenFile()
        {
            if ( openFileDialog1.ShowDialog() == DialogResult.OK )
            {
                LoadDispensingRecordingFromFile( openFileDialog1.FileName );
                isModified = false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Acts as a gate before the current recording is discarded. OK means the caller may
        /// continue: there is nothing to save, the save completed, or the user chose No. Cancel
        /// means stop: either the user cancelled, or the save did not complete, for example because
        /// the save dialog was dismissed.
        /// </summary>
        public DialogResult SaveIfModified()
        {
            if ( chipMappingUI.Recording == null )
                return DialogResult.OK;
            if ( isModified == false )
                return DialogResult.OK;
            DialogResult res = MessageBox.Show( "Save dispense mapping file?", "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question );
            if ( res == DialogResult.Yes )
            {
                if ( SaveFile( false ) == false )
                    return DialogResult.Cancel;
            }
            else if ( res == DialogResult.Cancel )
                return DialogResult.Cancel;
            return DialogResult.OK;
        }

        /// <summary>
        /// Returns false when there is no recording or recording is still active. Asks for a file
        /// name when there is no path yet or bSaveAs is true. Otherwise it saves straight to
        /// FilePath. Returns false if the dialog is cancelled.
        /// </summary>
        public bool SaveFile( bool bSaveAs )
        {
            if ( chipMappingUI.Recording == null )
                return false;
            if ( chipMappingUI.State == ChipMappingUI.ControlState.Recording )
            {
                MessageBox.Show( "Editing must be stopped before the mapping file can be saved.", "Save", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                return false;
            }
            // With bool operands, the non-short-circuit | gives the same result as ||; both sides
            // are simply evaluated.
            if ( String.IsNullOrEmpty( FilePath ) | bSaveAs )
            {
                // A known path opens the dialog in that file's folder. A new file opens in the
                // default folder for the selected mapping type: reagent, mix, otherwise sample.
                if ( String.IsNullOrEmpty( FilePath ) == false )
                    saveFileDialog1.InitialDirectory = System.IO.Directory.GetParent( FilePath ).FullName;
                else if ( cbMappingType.SelectedItem == ReagentsAlias )
                    saveFileDialog1.InitialDirectory = Common.DATA_FILE_PATH.DefaultReagentMappingDirectory;
                else if ( cbMappingType.SelectedItem == AnyAlias )
                    saveFileDialog1.InitialDirectory = Common.DATA_FILE_PATH.DefaultPlateMappingDirectory;
                else
                    saveFileDialog1.InitialDirectory = Common.DATA_FILE_PATH.DefaultSampleMappingDirectory;
                saveFileDialog1.FileName = FilePath;
                if ( saveFileDialog1.ShowDialog() == DialogResult.OK )
                {
                    return SaveDispensingRecordingToFile( saveFileDialog1.FileName );
                }
            }
            else
            {
                return SaveDispensingRecordingToFile( FilePath );
            }
            return false;
        }

        /// <summary>
        /// Clears the path first. If checkRecord was checked, unchecking it runs
        /// checkRecord_CheckedChanged, which stops recording. Only an OK from NewMappingForm
        /// replaces the mapping; returns false otherwise.
        /// </summary>
        public bool CreateNew()
        {
            FilePath = "";
            checkRecord.Checked = false;
            NewMappingForm dlg = new NewMappingForm();
            if ( dlg.ShowDialog() == DialogResult.OK )
            {
                /* create new mapping */
                chipMappingUI.Reset();
                // Reset and New give a fresh Recording, which must exist before the lines below
                // write its type, name and description.
                chipMappingUI.New();

                /* configure the mapping attributes */
                chipMappingUI.DispensingType = dlg.dispensingType;
                chipMappingUI.Recording.MappingType = dlg.dispensingType;
                chipMappingUI.Recording.Description = dlg.description;
                chipMappingUI.Recording.Name = dlg.name;
                chipMappingUI.PipetteOrientation = dlg.dispensingOrientation;
                chipMappingUI.Pipette = dlg.dispensingPipette;
                chipMappingUI.SetSourcePlateType( dlg.sourcePlate );
                chipMappingUI.SetTargetPlateType( dlg.targetDef );
                // Reset follows the plate and pipette changes, as the change handlers also do
                // after setting them.
                chipMappingUI.Reset();

                /* Load the new settings */
                LoadSettingsFromRecording();
                // Must come after LoadSettingsFromRecording, which clears the flag, so the new,
                // unsaved mapping still prompts in SaveIfModified.
                isModified = true;
                dlg.Dispose();
                /* return okay */
                return true;
            }
            dlg.Dispose();
            return false;
        }

        /// <summary>
        /// Skipped in the designer. Fills the fixed orientation, plate and mapping-type items, then
        /// shows the mapping control's settings. LoadSettingsFromRecording replaces these lists and
        /// choices when a Recording exists.
        /// </summary>
        private void RecordMappingUI_Load( object sender, EventArgs e )
        {
            if ( this.DesignMode ) return;
            this.SuspendLayout();

            /* setup the pipette orientation combo */
            cbOrientation.Items.Add( DispensingOrientation.Vertical );
            cbOrientation.Items.Add( DispensingOrientation.Horizontal );

            /* setup plate comboboxes */
            LoadComboBoxWithSBSPlates( cbSourcePlate );
            LoadComboBoxWithChipDefs( cbTargetPlate );

            /* setup the recording type combobox
               0 = combination (sammple + reagent)
               1 = sample
               2 = reagent
            */
            cbMappingType.Items.Add( ReagentsAlias );
            cbMappingType.Items.Add( SamplesAlias );

            cbOrientation.SelectedItem = chipMappingUI.PipetteOrientation;
            cbTips.SelectedItem = chipMappingUI.Pipette;
            cbMappingType.SelectedItem = ReagentsAlias;
            chipMappingUI.State = ChipMappingUI.ControlState.Viewing;
            LoadSettingsFromRecording();
            this.ResumeLayout();
        }

        /// <summary>
        /// Checking starts a recording and disables the playback and dispensing groups, so plates,
        /// tips, type and playback can't change mid-recording. Unchecking re-enables them and stops
        /// recording. Starting counts as a modification; stopping does not.
        /// </summary>
        private void checkRecord_CheckedChanged( object sender, EventArgs e )
        {
            if ( checkRecord.Checked )
            {
                groupPlayback.Enabled = false;
                groupDispensing.Enabled = false;
                chipMappingUI.BeginRecording();
                isModified = true;
            }
            else
            {
                groupPlayback.Enabled = true;
                groupDispensing.Enabled = true;
                chipMappingUI.StopRecording();
            }
        }

        /// <summary>
        /// Only unchecks the toggle; checkRecord_CheckedChanged does the actual stop.
        /// </summary>
        private void buttonStopRecording_Click( object sender, EventArgs e )
        {
            checkRecord.Checked = false;
        }

        /// <summary>
        /// Applies a new source plate format. If steps already exist, the user is asked first,
        /// because SetSourcePlateType plus Reset discards them. LoadTips runs afterwards because
        /// the Any tip option depends on the 384_70 format.
        /// </summary>
        private void cbSourcePlate_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( loading )
                return;
            if ( cbSourcePlate.SelectedItem == null ) return;
            object c = cbSourcePlate.SelectedItem;
            if ( chipMappingUI.Recording.Steps.Count > 0 )
            {
                if ( MessageBox.Show( "Changing the plate type will clear all recorded data, do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                {
                    SetSourcePlateType( c );
                    chipMappingUI.Reset();
                }
            }
            else
            {
                SetSourcePlateType( c );
                chipMappingUI.Reset();
            }
            LoadTips( cbTips, cbSourcePlate );
            isModified = true;
        }

        /// <summary>
        /// The source list holds SBS formats, or chip definitions when a loaded recording's source
        /// is a chip.
        /// </summary>
        private void SetSourcePlateType( object item )
        {
            if ( item is DataModel.ChipDefinition )
                chipMappingUI.SetSourcePlateType( (DataModel.ChipDefinition)item );
            else
                chipMappingUI.SetSourcePlateType( (eContainerFormat)item );
        }

        /// <summary>
        /// A target chip whose mix method is AnyPair, or an SBS plate target, offers only the mix
        /// alias. Any other chip offers the reagent and sample aliases. With no target selected,
        /// the list is left empty.
        /// </summary>
        private void LoadDispensings()
        {
            cbMappingType.Items.Clear();
            object item = cbTargetPlate.SelectedItem;
            if ( item == null )
                return;
            DataModel.ChipDefinition def = item as DataModel.ChipDefinition;
            if ( def == null || def.Sample_Reagent_MixMethod == DataModel.ChipDefinition.eMixMethod.AnyPair )
            {
                cbMappingType.Items.Add( AnyAlias );
                return;
            }
            cbMappingType.Items.Add( ReagentsAlias );
            cbMappingType.Items.Add( SamplesAlias );
        }

        /// <summary>
        /// Rebuilds the tip list and keeps the previous choice when it is still offered. For
        /// example, with Any selected and the source switched from 384_70 to 96_200, Any is not
        /// re-added, Contains fails, and the selection falls to the last item, One.
        /// </summary>
        internal static void LoadTips( ComboBox cbTips, ComboBox cbSourcePlate )
        {
            object item = cbTips.SelectedItem;
            cbTips.Items.Clear();
            cbTips.Items.Add( DispensingPipette.Eight );
            cbTips.Items.Add( DispensingPipette.Six );
            cbTips.Items.Add( DispensingPipette.Four );
            cbTips.Items.Add( DispensingPipette.Three );
            cbTips.Items.Add( DispensingPipette.Two );
            cbTips.Items.Add( DispensingPipette.One );
            if ( cbSourcePlate.SelectedItem is eContainerFormat && (eContainerFormat)cbSourcePlate.SelectedItem == eContainerFormat.SBS384 )
                cbTips.Items.Add( DispensingPipette.Any );
            if ( item != null && cbTips.Items.Contains( item ) )
                cbTips.SelectedItem = item;
            if ( cbTips.SelectedItem == null )
                cbTips.SelectedIndex = cbTips.Items.Count - 1;
        }

        /// <summary>
        /// Same confirm-then-reset flow as the source plate. LoadDispensings then refreshes the
        /// mapping types, since the chip's mix method decides which types are offered.
        /// </summary>
        private void cbTargetPlate_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( loading )
                return;
            if ( cbTargetPlate.SelectedItem == null ) return;
            object t = cbTargetPlate.SelectedItem;
            if ( chipMappingUI.Recording.Steps.Count > 0 )
            {
                if ( MessageBox.Show( "Changing the plate type will clear all recorded data, do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                {
                    SetTargetPlateType( t );
                    chipMappingUI.Reset();
                }
            }
            else
            {
                SetTargetPlateType( t );
                chipMappingUI.Reset();
            }
            LoadDispensings();
            isModified = true;
        }

        /// <summary>
        /// The target list holds chip definitions, or SBS formats when a loaded recording's target
        /// is an SBS plate.
        /// </summary>
        private void SetTargetPlateType( object item )
        {
            if ( item is DataModel.ChipDefinition )
                chipMappingUI.SetTargetPlateType( (DataModel.ChipDefinition)item );
            else
                chipMappingUI.SetTargetPlateType( (eContainerFormat)item );
        }

        private void chipMappingUI_WellsMapped( object sender, WellMappingEventArgs e )
        {
        }

        /// <summary>
        /// Touches the mapping control only when the orientation actually differs. A change resets
        /// the mapping, after confirmation when steps exist.
        /// </summary>
        private void cbOrientation_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( loading )
                return;
            if ( cbOrientation.SelectedItem == null )
                return;
            DispensingOrientation orientation = (DispensingOrientation)cbOrientation.SelectedItem;
            if ( chipMappingUI.PipetteOrientation != orientation )
            {
                if ( chipMappingUI.Recording.Steps.Count > 0 )
                {
                    if ( MessageBox.Show( "Changing the pipette orientation will clear all recorded data, do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                    {
                        chipMappingUI.PipetteOrientation = (DispensingOrientation)cbOrientation.SelectedItem;
                        chipMappingUI.Reset();
                    }
                }
                else
                {
                    chipMappingUI.PipetteOrientation = (DispensingOrientation)cbOrientation.SelectedItem;
                    chipMappingUI.Reset();
                }
            }
            isModified = true;
        }

        /// <summary>
        /// Same pattern as orientation. A different tip count resets the mapping, after
        /// confirmation when recorded steps exist.
        /// </summary>
        private void cbTips_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( loading )
                return;
            if ( cbTips.SelectedItem == null ) return;
            DispensingPipette t = (DispensingPipette)cbTips.SelectedItem;
            if ( chipMappingUI.Pipette != t )
            {
                if ( chipMappingUI.Recording.Steps.Count > 0 )
                {
                    if ( MessageBox.Show( "Changing the number of pipette tips will clear all recorded data, do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                    {
                        chipMappingUI.Pipette = (DispensingPipette)cbTips.SelectedItem;
                        chipMappingUI.Reset();
                    }
                }
                else
                {
                    chipMappingUI.Pipette = (DispensingPipette)cbTips.SelectedItem;
                    chipMappingUI.Reset();
                }
            }
            isModified = true;
        }

        /// <summary>
        /// Handles the Reset button, per the designer wiring. Clears all mapped wells after
        /// confirmation, and only when steps exist.
        /// </summary>
        private void buttonDeleteLast_Click( object sender, EventArgs e )
        {
            if ( chipMappingUI.Recording != null && chipMappingUI.Recording.Steps.Count > 0 )
            {
                if ( MessageBox.Show( "Resetting will clear all of the current mapped wells.  Are you sure you want to reset?", "Reset?", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                {
                    chipMappingUI.Reset();
                    isModified = true;
                }
            }
        }

        private void button2_Click( object sender, EventArgs e )
        {
            chipMappingUI.ClearSelections();
        }

        /// <summary>
        /// A reset, and the confirmation before it, happen only when the derived type differs from
        /// the mapping control's current DispensingType.
        /// </summary>
        private void cbMappingType_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( loading )
                return;
            if ( cbMappingType.SelectedItem == null ) return;
            DispenseRecording.DispensingType type = ( (DispensingTypeAlias)cbMappingType.SelectedItem ).type;
            if ( chipMappingUI.DispensingType != type )
            {
                if ( chipMappingUI.Recording.Steps.Count > 0 )
                {
                    if ( MessageBox.Show( "Changing the dispensing type will clear all recorded data, do you wish to continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                    {
                        chipMappingUI.DispensingType = type;
                        chipMappingUI.Reset();
                    }
                }
                else
                {
                    chipMappingUI.DispensingType = type;
                    chipMappingUI.Reset();
                }
            }
            isModified = true;
        }

        /// <summary>
        /// Writes into the Recording on every keystroke and refreshes the mapping control's info.
        /// This also happens while loading, but then isModified is left unchanged.
        /// </summary>
        private void textDescription_TextChanged( object sender, EventArgs e )
        {
            chipMappingUI.Recording.Description = textDescription.Text;
            chipMappingUI.UpdateInfo();
            if ( !loading )
                isModified = true;
        }

        private void textName_TextChanged( object sender, EventArgs e )
        {
            chipMappingUI.Recording.Name = textName.Text;
            chipMappingUI.UpdateInfo();
            if ( !loading )
                isModified = true;
        }

        /// <summary>
        /// Passes the color through to the mapping control, so hosts can set it without reaching
        /// the inner control.
        /// </summary>
        public System.Drawing.Color UsedWellColor
        {
            get { return chipMappingUI.UsedWellColor; }
            set { chipMappingUI.UsedWellColor = value; }
        }

        private void buttonPrevious_Click( object sender, EventArgs e )
        {
            chipMappingUI.PlaybackGotoPrevious();
        }

        private void buttonFirst_Click( object sender, EventArgs e )
        {
            chipMappingUI.PlaybackGotoBeginning();
        }

        private void buttonLast_Click( object sender, EventArgs e )
        {
            chipMappingUI.PlaybackGotoEnd();
        }

        private void buttonNext_Click( object sender, EventArgs e )
        {
            chipMappingUI.PlaybackGotoNext();
        }

        /// <summary>
        /// Fully stops playback. A null Tag means the next play starts from the beginning. The
        /// button reverts to image 5, the green play icon.
        /// </summary>
        void StopPlayback()
        {
            timer1.Tag = null;
            timer1.Enabled = false;
            button1.Image = imageList1.Images[5];
            chipMappingUI.PlaybackReset();
        }

        private void buttonStop_Click( object sender, EventArgs e )
        {
            StopPlayback();
        }

        /// <summary>
        /// Toggles play and pause. Pausing disables the timer and sets Tag to a non-null marker, so
        /// the next play resumes from the current step. Playing with a null Tag, on the first play
        /// or after a stop, resets and rewinds first. Steps then advance every 500 ms, and the
        /// button shows image 3, the pause icon.
        /// </summary>
        private void button1_Click( object sender, EventArgs e )
        {
            if ( timer1.Enabled )
            {
                timer1.Enabled = false;
                timer1.Tag = new object();
                button1.Image = imageList1.Images[5];
            }
            else
            {
                if ( timer1.Tag == null )
                {
                    chipMappingUI.PlaybackReset();
                    chipMappingUI.PlaybackGotoBeginning();
                }
                timer1.Interval = 500;
                timer1.Enabled = true;
                button1.Image = imageList1.Images[3];
            }
        }

        /// <summary>
        /// Advances one step per tick. When PlaybackGotoNext returns false, playback stops and
        /// resets, clearing Tag.
        /// </summary>
        private void timer1_Tick( object sender, EventArgs e )
        {
            if ( !chipMappingUI.PlaybackGotoNext() )
                StopPlayback();
        }
    }
}
