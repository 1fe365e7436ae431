/*
 * Maps chip chambers to samples. It decides from the first block's mapping method whether samples
 * run along chamber rows or columns, and from the camera rotation whether chambers and blocks are
 * read in reverse. The base class fields set in Initialize drive ImageToBlockIndex, and
 * BlockToInlet turns a block's chamber into a 0-based inlet.
 */
using System;
using System.Linq;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public class SampleLocator : SampleOrAssayLocatorBase
    {
        private bool samplesOnChipRow = true;

        /// <summary>
        /// The constructor calls Initialize after the base constructor has stored the chip
        /// definition and rotation.
        /// </summary>
        public SampleLocator(ChipDefinition chipDefinition, int cameraRotation = 270)
            :
            base(chipDefinition, cameraRotation)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            var info = chipDefinition.CamberInformation;

            int numBlocksCol = info.NumOfBlocks.X;
            int numBlocksRow = info.NumOfBlocks.Y;

            int blockChamberSizeCol = info.NumOfChambersPerBlock.X;
            int blockChamberSizeRow = info.NumOfChambersPerBlock.Y;

            int chipChamberSizeCol = blockChamberSizeCol * numBlocksCol;
            int chipChamberSizeRow = blockChamberSizeRow * numBlocksRow;

            // A rotation of 180 sets both flags, 270 sets only the 180 flag, 90 sets only the 90
            // flag, and 0 sets neither. With the default of 270 the blocks in the other direction
            // are reversed, but row chambers are not.
            bool cameraRotation180Deg = (cameraRotation == 180 || cameraRotation == 270);
            bool cameraRotation90Deg = (cameraRotation == 90 || cameraRotation == 180);

            // Only block 0's mapping method decides the orientation for the whole chip.
            var blockMappingMethod = info.BlockInfoArray[0].SampleToChamberMappingMethod;

            samplesOnChipRow =
                blockMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;

            if (samplesOnChipRow)
            {
                // Einstein 2M
                chipChamberSize = chipChamberSizeRow;
                blockChamberSize = blockChamberSizeRow;
                chamberReverseOrder = cameraRotation90Deg;
                alternateDirectionBlockSize = numBlocksCol;
                alternateDirectionBlockReverseOrder = cameraRotation180Deg;
            }

            else
            {
                // Sample2 pharma
                chipChamberSize = chipChamberSizeCol;
                blockChamberSize = blockChamberSizeCol;
                chamberReverseOrder = cameraRotation180Deg;
                alternateDirectionBlockSize = numBlocksRow;
                alternateDirectionBlockReverseOrder = cameraRotation90Deg;
            }
        }

        #region protectedMethods...

        public override int BlockToInlet(int b, int cb)
        {
            var bi = chipDefinition.CamberInformation.BlockInfoArray[b];

            if (bi.SampleToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                // Sample3 and Sample4 have only 1 sample per chip
                return 0;
            }

            // Sample block to chamber mapping: 1-based inlets
            return bi.SampeToChamberMapping[cb] - 1;
        }

        /// <summary>
        /// The block is the image index divided by the chamber count per block, using integer
        /// division. For example, i=9 with 4 chambers per block gives block 2. With 8 blocks and
        /// reversal active, that becomes 8-2-1 = 5.
        /// </summary>
        protected override int ImageToBlockIndex(int i)
        {
            int blockIdx = (i / blockChamberSize);
            int numBlocks = chipChamberSize / blockChamberSize;

            if (alternateDirectionBlockSize > 1 && alternateDirectionBlockReverseOrder)
            {
                // Einstein2M images: blocks 0-3 on bottom, 4-7 on top
                // test image image has 0-3 on top
                blockIdx = numBlocks - blockIdx - 1;
            }

            return blockIdx;
        }

        #endregion
    }
}
