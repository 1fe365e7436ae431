/*
 * Holds the chip run, the chamber grid size and the Ordering value used by the sample and assay
 * iterators. It also derives, from the run's camera and mapping method, whether the image is
 * turned sideways and whether assays lie along image columns. Derived constructors set chipRun and
 * then call SetChamberDimensions before placing chambers.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Common chip iterator for both sample chamber iterator and assay chamber iterator.
    /// </summary>
    public class ChipIteratorBase : IEnumerable
    {
        protected ChipRun chipRun;

        /// <summary>
        /// Chamber count along image x and y. It stays Empty (0,0) until SetChamberDimensions runs.
        /// </summary>
        protected Point chamberDimensions = Point.Empty;

        protected ChipIteratorOrdering ordering;
        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }

        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }

        /// <summary>
        /// Returns null here; each derived iterator overrides it.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return null;
        }

        /// <summary>
        /// Chambers per axis are chambers per block times blocks. The pair is swapped when the
        /// camera is at 90 or 270 degrees, so that X and Y follow the image. Example: 2x1 blocks of
        /// 12x16 chambers give (24,16), or (16,24) when rotated.
        /// </summary>
        protected void SetChamberDimensions()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            int chamberCountOnX = chamberInfo.NumOfChambersPerBlock.X * chamberInfo.NumOfBlocks.X;
            int chamberCountOnY = chamberInfo.NumOfChambersPerBlock.Y * chamberInfo.NumOfBlocks.Y;
            bool isCameraRotatedAway90or270Degrees = IsCameraRotated90or270Degrees();
            chamberDimensions = isCameraRotatedAway90or270Degrees
                                        ? new Point(chamberCountOnY, chamberCountOnX)
                                        : new Point(chamberCountOnX, chamberCountOnY);
        }

        public bool IsCameraRotated90or270Degrees()
        {
            int cameraRotation = GetCameraRotation();
            bool rotated = (cameraRotation == 90 || cameraRotation == 270);

            return rotated;
        }

        /// <summary>
        /// Rounds the rotation to a whole degree by adding 0.5 and truncating, so 269.6 becomes
        /// 270. Throws when the camera is null, and chipRun itself must not be null.
        /// </summary>
        protected int GetCameraRotation()
        {
            if (chipRun.CCDCamera == null)
            {
                throw new Exception("Camera is null in ChipAssaysIterator.GetCameraRotation() method.");
            }
            else
            {
                return (int)(chipRun.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
            }
        }

        protected bool IsAssaysAsImageColumns()
        {
            // Return default true is backward-compatible.
            if (chipRun == null)
            {
                return true;
            }

            // Any mapping method other than MatrixColumn places assays along image rows.
            if (chipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }
            return false;
        }
    }
}
