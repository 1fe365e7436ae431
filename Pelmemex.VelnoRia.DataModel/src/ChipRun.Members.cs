using System;
using System.IO;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// ChipRun: file handling, parameter store, the immuno containers, container creation and the
    /// mapping of image chambers to blocks, chip chambers and inlets.
    /// </summary>
    public partial class ChipRun : Element, IParameterStore, IDisposable
    {
        /// <summary>
        /// Offset between the two blocks of a two-block chip whose samples repeat across the
        /// blocks; -1 until it is computed.
        /// </summary>
        [NonSerialized]
        private int multipleBlockYOffset = -1;

        [OptionalField]
        private ImmunoRowsContainer immunoRowsContainer;

        [OptionalField]
        private ImmunoColumnsContainer immunoColumnsContainer;

        #region file, parameter store and disposal

        /// <summary>
        /// Closes the file this run holds open since Open or SaveAs (flushing a save); the run stays in memory.
        /// </summary>
        public void CloseFile()
        {
            if (m_fileStream != null)
            {
                m_fileStream.Close();
                m_fileStream = null;
            }
        }

        /// <summary>
        /// Keeps a copy of a run file written with an older object schema ("ChipRun.bml.schema0.bak")
        /// beside it, once, before a newer program saves over it.
        /// </summary>
        private void CreateSchemaBackup()
        {
            if (schema >= ChipRunObjectSchema || string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
            {
                return;
            }
            string szBackupFileName = Filename + ".schema" + schema.ToString() + ".bak";
            try
            {
                if (!File.Exists(szBackupFileName))
                {
                    File.Copy(Filename, szBackupFileName);
                }
            }
            catch (Exception except)
            {
                System.Diagnostics.Trace.WriteLine("Error to back up " + Filename + " \nException: " + except.Message);
            }
        }

        /// <summary>
        /// Stores and accesses analysis parameters for user extensions.
        /// </summary>
        public ParameterCollection Params
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        public void LoadParametersFromFile(string filePath)
        {
            ParameterCollection newParams = ParameterCollection.ReadXmlFromFile(filePath) as ParameterCollection;
            if (newParams != null)
            {
                parameters = newParams;
            }
        }

        /// <summary>
        /// Saves the ParameterCollection as Xml to the file path given.
        /// </summary>
        public void SaveParametersToFile(string filePath)
        {
            if (parameters != null)
            {
                parameters.SaveXmlToFile(filePath);
            }
        }

        /// <summary>
        /// Releases the run file and the lock file this run holds.
        /// </summary>
        public void Dispose()
        {
            CloseFile();
            if (streamFileLock != null)
            {
                RemoveChipRunLockFile();
            }
        }

        #endregion

        #region properties

        public ChipRun SecondaryAnalysisChipRun
        {
            get
            {
                return secondaryAnalysisChipRun;
            }
            set
            {
                secondaryAnalysisChipRun = value;
            }
        }

        /// <summary>
        /// Immunoassay solutions loaded through the sample (row) inlets.
        /// </summary>
        public ImmunoRowsContainer ImmunoRowsContainer
        {
            get
            {
                return immunoRowsContainer;
            }
            set
            {
                immunoRowsContainer = value;
            }
        }

        /// <summary>
        /// Immunoassay solutions loaded through the reagent (column) inlets.
        /// </summary>
        public ImmunoColumnsContainer ImmunoColumnsContainer
        {
            get
            {
                return immunoColumnsContainer;
            }
            set
            {
                immunoColumnsContainer = value;
            }
        }

        #endregion

        #region new containers

        /// <summary>
        /// Replaces the sample container by an empty one: the chip's inlets for a FICC, else a plate of
        /// the given format (several SBS96 plates when the chip has more than 96 sample inlets).
        /// </summary>
        public void NewSampleContainer(eContainerType containerType, eContainerFormat containerFormat)
        {
            if (chipDefinition == null || chipDefinition.sampleContainer == null)
            {
                return;
            }
            SampleContainer chipInlets = chipDefinition.sampleContainer;
            if (containerType == eContainerType.FICC)
            {
                sampleContainer = new DNASampleContainer(chipInlets, ApplicationType);
            }
            else if (containerFormat == eContainerFormat.SBS96 && chipInlets.iNumberOfWells > 96)
            {
                sampleContainer = new MultiSBS96DNASampleContainer((chipInlets.iNumberOfWells + 95) / 96, chipInlets, ApplicationType);
            }
            else
            {
                DNASampleContainer plate = new DNASampleContainer(containerFormat, ApplicationType);
                plate.ContainerType = containerType;
                sampleContainer = plate;
            }
            sampleContainer.UpdatePassiveReference(PassiveReferenceDye);
        }

        /// <summary>
        /// Replaces the reagent container by an empty one (as NewSampleContainer) whose mixes hold
        /// one detector per probe type of the run.
        /// </summary>
        public void NewReagentContainer(eContainerType containerType, eContainerFormat containerFormat)
        {
            if (chipDefinition == null || chipDefinition.reagentContainer == null)
            {
                return;
            }
            ReagentContainer chipInlets = chipDefinition.reagentContainer;
            if (containerType == eContainerType.FICC)
            {
                reagentContainer = new DetectorContainer(chipInlets);
            }
            else if (containerFormat == eContainerFormat.SBS96 && chipInlets.iNumberOfWells > 96)
            {
                reagentContainer = new MultiSBS96DetectorContainer((chipInlets.iNumberOfWells + 95) / 96, chipInlets, ApplicationType);
            }
            else
            {
                DetectorContainer plate = new DetectorContainer(containerFormat);
                plate.ContainerType = containerType;
                reagentContainer = plate;
            }
            reagentContainer.InitReagents(probeTypeArray);
        }

        public void NewImmunoRowsContainer(eContainerType containerType, eContainerFormat containerFormat)
        {
            ImmunoRowsContainer = new ImmunoRowsContainer(containerType, containerFormat,
                chipDefinition != null ? chipDefinition.sampleContainer : null);
        }

        public void NewImmunoColumnsContainer(eContainerType containerType, eContainerFormat containerFormat)
        {
            ImmunoColumnsContainer = new ImmunoColumnsContainer(containerType, containerFormat,
                chipDefinition != null ? chipDefinition.reagentContainer : null);
        }

        public ContainerBase GetReagentContainter()
        {
            return reagentContainer;
        }

        /// <summary>
        /// Returns the source sample plate at the given index if a multi source container exists. Else returns the single sample container
        /// </summary>
        public SampleContainer GetSourceSampleContainter(int index)
        {
            SampleContainer sourceContainer = sampleContainer;
            if (sampleContainer is MultiSBS96DNASampleContainer)
            {
                sourceContainer = sampleContainer.GetSampleContainerByIndex(index);
            }
            return sourceContainer;
        }

        /// <summary>
        /// Returns the current source sample plate if a multi source container exists. Else returns the single sample container
        /// </summary>
        public SampleContainer GetSourceSampleContainter()
        {
            SampleContainer sourceContainer = sampleContainer;
            if (sampleContainer is MultiSBS96DNASampleContainer)
            {
                sourceContainer = sampleContainer.GetCurrentSampleContainer();
            }
            return sourceContainer;
        }

        #endregion

        #region samples and reagents by chamber or inlet

        /// <summary>
        /// The sample in the image chamber (x, y), both from 0; null when none is defined.
        /// </summary>
        public Sample GetSample(int x, int y)
        {
            int si_index, ri_index;
            if (!ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
            {
                return null;
            }
            return GetSampleByInlet(si_index);
        }

        /// <summary>
        /// The sample loaded through a sample inlet (from 1): the FICC entry of the inlet, or the plate
        /// well that the dispense mapping sends to it; null when none.
        /// </summary>
        public Sample GetSampleByInlet(int inlet_index)
        {
            if (sampleContainer == null || inlet_index < 1)
            {
                return null;
            }
            if (sampleContainer.ContainerType == eContainerType.FICC)
            {
                if (sampleContainer.SampleArray == null || inlet_index > sampleContainer.SampleArray.Length)
                {
                    return null;
                }
                return sampleContainer.SampleArray[inlet_index - 1];
            }
            ContainerWell sourceWell = GetSourceWellOfInlet(sampleContainer.ToChipContainerMapping, inlet_index);
            if (sourceWell == null)
            {
                return null;
            }
            return sampleContainer.GetSample(sourceWell.ColumnIndex, sourceWell.RowNumericIndex);
        }

        /// <summary>
        /// The reagent of the given probe type in the image chamber (x, y); null when none.
        /// </summary>
        public Reagent GetReagent(int x, int y, string probeTypeName)
        {
            ReagentMix reagentMix = GetReagentMix(x, y);
            if (reagentMix == null)
            {
                return null;
            }
            return reagentMix.GetReagent(probeTypeName);
        }

        /// <summary>
        /// The reagent mix in the image chamber (x, y), both from 0; null when none.
        /// </summary>
        public ReagentMix GetReagentMix(int x, int y)
        {
            int si_index, ri_index;
            if (!ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
            {
                return null;
            }
            return GetReagentMixByInlet(ri_index);
        }

        /// <summary>
        /// The reagent mix loaded through a reagent inlet (from 1), as GetSampleByInlet.
        /// </summary>
        public ReagentMix GetReagentMixByInlet(int inlet_index)
        {
            if (reagentContainer == null || inlet_index < 1)
            {
                return null;
            }
            if (reagentContainer.ContainerType == eContainerType.FICC)
            {
                if (reagentContainer.ReagentMixArray == null || inlet_index > reagentContainer.ReagentMixArray.Length)
                {
                    return null;
                }
                return reagentContainer.ReagentMixArray[inlet_index - 1];
            }
            ContainerWell sourceWell = GetSourceWellOfInlet(reagentContainer.ToChipContainerMapping, inlet_index);
            if (sourceWell == null)
            {
                return null;
            }
            return reagentContainer.GetReagentMix(sourceWell.ColumnIndex, sourceWell.RowNumericIndex);
        }

        private static ContainerWell GetSourceWellOfInlet(DispenseRecording mapping, int inlet_index)
        {
            if (mapping == null || mapping.WellMaps == null)
            {
                return null;
            }
            ContainerWell targetWell = mapping.GetTargetWell(inlet_index);
            ContainerWell sourceWell = null;
            if (targetWell == null || !mapping.WellMapLookup(targetWell, ref sourceWell))
            {
                return null;
            }
            return sourceWell;
        }

        public int GetNumberOfSamples()
        {
            if (chipDefinition == null || chipDefinition.sampleContainer == null)
            {
                return 0;
            }
            return chipDefinition.sampleContainer.iNumberOfWells;
        }

        #endregion

        #region image chambers, blocks and inlets

        public bool IsCameraRotated90or270Degrees()
        {
            int cameraRotation = (int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            return cameraRotation == 90 || cameraRotation == 270;
        }

        /// <summary>
        /// This method returns the mapping method used for samples on the captured image
        /// </summary>
        /// <returns>Either ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn or
        /// ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow</returns>
        public ChipDefinition.ChamberInfo.eMappingMethod GetSampleMappingMethod()
        {
            return GetImageMappingMethod(true);
        }

        /// <summary>
        /// Turns a 0-based sample index along the chip into the 0-based image row or column index:
        /// the order is reversed where the camera rotation turns that chip axis around.
        /// </summary>
        public int GetRotatedSampleImageIndex(int si_index)
        {
            if (chipDefinition == null)
            {
                return si_index;
            }
            return GetRotatedImageIndex(si_index, chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod);
        }

        /// <summary>
        /// Turns a 0-based reagent index along the chip into the 0-based image row or column index.
        /// </summary>
        public int GetRotatedReagentImageIndex(int ri_index)
        {
            if (chipDefinition == null)
            {
                return ri_index;
            }
            return GetRotatedImageIndex(ri_index, chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod);
        }

        private int GetRotatedImageIndex(int index, ChipDefinition.ChamberInfo.eMappingMethod chipMappingMethod)
        {
            if (CCDCamera == null)
            {
                return index;
            }
            ChipDefinition.ChamberInfo info = chipDefinition.CamberInformation;
            int rotation = ((int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5)) % 360;
            bool reversed;
            int count;
            if (chipMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                // along the chip's x axis (ChamberLocator: 180 and 270 degrees run it backwards)
                count = info.NumOfChambersPerBlock.X * info.NumOfBlocks.X;
                reversed = rotation == 180 || rotation == 270;
            }
            else if (chipMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                return index;
            }
            else
            {
                // along the chip's y axis (90 and 180 degrees run it backwards)
                count = info.NumOfChambersPerBlock.Y * info.NumOfBlocks.Y;
                reversed = rotation == 90 || rotation == 180;
            }
            return reversed ? count - 1 - index : index;
        }

        /// <summary>
        /// Number of chamber rows and columns of the captured image (of the given chip definition, or
        /// this run's when null), with the camera rotation applied.
        /// </summary>
        public bool GetImageChamberNumberRowsAndColumns(out int numberOfRows, out int numberOfColumns, ChipDefinition chipDef = null)
        {
            numberOfRows = numberOfColumns = 0;
            ChipDefinition definition = chipDef ?? chipDefinition;
            if (definition == null || definition.CamberInformation == null)
            {
                return false;
            }
            int chipColumns = definition.CamberInformation.NumOfChambersPerBlock.X * definition.CamberInformation.NumOfBlocks.X;
            int chipRows = definition.CamberInformation.NumOfChambersPerBlock.Y * definition.CamberInformation.NumOfBlocks.Y;
            if (CCDCamera != null && CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                numberOfRows = chipColumns;
                numberOfColumns = chipRows;
            }
            else
            {
                numberOfRows = chipRows;
                numberOfColumns = chipColumns;
            }
            return numberOfRows > 0 && numberOfColumns > 0;
        }

        /// <summary>
        /// Number of blocks across (width) and down (height) the captured image.
        /// </summary>
        public void GetBlockSize(ref int width, ref int height)
        {
            width = height = 0;
            if (chipDefinition == null || chipDefinition.CamberInformation == null)
            {
                return;
            }
            if (CCDCamera != null && CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                width = chipDefinition.CamberInformation.NumOfBlocks.Y;
                height = chipDefinition.CamberInformation.NumOfBlocks.X;
            }
            else
            {
                width = chipDefinition.CamberInformation.NumOfBlocks.X;
                height = chipDefinition.CamberInformation.NumOfBlocks.Y;
            }
        }

        /// <summary>
        /// Index into the chip's BlockInfoArray of the block at image block position (bx, by), both from 0.
        /// </summary>
        public int GetBlockIndexFromImageBlockCoordinate(int bx, int by)
        {
            int numCols, numRows;
            GetImageMatrixSize(out numCols, out numRows);
            return GetBlockIndex(bx * numCols, by * numRows);
        }

        /// <summary>
        /// For the image chamber (x, y), both from 0: the index of its block in the chip's BlockInfoArray
        /// and its 0-based positions in that block's sample and reagent inlet mappings.
        /// </summary>
        /// <returns>false when the chamber lies outside the chip or its block is not defined.</returns>
        public bool GetBlockIndexAndReagentSampleChipChamberIndices(int x, int y, out int blockIndex,
            out int sampleChipIndex, out int reagentChipIndex)
        {
            blockIndex = sampleChipIndex = reagentChipIndex = -1;
            if (chipDefinition == null || chipDefinition.CamberInformation == null ||
                chipDefinition.CamberInformation.BlockInfoArray == null || CCDCamera == null)
            {
                return false;
            }

            int numberOfRows, numberOfColumns;
            if (!GetImageChamberNumberRowsAndColumns(out numberOfRows, out numberOfColumns) ||
                x < 0 || y < 0 || x >= numberOfColumns || y >= numberOfRows)
            {
                return false;
            }

            int rotation = (int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            ChamberLocator locator = new ChamberLocator(chipDefinition, rotation);
            Tuple<int, int, int, int> blockAndChamber = locator.ImageToBlock(x, y);

            ChipDefinition.ChamberInfo.BlockInfo[] blocks = chipDefinition.CamberInformation.BlockInfoArray;
            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i].BlockXIndex == blockAndChamber.Item1 + 1 && blocks[i].BlockYIndex == blockAndChamber.Item2 + 1)
                {
                    blockIndex = i;
                    break;
                }
            }
            if (blockIndex < 0)
            {
                return false;
            }

            ChipDefinition.ChamberInfo.BlockInfo block = blocks[blockIndex];
            sampleChipIndex = GetChipChamberIndex(block.SampleToChamberMappingMethod, blockAndChamber.Item3, blockAndChamber.Item4);
            reagentChipIndex = GetChipChamberIndex(block.ReagentToChamberMappingMethod, blockAndChamber.Item3, blockAndChamber.Item4);

            return block.SampeToChamberMapping != null && sampleChipIndex < block.SampeToChamberMapping.Length &&
                   block.ReagentToChamberMapping != null && reagentChipIndex < block.ReagentToChamberMapping.Length;
        }

        private static int GetChipChamberIndex(ChipDefinition.ChamberInfo.eMappingMethod mappingMethod, int chamberX, int chamberY)
        {
            if (mappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                return 0;
            }
            if (mappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return chamberX;
            }
            return chamberY;
        }

        /// <summary>
        /// The sample and reagent inlets (from 1) feeding the image chamber (x, y), both from 0.
        /// </summary>
        /// <param name="inletInfo">The inlet type or detector asked about: the "Primary" reagent inlets of a
        /// chamber column are numbered as GetImmunoColumn numbers them; anything else takes the block mapping.</param>
        /// <returns>false when the chamber is outside the chip's blocks.</returns>
        public bool ChamberImageIndexToInletIndex(int x, int y, object inletInfo, out int si_index, out int ri_index)
        {
            si_index = ri_index = -1;
            int blockIndex, sampleChipIndex, reagentChipIndex;
            if (!GetBlockIndexAndReagentSampleChipChamberIndices(x, y, out blockIndex, out sampleChipIndex, out reagentChipIndex))
            {
                return false;
            }
            ChipDefinition.ChamberInfo.BlockInfo block = chipDefinition.CamberInformation.BlockInfoArray[blockIndex];
            si_index = block.SampeToChamberMapping[sampleChipIndex];
            ri_index = block.ReagentToChamberMapping[reagentChipIndex];
            if ("Primary".Equals(inletInfo) && reagentChipIndex < 18)
            {
                ri_index = reagentChipIndex + 43 - 6 * (reagentChipIndex / 3);
            }
            return true;
        }

        #endregion
    }
}
