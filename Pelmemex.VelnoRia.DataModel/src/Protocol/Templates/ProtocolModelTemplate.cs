using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	/// <summary>
	/// A template for protocol models. This is the base class for tracking XML input and output. 
	/// Note there can be multiple slices / segments added 
	/// </summary>
	[Serializable]
	public class ProtocolModelTemplate
    {
        [NonSerialized]
        private ProtocolSystemConfiguration systemConfiguration = null;

		/// <summary>
		/// Model name
		/// </summary>
		string strName;
		/// <summary>
		/// Protocol type
		/// </summary>
		[OptionalField]
		ProtocolTypeEnum protocolType;
		/// <summary>
		/// Protocol ramp rate type;
		/// </summary>
		[OptionalField]
		string protocolRampRateType = string.Empty;
		/// <summary>
		/// Description of the model
		/// </summary>
		string strDescription;
        /// <summary>
        /// Flag to indicate if the protocol needs to be constrained by the system; typically used on user protocols
        /// </summary>
		bool bConstrainedModel;
        /// <summary>
        /// Flag to indicate if the model should be compensated; used to indicate the protocol is linear in its execution
        /// </summary>
		bool bNeedCompensation;
        private string strFilePath = "";





		/// <summary>
		/// An array of available segments.
		/// </summary>
		ProtocolModelRampRate[]  arRampRates;
		/// <summary>
		/// An array of available segments.
		/// </summary>
		ArrayList arSegments = new ArrayList();

        /// <summary>
        /// Initialize the Object.
        /// </summary>
        public ProtocolModelTemplate()
        {
            InitializeSystemConfiguration();
        }

        /// <summary>
        /// Initialize this to a deep copy of source.
        /// </summary>
        /// <param name="source"></param>
        public ProtocolModelTemplate(ProtocolModelTemplate source)
        {
            Name = source.Name;
            ModelNeedsCompensation = source.ModelNeedsCompensation;
            ConstrainedModel = source.ConstrainedModel;
            ProtocolType = source.ProtocolType;
            Description = source.Description;
            ProtocolRampRateType = source.ProtocolRampRateType;

            if (source.RampRates != null)
            {
                arRampRates = new ProtocolModelRampRate[source.RampRates.Length];
                for (int i = 0; i < source.RampRates.Length; i++)
                {
                    arRampRates[i] = new ProtocolModelRampRate();
                    arRampRates[i].Name = source.arRampRates[i].Name;
                    arRampRates[i].Rate = source.arRampRates[i].Rate;
                    arRampRates[i].Slope = source.arRampRates[i].Slope;
                }
            }
            else
            {
                arRampRates = new ProtocolModelRampRate[0];
            }

            for (int i = 0; i < source.Segments.Count; i++)
            {
                ProtocolSegmentTemplate segment = source.Segments[i] as ProtocolSegmentTemplate;
                Segments.Add(new ProtocolSegmentTemplate(segment));
            }
            InitializeSystemConfiguration();
        }

        public ProtocolSystemConfiguration SystemConfiguration { get { return systemConfiguration; } }

        private void InitializeSystemConfiguration()
        {
            if (systemConfiguration != null)
            {
                systemConfiguration = null;
            }

            systemConfiguration = new ProtocolSystemConfiguration();
            try
            {
                systemConfiguration.LoadSystemConfiguration();
            }
            catch
            {
                systemConfiguration = null;
            }
        }

        public void LoadSystemConfigIfNeeded()
        {
            if (systemConfiguration == null)
            {
                InitializeSystemConfiguration();
            }
        }

        public bool AllRampRatesInRange()
        {
            if (systemConfiguration == null)
            {
                throw new Exception("System configuration information not available.");
            }

            foreach (ProtocolSegmentTemplate segment in Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    if (systemConfiguration.IsRampRateInRange(slice.RampRate) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void ClipRampRatesToRange()
        {
            if (systemConfiguration == null)
            {
                throw new Exception("System configuration information not available.");
            }

            foreach (ProtocolSegmentTemplate segment in Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    var clippedRampRate = systemConfiguration.GetClippedRampRate(slice.RampRate);
                    if (clippedRampRate != null)
                    {
                        slice.RampRate = clippedRampRate.StoredRampRate;
                        slice.ProtocolRampRateType = clippedRampRate.Name;
                    }
                }
            }

            SyncronizeRampRateText();
        }

        public void SyncronizeRampRateText()
        {
            if (systemConfiguration == null)
            {
                return;
            }

            foreach (ProtocolSegmentTemplate segment in Segments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    ProtocolSystemConfiguration.RampRateDefinition rampRateDefintion = systemConfiguration.GetRampRate(slice.RampRate);
                    if (rampRateDefintion != null)
                    {
                        slice.ProtocolRampRateType = rampRateDefintion.Name;
                    }

                    if (!string.IsNullOrEmpty(slice.ProtocolRampRateType))
                    {
                        segment.ProtocolRampRateType = slice.ProtocolRampRateType;
                    }
                }

                if (!string.IsNullOrEmpty(segment.ProtocolRampRateType))
                {
                    ProtocolRampRateType = segment.ProtocolRampRateType;
                }
            }
        }

		/// <summary>
		/// Check if the protocol contains Sampling Time Image Capture
		/// </summary>
		/// <returns></returns>
		public bool IsSmartTimeModel()
		{
			if (arSegments == null)
				return false;
			for (int i=0; i<arSegments.Count; i++)
			{
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    if (((ProtocolSliceTemplate)seg.Slices[j]).ImageCaptureMode == eCaptureMode.SMART_TIME)
                    {
                        return true;
                    }
                }
			}
			return false;
		}
		/// <summary>
		/// Check if protocol is a PCR cycle for Real time PCR:
		///   1. at least one segment has the cycle flag set.
		///   2. the flagged segment does not have image capture slices (used to update image capture duration).
		/// </summary>
		public bool IsForRealTimeQPCR()
		{
			if(arSegments == null)
				return false;
			for(int i=0; i<arSegments.Count; i++)
			{
				ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
				if(seg.PCRCycle && seg.Repeat > 1)
				{
					for(int j=0; j<seg.Slices.Count; j++)
					{
						ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
						if(slice.ImageCaptureMode == eCaptureMode.SMART_TIME
							|| slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
						{
							if(slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.All)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Check if the protocol contains Image Capture segment before the amplification.
		/// If so, the end-point reader will employ the 2-image strategy for high background, 
		/// assuming the 1st image has no signal.
		/// AMPLIFIED_DATA_COLLECTION_THRESHOLD = 10
		/// </summary>
		/// <returns></returns>
		public bool ContainAmplificationBeforeCapture()
		{
			if(arSegments == null)
				return false;
			for(int i=0; i<arSegments.Count; i++)
			{
				ProtocolSegmentTemplate tmpSegment = arSegments[i] as ProtocolSegmentTemplate;
				if(tmpSegment.Repeat > 10) //ImageCaptureSystem.AMPLIFIED_DATA_COLLECTION_THRESHOLD
					return true;
			}
			return false;
		}

		/// <summary>
		/// Check if the model contains image capture
		/// </summary>
		/// <returns></returns>
		public bool ContainImageCapture()
		{
			if (arSegments == null)
				return false;
			for (int i=0; i<arSegments.Count; i++)
			{
				ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
				for (int j=0; j<seg.Slices.Count; j++)
				{
					ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
					if(slice.ImageCaptureMode == eCaptureMode.SMART_TIME
						|| slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
						return true;
				}
			}
			return false;
		}

        public bool ContainsMultipleImageCaptures()
        {
            if (arSegments == null)
                return false;
            int captureCount = 0;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.CaptureImage)
                    {
                        if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                        {
                            captureCount += 1;
                        }
                        else
                        {
                            captureCount += seg.Repeat;
                        }
                    }

                    if (slice.TempIncrementEndSlice != null)
                        return true;
                    if (captureCount > 1)
                        return true;
                }
            }
            return false;
        }

        public bool IsMixedRampRate()
        {
            foreach (ProtocolSegmentTemplate segment in Segments)
            {
                if (segment.ProtocolRampRateType != ProtocolRampRateType)
                {
                    return true;
                }
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    if (slice.ProtocolRampRateType != ProtocolRampRateType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the protocol contains temperature ramp for Melting Curve
        /// </summary>
        /// <returns></returns>
        public bool IsMeltingProtocol()
        {
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    if (((ProtocolSliceTemplate)seg.Slices[j]).TempIncrementEndSlice != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsValidPCRAndMCAProtocol()
        {
            //first pass, count the number of PCR Cycle segments
            if (arSegments == null)
                return false;
            int pcrCycleSegmentCount = 0;
            int pcrLastSegmentIndex = -1;
            int pcrCaptureCount = 0;
            
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                bool isPcrSegment = false;
                if (seg.PCRCycle && seg.Repeat > 1)
                {
                    for (int j = 0; j < seg.Slices.Count; j++)
                    {
                        ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                        if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                            || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                        {
                            if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.All)
                            {
                                isPcrSegment = true;
                                pcrCaptureCount += seg.Repeat;
                            }
                        }
                    }
                }
                if (isPcrSegment)
                {
                    pcrCycleSegmentCount += 1;
                    pcrLastSegmentIndex = i;
                }
            }

            if (pcrCaptureCount <= 1)
            {
                return false;
            }

            int mcSegmentCount = 0;
            int mcSegmentIndex = -1;

            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                bool isMcSegment = false;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    if (((ProtocolSliceTemplate)seg.Slices[j]).TempIncrementEndSlice != null)
                    {
                        isMcSegment = true;
                    }
                }

                if (isMcSegment)
                {
                    mcSegmentCount += 1;
                    mcSegmentIndex = i;
                }
            }

            if (mcSegmentCount != 1)
            {
                return false;
            }

            return mcSegmentIndex > pcrLastSegmentIndex;
        }

        public bool IsEndPointRead()
        {
            if (arSegments == null)
                return false;
            if (arSegments.Count == 1)
            {
                ProtocolSegmentTemplate segmentTemplate = arSegments[0] as ProtocolSegmentTemplate;
                if (segmentTemplate.Slices != null)
                    if (segmentTemplate.Slices.Count == 1)
                        return ContainImageCapture();
            }
            return false;
        }

        /// <summary>
        /// Count the number of image sets user loaded. each image set means one round of imaging for all captured slides
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfImageSets()
        {
            if (arSegments == null)
                return 0;
            int nCapture = 0;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.TempIncrementEndSlice != null)
                    {
                        nCapture += slice.GetTemperatureRampStepCount();
                    }
                    else
                    {
                        if (slice.CaptureImage)
                        {
                            if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                            {
                                nCapture += 1;
                            }
                            else
                            {
                                nCapture += seg.Repeat;
                            }
                        }
                    }
                }
            }
            return nCapture;
        }

        /// <summary>
        /// Get minimal, maximal temperature and increment steps to be captured during melting curve
        /// </summary>
        /// <param name="dMax"></param>
        /// <param name="dMin"></param>
        /// <param name="dInc"></param>
        /// <returns></returns>
        public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
        {
            dMin = 0.0;
            dInc = 0.0;
            dMax = 0.0;
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = seg.Slices[j] as ProtocolSliceTemplate;
                    if (slice.TempIncrementEndSlice != null)
                    {
                        dMin = slice.Temperature;
                        dInc = slice.TemperatureIncrement;
                        dMax = slice.TempIncrementEndSlice.Temperature;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check the protocol including image capture segment (with idle or thermalMix) but not the PCR segment
        /// </summary>
        /// <returns></returns>
        public bool ContainImageCaptureInNonPCRSegment()
        {
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                        || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                    {
                        if (!seg.PCRCycle)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check the protocol including multiple image capture segment in one segment
        /// </summary>
        /// <returns></returns>
        public bool ContainMultipleImageCaptureInOneSegment()
        {
            if (arSegments == null)
                return false;
            //1st pass: if some segment has more than 1 capture
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                int nImageCapture = 0;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                        || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                        nImageCapture += 1;
                }
                if (nImageCapture > 1)
                    return true;
            }
            return false;
        }


        public double GetLastThermalMixTemperature()
        {
            double dLastTemperature = -1;
            if (arSegments.Count > 0)
            {
                ProtocolSegmentTemplate tmpSegment = arSegments[0] as ProtocolSegmentTemplate;
                if (tmpSegment.Name.ToUpper() == "THERMAL MIX")
                {
                    dLastTemperature = ((ProtocolSliceTemplate)tmpSegment.Slices[tmpSegment.Slices.Count - 1]).Temperature;
                }
            }
            return dLastTemperature;
        }

        /// <summary>
        /// Check if the thermal mix segment contains image capture
        /// </summary>
        /// <returns></returns>
        public bool ContainImageCaptureInThermalMix()
        {
            if (arSegments == null)
                return false;
            //only check the thermal mix segment
            if (arSegments.Count > 0)
            {
                ProtocolSegmentTemplate tmpSegment = arSegments[0] as ProtocolSegmentTemplate;
                if (tmpSegment.Name.ToUpper() == "THERMAL MIX")
                {
                    for (int j = 0; j < tmpSegment.Slices.Count; j++)
                    {
                        ProtocolSliceTemplate slice = (ProtocolSliceTemplate)tmpSegment.Slices[j];
                        if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                            || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                            return true;
                    }
                }
            }
            return false;
        }

        public void UpdateNonConstrainProtocolPCRCycle()
        {
            if (arSegments == null) return;
            for (int i = 0; i < arSegments.Count; i++)
            {
                
                ProtocolSegmentTemplate seg = arSegments[i] as ProtocolSegmentTemplate;
                bool newPcrCycle = false;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                        || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                        newPcrCycle = true;
                }
                seg.PCRCycle = newPcrCycle;
            }
        }

        /// <summary>
        /// Translate a Sampling Time Model to Expert Time Model for Real-Time PCR
        /// </summary>
        /// <returns></returns>
        public ProtocolModelTemplate GetExpertTimeModel(double imageCaptureTimeFirst, double imageCaptureTimeRemaining)
		{
			if(!IsSmartTimeModel())
				return this;
			ProtocolModelTemplate expertModel = new ProtocolModelTemplate(this);
			int nCaptureImage = 0;
			for(int i=0; i<arSegments.Count; i++)
			{  
                ProtocolSegmentTemplate seg = expertModel.Segments[i] as ProtocolSegmentTemplate;
                for (int j = 0; j < seg.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)seg.Slices[j];
                    if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME)
                    {
                        double oriDuration = slice.Duration;
                        if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                        {
                            //original segment duration, last image capture duration;
                            if (nCaptureImage == 0)
                            {
                                slice.LastSliceDuration = (int)(slice.Duration - imageCaptureTimeFirst + 0.5);
                            }
                            else
                            {
                                slice.LastSliceDuration = (int)(slice.Duration - imageCaptureTimeRemaining + 0.5);
                            }
                            if (seg.Repeat > 1)      //original segment duration, multiple cycles
                            {
                                slice.FirstSliceDuration = (int)(oriDuration);
                                slice.Duration = (int)(oriDuration);
                            }
                            else                    //the same segment
                            {
                                slice.FirstSliceDuration = (int)(slice.LastSliceDuration);
                                slice.Duration = (int)(slice.LastSliceDuration);
                            }
                        }
                        else
                        {
                            //original segment duration, first image capture duration.
                            if (nCaptureImage == 0)
                            {
                                slice.FirstSliceDuration = (int)(slice.Duration - imageCaptureTimeFirst + 0.5);
                            }
                            else
                            {
                                slice.FirstSliceDuration = (int)(slice.Duration - imageCaptureTimeRemaining + 0.5);
                            }

                            if (seg.Repeat > 1)  //original segment duration in the first cycle, reduced duration in the rest cycles
                            {
                                slice.LastSliceDuration = (int)(slice.Duration - imageCaptureTimeRemaining + 0.5);
                                slice.Duration = (int)(slice.Duration - imageCaptureTimeRemaining + 0.5);
                            }
                            else//the same segment 
                            {
                                slice.LastSliceDuration = (int)(slice.FirstSliceDuration);
                                slice.Duration = (int)(slice.FirstSliceDuration);
                            }
                        }

                        if (slice.Duration < 1)
                        {
                            slice.Duration = 1;
                        }
                        if (slice.FirstSliceDuration < 1)
                        {
                            slice.FirstSliceDuration = 1;
                        }
                        if (slice.LastSliceDuration < 1)
                        {
                            slice.LastSliceDuration = 1;
                        }
                        slice.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
                    }
                    if (slice.CaptureImage)
                    {
                        nCaptureImage += 1;
                    }
                }
			}

			return expertModel;
		}

        /// <summary>
        /// Get Estimated all protocol time (unit is second)
        /// </summary>
        /// <returns></returns>
        public double GetEstimatedProtocolTime()
        {
            double dTime = 0;
            ProtocolSliceTemplate sliceLast = null;
            for (int i = 0; i < arSegments.Count; i++)
            {   //count segment
                ProtocolSegmentTemplate segment = arSegments[i] as ProtocolSegmentTemplate;
                for (int r = 0; r < segment.Repeat; r++)
                {   //count cycles
                    for (int j = 0; j < segment.Slices.Count; j++)
                    {   //count slice
                        ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                        dTime += slice.Duration;

                        if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                        {
                            dTime += 10;
                        }
                        if (sliceLast != null)
                        {
                            double delta = slice.Temperature - sliceLast.Temperature;

                            if (delta > 0)
                            {
                                dTime += delta / 2.5;
                            }
                            else
                            {
                                dTime += (-delta) / 1.5;
                            }
                        }
                        sliceLast = slice;
                    }
                }
            }
            return dTime;
        }
        public double GetEstimatedProtocolTime(int startSegmentIndex, int startRepeatIndex, int startSliceIndex)
        {
            double dTime = 0;
            ProtocolSliceTemplate sliceLast = null;
            for (int i = 0; i < arSegments.Count; i++)
            {   //count segment
                ProtocolSegmentTemplate segment = arSegments[i] as ProtocolSegmentTemplate;
                for (int r = 0; r < segment.Repeat; r++)
                {   //count cycles
                    for (int j = 0; j < segment.Slices.Count; j++)
                    {
                        if (i > startSegmentIndex || (i == startSegmentIndex && (r > startRepeatIndex || (r == startRepeatIndex && j >= startSliceIndex))))
                        {
                            ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                            dTime += slice.Duration;

                            if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                            {
                                dTime += 10;
                            }
                            if (sliceLast != null)
                            {
                                double delta = slice.Temperature - sliceLast.Temperature;

                                if (delta > 0)
                                {
                                    dTime += delta / 2.5;
                                }
                                else
                                {
                                    dTime += (-delta) / 1.5;
                                }
                            }
                            sliceLast = slice;
                        }
                    }
                }
            }
            return dTime;
        }
        public double GetEstimatedProtocolRemainingTime(int startingPCRIndex, TimeSpan timeOneCycle)
        {
            double dTime = 0;
            ProtocolSliceTemplate sliceLast = null;
            bool bFoundPCR = false;
            for (int i = 0; i < arSegments.Count; i++)
            {   //count segment
                ProtocolSegmentTemplate segment = arSegments[i] as ProtocolSegmentTemplate;
                if (bFoundPCR)
                {
                    for (int r = 0; r < segment.Repeat; r++)
                    {   //count cycles
                        for (int j = 0; j < segment.Slices.Count; j++)
                        {   //count slice
                            ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                            dTime += slice.Duration;

                            if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                            {
                                dTime += 10;
                            }
                            if (sliceLast != null)
                            {
                                double delta = slice.Temperature - sliceLast.Temperature;

                                if (delta > 0)
                                {
                                    dTime += delta / 2.5;
                                }
                                else
                                {
                                    dTime += (-delta) / 1.5;
                                }
                            }
                            sliceLast = slice;
                        }
                    }
                }
                else if (segment.PCRCycle)
                {
                    dTime += (segment.Repeat - startingPCRIndex) * timeOneCycle.TotalSeconds;
                    bFoundPCR = true;
                    sliceLast = (ProtocolSliceTemplate)segment.Slices[segment.Slices.Count - 1];
                }
            }
            return dTime;
        }

        /// <summary>
        /// Get minimal scan temperature. 
        /// </summary>
        public double GetMinCaptureImageTemperature()
        {
            double dTemperature = 20;
            if (arSegments == null)
            {
                return dTemperature;
            }
            dTemperature = 100;

            bool bFoundCapture = false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i] as ProtocolSegmentTemplate;
                if (segment == null)
                    continue;
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = segment.Slices[j] as ProtocolSliceTemplate;
                    if (slice == null)
                        continue;
                    if (!slice.CaptureImage)
                        continue;

                    if (slice.Temperature < dTemperature)
                    {
                        dTemperature = slice.Temperature;
                        bFoundCapture = true;
                    }
                }
            }
            if (!bFoundCapture)
            {
                dTemperature = 20;
            }

            return dTemperature;
        }
		/// <summary>
		/// Model name
		/// </summary>
		public string Name 
		{
			get
			{
				return strName;
			}
			set
			{
				strName = value;
			}
		}
		/// The protocol type
		public ProtocolTypeEnum ProtocolType
		{
			get
			{
				return protocolType;
			}
			set
			{
				protocolType = value;
			}
		}
		/// The protocol ramp rate type
		public string ProtocolRampRateType
		{
			get
			{
				return protocolRampRateType;
			}
			set
			{
				protocolRampRateType = value;
			}
		}
		/// <summary>
		/// Description of the model
		/// </summary>
		public string Description
		{
			get
			{
				return strDescription;
			}
			set
			{
				strDescription = value;
			}
		}
		/// <summary>
		/// Flag to indicate if the model is tied to the Pelmemex instrument.
		/// </summary>
		public bool ConstrainedModel 
		{
			get
			{
				return bConstrainedModel;
			}
			set
			{
				bConstrainedModel = value;
			}
		}
		/// <summary>
		/// Suggested for the user.
		/// </summary>
		public bool ModelNeedsCompensation
		{
			get
			{
				return bNeedCompensation;
			}
			set
			{
				bNeedCompensation = value;
			}
		}
		/// <summary>
		/// An array of the protocol's segments.
		/// </summary>
		[XmlArrayItem(typeof(ProtocolSegmentTemplate))]
		public ArrayList Segments
		{
			get
			{
				return arSegments;
			}
		}
		/// <summary>
		/// An array of the protocol's ramp rates.
		/// </summary>
		[XmlArrayItem(typeof(ProtocolModelRampRate))]
		public ProtocolModelRampRate[] RampRates
		{
			get
			{
				return arRampRates;
			}
			set
			{
				arRampRates = value;
			}
		}

		public bool CalculateRampRate(ProtocolSliceTemplate slice, ref float rampRate)
		{
			if(slice == null)
			{
				return false;
			}
			
			double val = 0.0F;
			if (GetRampTimeApproximation(slice.RampRate, ref val) == true)
			{
				rampRate = (float)val;
				return true;
			}
			return false;
		}

        /// <summary>
        /// Given a Ramp Rate, calculate the time from a lookup table (using linear interpolation or the table appr.)
        /// </summary>
        /// <param name="RampRate"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool GetRampTimeApproximation(int RampRate, ref double time)
		{
            if (arRampRates == null)
            {
                return false;
            }
            if (arRampRates.Length < 1)
			{
				return false;
			}

			double[] Rates = new double[arRampRates.Length];
			double[] Slopes = new double[arRampRates.Length];
			for(int i = 0; i < arRampRates.Length; i++)
			{
				Rates[i] = arRampRates[i].Rate;
				Slopes[i] = arRampRates[i].Slope;
			}

            return Utilities.GetApproximationAtX(Rates, Slopes, arRampRates.Length, eApproximationMethod.TABLE, eApproximationMethod.LINEAR_INTERPOLATION, RampRate, ref time);
		}

		public void CopyRampRates(ProtocolModelRampRate[] arCopyRates)
		{
			arRampRates = new ProtocolModelRampRate[arCopyRates.Length];
			for (int i = 0; i < arCopyRates.Length; i++)
			{
				arRampRates[i] = new ProtocolModelRampRate();
				arRampRates[i].Name = arCopyRates[i].Name;
				arRampRates[i].Rate = arCopyRates[i].Rate;
				arRampRates[i].Slope = arCopyRates[i].Slope;
			}
		}
		
		/// <summary>
		/// Deletes the specified segment.
		/// </summary>
		/// <param name="segment">The segment to be deleted.</param>
		/// <returns>True if the segment was deleted, false otherwise.</returns>
		public bool DeleteSegment(ProtocolSegmentTemplate segment)
		{
			for (int i = 0; i < arSegments.Count; i++)
			{
				if ((ProtocolSegmentTemplate)arSegments[i] == segment)
				{
					arSegments.RemoveAt(i);
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Path of the file the protocol was saved to or read from.
		/// </summary>
		public string FilePath
		{
			get{return strFilePath;}
			set{strFilePath = value;}
		}

		/// <summary>
		/// Returns the model name.
		/// </summary>
		public override string ToString()
		{
			return strName;
		}

        /// <summary>
        /// Saves the protocol to the specified XML file.
        /// </summary>
        /// <param name="strXMLFile">The filename where to save the protocol.</param>
        /// <returns></returns>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                UpdateNonConstrainProtocolPCRCycle();

                strFilePath = strXMLFile; // Keep some record of this in the protocol overal

                using (TextWriter textWriter = new StreamWriter(strXMLFile))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));
                    serializer.Serialize(textWriter, this);
                }
            }
            catch (Exception except)
            {
                MessageBox.Show(except.Message, "File Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        public static ProtocolModelTemplate ReadFromStream(Stream f)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));

            ProtocolModelTemplate newModel = (ProtocolModelTemplate)(serializer.Deserialize(f));
            newModel.SyncronizeRampRateText();

            return newModel;
        }

        /// <summary>
        /// Reads the protocol from the specified XML file name.
        /// </summary>
        /// <param name="strXMLFile">The file name</param>
        /// <returns></returns>
        public static ProtocolModelTemplate ReadFromFile(string strXMLFile)
		{
			ProtocolModelTemplate newModel = null;

			try
			{
				using (FileStream f = new FileStream(strXMLFile, FileMode.Open, FileAccess.Read))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));
					
					newModel = (ProtocolModelTemplate)(serializer.Deserialize(f));
	                newModel.SyncronizeRampRateText();

	                newModel.FilePath = strXMLFile;
				}
			}
			catch
			{
				newModel = null;
			}

			return newModel;
		}
		/// <summary>
		/// Parses the protocol model from a Pelmemex XML file using the built-in XML parser.
		/// </summary>
		/// <param name="XmlParser">The XML parser object to be used.</param>
		/// <param name="name">The tag where the XML parser will attempt to find the protocol information.</param>
		/// <returns>True if the function completed successfully, false otherwise.</returns>
		public bool ParseModel (CXMLParser XmlParser, string name)
		{
			bool bRval = true;
			
			// Make sure the tag we are looking for exists
			// and move into its object model.
			if (XmlParser.StepIntoChild(name) == false)
				return false;

			if (XmlParser.GetAttributeValue(XMLAtrrib.ModelName.ToString(), ref strName) == false)
				bRval = false;
			if (XmlParser.GetAttributeValue(XMLAtrrib.bConstrainedModel.ToString(), ref bConstrainedModel) == false)
				bRval = false;
			if (XmlParser.GetAttributeValue(XMLAtrrib.bNeedCompensation.ToString(), ref bNeedCompensation) == false)
				bRval = false;

			int iSegments = 0;
			XmlParser.GetAttributeValue(XMLAtrrib.NumberOfSegments.ToString(), ref iSegments);
			XmlParser.GetAttributeValue(XMLAtrrib.Description.ToString(), ref strDescription);

			string strProtocolType = "";
			XmlParser.GetAttributeValue(XMLAtrrib.ProtocolType.ToString(), ref strProtocolType);
			try
			{
				this.protocolType = (ProtocolTypeEnum)Enum.Parse(typeof(ProtocolTypeEnum), strProtocolType, true);
			}
			catch
			{
				this.protocolType = ProtocolTypeEnum.PCR;
			}

			for (int i = 0; i < iSegments; i++)
			{
				string strSegment = XMLAtrrib.Segment.ToString() + (i + 1).ToString();
				ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate();
				if (newSegment.ParseSegment(XmlParser, strSegment) == true)
					arSegments.Add(newSegment);
			}

			XmlParser.StepOut();

			return bRval;
		}

		/// <summary>
		/// Protocol type enumeration. Valid values are PCR and MeltingCurve
		/// </summary>
		public enum ProtocolTypeEnum {
			PCR,
			MeltingCurve
		};

		/// <summary>
		/// Enumeration to accurately place a protocol template segment during the creation / editing process.
		/// </summary>
		public enum AddSegmentType
		{
			Before,
			After,
			First
		}

        /// <summary>
        /// Adds the supplied ProtocolSegment based on the supplied enum value.
        /// </summary>
        /// <param name="anchorSeg">Segment to use as an anchor when positioning the new segment</param>
        /// <param name="add">The determined position of the segment (Before, After, First)</param>
        /// <param name="seg">The segment to be added.</param>
        /// <returns>True if possible, false otherwise.</returns>
        public bool AddSegment(ProtocolSegmentTemplate anchorSeg, AddSegmentType add, ProtocolSegmentTemplate seg)
        {
            bool bOk = false;
            if (anchorSeg == null)
            {
                arSegments.Add(seg);
                bOk = true;
            }
            else
            {
                for (int i = 0; i < arSegments.Count; i++)
                {
                    if ((ProtocolSegmentTemplate)arSegments[i] == anchorSeg)
                    {
                        if (add == AddSegmentType.Before)
                            arSegments.Insert(i, seg);
                        else
                            arSegments.Insert(i + 1, seg);

                        bOk = true;
                        break;
                    }
                }
            }

            return bOk;
        }

		/// <summary>
		/// Adds a segment to the protocol.
		/// </summary>
		/// <param name="anchorSeg">The segment where the new segment will be added to that segment's position.</param>
		/// <param name="add">Determines where the position of the anchor will be, before, after, or first in the list.</param>
		/// <param name="strName">The name of the new segment.</param>
		/// <returns>True if able to add the slice, false otherwise.</returns>
		public bool AddSegment(ProtocolSegmentTemplate anchorSeg, AddSegmentType add, string strName)
		{
			// Create the new sement template to be placed into the list.
			ProtocolSegmentTemplate seg = new ProtocolSegmentTemplate();
			seg.Name = strName;
			
			// Create a basic slice to be placed into the ew segment (at least one 
			// slice is required to be in each segment).
			ProtocolSliceTemplate sliceTemplate = new ProtocolSliceTemplate();
			sliceTemplate.Name = (strName + "1");
			
			seg.Slices.Add(sliceTemplate); // Add the basic slice template to the segment
			
			// Add the new segment to the model
			return AddSegment(anchorSeg, add, seg);
		}

		/// <summary>
		/// Deletes the specified slice without removing the segment.
		/// </summary>
		/// <param name="slice">The slice to delete.</param>
		/// <returns>True if able to delete the slice, false otherwise.</returns>
		public bool DeleteSlice(ProtocolSliceTemplate slice)
		{
			for (int i = 0; i < arSegments.Count; i++)
			{
				if (((ProtocolSegmentTemplate)arSegments[i]).DeleteSlice(slice) == true)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// The different XML attributes.
		/// </summary>
		public enum XMLAtrrib
		{
			ModelName,
			NumberOfSegments,
			bConstrainedModel,
			bNeedCompensation,
			Segment,
			Description,
			ProtocolType
		};
	}
}
