/*
 * Combines several chip runs into one by enlarging the first run's chip definition in place
 * instead of building a new object. In 1D matching (Reagent or Sample), the side named by the
 * match type is kept from the first run and the other side is joined end to end across all runs,
 * with wellSizes holding each run's share. In 2D matching (ReagentAndSample), runs sit on a
 * lattice described by Combined2DConfiguration, and each axis grows by the runs placed along it
 * from the origin. The steps run in a fixed order: container well counts, then chamber counts,
 * then the mappings of one merged block, then per-run chamber-to-chamber tables, each step reading
 * what the one before wrote. Once the first run's block array is replaced, its original block data
 * survives only in a temporary deep copy.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Soap;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element
    {
        #region CombineChipRuns

        /// <summary>
        /// Check to make sure all reagents are the same when combining chip runs.
        /// </summary>
        private static void CheckAllReagentsMatched(ChipRun chipRun0, ChipRun chipRun1, int numberOfWells, ref string szError)
        {
            // Inlets are numbered from 1, so well index i looks up inlet i + 1. A missing mix on
            // either side is reported the same way as a name mismatch.
            for (int i = 0; i < numberOfWells; i++)
            {
                ReagentMix chipRun0ReagentMix = chipRun0.GetReagentMixByInlet(i + 1);
                ReagentMix chipRun1ReagentMix = chipRun1.GetReagentMixByInlet(i + 1);

                // szError is written only at the first mismatch, and the method then returns at
                // once. When every inlet matches, szError keeps whatever value the caller passed
                // in, so the caller has to test that string because there is no return value.
                if (chipRun0ReagentMix == null || chipRun1ReagentMix == null ||
                    chipRun0ReagentMix.Name != chipRun1ReagentMix.Name)
                {
                   
                    szError = "Inconsistant Reagent Mix Names.";
                    return;
                }

                // Two mixes that both have no reagent array count as matching for this inlet, and
                // checking moves on to the next inlet.
                if (chipRun0ReagentMix.ReagentArray == null && chipRun1ReagentMix.ReagentArray == null)
                {
                    continue;
                }

                if ((chipRun0ReagentMix.ReagentArray == null && chipRun1ReagentMix.ReagentArray != null)
                    || (chipRun0ReagentMix.ReagentArray != null && chipRun1ReagentMix.ReagentArray == null))
                {
                    szError = "Inconsistant Reagent Arrays.";
                    return;
                }

                // Arrays of different lengths are rejected before the pairwise loop, so index j is
                // valid in both arrays inside it.
                if (chipRun0ReagentMix.ReagentArray.Length != chipRun1ReagentMix.ReagentArray.Length)
                {
                    szError = "Inconsistant Lengths of Reagent Arrays.";
                    return;
                }
                int nArray = chipRun0ReagentMix.ReagentArray.Length;
                for (int j = 0; j < nArray; j++)
                {
                    // A slot is skipped only when its name is null or empty in both runs. A slot
                    // that is named in just one run falls through and fails the name comparison
                    // below.
                    if (string.IsNullOrEmpty(chipRun0ReagentMix.ReagentArray[j].Name) &&
                            string.IsNullOrEmpty(chipRun1ReagentMix.ReagentArray[j].Name))
                    {
                        continue;
                    }
                    Reagent reagent0 = chipRun0ReagentMix.ReagentArray[j];
                    Reagent reagent1 = chipRun1ReagentMix.ReagentArray[j];
                    // A named slot matches only when its name, its type name and its
                    // CompareRefToID all agree between the two runs.
                    if (reagent0.Name != reagent1.Name || reagent0.GetTypeName() != reagent1.GetTypeName() ||
                        reagent0.CompareRefToID != reagent1.CompareRefToID)
                    {
                        szError = "Inconsistant Reagent Names.";
                        return;
                    }
                }

            }
        }


        /// <summary>
        /// Merge two or more Iam files to one
        /// </summary>

        private static ChipRun CreateCombinedChipRunByExpandingTheFirstChipRun(string[] inputFileNames, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, bool useRawIntensityOnly)
        {
            // The combined result is the first input object itself, so every step below changes
            // chipRuns[0] directly. The first run's original block mappings are kept only in the
            // temporary copies made during block expansion.
            ChipRun combinedChipRun = chipRuns[0];
            int[] wellSizes;
            int[][][] combinedChamberToChamberMapping;
            // The original-run count is taken before anything is reshaped. It counts the runs that
            // went into composites, not the number of entries in chipRuns.
            int totalNumberOfOriginalChipRuns = CalculateTotalNumberOfOriginalChipRuns(chipRuns);

            // In 2D mode wellSizes comes back null. In 1D mode it holds each input's well count on
            // the side being joined, in input order.
            ExpandChipDefinitionDimensions(combinedChipRun, chipRuns, combined2DConfiguration, annotationMatchType, totalNumberOfOriginalChipRuns, out wellSizes, out combinedChamberToChamberMapping);

            // Container annotations are merged only when the combined run has both a reagent
            // container and a sample container.
            if ((combinedChipRun.reagentContainer != null) && (combinedChipRun.sampleContainer != null))
            {
                SetContainerAnnotations(combinedChipRun, chipRuns, combined2DConfiguration, annotationMatchType, wellSizes);
            }

            SetCombinedChipRunFields(combinedChipRun, inputFileNames, chipRuns, combined2DConfiguration, annotationMatchType, totalNumberOfOriginalChipRuns, combinedChamberToChamberMapping, useRawIntensityOnly);

            if (combinedChipRun != null)
            {
                // Iterators are reset last, after the chamber layout and mappings have been
                // rewritten, so the next traversal starts on the combined layout.
                combinedChipRun.ResetChipIterators();
            }

            return combinedChipRun;
        }

        /// <summary>
        /// Counts the original runs behind the inputs. An input that carries composite data counts
        /// once for each of its ChipRunFileNames, and any other input counts as one. For example, a
        /// composite of 3 files followed by two plain runs gives 3 + 1 + 1 = 5.
        /// </summary>
        private static int CalculateTotalNumberOfOriginalChipRuns(ChipRun[] chipRuns)
        {
            
            int totalNumberOfOriginalChipRuns = 0;
            for (int i = 0; i < chipRuns.Length; i++)
            {
                CompositeChipRunData originalChipRunData = GetCompositeChipRunData(chipRuns[i]);
                if (originalChipRunData != null)
                {
                    totalNumberOfOriginalChipRuns+= originalChipRunData.ChipRunFileNames.Length;
                }
                else
                {
                    totalNumberOfOriginalChipRuns++;
                }
            }
            return totalNumberOfOriginalChipRuns;
        }

        /// <summary>
        /// The order of these calls is required. Container well counts must be set before chamber
        /// counts are derived from them. The original block count must be read before it is
        /// collapsed to one block, because the block snapshot is sized from it. The
        /// chamber-to-chamber tables read the rebuilt containers and block 0.
        /// </summary>
        private static void ExpandChipDefinitionDimensions(ChipRun combinedChipRun, ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration,AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, out int[] wellSizes, out int[][][] combinedChamberToChamberMapping)
        {
            ExpandChipDefinitionContainerDimensions(combinedChipRun, chipRuns, combined2DConfiguration, annotationMatchType, out wellSizes);
            int originalNumberOfBlocks = SetChipDefinitionFromContainerDimensions(combinedChipRun, chipRuns, wellSizes, combined2DConfiguration, annotationMatchType);
            SetCombinedBlockInfoArray(combinedChipRun, chipRuns, wellSizes, originalNumberOfBlocks, combined2DConfiguration, annotationMatchType);
            CreateCombinedChamberToChamberMapping(combinedChipRun, chipRuns, wellSizes, combined2DConfiguration, annotationMatchType, numberOfOriginalChipRuns, out combinedChamberToChamberMapping);
        }

        private static void ExpandChipDefinitionContainerDimensions(ChipRun combinedChipRun, ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, out int[] wellSizes)
        {
            // wellSizes is set to null for the 2D path, and the 2D steps in this file never read
            // it.
            wellSizes = null;
            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                CalculateAndSet2DCombinedContainersDimensions(combinedChipRun, chipRuns, combined2DConfiguration);
                return;
            }

            // The sums start at zero because CalculateCombinedContainerDimensions adds to them
            // rather than assigning them.
            int columnSum = 0;
            int wellSum = 0;
            int usedWellSum = 0;
            CalculateCombinedContainerDimensions(chipRuns, annotationMatchType, ref columnSum, ref wellSum,
                ref usedWellSum, out wellSizes);
            SetChipDefinitionContainerDimensions(combinedChipRun, annotationMatchType, columnSum, wellSum,
                usedWellSum);

        }

        /// <summary>
        /// Sets both sides for a 2D lattice. The sample container becomes the sample-axis runs
        /// multiplied by one run's sample size, and the reagent container becomes the reagent-axis
        /// runs multiplied by one run's reagent size.
        /// </summary>
        private static void CalculateAndSet2DCombinedContainersDimensions(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            int columnSum = 0;
            int wellSum = 0;
            int usedWellSum = 0;

            // SetChipDefinitionContainerDimensions takes the match type as the side that is kept
            // and writes to the other side. Passing Reagent here therefore writes the sample-axis
            // totals into the sample container, and passing Sample below writes the reagent-axis
            // totals into the reagent container.
            Calcluate2DCombinedContainerDimensions(chipRuns, combined2DConfiguration, ChipRun.AnnotationType.Sample, ref columnSum, ref wellSum, ref usedWellSum);
            SetChipDefinitionContainerDimensions(combinedChipRun, AnnotationMatchType.Reagent, columnSum, wellSum, usedWellSum);

            // The counters are zeroed before the reagent axis is measured, so no sample totals are
            // carried over.
            columnSum = 0;
            wellSum = 0;
            usedWellSum = 0;
            Calcluate2DCombinedContainerDimensions(chipRuns, combined2DConfiguration, ChipRun.AnnotationType.Reagent, ref columnSum, ref wellSum, ref usedWellSum);
            SetChipDefinitionContainerDimensions(combinedChipRun, AnnotationMatchType.Sample, columnSum, wellSum, usedWellSum);

        }

        private static void Calcluate2DCombinedContainerDimensions(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration,
             ChipRun.AnnotationType annotationType, ref int columnSum, ref int wellSum, ref int usedWellSum)
        {
            System.Collections.Generic.List<ChipRun> axisChipRuns =
                GetAxisChipRuns(chipRuns, combined2DConfiguration, annotationType);
            int numberOfAxialChipRuns = axisChipRuns.Count;
            // The size of the whole axis comes from the first run on that axis multiplied by the
            // axis length, so every run on the axis is taken to have the same container size. For
            // example, 3 sample-axis runs with 2 columns, 8 wells and 6 used wells give 6 columns,
            // 24 wells and 18 used wells.
            ChipDefinition axialChipDefinition = axisChipRuns[0].chipDefinition;
            ContainerBase axialContainer = axialChipDefinition.sampleContainer;
            if (annotationType == ChipRun.AnnotationType.Reagent)
            {
                axialContainer = axialChipDefinition.reagentContainer;
            }

            // Columns, wells and used wells are all assigned rather than added, so any values the
            // caller passed in through ref are replaced.
            columnSum = axialContainer.iNumberOfColumns * numberOfAxialChipRuns;
            wellSum = axialContainer.iNumberOfWells * numberOfAxialChipRuns;
            usedWellSum = axialContainer.iNumberOfUsedWells * numberOfAxialChipRuns;

        }

        /// <summary>
        /// Returns the runs that lie along one axis of the lattice, starting at the origin. Each
        /// position from 0 to the configured axis length minus 1 must be occupied, or an
        /// InvalidOperationException is thrown.
        /// </summary>
        private static System.Collections.Generic.List<ChipRun> GetAxisChipRuns(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration,
               ChipRun.AnnotationType annotationType)
        {
            bool reagentsInX = combined2DConfiguration.ReagentsInX;
            int numSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int numReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;

            // The axis length comes from the configuration's count for the requested annotation
            // type, not from the number of runs supplied.
            int axisLengthSum = numSampleAxisChipRuns;
            if (annotationType == ChipRun.AnnotationType.Reagent)
            {
                axisLengthSum = numReagentAxisChipRuns;
            }

            System.Collections.Generic.List<ChipRun> axisChipRuns = new System.Collections.Generic.List<ChipRun>();

            for (int axisChipRunIndex = 0; axisChipRunIndex < axisLengthSum; axisChipRunIndex++)
            {
                // The sample axis lies along Y when reagents are in X, and along X otherwise. The
                // reagent axis is found by swapping the coordinates. For example, with ReagentsInX
                // true and index 2 on the reagent axis, x = 0 and y = 2 become (2, 0).
                int x = reagentsInX ? 0 : axisChipRunIndex;
                int y = reagentsInX ? axisChipRunIndex : 0; 
                if (annotationType == ChipRun.AnnotationType.Reagent)
                {
                    int t = x; x = y; y = t;
                }

                ChipRun axialChipRun = GetChipRunByLatticeLocation(chipRuns, combined2DConfiguration, x, y);
                if (axialChipRun == null)
                {
                   throw new InvalidOperationException("Can't not find chip run in GetSampleAxisChipRuns() method.");
                }

                axisChipRuns.Add(axialChipRun);
            }
            return axisChipRuns;
        }

        /// <summary>
        /// Finds the input run placed at lattice point (x, y). LatticeLocations is read by the same
        /// index as chipRuns, so it needs at least as many entries. The first match wins, and the
        /// method returns null when no entry matches.
        /// </summary>
        private static ChipRun GetChipRunByLatticeLocation(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, int x, int y)
        {
            int totalChipRuns = chipRuns.Length;
            for (int i = 0; i < totalChipRuns; i++)
            {
                System.Drawing.Point latticeLocation = combined2DConfiguration.LatticeLocations[i];

                if (latticeLocation.X == x && latticeLocation.Y == y)
                {
                    return chipRuns[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Adds up, for 1D matching, the container on the side being joined. Reagent matching sums
        /// the sample containers and Sample matching sums the reagent containers, because the side
        /// named by the match type is shared and keeps its size.
        /// </summary>
        private static void CalculateCombinedContainerDimensions(ChipRun[] chipRuns, AnnotationMatchType annotationMatchType, 
            ref int columnSum, ref int wellSum, ref int usedWellSum, out int[] wellSizes)
        {
            int nChipRun = chipRuns.Length;
            wellSizes = new int[nChipRun];

            for (int i = 0; i < nChipRun; i++)
            {
                ChipDefinition chipDefinition = chipRuns[i].chipDefinition;
                ContainerBase container = null;
                if (annotationMatchType == AnnotationMatchType.Reagent)
                {
                    container = chipDefinition.sampleContainer;
                }
                else if (annotationMatchType == AnnotationMatchType.Sample)
                {
                    container = chipDefinition.reagentContainer;
                }
                int columns = container.iNumberOfColumns;
                int wells = container.iNumberOfWells;
                int usedWells = container.iNumberOfUsedWells;

                // The totals are added to the caller's values, which start at zero. wellSizes[i]
                // records the run's total wells rather than its used wells, and later steps use it
                // to work out index and value offsets.
                columnSum += columns;
                wellSum += wells;
                usedWellSum += usedWells;
                wellSizes[i] = wells;

            }
        }

        /// <summary>
        /// Writes the totals into the container on the side opposite the match type. Sample writes
        /// to the reagent container and Reagent writes to the sample container, matching the side
        /// that CalculateCombinedContainerDimensions summed.
        /// </summary>
        private static void SetChipDefinitionContainerDimensions(ChipRun combinedChipRun,
            AnnotationMatchType annotationMatchType, int columnSum, int wellSum, int usedWellSum)
        {
            ContainerBase container = null;
            // reagent
            if (annotationMatchType == AnnotationMatchType.Sample)
            {
                container = combinedChipRun.chipDefinition.reagentContainer;
            }
            else if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                container = combinedChipRun.chipDefinition.sampleContainer;
            }

            container.iNumberOfColumns = columnSum;
            container.iNumberOfWells = wellSum;
            container.iNumberOfUsedWells = usedWellSum;
        }

       
        /// <summary>
        /// Sets the chamber grid of the combined chip definition. It collapses a multi-block layout
        /// to a single block and sets that block's chamber counts to the full reagent and sample
        /// well totals. It returns the block count from before the collapse, because the block
        /// snapshot is sized from it.
        /// </summary>
        private static int SetChipDefinitionFromContainerDimensions(ChipRun combinedChipRun, ChipRun[] chipRuns,
            int[] wellSizes, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType)
        {
            ChipDefinition.ChamberInfo chamberInfo = combinedChipRun.chipDefinition.CamberInformation;
            // The original block count is the product of blocks across and down, for example 2 × 2
            // = 4. It is read before NumOfBlocks is overwritten.
            int originalNumberOfBlocks = chamberInfo.NumOfBlocks.X * chamberInfo.NumOfBlocks.Y;

            if (originalNumberOfBlocks > 1)// number of block need only be set to (1,1) for multiple block type
            {
                chamberInfo.NumOfBlocks.X = 1;
                chamberInfo.NumOfBlocks.Y = 1;
            }

            // When the first block maps reagents as MatrixColumn, reagent wells run along X, and
            // otherwise sample wells do. This decides which total goes into which axis below.
            bool isReagentSideVertical = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            int reagentWellSum = 0;
            int sampleWellSum = 0;
            if (annotationMatchType != AnnotationMatchType.ReagentAndSample)
            {
                int nChipRun = chipRuns.Length;
                if (annotationMatchType == AnnotationMatchType.Reagent)
                {
                    // With Reagent matching, the reagent side keeps the combined container's
                    // count, and the sample side is the sum of the per-run sample wells.
                    reagentWellSum = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
                    for (int i = 0; i < nChipRun; i++)
                    {
                        sampleWellSum += wellSizes[i];
                    }
                }
                else if (annotationMatchType == AnnotationMatchType.Sample)
                {
                    sampleWellSum = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
                    for (int i = 0; i < nChipRun; i++)
                    {
                        reagentWellSum += wellSizes[i];
                    }
                }
            }
            else
            {
                // In 2D mode both containers already hold their lattice-wide totals from
                // CalculateAndSet2DCombinedContainersDimensions, so their well counts are used as
                // they are.
                reagentWellSum = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
                sampleWellSum = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
            }


            // Example: in Reagent mode, with two runs of 16 sample wells each, 8 reagent wells and
            // MatrixRow mapping, X becomes 32 sample chambers and Y becomes 8 reagent chambers.
            // With MatrixColumn the two values swap places.
            chamberInfo.NumOfChambersPerBlock.X =  (isReagentSideVertical) ? reagentWellSum : sampleWellSum;
            chamberInfo.NumOfChambersPerBlock.Y = (isReagentSideVertical) ? sampleWellSum : reagentWellSum;
            
            return originalNumberOfBlocks;

        }

        private static void SetCombinedBlockInfoArray(ChipRun combinedChipRun, ChipRun[] chipRuns,
            int[] wellSizes,int originalNumberOfBlocks, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType)
        {
            // 2D matching grows both mappings from the lattice. 1D matching joins one side across
            // runs in input order.
            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                ExpandingSampleAndReagentMappingsByCombined2DConfiguration(combinedChipRun, chipRuns, combined2DConfiguration);
                return;
            }

            ExpandingSampleOrReagentMappingByCombined1D(combinedChipRun, chipRuns, wellSizes, originalNumberOfBlocks, combined2DConfiguration, annotationMatchType);
        }

        /// <summary>
        /// Rebuilds block mappings for 2D matching. It snapshots the first run's blocks, replaces
        /// them with one empty block, and then fills the reagent side and the sample side
        /// separately from the runs along each axis.
        /// </summary>
        private static void ExpandingSampleAndReagentMappingsByCombined2DConfiguration(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            // The snapshot takes every block currently in the array. This is not the original
            // block count returned earlier, although both come from the same first run.
            int numberOfBlocks = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray.Length;
            ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray = ResetMultipleBlocksInfoArray(combinedChipRun, numberOfBlocks);

            // The reagent side must be filled first only in the sense that both calls write into
            // the single block created by ResetMultipleBlocksInfoArray. Each call allocates its
            // own mapping array, so neither overwrites the other.
            SetReagentSideMapping(combinedChipRun, chipRuns, combined2DConfiguration, tempBlockInfoArray);
            SetSampleSideMapping(combinedChipRun, chipRuns, combined2DConfiguration, tempBlockInfoArray);
        }

        private static void SetReagentSideMapping(ChipRun combinedChipRun, ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
            ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;
            // The new reagent mapping covers the whole combined reagent container, so every axis
            // run's slice fits end to end.
            blockInfoArray[0].ReagentToChamberMapping = new int[combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells];
            
            // sizeOfOneChipsSubReagentMapping is the length of one block's reagent mapping on the
            // first run. sizeOfOneChipRunReagentMapping is one run's share of the combined reagent
            // wells.
            int sizeOfOneChipsSubReagentMapping = tempBlockInfoArray[0].ReagentToChamberMapping.Length;
            int sizeOfOneChipRunReagentMapping = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells / numberOfReagentAxisChipRuns;
            // When the two sizes differ, one run's reagents are spread across several blocks, and
            // each block's mapping has to be copied in turn. For example, 16 reagent wells per run
            // split into two blocks of 8 gives 8 != 16, so the matrix path is taken.
            bool combinedReagentMappingIsMatrix = sizeOfOneChipsSubReagentMapping != sizeOfOneChipRunReagentMapping;
            bool reagentsInX = combined2DConfiguration.ReagentsInX;
            int reagentValueStartsFrom = 0; 
            for (int axisChipRunIndex = 0; axisChipRunIndex < numberOfReagentAxisChipRuns; axisChipRunIndex++)
            {
                // Reagent-axis runs lie along X when reagents are in X, and along Y otherwise.
                // This matches GetAxisChipRuns.
                System.Drawing.Point axialChipRunLatticeLocation = (reagentsInX) ? new System.Drawing.Point(axisChipRunIndex, 0) : new System.Drawing.Point(0, axisChipRunIndex);
                int currentChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(axialChipRunLatticeLocation);
                ChipDefinition.ChamberInfo.BlockInfo[] currentChipRunTempBlockArray = tempBlockInfoArray;
                
                // Position 0 on the axis is read from the snapshot, because the first input's
                // block array has already been replaced by the single combined block. Later
                // positions read each run's own unchanged blocks.
                if (axisChipRunIndex != 0)
                {
                    currentChipRunTempBlockArray = chipRuns[currentChipRunIndex].chipDefinition.CamberInformation.BlockInfoArray;
                }

                if (combinedReagentMappingIsMatrix)
                {
                    if (currentChipRunTempBlockArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                    {
                        int numberOfCurrentChipRunReagentBlockArrays = currentChipRunTempBlockArray.Length;
                        for (int i = 0; i < numberOfCurrentChipRunReagentBlockArrays; i++)
                        {
                            // Block i of this run fills the slice that starts at i times the block
                            // size plus the run's offset. For example, with blocks of 8 and an
                            // offset of 16, block 1 fills indices 24 to 31.
                            int blockStartIndex = i* sizeOfOneChipsSubReagentMapping + reagentValueStartsFrom;
                            for (int sameSizeCounter = 0; sameSizeCounter < sizeOfOneChipsSubReagentMapping; sameSizeCounter++)
                            {
                                int finalArrayIndex = sameSizeCounter + blockStartIndex;
                                // Mapping values are shifted by the same offset as the index, so
                                // chamber numbers from later runs follow on after those of earlier
                                // runs instead of repeating them.
                                int finalReagentMappingValue = currentChipRunTempBlockArray[i].ReagentToChamberMapping[sameSizeCounter] + reagentValueStartsFrom;
                                blockInfoArray[0].ReagentToChamberMapping[finalArrayIndex] = finalReagentMappingValue;
                            }

                        }

                    }
                    else
                    {
                        int numberOfCurrentChipRunReagentBlockArrays = currentChipRunTempBlockArray.Length;
                        for (int i = 0; i < numberOfCurrentChipRunReagentBlockArrays; i++)
                        {
                            int blockStartIndex = i * sizeOfOneChipsSubReagentMapping + reagentValueStartsFrom;
                            for (int sameSizeCounter = 0; sameSizeCounter < sizeOfOneChipsSubReagentMapping; sameSizeCounter++)
                            {
                                int finalArrayIndex = sameSizeCounter + blockStartIndex;
                                int finalReagentMappingValue = currentChipRunTempBlockArray[i].ReagentToChamberMapping[sameSizeCounter] + reagentValueStartsFrom;
                                blockInfoArray[0].ReagentToChamberMapping[finalArrayIndex] = finalReagentMappingValue;
                            }
                        }

                    }

                }
                else
                {
                    // With a single block per run, block 0's mapping is copied for one run's
                    // share. For example, a second run with 8 wells and an offset of 8 writes
                    // indices 8 to 15, and a value of 3 becomes 11.
                    for (int i = 0; i < sizeOfOneChipRunReagentMapping; i++)
                    {
                        int finalTargetIndex = i + reagentValueStartsFrom;
                        int finalReagentMappingValue = currentChipRunTempBlockArray[0].ReagentToChamberMapping[i] + reagentValueStartsFrom;
                        blockInfoArray[0].ReagentToChamberMapping[finalTargetIndex] = finalReagentMappingValue;
                    }
                }
                // The offset moves forward by one run's share after each run, whichever path was
                // used, so slices never overlap.
                reagentValueStartsFrom += sizeOfOneChipRunReagentMapping;
               
            }
        }

        /// <summary>
        /// Does the same work as SetReagentSideMapping for the sample side. It places runs along
        /// the sample axis and shifts each run's indices and values by the sample wells that came
        /// before it.
        /// </summary>
        private static void SetSampleSideMapping(ChipRun combinedChipRun, ChipRun[] chipRuns,Combined2DConfiguration combined2DConfiguration, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;
            // The sample mapping is sized to the whole combined sample container, ready to hold
            // each axis run's slice in order.
            blockInfoArray[0].SampeToChamberMapping = new int[combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells];

            int sizeOfOneChipsSubSampleMapping = tempBlockInfoArray[0].SampeToChamberMapping.Length;
            int sizeOfOneChipRunSampleMapping = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells / numberOfSampleAxisChipRuns;
            bool combinedSampleMappingIsMatrix = sizeOfOneChipsSubSampleMapping != sizeOfOneChipRunSampleMapping;
            bool reagentsInX = combined2DConfiguration.ReagentsInX;
            int sampleValueStartsFrom = 0;
            for (int axisChipRunIndex = 0; axisChipRunIndex < numberOfSampleAxisChipRuns; axisChipRunIndex++)
            {
                // Sample-axis runs lie along Y when reagents are in X, and along X otherwise.
                // These coordinates are the reverse of the reagent side's.
                System.Drawing.Point axialChipRunLatticeLocation = (reagentsInX) ? new System.Drawing.Point(0, axisChipRunIndex) : new System.Drawing.Point(axisChipRunIndex, 0);
                int currentChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(axialChipRunLatticeLocation);
                ChipDefinition.ChamberInfo.BlockInfo[] currentChipRunTempBlockArray = tempBlockInfoArray;

                if (axisChipRunIndex != 0)
                {
                    currentChipRunTempBlockArray = chipRuns[currentChipRunIndex].chipDefinition.CamberInformation.BlockInfoArray;
                }

                // The block-by-block copy is used only when the sizes show a split across blocks
                // and the run maps samples as MatrixRow. In every other case block 0 is copied for
                // one run's share.
                if (combinedSampleMappingIsMatrix && (currentChipRunTempBlockArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow))
                {
                    {
                        int numberOfCurrentChipRunReagentBlockArrays = currentChipRunTempBlockArray.Length;
                        for (int i = 0; i < numberOfCurrentChipRunReagentBlockArrays; i++)
                        {
                            int blockStartIndex = i * sizeOfOneChipsSubSampleMapping + sampleValueStartsFrom;
                            for (int sameSizeCounter = 0; sameSizeCounter < sizeOfOneChipsSubSampleMapping; sameSizeCounter++)
                            {
                                int finalArrayIndex = sameSizeCounter + blockStartIndex;
                                int finalSampleMappingValue = currentChipRunTempBlockArray[i].SampeToChamberMapping[sameSizeCounter] + sampleValueStartsFrom;
                                blockInfoArray[0].SampeToChamberMapping[finalArrayIndex] = finalSampleMappingValue;
                            }

                        }

                    }
                }

                else
                {
                    // For a single-block run, block 0 supplies one run's share of sample mappings.
                    // Each index and value is shifted by the sample wells placed before it.
                    for (int i = 0; i < sizeOfOneChipRunSampleMapping; i++)
                    {
                        int finalTargetIndex = i + sampleValueStartsFrom;
                        int finalSampleMappingValue = currentChipRunTempBlockArray[0].SampeToChamberMapping[i] + sampleValueStartsFrom;
                        blockInfoArray[0].SampeToChamberMapping[finalTargetIndex] = finalSampleMappingValue;
                    }
                }
                // The offset grows by the run's share on every pass, so the next axis run writes
                // after this one.
                sampleValueStartsFrom += sizeOfOneChipRunSampleMapping; 

            }
        }

        
        /// <summary>
        /// Handles 1D matching. It snapshots the first run's original blocks, using the count taken
        /// before the collapse, reduces the chip definition to one block, and then joins the
        /// unshared side across all runs.
        /// </summary>
        private static void ExpandingSampleOrReagentMappingByCombined1D(ChipRun combinedChipRun, ChipRun[] chipRuns,
           int[] wellSizes, int originalNumberOfBlocks,Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray = ResetMultipleBlocksInfoArray(combinedChipRun, originalNumberOfBlocks);
            ExpandingSampleOrReagentMappingByNumberOfChipRuns1D(combinedChipRun, chipRuns, wellSizes, annotationMatchType, tempBlockInfoArray);
        }

        /// <summary>
        /// Copies the first run's blocks and then replaces them with one empty block. The copy has
        /// to come first, because it is the only record of those blocks once the array is replaced.
        /// The copy is returned to the caller.
        /// </summary>
        private static ChipDefinition.ChamberInfo.BlockInfo[] ResetMultipleBlocksInfoArray(ChipRun combinedChipRun, int originalNumberOfBlocks)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray = CopyBlockInfoArrayToTemp(combinedChipRun, originalNumberOfBlocks);
            RecreateBlockInfoArrayForCombined(combinedChipRun, originalNumberOfBlocks, tempBlockInfoArray);
            return tempBlockInfoArray;
        }

        /// <summary>
        /// Makes a deep copy of the first originalNumberOfBlocks blocks. New mapping arrays are
        /// allocated and filled element by element, so later changes to the chip definition's
        /// arrays do not reach the snapshot. The count must not exceed the length of the current
        /// block array.
        /// </summary>
        private static ChipDefinition.ChamberInfo.BlockInfo[] CopyBlockInfoArrayToTemp(ChipRun combinedChipRun, int originalNumberOfBlocks)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[originalNumberOfBlocks];
            for (int blockInfoArrayIndex = 0; blockInfoArrayIndex < originalNumberOfBlocks; blockInfoArrayIndex++)
            {
                tempBlockInfoArray[blockInfoArrayIndex].BlockXIndex = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockXIndex;
                tempBlockInfoArray[blockInfoArrayIndex].BlockYIndex = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockYIndex;
                tempBlockInfoArray[blockInfoArrayIndex].ReagentToChamberMappingMethod = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].ReagentToChamberMappingMethod;
                tempBlockInfoArray[blockInfoArrayIndex].SampleToChamberMappingMethod = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].SampleToChamberMappingMethod;

                // The reagent mapping and the sample mapping of each block are copied at their own
                // lengths, which can differ from each other and from block to block.
                int reagentBlockSizes = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].ReagentToChamberMapping.Length;
                tempBlockInfoArray[blockInfoArrayIndex].ReagentToChamberMapping = new int[reagentBlockSizes];
                for (int eachBlockCamerInBlockArrayIndex = 0; eachBlockCamerInBlockArrayIndex < reagentBlockSizes; eachBlockCamerInBlockArrayIndex++)
                {
                    tempBlockInfoArray[blockInfoArrayIndex].ReagentToChamberMapping[eachBlockCamerInBlockArrayIndex] = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].ReagentToChamberMapping[eachBlockCamerInBlockArrayIndex];
                }

                int samleMappingBlockSizes = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].SampeToChamberMapping.Length;
                tempBlockInfoArray[blockInfoArrayIndex].SampeToChamberMapping = new int[samleMappingBlockSizes];
                for (int eachBlockCamerInBlockArrayIndex = 0; eachBlockCamerInBlockArrayIndex < samleMappingBlockSizes; eachBlockCamerInBlockArrayIndex++)
                {
                    tempBlockInfoArray[blockInfoArrayIndex].SampeToChamberMapping[eachBlockCamerInBlockArrayIndex] = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[blockInfoArrayIndex].SampeToChamberMapping[eachBlockCamerInBlockArrayIndex];
                }
            }

            return tempBlockInfoArray;
        }

        /// <summary>
        /// Leaves one block at index (1, 1). It takes its reagent and sample mapping methods from
        /// the first snapshot block and leaves both mapping arrays unset, for the expansion step to
        /// allocate and fill.
        /// </summary>
        private static void RecreateBlockInfoArrayForCombined(ChipRun combinedChipRun, int originalNumberOfBlocks,
           ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[1];
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0] = new ChipDefinition.ChamberInfo.BlockInfo();
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex = 1;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex = 1;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod = tempBlockInfoArray[0].ReagentToChamberMappingMethod;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod = tempBlockInfoArray[0].SampleToChamberMappingMethod;
        }

        
       /// <summary>
       /// Joins the mappings of the unshared side for 1D matching. For example, with Reagent
       /// matching and two single-block runs of 16 and 24 sample wells, the sample mapping has
       /// length 40. Run 0 fills indices 0 to 15 with its values unchanged, and run 1 fills indices
       /// 16 to 39 with its values plus 16. The reagent mapping is copied from run 0 only.
       /// </summary>
       private static void ExpandingSampleOrReagentMappingByNumberOfChipRuns1D(ChipRun combinedChipRun, ChipRun[] chipRuns,
            int[] wellSizes, AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;

            // Only Reagent and Sample are accepted. Any other match type throws before any mapping
            // is allocated.
            if ((annotationMatchType != AnnotationMatchType.Reagent) && (annotationMatchType != AnnotationMatchType.Sample))
            {
                throw new Exception("Error: 1D matching only! in ExpandingMutlipleBlcoksMappingByNumberOfChipRuns1D() method!");
            }

            // The joined side's length is the sum of wellSizes, which is the same total already
            // written into that side's container.
            int nChipRun = chipRuns.Length;
            int nWellUsed = 0;
            for (int i = 0; i < nChipRun; i++)
            {
                nWellUsed += wellSizes[i];
            }

            // The shared side is first sized to one block of the first run. It is enlarged below
            // if the first run spreads that side over several blocks.
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                blockInfoArray[0].SampeToChamberMapping = new int[nWellUsed];
                int singleReagentBlockSize = tempBlockInfoArray[0].ReagentToChamberMapping.Length;
                blockInfoArray[0].ReagentToChamberMapping = new int[singleReagentBlockSize];
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                blockInfoArray[0].ReagentToChamberMapping = new int[nWellUsed];
                int singleSampleBlockSize = tempBlockInfoArray[0].SampeToChamberMapping.Length;
                blockInfoArray[0].SampeToChamberMapping = new int[singleSampleBlockSize];
            }

            // The first run is read from the snapshot, because its chip definition now holds the
            // single combined block. Later runs are read from their own block arrays.
            ChipDefinition.ChamberInfo.BlockInfo[] currentChipRunTempBlockArray = tempBlockInfoArray;
            int sampleValueStartsFrom = 0;
            int reagentValueStartsFrom = 0;
            for (int currentChipRubBlockIndex = 0; currentChipRubBlockIndex < nChipRun; currentChipRubBlockIndex++)
            {
                if (currentChipRubBlockIndex > 0)
                {
                    currentChipRunTempBlockArray = chipRuns[currentChipRubBlockIndex].chipDefinition.CamberInformation.BlockInfoArray;
                }

                // These are the lengths of one block's mappings. Below they become per-run totals
                // for the side that is spread across the blocks.
                int currentChipRunSampleSize = currentChipRunTempBlockArray[0].SampeToChamberMapping.Length;
                int currentChipRunReagentSize = currentChipRunTempBlockArray[0].ReagentToChamberMapping.Length;

                int originalSampleNumberOfBlocks = currentChipRunSampleSize;
                int originalReagentNumberOfBlocks = currentChipRunReagentSize;

                // When a run has several blocks, only the side with the longer per-block mapping
                // is multiplied by the block count. For example, 2 blocks with 16 sample entries
                // and 8 reagent entries give a sample total of 32 and a reagent total of 8.
                int currentChipRunNumberOfBlockArrays = currentChipRunTempBlockArray.Length;
                if (currentChipRunNumberOfBlockArrays > 1)
                {
                    if (currentChipRunSampleSize > currentChipRunReagentSize)
                    {
                        originalSampleNumberOfBlocks *= currentChipRunNumberOfBlockArrays;
                    }
                    else
                    {
                        originalReagentNumberOfBlocks *= currentChipRunNumberOfBlockArrays;
                    }

                }


                //Reagent
                if ((currentChipRubBlockIndex == 0) || (annotationMatchType == AnnotationMatchType.Reagent))
                {
                    // When the sample total equals one block's length, there is a single block or
                    // the blocks share the sample side, so block 0 is copied once with the current
                    // sample offset added to both index and value.
                    if (originalSampleNumberOfBlocks == currentChipRunSampleSize)
                    {
                        for (int i = 0; i < currentChipRunSampleSize; i++)
                        {
                            int finalTargetIndex = sampleValueStartsFrom + i;
                            blockInfoArray[0].SampeToChamberMapping[finalTargetIndex] = sampleValueStartsFrom + currentChipRunTempBlockArray[0].SampeToChamberMapping[i];
                        }

                    }
                    else
                    {

                        // The first run under Sample matching sized its shared sample mapping from
                        // one block, so the mapping is reallocated to the multi-block total before
                        // the per-block copy writes past that length.
                        if ((currentChipRubBlockIndex == 0) && (annotationMatchType == AnnotationMatchType.Sample) && (originalSampleNumberOfBlocks > currentChipRunSampleSize))
                        {
                            blockInfoArray[0].SampeToChamberMapping = new int[originalSampleNumberOfBlocks];
                        }


                        // Each block's sample mapping goes into consecutive slices. Block i writes
                        // from the offset plus i times the block length. Values get only the run
                        // offset, not the block position.
                        for (int i = 0; i < currentChipRunNumberOfBlockArrays; i++)
                        {
                            for (int j = 0; j < currentChipRunSampleSize; j++)
                            {
                                int finalTargetIndex = sampleValueStartsFrom + i * currentChipRunSampleSize + j;
                                blockInfoArray[0].SampeToChamberMapping[finalTargetIndex] = sampleValueStartsFrom + currentChipRunTempBlockArray[i].SampeToChamberMapping[j];
                            }

                        }
                    }
                }


                //Sample
                if ((currentChipRubBlockIndex == 0) || (annotationMatchType == AnnotationMatchType.Sample))
                {
                    // This is the same flat copy for the reagent side. It runs for the first run,
                    // and for every run when Sample matching joins reagents.
                    if (originalReagentNumberOfBlocks == currentChipRunReagentSize)
                    {
                        for (int i = 0; i < currentChipRunReagentSize; i++)
                        {
                            int finalTargetIndex = reagentValueStartsFrom + i;
                            blockInfoArray[0].ReagentToChamberMapping[finalTargetIndex] = reagentValueStartsFrom + currentChipRunTempBlockArray[0].ReagentToChamberMapping[i];
                        }
                    }
                    else
                    {
                        // The first run under Reagent matching has its shared reagent mapping
                        // resized to the multi-block total before the per-block copy.
                        if ((currentChipRubBlockIndex == 0) && (annotationMatchType == AnnotationMatchType.Reagent) && (originalReagentNumberOfBlocks > currentChipRunReagentSize))
                        {
                            blockInfoArray[0].ReagentToChamberMapping = new int[originalReagentNumberOfBlocks];
                        }

                        for (int i = 0; i < currentChipRunNumberOfBlockArrays; i++)
                        {
                            for (int j = 0; j < currentChipRunReagentSize; j++)
                            {
                                int finalTargetIndex = reagentValueStartsFrom + i * currentChipRunReagentSize + j;
                                blockInfoArray[0].ReagentToChamberMapping[finalTargetIndex] = reagentValueStartsFrom + currentChipRunTempBlockArray[i].ReagentToChamberMapping[j];

                            }
                        }
                    }
                }

                // Only the offset of the joined side advances, by this run's wellSizes entry. The
                // shared side is written once from the first run, so its offset stays at zero.
                if (annotationMatchType == AnnotationMatchType.Reagent)
                {
                    sampleValueStartsFrom += wellSizes[currentChipRubBlockIndex];
                }
                else if (annotationMatchType == AnnotationMatchType.Sample)
                {
                    reagentValueStartsFrom += wellSizes[currentChipRubBlockIndex];
                }
            }
        }

        /// <summary>
        /// Builds the per-run chamber-to-chamber tables. It fills them with identity values first,
        /// and then lets matching overwrite the entries for every run other than the base run.
        /// </summary>
        private static void CreateCombinedChamberToChamberMapping(ChipRun combinedChipRun, ChipRun[] chipRuns,
            int[] wellSizes, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, out int[][][] combinedChamberToChamberMapping)
        {
            int numberOfChipRuns = chipRuns.Length;
            InitializeCombinedChamberToChamberMapping(combinedChipRun, combined2DConfiguration, annotationMatchType, numberOfChipRuns, out combinedChamberToChamberMapping);
            SetChamberToChamberMappingByMatchingInletIndex(combinedChipRun, chipRuns, combined2DConfiguration, annotationMatchType, combinedChamberToChamberMapping);
            
        }

        /// <summary>
        /// Allocates a jagged table indexed by input run, then by side (0 or 1), then by well. Each
        /// side list starts as 0, 1, 2 and so on, so an entry left untouched maps a chamber to
        /// itself.
        /// </summary>
        private static void InitializeCombinedChamberToChamberMapping(ChipRun combinedChipRun,
         Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfChipRuns, out int[][][] combinedChamberToChamberMapping)
        {
            System.Drawing.Point sideChambersSizes = GetSizesOfMatchingSideChambers(combinedChipRun, combined2DConfiguration, numberOfChipRuns, annotationMatchType);

            // Side 0 takes its length from the X value of the side sizes and side 1 from the Y
            // value.
            int originalChipRunTypesCounter =  2;//sideChambersSizes.X, sideChambersSizes.Y
            combinedChamberToChamberMapping = new int[numberOfChipRuns][][];// int[chip run Index: 0 to n][side type: 0 or 1][sizeOfSides]
            for (int chipRunIndex = 0; chipRunIndex < numberOfChipRuns; chipRunIndex++)
            {
                combinedChamberToChamberMapping[chipRunIndex] = new int[originalChipRunTypesCounter][]; // int[side type: 0 or 1][sizeOfSides]

                for (int sideTypeIndex = 0; sideTypeIndex < originalChipRunTypesCounter; sideTypeIndex++)
                {
                    int sizeOfSides = (sideTypeIndex == 0) ? sideChambersSizes.X : sideChambersSizes.Y;
                    combinedChamberToChamberMapping[chipRunIndex][sideTypeIndex] = new int[sizeOfSides];// int[sizeOfSides]

                    int indexValue = 0;
                    for (int wellIndex = 0; wellIndex < sizeOfSides; wellIndex++)
                    {
                        combinedChamberToChamberMapping[chipRunIndex][sideTypeIndex][wellIndex] = indexValue++;
                    }
                }
            }

        }

        /// <summary>
        /// Returns how many chambers each side of one run contributes to matching, as X for the
        /// sample side and Y for the reagent side. An unmatched side defaults to 1.
        /// </summary>
        private static System.Drawing.Point GetSizesOfMatchingSideChambers(ChipRun combinedChipRun, Combined2DConfiguration combined2DConfiguration, int numberOfChipRuns, 
            AnnotationMatchType annotationMatchType)
        {
            int sampleChamberSize = 1;
            int reagentChamberSize = 1;

            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
                int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
                // In 2D mode each side's size is one run's share of the combined container, for
                // example 24 sample wells across 3 sample-axis runs gives 8.
                reagentChamberSize = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells / numberOfReagentAxisChipRuns;
                sampleChamberSize = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells / numberOfSampleAxisChipRuns;
            }
            else if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                reagentChamberSize = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                sampleChamberSize = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
            }

            // When the combined reagent mapping is MatrixColumn, the two sizes are swapped. For
            // example, Reagent matching with 8 reagent wells returns (1, 8) for MatrixRow and (8,
            // 1) for MatrixColumn.
            bool sampleReagentSwapped = combinedChipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;

            if (sampleReagentSwapped)
            {
                int temp = sampleChamberSize;
                sampleChamberSize =  reagentChamberSize;
                reagentChamberSize = temp;
            }

            return new System.Drawing.Point(sampleChamberSize, reagentChamberSize);
        }

        /// <summary>
        /// Fills the matching tables. 2D lattices are handed to Set2DChipRunChamberMapping. For 1D,
        /// every run after the first is matched against the combined single block, and the first
        /// run keeps its identity table.
        /// </summary>
        private static void SetChamberToChamberMappingByMatchingInletIndex(ChipRun combinedChipRun,
            ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int[][][] currentChipRunChabmerToChabmerMapping)
        {
            int totalChipRuns = chipRuns.Length;

            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                Set2DChipRunChamberMapping(chipRuns, combined2DConfiguration, currentChipRunChabmerToChabmerMapping);
                return;
            }


            // The reagent mapping method and the camera rotation flag are taken once, from the
            // combined run and from the first input, and the same values are used for every run.
            ChipDefinition.ChamberInfo.eMappingMethod combinedReagentMappingMethod = combinedChipRun.GetReagentMappingMethod();
            bool isScanCameraRotated90or270 = chipRuns[0].IsCameraRotated90or270Degrees();
            // The loop starts at 1 because the first run is the base that the others are matched
            // against.
            for (int chipRunIndex = 1; chipRunIndex < totalChipRuns; chipRunIndex++)
            {
                ChipRun currentIamFileChipRun = chipRuns[chipRunIndex];
                // The combined block 0 is read again on each pass, so every run is matched against
                // the same merged block rather than against the run before it.
                ChipDefinition.ChamberInfo.BlockInfo combinedBlockInfo =
                    combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];
                ChipDefinition.ChamberInfo.BlockInfo currentIamFileBlockInfo =
                    currentIamFileChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];
                Set1DChipRunChamberMappings(annotationMatchType, combinedBlockInfo, currentIamFileBlockInfo, chipRunIndex, combined2DConfiguration, combinedReagentMappingMethod, isScanCameraRotated90or270, currentChipRunChabmerToChabmerMapping[chipRunIndex]);
            }
        }

        /// <summary>
        /// Matches every lattice run except the origin against the runs on the axes. A run off the
        /// X axis is matched to the run at the start of its row, and a run off the Y axis to the
        /// run at the start of its column. An interior run is matched twice, once for each side,
        /// into the same table.
        /// </summary>
        private static void Set2DChipRunChamberMapping(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration,
            int[][][] currentChipRunChabmerToChabmerMapping)
        {
            int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
            // The axis counts are swapped when reagents are in X, so the outer loop index is
            // always the lattice X coordinate and the inner index is the lattice Y coordinate.
            if (combined2DConfiguration.ReagentsInX)
            {
                int temp = numberOfSampleAxisChipRuns;
                numberOfSampleAxisChipRuns = numberOfReagentAxisChipRuns;
                numberOfReagentAxisChipRuns = temp;
            }

            // The mapping method and camera rotation are taken from the first input and used for
            // every lattice position.
            ChipDefinition.ChamberInfo.eMappingMethod combinedReagentMappingMethod = chipRuns[0].GetReagentMappingMethod();
            bool isScanCameraRotated90or270 = chipRuns[0].IsCameraRotated90or270Degrees();
            for (int sampleAxisIndex = 0; sampleAxisIndex < numberOfSampleAxisChipRuns; sampleAxisIndex++)
            {
                for (int reagentAxisIndex = 0; reagentAxisIndex < numberOfReagentAxisChipRuns; reagentAxisIndex++)
                {
                    // The origin is the base run. Its table stays as the identity filled by
                    // InitializeCombinedChamberToChamberMapping.
                    if ((sampleAxisIndex == 0) && (reagentAxisIndex == 0))
                    {
                        continue;
                    }

                    System.Drawing.Point currentChipRunLatticePoint = new System.Drawing.Point(sampleAxisIndex, reagentAxisIndex);

                    // A run at X greater than 0 shares its Y-axis annotations with the run at (0,
                    // y) in the same row. The match type therefore names that shared side: Reagent
                    // when reagents lie along Y, and Sample when reagents are in X.
                    if (sampleAxisIndex != 0)
                    {
                        System.Drawing.Point axialChipRunLatticePoint = new System.Drawing.Point(0, reagentAxisIndex);
                        
                        ChipDefinition.ChamberInfo.BlockInfo axialChipRunChipRunBlockInfo;
                        ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo;
                        // The index starts at -1 and is replaced by the lattice lookup before it
                        // is used to select the run's table.
                        int current1DChipRunIndex = -1;
                        GetAxialAndCurrentChipRunBlockInfoArrays(chipRuns, axialChipRunLatticePoint,
                            currentChipRunLatticePoint, combined2DConfiguration,
                            out axialChipRunChipRunBlockInfo, out currentChipRunBlockInfo, ref current1DChipRunIndex);

                        AnnotationMatchType sampleSideMatchType = AnnotationMatchType.Reagent;
                        if (combined2DConfiguration.ReagentsInX)
                        {
                            sampleSideMatchType = AnnotationMatchType.Sample;
                        }

                        Set1DChipRunChamberMappings(sampleSideMatchType, axialChipRunChipRunBlockInfo, 
                            currentChipRunBlockInfo, current1DChipRunIndex, combined2DConfiguration, combinedReagentMappingMethod,
                            isScanCameraRotated90or270, currentChipRunChabmerToChabmerMapping[current1DChipRunIndex]);
                    }
                    // A run at Y greater than 0 is matched to the run at (x, 0) in the same
                    // column. That column shares the X-axis side, which is samples unless reagents
                    // are in X.
                    if (reagentAxisIndex != 0)
                    {
                        System.Drawing.Point axialChipRunLatticePoint = new System.Drawing.Point(sampleAxisIndex, 0);
                        ChipDefinition.ChamberInfo.BlockInfo axialChipRunChipRunBlockInfo;
                        ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo;

                        int current1DChipRunIndex = -1;
                        GetAxialAndCurrentChipRunBlockInfoArrays(chipRuns, axialChipRunLatticePoint,
                            currentChipRunLatticePoint, combined2DConfiguration,
                            out axialChipRunChipRunBlockInfo, out currentChipRunBlockInfo, ref current1DChipRunIndex);

                        AnnotationMatchType reagentSideMatchType = AnnotationMatchType.Sample;
                        if (combined2DConfiguration.ReagentsInX)
                        {
                            reagentSideMatchType = AnnotationMatchType.Reagent;
                        }

                        Set1DChipRunChamberMappings(reagentSideMatchType, axialChipRunChipRunBlockInfo, 
                            currentChipRunBlockInfo, current1DChipRunIndex,combined2DConfiguration, 
                            combinedReagentMappingMethod, isScanCameraRotated90or270,  currentChipRunChabmerToChabmerMapping[current1DChipRunIndex]);
                    }

                }
            }


        }

        /// <summary>
        /// Turns two lattice points into input indices through the configuration and returns block
        /// 0 of each run. It also returns the current run's index, so the caller can pick that
        /// run's table.
        /// </summary>
        private static void GetAxialAndCurrentChipRunBlockInfoArrays(ChipRun[] chipRuns, System.Drawing.Point axialChipRunLatticePoint,
            System.Drawing.Point currentChipRunLatticePoint, Combined2DConfiguration combined2DConfiguration,
            out ChipDefinition.ChamberInfo.BlockInfo axialChipRunChipRunBlockInfo, 
            out ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo, ref int current1DChipRunIndex)
        {
            int axialIamFileIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(axialChipRunLatticePoint);
            // If the axial point resolves to the first input, its block 0 is already the merged
            // single block built earlier, not that run's original layout.
            ChipRun axialChipRun = chipRuns[axialIamFileIndex];
            axialChipRunChipRunBlockInfo = axialChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];

            current1DChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(currentChipRunLatticePoint);
            ChipRun currentIamFileChipRun = chipRuns[current1DChipRunIndex];
            currentChipRunBlockInfo = currentIamFileChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];
        }
        #endregion CombineChipRuns
        }
}
