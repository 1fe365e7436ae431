/*
 * Pastes tab-delimited clipboard text into a set of named, typed data grids, and copies those
 * grids back to the clipboard as text. A paste runs in this order: ProcessClipboard reads the
 * clipboard into blocks, ProcessBlockHeaders counts the leading label rows, DeconstructBlocks
 * splits each block into one DataBlock per label, and CreateMapBlockLookupHash matches each
 * DataBlock to a DataItem by label or alias. The user may then be asked about blocks that matched
 * nothing, each matched item parses its block at the selection, and the built-in "Cell Mask" item
 * blanks cells in the others. A copy runs through GenerateOutputString, which writes the mask
 * first when the selection is not a full rectangle and then each item that holds data. Both
 * directions store the computed selection rectangle in the shared rcSelection field.
 */
namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using System;
    using System.Windows.Forms;
    using System.Collections;
    using System.Drawing;
    using System.Text;

    /// <summary>
    /// Summary description for CopyPasteHandler.
    /// </summary>
    public class CopyPasteHandler : System.ComponentModel.Component
    {
        /// <summary>
        /// Label of the built-in mask item that Init adds; both the copy and paste paths find the
        /// mask through GetDataItem with this label.
        /// </summary>
        static readonly private string CellMaskLabel = "Cell Mask";
		/// <summary>
		/// Grid size pushed to every item through SetDataItemGridSizes and AddDataItem; it is also
		/// the selection used when none is given.
		/// </summary>
		private System.Drawing.Size szMaxDataGridSize = new System.Drawing.Size(0,0);
		/// <summary>
		/// Last selection rectangle, set by both GenerateOutputString and ProcessClipboard and read
		/// back through SelectionRectangle.
		/// </summary>
		private Rectangle			rcSelection = new Rectangle(0,0,0,0);
		private bool bDoFitTest = true;
		/// <summary>
		/// When true, hides the copy-failure box and the type-cast and fit-test paste error boxes;
		/// the "no data selected" and "no clipboard text" boxes are shown either way.
		/// </summary>
		private bool bSilent;
		/// <summary>
		/// When false, ProcessClipboard asks nothing, and blocks whose label matches no item are
		/// left unmapped and not parsed.
		/// </summary>
		private bool bPromptUserSelectUnknownDataItem = true;
		private System.ComponentModel.IContainer components;

        #region GetGetSetSilent
        public System.Drawing.Size MaxDataGridSize 
        { 
            get 
            { 
                return szMaxDataGridSize; 
            }
            set
            {
                // The field is set before SetDataItemGridSizes runs because that method reads it;
                // resizing an item also clears its data.
                this.szMaxDataGridSize = value;
                this.SetDataItemGridSizes();
            }
        }
        public Rectangle SelectionRectangle 
        { 
            get 
            { 
                return rcSelection; 
            }
        }

		public bool Silent
		{
			get
			{
				return this.bSilent;
			}
			set
			{
				this.bSilent = value;
			}
		}

		public bool DoFitTesting
		{
			get
			{
				return this.bDoFitTest;
			}
			set
			{
				this.bDoFitTest = value;
			}
		}

		public bool PromptUserSelectUnknownDataItem
		{
			get
			{
				return this.bPromptUserSelectUnknownDataItem;
			}
			set
			{
				this.bPromptUserSelectUnknownDataItem = value;
			}
		}
        public List<DataItem> DataItems
        {
            get
            {
                return this.arDataItems;
            }
		}
        #endregion

        /// <summary>
        /// Order matters: the mask added by Init comes first, copy output follows this order, and
        /// the first item in this order with a type-cast or fit-test failure is the one
        /// ProcessClipboard reports.
        /// </summary>
        private List<DataItem>	arDataItems = new List<DataItem>();
		private bool bExportCopyMask = true;


		public CopyPasteHandler()
		{
			// This call is needed for the Windows.Forms Designer.
			InitializeComponent();

			Init();
		}

		public CopyPasteHandler(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);

			///
			/// This call is needed for the Windows.Forms Designer.
			///
			InitializeComponent();

			Init();
		}

		/// <summary>
		/// Removes every item, including those added through AddDataItem, and re-adds only the
		/// mask. The new mask keeps a 0x0 grid until MaxDataGridSize is set again, and it is typed
		/// int so pasted mask cells convert to integers.
		/// </summary>
		public void Init()
		{
			this.arDataItems.Clear();

            DataItem cellMaskItem = new DataItem(CopyPasteHandler.CellMaskLabel);
			cellMaskItem.UserSelectable = false;
			cellMaskItem.DataItemType = typeof(int);
			this.DataItems.Add(cellMaskItem);
		}
		/// <summary>
		/// For each block mapped to null, shows a dialog listing all current items. OK with a
		/// selection trims the chosen header rows, relabels the block and maps it. Any other result
		/// except Abort leaves the block unmapped. Returns OK at once when nothing is unmapped.
		/// </summary>
		private System.Windows.Forms.DialogResult UserSelectUnknownDataBlock(Hashtable blockMapToItem)
		{
			int nUnknownCount = 0;
			foreach(DictionaryEntry block in blockMapToItem)
			{
				if (null == block.Value)
				{
					nUnknownCount ++;
				}
			}

			if (nUnknownCount == 0)
			{
				return System.Windows.Forms.DialogResult.OK;
			}


			// Choices are gathered here and written back after the loop, because changing
			// blockMapToItem while a foreach enumerates it would make the enumerator throw.
			Hashtable updatedDataItems = new Hashtable();

			foreach(DictionaryEntry dataLookUp in blockMapToItem)
			{
				if (null != dataLookUp.Key)
				{
					DataBlock datablock = dataLookUp.Key as DataBlock;
					if (null == dataLookUp.Value)
					{
						PasteHandlerSelectDataItemDlg dlg = new PasteHandlerSelectDataItemDlg();
						dlg.DataBlock = datablock;

						for (int i = 0; i < this.arDataItems.Count; i++)
						{
							dlg.DataItems.Add(this.arDataItems[i]);
						}
						System.Windows.Forms.DialogResult dr = dlg.ShowDialog();
						if (dr == System.Windows.Forms.DialogResult.OK)
						{
							if (dlg.Selection != null)
							{
                                datablock.TrimHeaderRows(dlg.NumberOfHeaderRows);
								updatedDataItems[datablock] = dlg.Selection;
								datablock.szLabel = dlg.Selection.DataItemLabel;
							}
						}
						else if (dr == System.Windows.Forms.DialogResult.Abort)
						{
							dlg.Dispose();
							// Aborting returns before the write-back loop, so choices already made
							// for earlier blocks are discarded as well.
							return System.Windows.Forms.DialogResult.Abort;
						}
						dlg.Dispose();
					}
				}
			}

			foreach(DictionaryEntry updateDataItem in updatedDataItems)
			{
				if (null != updateDataItem.Key)
				{
					DataBlock datablock = updateDataItem.Key as DataBlock;
					DataItem dataitem = updateDataItem.Value as DataItem;
					blockMapToItem[datablock] = dataitem;
				}
			} 
			return System.Windows.Forms.DialogResult.OK;
		}

        /// <summary>
        /// Maps each non-null DataBlock to the item whose label or alias equals the block's label,
        /// or to null when none matches. DataBlock does not override Equals or GetHashCode, so keys
        /// are compared by reference and blocks with equal labels stay separate entries.
        /// </summary>
        private Hashtable CreateMapBlockLookupHash(List<DataBlock> arDataBlocks)
        {
			if (null == arDataBlocks)
			{
				return null;
			}

			Hashtable lookUpHash = new Hashtable();
            
			for (int j = 0; j < arDataBlocks.Count; j++)
			{
                DataBlock datablock = arDataBlocks[j];
				if (datablock != null)
				{
					DataItem item = this.GetDataItem(datablock.szLabel);
					lookUpHash[datablock] = item;
				}
			}
			return lookUpHash;
		}


		/// <summary>
		/// Same matching rule as GetDataItem: the exact label for case-sensitive items, the
		/// upper-cased label otherwise, and then the item's aliases. This method returns only
		/// whether a match exists.
		/// </summary>
		private bool IsDataItem(string strItem)
		{
			for (int i = 0; i < this.arDataItems.Count; i++)
			{
				DataItem dataitem = this.arDataItems[i];

				if (dataitem.CaseSensitive)
				{
					if (dataitem.DataItemLabel == strItem)
					{
						return true;
					}
					else
					{	
						if (dataitem.IsLabelAlias(strItem))
						{
							return true;
						}
					}
				}
				else
				{
					if (dataitem.DataItemLabel.ToUpper() == strItem.ToUpper())
					{
						return true;
					}
					else
					{
						if (dataitem.IsLabelAlias(strItem))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Sets each block's NumberOfHeaders to the count of consecutive rows, starting at row 0,
        /// whose first cell names a known item. For example, first cells "A", "B", "1.5" with A and
        /// B known give 2; if the first row is not a label, the count is 0.
        /// </summary>
        private void ProcessBlockHeaders(CSVReaderWriter csvReader)
        {
			if (null == csvReader)
			{
				return;
			}

			for (int i = 0; i < csvReader.Blocks.Length; i++)
			{
				CSVReaderWriter.CSVReaderBlock block = csvReader.Blocks[i];
				if (block != null)
				{
                    // Block must have data
                    if ((block.NumberDataColumns == 0) ||
                        (block.NumberDataRows == 0))
                        continue;

					int headerRows = 0;
					for (int y = 0; y < block.NumberDataRows; y++)
					{
						string str = "";
						block.GetDataItem(y, 0, out str);
						if (this.IsDataItem(str) == false)
						{	
							break;
						}
						headerRows ++;
					}
					block.NumberOfHeaders = headerRows;
				}
			}

		}



        /// <summary>
        /// Turns each reader block into DataBlocks and appends them to arDataBlocks. A block
        /// without headers becomes one unlabeled DataBlock holding all its cells; a block with N
        /// headers becomes N labeled DataBlocks, with row Y going to the header at index Y mod N.
        /// </summary>
        private void DeconstructBlocks(CSVReaderWriter csvReader, List<DataBlock> arDataBlocks)
        {
			if (null == csvReader)
			{
				return;
			}

			for (int i = 0; i < csvReader.Blocks.Length; i++)
			{
				CSVReaderWriter.CSVReaderBlock block = csvReader.Blocks[i];
				if (null != block)
				{
					if (block.NumberOfHeaders == 0)
					{
						DataBlock datablock = new DataBlock();
						// An empty label matches no item, so this block can only be mapped by the
						// user in UserSelectUnknownDataBlock.
						datablock.szLabel = "";
						datablock.nHeight = block.NumberDataRows;
						datablock.nWidth = block.NumberDataColumns;
						
						datablock.arData = new String[datablock.nHeight, datablock.nWidth];
						for (int y = 0; y < datablock.nHeight; y++)
						{
							for (int x = 0; x < datablock.nWidth; x++)
							{
								String str = "";
								block.GetDataItem(y, x, out str);
								datablock.arData[y, x] = str;
							}
						}
                        arDataBlocks.Add(datablock);
					}
					else
					{
						for (int h = 0; h < block.NumberOfHeaders; h++)
						{
							string headerText;
							block.GetHeaderItem(h, 0, out headerText);

							DataBlock datablock = new DataBlock();
							datablock.szLabel = headerText;
							// This is the count of rows h, h+N, h+2N and so on, rounded up. With 7
							// data rows and N = 2: header 0 gets (7-0+1)/2 = 4 rows (0, 2, 4, 6)
							// and header 1 gets (7-1+1)/2 = 3 rows (1, 3, 5).
							datablock.nHeight = (block.NumberDataRows - h + block.NumberOfHeaders - 1) / block.NumberOfHeaders;
							datablock.nWidth = block.NumberDataColumns;

							datablock.arData = new String[datablock.nHeight, datablock.nWidth];
							// Next row to fill in the new DataBlock, which advances by one for
							// every N reader rows.
							int dataBlockOffset = 0;
							for (int Y = h; Y < block.NumberDataRows; Y += block.NumberOfHeaders)
							{
								for (int x = 0; x < datablock.nWidth; x++)
								{
									string str = "";
									block.GetDataItem(Y, x, out str);
									datablock.arData[dataBlockOffset, x] = str;
								}
								dataBlockOffset++;
							}
                            arDataBlocks.Add(datablock);
						}
					}
				}
			}

		}

        /// <summary>
        /// Resets every item, the mask included, to an empty grid with result eNoData; the grid
        /// sizes are kept.
        /// </summary>
        public void ClearItemData()
        {
			for (int i = 0; i < this.arDataItems.Count; i++)
            {
				DataItem dataitem = this.arDataItems[i];
				if (null != dataitem)
				{
					dataitem.ClearData();
				}
			}
		}
        /// <summary>
        /// Convenience overloads that act on every registered item.
        /// </summary>
        public bool GenerateOutputString(List<Point> arSelection, out string strOutput)
        {
            strOutput = "";
            return GenerateOutputString(this.arDataItems, arSelection, out strOutput);
        }
        public void CopyDataItemsToClipboard(List<Point> arSelection)
        {
            CopyDataItemsToClipboard(this.arDataItems, arSelection);
        }

        /// <summary>
        /// With no points, returns the whole grid. Otherwise returns the bounding box of the
        /// points. Example: points (2,3) and (4,5) in a 10x10 grid give left 2, right 4, top 3,
        /// bottom 5, which is Rectangle(2, 3, 3, 3). The starting extremes are the grid edges, so
        /// the box always reaches column 0 or row 0 unless some point lies further out.
        /// </summary>
        Rectangle GetSelectionRect(List<Point> arSelection)
        {
            Rectangle rcSelection = new Rectangle(0, 0, this.szMaxDataGridSize.Width, this.szMaxDataGridSize.Height);
            if (arSelection == null)
                return rcSelection;

            if (arSelection.Count == 0)
                return rcSelection;

            int nTop = this.szMaxDataGridSize.Height - 1;
            int nBottom = 0;
            int nLeft = this.szMaxDataGridSize.Width - 1;
            int nRight = 0;
            foreach (Point ptSelection in arSelection)
            {
                if (ptSelection.X < nLeft)
                    nLeft = ptSelection.X;
                if (ptSelection.X > nRight)
                    nRight = ptSelection.X;
                if (ptSelection.Y < nTop)
                    nTop = ptSelection.Y;
                if (ptSelection.Y > nBottom)
                    nBottom = ptSelection.Y;
            }

            return new Rectangle(nLeft, nTop, nRight - nLeft + 1, nBottom - nTop + 1);
        }
		public bool ExportCopyMask
		{
			get
			{
				return this.bExportCopyMask;
			}
			set
			{
				this.bExportCopyMask = value;
			}
		}

        /// <summary>
        /// Always returns true. Every item except the mask that holds data is written over the
        /// selection rectangle, one block after another, each ending with a line break.
        /// </summary>
        public bool GenerateOutputString(List<DataItem> dataItems, List<Point> arSelection, out string strOutput)
        {
            strOutput = "";

			StringBuilder sb = new System.Text.StringBuilder();

            rcSelection = GetSelectionRect(arSelection);
            // A selection smaller than its bounding box has gaps. For example, an L-shaped
            // selection of 3 cells in a 2x2 box gives 4 > 3, so the mask is built and written
            // first. Only the count of points is compared, so duplicate points count as extra
            // cells.
            if (null != arSelection &&
                arSelection.Count > 0 &&
                ((rcSelection.Width * rcSelection.Height) > arSelection.Count)) 
			{
                DataItem cellMask = this.GetDataItem(CopyPasteHandler.CellMaskLabel);
				if (null != cellMask && this.bExportCopyMask)
				{
					// The mask grid is rebuilt from scratch; selected cells are set to 1 and all
					// other cells stay null.
					cellMask.ClearData();
					for (int i = 0; i < arSelection.Count; i++)
					{
                        Point point = arSelection[i];
                        // Points outside the mask grid are skipped. The grid is the
                        // MaxDataGridSize given to the mask, which is 0x0 until that size is set.
                        if (point.X < cellMask.DataGridSize.Width)
                        {
                            if (point.Y < cellMask.DataGridSize.Height)
                            {
                                cellMask.DataArray[point.Y, point.X] = 1;
                            }
                        }
					}
                    sb.AppendLine(cellMask.DataToString(rcSelection,null));
				}
			}

            for (int i = 0; i < dataItems.Count; i++)
			{
                DataItem dataitem = dataItems[i];
                if (dataitem != null &&
                    dataitem.DataItemLabel != CellMaskLabel)
				{
                    // The mask is passed whether or not it was just rebuilt; DataToString uses it
                    // only when it holds any non-null cell.
                    DataItem mask = this.GetDataItem(CopyPasteHandler.CellMaskLabel);


					if (dataitem.ContainsData())
					{
                        sb.AppendLine(dataitem.DataToString(rcSelection, mask));
					}
				}
			}
			strOutput = sb.ToString();
            return true;
        }
        /// <summary>
        /// An empty or null selection shows a message and copies nothing. Any exception from
        /// building the text or setting the clipboard is caught, and a message is shown unless
        /// Silent is set.
        /// </summary>
        public void CopyDataItemsToClipboard(List<DataItem> dataItems, List<Point> arSelection)
        {
            if (null == arSelection || arSelection.Count < 1)
            {
                MessageBox.Show("No data was selected for coping to clipboard.",
                                "Copy Data to Clipboard");
                return;
            }

            try
            {
                string strOutput = "";
                if (GenerateOutputString(dataItems, arSelection, out strOutput))
                {
                    Clipboard.SetText(strOutput);
                }
            }
            catch
            {
                if (!this.bSilent)
                {
                    MessageBox.Show("The data could not be copied to the clipboard.",
                                    "Copy Data to Clipboard");
                }
            }
        }
		public PasteHandlerResult ProcessClipboard()
        {
            return this.ProcessClipboard(null);
		}

        /// <summary>
        /// Returns eSuccess only when every item ends in eSuccess or eNoData. A null selection
        /// means the whole grid, so single blocks are placed at row 0, column 0. Any exception
        /// inside the try block, including one from a dialog, becomes eFail.
        /// </summary>
        public PasteHandlerResult ProcessClipboard(List<Point> arSelection)
        {
            //Clear all the prior items in the CopyPasteManager DataItems.
			this.ClearItemData();

			// Must run before parsing, because ParseDataBlock offsets each block by this
			// rectangle's top-left corner and FitTest checks against its size.
			this.rcSelection = GetSelectionRect(arSelection);

            if (!Clipboard.ContainsText())
            {
                MessageBox.Show("No apppropriate data in clipboard.", 
                                    "Paste from Clipboard");
                return PasteHandlerResult.eNoClipboardText;
            }

            
            CSVReaderWriter reader = new CSVReaderWriter();
            reader.LookForBlockSize = true;
            try
            {
                if (!reader.ReadClipboard())
                {
                    return PasteHandlerResult.eFail;
                }

                if (reader.Blocks.Length == 0)
                {
                    return PasteHandlerResult.eNoDetectedBlocks;
                }

                // Header counts must be set before DeconstructBlocks, which splits rows by them.
                ProcessBlockHeaders(reader);

                List<DataBlock> arDataBlocks = new List<DataBlock>();
                DeconstructBlocks(reader, arDataBlocks);

                Hashtable lookUpHash = CreateMapBlockLookupHash(arDataBlocks);

				if (null == lookUpHash)
				{
					return PasteHandlerResult.eFail;
				}

				if (this.bPromptUserSelectUnknownDataItem)
				{	
					if (this.UserSelectUnknownDataBlock(lookUpHash) == System.Windows.Forms.DialogResult.Abort)
					{
						return PasteHandlerResult.eUserCancel;
					}
				}
				// Each item is cleared and refilled by ParseDataBlock. Unmapped blocks are
				// skipped, so their items keep eNoData. If two blocks map to one item, the last
				// block parsed replaces the first.
				foreach(DictionaryEntry dataLookUp in lookUpHash)
				{
					if (null != dataLookUp.Key)
					{
						DataBlock datablock = dataLookUp.Key as DataBlock;
						DataItem dataitem = dataLookUp.Value as DataItem;

						if (null != dataitem)
						{
							dataitem.ParseDataBlock(datablock, this.rcSelection);
						}
					}
				}

				// The mask is applied only when a mask block was pasted in this same call. Cells
				// of other items are set to null wherever the mask cell is blank or null, while a
				// pasted 0 is kept as a value.
				DataItem cellMask = this.GetDataItem(CopyPasteHandler.CellMaskLabel);	
				if (null != cellMask && cellMask.PasteResult == PasteHandlerResult.eSuccess)
				{
                    for (int i = 0; i < this.DataItems.Count; i++)
                    {
                        DataItem item = this.DataItems[i];
						if (item != null && item != cellMask )
						{
							item.ApplyDataMask(cellMask);
						}
					}
				}

				// Items are checked in list order; the first one with a type-cast or fit-test
				// failure decides the result, and later items are not examined.
				int successCount = 0;
				int noDataCount = 0;
				for (int i = 0; i < this.arDataItems.Count; i++)
				{
					DataItem item = this.arDataItems[i];
					if (item != null)
					{
						if (item.PasteResult == PasteHandlerResult.eSuccess)
						{
							successCount++;
						}
						if (item.PasteResult == PasteHandlerResult.eNoData)
						{
							noDataCount++;
						}
						if (item.PasteResult == PasteHandlerResult.eFailedTypeCast)
						{
							if (!this.bSilent)
							{
								MessageBox.Show("The data for item " + item.DataItemLabel +
												" failed to convert to the specified type.",
											   "Paste Error",
											    MessageBoxButtons.OK,
												MessageBoxIcon.Error);
							}
							return item.PasteResult;
						}
						if (item.PasteResult == PasteHandlerResult.eFailedFitTest)
						{
							if (!this.bSilent)
							{
								MessageBox.Show("The data for item " + item.DataItemLabel +
												" does not fit in the available region.",
												"Paste Error",
												MessageBoxButtons.OK,
												MessageBoxIcon.Error);
							}
							return item.PasteResult;
						}

					}
				}
				// Any other result on any item, including the mask, makes the paste count as a
				// failure.
				if (successCount + noDataCount != this.arDataItems.Count)
				{
					return PasteHandlerResult.eFail;
				}
			}
			catch
			{
				return PasteHandlerResult.eFail;
			}

			return PasteHandlerResult.eSuccess;
		}

		/// <summary>
		/// Setting an item's DataGridSize clears its data and resets its result to eNoData.
		/// </summary>
		private void SetDataItemGridSizes()
		{
			for (int i = 0; i < this.arDataItems.Count; i++)
			{
				DataItem dataitem = this.arDataItems[i];
				if (dataitem != null)
				{
					dataitem.DataGridSize = this.szMaxDataGridSize;
				}
			}
		}
		/// <summary>
		/// Returns the first non-null item whose label matches (exactly when the item is
		/// case-sensitive, otherwise by comparing upper-cased text) or whose alias list contains
		/// the text; returns null when none matches.
		/// </summary>
		public DataItem GetDataItem(string szDataLabel)
		{
			for (int i = 0; i < this.arDataItems.Count; i++)
			{
				DataItem dataitem = this.arDataItems[i];
				if (dataitem != null)
				{
					if (dataitem.CaseSensitive)
					{
						if (dataitem.DataItemLabel == szDataLabel)
						{
							return dataitem;
						}
						else 
							if (dataitem.IsLabelAlias(szDataLabel))
						{
							return dataitem;
						}
					}
					else
					{
						if (dataitem.DataItemLabel.ToUpper() == szDataLabel.ToUpper())
						{
							return dataitem;
						}
						else 
							if (dataitem.IsLabelAlias(szDataLabel))
						{
							return dataitem;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// If the label or an alias already matches an existing item, that item is returned and
		/// nothing is added. A new item gets the current MaxDataGridSize so that its grid lines up
		/// with the mask.
		/// </summary>
		public DataItem AddDataItem(string szDataLabel)
		{
			DataItem existingItem = this.GetDataItem(szDataLabel);
			if (existingItem != null)
			{
				return existingItem;
			}
			DataItem newItem = new DataItem(szDataLabel);
			newItem.DataGridSize = this.szMaxDataGridSize;
			this.arDataItems.Add(newItem);
			return newItem;
		}
        #region .NET Code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
        }
        #endregion

		#endregion

    }
}
