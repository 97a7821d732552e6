using System;
using System.IO;
using System.Text;
using MimeEntityBase = MimeKit.MimeEntity;
using MimeLeafPart = MimeKit.MimePart;
using MimeMultipart = MimeKit.Multipart;
using MimePartContent = MimeKit.MimeContent;
using MimeContentType = MimeKit.ContentType;
using MimeContentDisposition = MimeKit.ContentDisposition;
using MimeContentEncoding = MimeKit.ContentEncoding;
using MimeFormatOptions = MimeKit.FormatOptions;
using MimeNewLineFormat = MimeKit.NewLineFormat;
using MimeHeaderId = MimeKit.HeaderId;
using MimeTypeTable = MimeKit.MimeTypes;

namespace GraphMail
{
	/// <summary>
	/// Builds a MIME entity from a list of MimePart items: one part is the entity itself, more
	/// become a multipart/mixed entity. After Ja(), Ju() gives the entity's headers and JT() its
	/// encoded body; the caller puts its own headers first and a blank line between the two.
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
		public void M()
		{
			this.parts.Clear();
			this.headers = "";
			this.body = new byte[0];
		}

		/// <summary>
		/// The parts (MimePart items), in order; the first is normally the message text.
		/// </summary>
		public ItemList JE()
		{
			return this.parts;
		}

		/// <summary>
		/// Encodes the parts.
		/// </summary>
		public void Ja()
		{
			MimeEntityBase entity;
			if (this.parts.Count == 1)
			{
				entity = ((MimePart)this.parts[0]).ToEntity();
			}
			else
			{
				MimeMultipart multipart = new MimeMultipart("mixed");
				for (int i = 0; i < this.parts.Count; i++)
				{
					multipart.Add(((MimePart)this.parts[i]).ToEntity());
				}

				entity = multipart;
			}

			MimeFormatOptions options = MimeFormatOptions.Default.Clone();
			options.NewLineFormat = MimeNewLineFormat.Dos;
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
		public string Ju()
		{
			return this.headers;
		}

		/// <summary>
		/// The encoded body.
		/// </summary>
		public byte[] JT()
		{
			return this.body;
		}
	}

	/// <summary>
	/// One part for MimeBuilder: either data given with Px() or, for MimePart(filePath), a file
	/// attachment read when the builder encodes it.
	/// </summary>
	internal class MimePart
	{
		/// <summary>
		/// Transfer encodings for PB().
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
		public void PV(string value)
		{
			this.contentType = value == null ? "" : value;
		}

		/// <summary>
		/// Transfer encoding: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary. File parts
		/// use base64 unless one is set.
		/// </summary>
		public void PB(int value)
		{
			this.encoding = value;
			this.encodingSet = true;
		}

		/// <summary>
		/// The part's data, not yet encoded.
		/// </summary>
		public void Px(byte[] value)
		{
			this.data = value == null ? new byte[0] : value;
		}

		/// <summary>
		/// The Content-ID ("" when none is set).
		/// </summary>
		public string A()
		{
			return this.contentId;
		}

		/// <summary>
		/// Sets the Content-ID header value as given (the caller adds the angle brackets).
		/// </summary>
		public void PU(string value)
		{
			this.contentId = value == null ? "" : value;
		}

		internal virtual MimeEntityBase ToEntity()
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
					type = MimeTypeTable.GetMimeType(fileName);
				if (!this.encodingSet)
					partEncoding = EncodingBase64;
			}

			if (type.Length == 0)
				type = "text/plain";

			MimeContentType parsedType;
			if (!MimeContentType.TryParse(type, out parsedType))
				parsedType = new MimeContentType("application", "octet-stream");
			// The data of a text part is taken as UTF-8 unless the type names a charset.
			if (parsedType.MediaType.Equals("text", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(parsedType.Charset))
				parsedType.Charset = "utf-8";

			MimeLeafPart part = new MimeLeafPart(parsedType);
			part.Content = new MimePartContent(new MemoryStream(partData), MimeContentEncoding.Default);
			switch (partEncoding)
			{
				case EncodingQuotedPrintable:
					part.ContentTransferEncoding = MimeContentEncoding.QuotedPrintable;
					break;
				case EncodingBase64:
					part.ContentTransferEncoding = MimeContentEncoding.Base64;
					break;
				case Encoding8Bit:
					part.ContentTransferEncoding = MimeContentEncoding.EightBit;
					break;
				case EncodingBinary:
					part.ContentTransferEncoding = MimeContentEncoding.Binary;
					break;
				default:
					part.ContentTransferEncoding = MimeContentEncoding.SevenBit;
					break;
			}

			if (fileName != null)
			{
				part.ContentDisposition = new MimeContentDisposition(MimeContentDisposition.Attachment);
				part.FileName = fileName;
			}

			if (this.contentId.Length > 0)
				part.Headers[MimeHeaderId.ContentId] = this.contentId;

			return part;
		}
	}
}
