/*
 * Describes a thermal protocol as plain data. A Segment holds a name, a repeat count and an array
 * of Slice steps. Each Slice gives a target temperature, ramp rate, hold time, whether to wait for
 * the target, and how to capture images. The enums list slice kinds, capture modes and script IDs,
 * with -1 marking an unknown slice or no capture.
 */
namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    #region public struct Segment
    public struct Segment
    {
        #region public string Name;
        public string Name;
        #endregion
        #region public int iNumOfRepeats;
        public int iNumOfRepeats;
        #endregion
        #region public int iNumOfSlices;
        /// <summary>
        /// This count is stored separately from SliceArray, and the struct does not keep it equal
        /// to SliceArray.Length.
        /// </summary>
        public int iNumOfSlices;
        #endregion
        #region public Slice[] SliceArray;
        public Slice[] SliceArray;
        #endregion
    }
    #endregion

    #region public struct Slice
    public struct Slice
    {
        #region public string Name;
        public string Name;
        #endregion
        #region public eSliceType SliceType;
        public eSliceType SliceType;
        #endregion
        #region public int Holding_Time;
        public int Holding_Time;
        #endregion
        #region public bool Wait_For_Reach_Target;		
        public bool Wait_For_Reach_Target;
        #endregion
        #region public double Target_Temperature;
        public double Target_Temperature;
        #endregion
        #region public int Ramp_Rate;
        public int Ramp_Rate;
        #endregion
        #region public int PCRCycleIndex;
        public int PCRCycleIndex;
        #endregion
        #region public int MessageIndex;
        public int MessageIndex;
        #endregion
        #region public eCaptureMode CaptureMode;
        public eCaptureMode CaptureMode;
        #endregion
    }
    #endregion

    #region public enum eCaptureMode
    public enum eCaptureMode
    {
        #region EXPERT_TIME = 1
        EXPERT_TIME = 1,
        #endregion
        #region SMART_TIME = 2
        SMART_TIME = 2,
        #endregion
        #region CAPTURE_MODE_NONE = -1
        CAPTURE_MODE_NONE = -1,
        #endregion
        /// <summary>
        /// Given 3 so it does not clash with the explicit values above; the declaration order is
        /// not the numeric order.
        /// </summary>
        onComplete = 3

    }
    #endregion

    #region public enum eScriptID
    public enum eScriptID
    {
        // app's numeric script ID should be above 3000
        settemp = 3000,
        setramp = 3001,
        holdtemp = 3002,
        capture = 3003,
        updatechiprunstatus = 3004,
    }
    #endregion

    #region public enum eSliceType
    public enum eSliceType
    {
        HOLD_TARGET = 1,
        CAPTURE_IMAGE = 2,
        CONTINUE_CAPTURE = 3,
        UNKNOWN_SLICE_TYPE = -1
    }
    #endregion
}
