using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using System.Runtime;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Root element that represents a VelnoRia chip run. Parameter source for
    /// worksheets.
    /// </summary>
    [Serializable]
    public partial class ChipRun : Element, IParameterStore, IDisposable
    {
        private const int ChipRunObjectSchema = 1;
        private const string GeneExpressionAppName = "Gene Expression";
        private const string SNPAppName = "Genotyping";
        private const string DIDAppName = "Digital PCR";
        private const string ImmunoAssayAppName = "Immuno Assay";
        private const string MeltingCurveAppName = "Melting Curve";
        private const string ThermalOnlyName = "Thermal Only";

        [NonSerialized]
        private const string CopyNumberVariation_ddCtName = "Copy Number Variation using ddCt";
		
        public string SystemID;
        public string UserName;
        public CameraBase CCDCamera;

        // GUID to correlate with the one set in the client app definition
        public String ThermoCyclerID;
        public DateTime StartTime;
        public DateTime EndTime;
        /// <summary>
        /// This is read from the json file under the projects folder 
        /// </summary>
        public RunProtocol runProtocol;
        public Dye PassiveReferenceDye;
        public ProbeType[] probeTypeArray;
        public ChipDefinition chipDefinition;

        public int iNumOfImageData;

        public ArrayList ImageDataArrayList;

        //ChipRun contains an optional Sample Container or Reagent container or both
        public SampleContainer sampleContainer;
        public ReagentContainer reagentContainer;

        // locked 09/02/2004.  This is the copy that was used and may
        // not be the latest one depending on the result of SaveAs/Save
        public ProtocolModelTemplate ModelProtocol;

        // Uniformity Normalization data
        [NonSerialized]
        public SystemCalibrationDB UniformityNormalization;

        //Debug Data
        // As of VelnoRia 1.1 this was moved from a two dimentional structure to a single one.
        // due to serialization problems in the .net framework, the native serializer was created.
        // It currently can only serialize basic data types, i.e. a 2d array of objects does not work,
        // but one that has single dimention does.
        private object ProtocolLog;



        //migrated assay/iterator to this class to support Save/SaveAs in ChipData
        //09/15/2004 schema:0	Initial schema
        //05/20/2012 schema:1	Added 3x3 dose series

        //added for VelnoRia
        /// <summary>
        /// This is acquisition version string, like "VelnoRia 1.0.2-152 Release" for
        /// post 1.0 acquisition files and empty for pre-1.0 acquisition files.
        /// </summary>
        [OptionalField]
        public string AcqVersion;

        /// <summary>
        /// This is acquisition build string, like "VelnoRia 1.0.2-151" for
        /// post 1.0 acquisition files and empty for pre-1.0 acquisition files.
        /// </summary>
        [OptionalField]
        public string AcqBuild;

        [OptionalField]
        public VelnoRiaApplications ApplicationType;

        /// <summary>
        /// Sample content updated/modified for secondary analysis.
        /// This flag restricts GeneExpression duplicate reference count algorithm
        /// from overriding updated/modified reference samples via Sample Editor.
        /// </summary>
        [OptionalField]
        private bool m_bIsSampleContentModifiedForAnalysis = false;

        /// <summary>
        /// Reagent content updated/modified for secondary analysis.
        /// This flag restricts GeneExpression duplicate reference count algorithm
        /// from overriding updated/modified reference reagents via Reagent Editor.
        /// </summary>
        [OptionalField]
        private bool m_bIsReagentContentModifiedForAnalysis = false;

        [OptionalField]
        private bool m_bIsQualityCallContentModifiedForAnalysis = false;

        [OptionalField]
        private ChipRunComments chipRunComments = null;

        [NonSerialized]
        private ChipRunSampleIDs chipRunSampleIDs = null;

        [NonSerialized]
        private bool m_bReadOnly = false;

        [NonSerialized]
        private ChipAssaysIterator m_chipAssaysIterator = null;

        [NonSerialized]
        private ChipSamplesIterator m_chipSamplesIterator = null;

        /// <summary>
        /// Backing field for corresponding ChipRun property.
        /// </summary>
        [NonSerialized]
        private Stream m_fileStream = null;

        [OptionalField]
        private CustomHeatMapLayout customHeatMapLayout = null;

        [OptionalField]
        private ChipRun secondaryAnalysisChipRun;

        [OptionalField]
        private int schema;

        [OptionalField]
        private ParameterCollection parameters = null;

        [NonSerialized]
        private Hashtable ht_srii = null;		// lazy init

        /// <summary>
        /// Stores the reagent index based on the x and y index for each chamber.
        /// </summary>
        [NonSerialized]
        private int[,] assayIndexByChamberIndices = null;

        [NonSerialized]
        private int numberOfXWells = 0;
        [NonSerialized]
        private int numberOfYWells = 0;



        [NonSerialized]
        private Hashtable ht_rrii = null;		// lazy init

        /// <summary>
        /// Stores the sample index based on the x and y index for each chamber.
        /// </summary>
        [NonSerialized]
        private int[,] sampleIndexByChamberIndices = null;

        [NonSerialized]
        public string Filename = null;				// saveAs

        [NonSerialized]
        public string ProjectPath = null;          // SaveAs

        [NonSerialized]
        public string DataPath = null;				// calculated on the fly

        [NonSerialized]
        public ProtocolWorkload WorkloadDefinition = null;//workload in local protocol xml file

        [NonSerialized]
        public IProtocolWorkloadAnalysis WorkloadAnalysisType = null;//analysis type in local protocol xml file

        [NonSerialized]
        private bool m_bModified = false;

        [NonSerialized]
        private FileStream streamFileLock;

        public Boolean IsCombinedChipRun()
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData spGenoTypeAppData = this.ApplicationData as GenoTypeAppData;
                if (spGenoTypeAppData != null)
                    return (spGenoTypeAppData.CompositeChipRun != null);
            }
            else if ((ApplicationType == VelnoRiaApplications.GeneExpression) || (ApplicationType == VelnoRiaApplications.CopyNumberVariation_ddCt))
            {
                RealTimeAppData spRealTimeAppData = this.ApplicationData as RealTimeAppData;
                if (spRealTimeAppData != null)
                    return (spRealTimeAppData.CompositeChipRun != null);
            }
            else if (ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                MeltingCurveAppData appData = this.ApplicationData as MeltingCurveAppData;
                if (appData != null)
                    return (appData.CompositeChipRun != null);
            }
            return false;
        }

        /// <summary>
        /// Returns true if the application data is of the same type as current application.
        /// </summary>
        /// <param name="objApplicationData"></param>
        /// <returns></returns>
        public Boolean IsApplicationDataCompatible(object objApplicationData)
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData spGenoTypeAppData = objApplicationData as GenoTypeAppData;
                if ((spGenoTypeAppData != null) && (spGenoTypeAppData.LabelSetup != null))
                {
                    if (probeTypeArray.Length == 2) /// 2 Alleles for SNP
                        return ((spGenoTypeAppData.LabelSetup.Allele1ProbeType == probeTypeArray[0].Name) &&
                            (spGenoTypeAppData.LabelSetup.Allele2ProbeType == probeTypeArray[1].Name)
                            );
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the average dose meter readings for a combined chip run.
        /// For the i-th dye, goes through all the combined chip runs,
        /// and all the cycles, calculates the average dose meter readings.
        /// </summary>
        public double[] GetCombinedChipRunAverageDoseMeterReading()
        {
            CompositeChipRunData pairedChipRun = GetCompositeChipRunData();
            if (pairedChipRun == null)
                return null;

            int numOfProbes = this.probeTypeArray.Length + 1;
            int numOfChipRuns = pairedChipRun.ChipRunFileNames.Length;
            int numOfCycles = this.ImageDataArrayList.Count / numOfProbes;
            double[] edgeRatios = new double[numOfProbes];

            for (int iColorIndex = 0; iColorIndex < numOfProbes; iColorIndex++)
            {
                string sDyeName;
                if (iColorIndex == 0) // passive reference dye
                    sDyeName = this.PassiveReferenceDye.Name;
                else // reporter dye
                    sDyeName = this.probeTypeArray[iColorIndex - 1].ReporterDye.Name;

                double dAverageEdgeRatio = 0;

                //loop through all the chip runs and all cycles
                for (int i = 0; i < numOfChipRuns; i++)
                {
                    for (int j = 0; j < numOfCycles; j++)
                    {
                        int imageArrayIndex = FindImageArrayIndexFromDyeAndIndex(sDyeName, j);
                        dAverageEdgeRatio += pairedChipRun.DoseMeterReadings[i][imageArrayIndex];
                    }
                }

                //get the average for the current dye
                dAverageEdgeRatio = dAverageEdgeRatio / (numOfCycles * numOfChipRuns);
                edgeRatios[iColorIndex] = dAverageEdgeRatio;
            }

            return edgeRatios;
        }

        /// <summary>
        /// Gets the combined chip run data if the chip run is combined.
        /// Otherwise returns null.
        /// </summary>
        /// <returns></returns>
        private CompositeChipRunData GetCompositeChipRunData()
        {
            CompositeChipRunData pairedChipRun = null;

            GenoTypeAppData spGenoTypeAppData = this.ApplicationData as GenoTypeAppData;
            if (spGenoTypeAppData != null)
            {
                if (spGenoTypeAppData.CompositeChipRun == null ||
                    spGenoTypeAppData.CompositeChipRun.ChipRunFileNames.Length <= 1)
                    return null;
                else
                    pairedChipRun = spGenoTypeAppData.CompositeChipRun;
            }

            RealTimeAppData spRealTimeAppData = this.ApplicationData as RealTimeAppData;
            if (spRealTimeAppData != null)
            {
                if (spRealTimeAppData.CompositeChipRun == null ||
                    spRealTimeAppData.CompositeChipRun.ChipRunFileNames.Length <= 1)
                    return null;
                else
                    pairedChipRun = spRealTimeAppData.CompositeChipRun;
            }

            MeltingCurveAppData app = this.ApplicationData as MeltingCurveAppData;
            if (app != null)
            {
                if (app.CompositeChipRun == null ||
                    app.CompositeChipRun.ChipRunFileNames.Length <= 1)
                    return null;
                else
                    pairedChipRun = app.CompositeChipRun;
            }

            return pairedChipRun;
        }

        /// <summary>
        /// Resets the chip iterators so that reading Sample Annotation and Reagent Annotation work properly.
        /// </summary>
        public void ResetChipIterators()
        {
            this.m_chipAssaysIterator = null;
            this.m_chipSamplesIterator = null;
        }

        /// <summary>
        /// This method merges multiple chiprun files into a single chip run.
        /// Merging several chipruns files into a single chip run is applicable to
        /// Gene Expression, Genotyping and Melting Curve only.
        /// </summary>	
        /// <param name="inputFileNames">paths to chiprun files which need to be merged</param>
        /// <param name="szError">An out parameter containing the error string, in case of failure.</param>
        /// <returns>composite chip run which contains a collection of chip runs information</returns>
        public static ChipRun CreateCombinedChipRun(string[] inputFileNames, out string szError, bool useRawIntensityOnly = false)
        {
            ChipRun compositeChipRun = null;
            try
            {
                ChipRun[] inputChipRuns = null;
                AnnotationMatchType annotationMatchType = AnnotationMatchType.None;
                Combined2DConfiguration combined2DConfiguration = new Combined2DConfiguration(inputFileNames.Length);
                //open input chip runs
                if ((inputChipRuns = ChipRun.CreateArrayOfChipRunsFromInputFiles(inputFileNames, combined2DConfiguration, useRawIntensityOnly, ref annotationMatchType, out szError)) == null)
                {
                    return null;
                }

                //just 1 chip to merge no need to merge
                if (inputChipRuns.Length == 1)
                    return inputChipRuns[0];

                compositeChipRun = CreateCombinedChipRunByExpandingTheFirstChipRun(inputFileNames, inputChipRuns,
                    combined2DConfiguration, annotationMatchType, useRawIntensityOnly);

                //If needed for secondary analysis, also create secondary analysis composite chip run
                if (compositeChipRun.SecondaryAnalysisChipRun != null)
                {
                    ChipRun[] secondaryChipRuns = GetSecondaryChipRuns(inputChipRuns);
                    compositeChipRun.SecondaryAnalysisChipRun = CreateCombinedChipRunByExpandingTheFirstChipRun(inputFileNames, secondaryChipRuns,
                        combined2DConfiguration, annotationMatchType, useRawIntensityOnly);
                }
            }
            catch (InvalidOperationException spInvalidOperationException)
            {
                compositeChipRun = null;
                szError = "Invalid Operation: " + spInvalidOperationException.Message;
            }
            catch (Exception spException)
            {
                compositeChipRun = null;
                szError = spException.Message;
            }

            return compositeChipRun;
        }

        /// <summary>
        /// Creates an array of input chip runs from the input file names.
        /// </summary>
        /// <param name="inputFileNames">Input file names.</param>
        /// <param name="combined2DConfiguration">Matching attributes for 2D chip runs.</param>
        /// <param name="annotationMatchType">Out parameter carrying annotation matching between the chip runs.</param>
        /// <param name="szError">Out Error string. It is set to empty string in case of success.</param>
        /// <returns>Array of input chip runs in the same order as the input files.</returns>
        private static ChipRun[] CreateArrayOfChipRunsFromInputFiles(string[] inputFileNames,
            Combined2DConfiguration combined2DConfiguration, bool useRawIntensityOnly,
            ref AnnotationMatchType annotationMatchType, out string szError)
        {
            szError = string.Empty;
            if (null == inputFileNames || inputFileNames.Length < 1)
            {
                szError = "Invalid file names.";
                return null;
            }

            ChipRun[] inputChipRuns = OpenInputChipRuns(inputFileNames, combined2DConfiguration,
                useRawIntensityOnly, ref annotationMatchType, ref szError);

            //bail if some issue like improper annotations
            if (inputChipRuns == null || (! String.IsNullOrEmpty(szError)) || (annotationMatchType == AnnotationMatchType.None))
            {
                return null;
            }

            return inputChipRuns;
        }

        /// <summary>
        /// Opens the input chip runs and validates the correctness
        /// of each opened chip run (like application type, not null sample container or reagent container
        /// and annotated for at lease one of sample/reagent annotation)
        /// and cross chip runs consistancy (like chip type, probe types, number of pcr cycles,etc.)
        /// and (in case of 2D matching is needed, i.e. both sample and reagent containers are annotated)
        /// to see if matching is possible.
        /// </summary>
        /// <param name="inputFileNames">Input file names corresponding to the input chip runs.</param>
        /// <param name="combined2DConfiguration">Matching attributes for 2D chip runs.</param>
        /// <param name="useRawIntensityOnly">Indicate matching requirement for raw intensity analysis.</param>
        /// <param name="annotationMatchType">Out parameter carrying annotation matching between the chip runs.</param>
        /// <param name="szError">Out Error string. Set to empty if matching is possible.</param>
        /// <returns>Array of input chip runs in the same order as the input files.</returns>
        private static ChipRun[] OpenInputChipRuns(string[] inputFileNames, Combined2DConfiguration combined2DConfiguration,
            bool useRawIntensityOnly, ref AnnotationMatchType annotationMatchType, ref string szError)
        {
            int iNumberOfFiles = inputFileNames.Length;
            ChipRun[] inputChipRuns = new ChipRun[iNumberOfFiles];

            bool allSamplesAnnotated = true;
            bool allReagentsAnnotated = true;
            VelnoRiaApplications velnoRiaApplications = VelnoRiaApplications.None;

            for (int i = 0; i < iNumberOfFiles; i++)
            {
                inputChipRuns[i] = ChipRun.Open(inputFileNames[i], false);
                if (null != inputChipRuns[i])
                {
                    inputChipRuns[i].CloseFile();
                }
                else
                {
                    szError = "Cannot open chip run file: " + inputFileNames[i] + ".";
                    return null;
                }

                if (0 == i)
                {
                    velnoRiaApplications = inputChipRuns[0].ApplicationType;
                }

                //validate each chip run is well-formed
                ValidateSingleChipRunWellFormed(inputChipRuns[i], inputFileNames[i],
                    velnoRiaApplications, ref allSamplesAnnotated, ref allReagentsAnnotated, ref szError);

                if (!String.IsNullOrEmpty(szError))
                    return null;
            }

            //validate chip runs against each other
            ValidateAcrossChipRunsConsistency(inputChipRuns, allSamplesAnnotated, allReagentsAnnotated,
                useRawIntensityOnly, ref szError);
            if (!String.IsNullOrEmpty(szError))
                return null;

            //next determine reagent and sample matching possibilities
            annotationMatchType = MatchSamplesAndReagentsAnnotations(inputChipRuns, allSamplesAnnotated,
                allReagentsAnnotated, combined2DConfiguration, ref szError);
            if (!String.IsNullOrEmpty(szError) || annotationMatchType == AnnotationMatchType.None)
                return null;

            return inputChipRuns;
        }

        private static void ValidateSingleChipRunWellFormed(ChipRun chipRun, string inputFileName,
            VelnoRiaApplications velnoRiaApplications, ref bool allSamplesAnnotated, ref bool allReagentsAnnotated, ref string szError)
        {
            if (null == chipRun)
            {
                szError = "Invalid file names: " + inputFileName;
                return;
            }

            if (chipRun.ApplicationType != velnoRiaApplications)
            {
                szError = "Invalid chip run: " + inputFileName + ". It was acquired for different application.";
                return;
            }

            if (null == chipRun.sampleContainer)
            {
                szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                return;
            }

            if (!chipRun.sampleContainer.IsContentDefined())
            {
                szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                return;
            }

            if (null == chipRun.reagentContainer)
            {
                szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                return;
            }

            if (!chipRun.reagentContainer.IsContentDefined())
            {
                szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                return;
            }

            //check partial annotation of inputChipRuns[i]
            //for 2D consistency later
            allReagentsAnnotated &= AreAllReagentsAnnotated(chipRun);
            allSamplesAnnotated &= AreAllSamplesAnnotated(chipRun);

            if ((!allSamplesAnnotated) && (!allReagentsAnnotated))
            {
                szError = "Either Sample Annotation or Reagent Annotation is required.";
            }
        }

        private static bool AreAllSamplesAnnotated(ChipRun chipRun)
        {
            bool allSamplesAnnotated = true;

            for (int j = 0; j < chipRun.chipDefinition.sampleContainer.iNumberOfWells; j++)
            {
                Sample sample = chipRun.GetSampleByInlet(j + 1);
                if (null == sample)
                {
                    allSamplesAnnotated = false;
                    break;
                }

                if (string.IsNullOrEmpty(sample.Name) && Chemitry.IsDataName(sample.GetTypeName()))
                {
                    allSamplesAnnotated = false;
                    break;
                }
            }

            return allSamplesAnnotated;
        }

        private static bool AreSamplesContainReferenceOrStandard(ChipRun chipRun)
        {
            bool iContainReferenceType = false;

            for (int j = 0; j < chipRun.chipDefinition.sampleContainer.iNumberOfWells; j++)
            {
                Sample sample = chipRun.GetSampleByInlet(j + 1);

                if (sample.GetTypeName() == eDNASampleType.Reference.ToString()
                    || sample.GetTypeName() == eDNASampleType.Standard.ToString())
                {
                    iContainReferenceType = true;
                    break;
                }
            }

            return iContainReferenceType;
        }

        // Check to see if all reagents are annotated, based on applications
        private static bool AreAllReagentsAnnotated(ChipRun chipRun)
        {
            bool allReagentsAnnotated = true;

            for (int j = 0; j < chipRun.chipDefinition.reagentContainer.iNumberOfWells; j++)
            {
                ReagentMix reagentMix = chipRun.GetReagentMixByInlet(j + 1);

                if (null == reagentMix)
                {
                    allReagentsAnnotated = false;

                }
                // SNP application reagent mix uses a different logic than other applications to determine if it is annotated
                // If one logic is encountered, then it is the right logic. Do not check any further
                // Breaking this logic into if and else - if - else for code analysis purpose
                else if (chipRun.ApplicationType == VelnoRiaApplications.SNP)
                {
                    if (string.IsNullOrEmpty(reagentMix.Name))
                    {
                        allReagentsAnnotated = false;
                    }
                }
                else if (chipRun.ApplicationType == VelnoRiaApplications.GeneExpression ||
                        chipRun.ApplicationType == VelnoRiaApplications.CopyNumberVariation_ddCt)
                {
                    if (null == reagentMix.ReagentArray || reagentMix.ReagentArray.Length < 1)
                    {
                        allReagentsAnnotated = false;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(reagentMix.ReagentArray[0].Name))
                        {
                            allReagentsAnnotated = false;
                        }
                    }

                }

                if (!allReagentsAnnotated)
                {
                    break;
                }
            }
            return allReagentsAnnotated;
        }

        private static bool AreReagentsContainReference(ChipRun chipRun)
        {
            VelnoRiaApplications application = chipRun.ApplicationType;
            if (application != VelnoRiaApplications.GeneExpression)
            {
                return false;
            }

            for (int j = 0; j < chipRun.chipDefinition.reagentContainer.iNumberOfWells; j++)
            {
                ReagentMix reagentMix = chipRun.GetReagentMixByInlet(j + 1);
                if (null == reagentMix)
                {
                    return false;
                }
                else
                {
                    if (null == reagentMix.ReagentArray || reagentMix.ReagentArray.Length < 1)
                    {
                        return false;
                    }
                    else
                    {
                        foreach (Reagent reagent in reagentMix.ReagentArray)
                        {
                            if (reagent.GetTypeName() == eDetectorType.Reference.ToString())
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        private static void ValidateAcrossChipRunsConsistency(ChipRun[] chipRuns, bool allSamplesAnnotated,
            bool allReagentsAnnotated, bool useRawIntensityOnly, ref string szError)
        {
            ChipRun chipRun0 = chipRuns[0];
            for (int inputFileIndex = 1, numberOfFiles = chipRuns.Length;
                inputFileIndex < numberOfFiles; ++inputFileIndex)
            {
                ChipRun chipRunNext = chipRuns[inputFileIndex];
                if (!CompareChipDefinitions(chipRun0.chipDefinition, chipRunNext.chipDefinition))
                {
                    szError = "Can't combine Different chip type.";
                    return;
                }

                CompareProbeTypeArrays(chipRun0.probeTypeArray, chipRunNext.probeTypeArray, ref szError);
                if (!String.IsNullOrEmpty(szError))
                    return;

                CheckNumberOfCyclesAndSystemID(chipRun0, chipRunNext, useRawIntensityOnly, ref szError);
                if (!String.IsNullOrEmpty(szError))
                    return;
            }
        }

        private static bool CompareChipDefinitions(ChipDefinition chipDefinition0, ChipDefinition chipDefinition1)
        {
            bool equal = true;
            string type0 = chipDefinition0.Type;
            string type1 = chipDefinition1.Type;

            if (type0.Contains('[') && type0.Contains(']') && type1.Contains('[') && type1.Contains(']'))
            {
                type0 = type0.Substring(0, type0.IndexOf('['));
                type1 = type1.Substring(0, type1.IndexOf('['));
                equal = (type0 == type1);
            }
            else
            {
                equal = (chipDefinition0.GUID == chipDefinition1.GUID);
            }

            return equal;
        }

        private static void CompareProbeTypeArrays(ProbeType[] probeTypeArray0, ProbeType[] probeTypeArray1, ref string szError)
        {
            for (int i = 0; i < probeTypeArray0.Length; i++)
            {
                if (probeTypeArray0[i].ReporterDye.Name != probeTypeArray1[i].ReporterDye.Name)
                {
                    szError = "Inconsistant probe types.";
                    return;
                 }
             }
        }

        private static void CheckNumberOfCyclesAndSystemID(ChipRun chipRun0, ChipRun chipRun1, bool useRawIntensityOnly,
            ref string szError)
        {
            if (chipRun0.iNumOfImageData != chipRun1.iNumOfImageData)
            {
                szError = "Inconsistant PCR cycles.";
                return;
            }

            if (chipRun0.SystemID != chipRun1.SystemID)
            {
                szError = "Not from the same instrument.";
                return;
            }

            if (useRawIntensityOnly)
            {
                if (!chipRun0.ModelProtocol.IsEndPointRead() || !chipRun1.ModelProtocol.IsEndPointRead())
                {
                    szError = "Use raw intensity only option only applies to chip runs with end point read.";
                    return;
                }
            }
        }

        /// <summary>
        /// Tries to see if samples and/or reagents annotations of the input chip runs match.
        /// </summary>
        /// <param name="chipRuns">The array of chip runs to merge.</param>
        /// <param name="allSamplesAnnotated">Flags whether all samples for the chip runs are annotated.</param>
        /// <param name="allReagentsAnnotated">lags whether all reagents for the chip runs are annotated.</param>
        /// <param name="combined2DConfiguration">Flags indicating whether reagents or samples are expanding to X-direction.</param>
        /// <param name="szError">Out error string.</param>
        /// <returns>AnnotationMatchType.None if no annotation are matching. 
        /// Otherwise returns the nature of match, as described by the enum.</returns>
        private static AnnotationMatchType MatchSamplesAndReagentsAnnotations(ChipRun[] chipRuns, bool allSamplesAnnotated,
            bool allReagentsAnnotated, Combined2DConfiguration combined2DConfiguration, ref string szError)
        {
            // Both Sample and Reagent Containers are Annotated
            if (allSamplesAnnotated && allReagentsAnnotated)
            {
                AnnotationMatchType annotationMatchType = TryMatch2D(chipRuns, combined2DConfiguration);
                if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
                    return annotationMatchType;
            }

            return TryMatch1D(chipRuns, allSamplesAnnotated, allReagentsAnnotated, ref szError);
        }

        /// <summary>
        /// Tries to see if samples and/or reagents annotations of the input chip runs match
        /// and make a 2D 3x3 matching.
        /// </summary>
        /// <param name="chipRuns">The array of chip runs to merge.</param>
        /// <param name="combined2DConfiguration">Flags indicating whether reagents or samples are expanding to X-direction.</param>
        /// <returns>AnnotationMatchType.None if no annotation are matching. 
        /// Otherwise returns the nature of match, as described by the enum.</returns>
        private static AnnotationMatchType TryMatch2D(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            AnnotationMatchType annotationMatchType = AnnotationMatchType.None;

            //Bail for chip runs that are already combined
            if (IsChipRunsContainACombinedChipRun(chipRuns))
            {
                return annotationMatchType;
            }

            //assume reagents and samples expand into each direction
            combined2DConfiguration.ReagentsInX = chipRuns[0].GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            PartitionChipRunsByMatchingSamplesAndAssays(chipRuns, combined2DConfiguration);

            if (combined2DConfiguration.LatticeLocations != null)
            {
                annotationMatchType = AnnotationMatchType.ReagentAndSample;
            }

            //if there is only a single chip run in any direction then switch to 1D matching for backward compatibility
            if ((combined2DConfiguration.NumberOfReagentAxisChipRuns == 1) ||
                (combined2DConfiguration.NumberOfSampleAxisChipRuns == 1))
            {
                annotationMatchType = AnnotationMatchType.None;
            }

            return annotationMatchType;
        }

        /// <summary>
        /// Returns true if one or more chip runs contain a combined chip run.
        /// </summary>
        /// <param name="chipRuns">Input chip runs.</param>
        /// <returns>True if one or more chip runs contain a combined chip run.</returns>
        private static bool IsChipRunsContainACombinedChipRun(ChipRun[] chipRuns)
        {
            for (int i = 0; i < chipRuns.Length; ++i)
            {
                CompositeChipRunData dataAppData = GetCompositeChipRunData(chipRuns[i]);

                if (null != dataAppData)
                {
                    return true;
                }
            }

            return false;
        }

        private static void PartitionChipRunsByMatchingSamplesAndAssays(ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration)
        {
            List<string[]> chipRunsSampleNames;
            List<string[]> chipRunsReagentNames;
            CreateArraysOfSampleReagentNamesPerChipRun(chipRuns, out chipRunsSampleNames, out chipRunsReagentNames);

            if (chipRunsSampleNames.Count != chipRunsReagentNames.Count)
            {
                return;
            }

            int numberOfChipRuns = chipRuns.Length;
            bool success = AssignPivotChipRunAndAxialChipRuns(numberOfChipRuns,
                chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration);
            if (success)
            {
                success = AssignInteriorChipRuns(numberOfChipRuns,
                    chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration);
            }
            if (success)
            {
                success = ValidateCombined2DConfiguration(numberOfChipRuns, combined2DConfiguration);
            }

            if (!success)
            {
                throw new InvalidOperationException("Sample and reagent annotations 2D matching failed.");
            }
        }

        private static void CreateArraysOfSampleReagentNamesPerChipRun(ChipRun[] chipRuns,
            out List<string[]> chipRunsSampleNames, out List<string[]> chipRunsReagentNames)
        {
            chipRunsSampleNames = GetChipRunsAnnotations(chipRuns, AnnotationType.Sample);
            chipRunsReagentNames = GetChipRunsAnnotations(chipRuns, AnnotationType.Reagent);
        }

        private static List<string[]> GetChipRunsAnnotations(ChipRun[] chipRuns,
            AnnotationType annotationType)
        {
            List<string[]> chipRunAnnotations = new List<string[]>();
            ChipDefinition chipDefinition = chipRuns[0].chipDefinition;
            int numberOfwells = annotationType == AnnotationType.Sample ? chipDefinition.sampleContainer.iNumberOfWells :
                chipDefinition.reagentContainer.iNumberOfWells;

            for (int chipRunIndex = 0, numberOfChipRuns = chipRuns.Length;
                chipRunIndex < numberOfChipRuns; ++chipRunIndex)
            {
                ChipRun chipRun = chipRuns[chipRunIndex];
                string[] annotations = new string[numberOfwells];

                for (int wellIndex = 0; wellIndex < numberOfwells; ++wellIndex)
                {
                    string text = string.Empty;
                    if (annotationType == AnnotationType.Sample)
                    {
                        text = GetConcatenatedSampleAnnotation(chipRun.GetSampleByInlet(wellIndex + 1));
                    }
                    else
                    {
                        text = GetConcatenatedReagentAnnotation(chipRun.GetReagentMixByInlet(wellIndex + 1), chipRun.ApplicationType);
                    }

                    annotations[wellIndex] = text;
                }

                chipRunAnnotations.Add(annotations);
            }

            return chipRunAnnotations;
        }

        private static string GetConcatenatedSampleAnnotation(Sample sample)
        {
            string concatenatedSampleAnnotation = sample.Name;
            string relativeConcentration = GetRelativeConcentrationString(sample);
            if (!string.IsNullOrEmpty(relativeConcentration))
            {
                concatenatedSampleAnnotation += relativeConcentration;
            }

            string typeName = sample.GetTypeName();
            if (!string.IsNullOrEmpty(typeName))
            {
                concatenatedSampleAnnotation += typeName;
            }

            string compareRefToID = sample.CompareRefToID;
            if (!string.IsNullOrEmpty(compareRefToID))
            {
                concatenatedSampleAnnotation += compareRefToID;
            }

            return concatenatedSampleAnnotation;
        }

        private static string GetRelativeConcentrationString(Sample sample)
        {
            string relativeConcentrationString = string.Empty;
            double relativeConcentrationTolerance = 1.0e-12;
            double relativeConcentration = sample.GetRelativeConcentration();
            if (Math.Abs(relativeConcentration - 1.0) > relativeConcentrationTolerance)
            {
                relativeConcentrationString = relativeConcentration.ToString();
            }

            return relativeConcentrationString;
        }

        private static string GetConcatenatedReagentAnnotation(ReagentMix reagentMix, VelnoRiaApplications applicationType)
        {
            if (applicationType == VelnoRiaApplications.SNP)
            {
                return reagentMix.Name;
            }
            else if (applicationType == VelnoRiaApplications.GeneExpression ||
                applicationType == VelnoRiaApplications.CopyNumberVariation_ddCt ||
                applicationType == VelnoRiaApplications.MeltingCurve)
            {
                string concatenatedReagentAnnotation = "";
                foreach (var reagent in reagentMix.ReagentArray)
                {
                    concatenatedReagentAnnotation += reagent.Name;
                    string typeName = reagent.GetTypeName();
                    if (!string.IsNullOrEmpty(typeName))
                    {
                        concatenatedReagentAnnotation += typeName;
                    }

                    string compareRefToID = reagent.CompareRefToID;
                    if (!string.IsNullOrEmpty(compareRefToID))
                    {
                        concatenatedReagentAnnotation += compareRefToID;
                    }
                }

                return concatenatedReagentAnnotation;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Arranges row or column, one of each with different reagents or samples.
        /// </summary>
        /// <param name="numberOfChipRuns">The number of chip runs.</param>
        /// <param name="chipRunsSampleNames">Sample names in row major order.</param>
        /// <param name="chipRunsReagentNames">Reagent names in row major order.</param>
        /// <param name="combined2DConfiguration">Carries newly established 2D matching configuration.</param>
        /// <returns>true if succeeds, otherwise returns false.</returns>
        private static bool AssignPivotChipRunAndAxialChipRuns(int numberOfChipRuns, List<string[]> chipRunsSampleNames,
            List<string[]> chipRunsReagentNames, Combined2DConfiguration combined2DConfiguration)
        {
            combined2DConfiguration.LatticeLocations[0] = new Point(0, 0);
            AnnotationType matchingAnnotationType = AnnotationType.Sample;
            GetAxialChipRunsMatchPivotChipRunAnnotationKey(numberOfChipRuns, chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration, matchingAnnotationType);
            //if only pivot chip run expands then combined chip run cannot be formed
            if (combined2DConfiguration.NumberOfReagentAxisChipRuns < 1)
            {
                return false;
            }

            matchingAnnotationType = AnnotationType.Reagent;
            GetAxialChipRunsMatchPivotChipRunAnnotationKey(numberOfChipRuns, chipRunsReagentNames, chipRunsSampleNames, combined2DConfiguration, matchingAnnotationType);
            //if only pivot chip run expands then combined chip run cannot be formed
            if (combined2DConfiguration.NumberOfSampleAxisChipRuns < 1)
            {
                return false;
            }

            int sampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int reagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
            if (numberOfChipRuns != sampleAxisChipRuns * reagentAxisChipRuns)
            {
                return false;
            }

            return true;
        }

        private static void GetAxialChipRunsMatchPivotChipRunAnnotationKey(int numberOfChipRuns, List<string[]> chipRunsMathingAnnotations,
            List<string[]> chipRunsExpandingAnnotations, Combined2DConfiguration combined2DConfiguration, AnnotationType matchingAnnotationType)
        {
            string pivotChipRunKey = CreateAnnotationKey(chipRunsMathingAnnotations[0]);
            List<string> axisKeys = matchingAnnotationType == AnnotationType.Sample ? combined2DConfiguration.ReagentAxisKeys : combined2DConfiguration.SampleAxisKeys;
            if (axisKeys.Count > 0)
            {
                axisKeys.Clear();
            }

            string pivotExpandingKey = CreateAnnotationKey(chipRunsExpandingAnnotations[0]);
            axisKeys.Add(pivotExpandingKey);

            int deltaSampleIndex = 0;
            int deltaReagentIndex = 0;
            for (int chipRunIndex = 1; chipRunIndex < numberOfChipRuns; ++chipRunIndex)
            {
                // We need to find a new chip run pivotal to the matching chip run
                if (combined2DConfiguration.LatticeLocations[chipRunIndex].Equals(Point.Empty) &&
                    CreateAnnotationKey(chipRunsMathingAnnotations[chipRunIndex]) == pivotChipRunKey)
                {
                    if (matchingAnnotationType == AnnotationType.Sample)
                    {
                        ++deltaSampleIndex;
                    }
                    else if (matchingAnnotationType == AnnotationType.Reagent)
                    {
                        ++deltaReagentIndex;
                    }

                    //point is relative to the sample (i<->0) and reagent(j<->1) axis
                    Point latticePoint = combined2DConfiguration.ReagentsInX ?
                        new Point(deltaSampleIndex, deltaReagentIndex) : new Point(deltaReagentIndex, deltaSampleIndex);

                    //Must be a new sample or reagent 
                    if (!combined2DConfiguration.LatticeLocations.Contains(latticePoint))
                    {
                        string key = CreateAnnotationKey(chipRunsExpandingAnnotations[chipRunIndex]);
                        axisKeys.Add(key);
                        combined2DConfiguration.LatticeLocations[chipRunIndex] = new Point(latticePoint.X, latticePoint.Y);
                    }
                }
            }

            if (matchingAnnotationType == AnnotationType.Sample)
            {
                combined2DConfiguration.ReagentAxisKeys = axisKeys;
            }
            else if (matchingAnnotationType == AnnotationType.Reagent)
            {
                combined2DConfiguration.SampleAxisKeys = axisKeys;
            }
        }

        private static bool AssignInteriorChipRuns(int numberOfChipRuns, List<string[]> chipRunsSampleNames,
            List<string[]> chipRunsReagentNames, Combined2DConfiguration combined2DConfiguration)
        {
            for (int chipRunIndex = 1; chipRunIndex < numberOfChipRuns; ++chipRunIndex)
            {
                //if unassigned then try to assign to interior
                if (combined2DConfiguration.LatticeLocations[chipRunIndex].Equals(Point.Empty))
                {
                    string sampleAnnotationKey = CreateAnnotationKey(chipRunsSampleNames[chipRunIndex]);
                    string reagentAnnotationKey = CreateAnnotationKey(chipRunsReagentNames[chipRunIndex]);

                    int sampleIndex = combined2DConfiguration.SampleAxisKeys.IndexOf(sampleAnnotationKey);
                    int reagentIndex = combined2DConfiguration.ReagentAxisKeys.IndexOf(reagentAnnotationKey);

                    if (sampleIndex >= 1 && reagentIndex >= 1)
                    {
                        //point is relative to the sample (i<->0) and reagent(j<->1) axis
                        Point latticePoint = combined2DConfiguration.ReagentsInX ?
                            new Point(reagentIndex, sampleIndex) : new Point(sampleIndex, reagentIndex);
                        //Must be an interior sample and reagent
                        if (!combined2DConfiguration.LatticeLocations.Contains(latticePoint))
                        {
                            combined2DConfiguration.LatticeLocations[chipRunIndex] = new Point(latticePoint.X, latticePoint.Y);
                        }
                    }
                }
            }

            return true;
        }

        private static string CreateAnnotationKey(string[] names)
        {
            string c_szSep = "$";
            string key = string.Empty;
            foreach (string name in names)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    key += c_szSep;
                }
                key += name;
            }

            return key;
        }

        private static bool ValidateCombined2DConfiguration(int numberOfChipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            // Sanity check
            int axis0NumChips = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int axis1NumChips = combined2DConfiguration.NumberOfReagentAxisChipRuns;
            if (numberOfChipRuns != axis0NumChips * axis1NumChips)
            {
                return false;
            }

            int sampleAxisLimit = axis0NumChips;
            int reagentAxisLimit = axis1NumChips;
            if (combined2DConfiguration.ReagentsInX)
            {
                sampleAxisLimit = axis1NumChips;
                reagentAxisLimit = axis0NumChips;
            }

            Point[] latticeLocations = combined2DConfiguration.LatticeLocations;
            // Make sure we have a lattice location for each chip
            for (int sampleAxisLatticeIndex = 0; sampleAxisLatticeIndex < sampleAxisLimit; ++sampleAxisLatticeIndex)
            {
                for (int reagentAxisLatticeIndex = 0; reagentAxisLatticeIndex < reagentAxisLimit; ++reagentAxisLatticeIndex)
                {
                    if (!latticeLocations.Contains(new Point(sampleAxisLatticeIndex, reagentAxisLatticeIndex)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tries to see if samples and/or reagents annotations of the input chip runs match
        /// and make 1D matching.
        /// </summary>
        /// <param name="chipRuns">The array of chip runs to merge.</param>
        /// <param name="allSamplesAnnotated">Flags whether all samples for the chip runs are annotated.</param>
        /// <param name="allReagentsAnnotated">lags whether all reagents for the chip runs are annotated.</param>
        /// <param name="szError">Out error string.</param>
        /// <returns>AnnotationMatchType.None if no annotation are matching. 
        /// Otherwise returns the nature of match, as described by the enum.</returns>
        private static AnnotationMatchType TryMatch1D(ChipRun[] chipRuns, bool allSamplesAnnotated, bool allReagentsAnnotated, ref string szError)
        {
            AnnotationMatchType annotationMatchType = AnnotationMatchType.None;
            AnnotationMatchType previousAnnotationMatchType = AnnotationMatchType.None;

            // Merging chipLists
            ChipRun chipRun0 = chipRuns[0];
            ChipDefinition chipDefinition0 = chipRun0.chipDefinition;
            for (int inputFileIndex = 1, numberOfFiles = chipRuns.Length;
                inputFileIndex < numberOfFiles; ++inputFileIndex)
            {
                ChipRun chipRunNext = chipRuns[inputFileIndex];

                if ((!allSamplesAnnotated) && (allReagentsAnnotated))
                {
                    int inputSize = chipDefinition0.reagentContainer.iNumberOfWells;
                    CheckAllReagentsMatched(chipRun0, chipRunNext, inputSize, ref szError);
                    if (string.IsNullOrEmpty(szError))
                        annotationMatchType = AnnotationMatchType.Reagent;
                }
                else if ((allSamplesAnnotated) && (!allReagentsAnnotated))
                {
                    int inputSize = chipDefinition0.sampleContainer.iNumberOfWells;
                    CheckAllSamplesMatched(chipRun0, chipRunNext, inputSize, ref szError);
                    if (string.IsNullOrEmpty(szError))
                        annotationMatchType = AnnotationMatchType.Sample;
                }
                else if ((allSamplesAnnotated) && (allReagentsAnnotated))
                {
                    // Both Sample and Reagent Containers are Annotated
                    int inputSize = chipDefinition0.reagentContainer.iNumberOfWells;
                    CheckAllReagentsMatched(chipRun0, chipRunNext, inputSize, ref szError);
                    if (string.IsNullOrEmpty(szError))
                    {
                        annotationMatchType = AnnotationMatchType.Reagent;
                    }
                    else // Try to match Sample Annotation
                    {
                        string szErrorOfReagent = szError;
                        szError = string.Empty;
                        inputSize = chipDefinition0.sampleContainer.iNumberOfWells;
                        CheckAllSamplesMatched(chipRun0, chipRunNext, inputSize, ref szError);
                        if (string.IsNullOrEmpty(szError))
                        {
                            annotationMatchType = AnnotationMatchType.Sample;
                        }
                        else
                            szError = szErrorOfReagent + " " + szError;
                    }
                }

                //No matching reagent or sample annotation found, so error message
                // set and break
                if (!string.IsNullOrEmpty(szError))
                {
                    annotationMatchType = AnnotationMatchType.None;
                    break;
                }

                if (previousAnnotationMatchType != AnnotationMatchType.None && annotationMatchType != previousAnnotationMatchType)
                {
                    szError = "Changing annotation match type among chip runs is not allowed.";
                    annotationMatchType = AnnotationMatchType.None;
                    break;
                }

                previousAnnotationMatchType = annotationMatchType;
            } // for iFile

            return annotationMatchType;

        }


        /// <summary>
        /// Compares two chip runs' compatibility for merging based on Sample Annotation.
        /// Merging chipLists on sample annotation, requires samples match up
        ///	All sample annotations in a chip must match to proceed with merging.
        ///	If no match is found, then the error string is set.
        /// </summary>
        private static void CheckAllSamplesMatched(ChipRun chipRun0, ChipRun chipRun1, int numberOfWells, ref string szError)
        {
            for (int iUl = 0; iUl < numberOfWells; iUl++)
            {
                Sample sample0 = chipRun0.GetSampleByInlet(iUl + 1);
                Sample sample1 = chipRun1.GetSampleByInlet(iUl + 1);
                if (sample0 == null || sample1 == null)
                {
                    szError = "Inconsistant Sample Annotation.";
                    return;
                }
                string relativeConcentration0 = GetRelativeConcentrationString(sample0);
                string relativeConcentration1 = GetRelativeConcentrationString(sample1);
                string sampleTypeName0 = sample0.GetTypeName();
                string sampleTypeName1 = sample1.GetTypeName();
                string sampleCompareRefToID0 = sample0.CompareRefToID;
                string sampleCompareRefToID1 = sample1.CompareRefToID;
                if (sample0.Name != sample1.Name ||
                    (relativeConcentration0 != relativeConcentration1) ||
                    sampleTypeName0 != sampleTypeName1 || sampleCompareRefToID0 != sampleCompareRefToID1)
                {
                    szError = "Inconsistant Sample Annotation.";
                    return;
                }
            }
        }
    }
}
