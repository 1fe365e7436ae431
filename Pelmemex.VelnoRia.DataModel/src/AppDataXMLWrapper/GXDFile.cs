/*
 * Keeps a tree of GXDElement nodes under a hidden root named Root and moves it between XML files
 * and a WinForms TreeView. ReadFile reads the whole file, parses it and recursively copies
 * elements, attributes, comments and text into the tree. WriteFile builds a fresh XmlDocument from
 * the root's child elements and writes it as UTF-8. BuildTree displays the same tree.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
#region public class GXDFile
	public class GXDFile
	{
#region new
		/// <summary>
		/// Only this element's children are written. Its own comments, such as top-level ones read
		/// from a file, are never saved.
		/// </summary>
		GXDElement rootElement = new GXDElement ("Root");
#endregion		
		
		public GXDFile ()
		{		
		}
		
		public GXDElement  GetElement (string name, bool create)
		{
			return rootElement.GetElement (name, create);
		}
		
#region WriteFile
		public void WriteFile (string filepath)
		{
			XmlTextWriter xml = null;
			try
			{
				// write out
				xml = new XmlTextWriter (filepath, System.Text.Encoding.UTF8);
				XmlDocument xmldoc = new XmlDocument ();
				for (int i=0;i<rootElement.Elements.Length;i++)
				{
					XmlNode node = rootElement.Elements [i].GetAsXmlNode (xmldoc);
					xmldoc.AppendChild (node);
				}
				xmldoc.WriteContentTo (xml);
				xml.Close ();				
			}
			catch
			{
				throw new GXDException ("Error writing file");
			}
			finally
			{
				if (xml != null)
					xml.Close ();
			}
		}
#endregion	
		
#region ReadFile		
		public void ReadFile (string filepath)
		{
			string buffer;

			// read out
			try
			{		
				StreamReader file = new StreamReader (filepath);
				buffer = file.ReadToEnd ();
				file.Close ();
			}
			catch
			{
				throw new GXDException ("Error reading file");
			}
			
			// Reading and parsing are in separate try blocks, so an unreadable file and malformed
			// XML give different messages.
			try
			{
				XmlDocument xmldoc = new XmlDocument ();
				xmldoc.LoadXml (buffer);
				ReadXMLNodes (xmldoc.ChildNodes, rootElement);
			}
			catch
			{
				throw new GXDException ("Error parsing xml file");
			}
		}
		
		void ReadXMLNodes (XmlNodeList nodes, GXDElement e)
		{
			for (int i=0;i<nodes.Count;i++)
				ReadXMLNode (nodes [i], e);
		}
		
		void ReadXMLNode (XmlNode node, GXDElement e)
		{
			Type type = node.GetType ();
			
			// Node types are compared exactly, so CDATA sections, whitespace, declarations and
			// processing instructions are ignored.
			if (type == typeof (XmlElement))
			{
				ProcessElement (node, e);	
			}
			else if (type == typeof (XmlComment))
			{
				ProcessComment (node, e);
			}
			else if (type == typeof (XmlText))
			{
				// Each text node overwrites Data, so for <a>x<!--c-->y</a> Data ends as y and one
				// comment is stored.
				e.Data = node.InnerText;
			}
		}
		
		void ProcessComment (XmlNode node, GXDElement e)
		{
			XmlComment c = (XmlComment) node;
			Comment comment = new Comment (c.InnerText);
			e.AddComment (comment);
		}
		
		void ProcessElement (XmlNode node, GXDElement e)
		{	
			XmlElement _e = (XmlElement) node;
			
			GXDElement el = new GXDElement ();
			el.Name = _e.Name;
			// AddElement refuses a name already among the siblings, so a second <b> under the same
			// parent is still filled but never attached.
			e.AddElement (el);
			
			if (_e.HasAttributes == true)
				foreach (XmlAttribute a in _e.Attributes)
					el.AddAttribute (new GXDAttribute (a.Name,a.Value));
			if (_e.HasChildNodes == true)
				ReadXMLNodes (_e.ChildNodes, el);
			else
				el.Data = node.InnerText;
		}
#endregion	

#region tree
		public void BuildTree (TreeView tree)
		{
			tree.Nodes.Clear ();
			AddNodes (rootElement, tree.Nodes);
		}
		
		void AddNodes (GXDElement node, TreeNodeCollection treenode)
		{
			for (int i=0;i<node.Attributes.Length;i++)
				treenode.Add ("A : "+node.Attributes [i].Name+" = "+node.Attributes [i].Value);

			for (int i=0;i<node.Comments.Length;i++)
				treenode.Add ("C : "+node.Comments [i].Value);

			for (int i=0;i<node.Elements.Length;i++)
			{
				TreeNode newnode = null;
				if (node.Elements [i].Data == "")
					 newnode = treenode.Add (node.Elements [i].Name);
				else
					newnode = treenode.Add (node.Elements [i].Name+" = "+node.Elements [i].Data);
				AddNodes (node.Elements [i], newnode.Nodes);
			}
		}			
#endregion		
	}
#endregion
}
