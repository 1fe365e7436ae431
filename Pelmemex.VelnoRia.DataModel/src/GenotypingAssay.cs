/*
 * Keeps, for each genotyping assay, the cluster statistics gathered from every chip run added to
 * the reference library, together with the run's chip, system and dose-meter details.
 * AccumulateForSystem merges the runs that match a system and chip type into FinalClusterInfo,
 * with an optional step that first shifts every run's no-template-control (NTC) cluster onto the
 * pooled NTC mean. CreateAssayClassifiers then builds, for one chip run, a list with one slot per
 * reagent inlet, each holding a clone of the matching assay's merged clusters or null. The list
 * keeps its normalization up to date, and the result is attached to the run's genotyping
 * application data when a library file name is given. FinalClusterInfo is not serialized and is
 * rebuilt empty after deserialization, so it must be accumulated again before classifiers are
 * built from it.
 */
using System;
using Pelmemex.VelnoRia.DataModel;
using Microsoft.Win32;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    /// A specific assay in the database
    [Serializable]
    public class GenotypingAssay : ICloneable
    {
        public GenotypingAssay()
        {
        }

        /// <summary>
        /// Binary deserialization does not run field initializers, so the non-serialized
        /// FinalClusterInfo would otherwise be null; it is recreated empty here.
        /// </summary>
        [OnDeserialized]
        private void InitNonSerializedData(StreamingContext sc)
        {
            FinalClusterInfo = new AssayClusterInfo();
        }

        public string AssayName
        {
            get { return szAssayName; }
            set { szAssayName = value; }
        }

        public override string ToString()
        {
            return szAssayName;
        }

        public BindingListView<AssayClusterInfoWithChipRunInfo> ClusterInfoListOverChipRuns
        {
            get { return clusterInfoListOverChipRuns; }
            set { clusterInfoListOverChipRuns = value; }
        }

        public string szAssayName = string.Empty;
        public string szAllele1Name = string.Empty;
        public string szAllele2Name = string.Empty;
        public string szProbeType1Name = string.Empty;
        public string szProbeType2Name = string.Empty;

        private BindingListView<AssayClusterInfoWithChipRunInfo> clusterInfoListOverChipRuns =
            new BindingListView<AssayClusterInfoWithChipRunInfo>();

        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        public AssayClusterInfo FinalClusterInfo =
            new AssayClusterInfo();

        #region ICloneable Members

        /// <summary>
        /// Copies the name fields and hands the clone the same cluster list and FinalClusterInfo
        /// objects rather than new ones, so changes through either assay show in both.
        /// </summary>
        object ICloneable.Clone()
        {
            GenotypingAssay result = new GenotypingAssay();
            result.szAssayName = szAssayName;
            result.szAllele1Name = szAllele1Name;
            result.szAllele2Name = szAllele2Name;
            result.szProbeType1Name = szProbeType1Name;
            result.szProbeType2Name = szProbeType2Name;
            result.ClusterInfoListOverChipRuns = clusterInfoListOverChipRuns;
            result.FinalClusterInfo = FinalClusterInfo;
            return result;
        }

        #endregion

        /// <summary>
        /// The alignment runs first so that every run's NTC offset is computed from the untouched
        /// cluster sums; each run is then updated with the same flag.
        /// </summary>
        public void Update(bool alignNTCs)
        {
            if (alignNTCs)
                AlignToAssayMeanOfNTCs();

            for (int i = 0; i < ClusterInfoListOverChipRuns.Count; i++)
                ClusterInfoListOverChipRuns[i].Update(alignNTCs);
        }

        /// <summary>
        /// Example: run A has an NTC sumA1 of 10 over 5 points (mean 2) and run B 40 over 10 (mean
        /// 4); the pooled mean is 50 / 15 ≈ 3.33, so A is shifted by +1.33 and B by −0.67 on allele
        /// 1, and allele 2 is handled the same way.
        /// </summary>
        private void AlignToAssayMeanOfNTCs()
        {
            double[] newNTCsMean = CalculateMeanOfNTCs();
            if (newNTCsMean == null)
                return;

            foreach (AssayClusterInfoWithChipRunInfo libaci in clusterInfoListOverChipRuns)
            {
                IndvClusterInfo ici = libaci.NTC;
                // Runs without NTC points are skipped, which also avoids dividing by zero when
                // taking their mean.
                if (ici.numPoints < 1)
                    continue;
                double[] ntcOffset = new double[2];
                for (int k = 0; k < 2; k++)
                {
                    double ntcMean = k == 0 ? ici.sumA1 / ici.numPoints : ici.sumA2 / ici.numPoints;
                    ntcOffset[k] = newNTCsMean[k] - ntcMean;
                }
                libaci.AlignToMeanOfNTCs(ntcOffset);
            }
        }

        /// <summary>
        /// Returns the point-weighted mean of all NTC sums on both allele axes, or null when no run
        /// has an NTC point, in which case alignment does nothing.
        /// </summary>
        private double[] CalculateMeanOfNTCs()
        {
            double[] sumOfNTCs = new double[2];
            int acceptedNTCCount = 0;
            foreach (AssayClusterInfoWithChipRunInfo aci in clusterInfoListOverChipRuns)
            {
                IndvClusterInfo ici = aci.NTC;
                if (ici != null)
                {
                    for (int i = 0; i < 2; i++)
                        sumOfNTCs[i] += i == 0 ? ici.sumA1 : ici.sumA2;
                    acceptedNTCCount += ici.numPoints;
                }
            }

            double[] newNTCsMean = null;
            if (acceptedNTCCount > 0)
            {
                newNTCsMean = new double[2];
                for (int i = 0; i < 2; i++)
                    newNTCsMean[i] += sumOfNTCs[i] / acceptedNTCCount;
            }
            return newNTCsMean;
        }

        /// <summary>
        /// Rebuilds FinalClusterInfo from scratch on every call, so runs added earlier but no
        /// longer matching are dropped.
        /// </summary>
        public void AccumulateForSystem(string systemID, string chiptypeID, bool alignNTCs)
        {
            FinalClusterInfo.Clear();
            foreach (AssayClusterInfoWithChipRunInfo ac in ClusterInfoListOverChipRuns)
            {
                // An empty or null filter, or "all" in any letter case, matches every run;
                // otherwise the run's ID must equal the filter exactly. Example: systemID "ALL"
                // with chiptypeID "X" takes every run of chip type X from any system.
                bool shouldIncludeSystemID = string.IsNullOrEmpty(systemID) || systemID.ToLower() == "all";
                bool shouldIncludeChiptypeID = string.IsNullOrEmpty(chiptypeID) || chiptypeID.ToLower() == "all";
                if ((ac.acInfo.szSystemID == systemID || shouldIncludeSystemID) &&
                    (ac.acInfo.szChipTypeID == chiptypeID || shouldIncludeChiptypeID))
                {
                    FinalClusterInfo.Add(ac);
                }
            }
            FinalClusterInfo.Update(alignNTCs);
        }

        /// <summary>
        /// Unlike AccumulateForSystem, only an empty or null filter acts as a wildcard here; "all"
        /// is compared as a literal ID.
        /// </summary>
        public bool ContainChipRunFromSystemAndChipType(string systemID, string chiptypeID)
        {
            for (int i = 0; i < ClusterInfoListOverChipRuns.Count; i++)
            {
                AssayClusterInfoWithChipRunInfo aci = ClusterInfoListOverChipRuns[i];
                if ((aci.acInfo.szSystemID == systemID || string.IsNullOrEmpty(systemID)) &&
                    (aci.acInfo.szChipTypeID == chiptypeID || string.IsNullOrEmpty(chiptypeID)))
                {
                    return true;
                }
            }
            return false;
        }
    }

    [Serializable()]
    public class AssayChipRunInfo
    {
        /// <summary>
        /// When the serialized data carried no chip type ID for this optional field, it is set to a
        /// fixed default chip type after deserialization.
        /// </summary>
        [OnDeserialized]
        private void SetChipTypeIDToDefault(StreamingContext sc)
        {
            if (this.szChipTypeID == null)
            {
                this.szChipTypeID = "48.48cs (124x)";
            }
        }

        public string szBarcode;
        public string szChipRunName;
        public string szFileLoc;
        public string szSystemID;
        public DateTime acqTime;
        [OptionalField]
        public string szChipTypeID;
        [OptionalField]
        public DateTime addToDatabaseTime;
        [OptionalField]
        public string szSNPKey;
        public double xDoseMeterReading;
        public double yDoseMeterReading;
        public double refDoseMeterReading;
    }

    // This assay cluster info is added to the database with the associated chip run info
    [Serializable()]
    public class AssayClusterInfoWithChipRunInfo : AssayClusterInfo
    {
        /// <summary>
        /// All the properties below read through acInfo, so it must be set before any of them is
        /// used or a NullReferenceException follows.
        /// </summary>
        public AssayChipRunInfo acInfo;

        public string ChipRunName
        { get { return acInfo.szChipRunName; } }

        public string SNPKey
        { get { return acInfo.szSNPKey; } }

        public string FileLocation
        { get { return acInfo.szFileLoc; } }

        public string SystemID
        { get { return acInfo.szSystemID; } }

        public string ChipTypeID
        { get { return acInfo.szChipTypeID; } }

        /// <summary>
        /// Joins system and chip type with a colon, for example "S1:T2".
        /// </summary>
        public string SystemAndChipTypeID
        { get { return acInfo.szSystemID + ":" + acInfo.szChipTypeID; } }

        public DateTime AcquireTime
        { get { return acInfo.acqTime; } }

        public DateTime AddToDatabaseTime
        { get { return acInfo.addToDatabaseTime; } }

    }

    /// <summary>
    /// assay classification information including the assay classifiers
    /// </summary>

    [Serializable()]
    public class AssayClassifiers
    {
        // the assay classifiers
        private System.Collections.ArrayList Classifiers = new System.Collections.ArrayList();   // of (AssayClusterInfo or null)
        /// <summary>
        /// Holds the last normalization passed to UpdateNormalizationOfAllAssays; the per-assay
        /// updates leave it unchanged.
        /// </summary>
        private NormalizationInfo CurrentNormInfor = new NormalizationInfo();

        public bool UseDatabase = true;
        [OptionalField]
        public int AssayDatabaseOptions = 2;

        [OptionalField]
        public System.DateTime CreateTime;
        [OptionalField]
        public bool AlignNTCs;
        [OptionalField]
        public string DatabaseName = string.Empty;
        [OptionalField]
        public string Location = string.Empty;

        //after derserialization
        [OnDeserialized]
        private void InitNonSerializedData(StreamingContext sc)
        {

            // With NTC alignment on, the loaded classifiers are realigned to their pooled NTC mean
            // and each is updated, so the flag is honored again after loading.
            if (this.AlignNTCs)
            {
                AlignToAssayMeanOfNTCs();

                foreach (object item in Classifiers)
                {
                    if (item == null)
                        continue;

                    AssayClusterInfo aci = item as AssayClusterInfo;
                    if (aci != null)
                        aci.Update(true);
                }
            }
        }

        /// <summary>
        /// Same offset scheme as in GenotypingAssay, but over this chip run's inlet classifiers,
        /// skipping null slots and entries that are not cluster info.
        /// </summary>
        private void AlignToAssayMeanOfNTCs()
        {
            double[] newNTCsMean = CalculateMeanOfNTCs();
            if (newNTCsMean == null)
                return;

            foreach (object aci in Classifiers)
            {
                if (aci == null)
                    continue;

                AssayClusterInfo libaci = aci as AssayClusterInfo;
                if (libaci == null)
                    continue;

                IndvClusterInfo ici = libaci.NTC;
                if (ici.numPoints < 1)
                    continue;

                double[] ntcOffset = new double[2];
                for (int k = 0; k < 2; k++)
                {
                    double ntcMean = k == 0 ? ici.sumA1 / ici.numPoints : ici.sumA2 / ici.numPoints;
                    ntcOffset[k] = newNTCsMean[k] - ntcMean;
                }
                libaci.AlignToMeanOfNTCs(ntcOffset);
            }
        }

        /// <summary>
        /// Weighted by point count over all non-null classifiers; returns null when no NTC points
        /// exist, so alignment is skipped.
        /// </summary>
        private double[] CalculateMeanOfNTCs()
        {
            double[] sumOfNTCs = new double[2];
            int acceptedNTCCount = 0;
            foreach (object aci in Classifiers)
            {
                if (aci == null)
                    continue;

                AssayClusterInfo libaci = aci as AssayClusterInfo;
                if (libaci == null)
                    continue;

                IndvClusterInfo ici = libaci.NTC;
                if (ici != null)
                {
                    for (int i = 0; i < 2; i++)
                        sumOfNTCs[i] += i == 0 ? ici.sumA1 : ici.sumA2;
                    acceptedNTCCount += ici.numPoints;
                }
            }

            double[] newNTCsMean = null;
            if (acceptedNTCCount > 0)
            {
                newNTCsMean = new double[2];
                for (int i = 0; i < 2; i++)
                    newNTCsMean[i] += sumOfNTCs[i] / acceptedNTCCount;
            }
            return newNTCsMean;
        }

        /// <summary>
        /// Linear search that returns the first classifier whose assay name matches exactly, or
        /// null; null slots are passed over.
        /// </summary>
        public AssayClusterInfo GetClassifierByAssayName(string szAssayName)
        {
            if (Classifiers == null)
                return null;

            for (int i = 0; i < Classifiers.Count; i++)
            {
                AssayClusterInfo aci = Classifiers[i] as AssayClusterInfo;
                if (aci != null && aci.assayName == szAssayName)
                    return aci;
            }

            return null;
        }

        /// <summary>
        /// Takes the zero-based list position, not the one-based inlet number used by
        /// GetAssayClusterInfor; an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public AssayClusterInfo GetClassifierByInletIndex(int indexOfAssay)
        {
            if (Classifiers == null)
                return null;

            return (Classifiers[indexOfAssay]) as AssayClusterInfo;
        }
        /// <summary>
        /// If any argument is null nothing changes, including CurrentNormInfor; otherwise every
        /// classifier is normalized and then the seven dose-meter, scale and translation fields are
        /// recorded.
        /// </summary>
        public void UpdateNormalizationOfAllAssays(Pelmemex.VelnoRia.DataModel.NormalizationInfo NormInfor)
        {
            if (CurrentNormInfor == null || Classifiers == null || NormInfor == null)
                return;

            for (int i = 0; i < Classifiers.Count; i++)
            {
                AssayClusterInfo aci = Classifiers[i] as AssayClusterInfo;
                if (aci != null)
                    aci.Normalize(NormInfor, AlignNTCs);
            }

            CurrentNormInfor.dosemeterA1 = NormInfor.dosemeterA1;
            CurrentNormInfor.dosemeterA2 = NormInfor.dosemeterA2;
            CurrentNormInfor.dosemeterRef = NormInfor.dosemeterRef;
            CurrentNormInfor.scaleA1 = NormInfor.scaleA1;
            CurrentNormInfor.scaleA2 = NormInfor.scaleA2;
            CurrentNormInfor.transA1 = NormInfor.transA1;
            CurrentNormInfor.transA2 = NormInfor.transA2;
        }
        public void UpdateNormalizationOfOneAssay(Pelmemex.VelnoRia.DataModel.NormalizationInfo NormInfor, int indexOfAssay)
        {
            if (Classifiers == null || NormInfor == null)
                return;

            AssayClusterInfo aci = Classifiers[indexOfAssay] as AssayClusterInfo;
            if (aci != null)
                aci.Normalize(NormInfor, AlignNTCs);
        }
        /// <summary>
        /// Passes the normalization to AccumulativeNormalize rather than Normalize, using the same
        /// slot lookup and null handling as the single-assay update.
        /// </summary>
        public void AccumulativeUpdateNormalizationOfOneAssay(Pelmemex.VelnoRia.DataModel.NormalizationInfo NormInfor, int indexOfAssay)
        {
            if (Classifiers == null || NormInfor == null)
                return;

            AssayClusterInfo aci = Classifiers[indexOfAssay] as AssayClusterInfo;
            if (aci != null)
                aci.AccumulativeNormalize(NormInfor, AlignNTCs);
        }

        /// <summary>
        /// used to check whether the classifiers are used.
        /// </summary>
        /// <returns></returns>
        public bool IsClassifierUsedForAnalysis()
        {
            // Classifiers are reported as in use only when the database option is on and at least
            // one inlet slot holds a classifier.
            if (UseDatabase == false || Classifiers.Count < 1)
                return false;

            for (int i = 0; i < Classifiers.Count; i++)
                if (Classifiers[i] != null)
                    return true;

            return false;
        }

        /// <summary>
        /// InletIndex is one-based, so inlet 1 reads slot 0; any failure, such as an index out of
        /// range, yields null instead of an exception.
        /// </summary>
        public AssayClusterInfo GetAssayClusterInfor(int InletIndex)
        {
            AssayClusterInfo classifier = null;
            try
            {
                classifier = Classifiers[InletIndex - 1] as AssayClusterInfo;
            }
            catch (Exception)
            {
                //not used.
            }

            return classifier;
        }

        virtual public string ClassifierTitle()
        {
            return "Assay Reference Library";
        }

        /// <summary>
        /// Reads the current user's persistent mapped-drive entries in the registry and returns the
        /// RemotePath stored for the given drive letter, comparing letters case-insensitively. An
        /// empty string means the letter is not a mapped network drive.
        /// </summary>
        private static string GetUNCPath(string driveLetter)
        {
            string UNCPath = string.Empty;

            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey("network"))
            {
                if (subKey == null)
                    return UNCPath;

                string[] stringArray = subKey.GetSubKeyNames();
                if (stringArray == null || stringArray.Length < 1)
                    return UNCPath;

                foreach (string drive in subKey.GetSubKeyNames())
                {
                    if (drive.ToUpperInvariant() == driveLetter.ToUpperInvariant())
                    {
                        using (RegistryKey remotePath = subKey.OpenSubKey(drive))
                        {
                            if (remotePath == null)
                                return UNCPath;
                            UNCPath = (string)remotePath.GetValue("RemotePath", "");
                            return UNCPath;
                        }
                    }
                }
            }
            return UNCPath;
        }

        /// <summary>
        /// Builds the per-run classifier list in inlet order and returns null when the run or
        /// database is missing, the database has no genotype label, or the run's first two probe
        /// types do not match the label's two allele probe types in order. A non-empty adaptive
        /// library location gives the adaptive variant, carrying the database's panel and
        /// normalization settings.
        /// </summary>
        public static AssayClassifiers CreateAssayClassifiers(ChipRun objChipRun, GenotypingAssayDatabase objDatabase, string szDatabaseFileName)
        {
            string szDatabaseName = string.Empty;
            string szLocation = string.Empty;
            bool bAttachedToGa2App;
            AssayClassifiers classifiers;

            if (!string.IsNullOrEmpty(szDatabaseFileName))
            {
                szDatabaseName = Path.GetFileName(szDatabaseFileName);
                szLocation = Path.GetDirectoryName(szDatabaseFileName);

                var regExDriveLetter = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z]:(.*?)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                // For a drive-letter folder, the two-character drive prefix is replaced by the
                // mapped network path, or, for a local drive, prefixed with "[machine@domain]" so
                // the stored location names where the file lives.
                if (regExDriveLetter.IsMatch(szLocation))
                {
                    string unc = GetUNCPath(szDatabaseFileName.Substring(0, 1));
                    if (unc == string.Empty)
                        szLocation = "[" + System.Environment.MachineName + "@" + System.Environment.UserDomainName + "]" + szLocation;
                    else
                        szLocation = unc + szLocation.Substring(2, szLocation.Length - 2);
                }
            }

            // The library counts as attached whenever a file name was supplied, which decides at
            // the end whether the run's application data is updated.
            bAttachedToGa2App = !string.IsNullOrEmpty(szDatabaseName);
            classifiers = null;
            if (objChipRun == null || objDatabase == null)
                return null;

            if (objDatabase.GenotypeLabel == null)
                return null;

            if (objChipRun.probeTypeArray[0].Name != objDatabase.GenotypeLabel.Allele1ProbeType ||
                objChipRun.probeTypeArray[1].Name != objDatabase.GenotypeLabel.Allele2ProbeType)
                return null;

            if (!string.IsNullOrEmpty(objDatabase.AdaptiveAssayReferenceLibraryLocation))
            {
                AdaptiveAssayClassifiers adaptiveClassifiers = new AdaptiveAssayClassifiers();
                adaptiveClassifiers.PanelName = objDatabase.PanelName;
                adaptiveClassifiers.AdaptiveAssayReferenceLibraryLocation = objDatabase.AdaptiveAssayReferenceLibraryLocation;
                adaptiveClassifiers.PanelDescriptions = objDatabase.PanelDescriptions;
                adaptiveClassifiers.AssayNamesWithSNPID = objDatabase.AssayNamesWithSNPID;
                adaptiveClassifiers.NormalizationMethod = objDatabase.NormalizationMethod;
                classifiers = adaptiveClassifiers;
            }
            else
                classifiers = new AssayClassifiers();

            classifiers.CreateTime = DateTime.Now;
            classifiers.AlignNTCs = objDatabase.AlignNTCs;

            // One slot is added per inlet, with inlet i + 1 stored at list position i, so after
            // the loop the list length equals the number of wells and the positions line up with
            // GetAssayClusterInfor's one-based lookup.
            int inetsNum = objChipRun.chipDefinition.reagentContainer.iNumberOfWells;
            int assaysFoundCount = 0;

            for (int i = 0; i < inetsNum; i++)
            {
                ReagentMix inet = objChipRun.GetReagentMixByInlet(i + 1);

                // An inlet with no reagent mix or an unnamed mix gets a null slot to keep later
                // positions aligned.
                if (inet == null || String.IsNullOrEmpty(inet.Name))
                {
                    classifiers.Classifiers.Add(null);
                    continue;
                }

                string szAssayName = inet.Name;
                bool found = false;
                for (int j = 0; j < objDatabase.entireAssayList.Count; j++)
                {
                    GenotypingAssay ga = objDatabase.entireAssayList[j];
                    if (ga.szAssayName == szAssayName)
                    {
                        // The classifier is a clone of the assay's merged clusters, so normalizing
                        // it for this run works on the clone instead of the database's own object.
                        AssayClusterInfo newACI = ga.FinalClusterInfo.Clone();
                        // The first assay with the inlet's name decides the result: if none of its
                        // three genotype clusters has points, the search stops and the inlet gets
                        // a null slot.
                        if ((newACI.A1A1 == null || newACI.A1A1.numPoints <= 0) &&
                            (newACI.A1A2 == null || newACI.A1A2.numPoints <= 0) &&
                            (newACI.A2A2 == null || newACI.A2A2.numPoints <= 0))
                            break;

                        newACI.assayName = szAssayName;
                        classifiers.Classifiers.Add(newACI);

                        found = true;
                        ++assaysFoundCount;

                        break;
                    }
                }

                if (!found)
                    classifiers.Classifiers.Add(null);
            }

            // A list with no matched assays is discarded, so the method returns null and, when a
            // file name was given, that null is also written into the run's application data.
            if (assaysFoundCount > 0)
            {
                classifiers.DatabaseName = szDatabaseName;
                classifiers.Location = szLocation;
            }
            else
                classifiers = null;

            if (bAttachedToGa2App)
            {
                // Application data of another type is replaced by new genotyping data so that the
                // classifiers can be attached to it.
                GenoTypeAppData appData = objChipRun.ApplicationData as GenoTypeAppData;

                if (appData == null)
                {
                    appData = new GenoTypeAppData();
                    objChipRun.ApplicationData = appData;
                }

                appData.ChipRunAssayClassifiers = classifiers;
            }

            return classifiers;
        }
    }
}
