/*
 * Holds plate wells and source-to-target well pairs as serializable data with no validation. A
 * ContainerWell keeps a row string, a column number, a separate numeric row, a position index, a
 * type and a label. A WellMap only holds two ContainerWell references.
 */
using System;
using System.Linq;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
	#region ContainerWell Class

	[Serializable]
	public class ContainerWell
	{
		/// <summary>
		/// The aliases share values: SampleWell equals Sample and SampleAndReagent equals Any, so
		/// comparisons cannot tell them apart.
		/// </summary>
		public enum WellType
		{
			Reagent
			,Sample
			,Any
			,SampleInlet
			,SampleWell = Sample
			,SampleAndReagent = Any
		};

		private int			nColumnIndex;
		private string		strRowIndex = string.Empty;        //somehow we need to translate between A-H to 1-8
		/// <summary>
		/// Kept apart from strRowIndex. Nothing here converts between the two, and the string
		/// constructor leaves it at 0.
		/// </summary>
		private int nRowNumericIndex;
		private int			index;
		private WellType	type = WellType.Any;
		private string		strLabel = string.Empty;

		public ContainerWell()
		{ }

		/// <summary>
		/// The label joins row and column, so ("B", 7) gives "B7". Index and RowNumericIndex stay
		/// 0.
		/// </summary>
		public ContainerWell(string strRow, int nCol)
		{
			strRowIndex = strRow;
			nColumnIndex = nCol;
			strLabel = strRowIndex + nColumnIndex.ToString();
		}

		#region public properites
		public WellType Type
		{
			get { return type; }
			set { type = value; }
		}
		public string Label
		{
			get { return strLabel; }
			set { strLabel = value; }
		}
		public int ColumnIndex
		{
			get { return nColumnIndex; }
			set { nColumnIndex = value; }
		}
		public string RowIndex
		{
			get { return strRowIndex; }
			set { strRowIndex = value; }
		}
		public int RowNumericIndex
		{
			get { return nRowNumericIndex; }
			set { nRowNumericIndex = value; }
		}
		public int Index
		{
			get { return index; }
			set { index = value; }
		}
		#endregion

		#region public operators
		/// <summary>
		/// Rebuilt from row and column on each call, so a label changed through the setter does not
		/// show here.
		/// </summary>
		public override string ToString()
		{
			return strRowIndex + nColumnIndex.ToString();
		}

		/// <summary>
		/// Only an object whose runtime type is exactly ContainerWell can match, so a subclass
		/// instance never does. Equality rests on column, row string and Index; Type, Label and
		/// RowNumericIndex are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj.GetType() == typeof(ContainerWell))
			{
				ContainerWell well = (ContainerWell)obj;
				if (well.nColumnIndex == this.nColumnIndex && well.RowIndex == this.RowIndex && well.Index == this.Index)
					return true;
				else
					return false;
			}
			else
				return false;
		}

		#endregion
	}

	#endregion

	#region WellMap Class

	[Serializable]
	public class WellMap
	{
		private ContainerWell	targetWell;
		private ContainerWell	sourceWell;

		public WellMap()
		{ }

		public WellMap(ContainerWell target, ContainerWell source)
		{
			targetWell = target;
			sourceWell = source;
		}

		#region public porperties
		public ContainerWell TargetWell
		{
			get { return targetWell; }
			set { targetWell = value; }
		}

		public ContainerWell SourceWell
		{
			get { return sourceWell; }
			set { sourceWell = value; }
		}
		#endregion

	}
	#endregion
}
