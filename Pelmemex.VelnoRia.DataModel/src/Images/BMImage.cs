/*
 * Extends the raw image with per-capture metadata: dye, excitation and emission filter positions,
 * raw and normalized dose meter readings, TC_ temperature, exposure time, capture time and
 * protocol segment, repeat and slice indices. Every property simply stores and returns its field,
 * except DataIndex, whose reported value can be shifted by an offset that is not serialized.
 */
using System;


namespace Pelmemex.VelnoRia.DataModel.Images
{
    [Serializable()]
    public class BMImage : ImageBase
    {
        private Dye m_DyeUsed;
        private String m_ExcitationFilter; //FilterPosition
        private String m_EmissionFilter; //FilterPosition
        private double m_DoseMeterReading;
        private double m_NormalizedDoseMeterReading;
        private double m_TC_Temperature;
        private DateTime m_CapturedTimeStamp; // image processing use this value only in protocol repeat
        private int m_ProtocolSegmentIndex; // ED1 caller of protocol script 
        private int m_ProtocolSegmentRepeatIndex; // ED1 caller of protocol script
        private int m_ProtocolSliceIndex;  // ED1 caller of protocol script
        /// <summary>
        /// Being excluded from serialization, the offset is the default 0 after deserialization, so
        /// DataIndex reads back the stored value until a caller sets a new offset.
        /// </summary>
        [NonSerialized]
        private int m_DataIndexOffset =0; // subtracted from m_DataIndex when both are positive; 0 means no offset
        private int m_DataIndex;
        private double m_ExposureTime;

        public Dye DyeUsed { get { return m_DyeUsed; } set { m_DyeUsed = value; } }
        public String ExcitationFilter { get { return m_ExcitationFilter; } set { m_ExcitationFilter = value; } }
        public String EmissionFilter { get { return m_EmissionFilter; } set { m_EmissionFilter = value; } }
        public double DoseMeterReading {get{return m_DoseMeterReading;} set{m_DoseMeterReading=value;}}
        public double NormalizedDoseMeterReading { get { return m_NormalizedDoseMeterReading; } set { m_NormalizedDoseMeterReading = value; } }
        public double TC_Temperature { get { return m_TC_Temperature; } set { m_TC_Temperature = value; } }
        public DateTime CapturedTimeStamp { get { return m_CapturedTimeStamp; } set { m_CapturedTimeStamp = value; } }
        public int ProtocolSegmentIndex { get { return m_ProtocolSegmentIndex; } set { m_ProtocolSegmentIndex = value; } }
        public int ProtocolSegmentRepeatIndex { get { return m_ProtocolSegmentRepeatIndex; } set { m_ProtocolSegmentRepeatIndex = value; } }
        public int ProtocolSliceIndex { get { return m_ProtocolSliceIndex; } set { m_ProtocolSliceIndex = value; } }

        public int DataIndexOffset { get { return m_DataIndexOffset; } set { m_DataIndexOffset = value; } }
        /// <summary>
        /// Subtracts the offset only when both values are positive: stored 12 with offset 5 reads
        /// as 7, while a stored 0 or a negative offset returns the stored value unchanged. The
        /// setter stores the raw value, so a read after a write can differ.
        /// </summary>
        public int DataIndex { 
            get { return (m_DataIndex> 0 && m_DataIndexOffset > 0)? m_DataIndex - m_DataIndexOffset : m_DataIndex;}
            set { m_DataIndex = value; } 
        }
        public double ExposureTime { get { return m_ExposureTime; } set { m_ExposureTime = value; } }
    }
}
