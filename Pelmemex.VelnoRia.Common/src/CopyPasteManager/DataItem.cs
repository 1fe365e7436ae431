/*
 * Holds one named grid of values converted to a single .NET type, plus the result of the last
 * paste into it. ParseDataBlock clears the grid, checks the block against the selection with
 * FitTest, and converts each string with Convert.ChangeType at the selection offset. DataToString
 * writes the grid back out as tab-separated text. ApplyDataMask blanks cells using another item's
 * grid. Labels and aliases are matched with the item's own CaseSensitive setting.
 */
namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
	/// Summary description for DataItem.
	/// </summary>
	public class DataItem
	{
		private bool	bCaseSensitive;
		private bool	bUserSelectable = true;
        private string  strDataItemLabel = "";

        /// <summary>
        /// Extra names this item answers to, both when block labels are matched and in the
        /// handler's lookups.
        /// </summary>
        private List<string> arLabelAliases = new List<string>();

		private Type	tDataItemType = typeof(string);
		
		private Size		szDataGridSize = new System.Drawing.Size(0,0);
		
		private object[,] arDataArray = new object[0,0];
		private PasteHandlerResult	pasteResult = PasteHandlerResult.eNoData;
		
		public bool UserSelectable
		{
			get
			{
				return this.bUserSelectable;
			}
			set
			{
				this.bUserSelectable = value;
			}
		}

        public string DataItemLabel
        {
            get
            {
                return this.strDataItemLabel;
            }
            set
            {
                this.strDataItemLabel = value;
            }
        }
       
        /// <summary>
        /// Compares upper-cased text unless the item is case-sensitive.
        /// </summary>
        public bool IsLabelAlias(string strAlias)
        {
            for (int i = 0; i < arLabelAliases.Count; i++)
            {
                if (this.bCaseSensitive)
                {
                    if (arLabelAliases[i] == strAlias)
                    {
                        return true;
                    }
                }
                else
                {
                    if (arLabelAliases[i].ToUpper() == strAlias.ToUpper())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An alias that already matches under the current case rule is not added twice.
        /// </summary>
        public void AddAlias(string strAlias)
        {
            if (!IsLabelAlias(strAlias))
            {
                arLabelAliases.Add(strAlias);
            }
        }

        public bool CaseSensitive
        {
            get
            {
                return this.bCaseSensitive;
            }
            set
            {
                this.bCaseSensitive = value;
            }
        }
        
        public Type DataItemType
		{
			get
			{
				return this.tDataItemType;
			}
			set
			{
				this.tDataItemType = value;
			}
		}
		
		public Size DataGridSize
		{
			get
			{
				return this.szDataGridSize;
			}
			set
			{
				// Resizing discards all values and resets PasteResult to eNoData.
				this.szDataGridSize = value;
				this.ClearData();
			}
		}
        
        public object[,] DataArray
		{
			get
			{
				return this.arDataArray;
			}
		}
		
		public PasteHandlerResult PasteResult
		{
			get
			{
				return this.pasteResult;
			}
		}
		
		public DataItem(string strLabel) 
		{
			this.strDataItemLabel = strLabel;
			// The default grid size is 0x0, so this array is empty until DataGridSize is set.
			this.arDataArray = new Object[this.szDataGridSize.Width,this.szDataGridSize.Height];
		}

		public void ClearData()
		{
			this.pasteResult = PasteHandlerResult.eNoData;
			this.arDataArray = new Object[this.DataGridSize.Height,this.DataGridSize.Width];
			for (int yDexY = 0; yDexY < this.DataGridSize.Height; yDexY++)
			{
				for (int xDexX = 0; xDexX < this.DataGridSize.Width; xDexX++)
				{
					this.arDataArray[yDexY,xDexX] = null;
				}
			}
		}
		public bool ContainsData()
		{
			for (int yDexY = 0; yDexY < this.DataGridSize.Height; yDexY++)
			{
				for (int xDexX = 0; xDexX < this.DataGridSize.Width; xDexX++)
				{
					if (this.arDataArray[yDexY,xDexX] != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Clears each of this item's cells where the mask cell is null or prints as an empty
		/// string. Does nothing when the mask is null or its grid size differs from this one.
		/// </summary>
		public void ApplyDataMask(DataItem mask)
		{
			if (null == mask)
			{
				return;
			}
			if (mask.DataGridSize != this.DataGridSize)
			{
				return;
			}

			for (int i = 0; i < this.DataGridSize.Height; i++)
			{
				for (int j = 0; j < this.DataGridSize.Width; j++)
				{
					object mascObject = mask.DataArray[i,j];
					if (null == mascObject ||
						mascObject.ToString() == string.Empty)
					{
						this.arDataArray[i,j] = null;
					}
				}
			}	
		}
		/// <summary>
		/// The block must always fit the whole grid. For a one-cell selection, it must also fit
		/// when placed at that cell: a 3x3 block at row 8 of a 10-row grid fails because 8 + 3 = 11
		/// &gt; 10. For a larger selection, the block must not exceed the selection's size. An
		/// empty selection gets only the first check.
		/// </summary>
		public bool FitTest(DataBlock block, Rectangle rcSelection)
		{
			if (block.nHeight > this.szDataGridSize.Height ||
				block.nWidth > this.szDataGridSize.Width)
			{
				return false;
			}

            if (rcSelection.Width == 1 && rcSelection.Height == 1)
            {
                if ((rcSelection.Top + block.nHeight) > this.szDataGridSize.Height ||
                    (rcSelection.Left + block.nWidth) > this.szDataGridSize.Width)
                {
                    return false;
                }
            }
            else if (rcSelection.Width > 0 && rcSelection.Height > 0)
            {
                if ((block.nHeight > rcSelection.Height || block.nWidth > rcSelection.Width))
                {
                    return false;
                }
            }
			return true;
		}
        public override string ToString()
        {
            return this.strDataItemLabel;
        }
        public string DataToString()
        {
            return DataToString(new Rectangle(0, 0, this.szDataGridSize.Width, this.szDataGridSize.Height), null);
        }

		/// <summary>
		/// Clamps the rectangle to the grid and then writes a label line followed by tab-separated
		/// rows.
		/// </summary>
		public string DataToString(Rectangle rcSelection, DataItem cellMask)
		{
            int top = rcSelection.Top;
            if (top < 0)
                top = 0;
            int bottom = rcSelection.Bottom;
            if (bottom >= this.szDataGridSize.Height)
                bottom = this.szDataGridSize.Height;
            int left = rcSelection.Left;
            if (left < 0)
                left = 0;
            int right = rcSelection.Right;
            if (right >= this.szDataGridSize.Width)
                right = this.szDataGridSize.Width;

            StringBuilder sb = new StringBuilder();

            // Set when any cell in the range is null. The header then becomes label, row count and
            // column count joined by tabs; for example, a 2x3 range with one gap gives
            // "Temp\t2\t3", where "Temp" stands for the item's label. A fully filled range gives
            // just the label.
            bool bRaggedData = false;
            for (int Y = top; Y < bottom; Y++)
			{
				for (int x = left; x < right; x++)
				{
					if (this.arDataArray[Y, x] == null)
					{
						bRaggedData = true;
						break;
					}
				}
			}
            string szHeader = this.strDataItemLabel + "\t" + (bottom - top).ToString() + 
                                                      "\t" + (right - left).ToString();
            if (!bRaggedData)
            {
                szHeader = this.strDataItemLabel;
            }
			

            sb.AppendLine(szHeader);

			if (this.arDataArray.Length > 0)
			{
				for (int Y = top; Y < bottom; Y++)
				{
					string sDataRow = "";
					for (int x = left; x < right; x++)
					{
						if (x > left)
						{
							sDataRow += "\t";
						}
						// When the mask holds data, cells it leaves null are written empty, so
						// unselected cells inside the bounding box copy as blanks.
						if (cellMask != null && cellMask.ContainsData())
						{
							if (cellMask.DataArray[Y,x] == null)
							{
								sDataRow = sDataRow + "";
							}
							else
							{
								sDataRow += this.arDataArray[Y,x]?.ToString();
							}
						}
						else
						{
							sDataRow += this.arDataArray[Y,x]?.ToString();
						}
					}
                    sb.AppendLine(sDataRow);
				}
			}
            return sb.ToString();
		}

		/// <summary>
		/// Clears the grid first, so a failed parse leaves the item with failure status and no
		/// earlier values. Blocks are placed at the selection's top-left corner and empty strings
		/// become null. A conversion exception stops the loop and sets eFailedTypeCast, keeping the
		/// cells already converted.
		/// </summary>
		public bool ParseDataBlock(DataBlock block, Rectangle rcSelection)
		{
			if (null == block)
			{
				return false;
			}
			
			this.ClearData();

			if (!FitTest(block, rcSelection))
			{
				this.pasteResult = PasteHandlerResult.eFailedFitTest;
				return false;
			}

			try
			{
				for (int i = 0; i < block.nHeight; i++)
				{
					for (int j = 0; j < block.nWidth; j++)
					{
						string strData = block.arData[i,j];
						if (strData == null || strData == string.Empty)
						{	
							this.arDataArray[i + rcSelection.Top, j + rcSelection.Left] = null;
						}
						else
						{	
							// Convert.ChangeType uses the current culture, so number formats in
							// the pasted text must match it.
							this.arDataArray[i + rcSelection.Top, j + rcSelection.Left] = Convert.ChangeType(strData, this.tDataItemType);
						}
					}
				}
				
			}
			catch
			{
				this.pasteResult = PasteHandlerResult.eFailedTypeCast;
				return false;
			}
			this.pasteResult = PasteHandlerResult.eSuccess;
			return true;
		}
	}
}
