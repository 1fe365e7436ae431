/*
 * Builds a plate layout from a ChipUIRenderingDefinition instead of a fixed format.
 * InitializeFromChipDefintion picks a standard SBS well grid from the definition's format,
 * initializes it and hides the grid's own containers. It then sorts the defined wells into new
 * Reagents and Samples containers; in block flex mode it also makes one FlexWellContainer per
 * block for each of the two kinds. Block titles, colors, usage and last-use times come from the
 * first well definition that carries each block index. Each graphic definition becomes a
 * GraphicOverlay anchored to the center of the parent plate.
 */
#region Using directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;

#endregion

namespace Pelmemex.VelnoRia.UIControls
{
    public class VelnoRiaCustom : MicroPlateFormat
    {
        #region Public variables

        public bool UseDefaultDrawPolicy
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only. It pushes the flag to each FlexWellContainer present at the time of the set,
        /// so block containers created afterwards keep their own value.
        /// </summary>
        public bool AllowDrawingLabel
        {
            set
            {
                bool bDraw = value;

                foreach (WellContainer wellContainer in this.WellContainers)
                {
                    if (wellContainer is FlexWellContainer)
                    {
                        FlexWellContainer flex = (FlexWellContainer)wellContainer;
                        flex.AllowDrawingLabel = bDraw;
                    }
                }
            }
        }

        /// <summary>
        /// Returned by ToString. It is replaced by the definition's name as soon as a non-null
        /// definition is passed, even if that definition's format is then rejected.
        /// </summary>
        string strName = "VelnoRiaCustom";

        #endregion

        #region Constructors....
        public VelnoRiaCustom()
        {
           
        }

        #endregion

        #region Overriden methods....

        public override string ToString()
        {
            return strName;
        }

        public override void Draw(Graphics gc, PaintEventArgs e, float zoom)
        {
            base.Draw(gc, e, zoom);
        }

        /// <summary>
        /// Overriden from MicroPlateFormat
        /// </summary>
        /// <param name="parentPlate"></param>
        public override void InitializeWellplate(Microplate parentPlate)
        {
            base.InitializeWellplate(parentPlate);

        }

