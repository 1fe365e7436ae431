/*
 * Exception with a fixed message, raised when a named attribute is absent.
 */
namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
#region public class GXDFindException
	public class GXDFindException : GXDException
	{
		public GXDFindException ():base ("Failed to find value")
		{
		}
	}
#endregion
}
