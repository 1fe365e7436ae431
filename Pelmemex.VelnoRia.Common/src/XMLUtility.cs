/*
 * Serializable containers: an element that is a list with a name and an attribute list, and a
 * name-value string pair.
 */
namespace Pelmemex.VelnoRia.Common
{
	using System;
	using System.Collections;


	[Serializable()]
	public class CXMLElement :ArrayList
	{
		public string m_strElementName;
		public ArrayList m_arAttributes = new ArrayList();
		public CXMLElement(string strName)
		{m_strElementName = strName;}
	}

	[Serializable()]
	public class StStringPair
	{
		public string m_strName;
		public string m_strValue;
	}

}
