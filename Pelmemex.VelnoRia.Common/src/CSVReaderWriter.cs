/*
 * Parses comma- or tab-separated text from a file or the clipboard into blocks of lines separated
 * by blank lines, and writes those blocks back out. A read first scans the whole input to choose
 * the separator, then reads it again, splitting each line and collecting the fields into a
 * CSVReaderBlock's rawData until a blank line or an embedded size limit closes the block. Closing
 * a block calls ProcessRawData, which divides rawData into a header grid and a data grid according
 * to DataLayout and NumberOfHeaders. Lookups, header tests and ToString all work on those two
 * grids. Writing renders each block with ToString and leaves an empty line between blocks.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Owns the list of blocks and the split characters chosen for the last read. ReadStream clears
	/// the list before reading, so blocks from an earlier read do not carry over.
	/// </summary>
	public class CSVReaderWriter
	{
		#region Block Class
		/// <summary>
		/// One run of consecutive non-blank lines. rawData keeps the split lines as they were read,
		/// and header and data are rebuilt from it. Changing the layout or the header count after a
		/// read therefore regroups the same lines instead of losing them.
		/// </summary>
		public class CSVReaderBlock
		{
			#region Enums, Consts, Delegates

			#endregion
			#region Data Members

			/// <summary>
			/// Used only by ToString. It starts as the first character of the configured delimiter
			/// and is replaced through Delimiter, which WriteFile and WriteClipboard set.
			/// </summary>
			private char cSeperator = Utilities.CSVDelimitor()[0];
			/// <summary>
			/// Selects which header row (eRows) or header column (eColumns) FindHeaderIndex scans
			/// for names.
			/// </summary>
			private int indexHeader = 0;
			/// <summary>
			/// Header grid dimensions are derived in InitDataGrid from the layout and are not set
			/// directly.
			/// </summary>
			private int numberHeaderRows = 0;
			private int numberHeaderColumns = 0;
			/// <summary>
			/// Number of leading lines (eRows), or leading fields of each line (eColumns), that are
			/// treated as header rather than data.
			/// </summary>
			private int numberOfHeaders = 0;
			private Layout dataLayout = Layout.eRows;
			private int numberColumns = 0;
			private int numberRows = 0;

			/// <summary>
			/// Each entry is one line's fields as a string[]. Lines may differ in length, and the
			/// longest line sets the column count.
			/// </summary>
			public ArrayList		rawData = new ArrayList();
            /// <summary>
            /// Sized numberHeaderRows by numberHeaderColumns; cells not filled from rawData stay
            /// empty strings.
            /// </summary>
            public string[,] header = null;
            /// <summary>
            /// Sized numberRows by numberColumns; both counts exclude the header lines or fields.
            /// </summary>
            public string[,] data = null;

			#endregion
			#region Construction / Destruction

			#endregion
			#region Properties
			
			public int HeaderIndex
			{
				get
				{
					return(indexHeader);
				}
				set
				{
					indexHeader = value;
				}
			}

			public int NumberOfHeaders
			{
				get
				{
					return(numberOfHeaders);
				}
				// The grids are reallocated only when the count actually changes, which wipes
				// header and data. rawData is reprocessed every time, so the grids are refilled;
				// with empty rawData they stay blank.
				set
				{
					bool bChanged = false;
					if (numberOfHeaders != value)
						bChanged = true;

					numberOfHeaders = value;
					if (bChanged == true)
						InitDataGrid();
					ProcessRawData();
				}
			}

			public char Delimiter
			{
				get
				{
					return(cSeperator);
				}
				set 
				{
					cSeperator = value;
				}
			}

			public Layout DataLayout
			{
				get
				{
					return(dataLayout);
				}
				// Follows the same pattern as NumberOfHeaders. For example, switching to eColumns
				// with one header moves the first field of each line into header and the rest into
				// data.
				set
				{
					bool bChanged = false;
					if (dataLayout != value)
						bChanged = true;

					dataLayout = value;
					if (bChanged == true)
						InitDataGrid();
					ProcessRawData();
				}
			}


			public int NumberDataColumns
			{
				get
				{
					return(numberColumns);
				}
				// Reallocating discards every stored header and data value, and the next
				// ProcessRawData recomputes this count from rawData anyway.
				set
				{
					numberColumns = value;
					InitDataGrid();
				}
			}

			public int NumberDataRows
			{
				get
				{
					return(numberRows);
				}
				// Like NumberDataColumns, this empties both grids.
				set
				{
					numberRows = value;
					InitDataGrid();
				}
			}

			#endregion
			#region Methods

			/// <summary>
			/// Renders header and data as delimited lines, passing each cell through DelimitForCSV
			/// with the current Delimiter. In eRows the header lines come first, then the data
			/// lines. In eColumns each output line joins that row's header fields and data fields,
			/// so one header column and two data columns give h,d1,d2.
			/// </summary>
			public override string ToString()
			{
				StringBuilder szReturn = new StringBuilder();

				if (dataLayout == Layout.eRows)
				{
					for (int row = 0; row < numberHeaderRows;++row)
					{
						string szLine = "";
						
						for (int col = 0; col < numberHeaderColumns;++col)
						{
							string szCell = "";
							if (col > 0)
								szCell = cSeperator.ToString();

							szCell += Utilities.DelimitForCSV(header[row, col],cSeperator.ToString());

							szLine += szCell;
						}
						szReturn.AppendLine(szLine);
					}

					for (int row = 0; row < numberRows;++row)
					{
						string szLine = "";
						
						for (int col = 0; col < numberColumns;++col)
						{
							string szCell = "";
							if (col > 0)
								szCell = cSeperator.ToString();
							szCell += Utilities.DelimitForCSV(data[row,col],cSeperator.ToString());

							szLine += szCell;
						}
						szReturn.AppendLine(szLine);
					}
				}
				else
				{
					for (int row = 0; row < numberRows; ++row)
					{
						string szLine = "";
						
						for (int col = 0; col < numberHeaderColumns;++col)
						{
							string szCell = "";
							if (col > 0)
								szCell = cSeperator.ToString();
							szCell += Utilities.DelimitForCSV(header[row,col],cSeperator.ToString());

							szLine += szCell;
						}
						for (int col = 0; col < numberColumns;++col)
						{
							string szCell = "";
							// The first data field needs a leading separator only when header
							// fields were already written on the same line.
							if (col > 0 || numberHeaderColumns > 0)
								szCell = cSeperator.ToString();
							szCell += Utilities.DelimitForCSV(data[row,col],cSeperator.ToString());

							szLine += szCell;
						}
						szReturn.AppendLine(szLine);
					}
				}

				return(szReturn.ToString());
			}

			/// <summary>
			/// Searches for a header name, ignoring case, along the header row or column chosen by
			/// HeaderIndex. It returns the position, which the name-based data accessors use as a
			/// data row (eColumns) or data column (eRows), or -1 when the name is absent. It throws
			/// if the grids were never built.
			/// </summary>
			private int FindHeaderIndex(string szHeader)
			{
				if (header == null)
					throw new CSVReaderException("Header not set");

				if (dataLayout == Layout.eColumns)
				{
					for (int rowIndex = 0; rowIndex < numberRows;++rowIndex)
					{
						string szValue = header[rowIndex,indexHeader];
						if (szHeader.ToUpper() == szValue.ToUpper())
							return(rowIndex);
					}
				}
				else
				{
					for (int colIndex = 0; colIndex < numberColumns;++colIndex)
					{
						string szValue = header[indexHeader,colIndex];
						if (szHeader.ToUpper() == szValue.ToUpper())
							return(colIndex);
					}
				}

				return(-1);
			}

			/// <summary>
			/// Writes one header cell. An index outside the header grid throws inside the try and
			/// is reported as false.
			/// </summary>
			public bool SetHeaderItem(int rowindex,int columnindex,string item)
			{
				if (rawData == null)
					throw new CSVReaderException("Data not processed");

				try
				{
					header[rowindex,columnindex] = item;
				} 
				catch
				{
					return(false);
				}
				return(true);
			}

			/// <summary>
			/// item is set to an empty string first, so it is defined when the index is out of
			/// range and false is returned.
			/// </summary>
			public bool GetHeaderItem(int rowindex,int columnindex,out string item)
			{
				item = "";
				if (rawData == null)
					throw new CSVReaderException("Data not processed");

				try
				{
					item = header[rowindex,columnindex]; 
				} 
				catch
				{
					return(false);
				}
				return(true);
			}


			/// <summary>
			/// Addresses a data cell by header name plus a position along that header's line. In
			/// eColumns, a name found in header row 2 with dataindex 3 writes data[2,3]; in eRows,
			/// a name in header column 2 writes data[3,2]. Unknown names and positions past the end
			/// return false.
			/// </summary>
			public bool SetDataItem(string szHeader,int dataindex,string item)
			{
				if (data == null)
					throw new CSVReaderException("Data not processed");

				int header = FindHeaderIndex(szHeader);
				if (header < 0)
					return(false);

				if (dataLayout == Layout.eColumns)
				{
					if (dataindex > numberColumns-1)
						return(false);
					data[header,dataindex] = item;
				}
				else
				{
					if (dataindex > numberRows-1)
						return(false);
					data[dataindex,header] = item;
				}
				return(true);
			}

			/// <summary>
			/// Indices above the grid size return false early. Negative indices pass those checks,
			/// and the array access then throws and is caught as false.
			/// </summary>
			public bool SetDataItem(int rowindex,int columnindex,string item)
			{
				if (data == null)
					throw new CSVReaderException("Data not processed");

				if (columnindex > numberColumns-1)
					return(false);

				if (rowindex > numberRows-1)
					return(false);

				try
				{
					data[rowindex,columnindex] = item;
				} 
				catch
				{
					return(false);
				}
				return(true);
			}

			/// <summary>
			/// Reads data[rowindex,columnindex]; out-of-range indices give false with item left
			/// empty.
			/// </summary>
			public bool GetDataItem(int rowindex,int columnindex,out string item)
			{
				item = "";
				if (data == null)
					throw new CSVReaderException("Data not processed");

				if (columnindex > numberColumns-1)
					return(false);

				if (rowindex > numberRows-1)
					return(false);

				try
				{
					item = data[rowindex,columnindex];
				} 
				catch
				{
					return(false);
				}
				return(true);
			}

			/// <summary>
			/// Read counterpart of the name-based SetDataItem, using the same index mapping and
			/// bounds.
			/// </summary>
			public bool GetDataItem(string szHeader,int dataindex,out string item)
			{
				item = "";
				if (data == null)
					throw new CSVReaderException("Data not processed");

				int header = FindHeaderIndex(szHeader);
				if (header < 0)
					return(false);

				if (dataLayout == Layout.eColumns)
				{
					if (dataindex > numberColumns-1)
						return(false);
					item = data[header,dataindex];
				}
				else
				{
					if (dataindex > numberRows-1)
						return(false);
					item = data[dataindex,header];
				}
				return(true);
			}

			/// <summary>
			/// Checks whether every value in arValues appears somewhere along row or column index,
			/// in any order and ignoring case. Header cells are searched when the block has
			/// headers, data cells otherwise. The layout argument picks row or column and need not
			/// equal DataLayout. For example, values {x, y} against a row holding Y, a, X give
			/// eFit. An index or value count beyond the grid gives eNoFit, and an empty arValues
			/// that passes the bounds checks gives eFit.
			/// </summary>
			public Confidence TestBlockHeaders(int index,Layout layout,string [] arValues)
			{
				if (data == null)
					throw new CSVReaderException("Data not processed");


				bool bUseDataItems = true;
				if (numberOfHeaders > 0)
					bUseDataItems = false;
				
				if (layout == Layout.eColumns)
				{
					if (bUseDataItems)
					{
						if (index > numberColumns-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberRows)
							return(Confidence.eNoFit);
					}
					else
					{
						if (index > numberHeaderColumns-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberHeaderRows)
							return(Confidence.eNoFit);
					}
				}
				else
				{
					if (bUseDataItems)
					{
						if (index > numberRows-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberColumns)
							return(Confidence.eNoFit);
					}
					else
					{
						if (index > numberHeaderRows-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberHeaderColumns)
							return(Confidence.eNoFit);
					}
				}

				// One flag per value; the result is eFit only if every flag ends up true.
				bool[] arFound = new bool[arValues.Length];
				for (int x = 0; x < arValues.Length; ++x)
					arFound[x] = false;

				if (layout == Layout.eColumns)
				{
					for (int i = 0; i < arValues.Length; ++i)
					{
						for (int row = 0;row < numberRows; ++ row)
						{
							string szValue = "";
							if (bUseDataItems)
								szValue = data[row,index];
							else
								szValue = header[row,index];
							if (szValue.ToUpper() == arValues[i].ToUpper())
							{
								arFound[i] = true;
								break;
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < arValues.Length; ++i)
					{
						for (int col = 0;col < numberColumns; ++ col)
						{
							string szValue = "";
							if (bUseDataItems)
								szValue = data[index,col];
							else
								szValue = header[index,col];
							if (szValue.ToUpper() == arValues[i].ToUpper())
							{
								arFound[i] = true;
								break;
							}
						}
					}
				}

				for (int i = 0; i < arFound.Length; ++i)
				{
					if (arFound[i] == false)
						return(Confidence.eNoFit);
				}
				return(Confidence.eFit);
			}

			/// <summary>
			/// Stricter form of TestBlockHeaders: value i must equal, ignoring case, the cell at
			/// position i of that row or column. So {x, y} fits x, y, z but does not fit y, x.
			/// </summary>
			public Confidence TestBlockHeadersAbsolute(int index,Layout layout,string [] arValues)
			{
				if (data == null)
					throw new CSVReaderException("Data not processed");


				bool bUseDataItems = true;
				if (numberOfHeaders > 0)
					bUseDataItems = false;
				
				if (layout == Layout.eColumns)
				{
					if (bUseDataItems)
					{
						if (index > numberColumns-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberRows)
							return(Confidence.eNoFit);
					}
					else
					{
						if (index > numberHeaderColumns-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberHeaderRows)
							return(Confidence.eNoFit);
					}
				}
				else
				{
					if (bUseDataItems)
					{
						if (index > numberRows-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberColumns)
							return(Confidence.eNoFit);
					}
					else
					{
						if (index > numberHeaderRows-1)
							return(Confidence.eNoFit);
						if (arValues.Length > numberHeaderColumns)
							return(Confidence.eNoFit);
					}
				}

				bool Found = true;
				for (int i = 0; i < arValues.Length; ++i)
				{
					string szValue = "";
					if (layout == Layout.eColumns)
					{
						if (bUseDataItems)
							szValue = data[i,index];
						else
							szValue = header[i,index];
					}
					else
					{
						if (bUseDataItems)
							szValue = data[index,i];
						else
							szValue = header[index,i];
					}

					if (szValue.ToUpper() != arValues[i].ToUpper())
					{
						Found = false;
						break;
					}
				}

				if (Found == true)
					return(Confidence.eFit);
				return(Confidence.eNoFit);
			}

			/// <summary>
			/// Derives the header grid size from the layout and allocates both grids fresh, filling
			/// every cell with an empty string so unfilled cells read as empty rather than null. In
			/// eColumns the header has one row per data row and numberOfHeaders columns; in eRows
			/// it has numberOfHeaders rows and one column per data column. A negative header count
			/// is treated as zero.
			/// </summary>
			public void InitDataGrid()
			{
				if (numberOfHeaders < 0)
					numberOfHeaders = 0;

				if (dataLayout == Layout.eColumns)
				{
					numberHeaderColumns = numberOfHeaders;
					numberHeaderRows = numberRows;
				}
				else
				{
					numberHeaderColumns = numberColumns;
					numberHeaderRows = numberOfHeaders;
				}

				header = new string[numberHeaderRows,numberHeaderColumns];
				for (int row = 0; row < numberHeaderRows; ++row)
				{
					for (int col = 0; col < numberHeaderColumns; ++col)
					{
						header[row,col] = "";
					}
				}

				data = new string[numberRows,numberColumns];
				for (int row = 0; row < numberRows; ++row)
				{
					for (int col = 0; col < numberColumns; ++col)
					{
						data[row,col] = "";
					}
				}
			}

			public void ProcessRawData()
			{
				if (rawData.Count == 0)
					return;

				// remember longest line for number of columns
				numberColumns = 0;
				numberRows = rawData.Count;

				for (int lp = 0; lp < rawData.Count;++lp)
				{
					string[] arValues = (string[])rawData[lp];
					if (arValues == null)
						continue;
					if (numberColumns < arValues.Length)
						numberColumns = arValues.Length;
				}
				// The header lines or fields are subtracted so that the data grid holds only the
				// rest.
				if (dataLayout == Layout.eColumns)
				{
					numberColumns -= numberOfHeaders;
					header = new string[numberRows,numberOfHeaders];
					data = new string[numberRows,numberColumns];
				}
				else
				{
					numberRows -= numberOfHeaders;
					header = new string[numberOfHeaders,numberColumns];
					data = new string[numberRows,numberColumns];
				}
				// InitDataGrid reallocates with the updated counts and blanks every cell before
				// rawData is copied in.
				InitDataGrid();
				for (int line = 0; line < rawData.Count;++line)
				{
					string[] arValues = (string[])rawData[line];
					for (int x = 0; x < arValues.Length; ++ x)
					{
						if (dataLayout == Layout.eColumns)
						{
							if (x < numberOfHeaders)
								header[line,x] = arValues[x];
							else
								data[line,x-numberOfHeaders] = arValues[x];
						}
						else
						{
							if (line < numberOfHeaders)
								header[line,x] = arValues[x];
							else
								data[line-numberOfHeaders,x] = arValues[x];
						}

					}
				}
			}

			#endregion
		}
		#endregion
		#region Enums, Consts, Delegates

		/// <summary>
		/// Orientation of a block: eRows means headers are the leading lines, and eColumns means
		/// headers are the leading fields of each line. The other names are aliases sharing these
		/// two values.
		/// </summary>
		public enum Layout
		{
			eRows,
			eColumns,
			HORZ = eRows,
			Horizontal = eRows,
			VERT = eColumns,
			Vertical = eColumns,
		};

		/// <summary>
		/// Result of the header tests; CERTAIN and Sure are aliases of eFit.
		/// </summary>
		public enum Confidence
		{
			eNoFit,
			eFit,
			CERTAIN = eFit,
			Sure = eFit
		};

		#endregion
		#region Data Members

		/// <summary>
		/// Split characters used for reading. They are set by AutoSetSeperator or by ReadFile with
		/// an explicit choice, and kept until the next read.
		/// </summary>
		char [] szSeparator = new char[] {','};
		ArrayList	arBlocks = new ArrayList();
		/// <summary>
		/// When true, ReadStream looks for a size line at the start of blocks.
		/// </summary>
		bool bLookForBlockSize = false;

		#endregion
		#region Construction / Destruction

		#endregion
		#region Properties

		/// <summary>
		/// Each access builds a new array from the block list, so changing that array does not
		/// change the list.
		/// </summary>
		public CSVReaderWriter.CSVReaderBlock[] Blocks
		{
			get
			{
				return((CSVReaderBlock[])arBlocks.ToArray(typeof(CSVReaderBlock)));

			}
		}

		public bool LookForBlockSize
		{
			get
			{
				return(bLookForBlockSize);
			}
			set
			{
				bLookForBlockSize = value;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Counts the blocks for which TestBlockHeaders gives eFit with these arguments; null
		/// entries are skipped.
		/// </summary>
		public int GetBlockHeaderCount(int index,Layout layout,string [] arValues)
		{
			int iReturn = 0;
			for (int i = 0; i < Blocks.Length; ++i)
			{
				CSVReaderBlock obj = Blocks[i];
				if (obj == null)
					continue;
				if (obj.TestBlockHeaders(index,layout,arValues) == Confidence.eFit)
				{
					++iReturn;
				}
			}

			return(iReturn);
		}

		/// <summary>
		/// Same count, using the position-exact TestBlockHeadersAbsolute.
		/// </summary>
		public int GetBlockHeaderAbsoluteCount(int index,Layout layout,string [] arValues)
		{
			int iReturn = 0;
			for (int i = 0; i < Blocks.Length; ++i)
			{
				CSVReaderBlock obj = Blocks[i];
				if (obj == null)
					continue;
				if (obj.TestBlockHeadersAbsolute(index,layout,arValues) == Confidence.eFit)
				{
					++iReturn;
				}
			}

			return(iReturn);
		}

		/// <summary>
		/// Reads fs to its end, counts separators on each preprocessed line, and picks the split
		/// character. Commas win outright only when they outnumber tabs, exceed the line count, and
		/// no tab occurs at all; three lines of a,b,c give six commas against three lines. If
		/// commas outnumber tabs but those conditions fail, SelectDelimiter opens with the lines so
		/// the user can choose, and cancelling returns false. If tabs are at least as many as
		/// commas, including when neither occurs, tab is used. The reader is consumed, so callers
		/// open a new one before parsing.
		/// </summary>
		private bool AutoSetSeperator(TextReader fs)
		{
			if (fs == null)
				throw new CSVReaderException("File stream failed to open");

			char [] cstrCommaSeparator = new char[] {','};
			char [] cstrTabSeparator = new char[] {'\t'};

			int iCommaCount = 0;
			int iTabCount = 0;
			int iLineCount = 0;
			try
			{
				List<string> list = new List<string>();
				string szLine = null;
				do
				{
					szLine = fs.ReadLine();
					if (szLine == null)
						break;
					// preprocess line
					Hashtable table = new Hashtable();
					szLine = Utilities.CSVPreSplitLine(szLine,table);
					list.Add(szLine);
					++iLineCount;
					string [] arValues = szLine.Split(cstrCommaSeparator);
					// Splitting on one character yields one more part than there are separators,
					// so Length - 1 counts them.
					iCommaCount += arValues.Length - 1;
					arValues = szLine.Split(cstrTabSeparator);
					iTabCount += arValues.Length - 1;
				} while (szLine != null);

				if (iCommaCount > iTabCount)
				{
					if (iCommaCount > iLineCount && iTabCount == 0)
					{
						szSeparator = cstrCommaSeparator;
						return(true);
					}
                    else
                    {
                        SelectDelimiter selector = new SelectDelimiter();
                        selector.SelectedDelimiter = SelectDelimiter.Delimiter.comma;
                        selector.PasteText = list;
                        if (selector.ShowDialog() == DialogResult.Cancel)
                        {
                            selector.Dispose();
                            return (false);
                        }
                        if (selector.SelectedDelimiter == SelectDelimiter.Delimiter.comma)
                        {
                            szSeparator = cstrCommaSeparator;
                        }
                        else
                        {
                            szSeparator = cstrTabSeparator;
                        }
                        selector.Dispose();
                        return (true);
                    }
				}
				else
				{
					szSeparator = cstrTabSeparator;
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from the dialog, is rethrown as CSVReaderException
				// carrying only the message.
				throw new CSVReaderException(ex.Message);
			}
			return(true);
		}

		/// <summary>
		/// Appends a block after those already read, ignoring null. The next ReadStream clears the
		/// list.
		/// </summary>
		public void AddBlock(CSVReaderBlock block)
		{
			if (block == null)
				return;

			arBlocks.Add(block);
		}

		/// <summary>
		/// Splits fs into blocks. Each line is preprocessed, split on the chosen separator, and
		/// post-processed. A line whose fields are all empty closes the current block; any other
		/// line opens a block if none is open and is appended to rawData. Every closed block runs
		/// ProcessRawData before being added, so its grids are ready. The block list is cleared
		/// first, and any exception is rethrown as CSVReaderException.
		/// </summary>
		private void ReadStream(TextReader fs)
		{
			arBlocks.Clear();
			if (fs == null)
				throw new CSVReaderException("File stream failed to open");

			CSVReaderBlock rdrBlock = null;
			try
			{
				string szLine = null;
				int iBlockLines = 0;
				int iMaskSize = 0;
				int iMaxColums = 0;
				bool bMaxColumnsValid = false;
				bool bEmbededMaskSize = false;
				// Decided once, from the first line of the first block. It is true only when
				// LookForBlockSize is on and that line has exactly three non-empty fields, the
				// first being CELL MASK ignoring case. Later blocks are checked for size lines
				// only if this is true.
				bool? bOld = null;
				do
				{
					szLine = fs.ReadLine();
					if (szLine == null)
						break;

					// preprocess line
					Hashtable table = new Hashtable();
					szLine = Utilities.CSVPreSplitLine(szLine,table);
					// now split it up
					string [] lines = szLine.Split(szSeparator);
					// Once a size line has set a column limit, it applies to every later line of
					// the stream, cutting longer lines to iMaxColums fields.
					if (bMaxColumnsValid && (lines.Length > iMaxColums))
					{
						string [] oldlines = szLine.Split(szSeparator);
						lines = new string[iMaxColums];
						for (int i = 0; i < iMaxColums; ++i)
							lines[i] = oldlines[i];
					}

					// now fix the quotes
					Utilities.CSVPostSplitLine(lines,table);

					// Lines inside a sized block count as content even when blank, so blank lines
					// do not end the block early.
					bool bLineWithMaskSize = false;
					if (bEmbededMaskSize == true)
					{
						if (iBlockLines < iMaskSize)
							bLineWithMaskSize = true;
					}
					
					// A sized block closes as soon as it holds iMaskSize lines, before the current
					// line is handled. That line then opens the next block unless it is empty.
					if (bEmbededMaskSize == true)
					{
						if (iBlockLines >= iMaskSize)
						{
							if (rdrBlock != null)
							{
								rdrBlock.ProcessRawData();
								arBlocks.Add(rdrBlock);
							}
							rdrBlock = null;
						}
					}

					if (IsLineEmpty(lines) && bLineWithMaskSize == false)
					{
						// end of block
						if (rdrBlock != null)
						{
							rdrBlock.ProcessRawData();
							arBlocks.Add(rdrBlock);
						}
						rdrBlock = null;
					}
					else
					{
						// A new block resets the line count and size state. The line is re-split
						// with empty fields dropped, so only non-empty fields count when a size
						// line is recognised.
						if (rdrBlock == null)
						{
							rdrBlock = new CSVReaderBlock();
							iBlockLines = 0;
							bEmbededMaskSize = false;
							iMaskSize = 0;

							table = new Hashtable();
							szLine = Utilities.CSVPreSplitLine(szLine,table);
							string [] szArray = szLine.Split(szSeparator,StringSplitOptions.RemoveEmptyEntries);
							Utilities.CSVPostSplitLine(szArray,table);

							if  (bOld == null)
							{
								if ((bLookForBlockSize == true) && (szArray.Length == 3))
									bOld = szArray[0].ToUpper() == "CELL MASK";
								else
									bOld = false;
							}

							if ((bLookForBlockSize == true) && (szArray.Length == 3))
							{
								if (bOld == true)
								{
									string szMaskSize = szArray[1];
									string szNumColumns = szArray[2];
									if ((szMaskSize != null) && (szMaskSize != String.Empty) &&
										(szNumColumns != null) && (szNumColumns != String.Empty))
									{
										try
										{
											// For a line CELL MASK,3,5 the block spans 4 lines
											// (the size line plus three more), and every line is
											// limited to 5 fields. A value that is not an integer
											// throws, and the catch drops the block size.
											iMaskSize = Convert.ToInt32(szMaskSize);
											++iMaskSize;
											bEmbededMaskSize = true;
											// need to reparse
											iMaxColums  = Convert.ToInt32(szNumColumns);
											bMaxColumnsValid = true;
											// regenerate parse
											table = new Hashtable();
											szLine = Utilities.CSVPreSplitLine(szLine,table);
											string[] szArray2 = szLine.Split(szSeparator);
											Utilities.CSVPostSplitLine(szArray2,table);
											// make sure lines is number of columns long
											lines = new string[iMaxColums];
											for (int i = 0; i < iMaxColums; ++i)
												lines[i] = szArray2[i];
										}
										catch 
										{
											iMaskSize = 0;
											bEmbededMaskSize = false;
										}
									}
								}
							}
						}
						rdrBlock.rawData.Add(lines);
						++iBlockLines;
					}
				} while (szLine != null);

				// collect last block
				if (rdrBlock != null)
				{
					rdrBlock.ProcessRawData();
					arBlocks.Add(rdrBlock);
				}
			}
			catch (Exception ex)
			{
				throw new CSVReaderException(ex.Message);
			}
		}

		/// <summary>
		/// A line counts as empty when it has no fields or every field is an empty string, as with
		/// a line of only separators.
		/// </summary>
		private bool IsLineEmpty(string [] line)
		{
			if (line.Length == 0)
				return(true);

			for (int i = 0; i < line.Length; ++i)
			{
				if (line[i] != String.Empty)
					return(false);
			}
			return(true);
		}

		/// <summary>
		/// Returns false when the clipboard holds no text or the separator choice is cancelled. The
		/// text is wrapped in a second StringReader because AutoSetSeperator reads the first one to
		/// its end.
		/// </summary>
		public bool ReadClipboard()
		{
			if (Clipboard.ContainsText(TextDataFormat.Text) == false)
				return(false);

			string szData = Clipboard.GetText(TextDataFormat.Text);
			TextReader strmReader = null;
			try
			{
				strmReader = new StringReader(szData);
				bool bSuccess = AutoSetSeperator(strmReader);
				strmReader.Close();
				if (bSuccess == false)
					return(false);

				strmReader = new StringReader(szData);
				ReadStream(strmReader);
			}
			catch (CSVReaderException ex)
			{
				throw new CSVReaderException(ex.Message);
			}
			finally
			{
				if (strmReader != null)
					strmReader.Close();
			}
			return(true);
		}

		/// <summary>
		/// Clipboard output defaults to tabs, while file output defaults to commas.
		/// </summary>
		public bool WriteClipboard()
		{
			return(WriteClipboard('\t'));
		}

		/// <summary>
		/// Sets each block's Delimiter to cSeperator, and the setting remains afterwards. Each
		/// block's ToString already ends its last line, so AppendLine adds an empty line between
		/// blocks, which ReadStream reads back as a block boundary.
		/// </summary>
		public bool WriteClipboard(char cSeperator)
		{
			try
			{
				StringBuilder szClipData = new StringBuilder();
				for (int i = 0; i < Blocks.Length; ++i) 
				{
					CSVReaderBlock obj = Blocks[i];
					if (obj == null)
						continue;
					obj.Delimiter = cSeperator;
					szClipData.AppendLine(obj.ToString());
				}
				Clipboard.SetText(szClipData.ToString());
			}
			catch (CSVReaderException ex)
			{
				throw new CSVReaderException(ex.Message);
			}
			return(true);
		}

		/// <summary>
		/// Detects the separator with one reader, then opens the file again for parsing. It returns
		/// false only if the separator dialog is cancelled and wraps every other failure in
		/// CSVReaderException.
		/// </summary>
		public bool ReadFile(string szFile) 
		{
			StreamReader rdr = null;
			try
			{
                rdr = new StreamReader(szFile);
                bool bSuccess = AutoSetSeperator(rdr);
                rdr.Close();
                if (bSuccess == false)
                    return (false);

                rdr = new StreamReader(szFile);
				ReadStream(rdr);
			}
			catch (Exception ex)
			{
				throw new CSVReaderException(ex.Message);
			}
			finally
			{
				if (rdr != null)
					rdr.Close();
			}

			return(true);
		}

		/// <summary>
		/// Skips separator detection: comma true selects commas, and false selects tabs.
		/// </summary>
		public bool ReadFile(string szFile,bool comma) 
		{
			StreamReader rdr = null;
			try
			{
				if (comma)
					szSeparator = new char[] {','};
				else
					szSeparator = new char[] {'\t'};
				rdr = new StreamReader(szFile);
				ReadStream(rdr);
			}
			catch (Exception ex)
			{
				throw new CSVReaderException(ex.Message);
			}
			finally
			{
				if (rdr != null)
					rdr.Close();
			}

			return(true);
		}

		public bool WriteFile(string szFilePath)
		{
			return(WriteFile(szFilePath,','));
		}

		/// <summary>
		/// Writes every block using cSeperator, which is also left as each block's Delimiter.
		/// WriteLine after a block's text leaves an empty line between blocks, so the file reads
		/// back as the same blocks.
		/// </summary>
		public bool WriteFile(string szFilePath,char cSeperator)
		{
			TextWriter strmWriter = null;
			try
			{
				strmWriter = new StreamWriter(szFilePath);
				for (int i = 0; i < Blocks.Length; ++i) 
				{
					CSVReaderBlock obj = Blocks[i];
					if (obj == null)
						continue;
					obj.Delimiter = cSeperator;
					strmWriter.WriteLine(obj.ToString());
				}
				strmWriter.Close();
			}
			catch (Exception ex)
			{
				throw new CSVReaderException(ex.Message);
			}
			finally 
			{
				if (strmWriter != null)
					strmWriter.Close();
			}
			return(true);
		}

		#endregion
	}
}
