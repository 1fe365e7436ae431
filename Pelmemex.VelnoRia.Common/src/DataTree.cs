/*
 * Holds a tree of nodes, each with an arbitrary payload object, its own key/value table and an
 * ordered list of child nodes. Children are created through AddChild. The search, collect and
 * clear methods recurse depth-first through ChildNodes, visiting a node before its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
	public class DataTree
	{
        private object nodeData;
        private Hashtable dataTable = new Hashtable();
        private List<DataTree> childNodes = new List<DataTree>();

		#region Construction / Destruction

        public DataTree(object data) 
		{ 
			nodeData = data; 
		}

		#endregion
		#region Properties
        public object Data
		{
			get
			{
				return (nodeData);
			}
			set
			{
				nodeData = value;
			}
		}
		
		/// <summary>
		/// The table belongs to this node only; child nodes have separate tables.
		/// </summary>
		public Hashtable DataTable
		{

			get
			{
				return (dataTable);
			}
		}

        public object DataTableItem(object key)
        {
            if (dataTable.ContainsKey(key))
                return(dataTable[key]);
            return (null);
        }

		public List<DataTree> ChildNodes
		{
			get
			{
				return (childNodes);
			}
		}

        /// <summary>
        /// Returns a new list holding the same child nodes, so adding to or removing from it leaves
        /// ChildNodes unchanged.
        /// </summary>
        public List<DataTree> ChildNodeListCopy()
        {
            List<DataTree> retList = new List<DataTree>();
            for (int i = 0; i < childNodes.Count; ++i)
            {
                retList.Add(childNodes[i]);
            }
            return (retList);
        }

        /// <summary>
        /// Collects the Data of direct children only, in list order.
        /// </summary>
        public List<object> ChildIDs()
        {
            List<object> retList = new List<object>();
            foreach (DataTree obj in childNodes)
            {
                retList.Add(obj.Data);
            }
            return (retList);
        }

		
		#endregion
		#region Methods

		public DataTree AddChild(object child)
		{
            DataTree obj = new DataTree(child);
            childNodes.Add(obj);
            return (obj);
		}

		/// <summary>
		/// Recursively empties this node and all descendants and sets its table to null, so
		/// DataTable returns null afterwards.
		/// </summary>
		public void ClearAll()
		{
            nodeData = null;
			if (dataTable != null)
				dataTable.Clear();
			dataTable = null;

			foreach(DataTree obj in childNodes)
			{
				obj.ClearAll();
			}

			childNodes.Clear();
		}

		/// <summary>
		/// Removes the key here and, when recursive is true, in every descendant.
		/// </summary>
		public void ClearDataTableItem(object item,bool recursive)
		{
			if (dataTable.ContainsKey(item))
				dataTable.Remove(item);

			if (recursive)
			{
				foreach(DataTree obj in childNodes)
				{
					obj.ClearDataTableItem(item,recursive);
				}
			}
		}

		public void ClearChildren()
		{
			foreach(DataTree obj in childNodes)
			{
				obj.ClearAll();
			}
			childNodes.Clear();
		}

        /// <summary>
        /// Appends the non-null Data of this node and all descendants in depth-first order.
        /// </summary>
        public void AllData(List<object> dataList)
		{
			if (nodeData != null)
				dataList.Add(nodeData);

			foreach(DataTree node in childNodes)
			{
				node.AllData(dataList);
			}
		}

		/// <summary>
		/// Searches depth-first, parent before children and children in list order. Returns the
		/// first node whose Data equals find by object.Equals, or null.
		/// </summary>
		public DataTree FindSingleNode(object find)
		{
			if (object.Equals(nodeData, find) == true)
			{
				return this;
			}
		
			foreach(DataTree node in childNodes)
			{
				DataTree found = node.FindSingleNode(find);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Like FindSingleNode, but appends every match to foundNodes instead of stopping at the
		/// first.
		/// </summary>
		public void FindNodes(object find,List<DataTree> foundNodes)
		{
			if (object.Equals(nodeData, find) == true)
			{
				foundNodes.Add(this);
			}
		
			foreach(DataTree node in childNodes)
			{
				node.FindNodes(find,foundNodes);
			}
		}

		#endregion
	}

    [Serializable]
    public class PelmemexXmlHeaderInfo
    {
        public string SystemID;
        public string Company;
        public string Doc_Name;
        public string Purpose;
        public string Created_Date;
        public string Created_By;
        public string Modified_Date;
        public string Modified_by;
        public string File_Type;
        public string Version;
        public string Comment;
    }
}
