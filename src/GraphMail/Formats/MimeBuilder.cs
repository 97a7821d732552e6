using System;
using System.IO;
using System.Text;
using MimeKit;

namespace GraphMail
{
	/// <summary>
	/// Builds a MIME entity from a list of MimePart items: one part is the entity itself, more
	/// become a multipart/mixed entity. After Encode(), GetHeaders() gives the entity's headers
	/// and GetBody() its encoded body; the caller puts its own headers first and a blank line
	/// between the two.
	/// </summary>
	internal class MimeBuilder
	{
		private ItemList parts = new ItemList();
		private string headers = "";
		private byte[] body = new byte[0];

		public MimeBuilder(object owner, object context)
		{
		}

		/// <summary>
		/// Clears the parts and the last result.
		/// </summary>
		public void Reset()
		{
			this.parts.Clear();
			this.headers = "";
			this.body = new byte[0];
		}

		/// <summary>
		/// The parts (MimePart items), in order; the first is normally the message text.
		/// </summary>
		public ItemList GetParts()
		{
			return this.parts;
		}

		/// <summary>
		/// Encodes the parts.
		/// </summary>
		public void Encode()
		{
			MimeEntity entity;
			if (this.parts.Count == 1)
			{
				entity = ((MimePart)this.parts[0]).ToEntity();
			}
			else
			{
				Multipart multipart = new Multipart("mixed");
				for (int i = 0; i < this.parts.Count; i++)
				{
					multipart.Add(((MimePart)this.parts[i]).ToEntity());
				}

				entity = multipart;
			}

			FormatOptions options = FormatOptions.Default.Clone();
			options.NewLineFormat = NewLineFormat.Dos;
			byte[] written;
			using (MemoryStream stream = new MemoryStream())
			{
				entity.WriteTo(options, stream);
				written = stream.ToArray();
			}

			// The written entity is its header block, a blank line and the body.
			int split = IndexOfBlankLine(written);
			if (split < 0)
			{
				this.headers = "MIME-Version: 1.0\r\n" + Encoding.ASCII.GetString(written).TrimEnd('\r', '\n');
				this.body = new byte[0];
				return;
			}

			this.headers = "MIME-Version: 1.0\r\n" + Encoding.ASCII.GetString(written, 0, split);
			this.body = new byte[written.Length - split - 4];
			Array.Copy(written, split + 4, this.body, 0, this.body.Length);
		}

		private static int IndexOfBlankLine(byte[] data)
		{
			for (int i = 0; i + 3 < data.Length; i++)
			{
				if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n')
					return i;
			}

			return -1;
		}

		/// <summary>
		/// The entity's headers (MIME-Version, Content-Type and so on), CRLF-separated, without a
		/// trailing line break.
		/// </summary>
		public string GetHeaders()
		{
			return this.headers;
		}

		/// <summary>
		/// The encoded body.
		/// </summary>
		public byte[] GetBody()
		{
			return this.body;
		}
	}

	/// <summary>
	/// One part for MimeBuilder: either data given with SetData() or, for MimePart(filePath), a
	/// file attachment read when the builder encodes it.
	/// </summary>
	internal class MimePart
	{
		/// <summary>
		/// Transfer encodings for SetEncoding().
		/// </summary>
		internal const int Encoding7Bit = 0;
		internal const int EncodingQuotedPrintable = 1;
		internal const int EncodingBase64 = 2;
		internal const int Encoding8Bit = 3;
		internal const int EncodingBinary = 4;

		private string contentType = "";
		private int encoding = Encoding7Bit;
		private bool encodingSet = false;
		private byte[] data = new byte[0];
		private string filePath = "";
		private string contentId = "";

		public MimePart()
		{
		}

		public MimePart(string filePath)
		{
			this.filePath = filePath == null ? "" : filePath;
		}

		/// <summary>
		/// Content type, e.g. "text/plain". Without one a data part is text/plain and a file part
		/// gets the type of its extension.
		/// </summary>
		public void SetContentType(string value)
		{
			this.contentType = value == null ? "" : value;
		}

		/// <summary>
		/// Transfer encoding: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary. File parts
		/// use base64 unless one is set.
		/// </summary>
		public void SetEncoding(int value)
		{
			this.encoding = value;
			this.encodingSet = true;
		}

		/// <summary>
		/// The part's data, not yet encoded.
		/// </summary>
		public void SetData(byte[] value)
		{
			this.data = value == null ? new byte[0] : value;
		}

		/// <summary>
		/// The Content-ID ("" when none is set).
		/// </summary>
		public string GetContentId()
		{
			return this.contentId;
		}

		/// <summary>
		/// Sets the Content-ID header value as given (the caller adds the angle brackets).
		/// </summary>
		public void SetContentId(string value)
		{
			this.contentId = value == null ? "" : value;
		}

		internal virtual MimeEntity ToEntity()
		{
			byte[] partData = this.data;
			string type = this.contentType;
			int partEncoding = this.encoding;
			string fileName = null;
			if (this.filePath.Length > 0)
			{
				if (!File.Exists(this.filePath))
					throw new MailException(1301, "File \"" + this.filePath + "\" does not exist.");

				partData = File.ReadAllBytes(this.filePath);
				fileName = Path.GetFileName(this.filePath);
				if (type.Length == 0)
					type = MimeTypes.GetMimeType(fileName);
				if (!this.encodingSet)
					partEncoding = EncodingBase64;
			}

			if (type.Length == 0)
				type = "text/plain";

			ContentType parsedType;
			if (!ContentType.TryParse(type, out parsedType))
				parsedType = new ContentType("application", "octet-stream");
			// The data of a text part is taken as UTF-8 unless the type names a charset.
			if (parsedType.MediaType.Equals("text", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(parsedType.Charset))
				parsedType.Charset = "utf-8";

			MimeKit.MimePart part = new MimeKit.MimePart(parsedType);
			part.Content = new MimeContent(new MemoryStream(partData), ContentEncoding.Default);
			switch (partEncoding)
			{
				case EncodingQuotedPrintable:
					part.ContentTransferEncoding = ContentEncoding.QuotedPrintable;
					break;
				case EncodingBase64:
					part.ContentTransferEncoding = ContentEncoding.Base64;
					break;
				case Encoding8Bit:
					part.ContentTransferEncoding = ContentEncoding.EightBit;
					break;
				case EncodingBinary:
					part.ContentTransferEncoding = ContentEncoding.Binary;
					break;
				default:
					part.ContentTransferEncoding = ContentEncoding.SevenBit;
					break;
			}

			if (fileName != null)
			{
				part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
				part.FileName = fileName;
			}

			if (this.contentId.Length > 0)
				part.Headers[HeaderId.ContentId] = this.contentId;

			return part;
		}
	}
}
