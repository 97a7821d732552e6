using System;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// An attachment (or an embedded HTML image) of an outgoing message. Its content comes from the
	/// input stream when one is set, otherwise from the file, otherwise from the data bytes; it is
	/// read only when the message is composed.
	/// </summary>
	internal sealed class MailAttachment : ICloneable
	{
		private string name = "";
		private string file = "";
		private byte[] data = null;
		private AttachmentStream inputStream = null;
		private string encoding = "UTF-8";
		private string contentId = "";

		public MailAttachment()
		{
		}

		public MailAttachment(string file)
		{
			this.file = file;
		}

		public MailAttachment(string name, string file)
		{
			this.name = name;
			this.file = file;
		}

		public MailAttachment(string name, AttachmentStream inputStream)
		{
			this.name = name;
			this.inputStream = inputStream;
		}

		public MailAttachment(string name, AttachmentStream inputStream, string encoding)
		{
			this.name = name;
			this.inputStream = inputStream;
			this.encoding = encoding;
		}

		/// <summary>
		/// Data bytes.
		/// </summary>
		public byte[] GetData()
		{
			return data;
		}
		public void SetData(byte[] value)
		{
			data = value;
		}
		public void SetData(byte[] value, int offset, int length)
		{
			data = new byte[length];
			Array.Copy(value, offset, data, 0, length);
		}

		/// <summary>
		/// Text encoding of the data when it is read or set as a string.
		/// </summary>
		public string GetEncoding()
		{
			return encoding;
		}

		/// <summary>
		/// Local file.
		/// </summary>
		public string GetFile()
		{
			return file;
		}
		public void SetFile(string value)
		{
			file = value;
		}

		/// <summary>
		/// Input stream.
		/// </summary>
		public AttachmentStream GetInputStream()
		{
			return inputStream;
		}
		public void SetInputStream(AttachmentStream value)
		{
			inputStream = value;
		}

		/// <summary>
		/// Name shown in the message.
		/// </summary>
		public string GetName()
		{
			return name;
		}
		public void SetName(string value)
		{
			name = value;
		}

		/// <summary>
		/// Content-ID of an embedded image (the "cid:" the HTML refers to).
		/// </summary>
		public string GetContentId()
		{
			return contentId;
		}
		public void SetContentId(string value)
		{
			contentId = value;
		}

		/// <summary>
		/// The name the part carries in the message: the name, or the file's own name when there is
		/// a file and either no name or overrideFilename is off.
		/// </summary>
		public string GetPartName(bool overrideFilename)
		{
			if (file.Length > 0 && (name.Length == 0 || !overrideFilename))
			{
				return Path.GetFileName(file);
			}
			return name;
		}

		/// <summary>
		/// Reads the content now: the stream to its end, else the file, else the data.
		/// </summary>
		public byte[] ReadContent()
		{
			try
			{
				if (inputStream != null)
				{
					MemoryStream content = new MemoryStream();
					inputStream.CopyTo(content);
					return content.ToArray();
				}
				if (file.Length > 0)
				{
					return File.ReadAllBytes(file);
				}
			}
			catch (IOException ex)
			{
				throw new MailException(ex);
			}
			return (data != null) ? data : new byte[0];
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
