/*
 * Holds an assay reference library for SNP genotyping: a list of GenotypingAssay entries, each
 * carrying per-chip-run cluster statistics keyed by barcode, plus panel settings. Data enters
 * through AddNewChiprunInfoToDatabase, or through FindOrAddChipRun followed by the index-based
 * AddPoint. Each change ends with the assay's Update using AlignNTCs, and per-system results come
 * from AccumulateForSystem. ReadDatabase loads a library from an already open FileStream, trying
 * BinaryFormatter first and XmlSerializer second. It keeps that stream on the object so
 * WriteDatabase can later truncate it and rewrite it with BinaryFormatter. A small serializable
 * holder pairs immuno row and column containers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class GenotypingAssayDatabase
    {
        public GenoTypeLabelingSetup GenotypeLabel;

        /// <summary>
        /// OptionalField lets files saved without these fields still load through BinaryFormatter;
        /// the missing fields keep their defaults, which are null strings and false for AlignNTCs.
        /// </summary>
        [OptionalField]
        public string PanelName;

        [OptionalField]
        public string AdaptiveAssayReferenceLibraryLocation;

        [OptionalField]
        public string PanelDescriptions;

        [OptionalField]
        public string AssayNamesWithSNPID;

        [OptionalField]
        public string NormalizationMethod;

        /// <summary>
        /// Passed to every Update and AccumulateForSystem call, so changing it affects results only
        /// once the assays are recomputed.
        /// </summary>
        [OptionalField]
        public bool AlignNTCs;

        /// <summary>
        /// These fields are runtime state that neither serializer stores; ReadDatabase attaches
        /// fileStream and ReadOnly after loading.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public string szCurrentSystemID;

        [NonSerialized]
        [XmlIgnore]
        public string szCurrentChipTypeID;

        [NonSerialized]
        [XmlIgnore]
        public bool ReadOnly;
        
        [NonSerialized]
        [XmlIgnore]
        public FileStream fileStream;

        [NonSerialized]
        [XmlIgnore]
        public List<String> assayNames = new List<string>();

        [NonSerialized]
        [XmlIgnore]
        public List<String> chiprunNames = new List<string>();

        /// <summary>
        /// The serialized assay collection; every index returned or taken by this class is a
        /// position in it.
        /// </summary>
        public BindingListView<GenotypingAssay> entireAssayList = new BindingListView<GenotypingAssay>();

        public GenotypingAssayDatabase()
        {
        }

        /// <summary>
        /// Keeps the stream open for later writes; Close releases it.
        /// </summary>
        public GenotypingAssayDatabase(FileStream fileStream, bool readOnly)
        {
            this.fileStream = fileStream;
            this.ReadOnly = readOnly;
        }

        /// <summary>
        /// Only BinaryFormatter calls this; after an XML load the ID strings stay null and no sort
        /// is applied.
        /// </summary>
        [OnDeserialized]
        void InitNonSerializedData(StreamingContext sc)
        {
            // BinaryFormatter does not run field initializers, so these lists are recreated here.
            assayNames = new List<string>();
            chiprunNames = new List<string>();
            szCurrentSystemID = String.Empty;
            szCurrentChipTypeID = String.Empty;

            ApplySort();
        }

        public void Add(GenotypingAssay genotypingAssay)
        {
            entireAssayList.Add(genotypingAssay);
        }

        /// <summary>
        /// Recomputes every assay with the current AlignNTCs, then accumulates each one for the
        /// given system and chip type.
        /// </summary>
        public void UpdateBySystemIDAndChipTypeID(string systemID, string chiptypeID)
        {
            foreach (GenotypingAssay ga in entireAssayList)
            {
                ga.Update(AlignNTCs);
            }
            UpdateEntireAccumulatedInfoForSystem(systemID, chiptypeID);
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the first match; -1 for a null list or no
        /// match.
        /// </summary>
        public int FindIndexOfAssayInList(string assayName)
        {
            int retIndex = -1;

            if (entireAssayList == null)
                return retIndex;

            for (int i = 0; i < entireAssayList.Count; i++)
            {
                if (entireAssayList[i].szAssayName == assayName)
                {
                    retIndex = i;
                    break;
                }
            }

            return retIndex;
        }

        /// <summary>
        /// Reads property descriptors from the first assay, so it returns null for an empty list;
        /// the name match is case-sensitive.
        /// </summary>
        PropertyDescriptor GetSortPropertyDescriptor(string propertyName)
        {
            if (entireAssayList.Count < 1)
                return null;
 
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(entireAssayList[0]);

            bool caseInSensitive = false;
            return pdc.Find(propertyName, caseInSensitive);
        }

        /// <summary>
        /// Sorts ascending by the AssayName property when the list supports IBindingListView and
        /// that property is found; otherwise leaves the order unchanged.
        /// </summary>
        void ApplySort()
        {
            IBindingListView bindingListView = entireAssayList as IBindingListView;

            if (bindingListView != null)
            {
                PropertyDescriptor assayNamePD = GetSortPropertyDescriptor("AssayName");

                if (assayNamePD != null)
                    bindingListView.ApplySort(assayNamePD, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Returns the first chip run whose barcode equals the given one; -1 if the list is null or
        /// no barcode matches.
        /// </summary>
        int FindIndexOfChiprunInList(AssayChipRunInfo chiprunInfo, GenotypingAssay assayInfoEntire)
        {
            int retIndex = -1;

            if (assayInfoEntire.ClusterInfoListOverChipRuns == null )
                return retIndex;

            for (int i = 0; i < assayInfoEntire.ClusterInfoListOverChipRuns.Count;  i++)
            {
                if (assayInfoEntire.ClusterInfoListOverChipRuns[i].acInfo.szBarcode == chiprunInfo.szBarcode)
                {
                    retIndex = i;
                    break;
                }
            }            

            return retIndex;
        }

        /// <summary>
        /// Returns false and changes nothing when either the assay name or the chip run barcode is
        /// not found.
        /// </summary>
        public bool DeleteChipRun(AssayChipRunInfo chiprunInfo, string assayName)
        {
            int assayIndex = FindIndexOfAssayInList(assayName);

            if (assayIndex == -1)
                return false;

            GenotypingAssay ga = this.entireAssayList[assayIndex];

            int chipIndex = FindIndexOfChiprunInList(chiprunInfo, ga);

            if (chipIndex == -1)
                return false;

            // Only the chip run entry is removed; the assay is not recomputed here.
            ga.ClusterInfoListOverChipRuns.RemoveAt(chipIndex);

            return true;
        }

        public void UpdateEntireAccumulatedInfoForSystem(string systemID, string chiptypeID)
        {

            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                this.entireAssayList[i].AccumulateForSystem(systemID, chiptypeID, this.AlignNTCs);
            }
        }

        /// <summary>
        /// Re-accumulates the named assay for the given system and chip type before returning its
        /// FinalClusterInfo, so the call changes that assay's stored result. Returns null for an
        /// unknown name.
        /// </summary>
        public AssayClusterInfo GetAssayAccmulatedCluster(string systemID, string chiptypeID, string assayName, NormalizationInfo normInfo)
        {
            int assayIndex = FindIndexOfAssayInList(assayName); 

            if ( assayIndex == -1 )
                return null;


            GenotypingAssay ga = this.entireAssayList[assayIndex];

            ga.AccumulateForSystem(systemID, chiptypeID, this.AlignNTCs);

            return ga.FinalClusterInfo;
        }
        
        /// <summary>
        /// Null for an unknown assay name; otherwise the chip-run list as exposed by the assay.
        /// </summary>
        public BindingListView<AssayClusterInfoWithChipRunInfo> GetListOfClusterInfoOverChipRuns(string systemID, string chiptypeID, string assayName, NormalizationInfo normInfo)
        {
            int assayIndex = FindIndexOfAssayInList(assayName);

            if (assayIndex == -1)
                return null;

            GenotypingAssay ga = this.entireAssayList[assayIndex];

            return ga.ClusterInfoListOverChipRuns;
        }


        /// <summary>
        /// Builds one entry per name in assayNames, tagged with chipRun. Each entry receives every
        /// chamber's pair of values from ratioData.m_data[1] and m_data[2] at [assay, chamber],
        /// together with the call in finalCalls at the same position. Name i must therefore
        /// correspond to row i of both arrays.
        /// </summary>
        BindingListView<AssayClusterInfoWithChipRunInfo> CreateAssayInfoForNewChiprun(AssayChipRunInfo chipRun, int cycleIndex,
                                Pelmemex.VelnoRia.DataModel.AnalysisDataType.C1D2DDouble ratioData, Pelmemex.VelnoRia.DataModel.AnalysisDataType.C2DInt finalCalls, string[] assayNames )
        {
            int numAssays = assayNames.Length;
            int numChambers = ratioData.m_data.GetLength(1);

            BindingListView<AssayClusterInfoWithChipRunInfo> retList = new BindingListView<AssayClusterInfoWithChipRunInfo>();

            for (int i = 0; i <numAssays; i++)
            {
                AssayClusterInfoWithChipRunInfo info = new AssayClusterInfoWithChipRunInfo();
                info.acInfo = chipRun;
                info.assayName = assayNames[i];

                for ( int j = 0; j < numChambers; j++)
                {
                    double a1 = ratioData.m_data[1].m_data[i, j];
                    double a2 = ratioData.m_data[2].m_data[i, j];
                    info.IncrementClusterParameters(a1, a2, (SNPCallDefinition)finalCalls.m_data[i, j]);
                }

                retList.Add(info);
            }

            return retList;
        }


        /// <summary>
        /// Returns the list as given.
        /// </summary>
        BindingListView<AssayClusterInfoWithChipRunInfo> NormalizeNewChiprunInformation( BindingListView<AssayClusterInfoWithChipRunInfo> assayInfoList, NormalizationInfo normInfo)
        {
            return assayInfoList;
        }

        /// <summary>
        /// Merges each entry into the assay of the same name, creating that assay when it is
        /// absent; either way the assay is recomputed with Update.
        /// </summary>
        BindingListView<AssayClusterInfoWithChipRunInfo>  AddNewChiprunInfoToDatabase( BindingListView<AssayClusterInfoWithChipRunInfo> assayInfoList)
        {
            for (int i = 0; i < assayInfoList.Count; i++)
            {
                AssayClusterInfoWithChipRunInfo assayInfo = assayInfoList[i];
                string assayName = assayInfo.assayName;
                int assayIndex = FindIndexOfAssayInList(assayName);

                if (assayIndex == -1)
                {
                    GenotypingAssay newSNPAssayInfo = new GenotypingAssay(); 
                    newSNPAssayInfo.szAssayName = assayName; 

                    newSNPAssayInfo.ClusterInfoListOverChipRuns = new BindingListView<AssayClusterInfoWithChipRunInfo>();
                    newSNPAssayInfo.ClusterInfoListOverChipRuns.Add(assayInfo);

                    newSNPAssayInfo.Update(this.AlignNTCs);
                    this.entireAssayList.Add(newSNPAssayInfo);
                }
                else
                {
                    GenotypingAssay ga = this.entireAssayList[assayIndex];

                    ga.ClusterInfoListOverChipRuns.Add(assayInfo);
                    ga.Update(this.AlignNTCs);
                }
            }
 
            // Always returns null; the merged data is reached through entireAssayList.
            return null;
        }

        /// <summary>
        /// Takes indices from FindOrAddChipRun; -1 in either makes the call do nothing. The assay
        /// is recomputed after every point, so adding many points costs one Update each.
        /// </summary>
        public void AddPoint(double a1, double a2, SNPCallDefinition label, int assayIdx, int chipRunIdx)
        {
            if (assayIdx == -1 || chipRunIdx == -1)
                return;

            GenotypingAssay ga = this.entireAssayList[assayIdx];

            ga.ClusterInfoListOverChipRuns[chipRunIdx].IncrementClusterParameters(a1, a2, label);

            ga.Update(this.AlignNTCs);
        }

        /// <summary>
        /// Name-and-barcode variant: unlike FindOrAddChipRun it creates nothing, and it returns
        /// silently when either the assay or the chip run is missing.
        /// </summary>
        public void AddPoint(double a1, double a2, SNPCallDefinition label, string snpName, AssayChipRunInfo chiprunInfo)
        {
            int assayIdx = FindIndexOfAssayInList(snpName);

            if (assayIdx == -1)
                return;

            GenotypingAssay ga = this.entireAssayList[assayIdx];

            int chipindex = FindIndexOfChiprunInList(chiprunInfo, ga);

            if (chipindex == -1)
                return;

            ga.ClusterInfoListOverChipRuns[chipindex].IncrementClusterParameters(a1, a2, label);

            ga.Update(this.AlignNTCs);
        }

        /// <summary>
        /// Distinct system IDs across every chip run of every assay, in first-seen order; empty
        /// when there are no assays.
        /// </summary>
        public List<string> GetSystemIDs()
        {
            List<string> sysIDs = new List<string>();

            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay ga = this.entireAssayList[i];
                for (int j = 0; j < ga.ClusterInfoListOverChipRuns.Count; j++)
                {
                    AssayClusterInfoWithChipRunInfo assayClusterInfo = ga.ClusterInfoListOverChipRuns[j];

                    if (!sysIDs.Contains(assayClusterInfo.SystemID))
                        sysIDs.Add(assayClusterInfo.SystemID);
                }
            }

            return sysIDs;
        }

        /// <summary>
        /// Same scan as GetSystemIDs, collecting chip type IDs instead.
        /// </summary>
        public List<string> GetChipTypeIDs()
        {
            List<string> chipIDs = new List<string>();

            for (int i = 0; i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay ga = this.entireAssayList[i];
                for (int j = 0; j < ga.ClusterInfoListOverChipRuns.Count; j++)
                {
                    AssayClusterInfoWithChipRunInfo assayClusterInfo = ga.ClusterInfoListOverChipRuns[j];
                    if (!chipIDs.Contains(assayClusterInfo.ChipTypeID) )
                        chipIDs.Add(assayClusterInfo.ChipTypeID);
                }
            }

            return chipIDs;
        }

        /// <summary>
        /// Finds the assay by name and, within it, the chip run by barcode, appends whichever is
        /// missing, and writes the final indices to the ref outputs, overwriting the caller's
        /// values. If several assays share the name, the search passes over any that lack the
        /// barcode. The last same-named assay is then used unless an earlier one holds the barcode.
        /// </summary>
        public void FindOrAddChipRun(AssayChipRunInfo chipRun, string snpName, 
                ref int assayIdx, ref int chipRunIdx)
        {
            int assayTempIndex = -1;
            int chipRunTempIndex = -1;

            bool bAssayInfoFound = false;

            for (int i = 0; !bAssayInfoFound && i < this.entireAssayList.Count; i++)
            {
                GenotypingAssay assayInfo = this.entireAssayList[i];

                if (assayInfo.szAssayName == snpName)
                {
                    assayTempIndex = i;

                    for (int j = 0; !bAssayInfoFound && j < assayInfo.ClusterInfoListOverChipRuns.Count; j++)
                    {
                        if ( assayInfo.ClusterInfoListOverChipRuns[j].acInfo.szBarcode == chipRun.szBarcode )
                        {
                            chipRunTempIndex = j;
                            bAssayInfoFound = true;
                        }

                    }
                }
           }

            // SNP name is not found in Database.
            if (assayTempIndex == -1)
            {
                GenotypingAssay newAssayInfo = new GenotypingAssay();
                newAssayInfo.szAssayName = snpName;
                this.entireAssayList.Add(newAssayInfo);

                assayTempIndex = this.entireAssayList.Count - 1;
            }

            if (chipRunTempIndex == -1)
            {
                GenotypingAssay assayInfo = this.entireAssayList[assayTempIndex];

                AssayClusterInfoWithChipRunInfo newAssayClusterInfoOverChipRun = new AssayClusterInfoWithChipRunInfo();
                newAssayClusterInfoOverChipRun.acInfo = chipRun;

                assayInfo.ClusterInfoListOverChipRuns.Add(newAssayClusterInfoOverChipRun);

                chipRunTempIndex = assayInfo.ClusterInfoListOverChipRuns.Count - 1;
             }

            assayIdx = assayTempIndex;
            chipRunIdx = chipRunTempIndex;
        }

        /// <summary>
        /// fileStream is not cleared, so a later WriteDatabase reaches the closed stream and
        /// returns false from its catch.
        /// </summary>
        public void Close()
        {
            if (this.fileStream != null)
            {
                this.fileStream.Close();
            }
        }

        /// <summary>
        /// Progress estimate of 360 bytes per assay and per chip run: 2 assays with 3 and 4 chip
        /// runs give (2 + 7) × 360 = 3240.
        /// </summary>
        long GetEstimatedLength()
        {
            long js = this.entireAssayList.Count;
            foreach (GenotypingAssay assayClusterInfo in entireAssayList)
            {
                js += assayClusterInfo.ClusterInfoListOverChipRuns.Count;
            }
            long jf = js * 360;

            return jf;
        }

        /// <summary>
        /// Writes this object with BinaryFormatter through a 4096-byte BufferedStream over a
        /// BackgroundStream that reports progress to callback and backgroundWorker. The buffer is
        /// disposed first, which flushes its remaining bytes into the BackgroundStream before that
        /// one is disposed. Exceptions pass on to the caller.
        /// </summary>
        void Serialize<T>(Stream stream, ProgressChangedEventHandler callback, BackgroundWorker backgroundWorker)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            using (var bgs = new Pelmemex.VelnoRia.Common.BackgroundStream(stream))
            {
                bgs.ProgressChanged += callback;
                bgs.BackgroundWorker = backgroundWorker;

                bgs.WriteEstimatedLength = GetEstimatedLength();

                using (var bufferedStream = new BufferedStream(bgs, 4096))
                {
                    try
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(bufferedStream, this);
                    }
                    catch (System.IO.IOException)
                    {
                        throw;
                    }
                    catch (Exception )
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes to the stream kept from ReadDatabase or the constructor, not to szFileName.
        /// Returns false when there is no stream or when any exception occurs.
        /// </summary>
        public bool WriteDatabase(string szFileName, ProgressChangedEventHandler callback, BackgroundWorker backgroundWorker)
        {

            if (this.fileStream == null)
                 return false;

            try
            {
                // Truncating first means a shorter new image leaves none of the old bytes behind.
                this.fileStream.SetLength(0);
                this.Serialize<GenotypingAssayDatabase>(this.fileStream, callback, backgroundWorker);
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (Exception )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same write, with no progress reporting or buffering.
        /// </summary>
        public bool WriteDatabase(string szFileName)
        {
            if (this.fileStream == null)
                return false;

            try
            {
                fileStream.SetLength(0);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fileStream, this);
            }
            catch (Exception )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints the exception and at most one inner exception to the console; deeper inner
        /// exceptions are not shown.
        /// </summary>
        private static void DumpException(Exception ex)
        {
            Console.WriteLine("--------- Outer Exception Data ---------");
            WriteExceptionInfo(ex);
            ex = ex.InnerException;
            if (ex != null)
            {
                Console.WriteLine("--------- Inner Exception Data ---------");
                WriteExceptionInfo(ex);
                ex = ex.InnerException;
            }
        }
        private static void WriteExceptionInfo(Exception ex)
        {
            Console.WriteLine("Message: {0}", ex.Message);
            Console.WriteLine("Exception Type: {0}", ex.GetType().FullName);
            Console.WriteLine("Source: {0}", ex.Source);
            Console.WriteLine("StrackTrace: {0}", ex.StackTrace);
            Console.WriteLine("TargetSite: {0}", ex.TargetSite);
        }
        /// <summary>
        /// Tries a binary load from the stream's current position first. Any exception from it
        /// rewinds the stream to the start and retries as XML, and an XML failure returns null. An
        /// IOException inside either reader shows a message and yields null without triggering the
        /// fallback.
        /// </summary>
        public static GenotypingAssayDatabase ReadDatabase(string szFileName, FileStream fileStream, bool readOnly, ProgressChangedEventHandler callback, BackgroundWorker backgroundWorker)
        {
            GenotypingAssayDatabase readDatabase = null;
            bool isTryXMLDezerialize = false;
            if (fileStream == null)
                return null;

            try
            {
                readDatabase = Deserialize<GenotypingAssayDatabase>(fileStream, callback, backgroundWorker);
            }
            catch (Exception )
            {
                isTryXMLDezerialize = true;
            }

            // try xmlised deserialize
            if (isTryXMLDezerialize)
            {
                try
                {
                    fileStream.Position = 0;
                    readDatabase = XmlDeserialize<GenotypingAssayDatabase>(fileStream, callback, backgroundWorker);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            // ReadOnly and fileStream are not serialized, so they are attached to the loaded
            // object here.
            if (readDatabase != null)
            {
                readDatabase.ReadOnly = readOnly;
                readDatabase.fileStream = fileStream;
            }

            return readDatabase;
        }

        /// <summary>
        /// The binder is set before Deserialize so it takes part in resolving the stored type
        /// names. Exceptions other than IOException propagate to ReadDatabase, which then tries
        /// XML.
        /// </summary>
        static T Deserialize<T>(Stream stream, ProgressChangedEventHandler callback, BackgroundWorker backgroundWorker)
        {
            T dsObject = default(T);

            if (stream == null)
                throw new ArgumentNullException("stream");

            using (var bgs = new Pelmemex.VelnoRia.Common.BackgroundStream(stream))
            {
                if (callback != null)
                    bgs.ProgressChanged += callback;

                if (backgroundWorker != null)
                    bgs.BackgroundWorker = backgroundWorker;

                using (var bufferedStream = new BufferedStream(bgs, 4096))
                {
                    try
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Binder = new ChipRunSerializationBinder();
                        dsObject = (T)formatter.Deserialize(bufferedStream);
                    }
                    catch (System.IO.IOException)
                    {
                        MessageBox.Show("Opening Assay Reference Library operation is canceled.");
                    }
              
                }
            }
            return dsObject;
        }
        
        /// <summary>
        /// Mirrors Deserialize using XmlSerializer; exceptions other than IOException reach
        /// ReadDatabase, which then returns null.
        /// </summary>
        static T XmlDeserialize<T>(Stream stream, ProgressChangedEventHandler callback, BackgroundWorker backgroundWorker)
        {
            T dsObject = default(T);
            
            if (stream == null)
                throw new ArgumentNullException("stream");

            using (var bgs = new Pelmemex.VelnoRia.Common.BackgroundStream(stream))
            {
                bgs.ProgressChanged += callback;
                bgs.BackgroundWorker = backgroundWorker;
                using (var bufferedStream = new BufferedStream(bgs, 4096))
                {
                    try
                    {
                        var formatter = new XmlSerializer(typeof(T));
                        dsObject = (T)formatter.Deserialize(bufferedStream);
                    }
                    catch (System.IO.IOException)
                    {
                        MessageBox.Show("Opening Assay Reference Library operation is canceled.");
                    }

                }
            }
            return dsObject;
        }

    }

    #region Immunogenic App codes
    /// <summary>
    /// Serializable pair of immuno row and column containers, exposed through plain get/set
    /// properties.
    /// </summary>
    [Serializable]
    class ImmunoAppData
    {
        ImmunoRowsContainer m_immunoRowsContainer;
        ImmunoColumnsContainer m_immunoColumnsContainer;

        public ImmunoRowsContainer ImmunoRowsContainer { get { return m_immunoRowsContainer; } set { m_immunoRowsContainer = value; } }
        public ImmunoColumnsContainer ImmunoColumnsContainer { get { return m_immunoColumnsContainer; } set { m_immunoColumnsContainer = value; } }
    }
    #endregion

}
