/*
 * Lets a user map wells of a source plate widget onto wells of a target plate widget with a
 * multi-tip pipette. The result is kept in a table from each target well to its source well. A
 * click on either plate expands the clicked well into one well per tip, spaced by the pipette
 * distance. In editing state, a target click pairs the two selections in order, records a step in
 * the DispenseRecording and raises WellsMapped. RefreshMappingList repaints the list and both
 * plates from the table, and StopRecording writes the table back into the recording as well maps.
 * Loading a recording rebuilds the table by replaying its steps, while the replay buttons and
 * timer only show steps without changing the table.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Summary description for ChipMappingUI.
    /// </summary>
    public class ChipMappingUI : System.Windows.Forms.UserControl
    {
        #region Public
        /// <summary>
        /// Read only when the control loads, so changing it afterwards does not collapse or expand
        /// the title panel.
        /// </summary>
        bool showTitlePanel = true;
        /// <summary>
        /// Colour given to every well that takes part in a mapping; RefreshMappingList applies it
        /// after painting all wells of both plates white.
        /// </summary>
        System.Drawing.Color usedWellColor = Color.LightGray;
        /// <summary>
        /// In Editing, target clicks create mappings and record steps; in Viewing, clicks only show
        /// existing mappings. Setting the State property to Editing rebuilds the table and drops
        /// all mappings, whereas BeginRecording sets this field directly and keeps them.
        /// </summary>
        ControlState state = ControlState.Viewing;
        /// <summary>
        /// Wells currently covered by the pipette tips on each plate. MapSelectedSourceToTarget
        /// pairs them by position, so entry i of selectionSource goes with entry i of
        /// selectionTarget.
        /// </summary>
        WellContainer		selectionSource = new WellContainer("selectionSource");
        WellContainer		selectionTarget = new WellContainer("selectionTarget");
        /// <summary>
        /// Wells a tip may land on, filled by CreateHashTable. Source hits are every source well;
        /// target hits depend on the dispensing type and the target layout.
        /// </summary>
        WellContainer		validSourceHits = new WellContainer("validSourceHits");
        WellContainer		validTargetHits = new WellContainer("validTargetHits");
        /// <summary>
        /// Keys are every valid target UIWell, values the mapped source UIWell or null. Unmapped
        /// targets stay as keys with null values, so loops over the table still see them.
        /// </summary>
        private System.Collections.Hashtable hashWellMapping;
        DispensingOrientation pipetteorientation = DispensingOrientation.Vertical;
        float pipetteDistance = 9f;
        /// <summary>
        /// The single clicked or replayed well on each plate, drawn as selected. It is the first
        /// tip of the expansion and the well recorded as the step's anchor.
        /// </summary>
        private UIWell sourceHitWell = null;
        private UIWell targetHitWell = null;
        DispenseRecording recording = new DispenseRecording();
        DispenseRecording.DispensingType dispensingType;
        /// <summary>
        /// Starts at the enum's zero value; PipetteTips gives 1 tip for any value it does not list.
        /// </summary>
        DispensingPipette pipette=0;
       

        /// <summary>
        /// Step last shown by PlayRecordedStep. Null means playback stands before the first step,
        /// and next and previous then jump to the first step.
        /// </summary>
        DispenseStep currentstep = null;


        public enum ControlState
        {
            Editing,
            Viewing,
            Recording = Editing
        }
       
        /// <summary>
        /// Constructor
        /// </summary>
        public ChipMappingUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While false, SetMappingListSelection only clears the list selection. PlayRecording turns
        /// it off during a bulk replay, so the list is not searched once per step.
        /// </summary>
        private bool bSendMappingListMessages = true;

        #endregion
        #region Private
        #region Windows Form Designer generated code
        private MicroplateWidget microPlateTop;
        private MicroplateWidget microPlateBottom;
        private System.Windows.Forms.Label labelMicroplateTop;
        private System.Windows.Forms.Label labelMicroplateBottom;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListView listMapping;
        private System.Windows.Forms.ColumnHeader colTarget;
        private System.Windows.Forms.ColumnHeader colSource;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private System.Windows.Forms.Label labelRecordingName;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private GroupBox groupBox1;
		/// <summary>
		/// Set while code changes the list selection, so listMapping_ItemSelectionChanged ignores
		/// the events this raises instead of reselecting wells.
		/// </summary>
		private bool bUpdatingListSelection = false;
        private SplitContainer splitContainer7;
        private Timer timer1;
        private Label textDescription;
        private Button buttonFirst;
        private Button buttonPrevious;
        private Button buttonStop;
        private Button buttonLast;
        private Button buttonNext;
        private Button buttonPlay;
        private ImageList imageList1;
        private TableLayoutPanel tableLayoutPanel1;
        
        private void ChipMappingUI_Load(object sender, System.EventArgs e)
        {
            // Panel1 of splitContainer6 holds the name, description and replay buttons.
            if (this.ShowTitlePanel)
            {
                splitContainer6.Panel1Collapsed = false;
            }
            else
            {
                splitContainer6.Panel1Collapsed = true;
            }
            if (hashWellMapping == null)
            {
                New();
            }
        }
        /// <summary>
        /// Create our mapping list
        /// </summary>
        private void CreateHashTable()
        {
            // Rebuilds the table, the list rows and both valid-hit sets from the plates now loaded
            // in the widgets, dropping every existing mapping. The widgets must therefore hold the
            // right plate types before this runs. The result is empty until RefreshMappingList or
            // a replay fills it.
            hashWellMapping = new System.Collections.Hashtable();
            this.listMapping.Items.Clear();
            validTargetHits.Wells.Clear();
            validSourceHits.Wells.Clear();


            WellContainer validtargetcontainer = null; 
            if (dispensingType == DispenseRecording.DispensingType.Reagents)
                validtargetcontainer = microPlateBottom.Plate.GetWellContainer("Reagents");
            else if (dispensingType == DispenseRecording.DispensingType.Samples)
                validtargetcontainer = microPlateBottom.Plate.GetWellContainer("Samples");
            else
            {
                // For other dispensing types, a chip layout whose ID equals DID48_WELLLAYOUT_V1
                // (any case) limits targets to its Samples container. Any other layout, or no chip
                // definition, allows every target well.
                if (recording.TargetPlateDefinition != null)
                {
                    if (recording.TargetPlateDefinition.SampleReagentWellLayoutID.ToUpper() == "DID48_WELLLAYOUT_V1")
                    {
                        validtargetcontainer = microPlateBottom.Plate.GetWellContainer("Samples");
                    }
                    else
                    {
                        validtargetcontainer = microPlateBottom.Plate.AllWellsContainer;
                    }
                }
                else
                {
                    validtargetcontainer = microPlateBottom.Plate.AllWellsContainer;
                }

            }


            // A missing named container returns before any rows or source hits are added. Both
            // valid sets then stay empty, so every click is rejected.
            if (validtargetcontainer == null)
            {
                return;
            }


            int i;

            for (i=0;i< validtargetcontainer.Wells.Count; i++)
            {
                UIWell well = (UIWell)validtargetcontainer.Wells[i];

                // Storing null keeps each valid target as a key, so an unmapped target reads back
                // as null.
                hashWellMapping[well] = null;
                validTargetHits.Wells.Add(well);
                ListViewItem viewitem = new ListViewItem();
                viewitem.Tag = well;
                // For a plate whose text is "48.18", the row text adds the row and a remapped
                // column, each as two digits. For example, Index 7, RowNumericIndex 2 and
                // ColumnIndex 19 give "7 (02.04)". Columns other than 4, 5, 6, 19, 20 and 21 keep
                // their own number.
                if (microPlateBottom.Plate.ToString() == "48.18")
                {
                    int pos_col = well.ColumnIndex;
                    switch (well.ColumnIndex)
                    {
                        case 4:
                            pos_col = 1;
                            break;
                        case 5:
                            pos_col = 2;
                            break;
                        case 6:
                            pos_col = 3;
                            break;
                        case 19:
                            pos_col = 4;
                            break;
                        case 20:
                            pos_col = 5;
                            break;
                        case 21:
                            pos_col = 6;
                            break;

                        default:
                            break;
                    }
                    viewitem.Text = (well.Index) + " (" + ((well.RowNumericIndex)).ToString("00") + "."  + pos_col.ToString("00") + ")";
                }
                else
                {
                    viewitem.Text = (well.Index).ToString();
                }

                // RefreshMappingList writes the source well into SubItems[1], so every row needs
                // this empty second cell.
                ListViewItem.ListViewSubItem subitem2 = new ListViewItem.ListViewSubItem();
                viewitem.SubItems.Add(subitem2);

                this.listMapping.Items.Add(viewitem);
            }

            // Source wells are not filtered: every well of the source plate is a valid tip
            // position.
            WellContainer validsourcecontainer = microPlateTop.Plate.AllWellsContainer;

            if (validsourcecontainer == null)
            {
                return;
            }

            for (i = 0; i < validsourcecontainer.Wells.Count; i++)
            {
                UIWell well = (UIWell)validsourcecontainer.Wells[i];
                validSourceHits.Wells.Add(well);

            }
        }



        public bool ShowTitlePanel
        {
            get { return showTitlePanel; }
            set { showTitlePanel = value; }
        }
        public System.Drawing.Color UsedWellColor
        {
            get { return usedWellColor; }
            set { usedWellColor = value; }
        }
        public ControlState State
        {
            get { return state; }
            set 
            {
                state = value;
                // Entering Editing through this property starts from an empty table;
                // BeginRecording is the way to keep current mappings.
                if (state == ControlState.Editing)
                {
                    CreateHashTable();
                }
            }

        }
	
        /// <summary>
        /// A chip-definition source loads its rendering definition, and the result is whatever the
        /// widget load returns. A plain plate format only sets the widget format and returns true.
        /// Unknown or unlisted formats return false and leave the widget as it was.
        /// </summary>
        private bool SetSourceWidgetPlateTypeFromRecording()
        {
            if (recording.SourcePlateContainerType == eContainerType.ChipDefinition)
            {
                microPlateTop.PlateFormat = MicroplateFormatTypes.ChipFormat;
                return microPlateTop.LoadPlateFromChipDefinition(recording.SourcePlateDefinition);
            }
            else
            {
                switch (recording.SourcePlateContainerFormat)
                {
                    case eContainerFormat.DID96:
                        microPlateTop.PlateFormat = MicroplateFormatTypes.DID96;
                        break;
                    case eContainerFormat.SBS96:
                        microPlateTop.PlateFormat = MicroplateFormatTypes.D96;
                        break;
                    case eContainerFormat.SBS384:
                        microPlateTop.PlateFormat = MicroplateFormatTypes.SBS384;
                        break;
                    case eContainerFormat.D48:
                        microPlateTop.PlateFormat = MicroplateFormatTypes.D48;
                        break;
                    case eContainerFormat.Unknown:
                    default:
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Mirrors the source version for the bottom widget, reading the recording's target fields.
        /// </summary>
        private bool SetTargetWidgetPlateTypeFromRecording()
        {
            if (recording.TargetPlateContainerType == eContainerType.ChipDefinition)
            {
                microPlateBottom.PlateFormat = MicroplateFormatTypes.ChipFormat;
                return microPlateBottom.LoadPlateFromChipDefinition(recording.TargetPlateDefinition);
            }
            else
            {
                switch (recording.TargetPlateContainerFormat)
                {
                    case eContainerFormat.DID96:
                        microPlateBottom.PlateFormat = MicroplateFormatTypes.DID96;
                        break;
                    case eContainerFormat.SBS96:
                        microPlateBottom.PlateFormat = MicroplateFormatTypes.D96;
                        break;
                    case eContainerFormat.SBS384:
                        microPlateBottom.PlateFormat = MicroplateFormatTypes.SBS384;
                        break;
                    case eContainerFormat.D48:
                        microPlateBottom.PlateFormat = MicroplateFormatTypes.D48;
                        break;
                    case eContainerFormat.Unknown:
                    default:
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The recording is updated before the widget, so the recording keeps the new plate even if
        /// the widget fails to load it. A null definition or rendering returns false with the
        /// recording untouched. The table and valid hits are not rebuilt here; Reset, New,
        /// LoadRecording or setting State to Editing rebuild them.
        /// </summary>
        public bool SetSourcePlateType(ChipDefinition chipDef )
        {
            if (chipDef == null)
                return false;
            ChipUIRenderingDefinition renderingdef = chipDef.GenerateRenderingDefinition();
            if (renderingdef == null)
                return false;
            recording.SourcePlateContainerFormat = renderingdef.format;
            recording.SourcePlateContainerType = eContainerType.ChipDefinition;
            recording.SourcePlateDefinition = renderingdef;
            return SetSourceWidgetPlateTypeFromRecording();
        }
        /// <summary>
        /// Clearing the definition makes the widget path use the format switch instead of a chip
        /// load.
        /// </summary>
        public bool SetSourcePlateType(eContainerFormat format)
        {
            recording.SourcePlateContainerFormat = format;
            recording.SourcePlateContainerType = eContainerType.PlateFormat;
            recording.SourcePlateDefinition = null;
            return SetSourceWidgetPlateTypeFromRecording();
        }
        public bool SetTargetPlateType(eContainerFormat format)
        {
            recording.TargetPlateContainerFormat = format;
            recording.TargetPlateContainerType = eContainerType.PlateFormat;
            recording.TargetPlateDefinition = null;
            return SetTargetWidgetPlateTypeFromRecording();
        }
        public bool SetTargetPlateType(ChipDefinition chipDef)
        {
            if (chipDef == null)
                return false;
            ChipUIRenderingDefinition renderingdef = chipDef.GenerateRenderingDefinition();
            if (renderingdef == null)
                return false;
            recording.TargetPlateContainerFormat = renderingdef.format;
            recording.TargetPlateContainerType = eContainerType.ChipDefinition;
            recording.TargetPlateDefinition = renderingdef;
            return SetTargetWidgetPlateTypeFromRecording();
        }


        public DispenseRecording.DispensingType DispensingType
        {
            get { return dispensingType; }
            set { dispensingType = value; }
        }
        public event WellMappingEventHandler WellsMapped;
        public delegate void WellMappingEventHandler(object sender, WellMappingEventArgs e);
        /// <summary>
        /// Only the two anchor wells are passed, not every tip well. Handlers receive spacing,
        /// orientation and pipette alongside them.
        /// </summary>
        public virtual void OnWellsMapped(UIWell sourceWell, UIWell targetWell, bool bOverride)
        {

            WellMappingEventArgs args = new WellMappingEventArgs();
            args.sourceWell = sourceWell;
            args.targetWell = targetWell;
            args.spacing = this.PipetteDistance;
            args.orientation = this.PipetteOrientation;
            args.pipette = this.Pipette;
            args.overrideMapping = bOverride;
            if (WellsMapped != null)
                WellsMapped(this, args);
        }

        public DispensingOrientation PipetteOrientation
        {
            get { return pipetteorientation; }
            set { pipetteorientation = value; }
        }
        public DispensingPipette Pipette
        {
            get { return pipette; }
            set { pipette = value;
            }
        }
        public float PipetteDistance
        {
            get
            {
                // Derived from the pipette alone: 4.5 for Standard16 and 9 for every other
                // pipette.
                float distance = 9f;
                if (pipette == DispensingPipette.Standard16)
                    distance = 4.5f;
                return distance;
            }
            set
            {
                pipetteDistance = value;
            }
        }
        public int PipetteTips
        {
            get
            {
                // One tip per listed pipette size, for example Standard8 gives 8; values not
                // listed count as a single tip.
                int tips = 1;

                switch (pipette)
                {
                    
                    case DispensingPipette.Standard16:
                        tips = 16;
                        break;
                    case DispensingPipette.Standard8:
                        tips=8;
                        break;
                    case DispensingPipette.Standard6:
                        tips=6;
                        break;
                    case DispensingPipette.Standard4:
                        tips=4;
                        break;
                    case DispensingPipette.Standard3:
                        tips=3;
                        break;
                    case DispensingPipette.Standard2:
                        tips=2;
                        break;
                }
                return tips;
            }
        }


 
        #region Plate wells images

        public Bitmap GetCompositePlateBitmap()
        {
            return this.GetCompositePlateBitmap(microPlateTop.Width);
        }
        /// <summary>
        /// Stacks the source image above the target image, using the wider width and the summed
        /// height. For example, 300×200 over 320×180 gives 320×380. Returns null if either plate
        /// fails to render.
        /// </summary>
        public Bitmap GetCompositePlateBitmap(int width)
        {
            Bitmap bitmapTop = microPlateTop.GetBitmap(width);
            if (bitmapTop == null)
                return null;
            Bitmap bitmapBottom = microPlateBottom.GetBitmap(width);
            if (bitmapBottom == null)
                return null;

            int maxWidth = bitmapTop.Width;

            if (bitmapBottom.Width > bitmapTop.Width)
                maxWidth = bitmapBottom.Width;
            
            Bitmap bitmapComposite = new Bitmap(maxWidth, bitmapTop.Height + bitmapBottom.Height);
            using (Graphics g = Graphics.FromImage(bitmapComposite))
            {
                g.DrawImage(bitmapTop, new Point(0, 0));
                g.DrawImage(bitmapBottom, new Point(0, bitmapTop.Height));
            }
            bitmapTop.Dispose();
            bitmapBottom.Dispose();

            return bitmapComposite;

        }
        public Bitmap GetSourcePlateBitmap(int width)
        {
            return microPlateTop.GetBitmap(width);

        }
        public Bitmap GetSourcePlateBitmap()
        {
            return this.GetSourcePlateBitmap(microPlateTop.Width);
        }
        public Bitmap GetTargetPlateBitmap(int width)
        {
            return microPlateBottom.GetBitmap(width);
        }
        public Bitmap GetTargetPlateBitmap()
        {
            return GetTargetPlateBitmap(microPlateBottom.Width);
        }
        #endregion Plate wells images
        public void UpdateInfo()
        {
            // Reads the name and description from the recording and the plate texts from the
            // widgets, so plate types must be applied first.
            labelRecordingName.Text = "Dispensing Map : " + recording.Name;
            textDescription.Text = recording.Description;
            
            this.labelMicroplateBottom.Text = "Target Plate : " + this.microPlateBottom.Plate.ToString();
            this.labelMicroplateTop.Text = "Source Plate : " + this.microPlateTop.Plate.ToString();
        }
        /// <summary>
        /// Unhighlights the wells held in both selections but leaves them in the containers;
        /// callers that need empty selections clear them afterwards.
        /// </summary>
        public void ClearSelections()
        {
            this.SelectTargetHitWell(null);
            this.SelectSourceHitWell(null);
            this.SelectSourceWells(false);
            this.SelectTargetWells(false);

        }
        /// <summary>
        /// The widget calls take the plate types of a fresh recording, and their results are
        /// ignored.
        /// </summary>
        public void New()
        {
            recording = new DispenseRecording();
            this.SetSourceWidgetPlateTypeFromRecording();
            this.SetTargetWidgetPlateTypeFromRecording();
            this.Reset();
        }
        public void Reset()
        {
            // Selections are unhighlighted while the containers still hold them. CreateHashTable
            // then drops the mappings and RefreshMappingList repaints both plates white.
            ClearSelections();

            if (recording != null)
            {
                recording.Reset();
            }
            this.UpdateInfo();
            CreateHashTable();
            RefreshMappingList();

            this.Refresh();
        }
        #region Well Hit testing
        /// <summary>
        /// Compares by reference, scanning the whole valid set for each call.
        /// </summary>
        public bool IsValidTargetHit(UIWell well)
        {
            for (int i = 0; i < validTargetHits.Wells.Count; i++)
            {
                if ((UIWell)validTargetHits.Wells[i] == well)
                    return true;

            }
            return false;
        }
        public bool IsValidSourceHit(UIWell well)
        {
            
            for (int i = 0; i < validSourceHits.Wells.Count; i++)
            {
                if ((UIWell)validSourceHits.Wells[i] == well)
                    return true;

            }
            return false;
        }
        #endregion Well Hit testing
        /// <summary>
        /// Selects every row whose tagged target well is in selectionTarget. The guard flag stops
        /// the selection handler from treating these changes as user picks.
        /// </summary>
        private void SetMappingListSelection()
        {
            bUpdatingListSelection = true;
            listMapping.SelectedIndices.Clear();
            if (bSendMappingListMessages)
            {
				int i,j;
				for (i = 0; i < selectionTarget.Wells.Count; i++)
				{
					UIWell twell = (UIWell)selectionTarget.Wells[i];

					for (j = 0; j < listMapping.Items.Count; j++)
					{
						if ((UIWell)listMapping.Items[j].Tag == twell)
							listMapping.SelectedIndices.Add(j);
					}
				}
            }
            bUpdatingListSelection = false;
        }
        private void RefreshMappingList()
        {
            // Any exception ends the update with no error reported.
            try
            {
                // Walks the rows rather than the table, so only targets that have a row are shown.
                // Used wells are collected, then both whole plates are whitened and the used wells
                // recoloured.
                this.microPlateBottom.SetWellsColor(validTargetHits, Color.White);
                this.microPlateTop.SetWellsColor(validSourceHits, Color.White);
                WellContainer usedTargets = new WellContainer("UsedTarget");
                WellContainer usedSources = new WellContainer("UsedSource");

                for (int i = 0; i < listMapping.Items.Count; i++)
                {
                    ListViewItem item = listMapping.Items[i];

                    if (item != null)
                    {
                        UIWell targetwell = (UIWell)item.Tag;
                        if (targetwell != null)
                        {
                            // Reads the source for this row's target from the table, so the list
                            // always reflects the table rather than the recording.
                            UIWell sourceWell = (UIWell)hashWellMapping[targetwell];
                            ListViewItem.ListViewSubItem subItem = item.SubItems[1];
                            if (subItem != null)
                            {
                                subItem.Tag = sourceWell;

                                if (sourceWell != null)
                                    subItem.Text = sourceWell.ToString();
                                else
                                    subItem.Text = ("");


                                if (sourceWell != null)
                                {
                                    usedTargets.Wells.Add((UIWell)targetwell);
                                    usedSources.Wells.Add((UIWell)sourceWell);
                                }
                            }
                        }
                    }

                }
                microPlateBottom.SetWellsColor(microPlateBottom.Plate.AllWellsContainer, Color.White);
                microPlateTop.SetWellsColor(microPlateTop.Plate.AllWellsContainer, Color.White);
                microPlateBottom.SetWellsColor(usedTargets, UsedWellColor);
                microPlateTop.SetWellsColor(usedSources, UsedWellColor);

            }
            catch
            {
            }

        }


        bool MapSelectedSourceToTarget(bool bOverride)
        {
            // Pairing needs equal counts on both plates and both anchors set; otherwise nothing
            // changes and false is returned.
            if (selectionSource.Wells.Count != selectionTarget.Wells.Count)
                return false;
            if (targetHitWell == null || sourceHitWell == null)
                return false;


            int i;

            // Override first frees any target whose current source is among the selected sources,
            // so a source moves instead of feeding two targets. For example, with sources A1 and
            // B1 mapped to T1 and T2, override mapping onto T5 and T6 sets T1 and T2 to null.
            // Without override, T1 and T2 keep their sources.
            if (bOverride)
            {
                for (i = 0; i < this.validTargetHits.Wells.Count; i++)
                {
                    UIWell well = (UIWell)validTargetHits.Wells[i];
                    if (well != null)
                    {
                        UIWell val = (UIWell)hashWellMapping[well];
                        if (val != null)
                        {
                            int j;
                            UIWell sel;
                            for (j = 0; j < selectionSource.Wells.Count; j++)
                            {
                                sel = (UIWell)selectionSource.Wells[j];
                                if (sel != null && sel==val)
                                {
                                    hashWellMapping[well] = null;
                                }
                            }


                        }
                    }


                }
            }
	        // Entry i of the source selection maps to entry i of the target selection;
	        // HitSourceWells and HitTargetWells both add wells in tip order.
	        for (i=0; i<selectionSource.Wells.Count; i++)
	        {
		        UIWell sourcewell = (UIWell) this.selectionSource.Wells[i];
		        UIWell targetwell = (UIWell) selectionTarget.Wells[i];

                this.hashWellMapping[targetwell] = sourcewell;
	        }

            this.RefreshMappingList();



            // Only Editing raises the event and records a step. Replays run in Viewing, so
            // replayed steps are not recorded again.
            if (state == ControlState.Editing)
            {
                this.OnWellsMapped(sourceHitWell, targetHitWell,bOverride);
                RecordStep(targetHitWell, sourceHitWell, bOverride);
            }
			return true;
        }
        /// <summary>
        /// The recording keeps the anchor wells, and the step's HitWells list is replaced by every
        /// selected source tip well.
        /// </summary>
        void RecordStep( UIWell target, UIWell source, bool bOverride)
        {
            if (target == null || source == null)
                return;

            if (recording != null)
            {
                DispenseStep stp = recording.RecordStep(target.Well, source.Well,bOverride);
                if (stp != null)
                {
                    stp.HitWells.Clear();
                    for (int i = 0; i < selectionSource.Wells.Count; i++)
                    {
                        UIWell sw = (UIWell)selectionSource.Wells[i];
                        if (sw != null)
                        {
                            stp.HitWells.Add(sw.Well);
                        }
                    }

                }
            }
        }
		
        /// <summary>
        /// Undraws the target anchor but keeps targetHitWell set, so a later SelectTargetHitWell
        /// undraws it again before replacing it.
        /// </summary>
        void DeselectTargetHitWell()
        {
            if (targetHitWell != null)
            {
                WellContainer hitwell = new WellContainer("temp");
                hitwell.Wells.Add(targetHitWell);
                this.microPlateBottom.SetSelectedWells(hitwell,false);
			}
		}
		/// <summary>
		/// The widget takes containers, so each call wraps the well in a temporary one. Passing
		/// null just undraws the old anchor.
		/// </summary>
		void SelectTargetHitWell(UIWell hitWell)
		{
            if (targetHitWell != null)
            {
                WellContainer hitwell = new WellContainer("temp");
                hitwell.Wells.Add(targetHitWell);
                this.microPlateBottom.SetSelectedWells(hitwell,false);
            }
            targetHitWell = hitWell;

            if (targetHitWell != null)
            {
                WellContainer hitwell1 = new WellContainer("temp");
                hitwell1.Wells.Add(targetHitWell);
                this.microPlateBottom.SetSelectedWells(hitwell1, true);
            }
		}
		void DeselectSourceHitWell()
		{
			if (sourceHitWell != null)
			{
				WellContainer hitwell = new WellContainer("temp");
				hitwell.Wells.Add(sourceHitWell);
				this.microPlateTop.SetSelectedWells(hitwell ,false);
			}
		}
		/// <summary>
		/// Same as SelectTargetHitWell, on the top widget and sourceHitWell.
		/// </summary>
		void SelectSourceHitWell(UIWell hitWell)
		{
			if (sourceHitWell != null)
			{
				WellContainer hitwell = new WellContainer("temp");
				hitwell.Wells.Add(sourceHitWell);
				this.microPlateTop.SetSelectedWells(hitwell ,false);
			}
			sourceHitWell = hitWell;

            if (sourceHitWell != null)
            {
                WellContainer hitwell1 = new WellContainer("temp");
                hitwell1.Wells.Add(sourceHitWell);
                this.microPlateTop.SetSelectedWells(hitwell1, true);
            }
		}

		/// <summary>
		/// Acts on whatever selectionSource holds now. Callers turn the highlight off before
		/// clearing the container, or the old wells would stay highlighted.
		/// </summary>
		void SelectSourceWells(bool bSelect)
		{
			this.microPlateTop.SetShowLabels(this.selectionSource, bSelect);
			this.microPlateTop.SetHighlightedWells(this.selectionSource, bSelect);		
		}

        void GraySelectedWells()
        { 
        
        }




		void SelectTargetWells(bool bSelect)
		{
			this.microPlateBottom.SetShowLabels(this.selectionTarget, bSelect);
			this.microPlateBottom.SetHighlightedWells(this.selectionTarget, bSelect);		
		}


		/// <summary>
		/// Clears the old selection, then places tip i at i × PipetteDistance from the anchor, down
		/// for vertical and right for horizontal. For example, Standard8 vertical places tips at
		/// offsets 0, 9, … 63. Any invalid well aborts the expansion. A tip that finds no well is
		/// skipped, and the count check then fails. Returns true only if every tip lands on a valid
		/// well; on failure the selection is empty.
		/// </summary>
		bool HitSourceWells(UIWell hitWell, bool bPerformMap)
		{
			int i;

			this.SelectSourceWells(false);
			selectionSource.Wells.Clear();
			if (hitWell == null)
				return false;
			bool bErr = true;

            // The recording decides whether the anchor is still free. If it refuses, nothing is
            // selected.
            if (recording.IsValidSourceHit(hitWell.Well) == false)
            {
                this.microPlateTop.ShowMessage("Source well is already mapped\nby another hit", Color.Tomato, 1000);
                return false;

            }
			for (i=0; i<this.PipetteTips; i++)
			{
				float offset = i * this.PipetteDistance;

				PointF delta = new PointF(0,offset);
				if (this.PipetteOrientation == DispensingOrientation.Horizontal)
					delta = new PointF(offset,0);

				UIWell newhitWell = this.microPlateTop.Plate.HitWellFromWell(hitWell, delta);
				

				if (newhitWell != null)
				{
					if (IsValidSourceHit(newhitWell))
					{
						selectionSource.Wells.Add(newhitWell);
					}
					else
					{

						this.microPlateTop.ShowMessage("Invalid source well hit", Color.Tomato, 1000);
						this.SelectSourceWells(false);
						this.selectionSource.Wells.Clear();
						bErr = false;
						break;

					}
				}
			}
			if (this.selectionSource.Wells.Count != this.PipetteTips)
			{
				// bErr is already false after an invalid hit, so only one message is shown.
				if (bErr)
				{
					this.microPlateTop.ShowMessage("Pipette tips did not all hit wells", Color.Tomato, 1000);
					this.SelectSourceWells(false);
					this.selectionSource.Wells.Clear();
					bErr = false;
				}
			}
			// After a failure the container is empty, so this highlights nothing.
			this.SelectSourceWells(true);
			return bErr;
		}
		/// <summary>
		/// Expands the target anchor into tip wells like HitSourceWells, always stepping along the
		/// vertical offset. When bPerformMap is set, any covered target that already has a source
		/// rejects the whole selection, regardless of the override setting.
		/// </summary>
		bool HitTargetWells(UIWell hitWell, bool bPerformMap)
		{
			int i,j;

			this.SelectTargetWells(false);
			selectionTarget.Wells.Clear();
			if (hitWell == null)
				return false;
			bool bErr = true;

			for (i=0; i<this.PipetteTips; i++)
			{
				float offset = i * this.PipetteDistance;

				PointF delta = new PointF(0,offset);

				UIWell newhitWell = this.microPlateBottom.Plate.HitWellFromWell(hitWell, delta);

				if (newhitWell != null)
				{
					if (IsValidTargetHit(newhitWell))
					{
						selectionTarget.Wells.Add(newhitWell);
					}
					else
					{

						this.microPlateBottom.ShowMessage("Invalid target well hit", Color.Tomato, 1000);
						this.SelectTargetWells(false);
						this.selectionTarget.Wells.Clear();
						bErr = false;
						break;

					}
				}
			}

			if (this.selectionTarget.Wells.Count != this.PipetteTips)
			{
				if (bErr)
				{
					this.microPlateBottom.ShowMessage("Pipette tips did not all hit wells", Color.Tomato, 1000);
					this.SelectTargetWells(false);
					this.selectionTarget.Wells.Clear();
					bErr = false;
				}
			}

			if (bPerformMap)
			{


				for (j=0; j<selectionTarget.Wells.Count; j++)
				{
					UIWell targetwell = (UIWell) this.selectionTarget.Wells[j];

					// Searches the whole table once per tip well; a non-null value means the
					// target is taken.
					foreach (DictionaryEntry entry in this.hashWellMapping)
					{
						UIWell key = (UIWell)	entry.Key;
						UIWell val = (UIWell)	entry.Value;
						if (key == targetwell && val!=null)
						{
							this.microPlateBottom.ShowMessage("Well " + key.ToString() + " is currently mapped", Color.Tomato, 1000);
							this.SelectTargetWells(false);
							this.selectionTarget.Wells.Clear();
							bErr = false;

						}

					}
				}
			}

            this.SelectTargetWells(true);
			return bErr;
		}
        #endregion Well Hit testing

        #region Recording
        /// <summary>
        /// Returns the same object the control edits, so changes made through it affect the
        /// control.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording Recording
        {
            get { return recording; }
        }
        /// <summary>
        /// Copies the pipette settings into the recording and enters Editing without rebuilding the
        /// table. Existing mappings stay, and new steps are recorded on top of them.
        /// </summary>
        public bool BeginRecording()
        {
            recording.Pipette = Pipette;
            recording.MappingType = dispensingType;
            recording.PipetteOrientation = PipetteOrientation;
            recording.PipetteSpacing = PipetteDistance;
            state = ControlState.Editing;
            return true;
        }
        /// <summary>
        /// Finalize the mapping by creating a WellMapping list
        /// </summary>
        public bool StopRecording()
        {
            if (recording != null)
            {
                // WellMaps are rebuilt from the table, not from the steps, and follow Hashtable
                // enumeration order. Cleared targets (null values) are skipped.
                recording.WellMaps.Clear();

                 foreach (DictionaryEntry entry in this.hashWellMapping)
                {
                    UIWell key = (UIWell)	entry.Key;
                    UIWell val = (UIWell)	entry.Value;

                    if (key != null && val != null)
                    {
                        this.MapWell(key, val);
                    }
                }
            }
            state = ControlState.Viewing;
            return true;
        }

        /// <summary>
        /// Both wells must be non-null; StopRecording checks this before calling.
        /// </summary>
        void MapWell( UIWell target, UIWell source)
        {
            if (recording == null)
                return;
            WellMap wellmap = new WellMap(target.Well,source.Well);
            recording.WellMaps.Add(wellmap);
        }

        /// <summary>
        /// Reloads the current recording
        /// </summary>
        public void ReloadRecording()
        {
            // Replays the current recording from an empty table, so the table again matches its
            // steps.
            LoadRecording(this.recording);
        }





        public bool LoadRecordingFromFile(string strFile)
        {
            // Reset runs before the read, so a failed read returns false after the current
            // mappings are already cleared.
            Reset();

            DispenseRecording recordingtmp = DispenseRecording.ReadFromFile(strFile);

            if (recordingtmp == null)
                return false;

            LoadRecording(recordingtmp);


			return true;
        }
        public bool SaveRecordingToFile(string strFile)
        {
            if (recording == null)
                return false;
            return recording.SaveToFile(strFile);
        }
        public bool LoadRecording(DispenseRecording record)
        {
            // A null argument still replaces the current recording with null before false is
            // returned.
            ClearSelections();
            recording = record;

            if (recording == null)
                return false;

            Pipette = recording.Pipette;
            PipetteOrientation = recording.PipetteOrientation;
            PipetteDistance = recording.PipetteSpacing;
            this.dispensingType = recording.MappingType;
            textDescription.Text = recording.Description;
            labelRecordingName.Text = "Dispensing Map : " + recording.Name;
            // Plate types are applied before CreateHashTable, because valid wells come from the
            // plates loaded in the widgets. PlayRecording then refills the table by replaying
            // every step with a 50 ms pause.
            SetTargetWidgetPlateTypeFromRecording();
            SetSourceWidgetPlateTypeFromRecording();
            CreateHashTable();
            UpdateInfo();
            PlayRecording(true, 50);
            return true;


        }
        #endregion Recording
        #region Playback

        /// <summary>
        /// Clears anchors and both selections and sets currentstep to null, so the next step
        /// command starts from the first step.
        /// </summary>
        public void PlaybackReset()
        {
            this.ClearSelections();

            this.SelectTargetWells(false);
            this.selectionTarget.Wells.Clear();

            this.SelectSourceWells(false);
            this.selectionSource.Wells.Clear();

            this.SetMappingListSelection();
            currentstep = null;

        }
        public bool PlaybackGotoBeginning()
        {
            if (recording == null)
                return false;
            if (recording.Steps.Count == 0)
                return false;

            // Unlike PlaybackGotoEnd, this resets first. The step is shown without mapping, so the
            // table is unchanged.
            this.PlaybackReset();

            return this.PlayRecordedStep((DispenseStep)recording.Steps[0], false);
                
        }
        public bool PlaybackGotoEnd()
        {
            if (recording == null)
                return false;
            if (recording.Steps.Count == 0)
                return false;


            // Shows the last step directly, without resetting or changing the table.
            return this.PlayRecordedStep((DispenseStep)recording.Steps[recording.Steps.Count-1], false);
                
        }
        public bool PlaybackGotoNext()
        {
            if (recording == null)
                return false;
            if (recording.Steps.Count == 0)
                return false;
            if (currentstep == null)
                return this.PlaybackGotoBeginning();

            // Finds currentstep by reference and plays the next non-null step after it. It returns
            // false at the last step, which is how the timer knows to stop.
            bool bLooking=false;

            for(int i=0;i< recording.Steps.Count;i++)
            {
                DispenseStep stp = (DispenseStep)recording.Steps[i];
                if (stp != null)
                {
                    if (stp == currentstep)
                    {
                        bLooking=true;
                    }
                    else if( bLooking)
                    {
                        return this.PlayRecordedStep(stp,false);
                    }
                    
                }
            }
            return false;
        }
        public bool PlaybackGotoPrevious()
        {
            if (recording == null)
                return false;
            if (recording.Steps.Count == 0)
                return false;
            if (currentstep == null)
                return this.PlaybackGotoBeginning();

            // Remembers the step before currentstep. When currentstep is the first step, stpstored
            // is still null, so PlayRecordedStep returns false and nothing changes.
            DispenseStep stpstored=null;

            for(int i=0;i< recording.Steps.Count;i++)
            {
                DispenseStep stp = (DispenseStep)recording.Steps[i];
                if (stp != null)
                {
                    if (stp == currentstep)
                    {

                        return this.PlayRecordedStep(stpstored,false);
                    }
                    else 
                    {
                        stpstored = stp;
                    }
                    
                }
            }
            return false;
        }
        public bool PlaybackStop()
        {
            // Unlike StopPlayback, this leaves timer1.Tag and the play button image unchanged.
            timer1.Enabled = false;
            PlaybackReset();
            this.SetMappingListSelection();

			return true;

        }
		public bool PlayRecording(bool bPerformMap, int interval)
        {
            // Viewing is set before the null check, so the control leaves Editing even when there
            // is no recording. Replayed steps are therefore never recorded again.
            state = ControlState.Viewing;

            if (recording == null)
                return false;

			// With bPerformMap, the table is rebuilt synchronously from every step, and the call
			// returns only after about steps × interval milliseconds. For example, 40 steps at 50
			// ms take about 2 s. Otherwise the timer shows one step per tick from the first,
			// without touching the table.
			if (bPerformMap)
			{
                // Suppresses the per-step list search; the list selection is set once after the
                // loop.
                bSendMappingListMessages = false;


                Pipette = recording.Pipette;
                PipetteOrientation = recording.PipetteOrientation;
                PipetteDistance = recording.PipetteSpacing;

                CreateHashTable();
                RefreshMappingList();

                for (int i = 0; i < recording.Steps.Count; i++)
                {
                    DispenseStep stp = (DispenseStep)recording.Steps[i];
                    if (stp != null)
                    {
                        this.PlayRecordedStep(stp, true);
                        this.Refresh();
                        System.Threading.Thread.Sleep(interval);
                    }
                }

                ClearSelections();

                this.SelectTargetWells(false);
                this.SelectSourceWells(false);

                selectionTarget.Wells.Clear();
                selectionSource.Wells.Clear();

                this.SetMappingListSelection();
                bSendMappingListMessages = true;
			}
			else
			{
				this.PlaybackReset();
				this.PlaybackGotoBeginning();
				this.timer1.Interval = interval;
				this.timer1.Enabled = true;
			}

            return true;
        }

        private bool PlayRecordedStep(DispenseStep step, bool map)
        {
            if (step == null)
                return false;

            // Wells are looked up by row and column in the plates now loaded, so the recording
            // must match the loaded plate types. A step with no matching well returns false and
            // leaves currentstep unchanged.
            UIWell sourceWell = microPlateTop.Plate.GetWell(step.SourceWell.RowIndex, step.SourceWell.ColumnIndex);
            UIWell targetWell = microPlateBottom.Plate.GetWell(step.TargetWell.RowIndex, step.TargetWell.ColumnIndex);

            if (sourceWell == null)
                return false;
            if (targetWell == null)
                return false;
            
            
            SelectSourceHitWell(sourceWell);
            SelectTargetHitWell(targetWell);

            // The results of these expansions are ignored. A failed expansion leaves an empty
            // selection, and mapping then pairs nothing.
            HitSourceWells(sourceHitWell, map);
            HitTargetWells(targetHitWell, map);

            if (map)
                MapSelectedSourceToTarget(step.OverrideMapping);

            this.currentstep = step;
            SetMappingListSelection();
            return true;
        }

        #endregion Playback
        private void microPlateBottom_WellClicked(object sender, WellClickedEventArgs e)
        {
			// Undraws the source anchor; the source tip selection stays for the mapping below.
			DeselectSourceHitWell();

			SelectTargetHitWell(e.HitWell);

			if (this.targetHitWell == null )
				return;

			// In Viewing, only the clicked well and its own source are shown, not the whole
			// pipette, since the table lookup is per well.
			if (state == ControlState.Viewing)
			{

				this.SelectTargetWells(false);
				this.selectionTarget.Wells.Clear();
				this.SelectSourceWells(false);
				this.selectionSource.Wells.Clear();

                UIWell source = (UIWell)hashWellMapping[targetHitWell];


                if (source != null)
                {
                    selectionTarget.Wells.Add(targetHitWell);
                    this.SelectTargetWells(true);

                    selectionSource.Wells.Add(source);
                    this.SelectSourceWells(true);
                    this.SelectSourceHitWell(source);
                }
                else
                {
                    this.microPlateBottom.ShowMessage("Well not used", Color.Tomato, 1000);
                    
                }
                SetMappingListSelection();
			}
			else if (state == ControlState.Editing)
			{
				if (selectionSource.Wells.Count == 0)
					return;

				if (e.HitWell == null)
					return;

				// Override is the default. Ctrl alone turns it off, because ModifierKeys must
				// equal Keys.Control exactly, so Ctrl+Shift keeps override on.
				bool bOverride = true;
				
				if (Control.ModifierKeys == Keys.Control)
					bOverride = false;

				if (this.HitTargetWells(e.HitWell, true))
				{
					this.MapSelectedSourceToTarget(bOverride);
				}
                SetMappingListSelection();
			}

        }
		private void microPlateTop_WellClicked(object sender, WellClickedEventArgs e)
		{
			// Undraws the target anchor and target highlight before the new source click is
			// handled.
			DeselectTargetHitWell();

            this.SelectTargetWells(false);
			this.SelectSourceHitWell(e.HitWell);


			if (this.sourceHitWell == null )
				return;
			if (state == ControlState.Viewing)
			{
				this.SelectSourceWells(false);


				bool bFoundSource = false;

				// Shows the first step whose wells include the clicked well, using
				// StepContainsWell, without mapping. It then restores the clicked well as anchor
				// and selects the target mapped to it. If several targets map to it, the last one
				// enumerated stays selected.
				for (int i = 0; i < recording.Steps.Count; i++)
				{
					DispenseStep stp = (DispenseStep)recording.Steps[i];

					if (stp != null)
					{
						if (stp.StepContainsWell(this.sourceHitWell.Well))
						{
							bFoundSource=true;
							this.PlayRecordedStep(stp, false);
                            SelectSourceHitWell(e.HitWell);
                            foreach (DictionaryEntry entry in this.hashWellMapping)
                            {
                                UIWell key = (UIWell)entry.Key;
                                UIWell val = (UIWell)entry.Value;
                                if (val == e.HitWell)
                                {
                                    SelectTargetHitWell(key);
                                }
                            }
                            
							break;
						}
						
					}


				}

                // An unused well leaves nothing selected except the clicked well as source anchor.
                if (bFoundSource == false)
                {
                    this.microPlateTop.ShowMessage("Well not used", Color.Tomato, 1000);

                    this.SelectTargetWells(false);
                    this.SelectSourceWells(false);

                    this.selectionSource.Wells.Clear();
                    this.selectionTarget.Wells.Clear();
                    ClearSelections();
                    SelectSourceHitWell(e.HitWell);
                }
                SetMappingListSelection();
			}
			else if (state == ControlState.Editing)
			{
				if (e.HitWell == null)
					return;

				// The result is ignored. On failure the selection is empty, so a following target
				// click returns early.
				this.HitSourceWells(e.HitWell, true);
                SetMappingListSelection();
			}

		}
        /// <summary>
        /// Relies on the selection containers still holding the wells that ShowAllMappingsOnPlates
        /// added. SelectTargetWells(false) and SelectSourceWells(false) are what turn their
        /// highlight and labels off before the containers are emptied.
        /// </summary>
        public void ClearShowAllMappingsOnPlates()
        {
            SelectTargetWells(false);
            this.selectionTarget.Wells.Clear();

            SelectSourceWells(false);
            this.selectionSource.Wells.Clear();

            SelectSourceHitWell(null);
            SelectTargetHitWell(null);
            SetMappingListSelection();

            if (hashWellMapping == null)
                return;
            foreach (DictionaryEntry entry in this.hashWellMapping)
            {
                UIWell key = (UIWell)entry.Key;
                UIWell val = (UIWell)entry.Value;

                if (key != null && val != null)
                {
                    val.ShowTempLabel = false;
                }
            }
            this.Refresh();

        }


        /// <summary>
        /// Each mapped source well gets a temporary label with its target's Index; for example, a
        /// source mapped to target Index 12 shows "12". All mapped wells are also added to the
        /// selections so ClearShowAllMappingsOnPlates can unhighlight them. The flags are set on
        /// the wells directly, so the final Refresh is needed to show them.
        /// </summary>
        public void ShowAllMappingsOnPlates()
        {
            SelectTargetWells(false);
            this.selectionTarget.Wells.Clear();

            SelectSourceWells(false);
            this.selectionSource.Wells.Clear();

            SelectSourceHitWell(null);
            SelectTargetHitWell(null);
            SetMappingListSelection();

            if (hashWellMapping == null)
                return;
            foreach (DictionaryEntry entry in this.hashWellMapping)
            {
                UIWell key = (UIWell)entry.Key;
                UIWell val = (UIWell)entry.Value;

                if (key != null && val != null)
                {
                    val.ShowTempLabel = true;

                    val.TempLabel = key.Index.ToString();

                    val.Highlighted = true;
                    val.ShowLabel = true;

                    selectionSource.Wells.Add(val);

                    key.ShowIndexAsLabel = true;
                    key.Highlighted = true;
                    key.ShowLabel = true;
                    selectionTarget.Wells.Add(key);


                }
            }
            this.Refresh();

        }

		private void listMapping_ItemSelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
        {
            // Ignores an empty selection and changes made by SetMappingListSelection itself.
            if (this.listMapping.SelectedIndices.Count == 0)
				return;

			if (bUpdatingListSelection)
				return;


            int i;

            this.SelectTargetWells(false);
            this.selectionTarget.Wells.Clear();

            this.SelectSourceWells(false);
            this.selectionSource.Wells.Clear();

            // Rebuilds both selections from every selected row. The anchors end up on the last
            // selected row's wells, and a null item stops the loop midway.
            for (i=0; i< this.listMapping.SelectedItems.Count; i++)
			{
				ListViewItem item = this.listMapping.SelectedItems[i];

				if (item == null)
					return;

				if (item.Tag != null)
				{
					UIWell well = (UIWell)item.Tag;
					selectionTarget.Wells.Add(well);
					this.SelectTargetWells(true);

                    this.SelectTargetHitWell(well);

                    // An unmapped row adds no source, and SelectSourceHitWell(null) then clears
                    // the source anchor.
                    UIWell sourcewell = (UIWell)hashWellMapping[well];
                    if (sourcewell != null)
                    {
                        selectionSource.Wells.Add(sourcewell);
                    }
                    this.SelectSourceWells(true);
                    this.SelectSourceHitWell(sourcewell);
				}
			}

        }

        private void listMapping_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        #region Playback Timer

        private void timer1_Tick(object sender, EventArgs e)
        {
            // PlaybackGotoNext returns false after the last step, which ends timed playback.
            if (!this.PlaybackGotoNext())
            {
                StopPlayback();
            }
        }
        private void StopPlayback()
        {
            // A null Tag tells the next Play click to start again from the first step.
            timer1.Tag = null;
            timer1.Enabled = false;
            buttonPlay.Image = imageList1.Images[5]; // Play Icon
            PlaybackReset();
        }

        private void buttonPlay_Click_1(object sender, EventArgs e)
        {
            // A non-null Tag marks a pause, so resuming continues from currentstep. The interval
            // here is always 500 ms, whatever PlayRecording was given.
            if (timer1.Enabled == false)
            {
                if(timer1.Tag==null)
                {
                    PlaybackReset();
                    PlaybackGotoBeginning();
                }
                timer1.Interval = 500;
                timer1.Enabled = true;
                buttonPlay.Image = imageList1.Images[3]; //PAUSE Image
            }
            else
            {
                timer1.Enabled = false;
                timer1.Tag = new object();
                buttonPlay.Image = imageList1.Images[5]; // Play Icon
            }
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            StopPlayback();
        }

        private void buttonFirst_Click(object sender, EventArgs e)
        {
            PlaybackGotoBeginning();
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            PlaybackGotoPrevious();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            PlaybackGotoNext();
        }

        private void buttonLast_Click(object sender, EventArgs e)
        {
            PlaybackGotoEnd();
        }
        #endregion Playback Timer


       

        #region Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container owns the image list and timer, so disposing it releases them.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChipMappingUI));
            this.labelMicroplateTop = new System.Windows.Forms.Label();
            this.labelMicroplateBottom = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.listMapping = new System.Windows.Forms.ListView();
            this.colTarget = new System.Windows.Forms.ColumnHeader();
            this.colSource = new System.Windows.Forms.ColumnHeader();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this.splitContainer7 = new System.Windows.Forms.SplitContainer();
            this.textDescription = new System.Windows.Forms.Label();
            this.labelRecordingName = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonFirst = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonPrevious = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonLast = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPlay = new System.Windows.Forms.Button();
            this.microPlateTop = new Pelmemex.VelnoRia.UIControls.MicroplateWidget();
            this.microPlateBottom = new Pelmemex.VelnoRia.UIControls.MicroplateWidget();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            this.splitContainer7.Panel1.SuspendLayout();
            this.splitContainer7.Panel2.SuspendLayout();
            this.splitContainer7.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMicroplateTop
            // 
            this.labelMicroplateTop.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMicroplateTop.AutoSize = true;
            this.labelMicroplateTop.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelMicroplateTop.Location = new System.Drawing.Point(3, 0);
            this.labelMicroplateTop.Name = "labelMicroplateTop";
            this.labelMicroplateTop.Size = new System.Drawing.Size(55, 13);
            this.labelMicroplateTop.TabIndex = 2;
            this.labelMicroplateTop.Text = "Chip Type";
            // 
            // labelMicroplateBottom
            // 
            this.labelMicroplateBottom.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMicroplateBottom.AutoSize = true;
            this.labelMicroplateBottom.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelMicroplateBottom.Location = new System.Drawing.Point(3, 238);
            this.labelMicroplateBottom.Name = "labelMicroplateBottom";
            this.labelMicroplateBottom.Size = new System.Drawing.Size(55, 13);
            this.labelMicroplateBottom.TabIndex = 0;
            this.labelMicroplateBottom.Text = "Chip Type";
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label3.Location = new System.Drawing.Point(353, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Dispense Mapping";
            // 
            // listMapping
            // 
            this.listMapping.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTarget,
            this.colSource});
            this.listMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listMapping.FullRowSelect = true;
            this.listMapping.GridLines = true;
            this.listMapping.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listMapping.HideSelection = false;
            this.listMapping.Location = new System.Drawing.Point(353, 16);
            this.listMapping.Name = "listMapping";
            this.tableLayoutPanel1.SetRowSpan(this.listMapping, 3);
            this.listMapping.Size = new System.Drawing.Size(181, 457);
            this.listMapping.TabIndex = 0;
            this.listMapping.UseCompatibleStateImageBehavior = false;
            this.listMapping.View = System.Windows.Forms.View.Details;
            this.listMapping.SelectedIndexChanged += new System.EventHandler(this.listMapping_SelectedIndexChanged);
            this.listMapping.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listMapping_ItemSelectionChanged);
            // 
            // colTarget
            // 
            this.colTarget.Text = "Target Inlet";
            this.colTarget.Width = 80;
            // 
            // colSource
            // 
            this.colSource.Text = "Source Well";
            this.colSource.Width = 80;
            // 
            // splitContainer6
            // 
            this.splitContainer6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer6.Panel1
            // 
            this.splitContainer6.Panel1.Controls.Add(this.splitContainer7);
            // 
            // splitContainer6.Panel2
            // 
            this.splitContainer6.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer6.Size = new System.Drawing.Size(541, 544);
            this.splitContainer6.SplitterDistance = 60;
            this.splitContainer6.TabIndex = 4;
            // 
            // splitContainer7
            // 
            this.splitContainer7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer7.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer7.IsSplitterFixed = true;
            this.splitContainer7.Location = new System.Drawing.Point(0, 0);
            this.splitContainer7.Name = "splitContainer7";
            // 
            // splitContainer7.Panel1
            // 
            this.splitContainer7.Panel1.Controls.Add(this.textDescription);
            this.splitContainer7.Panel1.Controls.Add(this.labelRecordingName);
            // 
            // splitContainer7.Panel2
            // 
            this.splitContainer7.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer7.Size = new System.Drawing.Size(537, 56);
            this.splitContainer7.SplitterDistance = 361;
            this.splitContainer7.TabIndex = 3;
            // 
            // textDescription
            // 
            this.textDescription.AutoSize = true;
            this.textDescription.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textDescription.Location = new System.Drawing.Point(16, 24);
            this.textDescription.Name = "textDescription";
            this.textDescription.Size = new System.Drawing.Size(60, 13);
            this.textDescription.TabIndex = 2;
            this.textDescription.Text = "Description";
            // 
            // labelRecordingName
            // 
            this.labelRecordingName.AutoSize = true;
            this.labelRecordingName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRecordingName.Location = new System.Drawing.Point(8, 8);
            this.labelRecordingName.Margin = new System.Windows.Forms.Padding(0);
            this.labelRecordingName.Name = "labelRecordingName";
            this.labelRecordingName.Size = new System.Drawing.Size(45, 16);
            this.labelRecordingName.TabIndex = 0;
            this.labelRecordingName.Text = "Name";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonFirst);
            this.groupBox1.Controls.Add(this.buttonPrevious);
            this.groupBox1.Controls.Add(this.buttonStop);
            this.groupBox1.Controls.Add(this.buttonLast);
            this.groupBox1.Controls.Add(this.buttonNext);
            this.groupBox1.Controls.Add(this.buttonPlay);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(172, 56);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Replay Control";
            // 
            // buttonFirst
            // 
            this.buttonFirst.ImageIndex = 0;
            this.buttonFirst.ImageList = this.imageList1;
            this.buttonFirst.Location = new System.Drawing.Point(62, 24);
            this.buttonFirst.Name = "buttonFirst";
            this.buttonFirst.Size = new System.Drawing.Size(24, 24);
            this.buttonFirst.TabIndex = 12;
            this.buttonFirst.UseVisualStyleBackColor = true;
            this.buttonFirst.Click += new System.EventHandler(this.buttonFirst_Click);
            // 
            // imageList1
            // 
            for (int i = 0; i < 11; i++) this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("imageList1.Image" + i)));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "media_beginning.png");
            this.imageList1.Images.SetKeyName(1, "media_end.png");
            this.imageList1.Images.SetKeyName(2, "media_fast_forward.png");
            this.imageList1.Images.SetKeyName(3, "media_pause.png");
            this.imageList1.Images.SetKeyName(4, "media_play.png");
            this.imageList1.Images.SetKeyName(5, "media_play_green.png");
            this.imageList1.Images.SetKeyName(6, "media_rewind.png");
            this.imageList1.Images.SetKeyName(7, "media_step_back.png");
            this.imageList1.Images.SetKeyName(8, "media_step_forward.png");
            this.imageList1.Images.SetKeyName(9, "media_stop.png");
            this.imageList1.Images.SetKeyName(10, "media_stop_red.png");
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.ImageIndex = 7;
            this.buttonPrevious.ImageList = this.imageList1;
            this.buttonPrevious.Location = new System.Drawing.Point(86, 24);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(24, 24);
            this.buttonPrevious.TabIndex = 11;
            this.buttonPrevious.UseVisualStyleBackColor = true;
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.ImageIndex = 10;
            this.buttonStop.ImageList = this.imageList1;
            this.buttonStop.Location = new System.Drawing.Point(38, 24);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(24, 24);
            this.buttonStop.TabIndex = 10;
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonLast
            // 
            this.buttonLast.ImageIndex = 1;
            this.buttonLast.ImageList = this.imageList1;
            this.buttonLast.Location = new System.Drawing.Point(134, 24);
            this.buttonLast.Name = "buttonLast";
            this.buttonLast.Size = new System.Drawing.Size(24, 24);
            this.buttonLast.TabIndex = 9;
            this.buttonLast.UseVisualStyleBackColor = true;
            this.buttonLast.Click += new System.EventHandler(this.buttonLast_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.ImageIndex = 8;
            this.buttonNext.ImageList = this.imageList1;
            this.buttonNext.Location = new System.Drawing.Point(110, 24);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(24, 24);
            this.buttonNext.TabIndex = 8;
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPlay
            // 
            this.buttonPlay.ImageIndex = 5;
            this.buttonPlay.ImageList = this.imageList1;
            this.buttonPlay.Location = new System.Drawing.Point(14, 24);
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.Size = new System.Drawing.Size(24, 24);
            this.buttonPlay.TabIndex = 7;
            this.buttonPlay.UseVisualStyleBackColor = true;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click_1);
            // 
            // microPlateTop
            // 
            this.microPlateTop.BackColor = System.Drawing.Color.Transparent;
            this.microPlateTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.microPlateTop.HotTrackEnabled = false;
            this.microPlateTop.Location = new System.Drawing.Point(3, 16);
            this.microPlateTop.Name = "microPlateTop";
            this.microPlateTop.PlateFormat = Pelmemex.VelnoRia.UIControls.MicroplateFormatTypes.Unknown;
            this.microPlateTop.Size = new System.Drawing.Size(344, 219);
            this.microPlateTop.TabIndex = 0;
            this.microPlateTop.Zoom = 2.562603F;
            this.microPlateTop.ZoomToFit = true;
            this.microPlateTop.WellClicked += new Pelmemex.VelnoRia.UIControls.MicroplateWidget.WellClickedEventHandler(this.microPlateTop_WellClicked);
            // 
            // microPlateBottom
            // 
            this.microPlateBottom.BackColor = System.Drawing.Color.Transparent;
            this.microPlateBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.microPlateBottom.HotTrackEnabled = false;
            this.microPlateBottom.Location = new System.Drawing.Point(3, 254);
            this.microPlateBottom.Name = "microPlateBottom";
            this.microPlateBottom.PlateFormat = Pelmemex.VelnoRia.UIControls.MicroplateFormatTypes.Unknown;
            this.microPlateBottom.Size = new System.Drawing.Size(344, 219);
            this.microPlateBottom.TabIndex = 1;
            this.microPlateBottom.Zoom = 2.562603F;
            this.microPlateBottom.ZoomToFit = true;
            this.microPlateBottom.WellClicked += new Pelmemex.VelnoRia.UIControls.MicroplateWidget.WellClickedEventHandler(this.microPlateBottom_WellClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.microPlateTop, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.listMapping, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label3, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.microPlateBottom, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelMicroplateBottom, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelMicroplateTop, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(537, 476);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ChipMappingUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer6);
            this.Name = "ChipMappingUI";
            this.Size = new System.Drawing.Size(541, 544);
            this.Load += new System.EventHandler(this.ChipMappingUI_Load);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel2.ResumeLayout(false);
            this.splitContainer6.ResumeLayout(false);
            this.splitContainer7.Panel1.ResumeLayout(false);
            this.splitContainer7.Panel1.PerformLayout();
            this.splitContainer7.Panel2.ResumeLayout(false);
            this.splitContainer7.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Designer
        #endregion Private

    }
}
