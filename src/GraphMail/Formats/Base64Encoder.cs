using System;
using System.IO;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// Encodes or decodes one input (bytes or a stream) in the chosen format: 1 is Base64 and 14
	/// is base64url, the alphabet Gmail uses for its data fields. Decoding accepts either alphabet,
	/// missing padding and line breaks.
	/// </summary>
	internal class Base64Encoder
	{
		internal const int FormatBase64 = 1;
		internal const int FormatBase64Url = 14;

		private int format = FormatBase64;
		private bool wrapLines = true;
		private byte[] input = null;
		private AttachmentStream inputStream = null;
		private byte[] decoded = new byte[0];
		private byte[] encoded = new byte[0];

		public Base64Encoder(object owner, object context)
		{
		}

		/// <summary>
		/// Resets the format, the options, the input and both outputs.
		/// </summary>
		public void Reset()
		{
			this.format = FormatBase64;
			this.wrapLines = true;
			this.input = null;
			this.inputStream = null;
			this.decoded = new byte[0];
			this.encoded = new byte[0];
		}

		public void SetFormat(int format)
		{
			this.format = format;
		}

		/// <summary>
		/// An option the callers only ever set to false; its meaning is not known and it has no
		/// effect.
		/// </summary>
		public void SetOption(bool value)
		{
		}

		/// <summary>
		/// Line wrapping of the encoded output (76 characters a line, CRLF). JSON fields turn it
		/// off.
		/// </summary>
		public void SetWrapLines(bool value)
		{
			this.wrapLines = value;
		}

		/// <summary>
		/// Input bytes: the data to encode, or the encoded text to decode.
		/// </summary>
		public void SetInput(byte[] data)
		{
			this.input = data;
			this.inputStream = null;
		}

		/// <summary>
		/// Input stream, read to its end by the next encode or decode. The stream is not closed.
		/// </summary>
		public void SetInputStream(AttachmentStream stream)
		{
			this.inputStream = stream;
			this.input = null;
		}

		private byte[] ReadInput()
		{
			if (this.inputStream == null)
				return this.input == null ? new byte[0] : this.input;

			MemoryStream collected = new MemoryStream();
			byte[] buffer = new byte[4096];
			int count;
			while ((count = this.inputStream.ReadFully(buffer)) > 0)
			{
				collected.Write(buffer, 0, count);
			}

			return collected.ToArray();
		}

		/// <summary>
		/// Decodes the input into GetDecoded().
		/// </summary>
		public void Decode()
		{
			string text = Encoding.ASCII.GetString(ReadInput());
			StringBuilder clean = new StringBuilder(text.Length + 3);
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '-')
					clean.Append('+');
				else if (ch == '_')
					clean.Append('/');
				else if (ch == '=' || char.IsWhiteSpace(ch))
					continue;
				else
					clean.Append(ch);
			}

			while (clean.Length % 4 != 0)
			{
				clean.Append('=');
			}

			try
			{
				this.decoded = Convert.FromBase64String(clean.ToString());
			}
			catch (FormatException ex)
			{
				throw new MailException("Invalid base64 data: " + ex.Message);
			}
		}

		/// <summary>
		/// Encodes the input into GetEncoded().
		/// </summary>
		public void Encode()
		{
			byte[] data = ReadInput();
			string text;
			if (this.format == FormatBase64Url)
				text = Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			else
				text = Convert.ToBase64String(data, this.wrapLines ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);
			this.encoded = Encoding.ASCII.GetBytes(text);
		}

		/// <summary>
		/// The decoded output.
		/// </summary>
		public byte[] GetDecoded()
		{
			return this.decoded;
		}

		/// <summary>
		/// The encoded output, as ASCII bytes.
		/// </summary>
		public byte[] GetEncoded()
		{
			return this.encoded;
		}

		/// <summary>
		/// Hex, not Base64: the data as ASCII hex digits, lower case unless upper is set (the
		/// form request signing needs).
		/// </summary>
		public static byte[] ToHex(byte[] data, bool upper)
		{
			string hex = upper ? Convert.ToHexString(data) : Convert.ToHexStringLower(data);
			return Encoding.ASCII.GetBytes(hex);
		}
	}

	internal static class FileBytes
	{
		/// <summary>
		/// Reads a file's bytes (the caller encodes them); no path gives no bytes.
		/// </summary>
		public static byte[] Read(string path)
		{
			if (string.IsNullOrEmpty(path))
				return new byte[0];
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (IOException ex)
			{
				throw new MailException(ex);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new MailException(ex);
			}
		}
	}
}
