using System;
using System.ComponentModel;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Wraps a stream that a long read or write runs through and reports its progress in percent:
	/// on reading, the position against the length of the inner stream; on writing, the bytes
	/// written against WriteEstimatedLength. When the BackgroundWorker has a cancellation pending,
	/// the next read or write throws an IOException. Disposing it leaves the inner stream open.
	/// </summary>
	public class BackgroundStream : Stream
	{
		private readonly Stream inner;
		private long bytesWritten;
		private int lastPercent = -1;

		public event ProgressChangedEventHandler ProgressChanged;

		public BackgroundWorker BackgroundWorker { get; set; }

		public long WriteEstimatedLength { get; set; }

		public BackgroundStream(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			inner = stream;
		}

		public override bool CanRead { get { return inner.CanRead; } }
		public override bool CanSeek { get { return inner.CanSeek; } }
		public override bool CanWrite { get { return inner.CanWrite; } }
		public override long Length { get { return inner.Length; } }

		public override long Position
		{
			get { return inner.Position; }
			set { inner.Position = value; }
		}

		public override void Flush()
		{
			inner.Flush();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return inner.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			inner.SetLength(value);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			CheckCancel();
			int read = inner.Read(buffer, offset, count);
			if (inner.CanSeek && inner.Length > 0)
				Report(inner.Position, inner.Length);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			CheckCancel();
			inner.Write(buffer, offset, count);
			bytesWritten += count;
			if (WriteEstimatedLength > 0)
				Report(Math.Min(bytesWritten, WriteEstimatedLength), WriteEstimatedLength);
		}

		private void CheckCancel()
		{
			if (BackgroundWorker != null && BackgroundWorker.CancellationPending)
				throw new IOException("The operation was canceled.");
		}

		private void Report(long done, long total)
		{
			int percent = (int)(done * 100 / total);
			if (percent == lastPercent)
				return;
			lastPercent = percent;
			ProgressChangedEventHandler handler = ProgressChanged;
			if (handler != null)
				handler(this, new ProgressChangedEventArgs(percent, null));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && inner.CanWrite)
				inner.Flush();
			base.Dispose(disposing);
		}
	}
}
