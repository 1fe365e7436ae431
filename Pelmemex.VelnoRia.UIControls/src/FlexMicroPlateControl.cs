/*
 * Binds a chip definition to a plate widget and turns the widget's mouse and check box events into
 * block usage changes. Initialize must be called first: it stores the definition, builds the
 * widget's plate from it, sets the re-scan check box from the recorded block usage and attaches
 * the handlers. A click finds every container whose label holds the clicked block's title and
 * flips their usage between two states chosen by the re-scan mode. It then copies the new usage
 * back into the definition's block array, the state callers read afterwards. Hovering shows a
 * tooltip with the block's state, and toggling re-scan can demote blocks after a confirmation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// This control is customized for ROTOR and SSCLI Chip ---
    /// format is: 4x12x16x16 
    /// </summary>
    public class FlexMicroPlateControl : UserControl
    {
        // Data Members :         // 
        private DataModel.ChipDefinition chipDefinition;
        /// <summary>
        /// Owns components created with it, such as the tooltip, so Dispose can release them
        /// together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The drawing surface; it hit-tests the mouse and raises the container and check box
        /// events this control handles.
        /// </summary>
        private FlexMicroPlateWidget flexMicroPlateWidget1;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Mouse position at the last tooltip shown. It starts at the origin and changes only when
        /// a tooltip is shown, so hovering within 10 pixels of that point shows no new tooltip.
        /// </summary>
        private Point oldMousePoint = new Point(0, 0);

        // Constructor :          // 
        public FlexMicroPlateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the block layout from the chip definition, sets up the re-scan check box
        /// and registers the widget events.
        /// </summary>
        /// <param name="chipDefinition"></param>
        public void Initialize(DataModel.ChipDefinition chipDefinition)
        {
            // Stored before anything else because the check box helpers below read block usage
            // through this field.
            this.chipDefinition = chipDefinition;
            // The widget is built from the rendering form of the definition, while usage is read
            // from and written to the definition itself.
            DataModel.ChipUIRenderingDefinition chipUIRenderingDefinition = this.chipDefinition.GenerateRenderingDefinition();

            // Block mode also makes the widget show its re-scan check box before
            // SetEnalbeReuseCheckBox adjusts it.
            FlexMode mode = FlexMode.Block;
            flexMicroPlateWidget1.InitializeFromChipUIRenderingDefinition(chipUIRenderingDefinition, mode);

            // Runs after the plate is built, so the state set here overrides the visibility the
            // widget just chose.
            SetEnalbeReuseCheckBox(chipDefinition);

            // Handlers are attached last, once the plate and check box hold their first state.
            RegisterWidgetEvents();
            Invalidate();
        }

        /// <summary>
        /// Derives the initial check box state from block usage. With no used block, re-scan is off
        /// and locked; with every block used, it is on and locked; with a mix, it is off but the
        /// user may change it. With an empty block array the check box is left as the widget set
        /// it.
        /// </summary>
        private void SetEnalbeReuseCheckBox(DataModel.ChipDefinition chipDefinition)
        {
            if (chipDefinition.CamberInformation.BlockInfoArray.Length < 1)
            {
                return;
            }

            bool isChecked = false;
            bool controlEnable = true;
            // The check box is always made visible when there is at least one block.
            bool controlVisiable = true;
            if ((!HasUsedBlock()))
            {
                isChecked = false;
                controlEnable = false;
            }
            else if (AllBlocksUsed())
            {
                isChecked = true;
                controlEnable = false;
            }
            flexMicroPlateWidget1.SetReuseCheckBox(isChecked, controlEnable, controlVisiable);
        }

        /// <summary>
        /// Returns true at the first block marked Used, and false for an empty array.
        /// </summary>
        private bool HasUsedBlock()
        {
            bool has = false;
            int blockCount = chipDefinition.CamberInformation.BlockInfoArray.Length;
            for (int i = 0; i < blockCount; ++i)
            {
                if (chipDefinition.CamberInformation.BlockInfoArray[i].Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used)
                {
                    has = true;
                    break;
                }
            }
            return has;
        }

        /// <summary>
        /// Returns false at the first block not marked Used. An empty array gives true, but
        /// SetEnalbeReuseCheckBox returns before calling this in that case.
        /// </summary>
        private bool AllBlocksUsed()
        {
            bool allBlocksUsed = true;
            int blockCount = chipDefinition.CamberInformation.BlockInfoArray.Length;
            for (int i = 0; i < blockCount; ++i)
            {
                if (chipDefinition.CamberInformation.BlockInfoArray[i].Usage != DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used)
                {
                    allBlocksUsed = false;
                    break;
                }
            }
            return allBlocksUsed;
        }

        /// <summary>
        /// Removing each handler before adding it keeps a second call to Initialize from attaching
        /// them twice.
        /// </summary>
        private void RegisterWidgetEvents()
        {
            flexMicroPlateWidget1.FlexWellContainerClicked -= new FlexMicroPlateWidget.FlexWellContainerClickedEventHandler(flexMicroPlateWidget1_FlexWellContainerClicked);
            flexMicroPlateWidget1.FlexWellContainerHotTrack -= new FlexMicroPlateWidget.FlexWellContainerHotTrackEventHandler(flexMicroPlateWidget1_FlexWellContainerHotTrack);
            flexMicroPlateWidget1.ReuseCheckBoxClicked -= new EventHandler(flexMicroPlateWidget1_ReuseCheckBoxClicked);

            flexMicroPlateWidget1.FlexWellContainerClicked += new FlexMicroPlateWidget.FlexWellContainerClickedEventHandler(flexMicroPlateWidget1_FlexWellContainerClicked);
            flexMicroPlateWidget1.FlexWellContainerHotTrack += new FlexMicroPlateWidget.FlexWellContainerHotTrackEventHandler(flexMicroPlateWidget1_FlexWellContainerHotTrack);
            flexMicroPlateWidget1.ReuseCheckBoxClicked += new EventHandler(flexMicroPlateWidget1_ReuseCheckBoxClicked);
        }

        private void flexMicroPlateWidget1_FlexWellContainerClicked(object sender, FlexWellContainerClickedEventArgs e)
        {
            FlexWellContainer wellContainer = e.HitFlexWellContainer;
            // Clicks outside any container arrive with a null container and change nothing.
            if (wellContainer == null)
            {
                return;
            }
            ClickToToggleStates(wellContainer);
            // Repaints the whole widget because one toggle can change several containers at once.
            flexMicroPlateWidget1.Invalidate();
        }

        /// <summary>
        /// Chooses the pair of states by the re-scan mode. With re-scan on, a click moves
        /// ActiveRerun to Used or Used to ActiveRerun; with it off, Active to Available or
        /// Available to Active. Any other usage is left unchanged. For example, clicking an
        /// Available block with re-scan off makes it and its paired containers Active, then writes
        /// Active into the matching block entry.
        /// </summary>
        private void ClickToToggleStates(FlexWellContainer hitFlexWellContainer)
        {
            bool usageHasSet = false;
            if (flexMicroPlateWidget1.ReuseEnabled)
            {
                if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun)
                    {
                        usageHasSet = SetReagentSampleBlockPair(hitFlexWellContainer, DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used);
                    }
                else if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used)
                    {
                        usageHasSet = SetReagentSampleBlockPair(hitFlexWellContainer, DataModel.ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun);
                    }
            }
            else
            {
                if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Active)
                    {
                        usageHasSet = SetReagentSampleBlockPair(hitFlexWellContainer, DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Available);
                    }
                else if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Available)
                    {
                        usageHasSet = SetReagentSampleBlockPair(hitFlexWellContainer, DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Active);
                    }
            }
            // The definition is updated only when at least one container changed, so it mirrors
            // what is drawn.
            if (usageHasSet)
            {
                SetBlockUsedStates(hitFlexWellContainer);
            }
        }

        /// <summary>
        /// Looks up the title of the block the clicked container belongs to, then sets the usage of
        /// every container whose label contains that title, so all containers sharing one block
        /// change together. Returns whether any container was set.
        /// </summary>
        private bool SetReagentSampleBlockPair(FlexWellContainer hitFlexWellContainer, DataModel.ChipDefinition.ChamberInfo.eBlockUsage usage)
        {
            bool usageHasSet = false;
            string blockTitle = GetBlockTitle(hitFlexWellContainer);
            foreach (WellContainer wc in flexMicroPlateWidget1.PlateFormat.WellContainers)
            {
                FlexWellContainer flexWellContainer = wc as FlexWellContainer;
                if (flexWellContainer != null && flexWellContainer.Label.Contains(blockTitle))
                {
                    flexWellContainer.Usage = usage;
                    usageHasSet = true;
                }
            }
            return usageHasSet;
        }

        /// <summary>
        /// Copies the container's usage into the first block entry whose title appears in the
        /// container's label, then stops, so later matching entries are not updated.
        /// </summary>
        private void SetBlockUsedStates(FlexWellContainer flexWellContainer)
        {
            int blockCount = chipDefinition.CamberInformation.BlockInfoArray.Length;
            for (int i = 0; i < blockCount; ++i)
            {
                if (flexWellContainer.Label.Contains(chipDefinition.CamberInformation.BlockInfoArray[i].BlockTitle))
                {
                    chipDefinition.CamberInformation.BlockInfoArray[i].Usage = flexWellContainer.Usage;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows a tooltip for the container under the mouse, or hides and deactivates the tooltip
        /// when the mouse is over no container.
        /// </summary>
        private void flexMicroPlateWidget1_FlexWellContainerHotTrack(object sender, FlexWellContainerHotTrackEventArgs e)
        {
            FlexWellContainer wellContainer = e.HitFlexWellContainer;
            if (wellContainer != null)
            {
                if (!HasMoveSignificantly(e))
                {
                    return;
                }

                // Stored only here, so the distance check compares against where the last tooltip
                // was shown.
                oldMousePoint = new Point(e.mouseEvents.X, e.mouseEvents.Y);
                // The tooltip is reactivated each time because leaving the containers set Active
                // to false.
                SetToolTipProperties();
                string tooltipString = GetTooltipString(wellContainer);
                Point tooltipLocation = GetTooltipLocation(tooltipString, wellContainer, e);
                toolTip1.Show(tooltipString, this, tooltipLocation.X, tooltipLocation.Y);
            }
            else
            {
                toolTip1.Hide(this);
                toolTip1.Active = false;
            }
        }

        /// <summary>
        /// Uses the Euclidean distance from the last tooltip position, with 10 pixels as the
        /// threshold. A move from (0,0) to (6,8) is exactly 10 and counts, while (6,7) is about 9.2
        /// and does not.
        /// </summary>
        private bool HasMoveSignificantly(FlexWellContainerHotTrackEventArgs e)
        {
            double diff_x = e.mouseEvents.X - oldMousePoint.X;
            double diff_y = e.mouseEvents.Y - oldMousePoint.Y;
            double diff = Math.Sqrt(diff_x * diff_x + diff_y * diff_y);
            if (diff < 10)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order matters: setting AutomaticDelay also resets the other three delays. The
        /// InitialDelay of 50 therefore becomes 100, and only the AutoPopDelay and ReshowDelay set
        /// after it keep their values.
        /// </summary>
        private void SetToolTipProperties()
        {
            toolTip1.Active = true;
            toolTip1.InitialDelay = 50;
            toolTip1.AutomaticDelay = 100;
            toolTip1.AutoPopDelay = 3000;
            toolTip1.ReshowDelay = 50;
        }

        /// <summary>
        /// Builds the number taken from the label plus the usage, for example "12: Used, Last
        /// Date/Time: ...". Only the rerun and used states add the last use time, written as
        /// year-month-day followed by the short time of the current culture; other states add
        /// nothing after the number.
        /// </summary>
        private string GetTooltipString(FlexWellContainer hitFlexWellContainer)
        {
            string tooltipString = ParseLabelString(hitFlexWellContainer.Label);
            if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Active)
            {
                tooltipString += ": Active";
            }
            else if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Available)
            {
                tooltipString += ": Available";
            }
            else if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun)
            {
                tooltipString += (": Active(Re-scan), Last Date/Time: " + hitFlexWellContainer.LastUseDateTime.ToString("yyyy-MM-dd") + " " + hitFlexWellContainer.LastUseDateTime.ToShortTimeString());
            }
            else if (hitFlexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used)
            {
                tooltipString += (": Used, Last Date/Time: " + hitFlexWellContainer.LastUseDateTime.ToString("yyyy-MM-dd") + " " + hitFlexWellContainer.LastUseDateTime.ToShortTimeString());
            }
            return tooltipString;
        }

        /// <summary>
        /// Returns the second dash-separated part of the label: "X-12-Y" gives "12", and a label
        /// without a dash gives an empty string.
        /// </summary>
        private string ParseLabelString(string labelString)
        {
            string labelNumberString = string.Empty;
            string[] words = labelString.Split(new char[] { '-' });
            if (words.Length >= 2)
            {
                labelNumberString = words[1];
            }
            return labelNumberString;
        }

        /// <summary>
        /// Places the tooltip a tenth of the control height below the mouse and a tenth of its
        /// width to the side. It goes right for labels containing "Reagent"; otherwise it goes left
        /// far enough that the text ends before the mouse. With a 511 by 343 control and 80-pixel
        /// text, a mouse at (300,100) puts a non-reagent tooltip at (300-51-80, 100+34) =
        /// (169,134).
        /// </summary>
        private Point GetTooltipLocation(string tooltipString, FlexWellContainer hitFlexWellContainer, FlexWellContainerHotTrackEventArgs e)
        {
            int offsetLeft = this.ClientSize.Width / 10;
            int offsetUp = this.ClientSize.Height / 10;

            int pointX = e.mouseEvents.X;
            int pointY = e.mouseEvents.Y + offsetUp;

            // Measured with 8 point Arial to estimate the width of the tooltip text.
            SizeF textSize = TextRenderer.MeasureText(tooltipString, new Font("Arial", 8, FontStyle.Regular));
            return new Point(pointX + (hitFlexWellContainer.Label.Contains("Reagent") ? offsetLeft : (-offsetLeft - (int)textSize.Width)), pointY);
        }

        /// <summary>
        /// Runs after the check box has already flipped. Turning re-scan on while Active blocks
        /// exist, or off while ActiveRerun blocks exist, asks for confirmation: OK demotes those
        /// blocks and Cancel flips the check box back. When no such blocks exist, the change goes
        /// through without a prompt.
        /// </summary>
        private void flexMicroPlateWidget1_ReuseCheckBoxClicked(object sender, EventArgs e)
        {
            if (flexMicroPlateWidget1.ReuseEnabled)
            {
                if (IsAnyAtiveBlock())
                {
                    if (MessageBox.Show("Enable re-scan will de-active selected active blocks.",
                                        "Warning",
                                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // Enabling re-scan moves every Active block to Available in both the
                        // widget and the definition.
                        ResetActiveBlocks();
                        flexMicroPlateWidget1.Invalidate();
                    }
                    else
                    {
                        ResetFlexMicroPlateWidgetReuseEnableState();
                    }
                }
            }
            else
            {
                if (IsAnyReuseBlock())
                {
                    if (MessageBox.Show("Disable re-scan will de-active selected rerun blocks.",
                                        "Warning",
                                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // Disabling re-scan moves every ActiveRerun block back to Used in both the
                        // widget and the definition.
                        ResetReuseBlocks();
                        flexMicroPlateWidget1.Invalidate();
                    }
                    else
                    {
                        ResetFlexMicroPlateWidgetReuseEnableState();
                    }
                }
            }
        }

        /// <summary>
        /// True at the first container marked Active; containers that are not FlexWellContainer are
        /// skipped.
        /// </summary>
        private bool IsAnyAtiveBlock()
        {
            bool exist = false;
            foreach (WellContainer wc in flexMicroPlateWidget1.PlateFormat.WellContainers)
            {
                FlexWellContainer flexWellContainer = wc as FlexWellContainer;
                if (flexWellContainer != null && flexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Active)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        /// <summary>
        /// Reverts the check box to its state before the click. The handler is detached around the
        /// change so that no event raised by it re-enters the confirmation logic.
        /// </summary>
        private void ResetFlexMicroPlateWidgetReuseEnableState()
        {
            flexMicroPlateWidget1.ReuseCheckBoxClicked -= new EventHandler(flexMicroPlateWidget1_ReuseCheckBoxClicked);
            flexMicroPlateWidget1.ReuseEnabled = !flexMicroPlateWidget1.ReuseEnabled;
            flexMicroPlateWidget1.ReuseCheckBoxClicked += new EventHandler(flexMicroPlateWidget1_ReuseCheckBoxClicked);
        }

        private void ResetActiveBlocks()
        {
            foreach (WellContainer wc in flexMicroPlateWidget1.PlateFormat.WellContainers)
            {
                FlexWellContainer flexWellContainer = wc as FlexWellContainer;
                if (flexWellContainer != null && flexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Active)
                {
                    flexWellContainer.Usage = DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Available;
                    SetBlockUsedStates(flexWellContainer);
                }
            }
        }

        private bool IsAnyReuseBlock()
        {
            bool exist = false;
            foreach (WellContainer wc in flexMicroPlateWidget1.PlateFormat.WellContainers)
            {
                FlexWellContainer flexWellContainer = wc as FlexWellContainer;
                if (flexWellContainer != null && flexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        private void ResetReuseBlocks()
        {
            foreach (WellContainer wc in flexMicroPlateWidget1.PlateFormat.WellContainers)
            {
                FlexWellContainer flexWellContainer = wc as FlexWellContainer;
                if (flexWellContainer != null && flexWellContainer.Usage == DataModel.ChipDefinition.ChamberInfo.eBlockUsage.ActiveRerun)
                {
                    flexWellContainer.Usage = DataModel.ChipDefinition.ChamberInfo.eBlockUsage.Used;
                    SetBlockUsedStates(flexWellContainer);
                }
            }
        }

        /// <summary>
        /// Returns the first block title contained in the container's label, or an empty string
        /// when none matches.
        /// </summary>
        private string GetBlockTitle(FlexWellContainer flexWellContainer)
        {
            string title = string.Empty;
            int blockCount = chipDefinition.CamberInformation.BlockInfoArray.Length;
            for (int i = 0; i < blockCount; ++i)
            {
                DataModel.ChipDefinition.ChamberInfo.BlockInfo blockInfo = chipDefinition.CamberInformation.BlockInfoArray[i];
                if (flexWellContainer.Label.Contains(blockInfo.BlockTitle))
                {
                    title = blockInfo.BlockTitle;
                    break;
                }
            }
            return title;
        }

        /// <summary>
        /// Passes through to the widget, which stores the text on its current plate format.
        /// </summary>
        public string ChipMessage
        {
            get { return flexMicroPlateWidget1.ChipMessage; }
            set { flexMicroPlateWidget1.ChipMessage = value; }
        }

        // Dispose :              // 
        protected override void Dispose(bool disposing)
        {
            // Releases the tooltip and any other component registered with the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // InitializeComponent :  // 
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Pelmemex.VelnoRia.UIControls.Microplate microplate1 = new Pelmemex.VelnoRia.UIControls.Microplate();
            this.flexMicroPlateWidget1 = new Pelmemex.VelnoRia.UIControls.FlexMicroPlateWidget();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // flexMicroPlateWidget1
            // 
            this.flexMicroPlateWidget1.BackColor = System.Drawing.Color.White;
            this.flexMicroPlateWidget1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flexMicroPlateWidget1.Location = new System.Drawing.Point(0, 0);
            microplate1.BorderColor = System.Drawing.Color.Black;
            microplate1.FlexMode = Pelmemex.VelnoRia.UIControls.FlexMode.Well;
            this.flexMicroPlateWidget1.Microplate = microplate1;
            this.flexMicroPlateWidget1.Name = "flexMicroPlateWidget1";
            this.flexMicroPlateWidget1.PlateFormat = null;
            this.flexMicroPlateWidget1.PlateFormatType = Pelmemex.VelnoRia.UIControls.MicroplateFormatTypes.SBS384;
            this.flexMicroPlateWidget1.ReuseEnabled = false;
            this.flexMicroPlateWidget1.Size = new System.Drawing.Size(511, 343);
            this.flexMicroPlateWidget1.TabIndex = 0;
            this.flexMicroPlateWidget1.Zoom = 3.999687F;
            // 
            // FlexMicroPlateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flexMicroPlateWidget1);
            this.Name = "FlexMicroPlateControl";
            this.Size = new System.Drawing.Size(511, 343);
            this.ResumeLayout(false);

        }
    }
}
