/*
 * Static helpers for the rest of the program: zero-padded time and date strings that feed
 * timestamped file names, tolerance and time-window checks, CSV quoting and integer-list parsing,
 * approximation from unsorted sample points, grid index rotation, exception reporting,
 * build-string formatting, file-dialog folder memory through RegistryAccess, and splitting of
 * tagged names. CSVPreSplitLine and CSVPostSplitLine work as a pair around a plain Split: the
 * first hides each quoted field behind a GUID in a shared Hashtable, and the second puts the
 * fields back. Process-wide state is limited to the Z stage position with its cached string and
 * the cached CSV delimiter.
 */
using System;
using System.IO;
using System.Text;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Some useful methods for conversion and misc
	/// </summary>
	public class Utilities
	{
		/// <summary>
		/// DAY shares the value of STAMP_DATE, so ComposeFileName treats DAY exactly like
		/// STAMP_DATE.
		/// </summary>
		public enum eTimeStamp
		{
			STAMP_TIME		= 0,
			STAMP_DATE		= 1,
			STAMP_DATETIME	= 2,
			STAMP_NONE		= 3,
			DAY				= STAMP_DATE
		}
		/// <summary>
		/// Hours are not wrapped at 24. For example, 3725 gives 62 total minutes, so hour 1, minute
		/// 2 and second 5, which is "01:02:05". An input of 90000 gives "25:00:00".
		/// </summary>
		public static string ConvertToTimeString(int iSeconds)
		{
			int iSec = iSeconds%60;
			int iMin;
			int iHour = 0;
			int iTotalMinutes = iSeconds/60; // 1 minute = 60 seconds
			if (iTotalMinutes > 59)
			{
				iHour = (iTotalMinutes)/60;
			}

			iMin =  iTotalMinutes % 60 ;

			// format with Zero
			string strHour = (iHour<10)?"0" + iHour.ToString():iHour.ToString();
			string strMin = (iMin<10)?"0" + iMin.ToString():iMin.ToString();
			string strSec = (iSec<10)?"0" + iSec.ToString():iSec.ToString();

			string strResult = strHour + ":" + strMin + ":" + strSec;
			return strResult;
		}

		public Utilities()
		{
		}

		/// <summary>
		/// Returns HHmmss on a 24-hour clock with no separators, so 9:05:03 becomes "090503".
		/// </summary>
		public static string GetTime()
		{
			// Now is read once, so hour, minute and second all come from the same instant.
			DateTime date = DateTime.Now;

			int h = date.Hour;
			int m = date.Minute;
			int s = date.Second;

			return (h < 10? "0"+h.ToString(): h.ToString()) + 
				(m < 10? "0"+m.ToString(): m.ToString()) + 
				(s < 10? "0"+s.ToString(): s.ToString());
		}

		/// <summary>
		/// Returns month, day and year run together (MMddyyyy); month and day are padded to two
		/// digits.
		/// </summary>
		public static string GetDate()
		{
			DateTime date = DateTime.Now;

			int y = date.Year;
			int m = date.Month;
			int d = date.Day;

			return (m < 10? "0"+m.ToString(): m.ToString()) + 
				(d < 10? "0"+d.ToString(): d.ToString()) + 
				y.ToString();
		}

		/// <summary>
		/// Date and time are joined with '_' here, while the STAMP_DATETIME case in ComposeFileName
		/// joins them with '-'.
		/// </summary>
		public static string GetDateTime()
		{
			return Utilities.GetDate() + "_" + Utilities.GetTime();
		}

		/// <summary>
		/// Parts are joined with '_' and a null or empty prefix or postfix is dropped together with
		/// its underscore. For example, ("run", "raw", "csv", STAMP_TIME) at 14:03:09 gives
		/// "run_140309_raw.csv". A non-null but empty extension still appends a trailing '.'.
		/// </summary>
		public static string ComposeFileName(string strPrefix, string strPostfix, string strFileExtension, eTimeStamp timeStamp)
		{
			string strFileName = "";

			if(null != strPrefix && strPrefix.Length > 0)
			{
				strFileName = strPrefix;
				strFileName += "_";
			}

			switch(timeStamp)
			{
				case eTimeStamp.STAMP_TIME:
					strFileName += Utilities.GetTime();
					break;
				case eTimeStamp.STAMP_DATE:
					strFileName += Utilities.GetDate();
					break;
				case eTimeStamp.STAMP_DATETIME:
					strFileName += Utilities.GetDate();
					strFileName += "-";
					strFileName += Utilities.GetTime();
					break;
				// STAMP_NONE, and any value outside the listed cases, adds no stamp.
				case eTimeStamp.STAMP_NONE:
					break;
			}

			if(null != strPostfix && strPostfix.Length > 0)
			{
				strFileName += "_";
				strFileName += strPostfix;
			}

			if(null != strFileExtension)
			{
				strFileName += "." + strFileExtension;
			}
			return strFileName;
		}

		public static bool CompareTemperature(float fTemperatureReference,float fTemperatureMeasure, float fMargin )
		{
			// Taking Max and Min keeps the band ordered even when fMargin is negative. A reference
			// of 37 with a margin of 0.5 gives the inclusive band [36.5, 37.5].
			float fAboveTemp = Math.Max( fTemperatureReference + fMargin, fTemperatureReference - fMargin );
			float fBelowTemp = Math.Min( fTemperatureReference + fMargin, fTemperatureReference - fMargin );
			
			if( fTemperatureMeasure >= fBelowTemp && fTemperatureMeasure <= fAboveTemp )
			{
				// return TRUE if measure temperature is in range
				return true;
			}
			else
			{
				// otherwise, return false
				return false;
			}
		}

		public static bool CheckTimeInRange(DateTime firstTime, DateTime secondTime, int iMiniSecond)
		{
			// The test is strictly less than, and the difference is signed, so a secondTime
			// earlier than firstTime always counts as in range.
			if ((secondTime - firstTime).TotalMilliseconds < iMiniSecond)
			{
				// the elapsed time is below the given milliseconds
				return true;
			}
			return false;
		}

		//static variable for Z stage position
		private static double m_dZCurrentStagePos = 0.0;
		/// <summary>
		/// Stays empty until ZCurrentStagePos is first set, and only that setter refreshes it.
		/// </summary>
		private static string m_StrZStagePos = "";

		/// <summary>
		/// Current Z stage position
		/// </summary>
		public static double ZCurrentStagePos
		{
			get { return Utilities.m_dZCurrentStagePos; }
			set 
			{ 
				m_dZCurrentStagePos = value;
				// Uses default double formatting, so 12.5 becomes "z12.5" under the current
				// culture's decimal separator.
				m_StrZStagePos = "z"+m_dZCurrentStagePos;
			}
		}

		public static string ZStagePos
		{
			get { return m_StrZStagePos; }
		}

		public static string GetCurrentPCID()
		{
			// Reads the local machine's NetBIOS name through WinForms.
			return System.Windows.Forms.SystemInformation.ComputerName;
		}

		/// <summary>
		/// Returns the element count and replaces parsed_data only when there is at least one
		/// element. "1,2,3" gives 3 and {1,2,3}. A quoted element such as "\"4\"" is restored to 4
		/// before conversion. An empty element, as in "1,,2", makes Convert.ToInt32 throw
		/// FormatException.
		/// </summary>
		public static int ParseCommaDelimitedStringToIntArray(string strData, ref int[] parsed_data)
		{
			if (null == strData) return 0;

			if (strData.Length < 1) return 0;

			string[] elements;
			System.Collections.Hashtable quotetable = new System.Collections.Hashtable();
			// Quoted fields are swapped for GUIDs first, so commas inside quotes do not split the
			// line.
			strData = CSVPreSplitLine(strData, quotetable);
			char[] comma ={','};
			elements= strData.Split(comma);
			CSVPostSplitLine(elements, quotetable);

			if (null == elements) return 0;
			if (elements.Length < 1) return 0;

			parsed_data = new Int32[elements.Length];
			for (int i = 0; i < elements.Length; i++) 
				parsed_data[i] = Convert.ToInt32(elements[i]);

			return elements.Length;
		}

		/// <summary>
		/// "B12" gives row 2 and column 12. The row is the first character's offset from 'A' plus
		/// one.
		/// </summary>
		public static bool ParsePlatePosition( string szPosition, out int nRow, out int nColumn)
		{
			nRow = nColumn = -1;
			if( string.IsNullOrEmpty(szPosition) || szPosition.Length < 2 ) return false;

			try
			{
				char[] cPosition = szPosition.ToCharArray();
				string szColumn = "";
				for( int i = 1; i < cPosition.Length; ++ i )
					szColumn += Convert.ToString(cPosition[i]);

				nRow = Convert.ToInt32(cPosition[0]-'A')+1;
				// If the column text is not an integer, the method returns false, and nRow already
				// holds the value computed above.
				nColumn = Convert.ToInt32(szColumn);
				}
			catch( Exception )
			{
				return false;
				}
			return true;
			}

		/// <summary>
		/// Returns the approximation at x minus the approximation at ref_x. If f(ref_x) is 5 and
		/// f(x) is 8, y becomes 3.
		/// </summary>
		public static bool GetApproximationAtXWithReference(double[] xData, double[] yData,
			int  numData, eApproximationMethod interpolation_method, eApproximationMethod extrapolation_method, double ref_x, double x, ref double y)
		{
			// get approximation at reference point
			double dRef_y=0.0;
			if (!GetApproximationAtX(xData, yData, numData, interpolation_method, extrapolation_method, ref_x, ref dRef_y)) return false;

			// get approximation at x
			if (!GetApproximationAtX(xData, yData, numData, interpolation_method, extrapolation_method, x, ref y)) return false;

			//compute required value
			y = y - dRef_y;

			return true;
		}

		/// <summary>
		/// Samples need not be sorted, and only the first numData entries of each array are read.
		/// Exact hits and NearestNeighbor cases return the nearest sample's y. Any other method
		/// value draws a straight line through two samples: the two lowest x values below the data
		/// range, the two highest above it, and the closest samples on each side inside it.
		/// </summary>
		public static bool GetApproximationAtX(double[] xData, double[] yData, 
			int numData, eApproximationMethod interpolation_method, eApproximationMethod extrapolation_method, double x, ref double y)
		{
			// check first if the number of data is correctly filled
			if( numData < 1) return false;

			// nIndex stands for the index that is always available for point index no.1
			int nIndex = 0;
			int i;

			int iLeftLimitIndex = nIndex;
			int iRightLimitIndex = nIndex;
			// iLeftLimitIndex becomes the sample closest to x, keeping the first one on ties.
			for (i = nIndex+1; i < numData; i++)
			{
				if (Math.Abs(xData[i] - x) < Math.Abs(xData[iLeftLimitIndex] - x)) iLeftLimitIndex = i;
			}
			// iRightLimitIndex becomes the sample with the largest x.
			for (i = nIndex+1; i < numData; i++)
			{
				if (xData[i] > xData[iRightLimitIndex]) iRightLimitIndex = i;
			}
			// nIndex becomes the sample with the smallest x.
			for (i = nIndex+1; i < numData; i++)
			{
				if (xData[i] < xData[nIndex]) nIndex = i;
			}

			// A zero distance to the closest sample means x equals a sample, so no interpolation
			// is needed. With a single sample, that sample's y is always returned.
			if (xData[iLeftLimitIndex] == x || numData < 2 || 
				(x < xData[nIndex] && extrapolation_method == eApproximationMethod.NearestNeighbor) ||
				(x > xData[iRightLimitIndex] && extrapolation_method == eApproximationMethod.NearestNeighbor) ||
				(x > xData[nIndex] && x < xData[iRightLimitIndex] && interpolation_method == eApproximationMethod.NearestNeighbor))
			{
				y = yData[iLeftLimitIndex];
				return true;
			}
			
			double fromX, toX, fromY, toY;
			int iValities;
			// Below the range, the starting candidate is never nIndex, and the loop picks the
			// second-smallest x. With samples (0,0), (10,20) and x = -5, the line gives -10.
			if (x < xData[nIndex])
			{
				toX = xData[nIndex];
				toY = yData[nIndex];
				if (nIndex > 0) iValities = nIndex-1;
				else iValities = 1;
				for (i=0;i<numData;i++)
				{
					if (i!=nIndex && xData[iValities] - x > xData[i] - x) iValities = i;
				}
				fromX = xData[iValities];
				fromY = yData[iValities];
			}
			else if(x > xData[iRightLimitIndex])
			{
				// Above the range, the loop picks the second-largest x. With samples (0,0),
				// (10,20), (20,30) and x = 25, y = 20 + 15*10/10 = 35.
				fromX = xData[iRightLimitIndex];
				fromY = yData[iRightLimitIndex];
				if (iRightLimitIndex > 0) iValities = iRightLimitIndex-1;
				else iValities = 1;
				for (i=0;i<numData;i++)
				{
					if (i!=iRightLimitIndex && x - xData[iValities] > x - xData[i]) iValities = i;
				}
				toX = xData[iValities];
				toY = yData[iValities];
			}
			else
			{
				// Exact matches have already returned and x lies strictly inside [min, max], so
				// samples both below and above x exist and neither index stays -1.
				iValities = -1;
				for (i= 0;i<numData;i++)
				{
					if (x - xData[i] > 0)
					{
						if (iValities < 0) iValities = i;
						else if (x - xData[iValities] > x - xData[i]) iValities = i;
					}
				}
				toX = xData[iValities];
				toY = yData[iValities];
				iValities = -1;
				for (i= 0;i<numData;i++)
				{
					if (xData[i] - x > 0)
					{
						if (iValities < 0) iValities = i;
						else if (xData[iValities] - x > xData[i] - x) iValities = i;
					}
				}
				fromX = xData[iValities];
				fromY = yData[iValities];
			}

			// For samples (0,0), (10,20) and x = 4: y = 0 + 4*20/10 = 8. If both chosen samples
			// share the same x, the double division gives infinity or NaN.
			y = toY + (x-toX)*(fromY-toY)/(fromX-toX);
			return true;
		}

		public static bool RotateCoordinateIndex(
			int xIndex, int yIndex, int NumberOfXIndex, int NumberOfYIndex, double dRotation, 
			ref int xRotatedIndex, ref int yRotatedIndex, ref int NumberOfRotatedXIndex, ref int NumberOfRotatedYIndex)
		{
			
			// Rounds to the nearest whole degree, so 359.6 becomes 360 % 360 = 0. Negative angles
			// leave a negative remainder, which falls to default and returns false.
			int RotIndex = ((int) (dRotation + 0.5)) % 360;
			
			switch(RotIndex)
			{
				case 0 :
				case 90 :
				case 180 :
				case 270 :
					// On false the ref outputs are left unchanged.
					if ((xIndex < 0) || (xIndex >= NumberOfXIndex )) return false;
					if ((yIndex < 0) || (yIndex >= NumberOfYIndex )) return false;
					if(RotIndex == 0)
					{
						xRotatedIndex = xIndex;
						yRotatedIndex = yIndex;
						NumberOfRotatedXIndex = NumberOfXIndex;
						NumberOfRotatedYIndex = NumberOfYIndex;
						return true;
					}
					if(RotIndex == 90)
					{
						// A 90-degree turn swaps the grid sizes. On a 3x2 grid, (2,0) maps to
						// (1,2) in a 2x3 grid.
						xRotatedIndex = NumberOfYIndex - 1 - yIndex ;
						yRotatedIndex = xIndex;
						NumberOfRotatedXIndex = NumberOfYIndex;
						NumberOfRotatedYIndex = NumberOfXIndex;
						return true;
					}
					if(RotIndex == 180)
					{
						xRotatedIndex = NumberOfXIndex - 1 - xIndex;
						yRotatedIndex = NumberOfYIndex - 1 - yIndex ;
						NumberOfRotatedXIndex = NumberOfXIndex;
						NumberOfRotatedYIndex = NumberOfYIndex;
						return true;
					}
					// case 270
					xRotatedIndex = yIndex;
					// 270 degrees is the inverse of the 90-degree mapping above.
					yRotatedIndex = NumberOfXIndex - 1 - xIndex;
					NumberOfRotatedXIndex = NumberOfYIndex;
					NumberOfRotatedYIndex = NumberOfXIndex;
					return true;
				default:
					return false;

			}
		}

		/// <summary>
		/// Exception alert
		/// </summary>
		/// <param name="trSource">TraceSource object from the call to this method</param>
		/// <param name="o">Object expected to be an Exception</param>
		public static void HandleExceptionToATraceSource(System.Diagnostics.TraceSource trSource, object o)
		{
			// Both branches log a Critical event with id -1, then flush and close trcSource, and
			// then show a modal message box on the calling thread.
			System.Text.StringBuilder strBldr;
			Exception ex = o as Exception;
			if(null != ex)
			{
				strBldr = new System.Text.StringBuilder("\n\tException="+ ex.GetType() 
					+ "\n\tMessage=" + ex.Message
					+ "\n\tFullText=" + ex.ToString()
					+ "\n\tSource=" + ex.Source 
					+ "\n\tStackTrace=" + ex.StackTrace);
				trSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, -1, strBldr.ToString());
				trSource.Flush();
				trSource.Close();		
			}
			else
			{
				// Anything that is not an Exception is logged through its string form, and null
				// gives an empty text.
				strBldr = new System.Text.StringBuilder("\n\tException=" + o);
				trSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, -1, strBldr.ToString());
				trSource.Flush();
				trSource.Close();
			}
			System.Windows.Forms.MessageBox.Show(strBldr.ToString(), "Error");
		}

		public static bool GetVersionAndBuild(String FileVersion, System.Version AssemberVersion, out String ProductVersion, out String ProductBuild)		{
			bool bOk = false;
			ProductVersion = "";
			ProductBuild = "";

			if (( FileVersion != null) && (AssemberVersion != null))
			{
				// Build counts days from this base and MinorRevision counts two-second units,
				// which is the .NET automatic build and revision scheme.
				DateTime buildTime = new DateTime(2000, 1, 1 );
				buildTime = buildTime.AddDays(Convert.ToDouble(AssemberVersion.Build));
				// The ushort cast reads MinorRevision as 0 to 65535. A value of 1800 adds 3600 s,
				// which shows as "0100" in the HHmm part.
				buildTime = buildTime.AddSeconds(Convert.ToDouble((ushort)(AssemberVersion.MinorRevision))*2);
				
				string[] arVer = FileVersion.Split('.');
				if( arVer.Length >= 3 )
				{
					ProductVersion = arVer[0] + "." + arVer[1] + "." + arVer[2];
					// ProductBuild takes the form yyyyMMdd.HHmm.
					ProductBuild =  buildTime.Year.ToString();
					if( buildTime.Month < 10 ) ProductBuild += "0";
					ProductBuild += buildTime.Month.ToString();
					if( buildTime.Day < 10 ) ProductBuild += "0";
					ProductBuild += buildTime.Day.ToString()+".";
					if( buildTime.Hour < 10 ) ProductBuild += "0";
					ProductBuild += buildTime.Hour.ToString();
					if( buildTime.Minute < 10 ) ProductBuild += "0";
					ProductBuild += buildTime.Minute.ToString();
					bOk = true;
				}
			}
			return bOk;
		}

		public static bool ContainString(System.Collections.ArrayList strNameList, string strName)
		{
			// The match is exact and case-sensitive. Non-string items are skipped, and an empty
			// search name never matches.
			if(null == strNameList || null == strName || strName.Length < 1) return false;
			for(int i = 0; i<strNameList.Count;i++)
			{
				string strNameInList = strNameList[i] as string;
				if(null != strNameInList && strName == strNameInList) return true;
			}
			return false;
		}
		
		public static bool ContainString(System.Collections.Generic.List<string> strNameList, string strName)
		{
			if(null == strNameList || null == strName || strName.Length < 1) return false;
			for(int i = 0; i<strNameList.Count;i++)
			{
				string strNameInList = strNameList[i];
				if(null != strNameInList && strName == strNameInList) return true;
			}
			return false;
		}		
		
		#region FileDialog
		public static void InitFileDialogPath(System.Windows.Forms.FileDialog fileDialog, string RegistryKey, string DefaultDirectory)
		{
			if(null == fileDialog || null == RegistryKey || RegistryKey.Length < 1) return;

			// check stored registry location
			string directory = "";
			// A stored directory takes priority over DefaultDirectory whenever RegistryAccess
			// reports success.
			if(RegistryAccess.GetValue(RegistryKey, out directory))
			{
				fileDialog.InitialDirectory = directory;
				return;
			}

			//no storage, use default directory
			if(null != DefaultDirectory && DefaultDirectory.Length > 1) fileDialog.InitialDirectory = DefaultDirectory;
		}

		public static void SaveFileDialogPath(System.Windows.Forms.FileDialog fileDialog, string RegistryKey)
		{
			if(null == fileDialog || null == RegistryKey || RegistryKey.Length < 1) return;

			// Call this after the dialog has a FileName, because FileInfo throws on an empty path.
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileDialog.FileName);

			RegistryAccess.SetValue(RegistryKey,  fileInfo.DirectoryName);
		}

		#endregion FileDialog
		public static string GetParentFoldName(string szFileName)
		{
			if( string.IsNullOrEmpty(szFileName) ) return "";
			// For "C:\data\run1\a.csv", the parent is "C:\data\run1" and the top parent is
			// "C:\data", so the result is "run1". A file directly under a root has no second
			// parent, and .FullName then throws.
			string szParentDir = System.IO.Directory.GetParent(szFileName).FullName;
			string szTopParentDir = System.IO.Directory.GetParent(szParentDir).FullName; 
			return szParentDir.Substring(szTopParentDir.Length).Replace(System.IO.Path.DirectorySeparatorChar.ToString(),"");
		}
		#region CSV Handling

		/// <summary>
		/// Empty means not yet determined. The first CSVDelimitor call caches the result for the
		/// life of the process.
		/// </summary>
		static String szCSVDelimitor = "";
		
		/// <summary>
		/// `a,"b,c",d` becomes `a,&lt;guid&gt;,d` with guid mapped to "b,c". Stored contents keep
		/// their doubled quotes until CSVPostSplitLine runs. With a null table the line is returned
		/// unchanged.
		/// </summary>
		public static string CSVPreSplitLine(string line, System.Collections.Hashtable guidtable)
		{
			string newline = line;

			if (null == guidtable) return newline;

			//Extract quoted items and replace their contents with a guid 
			//by using regular Expression library pulling back all matches from the  
			//original string
			System.Text.RegularExpressions.Regex test = new System.Text.RegularExpressions.Regex("\"((?:[^\"]|\"\")*)\"");
			System.Text.RegularExpressions.MatchCollection matches = test.Matches(newline,0);

			for(int j=0; j< matches.Count;j++)
			{
				if (matches[j].Groups.Count == 2)
				{
					string value = matches[j].Value;
					// Replace swaps every identical quoted span, so repeated identical fields
					// share one GUID.
					System.Guid newguid = System.Guid.NewGuid();
					//finally replace the original contents with the guid
					newline = newline.Replace(value,newguid.ToString());//need to replace the original quoted string not just the substring so use key,value here
					//store the guid to old string to restore later
					guidtable[newguid] = matches[j].Groups[1].Value; //sub groups 1 are the contents not wrapped with the quotes so use that here!
			
				}
			}
			return newline;
		}

		/// <summary>
		/// An element is restored only when its whole text equals a GUID, ignoring case. A space
		/// before a quoted field therefore blocks restoration.
		/// </summary>
		public static void CSVPostSplitLine(string[] elements, System.Collections.Hashtable guidtable)
		{
			if (null == elements) return;
			if (null == guidtable) return;

			//restore the quoted contents
			for (int i=0;i<elements.Length;i++)
			{
				if (null!= elements[i])
				{
					System.Collections.IDictionaryEnumerator enumerator = guidtable.GetEnumerator();
			
					while(enumerator.MoveNext())
					{
						if (null ==  enumerator.Key) break;

						if (elements[i].ToUpper() == ((enumerator.Key.ToString()).ToUpper()))
						//which guid is present and should be replaced?
						{
							elements[i] = enumerator.Value as string;
						}
					}

					 //replace any doubled double quotes in the restored text with single double quotes
					elements[i] = elements[i].Replace("\"\"","\"");
				}
				
			}
		}

		public static string DelimitForCSV(string value)
		{
			return DelimitForCSV(value, CSVDelimitor());
		}

		/// <summary>
		/// `say "hi"` becomes `"say ""hi"""`, and with "," as the delimiter "1,5" becomes `"1,5"`.
		/// A null value returns null.
		/// </summary>
		public static string DelimitForCSV(string value,string delimiter)
		{
			if (null == value) return null;
			string returnvalue = value;
			returnvalue = returnvalue.Replace("\"", "\"\"");
			if (returnvalue.Contains(delimiter) || returnvalue.Contains("\""))
			{
				returnvalue = "\"" + returnvalue + "\"" ;
			}
			return returnvalue;
		}

		/// <summary>
		/// Retrieve CSV delimitor based on type of windows regional settings.
		/// If Comma is used as regional setting for the decimal separator
		/// we revert to the semi-colon as the CSV delimitor.
		/// </summary>
		public static string CSVDelimitor()
		{	
			if("" == szCSVDelimitor)
			{			
				// Default double formatting uses no group separators, so a comma here can only be
				// the culture's decimal separator.
				if (100000000000.1.ToString().Contains(","))//the presence of a , in number formatting denotes a European locale
				{
					szCSVDelimitor = ";";
				}
				else
				{
					szCSVDelimitor = ",";
				}
			}			
			return szCSVDelimitor;
		}
		#endregion  CSV Handling

		#region Tag IDs Handling

		/// <summary>
		/// "Well&lt;12&gt;" gives "12", using the last '&lt;' and last '&gt;'. The result is null
		/// unless a '&gt;' follows the last '&lt;', and any text after '&gt;' is ignored.
		/// </summary>
		public static string ExtractTagIDFromSingleTaggedName(string szName)
		{
			if ( string.IsNullOrEmpty(szName) ) return null;
			int nOpenTag = szName.LastIndexOfAny(new char[]{ '<'});
			int nCloseTag = szName.LastIndexOfAny(new char[]{ '>'});
			if ( nCloseTag <= nOpenTag ) return null;
			return szName.Substring( nOpenTag +1, nCloseTag - nOpenTag -1);
		}

		public static string ExtractNameFromSingleTaggedName(string szName)
		{
			if ( string.IsNullOrEmpty(szName) ) return null;
			int nOpenTag = szName.LastIndexOfAny(new char[]{ '<'});
			int nCloseTag = szName.LastIndexOfAny(new char[]{ '>'});
			if ( nCloseTag <= nOpenTag ) return null;
			// "Well<12>" gives "Well".
			return szName.Substring( 0 , nOpenTag );
		}

		/// <summary>
		/// Get the Tagged names from the formated name
		/// </summary>
		/// <param name="szName">Whole name</param>
		/// <param name="arNames">List of extracted names</param>
		/// <param name="arTagIDs">List of extracted Tag IDs</param>
		/// <returns>true if succeded, false otherwise.</returns>
		public static bool ExtractNamesAndTagIDs(string szName, ref System.Collections.Generic.List<string> arNames, ref System.Collections.Generic.List<string> arTagIDs)
		{
			// The lists are set to null first, so they are null on every false return.
			arNames = null;
			arTagIDs = null;
			if ( string.IsNullOrEmpty(szName) ) return false;
			// "A<1>;B<2>" gives names {A, B} and IDs {1, 2}. A trailing ';' yields an empty part,
			// which fails the whole call.
			string[] szNames = szName.Split(new char[]{ ';'});
			bool bSuccess = false;
			
			if ( null != szNames && 0 != szNames.Length )
			{
				bSuccess = true;
				arNames = new System.Collections.Generic.List<string>();
				arTagIDs = new System.Collections.Generic.List<string>();
				for( int i = 0; i < szNames.Length; ++i)
				{
					string szID = ExtractTagIDFromSingleTaggedName(szNames[i]);
					string szN = ExtractNameFromSingleTaggedName(szNames[i]);
					if ( !string.IsNullOrEmpty(szID) && !string.IsNullOrEmpty(szN) )
					{
						arNames.Add(szN);
						arTagIDs.Add(szID);
						continue;
					}
					else
					{
						// A single bad part discards everything parsed so far.
						bSuccess = false;
						break;
					}
				}
			}
			if ( !bSuccess )
			{
				arNames = null;
				arTagIDs = null;
			}
			return bSuccess;
		}
		#endregion Tag IDs Handling
	}

} //end namespace Pelmemex.VelnoRia.Common
