using System;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    /// <summary>
    /// Geometry and pixel format of an image, and of the camera that takes it: size, bits per
    /// pixel, amplifier gains and offsets, pixel resolution and rotation against the chip definition.
    /// </summary>
    [Serializable()]
    public class ImageInfo
    {
        protected Size m_size;
        protected int m_BitsPerColorPlane = 16;
        protected int m_NumberOfXAmplifier = 1;
        protected int m_NumberOfYAmplifier = 1;
        protected _AmplifierParams[] m_AmplifierParamsArray = new _AmplifierParams[] { new _AmplifierParams { dGain = 1.0 } };

        private double m_ImageRotationRelatedToChipDefinition;
        private object m_ColorFormat;
        private int m_ElementSizeInbytes = 2;
        private object m_ActiveArea;
        private _PixelResolution m_PixelResolution;

        /// <summary>Image size in pixels.</summary>
        public Size size { get { return m_size; } }

        public int BitsPerColorPlane { get { return m_BitsPerColorPlane; } set { m_BitsPerColorPlane = value; } }

        /// <summary>Rotation in degrees (0, 90, 180 or 270) of the image against the chip definition.</summary>
        public double ImageRotationRelatedToChipDefinition
        {
            get { return m_ImageRotationRelatedToChipDefinition; }
            set { m_ImageRotationRelatedToChipDefinition = value; }
        }

        public object ColorFormat { get { return m_ColorFormat; } set { m_ColorFormat = value; } }

        public int ElementSizeInbytes { get { return m_ElementSizeInbytes; } set { m_ElementSizeInbytes = value; } }

        public object ActiveArea { get { return m_ActiveArea; } set { m_ActiveArea = value; } }

        public _PixelResolution PixelResolution { get { return m_PixelResolution; } set { m_PixelResolution = value; } }
    }
}
