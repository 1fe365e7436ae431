/*
 * Keeps running sums over one cluster's two-channel points (count, sums, squares and cross
 * products) and derives from them a center, a population covariance and major and minor axes,
 * without storing the points. Points enter through Increment and Decrement, or whole clusters
 * through Add and Subtract. Update then recomputes the derived values, either from the raw sums or
 * from the NTC sums that AlignToMeanOfNTCs writes. Normalize and AccumulativeNormalize apply a
 * per-axis scale and offset to the sums algebraically before calling the five-argument Update.
 * NormalizationInfo carries the inputs for that transform.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Only the raw sums and the count are serialized. Everything marked NonSerialized is either
    /// rebuilt after deserialization or comes back at its default value.
    /// </summary>
    [Serializable]
    public class IndvClusterInfo : ICloneable   
    {

        /*
         * The "axis" used in this class refers to the axis in chip coordinates (i.e. not user, or allele, coordinates).
         * One exception: the center fields. This field depends on the labelSetup, as is not in chip coordinates
         *  
         */

        public int numPoints ;
        /// <summary>
        /// First moments (sumA1, sumA2) and second moments (sumA1A1, sumA2A2, sumA1A2) of the
        /// points, in chip axes. Together with numPoints they give the mean and covariance.
        /// </summary>
        public double sumA1;
        public double sumA2;
        public double sumA1A1;
        public double sumA2A2;
        public double sumA1A2;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double ntcSumA1;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double ntcSumA2;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double ntcSumA1A1;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double ntcSumA2A2;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double ntcSumA1A2;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Drawing.Color drawColor; 


        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        protected double[] center;      // x[0] = SUM( Ax_i) / numPoints , x[1] = SUM( Ay_i) / numPoints, "center" Ax, but is in user allele space, 
                                        //      i.e. it could be x->y and y->x (swapped in swap allele)
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        protected double[] poolCovariance; // [0] = c[0][0], [1] = c[1][1], [2] = c[0][1]
        /// <summary>
        /// Filled from the rows of the result of ComputeMajorMinorAxis by either Update overload.
        /// </summary>
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        protected double[] majorAxis;
        [NonSerialized()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        protected double[] minorAxis;

        // Accumulation values
        [NonSerialized()]
        private double sumA1Norm = double.NaN;
        [NonSerialized()]
        private double sumA2Norm = double.NaN;
        [NonSerialized()]
        private double sumA1A1Norm = double.NaN;
        [NonSerialized()]
        private double sumA2A2Norm = double.NaN;
        [NonSerialized()]
        private double sumA1A2Norm = double.NaN;


        /// <summary>
        /// The arrays must exist before Clear runs, because Clear writes into their elements.
        /// </summary>
        public IndvClusterInfo()
        {
            center = new double[2];
            poolCovariance  = new double [3];
            majorAxis = new double[2];
            minorAxis = new double[2];
            this.Clear();
        }


        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        /// <summary>
        /// The arrays are copied element by element, so the clone shares no array with this
        /// instance. The Norm sums are copied too, so AccumulativeNormalize on the clone continues
        /// from the same state.
        /// </summary>
        public virtual IndvClusterInfo Clone()
        {
            IndvClusterInfo retInfo = new IndvClusterInfo();
            retInfo.numPoints = this.numPoints;
            retInfo.sumA1 = this.sumA1;
            retInfo.sumA2 = this.sumA2;
            retInfo.sumA1A1 = this.sumA1A1;
            retInfo.sumA2A2 = this.sumA2A2;
            retInfo.sumA1A2 = this.sumA1A2;
            retInfo.ntcSumA1 = this.ntcSumA1;
            retInfo.ntcSumA2 = this.ntcSumA2;
            retInfo.ntcSumA1A1 = this.ntcSumA1A1;
            retInfo.ntcSumA2A2 = this.ntcSumA2A2;
            retInfo.ntcSumA1A2 = this.ntcSumA1A2;
            retInfo.drawColor = this.drawColor;
            retInfo.sumA1Norm = this.sumA1Norm;
            retInfo.sumA2Norm = this.sumA2Norm;
            retInfo.sumA1A1Norm = this.sumA1A1Norm;
            retInfo.sumA2A2Norm = this.sumA2A2Norm;
            retInfo.sumA1A2Norm = this.sumA1A2Norm;
            Array.Copy(this.center, retInfo.center, this.center.Length);
            Array.Copy(this.poolCovariance, retInfo.poolCovariance, this.poolCovariance.Length); 
            Array.Copy(this.majorAxis, retInfo.majorAxis, this.majorAxis.Length);
            Array.Copy(this.minorAxis, retInfo.minorAxis, this.minorAxis.Length);
            return retInfo;
        }


        // Note I decided not to add "Norm" postfix for the next 2 properites, because it is a public interface accessible for viewer, may effect the viewer code
        public double[] AlleleBasedCenter
        {
            // Returns the internal array itself, so a caller that writes into it changes this
            // cluster's center.
            get { return center; }
        }
        public double GetAxisBasedCenterX(GenoTypeLabelingSetup gtlabel)
        {
            double retVal = 0;
            if (center != null)
            {  
                // A null labeling setup is treated the same as allele 1 on the X axis. In that
                // case the stored order is kept; otherwise x and y are swapped, e.g. a center of
                // {5, 9} is read as X = 9.
                if (gtlabel == null || gtlabel.Allele1Axis == AlleleAxis.X)
                {
                    retVal = center[0];	
                }
                else
                {
                    retVal = center[1];
                }
            }
            return retVal;
        }
        public double GetAxisBasedCenterY(GenoTypeLabelingSetup gtlabel)
        {
            double retVal = 0;
            if (center != null)
            {  
                if (gtlabel == null || gtlabel.Allele1Axis == AlleleAxis.X)
                {
                    retVal = center[1];	
                }
                else
                {
                    retVal = center[0];
                }
            }
            return retVal;
        }


        public double[] GetAxisBasedCenter(GenoTypeLabelingSetup gtlabel)
        {
            double[] retCenter = null;
            if (center != null)
            {
                if (gtlabel == null || gtlabel.Allele1Axis == AlleleAxis.X)
                {
                    // In the unswapped case the internal array is returned, but in the swapped
                    // case a new array is returned, so writes through the result only reach the
                    // cluster in the first case.
                    retCenter = center;
                }
                else
                {
                    retCenter = new double[2];
                    retCenter[0] = center[1];
                    retCenter[1] = center[0];
                }
            }
            return retCenter;
        }

        /// <summary>
        /// Same swap rule as GetAxisBasedCenter, applied to the major-axis vector.
        /// </summary>
        public double[] GetAxisBasedMajorAxis(GenoTypeLabelingSetup gtlabel)
        {
            double[] retAxis = null;
            if (majorAxis != null)
            {
                if (gtlabel == null || gtlabel.Allele1Axis == AlleleAxis.X)
                {
                    retAxis = majorAxis;
                }
                else
                {
                    retAxis = new double[2];
                    retAxis[0] = majorAxis[1];
                    retAxis[1] = majorAxis[0];
                }
            }
            return retAxis;
        }
        /// <summary>
        /// Same swap rule as GetAxisBasedCenter, applied to the minor-axis vector.
        /// </summary>
        public double[] GetAxisBasedMinorAxis(GenoTypeLabelingSetup gtlabel)
        {
            double[] retAxis = null;
            if (minorAxis != null)
            {
                if (gtlabel == null || gtlabel.Allele1Axis == AlleleAxis.X)
                {
                    retAxis = minorAxis;
                }
                else
                {
                    retAxis = new double[2];
                    retAxis[0] = minorAxis[1];
                    retAxis[1] = minorAxis[0];
                }
            }
            return retAxis;
        }

        public bool IsEmptyClusterWithZeroPoints()
        {
            return (numPoints == 0);
        }

        /// <summary>
        /// Resets the raw sums, the NTC sums and the derived arrays to zero. The Norm accumulators
        /// and drawColor are left as they were.
        /// </summary>
        public void Clear()
        {
            this.numPoints = 0;
            this.sumA1 = 0;
            this.sumA2 = 0;
            this.sumA1A1 = 0;
            this.sumA1A2 = 0;
            this.sumA2A2 = 0;
            this.ntcSumA1 = 0;
            this.ntcSumA2 = 0;
            this.ntcSumA1A1 = 0;
            this.ntcSumA1A2 = 0;
            this.ntcSumA2A2 = 0;
            this.center[0] = 0;
            this.center[1] = 0;
            this.poolCovariance[0] = 0;
            this.poolCovariance[1] = 0;
            this.poolCovariance[2] = 0;
            this.majorAxis[0] = 0;
            this.majorAxis[1] = 0;
            this.minorAxis[0] = 0;
            this.minorAxis[1] = 0;
        }

        /// <summary>
        /// Computes the mean as sum / n and the population covariance as (sumXY - n*meanX*meanY) /
        /// n. Example: points (1,2) and (3,4) give n=2, sumA1=4, sumA1A1=10, sumA1A2=14, so the
        /// center is (2,3), c00 = (10-2*2*2)/2 = 1 and c01 = (14-2*2*3)/2 = 1.
        /// </summary>
        public void Update(bool alignNTCs)
        {
            // With zero points the divisions below would divide by zero, so the cluster is reset
            // instead.
            if (this.IsEmptyClusterWithZeroPoints())
            {
                this.Clear();
                return;
            }
            if (!alignNTCs)
            {
                center[0] = sumA1 / numPoints;
                center[1] = sumA2 / numPoints;
                poolCovariance[0] = (sumA1A1 - numPoints * center[0] * center[0]) / numPoints;
                poolCovariance[1] = (sumA2A2 - numPoints * center[1] * center[1]) / numPoints;
                poolCovariance[2] = (sumA1A2 - numPoints * center[0] * center[1]) / numPoints;
            }
            else
            {
                center[0] = ntcSumA1 / numPoints;
                center[1] = ntcSumA2 / numPoints;
                poolCovariance[0] = (ntcSumA1A1 - numPoints * center[0] * center[0]) / numPoints;
                poolCovariance[1] = (ntcSumA2A2 - numPoints * center[1] * center[1]) / numPoints;
                poolCovariance[2] = (ntcSumA1A2 - numPoints * center[0] * center[1]) / numPoints;
            }
            // Builds the symmetric matrix [[c00, c01], [c01, c11]] from the packed array. The
            // initializer fills [1,0] with c01, and the next two lines fill [0,1] and [1,1].
            double[,] covar = { { poolCovariance[0], 0 }, 
                                    { poolCovariance[2], 0 } };
            covar[0, 1] = poolCovariance[2];
            covar[1, 1] = poolCovariance[1];

            // Row 0 of the result goes to majorAxis and row 1 goes to minorAxis.
            double[,] results = Pelmemex.VelnoRia.Common.ImagingProcessing.Clustering.ComputeMajorMinorAxis(covar);
            majorAxis[0] = results[0, 0];
            majorAxis[1] = results[0, 1];
            minorAxis[0] = results[1, 0];
            minorAxis[1] = results[1, 1];
        }
        /// <summary>
        /// Update all cluster members described dynamically.
        /// </summary>
        public void Update(double sumA1Norm_, double sumA2Norm_, double sumA1A1Norm_, double sumA2A2Norm_, double sumA1A2Norm_)
        {
            // Zero points would make the divisions below divide by zero, so the cluster is cleared
            // instead.
            if (this.IsEmptyClusterWithZeroPoints())
            {
                this.Clear();
                return;
            }

            // Uses the same formulas as Update(bool), but on the sums passed in. numPoints is
            // still this cluster's count, so the sums must cover the same points.
            center[0] = sumA1Norm_ / numPoints;
            center[1] = sumA2Norm_ / numPoints;
            poolCovariance[0] = (sumA1A1Norm_ - numPoints * center[0] * center[0]) / numPoints;
            poolCovariance[1] = (sumA2A2Norm_ - numPoints * center[1] * center[1]) / numPoints;
            poolCovariance[2] = (sumA1A2Norm_ - numPoints * center[0] * center[1]) / numPoints;

            double[,] covar = { { poolCovariance[0], 0 }, 
                                    { poolCovariance[2], 0 } };
            covar[0, 1] = poolCovariance[2];
            covar[1, 1] = poolCovariance[1];

            double[,] results = Pelmemex.VelnoRia.Common.ImagingProcessing.Clustering.ComputeMajorMinorAxis(covar);
            majorAxis[0] = results[0, 0];
            majorAxis[1] = results[0, 1];
            minorAxis[0] = results[1, 0];
            minorAxis[1] = results[1, 1];
        }
        /// <summary>
        /// Expands the packed {c00, c11, c01} into a new symmetric 2x2 array. Writing into the
        /// result does not change the cluster.
        /// </summary>
        public double[,] GetPoolCovariance()
        {
            return new double[2, 2] { { poolCovariance[0], poolCovariance[2] },
                                { poolCovariance[2], poolCovariance[1] } };
        }

        /// <summary>
        /// Adds one point to the raw moments only. The NTC sums are untouched until
        /// AlignToMeanOfNTCs runs again, and the derived values are stale until Update runs.
        /// </summary>
        public void Increment(double a1, double a2)
        {
            numPoints++;
            sumA1 += a1;
            sumA2 += a2;
            sumA1A1 +=  (a1 * a1);
            sumA1A2 +=  (a1 * a2);
            sumA2A2 +=  (a2 * a2);
        }
        /// <summary>
        /// The call is ignored on an empty cluster, so the count does not drop below zero through
        /// this method.
        /// </summary>
        public void Decrement(double a1, double a2)
        {
            if (this.IsEmptyClusterWithZeroPoints())
            {
                return;
            }
            numPoints--;
            sumA1 -= a1;
            sumA2 -= a2;
            sumA1A1 -= (a1 * a1);
            sumA1A2 -= (a1 * a2);
            sumA2A2 -= (a2 * a2);
        }
        /// <summary>
        /// Sums are additive, so merging two clusters is plain addition of counts and of both the
        /// raw and the NTC moments. Update must follow to refresh the center and axes.
        /// </summary>
        public void Add(IndvClusterInfo clusInfo)
        {
            numPoints += clusInfo.numPoints;
            sumA1 += clusInfo.sumA1;
            sumA2 += clusInfo.sumA2;
            sumA1A1 += clusInfo.sumA1A1;
            sumA1A2 += clusInfo.sumA1A2;
            sumA2A2 += clusInfo.sumA2A2;
            ntcSumA1 += clusInfo.ntcSumA1;
            ntcSumA2 += clusInfo.ntcSumA2;
            ntcSumA1A1 += clusInfo.ntcSumA1A1;
            ntcSumA1A2 += clusInfo.ntcSumA1A2;
            ntcSumA2A2 += clusInfo.ntcSumA2A2;
        }
        /// <summary>
        /// Skips only when this cluster is empty; otherwise it removes the other cluster's count
        /// and moments.
        /// </summary>
        public void Subtract(IndvClusterInfo clusInfo)
        {
            if (this.IsEmptyClusterWithZeroPoints())
            {
                return;
            }
            numPoints -= clusInfo.numPoints;
            sumA1 -= clusInfo.sumA1;
            sumA2 -= clusInfo.sumA2;
            sumA1A1 -= clusInfo.sumA1A1;
            sumA1A2 -= clusInfo.sumA1A2;
            sumA2A2 -= clusInfo.sumA2A2;
            ntcSumA1 -= clusInfo.ntcSumA1;
            ntcSumA2 -= clusInfo.ntcSumA2;
            ntcSumA1A1 -= clusInfo.ntcSumA1A1;
            ntcSumA1A2 -= clusInfo.ntcSumA1A2;
            ntcSumA2A2 -= clusInfo.ntcSumA2A2;
        }
        /// <summary>
        /// Applies x' = s*x + t on each axis by transforming the moments: sum x' = s*sum x + n*t,
        /// and sum x'^2 = s^2*sum x^2 + 2*s*t*sum x + n*t^2. Example: points 1 and 3 with s=2, t=1
        /// become 3 and 7, and 4*10 + 2*2*1*4 + 2*1 = 58 = 9 + 49.
        /// </summary>
        public void Normalize(NormalizationInfo normInfo, bool alignNTCs)
        {
            if (this.IsEmptyClusterWithZeroPoints())
            {
                return;
            }
            // A zero reference would divide by zero, so the method returns and leaves the derived
            // values as they were.
            if (normInfo.dosemeterRef == 0)
            {
                return;
            }
            double scaleOnA1AxisRatio;
            double transOnA1AxisRatio;
            double scaleOnA2AxisRatio;
            double transOnA2AxisRatio;
            // Effective scale = scaleA1 * dosemeterA1 / dosemeterRef. For example, 1 * 2 / 4 =
            // 0.5. The offset is taken as transA1 unchanged.
            scaleOnA1AxisRatio = normInfo.scaleA1 * normInfo.dosemeterA1 / normInfo.dosemeterRef;
            transOnA1AxisRatio = normInfo.transA1;
            scaleOnA2AxisRatio = normInfo.scaleA2 * normInfo.dosemeterA2 / normInfo.dosemeterRef;
            transOnA2AxisRatio = normInfo.transA2;

            // Transforms the raw moments, or with alignNTCs the NTC moments. The results are kept
            // in the Norm fields so that AccumulativeNormalize can compose further transforms on
            // them.
            if (!alignNTCs)
            {
                sumA1A1Norm = sumA1A1 * scaleOnA1AxisRatio * scaleOnA1AxisRatio +
                        sumA1 * 2 * scaleOnA1AxisRatio * transOnA1AxisRatio +
                        numPoints * transOnA1AxisRatio * transOnA1AxisRatio;

                sumA2A2Norm = sumA2A2 * scaleOnA2AxisRatio * scaleOnA2AxisRatio +
                        sumA2 * 2 * scaleOnA2AxisRatio * transOnA2AxisRatio +
                        numPoints * transOnA2AxisRatio * transOnA2AxisRatio;

                // Cross term of (s1*x + t1)(s2*y + t2), summed over the points: s1*s2*sum xy +
                // s1*t2*sum x + t1*s2*sum y + n*t1*t2.
                sumA1A2Norm = sumA1A2 * scaleOnA1AxisRatio * scaleOnA2AxisRatio +
                        sumA1 * scaleOnA1AxisRatio * transOnA2AxisRatio +
                        sumA2 * transOnA1AxisRatio * scaleOnA2AxisRatio +
                        numPoints * transOnA1AxisRatio * transOnA2AxisRatio;


                sumA1Norm = sumA1 * scaleOnA1AxisRatio + numPoints * transOnA1AxisRatio;
                sumA2Norm = sumA2 * scaleOnA2AxisRatio + numPoints * transOnA2AxisRatio;
                this.Update(sumA1Norm, sumA2Norm, sumA1A1Norm, sumA2A2Norm, sumA1A2Norm);
                return;
            }

            sumA1A1Norm = ntcSumA1A1 * scaleOnA1AxisRatio * scaleOnA1AxisRatio +
                ntcSumA1 * 2 * scaleOnA1AxisRatio * transOnA1AxisRatio +
                numPoints * transOnA1AxisRatio * transOnA1AxisRatio;

            sumA2A2Norm = ntcSumA2A2 * scaleOnA2AxisRatio * scaleOnA2AxisRatio +
                    ntcSumA2 * 2 * scaleOnA2AxisRatio * transOnA2AxisRatio +
                    numPoints * transOnA2AxisRatio * transOnA2AxisRatio;

            sumA1A2Norm = ntcSumA1A2 * scaleOnA1AxisRatio * scaleOnA2AxisRatio +
                    ntcSumA1 * scaleOnA1AxisRatio * transOnA2AxisRatio +
                    ntcSumA2 * transOnA1AxisRatio * scaleOnA2AxisRatio +
                    numPoints * transOnA1AxisRatio * transOnA2AxisRatio;


            sumA1Norm = ntcSumA1 * scaleOnA1AxisRatio + numPoints * transOnA1AxisRatio;
            sumA2Norm = ntcSumA2 * scaleOnA2AxisRatio + numPoints * transOnA2AxisRatio;
            this.Update(sumA1Norm, sumA2Norm, sumA1A1Norm, sumA2A2Norm, sumA1A2Norm);
            return;
        }

        /// <summary>
        /// Applies the same affine transform to the previously normalized sums rather than the raw
        /// ones, so successive calls compose: x'' = s2*(s1*x + t1) + t2.
        /// </summary>
        public void AccumulativeNormalize(NormalizationInfo normInfo, bool alignNTCs)
        {
            if (this.IsEmptyClusterWithZeroPoints())
            {
                return;
            }
            // do nothing. don't raise exception
            if (normInfo.dosemeterRef == 0)
            {
                return;
            }

            // Holds the old second moments before they are overwritten below.
            double tempA1A1 = sumA1A1Norm; 
            double tempA2A2 = sumA2A2Norm;
            double tempA1A2 = sumA1A2Norm; 

            double scaleOnA1AxisRatio = normInfo.scaleA1 * normInfo.dosemeterA1 / normInfo.dosemeterRef;
            double transOnA1AxisRatio = normInfo.transA1;
            double scaleOnA2AxisRatio = normInfo.scaleA2 * normInfo.dosemeterA2 / normInfo.dosemeterRef;
            double transOnA2AxisRatio = normInfo.transA2;


            //  This is an accumulative normalization since the values of the temp vars are the old values
            sumA1A1Norm = tempA1A1 * scaleOnA1AxisRatio * scaleOnA1AxisRatio +
                            sumA1Norm * 2 * scaleOnA1AxisRatio * transOnA1AxisRatio +
                            numPoints * transOnA1AxisRatio * transOnA1AxisRatio;

            sumA2A2Norm = tempA2A2 * scaleOnA2AxisRatio * scaleOnA2AxisRatio +
                            sumA2Norm * 2 * scaleOnA2AxisRatio * transOnA2AxisRatio +
                            numPoints * transOnA2AxisRatio * transOnA2AxisRatio;

            sumA1A2Norm = tempA1A2 * scaleOnA1AxisRatio * scaleOnA2AxisRatio +
                            sumA1Norm * scaleOnA1AxisRatio * transOnA2AxisRatio +
                            sumA2Norm * transOnA1AxisRatio * scaleOnA2AxisRatio +
                            numPoints * transOnA1AxisRatio * transOnA2AxisRatio;


            // The first moments are updated only after the second moments, because the formulas
            // above need their old values. Moving these two lines earlier would change the
            // results.
            sumA1Norm = sumA1Norm * scaleOnA1AxisRatio + numPoints * transOnA1AxisRatio;
            sumA2Norm = sumA2Norm * scaleOnA2AxisRatio + numPoints * transOnA2AxisRatio;

            this.Update(sumA1Norm, sumA2Norm, sumA1A1Norm, sumA2A2Norm, sumA1A2Norm);
        }

        /// <summary>
        /// A translation only (scale 1) by the two offsets, written from the raw sums into the NTC
        /// sums. Each call overwrites the NTC sums instead of adding to them. The array needs at
        /// least two elements.
        /// </summary>
        public void AlignToMeanOfNTCs(double[] offsetsToMeanOfNTCs)
        {
            double scaleOnA1AxisRatio = 1;
            double transOnA1AxisRatio = offsetsToMeanOfNTCs[0];
            double scaleOnA2AxisRatio = 1;
            double transOnA2AxisRatio = offsetsToMeanOfNTCs[1];

            // For example, with offsets {2, 0} and points 1 and 3, ntcSumA1 = 4 + 2*2 = 8 = 3 + 5.
            ntcSumA1 = sumA1 * scaleOnA1AxisRatio + numPoints * transOnA1AxisRatio;
            ntcSumA2 = sumA2 * scaleOnA2AxisRatio + numPoints * transOnA2AxisRatio;

            ntcSumA1A1 = sumA1A1 * scaleOnA1AxisRatio * scaleOnA1AxisRatio +
                        sumA1 * 2 * scaleOnA1AxisRatio * transOnA1AxisRatio +
                        numPoints * transOnA1AxisRatio * transOnA1AxisRatio;

            ntcSumA2A2 = sumA2A2 * scaleOnA2AxisRatio * scaleOnA2AxisRatio +
                    sumA2 * 2 * scaleOnA2AxisRatio * transOnA2AxisRatio +
                    numPoints * transOnA2AxisRatio * transOnA2AxisRatio;

            ntcSumA1A2 = sumA1A2 * scaleOnA1AxisRatio * scaleOnA2AxisRatio +
                    sumA1 * scaleOnA1AxisRatio * transOnA2AxisRatio +
                    sumA2 * transOnA1AxisRatio * scaleOnA2AxisRatio +
                    numPoints * transOnA1AxisRatio * transOnA2AxisRatio;
        }

        #region Deserialize
        /// <summary>
        /// After deserialization the non-serialized arrays are null, so they are reallocated before
        /// Update writes into them. The NTC sums are at their zero default here, so the derived
        /// values are rebuilt from the raw sums only.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void InitNonSerializedData(System.Runtime.Serialization.StreamingContext sc)
        {
            center = new double[2];
            poolCovariance = new double[3];
            majorAxis = new double[2];
            minorAxis = new double[2];
            // if alignment was used: just set this to false as no allignment of NTCs can exist
            bool alignNTCs = false;
            Update(alignNTCs);
        }
        #endregion

    }

    /// <summary>
    /// Per-axis normalization inputs. The effective scale on an axis is scaleAx * dosemeterAx /
    /// dosemeterRef, and the offset is transAx. A zero dosemeterRef makes the normalization methods
    /// do nothing.
    /// </summary>
    [Serializable]
    public class NormalizationInfo
    {
        public double dosemeterA1;
        public double dosemeterA2;
        public double dosemeterRef;

        public double scaleA1;
        public double scaleA2;
        
        public double transA1;
        public double transA2;

        public NormalizationInfo()
        {
        }
    }
}
