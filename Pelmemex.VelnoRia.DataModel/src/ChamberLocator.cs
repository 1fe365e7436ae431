/*
 * Converts chamber coordinates between camera-image space and chip space by undoing the camera
 * rotation. It then splits chip coordinates into a zero-based block position and a position inside
 * that block, and looks up the chamber's reagent and sample inlets from the chip definition's
 * per-block mappings. ImageToChip and the private ChipToImage are inverses for rotations 90, 180
 * and 270; any other rotation value passes coordinates through unchanged. The composite methods
 * chain ImageToChip, ChipToBlock and BlockToInlet, while BlockIndexToImageBoundingBox runs the
 * chain backwards to place a block in the image. The only state is the chip definition and
 * rotation given at construction.
 */
using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// This class is used to map block containing a corresponding chamber to block we are observing. 
    /// </summary>
    public class ChamberLocator
    {
        #region Members

        /// <summary>
        /// This is the chip definition. 
        /// </summary>
        private ChipDefinition chipDefinition;
        /// <summary>
        /// Camera rotation in degrees. Only 90, 180 and 270 change coordinates, so 0 or any other
        /// value makes image and chip coordinates identical.
        /// </summary>
        private int cameraRotation;

        #endregion

        #region Constructors

        /// <summary>
        ///     <para>
        ///         Constructs a locator that will be used for mapping a chamber to block. 
        ///     </para>
        /// </summary>
        /// <param name="chipDefinition">Chip definition</param>
        public ChamberLocator(ChipDefinition chipDefinition, int cameraRotation = 270)
        {
            this.chipDefinition = chipDefinition;
            // The default of 270 applies to callers that omit the rotation, for both ImageToChip
            // and ChipToImage.
            this.cameraRotation = cameraRotation;
        }

        #endregion

        #region LocateChamber

        /// <summary>
        ///     <para>
        ///         convert image coordinates to Chip coordinates
        ///     </para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public Tuple<int, int> ImageToChip(int x, int y)
        {
            ChipDefinition.ChamberInfo camberInfo = chipDefinition.CamberInformation;

            int cx = x;
            int cy = y;
            // Chip-wide grid size on each axis is chambers per block times number of blocks. For 4
            // chambers per block and 2 blocks in X, a row holds 8 chambers and valid cx runs from
            // 0 to 7.
            int NumOfChambersPerRow = camberInfo.NumOfChambersPerBlock.X * camberInfo.NumOfBlocks.X;
            int NumOfChambersPerColumn = camberInfo.NumOfChambersPerBlock.Y * camberInfo.NumOfBlocks.Y;

            // Each branch rotates the point and subtracts from size - 1 so results stay
            // zero-based. For 270 with 8 chambers per row, image (1, 2) becomes chip (8 - 2 - 1,
            // 1) = (5, 1).
            if ( cameraRotation == 90 )
            {
                cx = y;
                cy = NumOfChambersPerColumn - x - 1;
            }
            else if ( cameraRotation == 180 )
            {
                cx = NumOfChambersPerRow - x - 1;
                cy = NumOfChambersPerColumn - y -1;
            }
            else if (  cameraRotation == 270 )
            {
                cx = NumOfChambersPerRow - y - 1;
                cy = x;
            }
            return new Tuple<int, int>(cx, cy);
        }

        /// <summary>
        /// Reports a chip-level reagent and sample index rather than an inlet. Single gives 0,
        /// MatrixColumn gives the chip column cx, and any other method gives the chip row cy. The
        /// mapping methods come from the first entry of BlockInfoArray only, so that entry decides
        /// for chambers in every block.
        /// </summary>
        public void ImageToChip(int x, int y, ref int reagentChipIndex, ref int sampleChipIndex)
        {
            Tuple<int, int> cic = this.ImageToChip(x, y);
            int cx = cic.Item1;
            int cy = cic.Item2;
            ChipDefinition.ChamberInfo camberInfo = chipDefinition.CamberInformation;
            ChipDefinition.ChamberInfo.BlockInfo[] blocks = camberInfo.BlockInfoArray;
            ChipDefinition.ChamberInfo.BlockInfo? block = blocks[0];
            if (block == null)
            {
                // Leaves both ref arguments as the caller passed them.
                return;
            }
            if (block.Value.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                reagentChipIndex = 0;            
            }
            else if (block.Value.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                reagentChipIndex = cx;
            }
            else
            {
                reagentChipIndex = cy;
            }

            if (block.Value.SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                sampleChipIndex = 0;
            }
            else if (block.Value.SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                sampleChipIndex = cx;
            }
            else
            {
                sampleChipIndex = cy;
            }
        }

        /// <summary>
        ///     <para>
        ///         convert Chip coordinates to block coordinates along with the chamber coordinates
        ///     </para>
        /// </summary>
        /// <param name="cx"></param>
        /// <param name="cy"></param>
        /// <returns></returns>
        public Tuple<int, int, int, int> ChipToBlock(int cx, int cy)
        {
            ChipDefinition.ChamberInfo camberInfo = chipDefinition.CamberInformation;

            // Integer division gives the zero-based block and the remainder gives the zero-based
            // chamber inside it. With 4 chambers per block in X, cx = 5 yields block 1, chamber 1.
            int bx = cx / camberInfo.NumOfChambersPerBlock.X;
            int by = cy / camberInfo.NumOfChambersPerBlock.Y;

            int cbx = cx % camberInfo.NumOfChambersPerBlock.X;

            int cby = cy % camberInfo.NumOfChambersPerBlock.Y;

            return new Tuple<int, int, int, int>(bx, by, cbx, cby);
        }

        /// <summary>
        ///     <para>
        ///         convert block coordinates along with the chamber coordinates to inlet numbers
        ///     </para>
        /// </summary>
        /// <param name="bx"></param>
        /// <param name="by"></param>
        /// <param name="cbx"></param>
        /// <param name="cby"></param>
        /// <returns></returns>
        public Tuple<int, int> BlockToInlet(int bx, int by, int cbx, int cby)
        {
            // GetBlock matches by block position, not array order, so BlockInfoArray may list
            // blocks in any order. When no entry has that position, the method returns null, and
            // ChipToInlet and ImageToInlet hand that null to their callers.
            ChipDefinition.ChamberInfo.BlockInfo? block = GetBlock(bx, by);

            if (block == null)
            {
                return null;
            }

            int inlet1 = -1;
            if (block.Value.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                inlet1 = 0;
            }
            else if (block.Value.ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                // The mapping arrays hold 1-based inlet numbers indexed by the chamber's column
                // (MatrixColumn) or row (otherwise) within the block, and subtracting 1 makes them
                // zero-based. If ReagentToChamberMapping[2] is 5, a chamber in block column 2 maps
                // to inlet 4.
                inlet1 = block.Value.ReagentToChamberMapping[cbx] - 1;
            }
            else
            {
                inlet1 = block.Value.ReagentToChamberMapping[cby] - 1;
            }

            int inlet2 = -1;
            if (block.Value.SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.Single)
            {
                // Single means one sample inlet serves the whole block, reported as inlet 0.
                inlet2 = 0;
            }
            else if (block.Value.SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                inlet2 = block.Value.SampeToChamberMapping[cbx] - 1;
            }
            else
            {
                inlet2 = block.Value.SampeToChamberMapping[cby] - 1;
            }

            return new Tuple<int, int>(inlet1, inlet2);
        }

        /// <summary>
        /// Linear search that returns the first BlockInfo whose 1-based BlockXIndex and BlockYIndex
        /// equal the zero-based bx and by plus one, or null when none match.
        /// </summary>
        private ChipDefinition.ChamberInfo.BlockInfo? GetBlock(int bx, int by)
        {
            ChipDefinition.ChamberInfo.BlockInfo? block = null;

            foreach (ChipDefinition.ChamberInfo.BlockInfo info in chipDefinition.CamberInformation.BlockInfoArray)
            {
                block = info;
                if (block.HasValue &&
                    block.Value.BlockXIndex == bx + 1 &&
                    block.Value.BlockYIndex == by + 1)
                {
                    return block;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns zero-based (block x, block y, chamber x in block, chamber y in block) for an
        /// image coordinate.
        /// </summary>
        public Tuple<int, int, int, int> ImageToBlock(int x, int y)
        {
            Tuple<int, int> cxcy = ImageToChip(x, y);
            Tuple<int, int, int, int> bxcby = ChipToBlock(cxcy.Item1, cxcy.Item2);

            return bxcby;
        }

        /// <summary>
        ///     <para>
        ///         return Chip to inlet number using the given coordinates
        ///     </para>
        /// </summary>
        /// <param name="cx"></param>
        /// <param name="cy"></param>
        /// <returns></returns>
        public Tuple<int, int> ChipToInlet(int cx, int cy)
        {
            Tuple<int, int, int, int> bxcby = ChipToBlock(cx, cy);

            Tuple<int, int> tuple = BlockToInlet(bxcby.Item1, bxcby.Item2, bxcby.Item3, bxcby.Item4);
            return tuple;
        }

        /// <summary>
        ///     <para>
        ///         return image to inlet number using the given coordinates.
        ///     </para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>returns Tuple of reagent inlet and sample inlet</returns>
        public Tuple<int, int> ImageToInlet(int x, int y)
        {
            Tuple<int, int> cxcy = ImageToChip(x, y);
            Tuple<int, int, int, int> bxcby = ChipToBlock(cxcy.Item1, cxcy.Item2);

            return BlockToInlet(bxcby.Item1, bxcby.Item2, bxcby.Item3, bxcby.Item4);
        }

        /// <summary>
        /// Returns an inclusive image-space rectangle (minX, minY, maxX, maxY) covering every
        /// chamber of the block stored at position blockIndex in BlockInfoArray. That entry's
        /// 1-based BlockXIndex and BlockYIndex fix where the block sits, so blockIndex is an array
        /// position, not a computed grid index.
        /// </summary>
        public Tuple<int, int, int, int> BlockIndexToImageBoundingBox(int blockIndex)
        {
            int minX = -1;
            int minY = -1;
            int maxX = -1;
            int maxY = -1;
            // Sanitize, index has to be between 0 and numOfBlocks.
            ChipDefinition.ChamberInfo camberInfo = chipDefinition.CamberInformation;
            int numBlocks = camberInfo.NumOfBlocks.X * camberInfo.NumOfBlocks.Y;
            ChipDefinition.ChamberInfo.BlockInfo[] blockInfos = camberInfo.BlockInfoArray;
            // Returns all -1 when the array length differs from NumOfBlocks.X * NumOfBlocks.Y or
            // the index falls outside 0 to that product minus 1.
            if ((numBlocks != blockInfos.Length) || (blockIndex < 0) || (blockIndex >= numBlocks))
            {
                return new Tuple<int, int, int, int>(minX, minY, maxX, maxY);
            }
            ChipDefinition.ChamberInfo.BlockInfo blockInfo = blockInfos[blockIndex];
            // Computes the first and last chip chambers of the block. With 4 x 4 chambers per
            // block, BlockXIndex 2 and BlockYIndex 1, the block spans chip (4, 0) to (7, 3).
            minX = (blockInfo.BlockXIndex - 1) * camberInfo.NumOfChambersPerBlock.X;
            minY = (blockInfo.BlockYIndex - 1) * camberInfo.NumOfChambersPerBlock.Y;
            maxX = minX + camberInfo.NumOfChambersPerBlock.X - 1;
            maxY = minY + camberInfo.NumOfChambersPerBlock.Y - 1;
            Tuple<int, int> minPt = ChipToImage(minX, minY);
            int imageMinX = minPt.Item1;
            int imageMinY = minPt.Item2;
            Tuple<int, int> maxPt = ChipToImage(maxX, maxY);
            int imageMaxX = maxPt.Item1;
            int imageMaxY = maxPt.Item2;
            // Rotation can swap or reverse corners, so min and max are taken per axis. For 270
            // with 8 chambers per row, chip (4, 0) maps to image (0, 3) and (7, 3) maps to (3, 0),
            // giving the box (0, 0, 3, 3).
            int finalMinX = Math.Min(imageMinX, imageMaxX);
            int finalMinY = Math.Min(imageMinY, imageMaxY);
            int finalMaxX = Math.Max(imageMinX, imageMaxX);
            int finalMaxY = Math.Max(imageMinY, imageMaxY);
            return new Tuple<int, int, int, int>(finalMinX, finalMinY, finalMaxX, finalMaxY);
        }

        /// <summary>
        /// Undoes ImageToChip for the same rotation. For 90 it reverses cx = y, cy = columns - x -
        /// 1, and for 270 it reverses cx = rows - y - 1, cy = x, so a chip coordinate maps back to
        /// the image point it came from.
        /// </summary>
        private Tuple<int, int> ChipToImage(int cx, int cy)
        {
            int x = cx;
            int y = cy;
            ChipDefinition.ChamberInfo camberInfo = chipDefinition.CamberInformation;
            int NumOfChambersPerRow = camberInfo.NumOfChambersPerBlock.X * camberInfo.NumOfBlocks.X;
            int NumOfChambersPerColumn = camberInfo.NumOfChambersPerBlock.Y * camberInfo.NumOfBlocks.Y;

            if (cameraRotation == 90)
            {
                x = NumOfChambersPerColumn - cy - 1;
                y = cx;
            }
            else if (cameraRotation == 180)
            {                
                x = NumOfChambersPerRow - cx - 1;
                y = NumOfChambersPerColumn - cy - 1;
            }
            else if (cameraRotation == 270)
            {
                x = cy;                
                y = NumOfChambersPerRow - cx - 1;
            }
            return new Tuple<int, int>(x, y);
        }

        #endregion
    }
}
