using System;

namespace Pelmemex.VelnoRia.DataModel.Images
{
    /// <summary>
    /// The camera of a run: the image settings it gives every image it takes.
    /// </summary>
    [Serializable()]
    public class CameraBase : ImageInfo
    {
        /// <summary>True when the camera sees the chip turned by 90 or 270 degrees, so that image
        /// columns run along chip rows.</summary>
        public bool IsDirectionRotatedBy90Degrees
        {
            get
            {
                int rotation = ((int)(ImageRotationRelatedToChipDefinition + 0.5)) % 360;
                return rotation == 90 || rotation == 270;
            }
        }
    }
}
