/*
 * Holds one segment of a protocol template: its name, repeat count and allowed repeat range, PCR
 * flag, segment type, ramp rate setting and an ordered list of ProtocolSliceTemplate slices. A
 * segment is filled by ParseSegment, which reads the attributes of a named XML child and then each
 * numbered slice element; by the copy constructor; or by formatter deserialization, after which
 * SetOptionalData infers a segment type left Unspecified from the slices. AddSlice and DeleteSlice
 * edit the slice list in place around an anchor slice, and DeleteSlice never removes a segment's
 * only slice. GuessSegmentType and IsMixedRampRate derive answers from the name and slices without
 * changing any state.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    [Serializable()]
    public class ProtocolSegmentTemplate
    {
        #region enums
       
        /// <summary>
        /// Member names double as XML attribute names through ToString() in ParseSegment, so
        /// renaming a member changes which attribute is read; Slice is a prefix that gets a number
        /// from 1.
        /// </summary>
        public enum XMLAtrrib
        {
            Name,
            nNumberOfSlices,
            nRepeat,
            nRepeatUpper, 
            nRepeatLower,
            Slice,
            bPCRCycle,
            SegmentType,
            TemplateInclude
        }

        /// <summary>
        /// ParseSegment matches these names case-insensitively against the SegmentType attribute;
        /// MCA is a second name for the MeltingCurve value, so parsing "MCA" yields MeltingCurve.
        /// </summary>
        public enum SegmentTypeEnum
        {
            ThermalMix,
            HotStart,
            EndPoint,
            PCR,
            MeltingCurve,
            Unspecified,
            hotCycling,
            touchdown,
            MCA = MeltingCurve
        }

        /// <summary>
        /// Parsed from the TemplateInclude attribute in the same case-insensitive way, with
        /// Unspecified as the fallback when the text names no member.
        /// </summary>
        public enum TemplateIncludeEnum
        {
            Required,
            Optional,
            SelectOne,
            Unspecified,
            BeginSelectOne,
            BeginOptionalSelectOne,
            OptionalSelectOne
        }

        /// <summary>
        /// insertBefore and insertAfter are aliases of Before and After; AddSlice has no case for
        /// First, so First falls to the default branch and inserts after the anchor.
        /// </summary>
        public enum AddSliceType
        {
            Before, After, First, insertBefore = Before, insertAfter = After
        }
        #endregion
        #region fields
       
        private String strName = "Segment";
        /// <summary>
        /// Defaults give one pass with an allowed range of 1 to 100; the setters store any value,
        /// so nothing here keeps Repeat within MinRepeats and MaxRepeats.
        /// </summary>
        private int nRepeat = 1;
        private int nMinRepeats = 1;
        private int nMaxRepeats = 100;
        private bool bPCRCycle;
        
        /// <summary>
        /// OptionalField lets streams written without this field still deserialize.
        /// </summary>
        [OptionalField()]
        SegmentTypeEnum segmentType = SegmentTypeEnum.Unspecified;

        /// <summary>
        /// Formatter deserialization runs no field initializers, so afterwards this NonSerialized
        /// field holds the enum's first member (Required) and segmentGroupName holds null, not the
        /// values set here.
        /// </summary>
        [NonSerialized]
        TemplateIncludeEnum templateIncludeType = TemplateIncludeEnum.Unspecified;

        [NonSerialized]
        string segmentGroupName = string.Empty;

        /// <summary>
        /// A protocol ramp rate of "Maximun" , "Defalut", or a numeric value like "1".
        /// </summary>
        [OptionalField()]
        string protocolRampRateType = String.Empty;
        /// <summary>
        /// Holds ProtocolSliceTemplate objects in run order; code here casts entries to that type,
        /// so any other object added through Slices makes the copy constructor, DeleteSlice,
        /// AddSlice, GuessSegmentType and IsMixedRampRate throw InvalidCastException.
        /// </summary>
        ArrayList arSlices = new ArrayList();
        #endregion

        #region methods
        public ProtocolSegmentTemplate()
        {
        }
        /// <summary>
        /// Each slice is rebuilt through ProtocolSliceTemplate's copy constructor, so the new
        /// segment's list holds new slice objects, and adding or removing slices in one segment
        /// leaves the other's list unchanged.
        /// </summary>
        public ProtocolSegmentTemplate(ProtocolSegmentTemplate segment)
        {
            this.Name = segment.Name;
            this.Repeat = segment.Repeat;
            this.MinRepeats = segment.MinRepeats;
            this.MaxRepeats = segment.MaxRepeats;
            this.PCRCycle = segment.PCRCycle;
            this.SegmentType = segment.SegmentType;
            this.ProtocolRampRateType = segment.ProtocolRampRateType;
            this.TemplateIncludeType = segment.TemplateIncludeType;
            for (int i = 0; i < segment.Slices.Count; i++)
            {
                ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[i];
                this.Slices.Add(new ProtocolSliceTemplate(slice));
            }
        }
        public override string ToString()
        {
            return strName;
        }
        #endregion

        #region accessors
        public string Name
        {
            get 
            {
                return strName; 
            }
            set 
            {
                if (this.strName != value)
                {
                    this.strName = value;
                }
            }
        }

        public int Repeat
        {
            get { return nRepeat; }
            set 
            {
                this.nRepeat = value;
            }
        }
        public int MinRepeats
        {
            get { return nMinRepeats; }
            set { nMinRepeats = value; }
        }

        public int MaxRepeats
        {
            get { return nMaxRepeats; }
            set { nMaxRepeats = value; }
        }

        public bool PCRCycle
        {
            get { return bPCRCycle; }
            set { bPCRCycle = value; }
        }

        public SegmentTypeEnum SegmentType
        {
            get { return segmentType; }
            set { segmentType = value; }
        }

        public string SegmentGroupName
        {
            get { return segmentGroupName; }
            set { segmentGroupName = value; }
        }

        /// <summary>
        /// Runs after formatter deserialization, and only when the stored type is Unspecified. A
        /// first slice with a TempIncrementEndSlice gives MeltingCurve; then, in a segment repeated
        /// more than once, any slice that captures images gives PCR, which overrides MeltingCurve
        /// because it is checked later. Example: nRepeat 40 with one capturing slice gives PCR;
        /// nRepeat 1 with a temperature-increment first slice gives MeltingCurve.
        /// </summary>
        [OnDeserialized]
        void SetOptionalData(StreamingContext sc)
        {
            if (this.segmentType == SegmentTypeEnum.Unspecified)
            {
                ProtocolSliceTemplate slice = (this.arSlices.Count > 0) ? this.arSlices[0] as ProtocolSliceTemplate : null;
                if ((null != slice) && (null != slice.TempIncrementEndSlice))
                {
                    this.segmentType = SegmentTypeEnum.MeltingCurve;
                }
                if ((this.nRepeat > 1))
                {
                    foreach (object seg in this.arSlices)
                    {
                        slice = seg as ProtocolSliceTemplate;
                        if ((null != slice) && (slice.CaptureImage))
                        {
                            this.segmentType = SegmentTypeEnum.PCR;
                        }
                    }
                }
            }
        }

        public string ProtocolRampRateType
        {
            get { return protocolRampRateType; }
            set { protocolRampRateType = value; }
        }

        public TemplateIncludeEnum TemplateIncludeType
        {
            get
            {
                return templateIncludeType;
            }
            set
            {
                templateIncludeType = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; XmlArrayItem tells XmlSerializer to read and write
        /// its entries as ProtocolSliceTemplate. Removing entries through this list bypasses
        /// DeleteSlice's rule against removing the last slice.
        /// </summary>
        [XmlArrayItem(typeof(ProtocolSliceTemplate))]
        public ArrayList Slices
        {
            get
            {
                return arSlices;
            }
        }

        /// <summary>
        /// Removes the first entry that == slice and returns true, or returns false if none
        /// matches. A segment's only slice is never removed: trying to delete it throws, so a
        /// caller must catch the exception rather than test the result.
        /// </summary>
        public bool DeleteSlice(ProtocolSliceTemplate slice)
        {
            for (int i = 0; i < this.arSlices.Count; i++)
            {
                ProtocolSliceTemplate sl = (ProtocolSliceTemplate)this.arSlices[i];
                if (sl == slice)
                {
                    if (this.arSlices.Count > 1)
                    {
                        this.arSlices.RemoveAt(i);
                    }
                    else
                    {
                        throw new Exception("Cannot delete last Slice of a Segment.");
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit wins. First the segment name is tested for
        /// Thermal Mix, Hot Start or End Point, case-insensitively through ToUpper. Then a
        /// single-slice segment is tested for a temperature-increment end slice (MeltingCurve) or
        /// EXPERT_TIME capture (EndPoint). Then slice names are tested, and last the PCR flag.
        /// Example: a segment named "Initial hot start" returns HotStart even when bPCRCycle is
        /// true.
        /// </summary>
        public SegmentTypeEnum GuessSegmentType()
        {
            if (this.Name.ToUpper().Contains("Thermal Mix".ToUpper())) return SegmentTypeEnum.ThermalMix;
            if (this.Name.ToUpper().Contains("Hot Start".ToUpper())) return SegmentTypeEnum.HotStart;
            if (this.Name.ToUpper().Contains("End Point".ToUpper())) return SegmentTypeEnum.EndPoint;

            if (this.Slices.Count == 1)
            {
                ProtocolSliceTemplate slice = this.arSlices[0] as ProtocolSliceTemplate;
                if (null != slice)
                {
                    if (null != slice.TempIncrementEndSlice)
                    {
                        return SegmentTypeEnum.MeltingCurve;
                    }
                    if (slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                    {
                        return SegmentTypeEnum.EndPoint;
                    }
                }
            }

            foreach (ProtocolSliceTemplate slice in this.Slices)
            {
                if (slice.Name.ToUpper().Contains("Thermal Mix".ToUpper())) return SegmentTypeEnum.ThermalMix;
                if (slice.Name.ToUpper().Contains("Hot Start".ToUpper())) return SegmentTypeEnum.HotStart;
            }
            // A segment that matched nothing above is PCR only when its PCR cycle flag is set; the
            // slice count and repeats play no part.
            if (!this.bPCRCycle)
            {
                return SegmentTypeEnum.Unspecified;
            }
            return SegmentTypeEnum.PCR;
        }

        /// <summary>
        /// Steps into the child element name and returns false at once if it is absent, without
        /// stepping out. Otherwise the result is false when Name, nRepeat, nRepeatLower
        /// (MinRepeats) or nRepeatUpper (MaxRepeats) fails to read, or when any slice fails to
        /// parse. Reading still continues, so every valid part is stored. Slices are appended after
        /// any already in the list.
        /// </summary>
        public bool ParseSegment(CXMLParser XmlParser, String name)
        {
            bool bValidXML = true;
            if (!XmlParser.StepIntoChild(name))
                return false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Name.ToString(), ref this.strName))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nRepeat.ToString(), ref this.nRepeat))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nRepeatLower.ToString(), ref this.nMinRepeats))
                bValidXML = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nRepeatUpper.ToString(), ref this.nMaxRepeats))
                bValidXML = false;
            // pcr cycle and segment type attributes are not required
            {
                string enumString = "";
                XmlParser.GetAttributeValue(XMLAtrrib.SegmentType.ToString(), ref enumString);
                // Enum.Parse throws on text that names no member; the catch turns that into
                // Unspecified, so a bad SegmentType never fails the parse.
                try
                {
                    this.segmentType = (SegmentTypeEnum)Enum.Parse(typeof(SegmentTypeEnum), enumString, true);
                }
                catch
                {
                    this.segmentType = SegmentTypeEnum.Unspecified;
                }
            }

            {
                string enumString = "";
                XmlParser.GetAttributeValue(XMLAtrrib.TemplateInclude.ToString(), ref enumString);
                try
                {
                    this.templateIncludeType = (TemplateIncludeEnum)Enum.Parse(typeof(TemplateIncludeEnum), enumString, true);
                }
                catch
                {
                    this.templateIncludeType = TemplateIncludeEnum.Unspecified;
                }
            }

            // Unlike the required attributes, the result of this read is ignored.
            XmlParser.GetAttributeValue(XMLAtrrib.bPCRCycle.ToString(), ref this.bPCRCycle); 

            int numSlices = 0;
            XmlParser.GetAttributeValue(XMLAtrrib.nNumberOfSlices.ToString(), ref numSlices);

            for (int i = 0; i < numSlices; i++)
            {
                // Slice elements are numbered from 1: with nNumberOfSlices 3, the children read
                // are Slice1, Slice2 and Slice3.
                string strSliceLabel = XMLAtrrib.Slice.ToString() + (i + 1).ToString();

                ProtocolSliceTemplate newSlice = new ProtocolSliceTemplate();
                // A slice that fails to parse is left out of the list, but the later slices are
                // still read.
                if (newSlice.ParseSlice(XmlParser, strSliceLabel))
                {
                    this.arSlices.Add(newSlice);
                }
                else
                {
                    bValidXML = false;
                }
            }
            // Pairs with the StepIntoChild above, returning the parser to the level it was at
            // before this call.
            XmlParser.StepOut();  // out if segment name
            return bValidXML;
        }

        /// <summary>
        /// True when any slice's ProtocolRampRateType differs from the segment's, compared
        /// ordinally and case-sensitively; an empty segment gives false. Example: a segment set to
        /// "Default" with slices "Default" and "1" gives true.
        /// </summary>
        public bool IsMixedRampRate()
        {
            foreach (ProtocolSliceTemplate slice in this.Slices)
            {
                if (slice.ProtocolRampRateType != this.ProtocolRampRateType)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// A null anchor appends slice at the end, whatever add says. Otherwise slice goes next to
        /// the first entry that == anchorSlice: Before takes the anchor's index and pushes the
        /// anchor one place later, and any other value inserts one past the anchor. With slices [A,
        /// B] and anchor B, Before gives [A, new, B] and After gives [A, B, new]. If the anchor is
        /// not in the list, nothing is added and the method returns false.
        /// </summary>
        public bool AddSlice(ProtocolSliceTemplate anchorSlice, AddSliceType add, ProtocolSliceTemplate slice)
        {
            bool b = false;
            if (anchorSlice == null)
            {
                this.arSlices.Add(slice);
                b = true;
            }
            else
            {
                for (int i = 0; i < this.arSlices.Count; i++)
                {
                    ProtocolSliceTemplate sl = (ProtocolSliceTemplate)this.arSlices[i];
                    if (sl == anchorSlice)
                    {
                        switch (add)
                        {
                            case AddSliceType.Before:
                                this.arSlices.Insert(i, slice);
                                break;

                            case AddSliceType.After:
                            default:
                                this.arSlices.Insert(i + 1, slice);
                                break;

                        }
                        b = true;
                        break;
                    }
                }
            }
            return b;
        }
        #endregion
    }
}