        /// <summary>
        /// Returns false for a null definition or an undefined or unknown format; in those cases no
        /// well grid is chosen and no containers or overlays are added. Otherwise it returns true
        /// after the wells and overlays are built.
        /// </summary>
        public bool InitializeFromChipDefintion(ChipUIRenderingDefinition chipDef, Microplate parentPlate)
        {
            if (chipDef == null)
                return false;

            strName = chipDef.Name;

            // Each branch lets the format class set up this instance's well grid. Undefined and
            // any unlisted value return false before the plate is initialized.
            switch (chipDef.format)
            {
                case eContainerFormat.SBS96:
                    {
                        SBS96Format.SetWellFormats(this);
                        break;
                    }
                case eContainerFormat.SBS384:
                    {
                        SBS384Format.SetWellFormats(this);
                        break;
                    }
                case eContainerFormat.SBS1536:
                    {
                        SBS1536Format.SetWellFormats(this);
                        break;
                    }
                case eContainerFormat.SBS384Mod:
                    {
                        SBS384FormatModified.SetWellFormats(this);
                        break;
                    }
                case eContainerFormat.Undefined:
                default:
                    {
                        // Unknown format
                        return false;
                    }
            }

            // Runs after the format is chosen and before any GetWell lookup below.
            InitializeWellplate(parentPlate);

            // By default, turn off all wells in the plate.
            for (int i = 0; i < WellContainers.Count; i++)
            {
                ((WellContainer)WellContainers[i]).Visible = false;
            }

            // For start-end chips, put all usable wells into a Reagents container
            WellContainer reagentWells = new WellContainer("Reagents");
            reagentWells.Label = "Assay Detector Inlets";
            reagentWells.ShowLabel = true;
            reagentWells.LabelColor = Color.Black;
            reagentWells.AnchorLabel = AnchorPosition.Point.Bottom;
            reagentWells.AnchorLabelTo = AnchorPosition.Point.Top;
            reagentWells.DrawBounds = true;
            WellContainers.Add(reagentWells);
            // These two containers are added after the hiding loop, so they stay visible while
            // every container that was already there is hidden.
            reagentWells.Visible = true;

            // And sample wells into a Samples container
            WellContainer sampleWells = new WellContainer("Samples");
            sampleWells.Label = "Sample Inlets";
            sampleWells.ShowLabel = true;
            sampleWells.LabelColor = Color.Black;
            sampleWells.AnchorLabel = AnchorPosition.Point.Bottom;
            sampleWells.AnchorLabelTo = AnchorPosition.Point.Top;
            sampleWells.DrawBounds = true;
            WellContainers.Add(sampleWells);
            sampleWells.Visible = true;

            // For modified 384 chips, clear the container labels
            if (chipDef.format == eContainerFormat.SBS384Mod)
            {
                // The containers still draw their bounds; only the label text is blanked.
                reagentWells.Label = String.Empty;
                sampleWells.Label = String.Empty;
            }

            // Get the block titles so that we can build block wells containers
            var blockTitles = GetBlockTitles(chipDef);
            // The count is the highest block index plus one, so gaps in the numbering still take a
            // slot.
            int numBlocks = blockTitles.Count;

            string blockTitlePrefix = "Reagent-";

            // Block containers are made only in FlexMode.Block. In other modes the wells go only
            // into Reagents and Samples.
            if(this.FlexMode == FlexMode.Block)
            {
                blockTitlePrefix = "Reagent-";
                // Called once per prefix, so each block gets a Reagent- and a Sample- container
                // with the same title, color, usage and last-use time.
                AddBlocksToWellContainers(blockTitlePrefix, numBlocks, blockTitles, chipDef);

                blockTitlePrefix = "Sample-";
                AddBlocksToWellContainers(blockTitlePrefix, numBlocks, blockTitles, chipDef);
            }


            // Process the wells in the definition to move them into the correct containers
            for (int i = 0; i < chipDef.Wells.Count; i++)
            {
                var wellDef = (ChipUIRenderingDefinitionWell)chipDef.Wells[i];
                if (wellDef != null)
                {
                    UIWell well = GetWell(wellDef.sbsRowIndex, wellDef.sbsColIndex);
                    // A definition whose row and column have no well in the grid is skipped
                    // without error.
                    if (well != null)
                    {
                        well.Index = wellDef.index;
                        // The well shows its Index as its label.
                        well.ShowIndexAsLabel = true;
                        well.IsAvailableForUse = wellDef.bIsAvailableForUse;

                        if (wellDef.type== ChipUIRenderingDefinitionWell.WellType.Reagent)
                        {
                            // Reagent definitions map to the SampleInlet well type; Sample
                            // definitions below map to SampleWell.
                            well.Type = ContainerWell.WellType.SampleInlet;
                            reagentWells.Wells.Add(well);

                            // Only -1 marks a well that belongs to no block.
                            if (wellDef.blockIndex != -1 && this.FlexMode == FlexMode.Block)
                            {
                                blockTitlePrefix = "Reagent-";
                                // The title is built the same way AddBlocksToWellContainers named
                                // the container. If two blocks share a title, the first container
                                // with that name receives the wells of both.
                                string groupTitle = blockTitlePrefix + blockTitles[wellDef.blockIndex];
                                FlexWellContainer blockContainer = GetFlexWellContainerByTitle(groupTitle);
                                blockContainer.Wells.Add(well);
                            }
                        }
                        else if (wellDef.type == ChipUIRenderingDefinitionWell.WellType.Sample)
                        {
                            well.Type = ContainerWell.WellType.SampleWell;
                            sampleWells.Wells.Add(well);

                            if (wellDef.blockIndex != -1 && this.FlexMode == FlexMode.Block)
                            {
                                blockTitlePrefix = "Sample-";
                                string groupTitle = blockTitlePrefix + blockTitles[wellDef.blockIndex];
                                FlexWellContainer blockContainer = GetFlexWellContainerByTitle(groupTitle);
                                blockContainer.Wells.Add(well);
                            }
                        }
                    }
                }
            }

            // Process the graphics for the chip
            if (chipDef.Graphics != null)
            {
                for (int i = 0; i < chipDef.Graphics.Count; i++)
                {
                    var graphicDef = (ChipUIRenderingDefinitionGraphic)chipDef.Graphics[i];
                    if (graphicDef != null)
                    {
                        GraphicOverlay overlay = new GraphicOverlay();

                        // A graphic type not matched below leaves the overlay at its defaults:
                        // Rectangle, the first enum value, drawn in black.
                        if (graphicDef.type == ChipUIRenderingDefinitionGraphic.GraphicType.Rectangle)
                        {
                            overlay.Type = GraphicOverlay.OverlayType.Rectangle;
                            overlay.Color = Color.Silver;
                        }
                        else if (graphicDef.type == ChipUIRenderingDefinitionGraphic.GraphicType.RoundedRectangle)
                        {
                            overlay.Type = GraphicOverlay.OverlayType.RoundedRectangle;
                            overlay.Color = Color.Silver;
                        }
                        else if (graphicDef.type == ChipUIRenderingDefinitionGraphic.GraphicType.Ellipse)
                        {
                            overlay.Type = GraphicOverlay.OverlayType.Ellipse;
                            overlay.Color = Color.Silver;
                        }
                        else if (graphicDef.type == ChipUIRenderingDefinitionGraphic.GraphicType.FilledRectangle)
                        {
                            overlay.Type = GraphicOverlay.OverlayType.FilledRectangle;
                            // An alpha of 64 out of 255 makes the fill about a quarter opaque.
                            overlay.Color = Color.FromArgb(64, Color.Silver);
                        }

                        // Setting Anchor, AnchorTo and then Bounds each recomputes the frame. The
                        // last call, made with the bounds in place, gives the final position
                        // around the plate's center.
                        overlay.Anchor = parentPlate;
                        overlay.AnchorTo = AnchorPosition.Point.Center;
                        overlay.Bounds = graphicDef.rect;

                        GraphicOverlays.Add(overlay);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a list indexed by block index, padding with nulls until the index fits, and keeps
        /// the first title seen for each index. For example, wells with blockIndex 2 "B", then 0
        /// "A", then 2 "C" give [A, null, B]. Negative indices are ignored, and a definition
        /// without blocks gives an empty list.
        /// </summary>
        private List<string> GetBlockTitles(ChipUIRenderingDefinition chipUIRenderingDefinition)
        {
            var blockTitles = new List<string>();

            foreach (ChipUIRenderingDefinitionWell well in chipUIRenderingDefinition.Wells)
            {
                if (well.blockIndex >= 0)
                {
                    string title = well.blockTitle;

                    while (blockTitles.Count <= well.blockIndex)
                    {
                        blockTitles.Add(null);
                    }
                    if (blockTitles[well.blockIndex] == null)
                    {
                        blockTitles[well.blockIndex] = title;
                    }
                }
            }

            return blockTitles;
        }

        /// <summary>
        /// Creates one FlexWellContainer for each block index from 0 to numberOfBlocks - 1, with
        /// its label hidden. A null slot in blockTitles gives just the prefix as the title.
        /// </summary>
        private void AddBlocksToWellContainers(string titlePrefix, int numberOfBlocks, List<string> blockTitles, ChipUIRenderingDefinition chipUIRenderingDefinition)
        {
            for (int i = 0; i < numberOfBlocks; i++)
            {
                string groupTitle = titlePrefix + blockTitles[i];

                FlexWellContainer blockContainer = new FlexWellContainer(groupTitle);

                blockContainer.Label = groupTitle;
                blockContainer.ShowLabel = false;
                blockContainer.LabelColor = Color.Black;
                blockContainer.AnchorLabel = AnchorPosition.Point.Bottom;
                blockContainer.AnchorLabelTo = AnchorPosition.Point.Top;
                blockContainer.DrawBounds = true;
                blockContainer.Visible = true;
                // Color, usage and last-use time each come from the first well definition with
                // this block index. A later well in the same block cannot change them.
                blockContainer.BlockColor = GetBlockColor(chipUIRenderingDefinition, i);

                SetBlockUsage(chipUIRenderingDefinition, i, blockContainer);
                SetLastUseDataTime(chipUIRenderingDefinition, i, blockContainer);

                WellContainers.Add(blockContainer);
            }
        }

        /// <summary>
        /// Linear scan that returns the first FlexWellContainer whose Name equals the title, or
        /// null when none matches; other container types are passed over.
        /// </summary>
        FlexWellContainer GetFlexWellContainerByTitle(string blockTitle)
        {
            FlexWellContainer flex = null;
            foreach (var wellContainer in WellContainers)
            {
                flex = wellContainer as FlexWellContainer;
                if (flex != null)
                {
                    if (flex.Name == blockTitle)
                    {
                        return flex;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns Color.Empty when no definition carries this block index.
        /// </summary>
        private Color GetBlockColor(ChipUIRenderingDefinition chipUIRenderingDefinition, int blockIndex)
        {
            Color blockColor = Color.Empty;

            for (int i = 0; i < chipUIRenderingDefinition.Wells.Count; i++)
            {
                var wellDef = (ChipUIRenderingDefinitionWell)chipUIRenderingDefinition.Wells[i];
                if (wellDef != null)
                {
                    if (wellDef.blockIndex == blockIndex)
                    {
                        blockColor = wellDef.blockColor;
                        break;
                    }
                }
            }

            return blockColor;
        }

        /// <summary>
        /// Leaves Usage unchanged when no definition carries this block index.
        /// </summary>
        void SetBlockUsage(ChipUIRenderingDefinition chipUIRenderingDefinition, int blockIndex, FlexWellContainer blockContainer)
        {
            for (int i = 0; i < chipUIRenderingDefinition.Wells.Count; i++)
            {
                var wellDef = (ChipUIRenderingDefinitionWell)chipUIRenderingDefinition.Wells[i];
                if (wellDef != null)
                {
                    if (wellDef.blockIndex == blockIndex)
                    {
                        blockContainer.Usage = wellDef.Usage;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same first-match scan as GetBlockColor, for the last-use time; the container's
        /// value is unchanged when no definition matches.
        /// </summary>
        void SetLastUseDataTime(ChipUIRenderingDefinition chipUIRenderingDefinition, int blockIndex, FlexWellContainer blockContainer)
        {
            for (int i = 0; i < chipUIRenderingDefinition.Wells.Count; i++)
            {
                var wellDef = (ChipUIRenderingDefinitionWell)chipUIRenderingDefinition.Wells[i];
                if (wellDef != null)
                {
                    if (wellDef.blockIndex == blockIndex)
                    {
                        blockContainer.LastUseDateTime = wellDef.LastUseDateTime;
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
