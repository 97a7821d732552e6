using System;
using System.Globalization;
using System.Text;

namespace GraphMail
{
	/// <summary>
	/// A mutable string, like Java's StringBuffer. Raw bytes are carried one byte per char
	/// (Latin-1), so hash and HMAC values survive a trip through the text.
	/// </summary>
	internal class TextBuffer
	{
		// Index is (char - 32): true for the URI unreserved set A-Z a-z 0-9 - . _ ~.
		private static readonly bool[] Unreserved = BuildUnreserved();

		private readonly StringBuilder text = new StringBuilder();

		private static bool[] BuildUnreserved()
		{
			bool[] table = new bool[96];
			for (int c = 32; c < 128; c++)
			{
				table[c - 32] = char.IsAsciiLetterOrDigit((char)c) || "-._~".IndexOf((char)c) >= 0;
			}
			return table;
		}

		public string GetText()
		{
			return text.ToString();
		}

		/// <summary>
		/// Sets the text; null leaves it empty.
		/// </summary>
		public int SetText(string value)
		{
			text.Clear().Append(value);
			return 0;
		}

		/// <summary>
		/// Sets the text from the first length chars of value.
		/// </summary>
		public int SetText(string value, int length)
		{
			return SetText(value.Substring(0, length));
		}

		public void CopyFrom(TextBuffer other)
		{
			SetText(other.GetText());
		}

		/// <summary>
		/// Sets the text to fmt with each "%s" replaced by arg.
		/// </summary>
		public void SetFormatted(string fmt, string arg)
		{
			SetText(fmt.Replace("%s", arg));
		}

		/// <summary>
		/// Drops spare capacity (StringBuffer.trimToSize); the text is unchanged.
		/// </summary>
		public void TrimToSize()
		{
			text.Capacity = text.Length;
		}

		public int GetLength()
		{
			return text.Length;
		}

		public void Clear()
		{
			text.Clear();
		}

		public void Append(string value)
		{
			text.Append(value);
		}

		public void AppendChar(char value)
		{
			text.Append(value);
		}

		public void AppendInt(int value)
		{
			text.Append(value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Appends value percent-encoded as UTF-8 (%XX, upper-case hex). An ASCII char is kept as is
		/// when safe[char - 32] is true or it appears in extra.
		/// </summary>
		public void AppendPercentEncoded(string value, bool[] safe, string extra)
		{
			foreach (byte c in Encoding.UTF8.GetBytes(value))
			{
				if ((c >= 32 && c - 32 < safe.Length && safe[c - 32]) || (c < 128 && extra.IndexOf((char)c) >= 0))
					text.Append((char)c);
				else
					text.Append('%').Append(c.ToString("X2"));
			}
		}

		public void AppendPercentEncoded(string value, bool[] safe)
		{
			AppendPercentEncoded(value, safe, "");
		}

		/// <summary>
		/// Appends value percent-encoded, keeping only the URI unreserved characters.
		/// </summary>
		public void AppendPercentEncoded(string value)
		{
			AppendPercentEncoded(value, Unreserved, "");
		}

		/// <summary>
		/// Keeps only the chars from start up to (not including) end.
		/// </summary>
		public void KeepRange(int start, int end)
		{
			SetText(GetText().Substring(start, end - start));
		}

		/// <summary>
		/// Lower case.
		/// </summary>
		public void ToLower()
		{
			SetText(GetText().ToLowerInvariant());
		}

		public void Trim()
		{
			SetText(GetText().Trim());
		}

		/// <summary>
		/// Drops the chars before index.
		/// </summary>
		public void RemoveStart(int index)
		{
			text.Remove(0, index);
		}

		public string SubstringFrom(int index)
		{
			return GetText().Substring(index);
		}

		public int IndexOf(string value)
		{
			return GetText().IndexOf(value, StringComparison.Ordinal);
		}

		public int IndexOf(string value, int from)
		{
			return GetText().IndexOf(value, from, StringComparison.Ordinal);
		}

		public int IndexOf(char value)
		{
			return GetText().IndexOf(value);
		}

		public bool EqualsText(string value)
		{
			return GetText().Equals(value, StringComparison.Ordinal);
		}

		public bool StartsWith(string value)
		{
			return GetText().StartsWith(value, StringComparison.Ordinal);
		}

		public bool EndsWith(string value)
		{
			return GetText().EndsWith(value, StringComparison.Ordinal);
		}

		public bool Contains(string value)
		{
			return GetText().Contains(value, StringComparison.Ordinal);
		}

		public void Replace(string oldValue, string newValue)
		{
			text.Replace(oldValue, newValue);
		}

		/// <summary>
		/// Sets the text from raw bytes, one char per byte.
		/// </summary>
		public void SetRawBytes(byte[] data)
		{
			SetText(MailUtils.ToRawText(data));
		}

		/// <summary>
		/// Appends raw bytes, one char per byte.
		/// </summary>
		public void AppendRawBytes(byte[] data)
		{
			text.Append(MailUtils.ToRawText(data));
		}

		/// <summary>
		/// Sets the text to the first length bytes of data in upper-case hex.
		/// </summary>
		public void SetHex(byte[] data, int length)
		{
			SetText(Convert.ToHexString(data, 0, length));
		}

		/// <summary>
		/// The text as raw bytes, one byte per char.
		/// </summary>
		public byte[] GetRawBytes()
		{
			return MailUtils.ToRawBytes(GetText());
		}
	}
}
