using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Images;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// ChipRun class represents a chip run.  A chip run contains a chip definition and a list of sample containers
    /// and reagent containers that are used for this run.
    /// </summary>
    public partial class ChipRun : Element, IParameterStore, IDisposable
    {
        #region D-ID Block

        /// <summary>
        /// Return the numeric ID of the DID block.
        /// </summary>
        /// <param name="x">The x-coordinate (i.e., column) in the captured image.  Starts from zero.</param>
        /// <param name="y">The y-coordinate (i.e., row) in the captured image.  Starts from zero.</param>
        /// <example>
        /// If a chamber located at row 1, column 2, belongs to the D-ID block P02, the numeric ID is 2. 
        /// </example>
        /// <returns>The numeric ID of the DID block.</returns>
        public int GetDIDBlockNumericID(int x, int y)
        {
            // One D-ID block contains only one sub-block;
            if (this.chipDefinition == null)
            {
                return 1;
            }
            if (this.chipDefinition.CamberInformation == null)
            {
                return 1;
            }
            if (this.chipDefinition.CamberInformation.NumOfBlocks.X * this.chipDefinition.CamberInformation.NumOfBlocks.Y <= 0)
            {
                return 1;
            }

            int nblockIdx, nSampleChipIndex, nReagentChipIndex;
            int nBlockNumID = -1;
            if (GetBlockIndexAndReagentSampleChipChamberIndices(x, y, out nblockIdx, out nSampleChipIndex, out nReagentChipIndex))
            {
                try
                {
                    int[] inletIdxArray = ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Sample, nblockIdx);
                    if (nSampleChipIndex < inletIdxArray.Length)
                    {
                        nBlockNumID = inletIdxArray[nSampleChipIndex];
                    }
                }
                catch (Exception)
                {
                }
            }
            return nBlockNumID;
        }

        /// <summary>
        /// Return the short ID of the DID block.
        /// </summary>
        /// <param name="x">The x-coordinate (i.e., column) in the captured image.  Starts from zero.</param>
        /// <param name="y">The y-coordinate (i.e., row) in the captured image.  Starts from zero.</param>
        /// <example>
        /// If a chamber located at row 1, column 2, belongs to the D-ID block P02, the short ID is also "P02".
        /// </example>
        /// <returns>The short ID of the DID block.</returns>
        public string GetDIDBlockShortID(int x, int y)
        {
            return "P" + this.GetDIDBlockNumericID(x, y).ToString("00");
        }

        public string GetDIDBlockIDFromBlockNumbericID(int blockNumID)
        {
            return "Panel" + blockNumID.ToString("00");
        }

        /// <summary>
        /// Given a D-ID block ID (e.g., "Panel01", "Panel02"...), return the zero-based index of the block.
        /// </summary>
        /// <param name="blockID">The ID of the D-ID block.  It's either "Panel01" or "Panel02".</param>
        /// <returns>The zero-based index.  For example, the given blockID is "Panel01", then zero is returned.
        /// If the given blockID is "Panel02", then 1 is returned. </returns>
        public int GetDIDBlockIndexFromBlockID(string blockID)
        {
            // The expected blockID symbol: "Panel01", "Panel02" etc..
            if (string.IsNullOrEmpty(blockID) || blockID.Length < 7)
            {
                return -1;
            }

            string szIndexDigits = blockID.Substring(5, 2);

            int blockIdx = -1;
            try
            {
                int nBlockNumericID = System.Convert.ToInt32(szIndexDigits);
                blockIdx = GetDIDBlockIndexFromBlockNumericID(nBlockNumericID);
            }
            catch (System.Exception)
            {
                ; // Do nothing
            }
            return blockIdx;
        }

        /// <summary>
        /// Given a block numeric ID (e.g., 1, 2, 3, ..), return the block index.
        /// </summary>
        /// <param name="blockNumID">The numeric ID of a D-ID block.  It's 1 for the block "Panel01", and 2 for the block "Panel02".</param>
        /// <returns>The zero-based index. </returns>
        public int GetDIDBlockIndexFromBlockNumericID(int blockNumID)
        {
            int nSearchNumId = blockNumID;
            int blockIdx = -1;
            for (int i = 0; i < this.chipDefinition.CamberInformation.BlockInfoArray.Length; i++)
            {
                if (this.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length == 1 &&
                    this.chipDefinition.CamberInformation.BlockInfoArray[i].SampeToChamberMapping[0] == nSearchNumId)
                {
                    blockIdx = i;
                }
            }
            return blockIdx;
        }

        public int GetDIDBlockNumericIDFromBlockIndex(int blockIndex)
        {
            int blockNumId = -1;
            try
            {
                blockNumId = this.ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Sample, blockIndex)[0];
            }
            catch (Exception)
            {
                ; //Ignore;
            }
            return blockNumId;
        }
        #endregion

        /// <summary>
        /// Return the zero-based block index from the given x, y coordinate.
        /// </summary>
        /// <param name="x">The x-coordinate (i.e., column) in the captured image.  Starts from zero.</param>
        /// <param name="y">The y-coordinate (i.e., row) in the captured image.  Starts from zero.</param>
        /// <example>
        /// If a chamber located at row 1, column 2, belongs to the D-ID block P02, the zero-based index is 1. 
        /// </example>
        /// <returns>The zero-based index of the block.</returns>
        public int GetBlockIndex(int x, int y)
        {
            if (chipDefinition == null)
            {
                return 0;
            }

            if (chipDefinition.CamberInformation == null)
            {
                return 0;
            }
            if (chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y <= 0)
            {
                return 0;
            }
            int nBlockNumID;
            int nSampleChipIndex, nReagentChipIndex;

            if(!GetBlockIndexAndReagentSampleChipChamberIndices(x, y, 
                out nBlockNumID, out nSampleChipIndex, out nReagentChipIndex))
            {
                nBlockNumID = 0;
            }

            return nBlockNumID;
        }

        /// <summary>
        /// Given a zero-based block index, return the coordinate of the top-left chamber of the block.
        /// </summary>
        /// For D-ID chips, there are two blocks, P01 and P02.  For a 48.48 chip, there are 48 chambers
        /// in a block, 24 chambers from row 0 to row 23 for the block P01, and 24 chambers from row 24 to row 47
        /// for the block P02.  Given the index value 0, the top-left sample chamber in P01 is returned, which is
        /// at row 0, column 0.  Given the index value 1, the top-left chamber in P02 is returned, which is at row 24, 
        /// column 0. 
        /// 
        /// <param name="blockIndex">The zero-based block index.</param>
        /// <param name="x">The x-coordinate (i.e., column) of the top-left sample chamber of the block.</param>
        /// <param name="y">The y-coordinate (i.e., rwo) of the top-left sample chamber of the block.</param>
        /// <returns>true if the coordinate is successfully found.  false otherwise.</returns>
        public bool GetFirstImageCoordinateFromBlockIndex(int blockIndex, ref int x, ref int y)
        {
            int x1 = -1;
            int y1 = -1;
            return GetImageCoordinateBoundingBoxFromBlockIndex(blockIndex, ref x, ref y, ref x1, ref y1);
        }

        /// <summary>
        /// Given a zero-based block index, return the bounding box of the block.
        /// </summary>
        /// For D-ID chips, there are two blocks, P01 and P02.  For a 48.48 chip, there are 48 chambers
        /// in a block, 24 chambers from row 0 to row 23 for the block P01, and 24 chambers from row 24 to row 47
        /// for the block P02.  Given the index value 0, the bounding box for the block P01 is returned, which is the
        /// rectangle (0, 0, 47, 23); Given the index value 1, the bounding box for the block P02 is returned, which is 
        /// the rectangle (24, 0, 47, 47).
        /// 
        /// <param name="blockIndex">The zero-based block index.</param>
        /// <param name="x0">The x-coordinate (i.e., column) of the top-left chamber of the block.</param>
        /// <param name="y0">The y-coordinate (i.e., rwo) of the top-left chamber of the block.</param>
        /// <param name="x1">The x-coordinate (i.e., column) of the bottom-left chamber of the block.</param>
        /// <param name="y1">The y-coordinate (i.e., rwo) of the bottom-left chamber of the block.</param>
        /// <returns>true if the bounding box is successfully found.  false otherwise.</returns>
        public bool GetImageCoordinateBoundingBoxFromBlockIndex(int blockIndex, ref int x0, ref int y0, ref int x1, ref int y1)
        {
            int nRotationNeeded = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            ChamberLocator locator = new ChamberLocator(this.chipDefinition, nRotationNeeded);
            Tuple<int,int,int,int> coordinates = locator.BlockIndexToImageBoundingBox(blockIndex);

            x0 = coordinates.Item1;
            y0 = coordinates.Item2;
            x1 = coordinates.Item3;
            y1 = coordinates.Item4;

            return true;
        }

        /// <summary>
        /// Given a chamber x and y coordinates, this function returns the chamber ID.  
        /// 
        /// The low throughput chips that do not follow any standards have chamber IDs that look like "Snn-Amm-rxx".  
        /// For example, "S01-A02-r01".  In addition, for matrix plus, it has chamber ID like "S01-A02-s1-r1". 
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <returns>The chamber ID.  Empty if all the chambers don't have sample and reagent defined.</returns>
        public string GetChamberID(int x, int y)
        {

            if (this.ApplicationType == VelnoRiaApplications.DID || 
                (this.ApplicationType == VelnoRiaApplications.MeltingCurve && chipDefinition.CamberInformation.NumOfBlocks.X > 1 && chipDefinition.CamberInformation.NumOfBlocks.Y > 1))
            {
                return this.GetDIDChamberID(x, y);
            }


            string szSample, szReagent;
            int si_index, ri_index;
            bool bSampleInletIndex = false;
            if (ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
            {
                if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
                {
                    szSample = "S" + si_index.ToString("000");
                }
                else
                {
                    szSample = "S" + si_index.ToString("00");
                }
                if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                {
                    szReagent = "A" + ri_index.ToString("000");
                }
                else
                {
                    szReagent = "A" + ri_index.ToString("00");
                }
                bSampleInletIndex = true;
            }
            else
            {
                szSample = "R" + (y + 1).ToString("00");
                szReagent = "C" + (x + 1).ToString("00");
            }

            StringBuilder builder = new StringBuilder();

            const int zeroBasedOffset = 1;
            const int numberOfReplicate = 2;

            builder.Append(szSample);
            builder.Append("-");
            builder.Append(szReagent);

            // Append the replicate information
            if (bSampleInletIndex && chipDefinition.IsSampleReplicated())
            {
                int sampleReplicateIndex = GetSampleReplicateIndex(si_index, x, y);

                if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
                {
                    builder.Append("-r");
                    switch (sampleReplicateIndex)
                    {
                        case 0:
                            builder.Append(((si_index * numberOfReplicate) - zeroBasedOffset).ToString());
                            break;
                        case 1:
                            builder.Append(((si_index * numberOfReplicate)).ToString());
                            break;
                    }
                }
                else
                {
                    builder.Append("-s");
                    builder.Append((sampleReplicateIndex + zeroBasedOffset).ToString());
                }
            }
            if (bSampleInletIndex && chipDefinition.IsReagentReplicated())
            {
                int reagentReplicateIndex = GetReagentReplicateIndex(ri_index, x, y);
                builder.Append("-r");
                builder.Append((reagentReplicateIndex + zeroBasedOffset).ToString());
            }

            return builder.ToString();
        }

        private int NumberOfReagentChambersOnAsymmetricalChip()
        {
            int nReagents = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * this.chipDefinition.CamberInformation.NumOfBlocks.Y;
            if (this.GetReagentMappingMethod() != ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                nReagents = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * this.chipDefinition.CamberInformation.NumOfBlocks.X;
            }
            return nReagents;
        }

        /// <summary>
        /// Given a chamber x and y coordinates on the captured D-ID image, this function returns the chamber ID.  
        /// 
        /// The D-ID chips have IDs that look like "P01-X01-Y01", where P01 is the first D-ID block.  As the 
        /// additional changes for D-ID, the numbering changes starts with one, not zero.  
        /// For example, "P02-X01-Y02"
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <returns>The D-ID chamber ID.</returns>
        private string GetDIDChamberID(int x, int y)
        {
            int idx;
            int idy;
            int chamberPerAssayXOnChip = 0;
            int chamberPerAssayYOnChip = 0;

            int chamberPerBlockForImageX = 1;
            int chamberPerBlockForImageY = 1;

            if(this.chipDefinition != null && CCDCamera != null)
            {
                if (CCDCamera.IsDirectionRotatedBy90Degrees)
                {
                    chamberPerBlockForImageX = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                    chamberPerBlockForImageY = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                }
                else
                {
                    chamberPerBlockForImageX = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                    chamberPerBlockForImageY = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                }

                idx = x % chamberPerBlockForImageX + 1;
                idy = y % chamberPerBlockForImageY + 1;
            }
            else
            {
                idx = x + 1;
                idy = y + 1;
            }
                return this.GetDIDBlockShortID(x, y) + "-X" + idx.ToString("00") + "-Y" + idy.ToString("00");
        }

        /// <summary>
        /// Given a sample inlet index (0-based), this function returns the sample name, i.e. S01, S95, etc.
        /// </summary>
        /// <param name="si_index">Sample inlet index.</param>
        /// <param name="withPrefix">Indicate if the name has prefix like "Sample", or not.</param>
        /// <returns>The sample inlet name, i.e. "S01", "S95", etc.</returns>
        public string GetSampleInletIndexName(int si_index, bool withPrefix)
        {
            string szPrefix = "";
            if (withPrefix)
            {
                szPrefix = "S";
            }
            string szName;
            if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                szName = szPrefix + si_index.ToString("000");
            }
            else
            {
                szName = szPrefix + si_index.ToString("00");
            }
            return szName;
        }

        /// <summary>
        /// Given a sample inlet index (0-based), this function returns the sample name, i.e. C1, R95.  Rotation is
        /// considered in the name.  If the chip is rotated by 90 degree, C1 will be returned even if the input index
        /// is 95.
        /// </summary>
        /// <param name="si_index">Sample inlet index.</param>
        /// <param name="withPrefix">Indicate if the name has prefix like "Column" or "Row".</param>
        /// <returns>The sample image name looks like "C1" or "R95". </returns>
        public string GetSampleImageIndexName(int si_index, bool withPrefix)
        {
            string szPrefix = "";
            if (withPrefix)
            {
                if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    szPrefix = "C";
                }
                else
                {
                    szPrefix = "R";
                }
            }

            si_index = GetRotatedSampleImageIndex(si_index);
            
            string szName;            
            if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                szName = szPrefix + (si_index + 1).ToString("000");
            }
            else
            {
                szName = szPrefix + (si_index + 1).ToString("00");
            }
            return szName;
        }


        /// <summary>
        /// Given a sample inlet index (0-based), this function returns the sample name, i.e. C1, R95.  Rotation is
        /// considered in the name.  If the chip is rotated by 90 degree, C1 will be returned even if the input index
        /// is 95.
        /// </summary>
        /// <param name="sampleChipIndex">Sample inlet index.</param>
        /// <param name="withPrefix">Indicate if the name has prefix like "Column" or "Row".</param>
        /// <returns>The sample image name looks like "C1" or "R95". </returns>
        public string GetSampleChipIndexName(int sampleChipIndex, bool withPrefix)
        {
            string szPrefix = string.Empty;
            if (withPrefix)
            {
                if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    szPrefix = "C";
                }
                else
                {
                    szPrefix = "R";
                }
            }

            string szFormat = "00";
            if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
            {
                szFormat = "000";
            }

            string szIndexedName = szPrefix + (sampleChipIndex + 1).ToString(szFormat);

            return szIndexedName;
        }


        public System.Collections.Generic.List<int> GetIndicesOfSampleWithGivenConcentration(string GivenSampleName, double GivenConc)
        {
            int n = 0;
            if (this.chipDefinition != null &&
                this.chipDefinition.sampleContainer != null)
            {
                n = this.chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (n < 1)
            {
                return null;
            }
            System.Collections.Generic.List<int> arIndices = new System.Collections.Generic.List<int>();
            if (this.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < n; i++)
                {
                    string SampleName = GetSampleName(i, 0);
                    double conc = GetSampleRelativeConc(i, 0);
                    if (SampleName == GivenSampleName && conc == GivenConc)
                    {
                        arIndices.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    string ReagentName = GetSampleName(0, i);
                    double conc = GetSampleRelativeConc(0, i);
                    if (ReagentName == GivenSampleName && conc == GivenConc)
                    {
                        arIndices.Add(i);
                    }
                }
            }
            return arIndices;
        }


        /// <summary>
        /// Get names of standard samples
        /// </summary>
        /// <param name="arStandardNames">names of standard samples</param>
        public int GetStandardSampleNamesAndConcentrations(out System.Collections.Generic.List<string> arStandardNames,
            out System.Collections.Generic.List<double> arStandardConc)
        {
            arStandardNames = new System.Collections.Generic.List<string>();
            arStandardConc = new System.Collections.Generic.List<double>();
            foreach (SampleChambersIterator sampleChambersIt in this.ChipSamplesIterator)
            {
                Point sampleFirstChamber = sampleChambersIt[0];
                // Use sample at (x, y)= first chamber position in [SampleChambersIterator].
                int si_x = sampleFirstChamber.X;
                int si_y = sampleFirstChamber.Y;

                string sn = GetSampleName(si_x, si_y);
                string st = GetSampleTypeName(si_x, si_y);
                double conc = GetSampleRelativeConc(si_x, si_y);
                if (st == eDNASampleType.Standard.ToString())
                {
                    bool notfound = true;
                    for (int i = 0; i < arStandardNames.Count; i++)
                    {
                        if (arStandardNames[i] == sn && arStandardConc[i] == conc)
                        {
                            notfound = false;
                            break;
                        }
                    }
                    if (notfound)
                    {
                        arStandardNames.Add(sn);
                        arStandardConc.Add(conc);
                    }
                }
            }
            return arStandardNames.Count;
        }

        /// <summary>
        /// Get names of samples
        /// </summary>
        /// <returns>names of samples</returns>
        public System.Collections.Generic.List<string> GetSampleNames()
        {
            int n = 0;
            if (this.chipDefinition != null &&
                this.chipDefinition.sampleContainer != null)
            {
                n = this.chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (n < 1)
            {
                return null;
            }
            System.Collections.Generic.List<string> arSampleNames = new System.Collections.Generic.List<string>();
            for (int i = 0; i < n; i++)
            { 
                string ReagentName = GetSampleName(i + 1);
                if (!arSampleNames.Contains(ReagentName))
                {
                    arSampleNames.Add(ReagentName);
                }
            }
            return arSampleNames;
        }

        /// <summary>
        /// Check if the chip outputs contains multiple concentration
        /// </summary>
        public bool ContainMultipleSampleConcentration()
        {
            DNASampleContainer dnaSampleOutput = (sampleContainer as DNASampleContainer);
            double conc = 0.0;
            if (dnaSampleOutput != null)
            {
                DNASample s = ((dnaSampleOutput.GetSample(1, 1)) as DNASample);
                conc = s != null ? s.GetRelativeConcentration() : double.NaN;
                for (int i = 0; i < dnaSampleOutput.iNumberOfColumns; i++)
                {
                    for (int j = 0; j < dnaSampleOutput.iNumberOfRows; j++)
                    {
                        s = ((dnaSampleOutput.GetSample(i + 1, j + 1)) as DNASample);
                        if (s == null)
                            continue;
                        if (double.IsNaN(conc))
                            conc = s.GetRelativeConcentration();
                        if (conc != s.GetRelativeConcentration())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region Immuno-related functions. for 2.5 release


        /// <summary>
        /// Given a image chamber x and y coordinate, compute the image row name
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <returns> The image row name</returns>
        /// <remarks> It looks up the row name value from the immuno container. If it is not found, we will
        /// just return the default based on the image row number:
        ///        A05      A06      A07  ...
        ///      -------- -------- --------
        ///  R1 |   S05 |  |   S06 |  |   S07 | ...
        ///     |       |  |       |--|       |--...
        ///      -------- -------- -------- 
        /// If the image row index = 1, it will use "R"+ ((image row index) +1). </remarks>
        public ImmunoComponentSolutionMix GetImmunoRow(int x, int y)
        {
            ImmunoComponentSolutionMix solution = null;
            int block_index, si, ri;
            if (this.ImmunoRowsContainer!=null && this.ImmunoRowsContainer.IsContentDefined()
                && GetBlockIndexAndReagentSampleChipChamberIndices(x, y, out block_index, out si, out ri))
            {
                int sample_index = ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Sample, block_index)[si];
                if (this.ImmunoRowsContainer.ContainerType == eContainerType.FICC)
                {
                    solution = this.ImmunoRowsContainer[(sample_index - 1)];
                }
                else 
                {
                    int targetWellIndex = -1;
                    if (this.ImmunoRowsContainer.ToChipContainerMapping.WellMapLookup(sample_index, ref targetWellIndex))
                    {
                        if (this.ImmunoRowsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                        {
                            ContainerWell well = this.ImmunoRowsContainer.ToChipContainerMapping.GetSourceWell(targetWellIndex);
                            targetWellIndex = (well.ColumnIndex - 1) * this.ImmunoRowsContainer.iNumberOfRows + well.RowNumericIndex;
                        }
                        solution = this.ImmunoRowsContainer[(targetWellIndex - 1)];
                    }
                }

            }
            return solution;
        }

        /// <summary>
        /// Given a image chamber x and y coordinate, compute the image row name
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <returns> The image row name</returns>
        /// <remarks> It looks up the row name value from the immuno container. If it is not found, we will
        /// just return the default based on the image row number:
        ///        A05      A06      A07  ...
        ///      -------- -------- --------
        ///  R1 |   S05 |  |   S06 |  |   S07 | ...
        ///     |       |  |       |--|       |--...
        ///      -------- -------- -------- 
        /// If the image row index = 1, it will use "R"+ ((image row index) +1). </remarks>
        public string GetImmunoRowName(int x, int y)
        {
            ImmunoComponentSolutionMix s = GetImmunoRow(x, y);
            string name;
            if (s != null)
            {
                name = s.Name;
            }
            else
            {
                int si_index, ri_index;
                if (ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
                {
                    name = "S" + si_index.ToString("00");
                }
                else
                {
                    name = "R" + (y + 1).ToString("00");
                }
            }
            return name;
        }

        public string GetImmunoRowID(int x, int y)
        {
            int si_index, ri_index;
            string name = string.Empty;

            const int zeroBasedOffset = 1;
            const int numberOfReplicate = 2;

            if (ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
            {
                name = si_index.ToString("00");

                int sampleReplicateIndex = GetSampleReplicateIndex(si_index, x, y);

                switch (sampleReplicateIndex)
                {
                    case 0:
                        name = ((si_index * numberOfReplicate) - zeroBasedOffset).ToString();
                        break;
                    case 1:
                        name = ((si_index * numberOfReplicate)).ToString();
                        break;
                }
            }
            return name;
        }

        /// <summary>
        /// Given an image chamber x and y coordinate, compute the image column ID
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <returns> The image column ID</returns>
        public string GetImmunoColumnID(int x, int y)
        {
            int blockIndex, reagentIndex;
            
            string name = string.Empty;
            ChamberImageIndexToInletIndex(x, y, null, out blockIndex, out reagentIndex);

            switch (reagentIndex % 3)
            {
                case 0:
                    name = (reagentIndex - 2).ToString();
                    break;
                case 1:
                    name = (reagentIndex + 2).ToString();
                    break;
                case 2:
                    name = (reagentIndex).ToString();
                    break;
            }

            return name;
        }


        public string GetImmunoRowTypeName(int x, int y)
        {
            ImmunoComponentSolutionMix s = GetImmunoRow(x, y);
            if (s!=null)
            {
                return s.GetTypeName();
            }
            return "";
        }



        private int GetNumberOfReagentColumn()
        {
            int nReagentCount = 0;

            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                nReagentCount = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * this.chipDefinition.CamberInformation.NumOfBlocks.X;
            }
            else
            {
                nReagentCount = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * this.chipDefinition.CamberInformation.NumOfBlocks.Y;
            }
            return nReagentCount;
        }
        /// <summary>
        /// Given a image chamber x and y coordinate, compute the image column name
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="szInletType">Primary or Secondary</param>
        /// <returns> The image row name</returns>
        /// <remarks> It looks up the column name value from the immuno container. If it is not found, we will
        /// just return the default based on the image row number:
        ///        A05      A06      A07  ...
        ///      -------- -------- --------
        ///  R1 |   S05 |  |   S06 |  |   S07 | ...
        ///     |       |  |       |--|       |--...
        ///      -------- -------- -------- 
        /// If the image row index = 1, it will use "R"+ ((image row index) +1). </remarks>
        public ImmunoComponentSolutionMix GetImmunoColumn(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix solution = null;
            int block_index, si, ri;
            if (this.ImmunoColumnsContainer != null && this.ImmunoColumnsContainer.IsContentDefined()
                && GetBlockIndexAndReagentSampleChipChamberIndices(x, y, out block_index, out si, out ri))
            {
                int reagent_index = ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Reagent, block_index)[ri];

                if (szInletType.CompareTo("Primary") == 0)
                {
                    if (0 <= ri && ri <= 2)
                    {
                        reagent_index = ri + 43;
                    } 
                    else if (3 <= ri && ri <= 5)
                    {
                        reagent_index = ri + 37;
                    }
                    else if (6 <= ri && ri <= 8)
                    {
                        reagent_index = ri + 31;
                    }
                    else if (9 <= ri && ri <= 11)
                    {
                        reagent_index = ri + 25;
                    }
                    else if (12 <= ri && ri <= 14)
                    {
                        reagent_index = ri + 19;
                    }
                    else if (15 <= ri && ri <= 17)
                    {
                        reagent_index = ri + 13;
                    }
                }
                if (this.ImmunoColumnsContainer.ContainerType == eContainerType.FICC)
                {
                    solution = this.ImmunoColumnsContainer[(reagent_index - 1)];
                }
                else
                {
                    int targetWellIndex = -1;
                    if (this.ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(reagent_index, ref targetWellIndex))
                    {
                        if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                        {
                            ContainerWell well = this.ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(targetWellIndex);
                            targetWellIndex = (well.ColumnIndex - 1) * this.ImmunoColumnsContainer.iNumberOfRows + well.RowNumericIndex;
                        }
                        solution = this.ImmunoColumnsContainer[(targetWellIndex - 1)];
                    }
                }

            }
            return solution;
        }

        /// <summary>
        /// Finds the column and row location of the "other well" of the current well index.
        /// </summary>
        /// <returns>true if the other well is found.</returns>
        public bool GetImmunoColumnOtherWellLocation(int nCurrentWellIndex, out int nColumnIndex, out int nRowIndex)
        {
            int nOtherIndex = GetImmunoColumnOtherWellIndex(nCurrentWellIndex);
            nColumnIndex = nRowIndex = -1;
            bool rv = false;
            if (nOtherIndex >= 1)
            {
                if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                {
                    nColumnIndex = (nOtherIndex - 1) / this.ImmunoColumnsContainer.iNumberOfRows + 1;
                    nRowIndex = (nOtherIndex - 1) % this.ImmunoColumnsContainer.iNumberOfRows + 1;
                } 
                else
                {
                    nColumnIndex = (nOtherIndex - 1) % this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                    nRowIndex = (nOtherIndex - 1) / this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                }
                rv = true;
            }
            return rv;
        }


        /// <summary>
        /// This returns the well index of the other immuno column container well that belongs to gene expression.
        /// </summary>
        /// <returns> -1 when not asigned, or [1,number of wells] when assigned </returns>
        /// <remarks>For an asymmetrical chip (48.48), The "other well" of A01 is A49. For a matrix chip (48.24), 
        /// the "other well" of A01 is A25 </remarks>
        public int GetImmunoColumnOtherWellIndex(int nCurrentWellIndex)
        {
            if (this.ImmunoColumnsContainer == null || nCurrentWellIndex < 1)
            {
                return -1;
            }
            if (this.ImmunoColumnsContainer.ContainerType == eContainerType.FICC)
            {
                return GetImmumoColumnOtherInletIndex(nCurrentWellIndex);
            }
            else
            {
                if (this.ImmunoColumnsContainer.ToChipContainerMapping != null)
                {
                    int targetWellIndex = -1;
                    ContainerWell well = this.ImmunoColumnsContainer.ToChipContainerMapping.GetTargetWell(nCurrentWellIndex);
                    targetWellIndex = well.Index;
                    int nOtherInletIndex = GetImmumoColumnOtherInletIndex(targetWellIndex);
                    int targetOtherWellIndex = -1;
                    if (this.ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(nOtherInletIndex, ref targetOtherWellIndex))
                    {
                        if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                        {
                            well = this.ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(targetOtherWellIndex);
                            targetOtherWellIndex = (well.ColumnIndex - 1) * this.ImmunoColumnsContainer.iNumberOfRows + well.RowNumericIndex;
                        }
                        return targetOtherWellIndex;
                    }
                }
                return -1;
            }
        }

        private int GetImmumoColumnOtherInletIndex(int nCurrentInletIndex)
        {
            string szCurrentWellType = this.chipDefinition.reagentContainer.ActualInletTypes[nCurrentInletIndex - 1];
            int nTraveledIndex = -1;
            // travel from beginning till current well index
            for (int i = 0; i < this.chipDefinition.reagentContainer.ActualInletTypes.Length; i++)
            {
                if (this.chipDefinition.reagentContainer.ActualInletTypes[i] == szCurrentWellType)
                {
                    nTraveledIndex++;
                    if (this.ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Reagent, 0)[i] == nCurrentInletIndex)
                    {
                        break;
                    }
                }
            }
            // travel from the beginning again, counting the same number of other wells
            int nReverseTraveledIndex = -1;
            for (int i = 0; i < this.chipDefinition.reagentContainer.ActualInletTypes.Length; i++)
            {
                if (this.chipDefinition.reagentContainer.ActualInletTypes[i] != szCurrentWellType)
                {
                    nReverseTraveledIndex++;
                    if (nReverseTraveledIndex == nTraveledIndex)
                    {
                        return this.ChipChamberIndexToInletIndexMapping(ContainerWell.WellType.Reagent,0)[i];
                    }
                }
            }
            return -1;
        }


        public string GetImmunoColumnName(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix s = GetImmunoColumn(x, y, probeTypeName, szInletType);
            string name;
            if (s != null)
            {
                name = s.Name;
            }
            else
            {
                int si_index, ri_index;
                if (ChamberImageIndexToInletIndex(x, y, szInletType, out si_index, out ri_index))
                {
                    if (szInletType == "Secondary")
                    {
                        name = "T" + ri_index.ToString("00");
                    }
                    else if (szInletType == "Primary")
                    {
                        name = "B" + ri_index.ToString("00");
                    }
                    else
                    {
                        name = "A" + ri_index.ToString("00");
                    }
                }
                else
                {
                    name = "C" + (y + 1).ToString("00");
                }
            }
            return name;
        }

        public string GetImmunoColumnTypeName(int x, int y, string probeTypeName, string szInletType)
        {
            ImmunoComponentSolutionMix s = GetImmunoColumn(x, y, probeTypeName, szInletType);
            if (s != null)
            {
                return s.GetTypeName();
            }
            return string.Empty;
        }
        #endregion

        #region sample (analyte) related and helper functions
        /// <summary>
        /// This function gets the sample name from a given image chamber coordinate.
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The y coordinate of the chamber.  The value starts from zero.</param>
        /// <returns>The name of the sample in the given chamber. The format is "SNN" where SNN is the first sample's well number.</returns>
        public string GetSampleName(int x, int y)
        {
            Sample s = GetSample(x, y);
            string name;
            if (s != null)
            {
                name = s.Name;
            }
            else
            {
                int si_index, ri_index;
                if (ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
                {
                    if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
                    {
                        name = "S" + si_index.ToString("000");
                    }
                    else
                    {
                        name = "S" + si_index.ToString("00");
                    }
                }
                else
                {
                    if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
                    {
                        name = "R" + (y + 1).ToString("000");
                    }
                    else
                    {
                        name = "R" + (y + 1).ToString("00");
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// This function gets the sample ID (barcode) from a given image chamber coordinate.
        /// </summary>
        /// <param name="x">The x coordinate of the chamber.  The value starts from zero.</param>
        /// <param name="y">The y coordinate of the chamber.  The value starts from zero.</param>
        /// <returns>The barcode of the sample in the given chamber, or an empty string if there is no sample.</returns>
        public string GetSampleID(int x, int y)
        {
            Sample s = GetSample(x, y);
            string id = string.Empty;
            if (s != null)
            {
                id = s.Barcode;
            }
            return id;
        }



        /// <summary>
        /// This function gets the sample name from a given image inlet.  Note that a well index in ContainerBase starts
        /// from 1.
        /// </summary>
        /// <remarks>
        /// In Element, the chamber index 
        /// starts from 0.  In sample, reagent, and image containers, the index starts from 1.  This function uses the
        /// index that starts from 1.
        /// </remarks>
        /// <param name="inlet_Index">The index to chamber to search the sample name.  It starts from 1.</param>
        /// <returns>The name of the sample in the given chamber. The format is "SNN" where SNN is the first sample's well number.</returns>
        public string GetSampleName(int inlet_Index)
        {
            Sample s = GetSampleByInlet(inlet_Index);
            string name;
            if (s != null)
            {
                name = s.Name;
            }
            else 
            {
                if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
                {
                    name = "S" + inlet_Index.ToString("000");
                }
                else
                {
                    name = "S" + inlet_Index.ToString("00");
                }
            }
            return name;
        }




        public string GetSampleTypeName(int x, int y)
        {
            Sample s = GetSample(x, y);
            if (s != null)
            {
                return s.GetTypeName();
            }
            return "Unknown";
        }

        public string GetSampleTypeName(int inlet_Index)
        {
            Sample s = GetSampleByInlet(inlet_Index);
            if (s != null)
            {
                return s.GetTypeName();
            }
            return "Unknown";
        }

        /// <summary>
        /// Given a image coordinate (x,y), this function returns the relative concentration of the sample in that chamber.
        /// 1 will be returned if not found.
        /// </summary>
        public double GetSampleRelativeConc(int x, int y)
        {
            Sample s = GetSample(x, y);
            if (s != null)
            {
                return s.GetRelativeConcentration();
            }
            return 1.0;
        }

        /// <summary>
        /// Given a image coordinate (x,y), this function returns the name of the assigned reference for the sample in that chamber.
        /// empty string is returned if not not found.
        /// </summary>
        public string GetSampleReferenceName(int x, int y)
        {
            Sample s = GetSample(x, y);
            if (s != null)
            {
                return (s.CompareRefToID != null) ? s.CompareRefToID : string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Check if a givenchip containts sample other assigned
        /// </summary>
        /// <returns>true if the optical chip containts sample (not empty wells)</returns>
        public bool SampleContainReference()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int j = 0; j < this.sampleContainer.iNumberOfRows; j++)
            {
                for (int i = 0; i < this.sampleContainer.iNumberOfColumns; i++)
                {
                    if (this.sampleContainer.IsWellUsed(i + 1, j + 1))
                    {
                        Sample sp = this.sampleContainer.GetSample(i + 1, j + 1);
                        if (sp != null && sp.CompareRefToID != null && sp.CompareRefToID.Length >= 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a givenchip containts sample other than optical control
        /// </summary>
        /// <returns>true if the optical chip containts sample other than optical control</returns>
        public bool SampleContainControl()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int j = 0; j < this.sampleContainer.iNumberOfRows; j++)
            {
                for (int i = 0; i < this.sampleContainer.iNumberOfColumns; i++)
                {
                    if (this.sampleContainer.IsWellUsed(i + 1, j + 1))
                    {
                        DNASample sp = this.sampleContainer.GetSample(i + 1, j + 1) as DNASample;
                        if (sp != null && sp.SampleType == eDNASampleType.Control)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if a givenchip containts sample other than optical control
        /// </summary>
        /// <returns>true if the optical chip containts sample other than optical control</returns>
        public bool SampleContainStandards()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int j = 0; j < this.sampleContainer.iNumberOfRows; j++)
            {
                for (int i = 0; i < this.sampleContainer.iNumberOfColumns; i++)
                {
                    if (this.sampleContainer.IsWellUsed(i + 1, j + 1))
                    {
                        DNASample sp = this.sampleContainer.GetSample(i + 1, j + 1) as DNASample;
                        if (sp != null && sp.SampleType == eDNASampleType.Standard)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region reagent-related functions

        /// <summary>
        /// This method returns the mapping method used for reagents on the captured image
        /// </summary>
        /// <returns>Either ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn or
        /// ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow</returns>
        public ChipDefinition.ChamberInfo.eMappingMethod GetReagentMappingMethod()
        {
            return GetImageMappingMethod(false);
        }

        /// <summary>
        /// The chip's sample (ofSamples) or reagent mapping method as seen on the captured image.
        /// </summary>
        private ChipDefinition.ChamberInfo.eMappingMethod GetImageMappingMethod(bool ofSamples)
        {
            ChipDefinition.ChamberInfo.eMappingMethod mappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;

            if(this.chipDefinition != null && CCDCamera != null)
            {
                ChipDefinition.ChamberInfo.BlockInfo blockInfo = chipDefinition.CamberInformation.BlockInfoArray[0];
                mappingMethod = ofSamples ? blockInfo.SampleToChamberMappingMethod : blockInfo.ReagentToChamberMappingMethod;
                if (CCDCamera.IsDirectionRotatedBy90Degrees)
                {
                    if (mappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                    {
                        mappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
                    }
                    else if (mappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                    {
                        mappingMethod = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
                    }
                }
            }
            return mappingMethod;
        }

        /// <summary>
        /// This method returns the reagent inlet name given a zero-based reagent inlet index.  For the rotated image, 
        /// since the inlet index and the inlet name do not change, this method just returns the reagent inlet name
        /// of the index.
        /// </summary>
        /// <param name="ri_index">Zero-based reagent inlet index.</param>
        /// <param name="withPreFix">Flag to indicate if the name should contain "Reagent" prefix or not.</param>
        public string GetReagentInletIndexName(int ri_index, bool withPreFix)
        {
            string szPreFix = "";
            if (withPreFix)
            {
                szPreFix = "A";
            }
            string szName = "";
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                szName = szPreFix + ri_index.ToString("000");
            }
            else
            {
                szName = szPreFix + ri_index.ToString("00");
            }
            return szName;
        }

        /// <summary>
        /// This method returns the reagent image name given a zero-based reagent index.  For the rotated image, this
        /// method checks the rotation flag, and returns an alternative reagent image name based on the rotation. For
        /// example, for a chip with 48 rows and 48 columns, an index of 35 will return the image name "C36" if the 
        /// chip is rotated by 90 degrees.
        /// </summary>
        /// <param name="ri_index">Zero-based reagent index.</param>
        /// <param name="withPreFix">Flag to indicate if the name should contain "Reagent" prefix or not.</param>
        public string GetReagentImageIndexName(int ri_index, bool withPreFix)
        {
            string szPreFix = "";
            if (withPreFix)
            {                
                if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    szPreFix = "C";
                }
                else
                {
                    szPreFix = "R";
                }
            }

            ri_index = GetRotatedReagentImageIndex(ri_index);

            string szName;
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                szName = szPreFix + (ri_index + 1).ToString("000");
            }
            else
            {
                szName = szPreFix + (ri_index + 1).ToString("00");
            }
            return szName;
        }

        
        /// <summary>
        /// This method returns the reagent image name in row/column given a zero-based reagent chip index. 
        /// </summary>
        /// <param name="reagentChipIndex">Zero-based reagent chip index.</param>
        /// <param name="withPrefix">Flag to indicate if the name should contain "R/C" prefix or not.</param>
        public string GetReagentChipIndexName(int reagentChipIndex, bool withPrefix)
        {
            string szPreFix = string.Empty;
            if (withPrefix)
            {
                if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    szPreFix = "C";
                }
                else
                {
                    szPreFix = "R";
                }
            }

            string szFormat = "00";
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                szFormat = "000";
            }

            string szIndexedName = szPreFix + (reagentChipIndex+1).ToString(szFormat);

            return szIndexedName;
        }

        public List<Point> GetMatchedChamberLocations(string probeTypeName, 
            string reagentName, string standardSampleName, double standardSampleConcentration)
        {
            int n = 0;
            if (this.chipDefinition != null &&
                this.chipDefinition.reagentContainer!=null)
            {
                n = this.chipDefinition.reagentContainer.iNumberOfWells;
            }
            if (n < 1)
            {
                return null;
            }
            int m=0;
            if (this.chipDefinition != null &&
                this.chipDefinition.sampleContainer != null)
            {
                m = this.chipDefinition.sampleContainer.iNumberOfWells;
            }
            if (m < 1)
            {
                return null;
            }

            double minDiff = 1E-12;

            List<Point> list = new List<Point>();
            ChipIteratorOrdering curr = ChipAssaysIterator.Ordering;
            ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            foreach (AssayChambersIterator assayIt in ChipAssaysIterator)
            {
                foreach (Point p in assayIt)
                {
                    int x = p.X;
                    int y = p.Y;

                    string name = GetReagentName(x, y, probeTypeName);
                    if (reagentName != name)
                    {
                        // Because the chamber belonging to the same assay are contiguous, exit after first miss-match
                        break;
                    }

                    string sn = GetSampleName(x, y);
                    double conc = GetSampleRelativeConc(x, y);
                    if (standardSampleName == sn && Math.Abs(standardSampleConcentration - conc) < minDiff)
                    {
                        list.Add(p);
                    }
                }
            }

            ChipAssaysIterator.Ordering = curr;
            return list;
        }

        /// <summary>
        /// Get reagent inlet index values by given Reagent name. 
        /// </summary>
        /// <param name="GivenReagentName">given Reagent name. </param>
        public List<int> GetIndicesOfReagent(string GivenReagentName, string probeTypeName)
        {
            int n = 0;
            if (this.chipDefinition != null &&
                this.chipDefinition.reagentContainer != null)
            {
                n = this.chipDefinition.reagentContainer.iNumberOfWells;
            }
            if (n < 1)
            {
                return null;
            }
            List<int> arReagentIndex0 = new List<int>();
            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < n; i++)
                {
                    string ReagentName = GetReagentName(i, 0, probeTypeName);
                    if (ReagentName == GivenReagentName)
                    {
                        arReagentIndex0.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    string ReagentName = GetReagentName(0, i, probeTypeName);
                    if (ReagentName == GivenReagentName)
                    {
                        arReagentIndex0.Add(i);
                    }
                }
            }
            return arReagentIndex0;
        }

        /// <summary>
        /// Get reagent Names. 
        /// </summary>
        public List<string> GetReagentNames(string probeTypeName)
        {
            int n = 0;
            if (this.chipDefinition != null &&
                this.chipDefinition.reagentContainer != null)
            {
                n = this.chipDefinition.reagentContainer.iNumberOfWells;
            }
            if (n < 1)
            {
                return null;
            }
            List<string> arReagentNames = new List<string>();
            ChipIteratorOrdering curr = ChipAssaysIterator.Ordering;
            ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            foreach (AssayChambersIterator assayIt in ChipAssaysIterator)
            {
                string name = GetReagentName(assayIt[0].X, assayIt[0].Y, probeTypeName);
                if (!arReagentNames.Contains(name))
                {
                    arReagentNames.Add(name);
                }
            }
            ChipAssaysIterator.Ordering = curr;
            return arReagentNames;
        }


        /// <summary>
        /// This method searches for the first reagent chamber after the given coordinate x0 and y0.  The search 
        /// happens from the left to right from the chamber at x0 + 1 and reaches the end of the row.  Then the search
        /// goes to the first column of the next row.
        /// 
        /// This method does not support multi-block chips.
        /// </summary>
        /// <param name="x0">The zero-based chamber column index.</param>
        /// <param name="y0">The zero-based chamber row index.</param>
        /// <param name="szReagentName">The querying reagent name.</param>
        /// <param name="szProbeTypeName">The querying primer name.  This can be an empty string if the probe
        /// name is not assigned before.</param>
        /// <param name="next_x">The found column index if it is found.</param>
        /// <param name="next_y">The found row index if it is found.</param>
        /// <returns>false if the search buffer overflows or the given reagent name is not found in the given range.
        /// true if the given reagent chamber is found in between, and next_x and next_y index are both set to positive
        /// value to locate where the reagent chamber is.</returns>
        public bool GetNextReagentChamberPosition(int x0, int y0, string szReagentName, string szProbeTypeName,
            out int next_x, out int next_y)
        {
            int n, m;
            n = m = 48;
            next_x = -1;
            next_y = -1;
            // First, check if the x and y index is out of bound.  If yes, set x0 = 0; y0 = 0; and [n,m] to total number of chambers.
            // n is the row number, m is the column number.
            if (!GetImageChamberNumberRowsAndColumns(out n, out m, null))
            {
                return false;
            }
            if (x0 < 0 || y0 < 0)
            {
                x0 = y0 = 0;
            }
            else
            {
                x0++;  // Move to the next column index.
                if (x0 >= m)
                {
                    x0 = 0;
                    y0++;  // Move to the next row index.
                }
            }
            //
            // Second, search the reagents from the chamber at
            // (x0 + 1, y0), (x0 + 2, y0), (x0 + 3, y0), all the way toward the end of the line and then continue the first
            // element in the next row (x0=0, y=y0+1) until it finds the reagent name that is the same as the given string.
            //
            for (int y = y0; y < n; y++)
            {
                int wx = 0;
                if (y == y0)
                {
                    wx = x0;
                }
                for (int x = wx; x < m; x++)
                {
                    string au = GetReagentName(x, y, szProbeTypeName);
                    if (au == szReagentName || (string.IsNullOrEmpty(au) && string.IsNullOrEmpty(szReagentName)))
                    {
                        next_x = x;
                        next_y = y;
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

    }
}
