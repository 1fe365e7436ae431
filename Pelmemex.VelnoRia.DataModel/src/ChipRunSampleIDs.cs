using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Sample IDs (barcodes) of a run by image chamber column and row, both from 0.
    /// </summary>
    [Serializable]
    public class ChipRunSampleIDs
    {
        private string[,] sampleIDs;

        public ChipRunSampleIDs(int numberOfColumns, int numberOfRows)
        {
            sampleIDs = new string[numberOfColumns, numberOfRows];
        }

        public string this[int column, int row]
        {
            get { return sampleIDs[column, row]; }
            set { sampleIDs[column, row] = value; }
        }
    }
}
