using System;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// A Stream over the inner stream, with the Java-style calls the engines use (read gives -1
	/// at the end). The subclasses only choose the inner stream.
	/// </summary>
	internal class AttachmentStream : Stream
	{
		protected internal Stream y;

		/// <summary>
		/// A caller's Stream as an AttachmentStream: itself when it is one, else wrapped.
		/// </summary>
		internal static AttachmentStream From(Stream s)
		{
			return s == null || s is AttachmentStream ? (AttachmentStream)s : new AttachmentStream { y = s };
		}

		/// <summary>
		/// Close.
		/// </summary>
		public void Ko()
		{
			Close();
		}

		/// <summary>
		/// Writes all of data.
		/// </summary>
		public void Ko(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		/// <summary>
		/// Reads until length bytes are in or the stream ends; -1 when it had already ended.
		/// </summary>
		public int Vo(byte[] buffer, int offset, int length)
		{
			int total = 0;
			int read;
			while (total < length && (read = Read(buffer, offset + total, length - total)) > 0)
			{
				total += read;
			}
			return total == 0 && length > 0 ? -1 : total;
		}

		public int KC(byte[] buffer)
		{
			return Vo(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// The size of the data.
		/// </summary>
		public long KT()
		{
			return Length;
		}

		public override bool CanRead => y.CanRead;
		public override bool CanSeek => y.CanSeek;
		public override bool CanWrite => y.CanWrite;
		public override long Length => y.Length;

		public override long Position
		{
			get { return y.Position; }
			set { y.Position = value; }
		}

		public override void Flush()
		{
			y.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return y.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return y.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			y.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			y.Write(buffer, offset, count);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && y != null) y.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Buffers writes to another stream (Java BufferedOutputStream); closing flushes.
	/// </summary>
	internal class StreamAdapter : AttachmentStream
	{
		public StreamAdapter(AttachmentStream target)
		{
			y = new BufferedStream(target);
		}
	}

	/// <summary>
	/// Buffers reads from another stream (Java BufferedInputStream).
	/// </summary>
	internal class ReadAheadStream : AttachmentStream
	{
		public ReadAheadStream(AttachmentStream source)
		{
			y = new BufferedStream(source);
		}
	}

	/// <summary>
	/// Collects what is written in memory; ToArray returns it, also after closing.
	/// </summary>
	internal class StreamCollector : AttachmentStream
	{
		public StreamCollector()
		{
			y = new MemoryStream();
		}

		public byte[] G()
		{
			return ((MemoryStream)y).ToArray();
		}
	}

	/// <summary>
	/// Reads a file; IOException (FileNotFoundException) when it is not there.
	/// </summary>
	internal class FileContentStream : AttachmentStream
	{
		public FileContentStream(string path)
		{
			y = new FileStream(path, FileMode.Open, FileAccess.Read);
		}
	}

	internal class ByteArrayStream : AttachmentStream
	{
		public ByteArrayStream(byte[] data)
		{
			y = new MemoryStream(data, false);
		}
	}
}
