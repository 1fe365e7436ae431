/*
 * Holds the settings of one protocol slice (a target temperature with its upper and lower bounds,
 * a hold duration with its bounds, a ramp rate and an image capture mode) and fills them from an
 * XML element through CXMLParser. ParseSlice steps into the named child and reads the attributes
 * named after the XMLAtrrib members. It then derives the legacy CaptureImage flag from
 * ImageCaptureMode, and it may recurse into a nested end slice that bounds a temperature increment
 * ramp. The copy constructor copies the same settings and clones that end slice.
 * GetTemperatureRampStepCount combines the start and end temperatures with the increment to count
 * the ramp steps.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;
using System.Xml;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    [Serializable()]
    public class ProtocolSliceTemplate
    {
        #region XMLDefs
        /// <summary>
        /// Members are turned into XML names with ToString(), so renaming one changes the names
        /// ParseSlice looks for. TemperatureIncrement and EndTemperature name child elements rather
        /// than attributes.
        /// </summary>
        public enum XMLAtrrib
        {
            Name,
            CompensationID,
            bWaitToReachTargetTemperature,
            dTemperature,
            dUpperTemperature,
            dLowerTemperature,
            nDuration,
            nUpperDuration,
            nLowerDuration,
            nRampRate,
            ImageCaptureMode,    //new: stead of  bCaptureImage,
            bCaptureImage,       //kept for legacy reason
            CaptureImageType,
            TemperatureIncrement,
            dTemperatureIncrement,
            dUpperTemperatureIncrement,
            dLowerTemperatureIncrement,
            EndTemperature,
        }
        #endregion
        #region fields
        private String strName;
        private string strCompensationID;
        /// <summary>
        /// These initializers are the values a slice made with the parameterless constructor starts
        /// with: temperature 50.0 within bounds 20 to 100, duration 50 within 1 to 1000, and ramp
        /// rate 10.
        /// </summary>
        private double dTemperature = 50.0;
        private bool bWaitToReachTemp;
        private double dUpperTemp = 100;
        private double dLowerTemp = 20;
        /// <summary>
        /// The first and last slice durations both use -1 as their unset value and are kept out of
        /// binary and XML serialization, yet the copy constructor still carries them over.
        /// </summary>
        [System.NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        private int nFirstSliceDuration = -1; // first slice, used by experiment interface. Stored in the protocol is the protocol template section.
        [System.NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        private int nLastSliceDuration = -1; // last slice, used by experiment interface. Stored in the protocol is the protocol template section.
        private int nDuration = 50;
        private int nUpperDuration = 1000;
        private int nLowerDuration = 1;
        private int nRampRate = 10;
        private ProtocolSliceTemplate.CaptureImageInterval typeCaptureImage;

        private int nPCRCycleIndex = -1;  //cycle considered a pcr cycle if this is >=0

        // new replace of bCaptureImage.  for MEM version 2 and above, we need this
        private eCaptureMode eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
        /// <summary>
        /// ParseSlice keeps this flag in step with eImageCaptureMode, setting it true exactly when
        /// the mode is not CAPTURE_MODE_NONE. The property setters do not couple the two, so code
        /// that sets one through a property must set the other itself.
        /// </summary>
        private bool bCaptureImage;

        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        public ProtocolLocation ProtocolLocation; // optional, to help linking errors back to user input

        /// <summary>
        /// OptionalField lets binary deserialization accept data written before these fields
        /// existed. Field initializers do not run during that deserialization, so such data leaves
        /// the increments at 0 and the end slice null.
        /// </summary>
        [OptionalField()]
        private double dTemperatureIncrement = 1.0;
        [OptionalField()]
        private double dUpperTemperatureIncrement = 5.0;
        [OptionalField()]
        private double dLowerTemperatureIncrement = 0.5;
        /// <summary>
        /// Slice holding the end temperature of an increment ramp. Null means the slice has no
        /// ramp, which GetTemperatureRampStepCount reports as zero steps.
        /// </summary>
        [OptionalField()]
        private ProtocolSliceTemplate tempIncrementEndSlice;
        #endregion

        #region publicEnums
        /// <summary>
        /// All has the same value as EndOfSlice, so parsing "All" yields EndOfSlice.
        /// </summary>
        public enum CaptureImageInterval
        {
            EndOfSlice,
            EndOfSegment,
            imageEveryN,
            All = EndOfSlice
        }
        #endregion

        #region methods
        public override string ToString()
        {
            return strName;
        }

        public ProtocolSliceTemplate()
        {
        }
        /// <summary>
        /// Copies each setting through its property, including the non-serialized first and last
        /// slice durations. The end slice is cloned recursively, so the copy shares no end slice
        /// with the source. ProtocolLocation is not copied and stays null.
        /// </summary>
        public ProtocolSliceTemplate(ProtocolSliceTemplate slice)
        {
            this.Name = slice.Name;
            this.CompensationID = slice.CompensationID;
            this.Temperature = slice.Temperature;
            this.WaitToReachTemp = slice.WaitToReachTemp;
            this.UpperTemp = slice.UpperTemp;
            this.LowerTemp = slice.LowerTemp;
            this.Duration = slice.Duration;
            this.LastSliceDuration = slice.LastSliceDuration;
            this.FirstSliceDuration = slice.FirstSliceDuration;
            this.UpperDuration = slice.UpperDuration;
            this.LowerDuration = slice.LowerDuration;
            this.RampRate = slice.RampRate;
            this.ProtocolRampRateType = slice.ProtocolRampRateType;
            this.PCRCycleIndex = slice.PCRCycleIndex;
            this.CaptureImage = slice.CaptureImage;
            this.ImageCaptureMode = slice.ImageCaptureMode;
            this.CaptureImageType = slice.CaptureImageType;
            this.TemperatureIncrement = slice.TemperatureIncrement;
            this.UpperTemperatureIncrement = slice.UpperTemperatureIncrement;
            this.LowerTemperatureIncrement = slice.LowerTemperatureIncrement;
            if (slice.TempIncrementEndSlice != null)
            {
                this.TempIncrementEndSlice = new ProtocolSliceTemplate(slice.TempIncrementEndSlice);
            }
        }
        #endregion

        #region accessors
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }

        public string CompensationID
        {
            get { return strCompensationID; }
            set { strCompensationID = value; }
        }

        public double Temperature
        {
            get { return dTemperature; }
            set
            {
                this.dTemperature = value;
            }
        }

        public bool WaitToReachTemp
        {
            get { return bWaitToReachTemp; }
            set { bWaitToReachTemp = value; }
        }

        public double UpperTemp
        {
            get { return dUpperTemp; }
            set
            {
                this.dUpperTemp = value;
            }
        }

        public double LowerTemp
        {
            get { return dLowerTemp; }
            set
            {
                this.dLowerTemp = value;
            }
        }

        public int FirstSliceDuration
        {
            get { return nFirstSliceDuration; }
            set
            {
                nFirstSliceDuration = value;
            }
        }

        public int LastSliceDuration
        {
            get { return nLastSliceDuration; }
            set
            {
                nLastSliceDuration = value;
            }
        }

        public int Duration
        {
            get { return nDuration; }
            set
            {
                this.nDuration = value;
            }
        }
        public int UpperDuration
        {
            get { return nUpperDuration; }
            set
            {
                this.nUpperDuration = value;
            }
        }
        public int LowerDuration
        {
            get { return nLowerDuration; }
            set
            {
                this.nLowerDuration = value;
            }
        }

        public int RampRate
        {
            get { return nRampRate; }
            set
            {
                this.nRampRate = value;
            }
        }

        public bool CaptureImage
        {
            get { return bCaptureImage; }
            set { bCaptureImage = value; }
        }
        public int PCRCycleIndex  // this cycle is a PCR cycle if it is >= 0
        {
            get { return nPCRCycleIndex; }
            set { nPCRCycleIndex = value; }
        }
        public CaptureImageInterval CaptureImageType
        {
            get { return typeCaptureImage; }
            set
            {
                typeCaptureImage = value;
            }
        }

        //upgrade to version 2 and above, image capture mode is given by this.
        // while for version 1.0, it was given by, bCaptureImage and typeCaptureImage
        public eCaptureMode ImageCaptureMode 
        {
            get { return eImageCaptureMode; }
            set
            {
                eImageCaptureMode = value;
            }
        }

        public double TemperatureIncrement
        {
            get
            {
                return dTemperatureIncrement;
            }
            set
            {
                dTemperatureIncrement = value;
            }
        }
        public double UpperTemperatureIncrement
        {
            get
            {
                return dUpperTemperatureIncrement;
            }
            set
            {
                dUpperTemperatureIncrement = value;
            }
        }
        public double LowerTemperatureIncrement
        {
            get
            {
                return dLowerTemperatureIncrement;
            }
            set
            {
                dLowerTemperatureIncrement = value;
            }
        }
        public ProtocolSliceTemplate TempIncrementEndSlice
        {
            get { return tempIncrementEndSlice; }
            set
            {
                tempIncrementEndSlice = value;
            }
        }

        /// <summary>
        /// A protocol ramp rate of "Maximun" , "Defalut", or a numeric value like "1".
        /// </summary>
        [OptionalField()]
        string protocolRampRateType = String.Empty;
        public string ProtocolRampRateType
        {
            get { return protocolRampRateType; }
            set { protocolRampRateType = value; }
        }



        #endregion

        /// <summary>
        /// Calculate the total duration for a slice due to TemperatureIncrement settings.
        /// </summary>
        /// <returns></returns>
        public int GetTotalDuration()
        {
            return this.Duration;
        }

        /// <summary>
        /// Gets the count of steps from start temperature to the end temperature. 
        /// </summary>
        /// <returns></returns>
        public int GetTemperatureRampStepCount()
        {
            // Returns 0 when there is no end slice. Otherwise the temperature span divided by the
            // increment is rounded with Math.Round's default to-even rule, and one is added so
            // both end points count. For example, start 60, end 95 and increment 5 give 35/5 = 7,
            // so 8 steps; start 95, end 60 and increment 5 give -7 + 1 = -6.
            if (this.TempIncrementEndSlice == null) return 0;
            // calculate total steps
            return (int)Math.Round((double)(this.TempIncrementEndSlice.Temperature - this.Temperature) / this.TemperatureIncrement, 0) + 1;
        }

        /// <summary>
        /// Reads the child element called name, under the parser's current node, into this slice.
        /// Returns false if that element is missing or any required attribute fails to read; fields
        /// read before the failure stay set even when false is returned.
        /// </summary>
        public bool ParseSlice(CXMLParser XmlParser, String name)
        {
            // A failed required attribute clears this flag but does not stop parsing, so every
            // remaining attribute is still read before the whole slice is reported invalid.
            bool bValidXML = true;
            // Returns without a StepOut because nothing was entered. A nested call on the end
            // slice relies on this to keep the parser's steps in and out paired.
            if (!XmlParser.StepIntoChild(name))
                return false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.Name.ToString(), ref this.strName))
                bValidXML = false;

            // CompensationID is optional, so a missing one does not make the slice invalid.
            XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.CompensationID.ToString(), ref this.strCompensationID);
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dTemperature.ToString(), ref this.dTemperature))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.bWaitToReachTargetTemperature.ToString(), ref this.bWaitToReachTemp))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dUpperTemperature.ToString(), ref this.dUpperTemp))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dLowerTemperature.ToString(), ref this.dLowerTemp))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.nDuration.ToString(), ref this.nDuration))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.nUpperDuration.ToString(), ref this.nUpperDuration))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.nLowerDuration.ToString(), ref this.nLowerDuration))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.nRampRate.ToString(), ref this.nRampRate))
                bValidXML = false;

            // The legacy bCaptureImage attribute is read here, but its value is replaced further
            // down by the flag derived from ImageCaptureMode, so it no longer affects the result.
            bCaptureImage = false; // initial value
            XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.bCaptureImage.ToString(), ref this.bCaptureImage);// for legacy
            string anReademableString = "";
            // EndOfSlice is set before parsing, so a missing, empty or unparsable CaptureImageType
            // leaves EndOfSlice. Enum.Parse is case-sensitive here and throws before assigning,
            // and the empty catch absorbs that exception.
            this.typeCaptureImage = ProtocolSliceTemplate.CaptureImageInterval.EndOfSlice;
            XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.CaptureImageType.ToString(), ref anReademableString);
            if (anReademableString != "")
            {
                try
                {
                    this.typeCaptureImage = (ProtocolSliceTemplate.CaptureImageInterval)Enum.Parse(typeof(ProtocolSliceTemplate.CaptureImageInterval),
                                                                              anReademableString);
                }
                catch
                {
                }
            }


            anReademableString = "";
            // Same pattern for the mode: a missing or unparsable value leaves CAPTURE_MODE_NONE,
            // which in turn makes CaptureImage false.
            eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
            XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.ImageCaptureMode.ToString(), ref anReademableString);
            if (anReademableString != "")
            {
                try
                {
                    eImageCaptureMode = (eCaptureMode)Enum.Parse(typeof(eCaptureMode),
                                                                         anReademableString);
                }
                catch
                {
                }
            }
            if (eImageCaptureMode != eCaptureMode.CAPTURE_MODE_NONE)
            {
                bCaptureImage = true;// for legacy code. since the is old parameter was used and expected to be in the code
            }
            else
            {
                bCaptureImage = false;
            }


            // The TemperatureIncrement child is optional. When it is absent, the increment fields
            // and the end slice keep their current values and the slice can still be valid.
            if (XmlParser.StepIntoChild(ProtocolSliceTemplate.XMLAtrrib.TemperatureIncrement.ToString()))
            {
                if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dTemperatureIncrement.ToString(), ref this.dTemperatureIncrement))
                    bValidXML = false;
                if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dUpperTemperatureIncrement.ToString(), ref this.dUpperTemperatureIncrement))
                    bValidXML = false;
                if (!XmlParser.GetAttributeValue(ProtocolSliceTemplate.XMLAtrrib.dLowerTemperatureIncrement.ToString(), ref this.dLowerTemperatureIncrement))
                    bValidXML = false;

                // The end slice is parsed as a full slice, so it needs all the required attributes
                // and may itself contain a TemperatureIncrement child. If it fails,
                // tempIncrementEndSlice is left unchanged and this slice is marked invalid.
                ProtocolSliceTemplate endSlice = new ProtocolSliceTemplate();
                if (endSlice.ParseSlice(XmlParser, ProtocolSliceTemplate.XMLAtrrib.EndTemperature.ToString()))
                {
                    this.tempIncrementEndSlice = endSlice;
                }
                else
                {
                    bValidXML = false;
                }

                // Leaves the TemperatureIncrement element. The nested ParseSlice has already
                // stepped out of EndTemperature if it entered it.
                XmlParser.StepOut();
            }

            // Pairs with the successful StepIntoChild at the top of the method, whatever the
            // validity result.
            XmlParser.StepOut();
            return bValidXML;
        }

    }
}
