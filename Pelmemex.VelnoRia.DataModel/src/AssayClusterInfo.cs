/*
 * Holds one assay's cluster statistics as four IndvClusterInfo groups, one for no-template
 * controls and one per genotype, and passes each operation on to the groups. Increment and
 * Decrement send a single point to the group named by its call label. Add merges another assay's
 * groups, and Update, Normalize, AccumulativeNormalize, AlignToMeanOfNTCs and Clear forward to
 * every non-null group. NumberOfClusters, ClusterCenters and ClusterCalls look only at the
 * non-empty genotype groups, always in the order 11, 12, 22. That shared order makes index k of
 * the centers and index k of the calls describe the same group.
 */
using System;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable]
    public class AssayClusterInfo : ICloneable
    {
        public string assayName;
        /// <summary>
        /// Streams without this field deserialize with it left at 0.
        /// </summary>
        [OptionalField]
        public double AnalysisCompatibility;
        /// <summary>
        /// Each group starts non-null; the null checks in the methods below only matter if a group
        /// is later set to null.
        /// </summary>
        public IndvClusterInfo NTC = new IndvClusterInfo();
        public IndvClusterInfo A1A1 = new IndvClusterInfo();
        public IndvClusterInfo A1A2 = new IndvClusterInfo();
        public IndvClusterInfo A2A2 = new IndvClusterInfo();

        public AssayClusterInfo()
        {
        }

        #region ICloneable Members
        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so callers that hold an
        /// AssayClusterInfo get a typed copy without a cast.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public virtual AssayClusterInfo Clone()
        {
            AssayClusterInfo clone = new AssayClusterInfo();
            // A null name becomes an empty string in the copy. Unlike the other methods, Clone
            // requires all four groups to be non-null, because it calls Clone on each without a
            // check.
            if (this.assayName != null)
            {
                clone.assayName = (string)this.assayName.Clone();
            }
            else
                clone.assayName = string.Empty;
            clone.AnalysisCompatibility = this.AnalysisCompatibility;
            clone.NTC = this.NTC.Clone();
            clone.A1A1 = this.A1A1.Clone();
            clone.A1A2 = this.A1A2.Clone();
            clone.A2A2 = this.A2A2.Clone();
            return clone;
        }
        #endregion

        /// <summary>
        /// Adds one point's two allele values to the group matching its label. Any label other than
        /// the three genotypes and NTC is ignored without error.
        /// </summary>
        public void IncrementClusterParameters(double allele1, double allele2, 
                                                                                        SNPCallDefinition label)
        {
            IndvClusterInfo clusterInfo = null;
            if (label == SNPCallDefinition.Allele11)
            {
                clusterInfo = A1A1;
            }
            else if (label == SNPCallDefinition.Allele12)
            {
                clusterInfo = A1A2;
            }
            else if (label == SNPCallDefinition.Allele22)
            {
                clusterInfo = A2A2;
            }
            else if (label == SNPCallDefinition.NTC)
            {
                clusterInfo = NTC;
            }
            else
            {
                return;
            }
            clusterInfo.Increment(allele1, allele2);
        }
        /// <summary>
        /// Mirrors IncrementClusterParameters but removes the point, so the same label must be
        /// given that was used to add it.
        /// </summary>
        public void DecrementClusterParameters(double allele1, double allele2, 
                                                                                        SNPCallDefinition label)
        {
            IndvClusterInfo clusterInfo = null;
            if (label == SNPCallDefinition.Allele11)
            {
                clusterInfo = A1A1;
            }
            else if (label == SNPCallDefinition.Allele12)
            {
                clusterInfo = A1A2;
            }
            else if (label == SNPCallDefinition.Allele22)
            {
                clusterInfo = A2A2;
            }
            else if (label == SNPCallDefinition.NTC)
            {
                clusterInfo = NTC;
            }
            else
            {
                return;
            }
            clusterInfo.Decrement(allele1, allele2);
        }


        /// <summary>
        /// Merges each counterpart group of assayInfo into this one. assayInfo itself must be
        /// non-null.
        /// </summary>
        public void Add(AssayClusterInfoWithChipRunInfo assayInfo)
        {
            if (NTC != null)
                NTC.Add(assayInfo.NTC);
            if (A1A1 != null)
                A1A1.Add(assayInfo.A1A1);
            if (A1A2 != null)
                A1A2.Add(assayInfo.A1A2);
            if (A2A2 != null)
                A2A2.Add(assayInfo.A2A2);
        }

        public void Update(bool alignNTCs)
        {
            if (NTC != null)
                NTC.Update(alignNTCs);
            if (A1A1 != null)
                A1A1.Update(alignNTCs);
            if (A1A2 != null)
                A1A2.Update(alignNTCs);
            if (A2A2 != null)
                A2A2.Update(alignNTCs);
        }

        public void Clear()
        {
            if (NTC != null)
                NTC.Clear();
            if (A1A1 != null)
                A1A1.Clear();
            if (A1A2 != null)
                A1A2.Clear();
            if (A2A2 != null)
                A2A2.Clear();
        }

        public void Normalize(NormalizationInfo normInfo, bool alignNTCs)
        {
            if (NTC != null)
                NTC.Normalize(normInfo, alignNTCs);
            if (A1A1 != null)
                A1A1.Normalize(normInfo, alignNTCs);
            if (A1A2 != null)
                A1A2.Normalize(normInfo, alignNTCs);
            if (A2A2 != null)
                A2A2.Normalize(normInfo, alignNTCs);
        }
        /// <summary>
        /// Uses the same per-group forwarding and the same null skipping as Normalize, with
        /// identical arguments for all four groups.
        /// </summary>
        public void AccumulativeNormalize(NormalizationInfo normInfo, bool alignNTCs)
        {
            if (NTC != null)
                NTC.AccumulativeNormalize(normInfo, alignNTCs);
            if (A1A1 != null)
                A1A1.AccumulativeNormalize(normInfo, alignNTCs);
            if (A1A2 != null)
                A1A2.AccumulativeNormalize(normInfo, alignNTCs);
            if (A2A2 != null)
                A2A2.AccumulativeNormalize(normInfo, alignNTCs);
        }


        /// <summary>
        /// Counts only non-empty genotype groups, so the result ranges from 0 to 3 and NTC is never
        /// counted. Example: points in A1A1 and A2A2 but none in A1A2 gives 2.
        /// </summary>
        public int NumberOfClusters
        {
            get
            {
                int cnt = 0;

                if (A1A1 != null && !A1A1.IsEmptyClusterWithZeroPoints())
                    cnt++;
                if (A1A2 != null && !A1A2.IsEmptyClusterWithZeroPoints())
                    cnt++;
                if (A2A2 != null && !A2A2.IsEmptyClusterWithZeroPoints())
                    cnt++;
                return cnt;
            }
        }

        public void AlignToMeanOfNTCs(double[] offsetsToMeanOfNTCs)
        {
            if (NTC != null)
                NTC.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
            if (A1A1 != null)
                A1A1.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
            if (A1A2 != null)
                A1A2.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
            if (A2A2 != null)
                A2A2.AlignToMeanOfNTCs(offsetsToMeanOfNTCs);
        }

        public double[][] ClusterCenters
        {
            get
            {
                // Each non-empty group's slot is replaced by that group's AlleleBasedCenter. With
                // A1A2 empty, index 0 holds the A1A1 center and index 1 the A2A2 center.
                double[][] clusterCenters = new double[NumberOfClusters][];
                for (int n = 0; n < NumberOfClusters; n++)
                    clusterCenters[n] = new double[2];

                int pos = 0;
                if (A1A1 != null && !A1A1.IsEmptyClusterWithZeroPoints())
                    clusterCenters[pos++] = A1A1.AlleleBasedCenter;
                if (A1A2 != null && !A1A2.IsEmptyClusterWithZeroPoints())
                    clusterCenters[pos++] = A1A2.AlleleBasedCenter;
                if (A2A2 != null && !A2A2.IsEmptyClusterWithZeroPoints())
                    clusterCenters[pos++] = A2A2.AlleleBasedCenter;

                return clusterCenters;
            }
        }

        public QuadrantCallTypes[] ClusterCalls
        {
            get
            {
                // Filled in the same order as ClusterCenters, so in the example where A1A2 is
                // empty the result is {Q11, Q22}.
                QuadrantCallTypes[] calls = new QuadrantCallTypes[NumberOfClusters];

                int pos = 0;
                if (A1A1 != null && !A1A1.IsEmptyClusterWithZeroPoints())
                    calls[pos++] = QuadrantCallTypes.Q11;
                if (A1A2 != null && !A1A2.IsEmptyClusterWithZeroPoints())
                    calls[pos++] = QuadrantCallTypes.Q12;
                if (A2A2 != null && !A2A2.IsEmptyClusterWithZeroPoints())
                    calls[pos++] = QuadrantCallTypes.Q22;
                return calls;
            }
        }
    }
}
