/*
 * Holds one pasted rectangle of raw strings with an optional label. DeconstructBlocks in the
 * handler fills it, and a DataItem later converts its cells. nHeight and nWidth must match the
 * dimensions of arData, because every loop here uses them as its bounds.
 */
namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    using System.Text;

    /// <summary>
	/// Summary description for DataBlock.
	/// </summary>
	public class DataBlock
	{
		/// <summary>
		/// Indexed [row, column].
		/// </summary>
		public string[,] arData;
		
		public string szLabel = "";
		public int nWidth;
		public int nHeight;

		public DataBlock()
		{
		}

		/// <summary>
		/// Writes rows on separate lines with cells joined by tabs; gives an empty string when
		/// there is no data.
		/// </summary>
		public override string ToString()
		{
            StringBuilder sb = new StringBuilder();
			if (this.arData != null && this.arData.Length > 0)
			{
				for (int y = 0; y < this.nHeight; y++)
				{
					string sDataRow = "";
					for (int x = 0; x < this.nWidth; x++)
					{
						if (x > 0)
						{
							sDataRow += "\t";
						}
						sDataRow += this.arData[y,x];
					}
                    sb.AppendLine(sDataRow);
				}
			}
            return sb.ToString();
		}

        /// <summary>
        /// Removes the first nHeaderRows rows by copying all cells, then refilling a smaller array.
        /// For example, 5 rows with 2 header rows leaves rows 2 to 4 as rows 0 to 2. Returns false
        /// and changes nothing when there is no data or when nHeaderRows exceeds nHeight; equal
        /// values leave zero rows.
        /// </summary>
        public bool TrimHeaderRows(int nHeaderRows)
        {
            if (null == this.arData)
            {
                return false;
            }
            if (nHeaderRows > this.nHeight)
            {
                return false;
            }
            string[,] newData = new string[this.nHeight, this.nWidth];
            for (int y = 0; y < this.nHeight; y++)
            {
                for (int x = 0; x < this.nWidth; x++)
                {
                    newData[y, x] = this.arData[y, x];
                }
            }

            this.nHeight = this.nHeight - nHeaderRows;
            this.arData = new string[this.nHeight, this.nWidth];
            for (int y = 0; y < this.nHeight; y++)
            {
                for (int x = 0; x < this.nWidth; x++)
                {
                    this.arData[y, x] = newData[y + nHeaderRows, x];
                }
            }
            return true;
        }
	}
}
