using System;
using Pelmemex.VelnoRia.DataModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Provide an abstraction of the conversisions methods needed to determine an assay
    /// ID and assay inlet number from an image ID.  The base class provides the support
    /// for the conversion of an image index into a block index and block chamber index
    /// based on the camera rotation and chamber reverse order configuration of the chip.
    /// The base class defines virtual methods that a derivitive defines to perform last
    /// stage conversions of mapping a block index and a block chamber index into a
    /// chip assay inlet number, and vice-versa.
    /// </summary>
    public abstract class SampleOrAssayLocatorBase
    {
        protected ChipDefinition chipDefinition;
        protected int cameraRotation;

        // Chip attributes.
        protected int chipChamberSize;
        protected int blockChamberSize;
        protected bool chamberReverseOrder;
        protected int alternateDirectionBlockSize;
        protected bool alternateDirectionBlockReverseOrder;

        /// <summary>
        /// Perform chip-type specific initialization.
        /// </summary>
        protected abstract void Initialize();

        /// <summary>
        /// Given a block index and a index of the chamber in the block, perform the
        /// chip-type specific conversion to an inlet number.
        /// </summary>
        /// <param name="b"> The block index.</param>
        /// <param name="cb"> The index of the chamber in the block.</param>
        /// <returns> The inlet index.</returns>
        public abstract int BlockToInlet(int b, int cb);

        /// <summary>
        /// Given an index of an image as it was stored in the image file, convert this to a
        /// chip block index.
        /// </summary>
        /// <param name="i"> The image chamber index.</param>
        /// <returns> The block index.</returns>
        protected abstract int ImageToBlockIndex(int i);

        /// <summary>
        /// Constructor used by derived classes.
        /// </summary>
        /// <param name="chipDefinition"> The chip definition as read from the chip definition file.</param>
        /// <param name="cameraRotation"> The camera rotation, affects X/Y mapping of chamber coordintes.</param>
        public SampleOrAssayLocatorBase(ChipDefinition chipDefinition, int cameraRotation = 270)
        {
            this.chipDefinition = chipDefinition;
            this.cameraRotation = cameraRotation;
        }

        /// <summary>
        /// Given an index of an image as it was stored in the image file, convert this
        /// to a tuple of chip block index, index of chamber in block.
        /// </summary>
        /// <param name="i"> The image chamber index.</param>
        /// <returns> A tuple with block index, index of chamber index.</returns>
        public Tuple<int, int> ImageToBlock(int i)
        {
            int b = ImageToBlockIndex(i);
            int cb = ImageToBlockChamberIndex(i);
            return new Tuple<int, int>(b, cb);
        }

        /// <summary>
        /// Given an index of an image as it was stored in the image file, convert this
        /// to an index of a chamber in a block.
        /// </summary>
        /// <param name="i"> The image chamber index.</param>
        /// <returns> The index of the chamber within the block.</returns>
        private int ImageToBlockChamberIndex(int i)
        {
            int c = ImageToChip(i);
            return ChipToBlockChamberIndex(c);
        }

        /// <summary>
        /// Convert the image index of a chamber to a chip index given chip chamber
        /// orientation.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private int ImageToChip(int i)
        {
            if (chamberReverseOrder == false)
            {
                return i;
            }
            return (chipChamberSize - i - 1);
        }

        /// <summary>
        /// Convert a chip index of a chamber to a block index of a chamber.  The
        /// block index of a chamber will range from 0 to block size - 1.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private int ChipToBlockChamberIndex(int c)
        {
            return c % blockChamberSize;
        }

        /// <summary>
        /// Convert an image index of a chamber containing either a reagent or sample to
        /// a chip inlet index number.
        /// </summary>
        /// <param name="i"> The image chamber index.</param>
        /// <returns> The inlet index.</returns>
        public int ImageToInlet(int i)
        {
            Tuple<int, int> bcb = this.ImageToBlock(i);
            int b = bcb.Item1;
            int cb = bcb.Item2;
            return this.BlockToInlet(b, cb);
        }
    }
}
