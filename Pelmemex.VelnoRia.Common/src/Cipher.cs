using System;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Encoded (.xmx) files of the product. No decoder is provided: reading or writing an
	/// encoded file fails with a clear message; the plain .xml files are the working path.
	/// </summary>
	public static class Cipher
	{
		public enum Scheme
		{
			VelnoriaScheme
		}

		public static string ReadEncodedFile(string fileName, Scheme scheme)
		{
			throw new NotSupportedException("Encoded file '" + fileName + "' cannot be read: no decoder for " + scheme + " is available. Use the plain .xml file.");
		}

		public static string ReadEncodedFile(System.IO.FileStream stream, Scheme scheme)
		{
			return ReadEncodedFile(stream.Name, scheme);
		}

		public static void WriteEncodedFile(string content, string fileName, Scheme scheme)
		{
			throw new NotSupportedException("Encoded file '" + fileName + "' cannot be written: no encoder for " + scheme + " is available. Save as a plain .xml file.");
		}
	}
}
