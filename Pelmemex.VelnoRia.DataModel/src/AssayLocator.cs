/*
 * Turns a position along a chip image into the index of the block holding that position and then
 * into a zero-based reagent inlet. Initialize reads the chamber layout from the chip definition
 * and, depending on whether block 0 maps reagents by matrix column or by row, picks the matching
 * chamber and block counts along each image axis. It also decides from the camera rotation whether
 * each count runs backwards. ImageToBlockIndex uses those values to fold a chamber position into a
 * block number, and BlockToInlet then looks up the block's reagent-to-chamber mapping. Only block
 * 0's mapping method drives the layout choice, so every block is taken to share one orientation.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{

    /// <summary>
    /// A locator between image and its block index
    /// </summary>
    public class AssayLocator : SampleOrAssayLocatorBase
    {
        bool assaysOnChipColumn = true;

        public AssayLocator(Pelmemex.VelnoRia.DataModel.ChipDefinition chipDefinition, int cameraRotation = 270)
            : base(chipDefinition, cameraRotation)
        {
            // Runs after the base constructor has finished, so the chip definition and rotation
            // passed to it are in place when the layout is computed.
            Initialize();
        }

        protected override void Initialize()
        {
            ChipDefinition.ChamberInfo chInfo = chipDefinition.CamberInformation;

            // assume all blocks are of the same oreitation
            int numOfBlocksX = chInfo.NumOfBlocks.X;
            int numOfBlocksY = chInfo.NumOfBlocks.Y;
            int numOfChambersInBlockX = chInfo.NumOfChambersPerBlock.X;
            int numOfChambersInBlockY = chInfo.NumOfChambersPerBlock.Y;

            int numOfChambersX = numOfChambersInBlockX * numOfBlocksX;
            int numOfChambersY = numOfChambersInBlockY * numOfBlocksY;

            // Example: the default rotation 270 gives swapped axes without reversal, 180 gives
            // both, 90 gives reversal only, and 0 gives neither.
            bool camSwapXY = (cameraRotation == 180 || cameraRotation == 270) ? true : false;
            bool camReverse = (cameraRotation == 90 || cameraRotation == 180) ? true : false;

            ChipDefinition.ChamberInfo.eMappingMethod mappingMethod = chInfo.BlockInfoArray[0].ReagentToChamberMappingMethod;

            assaysOnChipColumn = (mappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn);

            // Column mapping takes the chamber counts along X and the block count along Y; row
            // mapping takes the opposite axes, and each axis carries its own reverse flag.
            if (assaysOnChipColumn)
            {
                chipChamberSize = numOfChambersX;
                blockChamberSize = numOfChambersInBlockX;
                chamberReverseOrder = camSwapXY;

                alternateDirectionBlockSize = numOfBlocksY;
                alternateDirectionBlockReverseOrder = camReverse;
            }
            else
            {
                chipChamberSize = numOfChambersY;
                blockChamberSize = numOfChambersInBlockY;
                chamberReverseOrder = camReverse;

                alternateDirectionBlockSize = numOfBlocksX;
                alternateDirectionBlockReverseOrder = camSwapXY;
            }
        }

        /// <summary>
        /// Example: with 12 chambers per block and 48 along the chip there are 4 blocks, so i = 30
        /// falls in block 30 / 12 = 2, and with reversal active it becomes 4 - 2 - 1 = 1.
        /// </summary>
        protected override int ImageToBlockIndex(int i)
        {
            int blkIdx = i / blockChamberSize;
            int numBlocks = chipChamberSize / blockChamberSize;

            // A reversed block run along the other axis takes priority; the chamber-axis reversal
            // is applied only when that first reversal is off.
            if (alternateDirectionBlockSize > 1 && alternateDirectionBlockReverseOrder)
            {
                blkIdx = numBlocks - blkIdx - 1;
            }
            else
            {
                if (numBlocks > 1 && chamberReverseOrder)
                {
                    blkIdx = numBlocks - blkIdx - 1;
                }
            }
            return blkIdx;
        }

        /// <summary>
        /// Block b's mapping decides the inlet: a Single mapping always feeds inlet 0, and
        /// otherwise the mapping entry for chamber cb is one-based, so 1 is subtracted.
        /// </summary>
        public override int BlockToInlet(int b, int cb)
        {
            ChipDefinition.ChamberInfo.BlockInfo blockInfo = chipDefinition.CamberInformation.BlockInfoArray[b];
            if (blockInfo.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                return 0;
            }
            else
            {
                return blockInfo.ReagentToChamberMapping[cb] - 1;
            }
        }

    }

}
