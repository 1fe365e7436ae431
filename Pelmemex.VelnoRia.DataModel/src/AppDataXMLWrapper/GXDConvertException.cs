/*
 * Exception with a fixed message, raised when attribute text fails numeric or boolean conversion.
 */
namespace Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper
{
#region public class GXDConvertException
	public class GXDConvertException : GXDException
	{
		public GXDConvertException ():base ("Failed to convert value to type")
		{
		}
	}
#endregion
}
