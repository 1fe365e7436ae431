using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
#region public class GXDElement
	public class GXDElement
	{
#region constructor	
		public GXDElement (string name)
		{
			this.name = name;
		}
		
		public GXDElement ()
		{
		}
#endregion		
		
#region name and data		
		string name="";
		string data = "";
		
		public string Name
		{
			set
			{
				name = value;
			}
			get
			{
				return name;
			}
		}
		
		public string Data
		{
			set
			{
				data = value;
			}
			get
			{
				return data;
			}
		}
		
		public XmlNode GetAsXmlNode (XmlDocument xmldoc)
		{
			// write out the start and end elements
			XmlNode e = xmldoc.CreateElement (name);
			e.InnerText = data;
			
			// write out the attributes
			for (int i=0;i<Attributes.Length;i++)
			{
				XmlAttribute a = xmldoc.CreateAttribute (Attributes [i].Name);
				a.Value = Attributes [i].Value;
				e.Attributes.Append (a);
			}
			
			// write out the comments
			for (int i=0;i<Comments.Length;i++)
			{
				XmlNode c = xmldoc.CreateComment (Comments [i].Value);
				e.AppendChild (c);
			}
			
			// write out the child element
			for (int i=0;i<Elements.Length;i++)
			{
				XmlNode n = Elements [i].GetAsXmlNode (xmldoc);
				e.AppendChild (n);
			}
			
			return e;
		}
#endregion		
		
#region attributes		
		ArrayList attributes = new ArrayList ();
		public GXDAttribute[] Attributes
		{
			get
			{
				return (GXDAttribute[]) attributes.ToArray (typeof (GXDAttribute));
			}
		}
		
		public GXDAttribute GetGXDAttribute (string name)
		{
			return null;
		}
		
		public bool AddAttribute (GXDAttribute attribute)
		{
			foreach (GXDAttribute attrib in this.Attributes)
				if (attrib.Name == attribute.Name)
					return false;

			attributes.Add (attribute);
			return true;		
		}

		public GXDAttribute SetAttribute (string name, string value, bool create)
		{
			// get the attribute
			GXDAttribute attribute = GetAttribute (name, create);

			// set the value if the attribute is there
			if (attribute != null)
				attribute.Value = value;

			// return the attribute
			return attribute;
		}

		public GXDAttribute GetAttribute (string name, bool create)
		{
			// cycle through the attributes looking for the
			// attribute with the right name
			foreach (GXDAttribute attrib in this.Attributes)
				if (attrib.Name == name)
					return attrib;

			// if it doesn't exist then create it
			if (create == true)
			{
				GXDAttribute attrib = new GXDAttribute ();
				attrib.Name = name;
				attributes.Add (attrib);
				return attrib;
			}

			// otherwise return null
			else
				return null;		
		}


		public int GetAttributeValueAsInt (string name)
		{
			// try to get the attribute
			GXDAttribute attribute = GetAttribute (name, false);
			if (attribute == null)
				throw new GXDFindException ();
			// if we have the attribute try to convert it to the right type
			int val = 0;
			try
			{
				val = Convert.ToInt32 (attribute.Value);
			}
			catch
			{
				throw new GXDConvertException ();
			}
			
			return val;		
		}
		
		public double GetAttributeValueAsDouble (string name)
		{
			// try to get the attribute
			GXDAttribute attribute = GetAttribute (name, false);
			if (attribute == null)
				throw new GXDFindException ();

			// if we have the attribute try to convert it to the right type
			double val = 0;
			try
			{
				val = Convert.ToDouble (attribute.Value);
			}
			catch
			{
				throw new GXDConvertException ();
			}
			
			return val;		
		}

		public bool GetAttributeValueAsBool (string name)
		{
			// try to get the attribute
			GXDAttribute attribute = GetAttribute (name, false);
			if (attribute == null)
				throw new GXDFindException ();

			// if we have the attribute try to convert it to the right type
			bool val = false;
			try
			{
				val = Convert.ToBoolean (attribute.Value);
			}
			catch
			{
				throw new GXDConvertException ();
			}

			return val;
		}
		
		public string GetAttributeValueAsString (string name)
		{
			// try to get the attribute
			GXDAttribute attribute = GetAttribute (name, false);
			if (attribute == null)
				throw new GXDFindException ();
			
			// if we have the attribute as a string we're done here
			return attribute.Value;
		}
#endregion
		
#region comments
		ArrayList comments = new ArrayList ();
		public Comment[] Comments
		{
			get
			{
				return (Comment[]) comments.ToArray (typeof (Comment));
			}
		}
		
		public bool AddComment (Comment comment)
		{
			comments.Add (comment);
			return true;
		}
#endregion
		
#region GXDElements		
		ArrayList elements = new ArrayList ();
		public GXDElement[] Elements
		{
			get
			{
				return (GXDElement[]) elements.ToArray (typeof (GXDElement));
			}
		}		
		
		public bool RemoveElement (string name)
		{
			// get element
			GXDElement element = GetElement (name, false);
			if (element == null)
				return false;

			// remove it
			elements.Remove (element);
			
			return true;
		}

		public bool AddElement (GXDElement element)
		{
			// check that the element doesn't already exist
			foreach (GXDElement e in Elements)
				if (e.Name == element.Name)
					return false;
		
			// add the element
			elements.Add (element);
			
			return true;
		}
		
		public GXDElement GetElement (string name, bool create)
		{
			// cycle through the children
			foreach (GXDElement element in Elements)
				if (element.Name == name)
					return element;
			
			if (create == true)
			{
				GXDElement e = new GXDElement ();
				e.Name = name;
				elements.Add (e);
				return e;
			}
			
			return null;
		}
#endregion		
	}
#endregion
}
