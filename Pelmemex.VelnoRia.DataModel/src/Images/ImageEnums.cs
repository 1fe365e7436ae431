/*
 * Declares serializable image types: a pixel format choice for processing, an amplifier position
 * with offset and gain, and a pixel size with its unit as a nested enum.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    #region /// public enum eImageProcessType
    [Serializable]
    public enum eImageProcessType
    {
        Tiff16BitGrayscale = 0,
        /// <summary>
        /// Implicit values continue from zero, so this is 1 and J2K16BitGrayscale is 2.
        /// </summary>
        Tiff8BitGrayscale,
        J2K16BitGrayscale
    }
    #endregion

    #region public struct _AmplifierParams
    [System.Serializable]
    public struct _AmplifierParams
    {
        public int iAmplifierXIndex;
        public int iAmplifierYIndex;
        public double dOffset;
        public double dGain;
    }
    #endregion

    #region public struct _PixelResolution
    [System.Serializable]
    public struct _PixelResolution
    {
        public double X;
        public double Y;
        public eResolutionUnit Unit;

        public enum eResolutionUnit
        {
            um = 0,
            mm,
            cm,
            Unknown,
        }
    }
    #endregion
}
