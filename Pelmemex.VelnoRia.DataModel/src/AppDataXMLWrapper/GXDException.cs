/*
 * Base exception for the XML wrapper; it also keeps its message in a public field.
 */
using System;
namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
#region public class GXDException : Exception
	public class GXDException : Exception
	{
		public string message = "";
		public GXDException (string msg) : base (msg)
		{
			message = msg;
		}
	}
#endregion
}
