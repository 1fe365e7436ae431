/*
 * Exception raised when delimited text cannot be read or processed.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
	public class CSVReaderException : Exception
	{
		public CSVReaderException()
			: base()
		{
		}

		public CSVReaderException(string szMessage)
			: base(szMessage)
		{
		}
	}
}
