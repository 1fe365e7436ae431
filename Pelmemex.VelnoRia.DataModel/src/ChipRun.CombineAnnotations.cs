/*
 * Merges several chip runs into one combined chip run. It builds chamber-to-chamber maps by
 * matching the inlet that feeds each chamber in one block against another block, and copies sample
 * and reagent annotations into freshly created containers. It also builds a composite record that
 * lists every source run, flattening runs that are themselves combined, and sets the description,
 * barcode and chip type. Several helpers briefly point the combined run's sampleContainer or
 * reagentContainer field back at the saved old container, because the inlet lookups read whichever
 * container that field holds. The ChipRun properties at the end wrap stored fields, gate the
 * content-modified flags on image count and create the iterators lazily.
 */
using System;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// A model class for a chip run experiment.
    /// </summary>
    public partial class ChipRun : Element, Pelmemex.VelnoRia.Common.IParameterStore, IDisposable
    {
        #region public Methods
        /// <summary>
        /// Fills one row of the caller's chamber map for a single chip run: it picks the inlet
        /// arrays for the match type, then inverts them into chamber-to-chamber form. The target is
        /// currentChipRunChabmerToChabmerMapping[d], so that jagged array must have two rows
        /// whenever d can become 1.
        /// </summary>
        private static void Set1DChipRunChamberMappings(AnnotationMatchType annotationMatchType,
            ChipDefinition.ChamberInfo.BlockInfo axialChipRunBlockInfo, ChipDefinition.ChamberInfo.BlockInfo currentBlockInfo,
            int chipRunIndex, Combined2DConfiguration combined2DConfiguration, ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, bool cameraRotated,
            int[][] currentChipRunChabmerToChabmerMapping)
        {
            int[] axialChipRunChamberToInletMapping = null;
            int[] currentChipRunChamberToInletMapping = null;
            // For ReagentAndSample, GetChipRunChamberMappingInfo matches neither branch and leaves
            // both inlet arrays null, so the following call would throw when it reads Length.
            int d = 0; // 0 == MatrixColumn, 1 == MatrixRow;

            // Returns its results through the three ref arguments; d stays 0 unless the match type
            // and mapping method call for row 1.
            GetChipRunChamberMappingInfo(axialChipRunBlockInfo, currentBlockInfo,
                annotationMatchType, reagentMappingMethod, cameraRotated, ref axialChipRunChamberToInletMapping,
                ref currentChipRunChamberToInletMapping, ref d);

            // Writes into the row selected by d, not into the whole jagged array, so rows for the
            // other axis are left untouched.
            SetChipRunChamberMappings(axialChipRunChamberToInletMapping,
                currentChipRunChamberToInletMapping, currentChipRunChabmerToChabmerMapping[d]);
        }

        /// <summary>
        /// Chooses which per-chamber inlet arrays to compare and which map row they belong to. The
        /// rule is mirrored between the two types. With MatrixRow, Reagent gives d = 1 and Sample
        /// leaves d = 0. With MatrixColumn, Reagent leaves d = 0 and Sample gives d = 1. Any other
        /// match type leaves all three outputs as the caller set them.
        /// </summary>
        private static void GetChipRunChamberMappingInfo(ChipDefinition.ChamberInfo.BlockInfo axialChipRunBlockInfo,
            ChipDefinition.ChamberInfo.BlockInfo currentBlockInfo, AnnotationMatchType annotationMatchType,
            ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, bool cameraRotated, ref int[] axialChipRunChamberToInletMapping,
            ref int[] currentChipRunChamberToInletMapping, ref int d)
        {
            // Reagent matching compares the reagent inlet arrays of the axial block and the
            // current block.
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                axialChipRunChamberToInletMapping = axialChipRunBlockInfo.ReagentToChamberMapping;
                currentChipRunChamberToInletMapping = currentBlockInfo.ReagentToChamberMapping;

                // MatrixRow reagent mapping sends reagent matches to row 1; every other method
                // keeps row 0.
                if (reagentMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                {
                    d = 1;
                }
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                // Sample matching uses the sample inlet arrays; their names are spelled as
                // declared on BlockInfo.
                axialChipRunChamberToInletMapping = axialChipRunBlockInfo.SampeToChamberMapping;
                currentChipRunChamberToInletMapping = currentBlockInfo.SampeToChamberMapping;

                // The check is on the reagent mapping method, so a column-mapped reagent layout
                // puts sample matches in row 1.
                if (reagentMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    d = 1;
                }
            }
        }
        /// <summary>
        /// Inverts two chamber-to-inlet arrays into a chamber-to-chamber map. For each axial
        /// chamber, it finds the current chamber fed by the same inlet and stores the axial chamber
        /// number at that current chamber's index. Example: axial [3,1,2] and current [1,2,3] give
        /// target [1,2,0]. The search is quadratic in the chamber count.
        /// </summary>
        private static void SetChipRunChamberMappings(int[] axialChipRunChamberToInletMapping, int[] currentChipRunChamberToInletMapping
            , int[] currentChipRunChabmerToChabmerMapping)
        {
            // The loop bound comes from the current array, so the axial array and the target must
            // each have at least this many entries.
            int chamberCount = currentChipRunChamberToInletMapping.Length;
            for (int chamberNumber = 0; chamberNumber < chamberCount; chamberNumber++)
            {
                int axialChipRunInlet = axialChipRunChamberToInletMapping[chamberNumber];
                bool inletFound = false;

                for (int i = 0; i < chamberCount; i++)
                {
                    int currentInlet = currentChipRunChamberToInletMapping[i];
                    // With duplicate inlets in the current array, only the first matching chamber
                    // is written, because of the break below.
                    if (axialChipRunInlet == currentInlet)
                    {
                        currentChipRunChabmerToChabmerMapping[i] = chamberNumber;
                        inletFound = true;
                        break;
                    }
                }

                // Entries written for earlier chambers stay in the target when this throws.
                if (!inletFound)
                {
                    // This should not happen
                    throw new InvalidOperationException("Matching inlet not found.");
                }
            }
        }

        /// <summary>
        /// Dispatches on the match type. The side that was matched is shared, and the other side is
        /// concatenated run after run: Reagent matching rebuilds the samples and Sample matching
        /// rebuilds the reagents. ReagentAndSample rebuilds both from the lattice configuration and
        /// ignores wellSizes. Any other value changes nothing.
        /// </summary>
        private static void SetContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration,
            AnnotationMatchType annotationMatchType, int[] wellSizes)
        {
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                SetSampleContainerAnnotations(combinedChipRun, chipRuns, wellSizes);
                return;
            }

            if (annotationMatchType == AnnotationMatchType.Sample)
            {
                SetReagentContainerAnnotations(combinedChipRun, chipRuns, wellSizes);
                return;
            }

            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                SetFixedLengthsCombinedChipRunReagentAndSampleAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
            }
        }
        /// <summary>
        /// Rebuilds the combined run's sample container so that each input run's samples occupy a
        /// consecutive block of inlets. wellSizes[i] is run i's sample count and must cover every
        /// run. The new container must hold the total; for example, [48,48,96] fills inlets 1–48,
        /// 49–96 and 97–192.
        /// </summary>
        private static void SetSampleContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes)
        {
            int numChipRuns = chipRuns.Length;
            // Keep the existing container before NewSampleContainer replaces the field, since it
            // is the only source for the first block of samples.
            SampleContainer savedSampleContainer = combinedChipRun.sampleContainer;
            // The first block is read from the saved container, not from chipRuns[0], so the
            // combined run must still hold the first run's samples when this is called.
            int firstChipWellCount = wellSizes[0];

            combinedChipRun.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            SampleContainer combinedSampleContainer = combinedChipRun.sampleContainer;

            // Assign sample name and other annotations to combined chip run from the first chip run.

            for (int sampleIndex = 0; sampleIndex < firstChipWellCount; sampleIndex++)
            {
                // The target sample is looked up while the field points at the new container.
                // Inlets are 1-based, hence the + 1.
                Sample combinedSample = combinedChipRun.GetSampleByInlet(sampleIndex + 1);

                // GetSampleByInlet reads whatever sampleContainer currently holds, so the field is
                // switched to the old container for one lookup. It must be switched back before
                // the next target lookup. An exception between the two assignments would leave the
                // old container in place.
                combinedChipRun.sampleContainer = savedSampleContainer;
                Sample fromSample = combinedChipRun.GetSampleByInlet(sampleIndex + 1);
                combinedChipRun.sampleContainer = combinedSampleContainer;

                // Only name, relative concentration, type and the reference ID are carried over;
                // every other sample property keeps the value the new container gave it.
                combinedSample.Name = fromSample.Name;
                combinedSample.SetRelativeConcentration(fromSample.GetRelativeConcentration());
                combinedSample.SetTypeByName(fromSample.GetTypeName());
                combinedSample.CompareRefToID = fromSample.CompareRefToID;
            }

            // Offset of the next free position; after each run it grows by that run's size, so run
            // k starts just after runs 0..k-1.
            int startSampleIndexInCombinedChipRun = wellSizes[0];  // start where the first chip run samples end

            // Run 0 was handled above from the saved container, so this loop starts at index 1.
            for (int chipRunIndex = 1; chipRunIndex < numChipRuns; chipRunIndex++)
            {
                ChipRun chipRun = chipRuns[chipRunIndex];

                // For subsequent chip runs continue where the previous chip run left off.
                for (int sampleIndex = 0; sampleIndex < wellSizes[chipRunIndex]; sampleIndex++)
                {
                    Sample fromSample = chipRun.GetSampleByInlet(sampleIndex + 1);
                    // Example: with wellSizes [48,48], sample index 0 of run 1 lands on inlet 0 +
                    // 1 + 48 = 49.
                    Sample combinedSample = combinedChipRun.GetSampleByInlet(sampleIndex + 1 + startSampleIndexInCombinedChipRun);

                    combinedSample.Name = fromSample.Name;
                    combinedSample.SetRelativeConcentration(fromSample.GetRelativeConcentration());
                    combinedSample.SetTypeByName(fromSample.GetTypeName());
                    combinedSample.CompareRefToID = fromSample.CompareRefToID;
                }

                // Advance past this run's block so the next run continues right after it.
                startSampleIndexInCombinedChipRun += wellSizes[chipRunIndex];
            }

            // Update the reference indexes otherwise the reference set field in the Combined Sample Tab won't be displayed.
            combinedSampleContainer.RefreshReferenceContents(null);
        }

        /// <summary>
        /// Reagent counterpart of SetSampleContainerAnnotations. It uses the same layout by
        /// consecutive inlet blocks and the same container swap, but copies only the mix name and
        /// its reagent array. For example, wellSizes [96,96] places run 1's first mix on inlet 97.
        /// </summary>
        private static void SetReagentContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes)
        {
            int numChipRuns = chipRuns.Length;
            ReagentContainer savedSampleContainer = combinedChipRun.reagentContainer;

            int firstChipWellCount = wellSizes[0];

            // Replaces reagentContainer; the saved reference above is the only way back to the
            // previous reagents.
            combinedChipRun.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
            ReagentContainer combinedReagentContainer = combinedChipRun.reagentContainer;

            // Assign reagent name and other annotations to combined chip run from the first chip run.

            for (int reagentIndex = 0; reagentIndex < firstChipWellCount; reagentIndex++)
            {
                ReagentMix combinedReagentMix = combinedChipRun.GetReagentMixByInlet(reagentIndex + 1);

                // GetReagentMixByInlet reads the current reagentContainer field, so it is pointed
                // at the old container for this read and then restored before the next target
                // lookup.
                combinedChipRun.reagentContainer = savedSampleContainer;
                ReagentMix fromReagentMix = combinedChipRun.GetReagentMixByInlet(reagentIndex + 1);
                combinedChipRun.reagentContainer = combinedReagentContainer;

                combinedReagentMix.Name = fromReagentMix.Name;

                // A null source array leaves the combined mix's array as the new container set it,
                // instead of clearing it.
                if (fromReagentMix.ReagentArray != null)
                {
                    // A new array of the same length is allocated and filled element by element,
                    // so later resizing on either side does not affect the other; the elements
                    // themselves are assigned as they are.
                    combinedReagentMix.ReagentArray = new Reagent[fromReagentMix.ReagentArray.Length];
                    for (int reagentIndex2 = 0; reagentIndex2 < fromReagentMix.ReagentArray.Length; reagentIndex2++)
                    {
                        combinedReagentMix.ReagentArray[reagentIndex2] = fromReagentMix.ReagentArray[reagentIndex2];
                    }
                }
            }

            // Same running offset as for samples: each later run's mixes start after the total
            // size of the earlier runs.
            int startSampleIndexInCombinedChipRun = wellSizes[0];  // start where the first chip run reagents end

            for (int chipRunIndex = 1; chipRunIndex < numChipRuns; chipRunIndex++)
            {
                ChipRun chipRun = chipRuns[chipRunIndex];

                // For subsequent chip runs continue where the previous chip run left off.
                for (int reagentIndex = 0; reagentIndex < wellSizes[chipRunIndex]; reagentIndex++)
                {
                    ReagentMix fromReagentMix = chipRun.GetReagentMixByInlet(reagentIndex + 1);
                    // Example: wellSizes [96,48] puts run 1's index 10 on inlet 10 + 1 + 96 = 107.
                    ReagentMix combinedReagentMix = combinedChipRun.GetReagentMixByInlet(reagentIndex + 1 + startSampleIndexInCombinedChipRun);

                    combinedReagentMix.Name = fromReagentMix.Name;

                    if (fromReagentMix.ReagentArray != null)
                    {
                        combinedReagentMix.ReagentArray = new Reagent[fromReagentMix.ReagentArray.Length];
                        for (int reagentIndex2 = 0; reagentIndex2 < fromReagentMix.ReagentArray.Length; reagentIndex2++)
                        {
                            combinedReagentMix.ReagentArray[reagentIndex2] = fromReagentMix.ReagentArray[reagentIndex2];
                        }
                    }
                }

                startSampleIndexInCombinedChipRun += wellSizes[chipRunIndex];
            }

            // Refreshes the reference data of the rebuilt container after all mixes are filled.
            combinedReagentContainer.RefreshReferenceContents(null);
        }
        /// <summary>
        /// Used when both axes are combined. Each axis is cut into equal shares, one per run along
        /// that axis, and the two calls work on separate containers.
        /// </summary>
        private static void SetFixedLengthsCombinedChipRunReagentAndSampleAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration)
        {
            SetFixedLengthSampleAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
            SetFixedLengthReagentAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
        }

        /// <summary>
        /// Splits the combined sample wells into equal shares, one per run on the sample axis. The
        /// first share comes from the combined run's own previous container, and share k comes from
        /// the run at lattice position k along the sample axis. Example: 192 wells and 2 runs give
        /// shares of 96, and the second run fills inlets 97–192.
        /// </summary>
        private static void SetFixedLengthSampleAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            int numChipRuns = chipRuns.Length;
            // Integer division, so with a count that does not divide evenly, the leftover wells at
            // the end get no annotations. NumberOfSampleAxisChipRuns must not be zero.
            int firstChipRunNumSampleInlets = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells /
                combined2DConfiguration.NumberOfSampleAxisChipRuns;

            // Must run first: it replaces the sample container, and the copy loop below writes
            // into the new one.
            RedimensionAndReplaceFirstChipRunSampleAnnotations(combinedChipRun, firstChipRunNumSampleInlets);

            // Copy from remaining chip runs.
            for (int alignedChipRunIndex = 1; alignedChipRunIndex < combined2DConfiguration.NumberOfSampleAxisChipRuns; alignedChipRunIndex++)
            {
                bool reagentsAreInX = combined2DConfiguration.ReagentsInX;

                // When reagents run along X, samples vary along Y, so run k sits at (0, k);
                // otherwise it sits at (k, 0). Example: ReagentsInX with k = 2 gives (0, 2).
                int latticeX = (reagentsAreInX ? 0 : alignedChipRunIndex);
                int latticeY = (reagentsAreInX ? alignedChipRunIndex : 0);

                ChipRun alignedChipRun =
                    GetChipRunByLatticeLocation(chipRuns, combined2DConfiguration, latticeX, latticeY);

                for (int sampleIndex = 0; sampleIndex < firstChipRunNumSampleInlets; sampleIndex++)
                {
                    Sample alignedChipRunSample = alignedChipRun.GetSampleByInlet(sampleIndex + 1);

                    // Example: share 96, k = 1, sample index 5 gives combined index 101, which is
                    // inlet 102.
                    int newSampleIndex = sampleIndex + (alignedChipRunIndex * firstChipRunNumSampleInlets);
                    Sample newChipRunSample = combinedChipRun.GetSampleByInlet(newSampleIndex + 1);

                    newChipRunSample.Name = alignedChipRunSample.Name;
                    newChipRunSample.SetRelativeConcentration(alignedChipRunSample.GetRelativeConcentration());
                    newChipRunSample.SetTypeByName(alignedChipRunSample.GetTypeName());
                    newChipRunSample.CompareRefToID = alignedChipRunSample.CompareRefToID;
                }
            }

            // Called after every share is written, so the refresh covers the whole rebuilt
            // container.
            combinedChipRun.sampleContainer.RefreshReferenceContents(null);
        }

        /// <summary>
        /// Replaces the combined run's sample container with a new one and copies the first
        /// firstChipRunNumberOfInlets samples from the old container into it, swapping the field
        /// for each read. Later shares are left to the caller.
        /// </summary>
        private static void RedimensionAndReplaceFirstChipRunSampleAnnotations(ChipRun combinedChipRun, int firstChipRunNumberOfInlets)
        {
            SampleContainer savedSampleContainer = combinedChipRun.sampleContainer;

            combinedChipRun.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            SampleContainer combinedSampleContainer = combinedChipRun.sampleContainer;

            // Assign sample name and other annotations to combined chip run from the first chip run.
            for (int sampleIndex = 0; sampleIndex < firstChipRunNumberOfInlets; sampleIndex++)
            {
                Sample combinedSample = combinedChipRun.GetSampleByInlet(sampleIndex + 1);

                // The lookup reads the current field, so it is pointed at the old container just
                // for this read and then restored for the next target lookup.
                combinedChipRun.sampleContainer = savedSampleContainer;
                Sample fromSample = combinedChipRun.GetSampleByInlet(sampleIndex + 1);
                combinedChipRun.sampleContainer = combinedSampleContainer;

                combinedSample.Name = fromSample.Name;
                combinedSample.SetRelativeConcentration(fromSample.GetRelativeConcentration());
                combinedSample.SetTypeByName(fromSample.GetTypeName());
                combinedSample.CompareRefToID = fromSample.CompareRefToID;
            }
        }

        /// <summary>
        /// Reagent counterpart of SetFixedLengthSampleAnnotations. The share is reagent wells
        /// divided by the runs on the reagent axis, and the lattice rule is mirrored: with
        /// ReagentsInX, run k sits at (k, 0). Example: 96 reagent wells and 2 runs give shares of
        /// 48.
        /// </summary>
        private static void SetFixedLengthReagentAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            int numChipRuns = chipRuns.Length;
            // Integer division; NumberOfReagentAxisChipRuns must be non-zero, and any remainder
            // wells are not filled.
            int firstChipRunNumReagentInlets = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells / combined2DConfiguration.NumberOfReagentAxisChipRuns;

            RedimensionAndReplaceFirstChipRunReagentAnnotations(combinedChipRun, firstChipRunNumReagentInlets);

            // Copy from remaining chip runs.
            for (int alignedChipRunIndex = 1; alignedChipRunIndex < combined2DConfiguration.NumberOfReagentAxisChipRuns; alignedChipRunIndex++)
            {
                bool reagentsAreInX = combined2DConfiguration.ReagentsInX;

                // Reagents vary along X when ReagentsInX is set, so the aligned run's X index is k
                // and its Y index is 0.
                int latticeX = (reagentsAreInX ? alignedChipRunIndex : 0);
                int latticeY = (reagentsAreInX ? 0 : alignedChipRunIndex);

                ChipRun alignedChipRun = GetChipRunByLatticeLocation(chipRuns, combined2DConfiguration, latticeX, latticeY);

                for (int reagentIndex = 0; reagentIndex < firstChipRunNumReagentInlets; reagentIndex++)
                {
                    ReagentMix alignedChipRunReagent = alignedChipRun.GetReagentMixByInlet(reagentIndex + 1);

                    // Example: share 48, k = 1, reagent index 3 gives combined index 51, which is
                    // inlet 52.
                    int newReagentIndex = reagentIndex + (alignedChipRunIndex * firstChipRunNumReagentInlets);
                    ReagentMix newChipRunReagent = combinedChipRun.GetReagentMixByInlet(newReagentIndex + 1);

                    newChipRunReagent.Name = alignedChipRunReagent.Name;

                    // Mixes with a null array leave the combined mix's array as it was.
                    if (alignedChipRunReagent.ReagentArray != null)
                    {
                        newChipRunReagent.ReagentArray = new Reagent[alignedChipRunReagent.ReagentArray.Length];
                        for (int reagentIndex2 = 0; reagentIndex2 < alignedChipRunReagent.ReagentArray.Length; reagentIndex2++)
                        {
                            newChipRunReagent.ReagentArray[reagentIndex2] = alignedChipRunReagent.ReagentArray[reagentIndex2];
                        }
                    }
                }
            }

            combinedChipRun.reagentContainer.RefreshReferenceContents(null);
        }
        /// <summary>
        /// Rebuilds the reagent container and fills its first share from the previous container,
        /// using the same temporary swap of the reagentContainer field as the sample version.
        /// </summary>
        private static void RedimensionAndReplaceFirstChipRunReagentAnnotations(ChipRun combinedChipRun, int firstChipRunNumberOfInlets)
        {
            ReagentContainer savedReagentContainer = combinedChipRun.reagentContainer;

            combinedChipRun.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
            ReagentContainer combinedReagentContainer = combinedChipRun.reagentContainer;

            // Assign reagent name and other annotations to combined chip run from the first chip run.
            for (int reagentIndex = 0; reagentIndex < firstChipRunNumberOfInlets; reagentIndex++)
            {
                ReagentMix combinedReagentMix = combinedChipRun.GetReagentMixByInlet(reagentIndex + 1);

                // Points the field at the old container for this read only; the next line restores
                // the new one before the next iteration.
                combinedChipRun.reagentContainer = savedReagentContainer;
                ReagentMix fromReagentMix = combinedChipRun.GetReagentMixByInlet(reagentIndex + 1);
                combinedChipRun.reagentContainer = combinedReagentContainer;

                combinedReagentMix.Name = fromReagentMix.Name;

                if (fromReagentMix.ReagentArray != null)
                {
                    combinedReagentMix.ReagentArray = new Reagent[fromReagentMix.ReagentArray.Length];
                    for (int reagentIndex2 = 0; reagentIndex2 < fromReagentMix.ReagentArray.Length; reagentIndex2++)
                    {
                        combinedReagentMix.ReagentArray[reagentIndex2] = fromReagentMix.ReagentArray[reagentIndex2];
                    }
                }
            }
        }

        /// <summary>
        /// Builds the composite record of source runs and stores it on the combined run's
        /// application data, then sets the description, barcode and chip type.
        /// numberOfOriginalChipRuns sizes the record's arrays and must equal the flattened count of
        /// source runs. Genotyping cleanup runs only if the application data ends up as
        /// GenoTypeAppData.
        /// </summary>
        private static void SetCombinedChipRunFields(ChipRun combinedChipRun, string[] inputFileNames, ChipRun[] chipRuns,
           Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns,
           int[][][] combinedChamberToChamberMapping, bool useRawIntensityOnly)
        {
            CompositeChipRunData combinedChipRunData = CreateCompositeChipRunData(inputFileNames, chipRuns, combined2DConfiguration,
                annotationMatchType, numberOfOriginalChipRuns, combinedChamberToChamberMapping, useRawIntensityOnly);

            // Must come before the genotyping check, because it can create RealTimeAppData when
            // none is set; it throws if no supported application data results.
            SetCombinedChipAppData(combinedChipRun, combinedChipRunData);

            int numChipRuns = chipRuns.Length;

            SetCombinedChipRunTopLevelFields(combinedChipRun, combinedChipRunData, numChipRuns);

            // Checked after SetCombinedChipAppData, so it tests the application data as it is
            // after that call.
            if (combinedChipRun.ApplicationData is GenoTypeAppData)
            {
                SetGenoTypingSpecificData(combinedChipRun, chipRuns);
            }
        }

        /// <summary>
        /// Creates the composite record and fills one slot for each source run. A plain input run
        /// takes one slot. An input that is itself combined contributes one slot for each run
        /// listed in its own record, so nesting is flattened. Example: three inputs where the
        /// second was combined from two runs give four slots.
        /// </summary>
        private static CompositeChipRunData CreateCompositeChipRunData(string[] inputFileNames, ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns,
            int[][][] combinedChamberToChamberMapping, bool useRawIntensityOnly)
        {
            int numChipRuns = chipRuns.Length;

            // The reagent mapping method of the first run is used for all runs.
            ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod = chipRuns[0].GetReagentMappingMethod();

            CompositeChipRunData combinedChipRunData = InitializeCompositeChipRunData(numberOfOriginalChipRuns, combined2DConfiguration,
                annotationMatchType, reagentMappingMethod, combinedChamberToChamberMapping);

            // InitializeCompositeChipRunData returns a CompositeChipRunDataEx, so this cast
            // succeeds in the code shown and the block map is always built.
            CompositeChipRunDataEx combinedChipRunDataEx = combinedChipRunData as CompositeChipRunDataEx;
            if (combinedChipRunDataEx != null)
            {
                // Reads chipRuns[1], so at least two chip runs must be passed in.
                SetBottomBlockChambersToTopBlockChambersMapping(combinedChipRunDataEx, chipRuns[1]);
            }

            // Next free slot in the record's per-run arrays; both helpers advance it by ref so
            // slots stay consecutive across plain and nested inputs.
            int flattenedChipRunsCount = 0;
            for (int chipRunIndex = 0; chipRunIndex < numChipRuns; chipRunIndex++)
            {
                CompositeChipRunData subCombinedChipRunData = GetCompositeChipRunData(chipRuns[chipRunIndex]);

                if (subCombinedChipRunData == null)
                {
                    SetOriginalCompositeChipRunData(inputFileNames, chipRuns, chipRunIndex, combinedChipRunData,
                        useRawIntensityOnly, ref flattenedChipRunsCount);
                }
                else
                {
                    SetMultipleCompositeChipRunData(combinedChipRunData, subCombinedChipRunData, useRawIntensityOnly, ref flattenedChipRunsCount);
                }
            }

            return combinedChipRunData;
        }

        /// <summary>
        /// Builds a one-axis map between the chambers of block 1 and block 0 of the second run's
        /// chip definition, matched by inlet. For each index i in block 1, it finds the index j in
        /// block 0 with the same inlet and stores i at j. Example: block 1 inlets [2,1] and block 0
        /// inlets [1,2] give [1,0]. A j that never matches keeps 0 from allocation.
        /// </summary>
        private static void SetBottomBlockChambersToTopBlockChambersMapping(
            CompositeChipRunDataEx combinedChipRunDataEx, ChipRun chipRun1)
        {
            ChipDefinition chipDefinition1 = chipRun1.chipDefinition;

            // the camera is rotated 90 degrees, since the HW is rotated 90 degrees
            // i.e. the 96x96 topBlock covers the left half of the chip
            bool cameraRotated = chipRun1.IsCameraRotated90or270Degrees();

            // The axis length follows the camera orientation: X chambers per block when rotated by
            // 90 or 270 degrees, Y otherwise.
            int chipDefinitionNumOfChambersPerAxis = cameraRotated ?
                    chipDefinition1.CamberInformation.NumOfChambersPerBlock.X :
                    chipDefinition1.CamberInformation.NumOfChambersPerBlock.Y;

            combinedChipRunDataEx.BottomBlockToTopBlockChamberMapping = new int[chipDefinitionNumOfChambersPerAxis];

            // Chooses reagent inlet arrays when block 0's reagent method is MatrixColumn under
            // rotation or MatrixRow without it; in every other case the sample inlet arrays are
            // compared.
            bool reagentMappingMethodIsColumn =
                chipDefinition1.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == (cameraRotated ?
                        ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn :
                        ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow);
            int chamberCount;
            // With a single block there is nothing to match, so every entry is set to -1 and the
            // method returns.
            if (chipDefinition1.CamberInformation.BlockInfoArray.Length < 2)
            {
                // there isn't a set of bottom block chambers, mark every chamber as unmapped
                for (chamberCount = 0; chamberCount < chipDefinitionNumOfChambersPerAxis; chamberCount++)
                {
                    combinedChipRunDataEx.BottomBlockToTopBlockChamberMapping[chamberCount] = -1;
                }
                return;
            }

            // These two index constants pick BlockInfoArray[1] for the outer loop and
            // BlockInfoArray[0] for the inner search.
            int bottomBlock = 1;
            int topBlock = 0;
            // Outer index i walks block 1; its inlet is then searched for in block 0.
            for (int chamberInletIndex = 0; chamberInletIndex < chipDefinitionNumOfChambersPerAxis; chamberInletIndex++)
            {
                // Get the current top block inlet location
                int currentTopBlockChamberInlet;
                if (reagentMappingMethodIsColumn)
                {
                    currentTopBlockChamberInlet = chipDefinition1.CamberInformation.BlockInfoArray[bottomBlock].ReagentToChamberMapping[chamberInletIndex];
                }
                else
                {
                    currentTopBlockChamberInlet = chipDefinition1.CamberInformation.BlockInfoArray[bottomBlock].SampeToChamberMapping[chamberInletIndex];
                }

                // Get the matching bottom block inlet location
                for (chamberCount = 0; chamberCount < chipDefinitionNumOfChambersPerAxis; chamberCount++)
                {
                    int currentBottomBlockChamberInlet;
                    if (reagentMappingMethodIsColumn)
                    {
                        currentBottomBlockChamberInlet = chipDefinition1.CamberInformation.BlockInfoArray[topBlock].ReagentToChamberMapping[chamberCount];
                    }
                    else
                    {
                        currentBottomBlockChamberInlet = chipDefinition1.CamberInformation.BlockInfoArray[topBlock].SampeToChamberMapping[chamberCount];
                    }

                    // Only the first block-0 chamber with this inlet gets the entry; the loop then
                    // stops.
                    if (currentTopBlockChamberInlet == currentBottomBlockChamberInlet)
                    {
                        combinedChipRunDataEx.BottomBlockToTopBlockChamberMapping[chamberCount] = chamberInletIndex;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Allocates the per-source arrays of the composite record, all sized to
        /// numberOfOriginalChipRuns, and stores the match type. It then fills the lattice counts,
        /// locations and chamber maps. The slots themselves are filled later by the flattening
        /// loop.
        /// </summary>
        private static CompositeChipRunData InitializeCompositeChipRunData(int numberOfOriginalChipRuns,
            Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType,
            ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, int[][][] combinedChamberToChamberMapping)
        {
            CompositeChipRunDataEx combinedChipRunData = new CompositeChipRunDataEx();

            combinedChipRunData.ChipRunFileNames = new string[numberOfOriginalChipRuns];
            combinedChipRunData.ChipRunNames = new string[numberOfOriginalChipRuns];
            combinedChipRunData.ChipRunBarcodes = new string[numberOfOriginalChipRuns];
            combinedChipRunData.SelectedCycles = new int[numberOfOriginalChipRuns];
            // Only the outer array is allocated here; each slot's reading array is sized later
            // from its own image count.
            combinedChipRunData.DoseMeterReadings = new double[numberOfOriginalChipRuns][];

            combinedChipRunData.AnnotationMatchType = annotationMatchType;

            SetSubArrayChamberMappingData(combinedChipRunData, numberOfOriginalChipRuns, combined2DConfiguration,
                    annotationMatchType, reagentMappingMethod, combinedChamberToChamberMapping);

            return combinedChipRunData;
        }

        /// <summary>
        /// Sets how many runs lie on the assay and sample axes, where each source run sits in the
        /// lattice, and which chamber maps are copied. numberOfAxialChipRuns is the outer length of
        /// the combined map, while the locations are sized by numberOfOriginalChipRuns. Example:
        /// Reagent with MatrixColumn and three runs gives locations (0,0), (0,1), (0,2) and copies
        /// ChamberXMapping only.
        /// </summary>
        private static void SetSubArrayChamberMappingData(CompositeChipRunData combinedChipRunData,
            int numberOfOriginalChipRuns, Combined2DConfiguration combined2DConfiguration,
            AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, int[][][] combinedChamberToChamberMapping)
        {
            int numberOfAxialChipRuns = combinedChamberToChamberMapping.Length;
            bool reagentMappingMethodIsColumn = reagentMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;

            // Reagent matching: one assay run and all the axial runs on the sample axis.
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                combinedChipRunData.nAssayChipRuns = 1;
                combinedChipRunData.nSampleChipRuns = numberOfAxialChipRuns;

                combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
                for (int i = 0; i < numberOfOriginalChipRuns; i++)
                {
                    // Column mapping stacks runs along Y, and row mapping spreads them along X.
                    combinedChipRunData.ChipRunLocs[i] = reagentMappingMethodIsColumn ? new Point(0, i) : new Point(i, 0);
                }

                // Column mapping takes map row 0 into ChamberXMapping, and row mapping takes row 1
                // into ChamberYMapping.
                if (reagentMappingMethodIsColumn)
                {
                    SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
                else
                {
                    SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                // Sample matching mirrors the Reagent case: every source run is on the assay axis,
                // with one run on the sample axis.
                combinedChipRunData.nAssayChipRuns = numberOfOriginalChipRuns;
                combinedChipRunData.nSampleChipRuns = 1;

                combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
                for (int i = 0; i < numberOfOriginalChipRuns; i++)
                {
                    // Column mapping spreads runs along X here, the reverse of the Reagent case.
                    combinedChipRunData.ChipRunLocs[i] = reagentMappingMethodIsColumn ? new Point(i, 0) : new Point(0, i);
                }

                if (reagentMappingMethodIsColumn)
                {
                    SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
                else
                {
                    SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
            }
            else if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                // Both axes come from the configuration, and both map rows are copied.
                combinedChipRunData.nAssayChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
                combinedChipRunData.nSampleChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;

                SetChipRunLocations(numberOfOriginalChipRuns, combined2DConfiguration, combinedChipRunData);

                SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
            }
        }

        /// <summary>
        /// Copies the configuration's lattice positions one for one; LatticeLocations must hold at
        /// least numberOfOriginalChipRuns entries.
        /// </summary>
        private static void SetChipRunLocations(int numberOfOriginalChipRuns,
            Combined2DConfiguration combined2DConfiguration, CompositeChipRunData combinedChipRunData)
        {
            combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
            for (int chipRunCount = 0; chipRunCount < numberOfOriginalChipRuns; chipRunCount++)
            {
                Point p = combined2DConfiguration.LatticeLocations[chipRunCount];
                combinedChipRunData.ChipRunLocs[chipRunCount] = new Point(p.X, p.Y);
            }
        }

        /// <summary>
        /// Copies row 0 of each run's map, combinedChamberToChamberMapping[run][0][chamber], into
        /// new arrays in ChamberXMapping. Later changes to the input arrays therefore do not reach
        /// the record. Row 0 is the one Set1DChipRunChamberMappings fills when d is 0.
        /// </summary>
        private static void SetXChamberMapping(CompositeChipRunData combinedChipRunData, int[][][] combinedChamberToChamberMapping)
        {
            int numberOfAxialChipRuns = combinedChamberToChamberMapping.Length;
            combinedChipRunData.ChamberXMapping = new int[numberOfAxialChipRuns][];

            int combinedChamberToChamberMappingIndex = 0;

            // The length comes from run 0's row and is used for every run, so each run's row must
            // be at least this long.
            int numOfMaps = combinedChamberToChamberMapping[0][combinedChamberToChamberMappingIndex].Length;
            for (int alignChipRunIndex = 0; alignChipRunIndex < numberOfAxialChipRuns; alignChipRunIndex++)
            {
                combinedChipRunData.ChamberXMapping[alignChipRunIndex] = new int[numOfMaps];

                for (int alignChipRunChamberNumber = 0; alignChipRunChamberNumber < numOfMaps; alignChipRunChamberNumber++)
                {
                    combinedChipRunData.ChamberXMapping[alignChipRunIndex][alignChipRunChamberNumber] = combinedChamberToChamberMapping[alignChipRunIndex][combinedChamberToChamberMappingIndex][alignChipRunChamberNumber];
                }
            }
        }

        /// <summary>
        /// Same copy as SetXChamberMapping, but for row 1 of each run's map into ChamberYMapping,
        /// the row filled when d is 1; run 0's row length again sets the size for all runs.
        /// </summary>
        private static void SetYChamberMapping(CompositeChipRunData combinedChipRunData, int[][][] combinedChamberToChamberMapping)
        {
            int numberOfAxialChipRuns = combinedChamberToChamberMapping.Length;
            combinedChipRunData.ChamberYMapping = new int[numberOfAxialChipRuns][];

            int combinedChamberToChamberMappingIndex = 1;

            int numOfMaps = combinedChamberToChamberMapping[0][combinedChamberToChamberMappingIndex].Length;
            for (int alignChipRunIndex = 0; alignChipRunIndex < numberOfAxialChipRuns; alignChipRunIndex++)
            {
                combinedChipRunData.ChamberYMapping[alignChipRunIndex] = new int[numOfMaps];

                for (int alignChipRunChamberNumber = 0; alignChipRunChamberNumber < numOfMaps; alignChipRunChamberNumber++)
                {
                    combinedChipRunData.ChamberYMapping[alignChipRunIndex][alignChipRunChamberNumber] = combinedChamberToChamberMapping[alignChipRunIndex][combinedChamberToChamberMappingIndex][alignChipRunChamberNumber];
                }
            }
        }

        /// <summary>
        /// Returns the composite record stored on a run's application data for the three supported
        /// types. It returns null when there is no application data, when the type is none of them,
        /// or when the stored record is null. A null result makes the caller treat the run as a
        /// plain source run.
        /// </summary>
        private static CompositeChipRunData GetCompositeChipRunData(ChipRun chipRun)
        {
            CompositeChipRunData subCombinedChipRunData = null;
            if (chipRun.ApplicationData == null)
            {
                return subCombinedChipRunData;
            }

            RealTimeAppData realTimeAppData = null;
            GenoTypeAppData gtAppData = null;
            MeltingCurveAppData mcAppData = null;

            if ((realTimeAppData = chipRun.ApplicationData as RealTimeAppData) != null)
            {
                subCombinedChipRunData = realTimeAppData.CompositeChipRun;
            }
            else if ((gtAppData = chipRun.ApplicationData as GenoTypeAppData) != null)
            {
                subCombinedChipRunData = gtAppData.CompositeChipRun;
            }
            else if ((mcAppData = chipRun.ApplicationData as MeltingCurveAppData) != null)
            {
                subCombinedChipRunData = mcAppData.CompositeChipRun;
            }

            return subCombinedChipRunData;
        }

        /// <summary>
        /// Fills the slot at flattenedChipRunsCount from a plain run and then advances the counter.
        /// inputFileNames must be parallel to chipRuns. Each image supplies one dose meter reading,
        /// and each image must be a BMImage, or the cast yields null and reading it throws.
        /// </summary>
        private static void SetOriginalCompositeChipRunData(string[] inputFileNames, ChipRun[] chipRuns, int chipRunIndex,
            CompositeChipRunData combinedChipRunData, bool useRawIntensityOnly, ref int flattenedChipRunsCount)
        {
            combinedChipRunData.ChipRunFileNames[flattenedChipRunsCount] = inputFileNames[chipRunIndex];
            combinedChipRunData.ChipRunNames[flattenedChipRunsCount] = chipRuns[chipRunIndex].Name;
            combinedChipRunData.ChipRunBarcodes[flattenedChipRunsCount] = chipRuns[chipRunIndex].Barcode;

            // Both fill helpers set -1 for every slot, instead of copying a value from the source.
            combinedChipRunData.SelectedCycles[flattenedChipRunsCount] = -1;
            combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount] = new double[chipRuns[chipRunIndex].iNumOfImageData];

            for (int imageIndex = 0; imageIndex < chipRuns[chipRunIndex].iNumOfImageData; imageIndex++)
            {
                BMImage bmImage = chipRuns[chipRunIndex].ImageDataArrayList[imageIndex] as BMImage;
                // With raw-intensity-only set, readings are taken from the first run's image at
                // the same index, so that run needs at least as many images as this one.
                if (useRawIntensityOnly)
                {
                    // Use the first chip run
                    bmImage = chipRuns[0].ImageDataArrayList[imageIndex] as BMImage;
                }

                combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount][imageIndex] = bmImage.DoseMeterReading;
            }


            // Moves to the next free slot for the following run.
            flattenedChipRunsCount++;
        }

        /// <summary>
        /// Copies every source run recorded in a nested combined run into consecutive slots. The
        /// loop count comes from ChipRunNames, so the nested record's file name, barcode and
        /// reading arrays must be at least that long. Readings go into new arrays, and each copied
        /// slot advances the shared counter.
        /// </summary>
        private static void SetMultipleCompositeChipRunData(CompositeChipRunData combinedChipRunData,
            CompositeChipRunData subCombinedChipRunData, bool useRawIntensityOnly, ref int flattenedChipRunsCount)
        {
            for (int chipRunNameIndex = 0; chipRunNameIndex < subCombinedChipRunData.ChipRunNames.Length; chipRunNameIndex++)
            {
                combinedChipRunData.ChipRunFileNames[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunFileNames[chipRunNameIndex];
                combinedChipRunData.ChipRunNames[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunNames[chipRunNameIndex];
                combinedChipRunData.ChipRunBarcodes[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunBarcodes[chipRunNameIndex];

                combinedChipRunData.SelectedCycles[flattenedChipRunsCount] = -1;
                combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount] = new double[subCombinedChipRunData.DoseMeterReadings[chipRunNameIndex].Length];

                for (int imageIndex = 0; imageIndex < subCombinedChipRunData.DoseMeterReadings[chipRunNameIndex].Length; imageIndex++)
                {
                    double doseMeterReading = subCombinedChipRunData.DoseMeterReadings[chipRunNameIndex][imageIndex];

                    if (useRawIntensityOnly)
                    {
                        doseMeterReading = subCombinedChipRunData.DoseMeterReadings[chipRunNameIndex][imageIndex];
                    }

                    combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount][imageIndex] = doseMeterReading;
                }

                flattenedChipRunsCount++;
            }
        }

        /// <summary>
        /// Makes sure the combined run has application data and stores the composite record on it.
        /// RealTimeAppData is created only when there is none and the application type is one of
        /// the two named types. Otherwise an existing RealTime, GenoType or MeltingCurve data
        /// object receives the record, and anything else, including still-null data, throws.
        /// </summary>
        private static void SetCombinedChipAppData(ChipRun combinedChipRun, CompositeChipRunData combinedChipRunData)
        {
            RealTimeAppData realTimeAppData = null;
            GenoTypeAppData gtAppData = null;
            MeltingCurveAppData mcAppData = null;

            if (combinedChipRun.ApplicationData == null)
            {
                if (combinedChipRun.ApplicationType == VelnoRiaApplications.GeneExpression ||
                    combinedChipRun.ApplicationType == VelnoRiaApplications.CopyNumberVariation_ddCt)
                {
                    combinedChipRun.ApplicationData = new RealTimeAppData();
                }
            }

            if ((realTimeAppData = combinedChipRun.ApplicationData as RealTimeAppData) != null)
            {
                realTimeAppData.CompositeChipRun = combinedChipRunData;
            }
            else if ((gtAppData = combinedChipRun.ApplicationData as GenoTypeAppData) != null)
            {
                gtAppData.CompositeChipRun = combinedChipRunData;
            }
            else if ((mcAppData = combinedChipRun.ApplicationData as MeltingCurveAppData) != null)
            {
                mcAppData.CompositeChipRun = combinedChipRunData;
            }
            else
            {
                throw new InvalidOperationException("The application data doesn't exists.");
            }
        }

        /// <summary>
        /// Sets the descriptive top-level fields after the composite record exists, since the
        /// description lists its barcodes; numberOfChipRuns is passed along.
        /// </summary>
        private static void SetCombinedChipRunTopLevelFields(ChipRun combinedChipRun, CompositeChipRunData combinedChipRunData, int numberOfChipRuns)
        {
            ModifyChipTypeForSubarray(combinedChipRun);
            ModifyChipRunDescription(combinedChipRun, combinedChipRunData, numberOfChipRuns);

            combinedChipRun.Barcode = "Combined Chip Run";
        }

        /// <summary>
        /// Replaces a trailing bracketed suffix of the chip type with [Combined], keeping
        /// everything up to and including the first '['. Example: "X[A]" becomes "X[Combined]". The
        /// type is left as it is when there is no '[' or the first ']' is not the last character,
        /// as in "X[A][B]".
        /// </summary>
        private static void ModifyChipTypeForSubarray(ChipRun combinedChipRun)
        {
            string type = combinedChipRun.chipDefinition.Type;

            int indexOfOpenBracket = type.IndexOf('[');
            int indexOfCloseBracket = type.IndexOf(']');

            if (indexOfOpenBracket != -1 && indexOfCloseBracket == type.Length - 1)
            {
                // [] exist, replace them with [Combined]
                int startIndex = 0;
                int length = indexOfOpenBracket + 1;
                string prefix = type.Substring(startIndex, length);

                combinedChipRun.chipDefinition.Type = prefix + "Combined]";
            }
        }

        /// <summary>
        /// Rebuilds the description from the flattened barcode list, so nested sources appear one
        /// by one. Example: barcodes A and B give the lead sentence followed by " A, B." With no
        /// barcodes only the lead sentence remains.
        /// </summary>
        private static void ModifyChipRunDescription(ChipRun combinedChipRun, CompositeChipRunData combinedChipRunData, int numberOfChipRuns)
        {
            combinedChipRun.Description = "This chip run was combined from the following chip runs:";

            for (int chipRunIndex = 0; chipRunIndex < combinedChipRunData.ChipRunBarcodes.Length; chipRunIndex++)
            {
                if (chipRunIndex != combinedChipRunData.ChipRunBarcodes.Length - 1)
                {
                    combinedChipRun.Description += " " + combinedChipRunData.ChipRunBarcodes[chipRunIndex] + ",";
                }
                else
                {
                    combinedChipRun.Description += " " + combinedChipRunData.ChipRunBarcodes[chipRunIndex] + ".";
                }
            }
        }

        /// <summary>
        /// For genotyping results, drops any assay classifiers and clears QC rules on the combined
        /// run, so it does not keep those values from before.
        /// </summary>
        private static void SetGenoTypingSpecificData(ChipRun combinedChipRun, ChipRun[] chipRuns)
        {
            GenoTypeAppData gtAppData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if (gtAppData != null && gtAppData.ChipRunAssayClassifiers != null)
            {
                gtAppData.ChipRunAssayClassifiers = null;
            }

            ClearQCRules(combinedChipRun);
        }

        /// <summary>
        /// Picks, among the input runs with genotyping data, the classifier set with the latest
        /// CreateTime and assigns that reference to the combined run. A later run wins only when
        /// strictly newer, so ties keep the earlier one. Nothing happens unless the combined run
        /// already has GenoTypeAppData.
        /// </summary>
        private static void SetCombinedChipRunAssayClassifiers(ChipRun combinedChipRun, ChipRun[] chipRuns)
        {
            GenoTypeAppData combinedGTAppData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if (combinedGTAppData != null)
            {
                int numberOfChipRuns = chipRuns.Length;
                for (int chipRunIndex = 0; chipRunIndex < numberOfChipRuns; chipRunIndex++)
                {
                    GenoTypeAppData gtAppData = chipRuns[chipRunIndex].ApplicationData as GenoTypeAppData;
                    if (gtAppData != null && gtAppData.ChipRunAssayClassifiers != null)
                    {
                        if (combinedGTAppData.ChipRunAssayClassifiers == null)
                        {
                            combinedGTAppData.ChipRunAssayClassifiers = gtAppData.ChipRunAssayClassifiers;
                        }
                        else
                        {
                            DateTime createTime = combinedGTAppData.ChipRunAssayClassifiers.CreateTime;
                            if (gtAppData.ChipRunAssayClassifiers.CreateTime.CompareTo(createTime) > 0)
                                combinedGTAppData.ChipRunAssayClassifiers = gtAppData.ChipRunAssayClassifiers;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only for genotyping data: empties the reagent container description, when there is a
        /// container, and empties a non-empty QC rules string.
        /// </summary>
        private static void ClearQCRules(ChipRun combinedChipRun)
        {
            GenoTypeAppData combinedGTAppData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if (combinedGTAppData != null)
            {
                if (combinedChipRun.reagentContainer != null)
                    combinedChipRun.reagentContainer.Description = string.Empty;
                if (!string.IsNullOrEmpty(combinedGTAppData.QCRulesString))
                    combinedGTAppData.QCRulesString = string.Empty;
            }
        }

        /// <summary>
        /// Returns a new array of the same length and order as chipRuns, holding each run's
        /// secondary analysis run as it is.
        /// </summary>
        private static ChipRun[] GetSecondaryChipRuns(ChipRun[] chipRuns)
        {
            int numberOfChipRuns = chipRuns.Length;
            ChipRun[] secondaryChipRuns = new ChipRun[numberOfChipRuns];
            for (int cri = 0; cri < numberOfChipRuns; cri++)
            {
                secondaryChipRuns[cri] = chipRuns[cri].SecondaryAnalysisChipRun;
            }

            return secondaryChipRuns;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Get and set the ProtocolLog
        /// </summary>
        public object ApplicationData
        {
            // Reads and writes the same storage as ProtocolLog, so changing either one changes
            // both.
            get { return ProtocolLog; }
            set { ProtocolLog = value; }
        }

        /// <summary>
        /// Set the reference ID, such as "Biomakr".
        /// </summary>
        public string SystemConfig { set => ReferenceID = value; }

        /// <summary>
        /// Return true if the reference ID, is the string, "Velnoriax".
        /// </summary>
        /// <returns></returns>
        public bool GetIsVelnoriaX()
        {
            // Upper-casing both sides makes the comparison case-insensitive; a null ReferenceID
            // yields null through ?. and so returns false.
            return ReferenceID?.ToUpper() == "VelnoriaX".ToUpper();
        }

        /// <summary>
        /// Set the reference ID, to string "VelnoriaX".
        /// </summary>
        public void SetIsVelnoriaX()
        {
            ReferenceID = "VelnoriaX";
        }

        /// <summary>
        /// Determine whether the sample content information in the current chip run has modified to satisfy the requirements of the
        /// method settings for analysis with the given experiment type, or if further auto content action is necessary.
        /// </summary>
        public bool IsSampleContentModifiedForAnalysis
        {
            get
            {
                return m_bIsSampleContentModifiedForAnalysis;
            }
            set
            {
                // The stored flag changes only when the run has image data; with none, a set is
                // ignored for this flag.
                if (iNumOfImageData > 0)
                {
                    m_bIsSampleContentModifiedForAnalysis = value;
                }
                // m_bModified is raised on any true assignment, even when the stored flag was not
                // updated, and nothing here lowers it again.
                if (value)
                    m_bModified = true;  // Used by a 'wait' loop (Common.WaitForUserContentAction) to determine when Auto Content is complete.
            }
        }

        /// <summary>
        /// Determine whether the reagent content information in the current chip run has modified to satisfy the requirements of the
        /// method settings for analysis with the given experiment type, or if further auto content action is necessary.
        /// </summary>
        public bool IsReagentContentModifiedForAnalysis
        {
            get
            {
                return m_bIsReagentContentModifiedForAnalysis;
            }
            set
            {
                // As with the sample flag, the value is kept only when image data exists, while
                // setting true always raises m_bModified.
                if (iNumOfImageData > 0)
                {
                    m_bIsReagentContentModifiedForAnalysis = value;
                }
                if (value)
                    m_bModified = true;  // Used by a 'wait' loop (Common.WaitForUserContentAction) to determine when Auto Content is complete.
            }
        }

        /// <summary>
        /// Determine whether the quality call content information in the current chip run has modified to satisfy the requirements of the
        /// Images collected to match startup trace default with any additional exposure.
        /// </summary>
        public bool IsQualityCallContentModifiedForAnalysis
        {
            get
            {
                return m_bIsQualityCallContentModifiedForAnalysis;
            }
            set
            {
                // Same rule as the other two content flags: stored only with image data, and any
                // true value marks the run modified.
                if (iNumOfImageData > 0)
                {
                    m_bIsQualityCallContentModifiedForAnalysis = value;
                }
                if (value)
                    m_bModified = true;  // Used by a 'wait' loop (Common.WaitForUserContentAction) to determine when Auto Content is complete.
            }
        }

        /// <summary>
        /// this member is for the comments pain to bind to.
        /// </summary>
        public ChipRunComments ChipRunComments
        {
            get
            {
                return chipRunComments;
            }
            set
            {
                chipRunComments = value;
            }
        }

        /// <summary>
        /// Get and set the the ChipRunSampleIDs
        /// </summary>
        public ChipRunSampleIDs ChipRunSampleIDs
        {
            get
            {
                return chipRunSampleIDs;
            }
            set
            {
                chipRunSampleIDs = value;
            }
        }

        /// <summary>
        /// Get and set
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
            set
            {
                m_bReadOnly = value;
            }
        }

        /// <summary>
        /// get the assay iterator
        /// </summary>
        public ChipAssaysIterator ChipAssaysIterator
        {
            get
            {
                // Created on first access and bound to this run; later calls return the same
                // instance.
                if (m_chipAssaysIterator == null)
                {
                    m_chipAssaysIterator = new ChipAssaysIterator(this);
                }

                return m_chipAssaysIterator;
            }
        }

        /// <summary>
        /// get the Sample Iterator
        /// </summary>
        public ChipSamplesIterator ChipSamplesIterator
        {
            get
            {
                // Created lazily on first access and then reused for the lifetime of this run.
                if (m_chipSamplesIterator == null)
                {
                    m_chipSamplesIterator = new ChipSamplesIterator(this);
                }

                return m_chipSamplesIterator;
            }
        }

        /// <summary>
        /// Get and set CustomHeatMapLayout
        /// </summary>
        public CustomHeatMapLayout CustomHeatMapLayout
        {
            // CustomHeatMapLayout needs to be serialized for exports & subarrays
            get
            {
                return customHeatMapLayout;
            }
            set
            {
                customHeatMapLayout = value;
            }
        }
        #endregion
    }
}
