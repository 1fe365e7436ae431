/*
 * Loads and checks the sample and reagent containers of a chip run and their dispense mappings,
 * and answers lookups over the run's probe types and acquired images. Container loaders open a
 * file through ContainerBase.Open and check it against chipDefinition. Detector reagents are also
 * checked against probeTypeArray. A container that passes is stored, and IsModified is set
 * together with the matching analysis-modified flag. Mapping loaders do the same for
 * DispenseRecording files, and a combined file is split into one mapping per source plate. Image
 * lookups treat ImageDataArrayList as frames of probeTypeArray.Length + 1 images, continued by
 * secondaryAnalysisChipRun's list, and an OnDeserialized hook fills defaults and rebuilds derived
 * state after a run is read back.
 */
using System;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using System.Collections;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.DataModel.Images;
using System.IO;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// ChipRun encapsulates su information for a chip run and contains pointers to the actual containers.
    /// </summary>
    public partial class ChipRun
        : Element, IParameterStore, IDisposable
    {
        #region Load sample and reagent from file to chip run
        /// <summary>
        /// LoadImmunoSampleContainer : A sample container is loaded from the specified file and
        /// if the compatibility check is a success, then we assign the sample container
        /// as the sample container for this experiment and also associate the sample container
        /// file with the experiment.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool LoadImmunoSampleContainer(string FileName)
        {
            // The as-cast gives null both when Open returns null and when the file holds another
            // container type. Both cases end in the exception below.
            ImmunoRowsContainer SampleContainer = ContainerBase.Open(FileName) as ImmunoRowsContainer;
            bool blRet = false;
            if (SampleContainer == null)
            {
                throw new PlateReaderException("Invalid Sample Plate file.");
            }

            // Compatibility is only checked for ImmunoMatrix runs. For any other application type
            // blRet stays false, so the method returns false and ImmunoRowsContainer keeps its
            // previous value.
            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                blRet = true;
		        if (blRet)
                {
			        // A FICC container must have exactly the row and column counts of the chip
			        // definition's sample container. A single differing dimension fails the check.
			        if((SampleContainer.ContainerType == eContainerType.FICC) )
                    {
				        if(SampleContainer.iNumberOfColumns != chipDefinition.sampleContainer.iNumberOfColumns
					        || SampleContainer.iNumberOfRows != chipDefinition.sampleContainer.iNumberOfRows)
						        blRet = false;
			        }
               }
		        if(blRet)
                {
			        // An SBS96 plate is only compared when it already carries a mapping. That
			        // mapping must target the chip's well layout, and a plate without a mapping
			        // skips this check.
			        if((SampleContainer.ContainerType == eContainerType.SBS96MicroLitreVolume) 
					        && SampleContainer.ToChipContainerMapping != null &&
                             SampleContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID
					        !=chipDefinition.SampleReagentWellLayoutID)
						        blRet = false;
		        }
                // A failed check throws rather than returning false, so callers only see false for
                // runs that are not ImmunoMatrix.
                if (!blRet)
                    throw new PlateReaderException("Invalid Sample Plate file for the Chip Run.");
            }

            if (blRet)
            {
                // The container is stored and both modified flags are raised together. None of
                // this happens on a failure path.
                this.ImmunoRowsContainer = SampleContainer;
                IsSampleContentModifiedForAnalysis = true;
                IsModified = true;
            }
            return blRet;
        }
        /// <summary>
        /// LoadImmunoReagentContainer : A reagent container is loaded from the specified file and
        /// if the compatibility check is a success, then we assign the sample container
        /// as the sample container for this experiment and also associate the sample container
        /// file with the experiment.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool LoadImmunoReagentContainer(string FileName)
        {
            // A file that does not hold an ImmunoColumnsContainer, or an Open that returns null,
            // leads to the exception below.
            ImmunoColumnsContainer ReagentContainer = ContainerBase.Open(FileName) as ImmunoColumnsContainer;
            bool blRet = false;
            if (ReagentContainer == null)
            {
                throw new PlateReaderException("Invalid Reagent Plate file.");
            }

            // As with the sample loader, only ImmunoMatrix runs are checked and can succeed. Every
            // other application type returns false without storing anything.
            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                blRet = true;
                if (blRet)
                {
                    if ((ReagentContainer.ContainerType == eContainerType.FICC))
                    {
                        // Reagent FICC plates are compared with chipDefinition.reagentContainer,
                        // not with the sample container dimensions.
                        if (ReagentContainer.iNumberOfColumns != chipDefinition.reagentContainer.iNumberOfColumns
                            || ReagentContainer.iNumberOfRows != chipDefinition.reagentContainer.iNumberOfRows)
                            blRet = false;
                    }
                }
                if (blRet)
                {
                    // The layout check applies only to SBS96 plates that already carry a mapping.
                    if ((ReagentContainer.ContainerType == eContainerType.SBS96MicroLitreVolume)
                            && ReagentContainer.ToChipContainerMapping != null &&
                             ReagentContainer.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                            !=chipDefinition.SampleReagentWellLayoutID)
                        blRet = false;
                }
                if (!blRet)
                    throw new PlateReaderException("Reagent Plate file is not compatible with this run.");
            }

            if (blRet)
            {
                // On success the reagent side is stored, and it raises the reagent
                // analysis-modified flag rather than the sample one.
                this.ImmunoColumnsContainer = ReagentContainer;
                IsReagentContentModifiedForAnalysis = true;
                IsModified = true;
            }
            return blRet;
        }
        /// <summary>
        /// LoadReagentContainer : A reagent container is loaded from the specified file and
        /// if the compatibility check is a success, then we assign the reagent container
        /// as the sample container for this experiment and also associate the reagent container
        /// file with the experiment.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool LoadReagentContainer(string FileName)
        {
            // The cast accepts any ReagentContainer. The detector-specific checks further down
            // decide whether it fits this run.
            ReagentContainer ReagentContainer = ContainerBase.Open(FileName) as ReagentContainer;
            bool blRet = false;
            if (ReagentContainer == null)
            {
                throw new PlateReaderException("Invalid Reagent Plate file.");
            }
            // Only these four application types check and accept a reagent container. For any
            // other type blRet stays false, and the method returns false without touching
            // reagentContainer.
            if (ApplicationType == VelnoRiaApplications.GeneExpression || this.ApplicationType == VelnoRiaApplications.CopyNumberVariation_ddCt 
                || this.ApplicationType == VelnoRiaApplications.SNP || this.ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                DetectorContainer Reagent = ReagentContainer as DetectorContainer;
                blRet = true;
                // Probe-name matching needs detector mix contents, so a container that is not a
                // DetectorContainer or lacks them fails.
                if (Reagent == null || Reagent.detectorMixContents == null)
                {
                    blRet = false;
                }
                else if (Reagent is MultiSBS96DetectorContainer)
                {
                    // Every source plate must match the run's probe types. Once one plate sets
                    // blRet to false, the inner loop condition stops later plates from setting it
                    // back to true, so a single mismatching plate fails the whole container.
                    foreach (DetectorContainer detectorContainer in Reagent.SourcePlates)
                    {
                        if (detectorContainer.detectorMixContents.ProbeTypeNames.Count != probeTypeArray.Length)
                        {
                            blRet = false;
                        }
                        else
                        {
                            int nProbeTypeCount = detectorContainer.detectorMixContents.ProbeTypeNames.Count;
                            // For each reagent probe name i, all run probe types j are scanned,
                            // and blRet survives only if some name equals it. Because the counts
                            // are already equal, this checks that the names agree regardless of
                            // order. Example: run [A, B] and plate [B, A] pass; plate [B, C] fails
                            // at C.
                            for (int nIndex = nProbeTypeCount, i = 0; (i < nIndex) && blRet; i++)
                            {
                                blRet = false;
                                for (int j = 0; (j < nIndex); j++)
                                {
                                    if (probeTypeArray[j].Name == (detectorContainer.detectorMixContents.ProbeTypeNames[i] as String))
                                        blRet = true;
                                }
                            }
                        }
                    }
                }
                else if (Reagent.detectorMixContents.ProbeTypeNames.Count != probeTypeArray.Length)
                {
                    blRet = false;
                }
                else
                {
                    int nProbeTypeCount =
                        Reagent.detectorMixContents.ProbeTypeNames.Count;
                    // The same order-independent name check as for source plates, applied to the
                    // single container's names.
                    for (int nIndex = nProbeTypeCount, i = 0; (i < nIndex) && blRet; i++)
                    {
                        blRet = false;
                        for (int j = 0; (j < nIndex); j++)
                        {
                            if (probeTypeArray[j].Name == (Reagent.detectorMixContents.ProbeTypeNames[i] as String))
                                blRet = true;
                        }
                    }
                }
                // The FICC dimension check runs only after the probe names have matched.
                if (blRet)
                {
                    if ((Reagent.ContainerType == eContainerType.FICC))
                    {
                        if (Reagent.iNumberOfColumns !=
                          chipDefinition.reagentContainer.iNumberOfColumns
                          || Reagent.iNumberOfRows !=
                            chipDefinition.reagentContainer.iNumberOfRows)
                            blRet = false;
                    }
                }
                // An SBS96 reagent plate with a mapping must target the chip's well layout.
                if (blRet)
                {
                    if ((Reagent.ContainerType == eContainerType.SBS96MicroLitreVolume)
                          && Reagent.ToChipContainerMapping != null &&
                        Reagent.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                          != chipDefinition.SampleReagentWellLayoutID)
                        blRet = false;
                }
                // Any failed check for these application types throws. Only other application
                // types reach the return with false.
                if (!blRet)
                    throw new PlateReaderException("Reagent Plate file is not compatible with this run.");
            }
            if (blRet)
            {
                // At this point the checks above have passed, so Reagent is a DetectorContainer
                // whose probe names are the run's names, possibly in another order.
                DetectorContainer Reagent = ReagentContainer as DetectorContainer;
                int nnn = Reagent.detectorMixContents.ProbeTypeNames.Count;
                // bSame stays true when the reagent names are already in run order, and then the
                // reordering step is skipped.
                bool bSame = true;
                for (int i = 0; i < nnn; i++)
                {
                    if (probeTypeArray[i].Name != Reagent.detectorMixContents.ProbeTypeNames[i] as String)
                        bSame = false;
                }
                if (bSame == false)
                {
                    // m_IndexArr[i] records where the run's probe type i sits in the reagent name
                    // list. Example: run [A, B, C] and reagent names [C, A, B] give m_IndexArr =
                    // [1, 2, 0].
                    int[] m_IndexArr = new int[nnn];
                    for (int i = 0; i < nnn; i++)
                    {
                        for (int j = 0; j < nnn; j++)
                        {
                            if (probeTypeArray[i].Name == Reagent.detectorMixContents.ProbeTypeNames[j] as String)
                                m_IndexArr[i] = j;
                        }
                    }

                    // The name list is rewritten in run order. The old order survives only in
                    // m_IndexArr.
                    for (int i = 0; i < nnn; i++)
                    {
                        Reagent.detectorMixContents.ProbeTypeNames[i] = probeTypeArray[i].Name;
                    }
                    // Each well's reagent array is copied aside first, because the permutation
                    // overwrites it in place. Slot i then receives the reagent that stood at
                    // m_IndexArr[i], so with [1, 2, 0] the array [rC, rA, rB] becomes [rA, rB,
                    // rC], matching the renamed list.
                    ArrayList arr = new ArrayList();
                    for (int kk = 0; kk < Reagent.iNumberOfWells; kk++)
                    {
                        ReagentMix rm = Reagent.ReagentMixArray[kk];
                        arr.Clear();
                       
                        for (int i = 0; i < rm.ReagentArray.Length; i++)
                        {
                            arr.Add(rm.ReagentArray[i]);
                        }
                        for (int i = 0; i < rm.ReagentArray.Length; i++)
                        {
                            rm.ReagentArray[i] = arr[m_IndexArr[i]] as Reagent;
                        }
                    }
                }
                // A multi-plate container is refreshed through UpdateContainer only after its
                // names and reagents have been reordered.
                if (Reagent is MultiSBS96DetectorContainer)
                {
                    Reagent.UpdateContainer();
                }
               
                // The reagent container is stored and both modified flags are raised only on
                // success.
                this.reagentContainer = ReagentContainer;
                IsReagentContentModifiedForAnalysis = true;
                IsModified = true;
            }
            return blRet;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Updates the reference dye in the Sample Container. This needs to be called whenever
        /// the reference dye is changed.
        /// </summary>
        public void UpdatePassiveReferenceInSampleContainer()
        {
            // Passes the run's current passive reference dye to the sample container. The call
            // does nothing when no sample container is loaded.
            if (sampleContainer != null)
            {
                sampleContainer.UpdatePassiveReference(PassiveReferenceDye);
            }
        }
        /// <summary>
        /// Updates the probe types in the reagent container. This needs to be called whenever
        /// any changes are made to the probe types.
        /// </summary>
        public void UpdateProbeTypesInReagentContainer()
        {
            // Pushes the current probeTypeArray into the reagent container. The call is skipped
            // when no reagent container is loaded.
            if (reagentContainer != null)
            {
                reagentContainer.UpdateProbeTypes(probeTypeArray);
            }
        }
        /// <summary>
        /// Returns the reporter dye name associated with the given probe type name
        /// </summary>
        /// <param name="probeTypeName"></param>
        /// <returns></returns>
        public string GetReporterDyeNameFromProbeTypeName(string probeTypeName)
        {
            // The probe types are searched in order and the first name match wins. An empty string
            // is returned both when probeTypeArray is null and when no name matches.
            if (probeTypeArray == null)
            {
                return "";
            }

            int iPT;
            for (iPT = 0; iPT < probeTypeArray.Length; iPT++)
            {
                if (probeTypeArray[iPT].Name == probeTypeName)
                {
                    return probeTypeArray[iPT].ReporterDye.Name;
                }
            }
            return "";
        }
        private bool IsCombinedDspFile(string strFileName)
        {
            // Only the first line is read, and it matches when it contains the combined-format
            // header in any letter case. Any exception yields false, including a missing file or
            // ToUpper on the null that ReadLine returns for an empty file, and the caller then
            // treats the file as a single mapping.
            try
            {
                string strLine;
                using (StreamReader fileReader = new StreamReader(strFileName))
                    strLine = fileReader.ReadLine().ToUpper();
                if (strLine.Contains("Combined Dispense Mapping File Format v1".ToUpper()) == true)
                {
                    return true;
                }
                else
                    return false;
            }
            catch
            {

                return false;
            }

        }

        private ArrayList GetDspFileNames(string strRefFileName)
        {
            // Collects per-plate mapping paths from a combined reference file. Each path is the
            // second field joined to the reference file's folder, and a read failure returns null
            // instead of a partial list.
            ArrayList arryLst = new ArrayList();
            StreamReader refFileReader = null;
            try
            {
                refFileReader = new StreamReader(strRefFileName);
                int nPlateCount = 1;
                char[] delimiter = new char[] { ',' };
                while (!refFileReader.EndOfStream)
                {
                    string[] strArray = refFileReader.ReadLine().Split(delimiter);
                    // Only lines with exactly two comma-separated fields are considered. Any other
                    // line, such as a header, is ignored.
                    if (strArray.Length == 2)
                    {
                        // Plates are matched in ascending order starting at 1. After #1 and #2
                        // have been found, a line for #4 is skipped until #3 is seen, so the list
                        // index equals the plate number minus one.
                        if (strArray[0].ToUpper().StartsWith("SBS96 PLATE #" + nPlateCount.ToString()))
                        {
                            FileInfo fi = new FileInfo(strRefFileName);
                            arryLst.Add(Path.Combine(fi.DirectoryName, strArray[1]));
                            nPlateCount++;
                        }
                    }

                }

            }
            catch
            {
                arryLst = null;
            }
            finally
            {
                if (refFileReader != null)
                    refFileReader.Close();
            }
            return arryLst;
        }
        private bool loadOneSampleDispenseMapping(string strFileName, SampleContainer src_container)
        {
            // Any mapping type except Reagents is accepted. The mapping must also target the
            // chip's layout and come from the same container format as src_container. Every
            // rejection throws, so a call that returns always returns true.
            bool blRet = true;

            
            DispenseRecording SampleMapping = DispenseRecording.ReadFromFile(strFileName);


            if (SampleMapping == null)
            {
                throw new PlateReaderException("Invalid mapping file");
            }
            else
            {
                // If MappingType is Reagents the condition short-circuits and
                // TargetPlateDefinition is not read.
                if (SampleMapping.MappingType ==
                            DispenseRecording.DispensingType.Reagents ||
                    SampleMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                       != chipDefinition.SampleReagentWellLayoutID)
                {
                    throw new PlateReaderException("Invalid mapping file");
                }
                else
                {
                    if (SampleMapping.SourcePlateContainerFormat != src_container.ContainerFormat)
                    {
                        throw new PlateReaderException("Incompatible mapping File");
                    }
                    else
                    {
                        // The mapping is attached to the given source container, which for
                        // multi-plate runs is one plate rather than the top-level sample
                        // container.
                        src_container.ToChipContainerMapping = SampleMapping;
                        IsSampleContentModifiedForAnalysis = true;
                        IsModified = true;
                    }
                }
            }
            return blRet;
        }
        /// <summary>
        /// Load the dispense mapping file for the samples
        /// </summary>
        /// <param name="strFileName"> The mapping file</param>
        /// <returns>true for success, false otherwise</returns>
        public bool LoadSampleDispenseMapping(string strFileName)
        {
            bool blRet = true;

            // A combined file must list exactly as many plate mappings as the sample container has
            // source plates. File k is applied to GetSourceSampleContainter(k); for example, three
            // plates need three listed files, in order.
            if (IsCombinedDspFile(strFileName) == true)
            {
                ArrayList dspFileNameArryLst = GetDspFileNames(strFileName);
                if (dspFileNameArryLst.Count == this.sampleContainer.NumberofSourcePlates)
                {
                    for (int i = 0; i < dspFileNameArryLst.Count; i++)
                    {
                        if (!loadOneSampleDispenseMapping(dspFileNameArryLst[i] as string, this.GetSourceSampleContainter(i)))
                        {
                            blRet = false;
                        }

                    }
                }
                else
                {
                    throw new PlateReaderException("Invalid Combined Mapping File");
                }
            }
            else
            {
                // A plain mapping file is applied to the container returned by
                // GetSourceSampleContainter() with no index.
                blRet = loadOneSampleDispenseMapping(strFileName, this.GetSourceSampleContainter());
            }
            // UpdateContainer runs once on the top-level sample container, after every plate
            // mapping is attached.
            if (blRet)
            {
                this.sampleContainer.UpdateContainer();
            }
            return blRet;
        }

        /// <summary> Load Immuno Sample to Chip row Dispense Mapping file.
        /// </summary>
        public bool LoadImmunoRowDispenseMapping(string strFileName)
        {
	        // Unlike the per-plate sample loader, this requires the type to be exactly Samples and
	        // does not compare source container formats. The mapping goes onto
	        // ImmunoRowsContainer, and the method returns true whenever it does not throw.
	        bool blRet = true;

            DispenseRecording SampleMapping = DispenseRecording.ReadFromFile(strFileName);
	        if(SampleMapping == null)
            {
                throw new PlateReaderException("Invalid mapping file");
	        }
            if (SampleMapping.MappingType !=
                    DispenseRecording.DispensingType.Samples ||
                    SampleMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                       != chipDefinition.SampleReagentWellLayoutID)
            {
                throw new PlateReaderException("Invalid mapping file");
            }
                this.ImmunoRowsContainer.ToChipContainerMapping = SampleMapping;
                IsSampleContentModifiedForAnalysis = true;
                IsModified = true;
	         
	        return blRet;
        }
	
        /// <summary> Load Immuno Reagent to Chip column Dispense Mapping file.
        /// </summary>
        public bool LoadImmunoColumnDispenseMapping(string strFileName)
        {
	        // Mirrors the row loader but requires a Reagents mapping and attaches it to
	        // ImmunoColumnsContainer. No source format comparison is made.
	        bool blRet = true;

            DispenseRecording SampleMapping = DispenseRecording.ReadFromFile(strFileName);
	        if(SampleMapping == null)
            {
                throw new PlateReaderException("Invalid mapping file");
	        }
            if (SampleMapping.MappingType !=
                    DispenseRecording.DispensingType.Reagents ||
                    SampleMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                       != chipDefinition.SampleReagentWellLayoutID)
            {
                throw new PlateReaderException("Invalid mapping file");
            }
                        this.ImmunoColumnsContainer.ToChipContainerMapping = SampleMapping;
                        IsReagentContentModifiedForAnalysis = true;
                        IsModified = true;
 	        return blRet;
        }

        private bool loadOneReagentDispenseMapping(string strFileName, ReagentContainer src_container)
        {
            // The reagent counterpart of loadOneSampleDispenseMapping: any mapping type except
            // Samples is accepted, the chip layout and the source container format must match, and
            // rejections throw.
            bool blRet = true;


            DispenseRecording SampleMapping = DispenseRecording.ReadFromFile(strFileName);


            if (SampleMapping == null)
            {
                throw new PlateReaderException("Invalid mapping file");
            }
            else
            {
                if (SampleMapping.MappingType ==
                            DispenseRecording.DispensingType.Samples ||
                    SampleMapping.TargetPlateDefinition.SampleReagentWellLayoutID
                       != chipDefinition.SampleReagentWellLayoutID)
                {
                    throw new PlateReaderException("Invalid mapping ");
                }
                else
                {
                    if (SampleMapping.SourcePlateContainerFormat != src_container.ContainerFormat)
                    {
                        throw new PlateReaderException("Incompatible mapping file");
                    }
                    else
                    {
                        // The mapping lands on the given source reagent container and raises the
                        // reagent analysis-modified flag.
                        src_container.ToChipContainerMapping = SampleMapping;
                        IsReagentContentModifiedForAnalysis = true;
                        IsModified = true;
                    }
                }
            }
            return blRet;
        }
        /// <summary>
        /// Load the dispense mapping from the specified file and validates it
        /// </summary>
        /// <param name="strFileName">dispense mapping file</param>
        /// <returns>true for success, false otherwise</returns>
        public bool LoadReagentDispenseMapping(string strFileName)
        {
            bool blRet = true;
            // A combined file is split into per-plate mappings whose count must equal the reagent
            // container's source plate count. Mapping k goes to GetSourceReagentContainer(k).
            if (IsCombinedDspFile(strFileName) == true)
            {
                ArrayList dspFileNameArryLst = GetDspFileNames(strFileName);

                if (dspFileNameArryLst.Count == this.reagentContainer.NumberofSourcePlates)
                {

                    for (int i = 0; i < dspFileNameArryLst.Count; i++)
                    {
                        if (!loadOneReagentDispenseMapping(dspFileNameArryLst[i] as string,
                                this.GetSourceReagentContainer(i)))
                        {
                            blRet = false;
                        }

                    }
                }
                else
                {
                    throw new PlateReaderException("Invalid Combined Mapping File");
                }
            }
            else
            {
                // A single mapping file is applied to the current source reagent container.
                blRet = this.loadOneReagentDispenseMapping(strFileName,
                            this.GetSourceReagentContainer());
            }
            if (blRet)
            {
                // The top-level reagent container is refreshed once, after all mappings are
                // attached.
                this.reagentContainer.UpdateContainer();
            }
            return blRet;
        }

        /// <summary>
        /// Returns the source reagent container at the given index if a multi source container exists. Else returns the single reagent container
        /// </summary>
        public ReagentContainer GetSourceReagentContainer(int index)
        {
            // For a container that is not multi-plate, the index is ignored and reagentContainer
            // itself is returned, which may be null.
            ReagentContainer sourceContainer = reagentContainer;
            if (this.reagentContainer is MultiSBS96DetectorContainer)
            {
                sourceContainer = (this.reagentContainer as MultiSBS96DetectorContainer).
                    GetReagentContainerByIndex(index);
            }
            return sourceContainer;
        }
        /// <summary>
        /// Returns the source reagent container with the given name if a multi source container exists. Else returns the single reagent container
        /// </summary>
        public ReagentContainer GetSourceReagentContainer(String szName)
        {
            // The name is only used for multi-plate containers. Otherwise reagentContainer itself
            // is returned.
            ReagentContainer sourceContainer = reagentContainer;
            if (this.reagentContainer is MultiSBS96DetectorContainer)
            {
                sourceContainer = (this.reagentContainer as MultiSBS96DetectorContainer).
                    GetCurrentReagentContainer(szName);
            }
            return sourceContainer;
        }
        /// <summary>
        /// Returns the current source reagent container if a multi source container exists. Else returns the single reagent container
        /// </summary>
        public ReagentContainer GetSourceReagentContainer()
        {
            // Returns the multi-plate container's current plate, or reagentContainer itself for a
            // single plate.
            ReagentContainer sourceContainer = reagentContainer;
            if (this.reagentContainer is MultiSBS96DetectorContainer)
            {
                sourceContainer = (this.reagentContainer as MultiSBS96DetectorContainer).
                    GetCurrentReagentContainer();
            }
            return sourceContainer;
        }
        /// <summary>
        /// Returns an array of all the probe type names in this ChipRun
        /// </summary>
        public string[] GetProbeTypeNames()
        {
            // Null is returned, rather than an empty array, when there are no probe types.
            if (probeTypeArray == null || probeTypeArray.Length < 1)
            {
                return null;
            }

            string[] ProbeTypeNames = new string[probeTypeArray.Length];
            for (int pt = 0; pt < probeTypeArray.Length; pt++)
            {
                ProbeTypeNames[pt] = probeTypeArray[pt].Name;
            }
            return ProbeTypeNames;
        }
        /// <summary>
        /// Checks the probe type array and gets a detector belonging to the dye name
        /// by looking at the reporter dye names of the probe types.
        /// </summary>
        /// <param name="strDyeName"></param>
        /// <returns></returns>
        public string GetProbeTypeNameFromDyeName(string strDyeName)
        {
            // This reverse lookup returns the first probe type whose reporter dye name equals
            // strDyeName, or an empty string when there is none.
            if (probeTypeArray == null)
            {
                return "";
            }
            int iPT;
            for (iPT = 0; iPT < probeTypeArray.Length; iPT++)
            {
                if (probeTypeArray[iPT].ReporterDye.Name == strDyeName)
                {
                    return probeTypeArray[iPT].Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Gets the probe type dye name.
        /// </summary>
        /// <param name="strProbeTypeName">Name of the STR probe type.</param>
        public string GetProbeTypeDyeName(string strProbeTypeName)
        {
            // Returns the same result as GetReporterDyeNameFromProbeTypeName, by the same
            // first-match search over probeTypeArray.
            if (probeTypeArray == null)
            {
                return "";
            }
            int iPT;
            for (iPT = 0; iPT < probeTypeArray.Length; iPT++)
            {
                if (probeTypeArray[iPT].Name == strProbeTypeName)
                {
                    return probeTypeArray[iPT].ReporterDye.Name;
                }
            }
            return "";
        }
        /// <summary>
        /// check if the current ApplicationType is allowed with chip and initialize with possible new ChipApplication type.
        /// </summary>
        public bool InitChipRunApplicationType()
        {
            // Returns false only when no chip definition is set. In every other case it returns
            // true, whether or not ApplicationType was changed.
            if (chipDefinition == null)
                return false;

            // ApplicationType is a bit flag tested against the chip's ApplicationTypes mask. A
            // type that is None or whose bit is absent from the mask is replaced by the first
            // allowed type, in the order GeneExpression, SNP, DID, MeltingCurve, ThermalOnly,
            // CopyNumberVariation_ddCt. Example: a mask with only the SNP and MeltingCurve bits
            // turns GeneExpression into SNP. When the mask has none of these bits, the value stays
            // as it was.
            if (ApplicationType == VelnoRiaApplications.None ||
                      (((uint)ApplicationType & chipDefinition.ApplicationTypes) == 0))
            {
                if ((chipDefinition.ApplicationTypes
                        & (uint)(VelnoRiaApplications.GeneExpression)) != 0)
                    ApplicationType = VelnoRiaApplications.GeneExpression;
                else if ((chipDefinition.ApplicationTypes
                    & (uint)(VelnoRiaApplications.SNP)) != 0)
                    ApplicationType = VelnoRiaApplications.SNP;
                else if ((chipDefinition.ApplicationTypes
                    & (uint)(VelnoRiaApplications.DID)) != 0)
                    ApplicationType = VelnoRiaApplications.DID;
                else if ((chipDefinition.ApplicationTypes
                    & (uint)(VelnoRiaApplications.MeltingCurve)) != 0)
                    ApplicationType = VelnoRiaApplications.MeltingCurve;
                else if ((chipDefinition.ApplicationTypes
                    & (uint)(VelnoRiaApplications.ThermalOnly)) != 0)
                    ApplicationType = VelnoRiaApplications.ThermalOnly;

                else if ((chipDefinition.ApplicationTypes
                    & (uint)(VelnoRiaApplications.CopyNumberVariation_ddCt)) != 0)
                    ApplicationType = VelnoRiaApplications.CopyNumberVariation_ddCt;
            }
            return true;
        }

        /// <summary>
        /// For a given  chip run application check if this is an allowed one 
        /// </summary>
        /// <param name="ApplicationType"></param>
        /// <returns></returns>
        public bool IsApplicationTypeAllowed(VelnoRiaApplications ApplicationType)
        {
            // The parameter hides the ApplicationType property, so the argument is tested, not the
            // run's own type. A missing chip definition answers false.
            if (chipDefinition != null && (chipDefinition.ApplicationTypes & ((uint)ApplicationType)) != 0)
                return true;
            return false;
        }


        #region creation methods 

        public bool CreatePassiveReferenceDye(string szDyeName)
        {
            // A null or empty name returns false and keeps the existing dye. Otherwise a new Dye
            // object replaces the previous one.
            if (string.IsNullOrEmpty(szDyeName))
            {
                return false;
            }

            PassiveReferenceDye = new Dye();
            PassiveReferenceDye.Name = string.Copy(szDyeName);
            return true;
        }

        public bool CreateProbeTypes(string[] szProbeTypeNames)
        {
            // Null or empty input returns false and leaves probeTypeArray unchanged.
            if (szProbeTypeNames == null || szProbeTypeNames.Length < 1)
            {
                return false;
            }
            // The whole array is replaced, and each probe type's reporter dye is given the probe
            // type's own name. Image and dye lookups elsewhere compare against these reporter dye
            // names.
            probeTypeArray = new ProbeType[szProbeTypeNames.Length];

            for (int i=0; i<szProbeTypeNames.Length; i++)
            {
                ProbeType probeType = new ProbeType();
                probeType.Name = string.Copy(szProbeTypeNames[i]);
                probeType.ReporterDye = new Dye();
                probeType.ReporterDye.Name = string.Copy(szProbeTypeNames[i]);
                probeTypeArray[i] = probeType;
            }
            return true;
        }

        #endregion

        /// <summary>
        ///  Gets a list of all the chip definitions compatible with a new experiment and the
        ///  type of reagents loaded
        /// </summary>
        public ArrayList GetCompatibleChipDefinitionsForNewChipRuns()
        {
            // A fresh VelnoRiaChip reloads the definitions on every call, and they are then
            // filtered by the run's current ApplicationType.
            VelnoRiaChip ch = new VelnoRiaChip();
            ch.RetrieveChipDefinitions();
            return ch.GetCompatibleChipDefinitionsForNewChipRuns(ApplicationType);
        }

        /// <summary>
        /// calculates normalized doseMeterReadings for all the images for one ProbeType separately
        /// </summary>
        public void CalculateNormalizedDoseMeterValues()
        {
            // Nothing is done without images. Otherwise PassiveReferenceDye and probeTypeArray are
            // read without null checks.
            if (ImageDataArrayList == null || ImageDataArrayList.Count < 1)
            {
                return;
            }
            // The passive reference dye is normalized first, followed by each non-null probe
            // type's reporter dye. Each dye is averaged only over its own images.
            CalculateNormalizedDoseMeterValuesPerDye(this.PassiveReferenceDye.Name);
            // for all the probetypes
            for (int p = 0; p < this.probeTypeArray.Length; p++)
            {
                ProbeType pt = this.probeTypeArray[p];
                if (pt != null)
                {
                    CalculateNormalizedDoseMeterValuesPerDye(pt.ReporterDye.Name);
                }
            }

        }

        /// <summary>
        /// Returns the image at the given position of the image list of this run,
        /// continued by the image list of the secondary analysis run
        /// </summary>
        /// <param name="imageKeyIndex">position in the combined image list</param>
        public BMImage GetImageFromImageKeyListIndex(int imageKeyIndex)
        {
            // The index runs across this run's list and then the secondary run's list. Example:
            // with 10 images here, index 12 returns the secondary list's item 2. Without a
            // secondary run, an index past the end returns null.
            if (ImageDataArrayList != null)
            {
                if (this.secondaryAnalysisChipRun == null)
                {
                    if (imageKeyIndex < ImageDataArrayList.Count)
                    {
                        return ImageDataArrayList[imageKeyIndex] as BMImage;
                    }
                }
                else
                {
                    if (imageKeyIndex < this.ImageDataArrayList.Count)
                    {
                        return this.ImageDataArrayList[imageKeyIndex] as BMImage;
                    }
                    else
                    {
                        int offset = imageKeyIndex - this.ImageDataArrayList.Count;
                        return this.secondaryAnalysisChipRun.ImageDataArrayList[offset] as BMImage;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Images are read as frames of probeTypeArray.Length + 1 entries. A dye matching probe
        /// type i uses slot i + 1, and any other dye uses slot 0.
        /// </summary>
        public BMImage GetBMImageFromImageIndex(int index, string dye)
        {
            if (this.ImageDataArrayList == null)
            {
                return null;
            }
            int offset = 0;
            int i;
            for (i = 0; i < this.probeTypeArray.Length; i++)
            {
                if (this.probeTypeArray[i].ReporterDye.Name == dye)
                {
                    offset = i + 1;
                }
            }
            // Example: with 3 probe types, index 2 and the reporter dye of probeTypeArray[1],
            // offset is 2, so the image is at 2 * 4 + 2 = 10.
            int imageIndex = index * (this.probeTypeArray.Length + 1) + offset;

            if (imageIndex < this.ImageDataArrayList.Count)
            {
                return this.ImageDataArrayList[imageIndex] as BMImage;
            }
            else if ((this.secondaryAnalysisChipRun != null) && (this.secondaryAnalysisChipRun.ImageDataArrayList != null))
            {
                // An index beyond this run continues into the secondary run's list. It returns
                // null when that is also too short or there is no secondary run.
                imageIndex -= this.ImageDataArrayList.Count;
                if (imageIndex < this.secondaryAnalysisChipRun.ImageDataArrayList.Count)
                {
                    return this.secondaryAnalysisChipRun.ImageDataArrayList[imageIndex] as BMImage;
                }
            }
            return null;
        }

        public List<BMImage> GetFullBMImageList()
        {
            // Entries that are not BMImage become null through the as-cast, so positions still
            // line up with the raw lists.
            List<BMImage> fullImageList = new List<BMImage>();
            if (this.ImageDataArrayList != null)
            {
                for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                {
                    fullImageList.Add(this.ImageDataArrayList[i] as BMImage);
                }
            }
            if ((this.secondaryAnalysisChipRun != null) && (this.secondaryAnalysisChipRun.ImageDataArrayList != null))
            {
                for (int i = 0; i < this.secondaryAnalysisChipRun.ImageDataArrayList.Count; i++)
                {
                    fullImageList.Add(this.secondaryAnalysisChipRun.ImageDataArrayList[i] as BMImage);
                }
            }
            return fullImageList;
        }

        public List<object> GetFullBMImageObjectList()
        {
            // Same concatenation as GetFullBMImageList, but the raw entries are kept without
            // casting.
            List<object> fullImageList = new List<object>();
            if (this.ImageDataArrayList != null)
            {
                for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                {
                    fullImageList.Add(this.ImageDataArrayList[i]);
                }
            }
            if ((this.secondaryAnalysisChipRun != null) && (this.secondaryAnalysisChipRun.ImageDataArrayList != null))
            {
                for (int i = 0; i < this.secondaryAnalysisChipRun.ImageDataArrayList.Count; i++)
                {
                    fullImageList.Add(this.secondaryAnalysisChipRun.ImageDataArrayList[i]);
                }
            }
            return fullImageList;
        }

        public int GetFullImageCount()
        {
            // Counts whole frames with integer division. Both lists are divided by this run's
            // frame size, so 20 images with 4 probe types give 4, and 22 images also give 4.
            int imageCount = 0;
            if (this.ImageDataArrayList != null)
            {
                imageCount += (this.ImageDataArrayList.Count / (this.probeTypeArray.Length + 1));
            }
            if ((this.secondaryAnalysisChipRun != null) && (this.secondaryAnalysisChipRun.ImageDataArrayList != null))
            {
                imageCount += (this.secondaryAnalysisChipRun.ImageDataArrayList.Count / (this.probeTypeArray.Length + 1));
            }
            return imageCount;
        }
 
        /// <summary>
        /// This returns a Velnoria image instance from a given image file name
        /// </summary>
        /// <param name="strImageFileName">full path name of an image file</param>
        /// <returns> a velnoriaimage object</returns>
        public BMImage FindBMImageFromFileName(string strImageFileName)
        {
            // The file name comparison ignores letter case. The first match in this run's list is
            // returned, and the secondary run is not searched.
            if (this.ImageDataArrayList == null || this.ImageDataArrayList.Count < 1)
            {
                return null;
            }
            
            for (int iBMImage=0; iBMImage<ImageDataArrayList.Count; iBMImage++)
            {
                BMImage im = ImageDataArrayList[iBMImage] as BMImage;
                if (im != null && string.Compare(im.FileName, strImageFileName,true) == 0)
                {
                    return im;
                }
            }

            return null;
        }
        /// <summary>
        /// this method return the bmimage given the dye name and index
        /// </summary>
        /// <param name="dyeName"></param>
        /// <param name="data_index"></param>
        /// <returns></returns>
        public BMImage FindBMImageFromDyeAndIndex(string dyeName, int data_index)
        {
            // Returns the first image whose DataIndex and dye name both match, or null. The
            // secondary run is not searched.
            if (this.ImageDataArrayList == null)
                return null;
            foreach(BMImage img in this.ImageDataArrayList)
            {
                if( (img != null) && (img.DataIndex == data_index) && (img.DyeUsed.Name == dyeName) )
                {
                    return img;
                }
            }
            return null;
        }

        public int FindImageArrayIndexFromDyeAndIndex(string dyeName, int data_index)
        {
            // Same match as FindBMImageFromDyeAndIndex, but it returns the list position, or -1
            // when there is no list or no match.
            if (this.ImageDataArrayList == null)
                return -1;
            for (int i = 0; i < this.ImageDataArrayList.Count; i++)
            {
                BMImage img = ImageDataArrayList[i] as BMImage;
                if ((img != null) && (img.DataIndex == data_index) && (img.DyeUsed.Name == dyeName))
                {
                    return i;
                }
            }
            return -1;
        }

        void CalculateNormalizedDoseMeterValuesPerDye(string dyeName)
        {
            // Each matching image is divided by the mean reading of all images of this dye.
            // Example: readings 2 and 4 give a mean of 3, so the normalized values are about 0.667
            // and 1.333. A mean of zero or below leaves NormalizedDoseMeterReading unchanged.
            double averageDose = 0.0;
            double dose;
            int imageCount = 0;

            // calculate average dose
            for (int i = 0; i < this.ImageDataArrayList.Count; i++)
            {
                BMImage im = this.ImageDataArrayList[i] as BMImage;
                if (im != null && im.DyeUsed.Name == dyeName)
                {
                    averageDose += im.DoseMeterReading;
                    imageCount++;
                }
            }
            if (imageCount > 0)
                dose = averageDose / (double)imageCount;
            else
                dose = 0.0;

            // normalize all the images acc. to dose readings 
            if (dose > 0)
            {
                for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                {
                    BMImage im = this.ImageDataArrayList[i] as BMImage;
                    if (im != null && im.DyeUsed.Name == dyeName)
                    {
                        im.NormalizedDoseMeterReading = im.DoseMeterReading / dose;
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to assign default values to members when it's being DeSerialized from an older version.
        /// These members may have to have been added after the first release of VelnoRia acquisition.
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserialized]
        private void SetOptionalDataToDefault(StreamingContext sc)
        {
            // Runs after deserialization to give defaults to members an older file may lack and to
            // rebuild derived state. Its steps cover version fields, application type and data,
            // image index offsets, SNP control samples and sample IDs, parameters, composite
            // chip-run locations, comments and accelerator keys.
            if (this.AcqVersion == null)
            {
                this.AcqVersion = "1.0";
            }
            if (this.AcqBuild == null)
            {
                this.AcqBuild = "2006";
            }
            #region PatternS_Chips_Addon
            // Reset to -1 on every load, whatever value was stored.
            multipleBlockYOffset = -1;
            #endregion
            // when migrating from R3.0 to newer releases, the ApplicationType values are still fipped
            // fix it

            if (!Enum.IsDefined(typeof(VelnoRiaApplications), this.ApplicationType) || VelnoRiaApplications.None == this.ApplicationType)
            {
                // A stored value that the enum does not define, or None, falls back to
                // GeneExpression.
                this.ApplicationType = VelnoRiaApplications.GeneExpression;
            }
            // Melting curve app data is dropped when the run type is not MeltingCurve, so
            // ApplicationData stays consistent with ApplicationType.
            if (this.ApplicationType != VelnoRiaApplications.MeltingCurve && (this.ApplicationData is
                                                MeltingCurveAppData))
            {
                // didapp and meltingcurveapp changes
                // melting with old file and gene epxression with new file
                // there was a problem when app data created with old file and then
                // it's used with the new one
                this.ApplicationData = null;
            }

            if (this.ImageDataArrayList != null && this.ImageDataArrayList.Count >= 1)
            {
                BMImage im = ImageDataArrayList[0] as BMImage;
                // Finds the smallest non-negative DataIndex and ignores negative ones. Example:
                // indexes -1, 5, 3 and 7 give 3.
                int minimumDataIndex = -1;
                for (int i = 0; i < ImageDataArrayList.Count; i++)
                {
                    im = ImageDataArrayList[i] as BMImage;
                    if (im != null)
                    {
                        if (im.DataIndex >= 0 && minimumDataIndex == -1)
                        {
                            minimumDataIndex = im.DataIndex;
                        }
                        if (minimumDataIndex >= 0 && im.DataIndex >= 0 &&
                            im.DataIndex < minimumDataIndex)
                        {
                            minimumDataIndex = im.DataIndex;
                        }
                    }
                }

                // we found a minimum positive data index
                // this means we need to set the data index offset so the
                // the display doesn't go crazy
                if (minimumDataIndex > 0)
                {
                    // When the smallest index is above zero it becomes every image's
                    // DataIndexOffset. A minimum of 0, or no non-negative index at all, leaves the
                    // offsets untouched.
                    for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                    {
                        im = ImageDataArrayList[i] as BMImage;
                        if (im != null)
                        {
                            im.DataIndexOffset = minimumDataIndex;
                        }
                    }
                }
            }

            // If the old file doesn't contain application type as SNP, then set a sample entity for control sample
            if (this.ApplicationType == VelnoRiaApplications.SNP)
            {
                // SNP runs with a DNASampleContainer gain an included Control sample type if none
                // is present. Their sample ID grid is then rebuilt.
                DNASampleContainer dnasc = sampleContainer as DNASampleContainer;
                if (dnasc != null)
                {
                    DNASampleContents.DNASampleTypeContent dstc;
                    Boolean bFlag = true;

                    for (int i = 0; i < dnasc.dnaSampleContents.TypeContents.Count; i++)
                    {
                        dstc = dnasc.dnaSampleContents.TypeContents[i] as DNASampleContents.DNASampleTypeContent;
                        if (dstc.SampleType == eDNASampleType.Control)
                        {
                            bFlag = false;
                        }
                    }
                    if (bFlag)
                    {
                        dstc = new DNASampleContents.DNASampleTypeContent();
                        dstc.SampleType = eDNASampleType.Control;
                        dstc.bIncluded = true;
                        dnasc.dnaSampleContents.TypeContents.Add(dstc);
                    }

                    FillSampleIDsFromSampleObjectBarcodes();
                }
            }

            // initialize the parameter store if needed.
            if (this.parameters == null)
            {
                // A missing parameter store is replaced by an empty collection, so later parameter
                // access does not meet null.
                this.parameters = new ParameterCollection();
            }

            #region executed workflow stuff
            // Each of the three app data kinds that hold a composite chip run has its locations
            // rebuilt from the run's reagent mapping method.
            if (this.ApplicationData != null && this.ApplicationData is GenoTypeAppData)
            {
                CompositeChipRunData newCompositeChipRun = (this.ApplicationData as GenoTypeAppData).CompositeChipRun;
                if (newCompositeChipRun != null)
                {
                    newCompositeChipRun.InitChipRunLocs(this.GetReagentMappingMethod());
                }

            }
            if (this.ApplicationData != null && this.ApplicationData is RealTimeAppData)
            {
                CompositeChipRunData ctor = (this.ApplicationData as RealTimeAppData).CompositeChipRun;
                if (ctor != null)
                {
                    ctor.InitChipRunLocs(this.GetReagentMappingMethod());
                }
            }

            if (this.ApplicationData != null && this.ApplicationData is MeltingCurveAppData)
            {
                CompositeChipRunData ctor_melting = (this.ApplicationData as MeltingCurveAppData).CompositeChipRun;
                if (ctor_melting != null)
                {
                    ctor_melting.InitChipRunLocs(this.GetReagentMappingMethod());
                }
            }
            #endregion

            if (this.ChipRunComments == null)
            {
                // New comments are sized from the well grid as GetNumberOfWells returns it:
                // columns first, then rows.
                var num = GetNumberOfWells();
                var numberOfColumns = num.Item1;
                var numberOfRows = num.Item2;

                this.ChipRunComments = new ChipRunComments(numberOfColumns, numberOfRows);
            }

            // Default accelerator keys are installed when none are stored or the stored ones are
            // still in their initial state.
            if (this.ChipRunComments.ChipRunCommentsAcceleratorKeys == null || this.IsInitialState(this.ChipRunComments.ChipRunCommentsAcceleratorKeys))
            {
                this.ChipRunComments.ChipRunCommentsAcceleratorKeys = ChipRunCommentsAcceleratorKeys.GetDefault();
            }
        }

        private bool IsInitialState(ChipRunCommentsAcceleratorKeys acceleratorKeys)
        {
            // Counts as initial when every key string is null or empty and every checked used flag
            // is true. Null arrays count as initial.
            return IsAllEmptyStrings(acceleratorKeys.AcceleratorKeyStrings) && IsAllUsedFlags(acceleratorKeys.AcceleratorUsedFlags);
        }

        private bool IsAllEmptyStrings(string[] acceleratorKeys)
        {
            if (acceleratorKeys == null)
                return true;
            for (int i = 0; i < acceleratorKeys.Length; i++)
            {
                if (!String.IsNullOrEmpty(acceleratorKeys[i]))
                    return false;
            }
            return true;
        }

        private bool IsAllUsedFlags(bool[] usedFlags)
        {
            if (usedFlags == null)
                return true;
            // The loop starts at index 1, so the first flag's value does not affect the result.
            for (int i = 1; i < usedFlags.Length; i++)
            {
                if (!usedFlags[i])
                    return false;
            }
            return true;
        }

        private void FillSampleIDsFromSampleObjectBarcodes()
        {
            var num = GetNumberOfWells();
            var numberOfColumns = num.Item1;
            var numberOfRows = num.Item2;
            // The ID grid is rebuilt from scratch, replacing any existing chipRunSampleIDs.
            this.chipRunSampleIDs = new ChipRunSampleIDs(numberOfColumns, numberOfRows);
            // The outer index r runs to numberOfColumns and the inner c to numberOfRows. Both
            // GetSampleID and the grid indexer receive them in the order (r, c).
            for (int r = 0; r < numberOfColumns; r++)
            {
                for (int c = 0; c < numberOfRows; c++)
                {
                    string currentSampleID = GetSampleID(r, c);
                    chipRunSampleIDs[r, c] = currentSampleID;
                }
            }
        }
        private Tuple<int, int> GetNumberOfWells()
        {
            // Total grid size is chambers per block times blocks, on each axis.
            var numOfWellsPerRow = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            var numOfWellPerColumns = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            var numOfBlocksPerRow = this.chipDefinition.CamberInformation.NumOfBlocks.X;
            var numOfBlocksPerColumn = this.chipDefinition.CamberInformation.NumOfBlocks.Y;

            // A camera rotated by 90 or 270 degrees swaps the axes. Example: 12×8 chambers per
            // block and 2×1 blocks give 24 columns and 8 rows unrotated, or 8 columns and 24 rows
            // rotated.
            if (this.IsCameraRotated90or270Degrees())
            {
                var tmp = numOfWellsPerRow;
                numOfWellsPerRow = numOfWellPerColumns;
                numOfWellPerColumns = tmp;

                var tmpBlock = numOfBlocksPerRow;
                numOfBlocksPerRow = numOfBlocksPerColumn;
                numOfBlocksPerColumn = tmpBlock;
            }

            var numberOfColumns = numOfWellsPerRow * numOfBlocksPerRow;
            var numberOfRows = numOfWellPerColumns * numOfBlocksPerColumn;

            return new Tuple<int, int>(numberOfColumns, numberOfRows);
        }

        /// <summary>
        /// Return true if the run is EndPoint type, false otherwise.
        /// </summary>
        public bool IsEndPointRun
        {
            get
            {
                // Counts as end point when exactly one frame of probeTypeArray.Length + 1 images
                // exists. DID runs also accept two frames, so with 3 probe types DID accepts 4 or
                // 8 images and other types only 4.
                if (this.ApplicationType == VelnoRiaApplications.DID)
                {
                    return iNumOfImageData == (probeTypeArray.Length + 1) || 
                        iNumOfImageData == (2 * (probeTypeArray.Length + 1));
                }
                else
                {
                    return iNumOfImageData == (probeTypeArray.Length+1);
                }
            }
        }


        #endregion
    }
}
