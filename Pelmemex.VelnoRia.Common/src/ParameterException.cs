using System;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// An application exception.
	/// </summary>
	public class ParameterException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="msg"></param>
		public ParameterException(string msg) : base (msg)
		{
		}
	}
}
