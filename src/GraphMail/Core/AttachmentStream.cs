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
		protected internal Stream inner;

		/// <summary>
		/// A caller's Stream as an AttachmentStream: itself when it is one, else wrapped.
		/// </summary>
		internal static AttachmentStream From(Stream s)
		{
			return s == null || s is AttachmentStream ? (AttachmentStream)s : new AttachmentStream { inner = s };
		}

		/// <summary>
		/// Writes all of data.
		/// </summary>
		public void WriteAll(byte[] data)
		{
			Write(data, 0, data.Length);
		}

		/// <summary>
		/// Reads until length bytes are in or the stream ends; -1 when it had already ended.
		/// </summary>
		public int ReadFully(byte[] buffer, int offset, int length)
		{
			int total = 0;
			int read;
			while (total < length && (read = Read(buffer, offset + total, length - total)) > 0)
			{
				total += read;
			}
			return total == 0 && length > 0 ? -1 : total;
		}

		public int ReadFully(byte[] buffer)
		{
			return ReadFully(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// The size of the data.
		/// </summary>
		public long GetLength()
		{
			return Length;
		}

		public override bool CanRead => inner.CanRead;
		public override bool CanSeek => inner.CanSeek;
		public override bool CanWrite => inner.CanWrite;
		public override long Length => inner.Length;

		public override long Position
		{
			get { return inner.Position; }
			set { inner.Position = value; }
		}

		public override void Flush()
		{
			inner.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return inner.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return inner.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			inner.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			inner.Write(buffer, offset, count);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && inner != null) inner.Dispose();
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
			inner = new BufferedStream(target);
		}
	}

	/// <summary>
	/// Buffers reads from another stream (Java BufferedInputStream).
	/// </summary>
	internal class ReadAheadStream : AttachmentStream
	{
		public ReadAheadStream(AttachmentStream source)
		{
			inner = new BufferedStream(source);
		}
	}

	/// <summary>
	/// Collects what is written in memory; ToArray returns it, also after closing.
	/// </summary>
	internal class StreamCollector : AttachmentStream
	{
		public StreamCollector()
		{
			inner = new MemoryStream();
		}

		public byte[] ToArray()
		{
			return ((MemoryStream)inner).ToArray();
		}
	}

	/// <summary>
	/// Reads a file; IOException (FileNotFoundException) when it is not there.
	/// </summary>
	internal class FileContentStream : AttachmentStream
	{
		public FileContentStream(string path)
		{
			inner = new FileStream(path, FileMode.Open, FileAccess.Read);
		}
	}

	internal class ByteArrayStream : AttachmentStream
	{
		public ByteArrayStream(byte[] data)
		{
			inner = new MemoryStream(data, false);
		}
	}
}
