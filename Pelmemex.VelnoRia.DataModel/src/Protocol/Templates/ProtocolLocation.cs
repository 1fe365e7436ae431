/*
 * Serializable record that ties one point of a protocol to three views of it. These are the
 * original segment, slice and repeat; the compensated segment and slice; and the translated
 * segment and slice. It also holds an instruction index.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    #region struct ProtocolLocation
    [Serializable]
    public struct ProtocolLocation
    {
        #region public int OriginalProtocolSegmentIndex;
        public int OriginalProtocolSegmentIndex;
        #endregion
        #region public int OriginalProtocolSliceIndex;
        public int OriginalProtocolSliceIndex;
        #endregion
        #region public int OriginalProtocolRepeat;
        public int OriginalProtocolRepeat;
        #endregion
        #region public int CompensatedProtocolSegmentIndex;
        public int CompensatedProtocolSegmentIndex;
        #endregion
        #region public int CompensatedProtocolSliceIndex;
        public int CompensatedProtocolSliceIndex;
        #endregion
        #region public int TranslatedProtocolSegmentIndex;
        public int TranslatedProtocolSegmentIndex;
        #endregion
        #region public int TranslatedProtocolSliceIndex;
        public int TranslatedProtocolSliceIndex;
        #endregion
        #region public int InstructionIndex;
        /// <summary>
        /// All fields are plain ints, so a default location reads 0 for every index rather than a
        /// marker such as -1.
        /// </summary>
        public int InstructionIndex;
        #endregion
    }
    #endregion
}
