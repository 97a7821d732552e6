using System;
using System.Text;
using System.Threading;

namespace GraphMail
{
	/// <summary>
	/// String, split and byte/text helpers. JSON and HTTP response text is UTF-8; raw data (MIME,
	/// hash and key bytes) maps one byte to one char (Latin-1).
	/// </summary>
	internal static class MailUtils
	{
		static MailUtils()
		{
			// Lets DecodeText decode the legacy code-page charsets a component's Charset may name.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public static bool IsNullOrEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static string SubstringFrom(string value, int start)
		{
			return value.Substring(start);
		}

		/// <summary>
		/// Java substring: the chars from start up to (not including) end.
		/// </summary>
		public static string SubstringRange(string value, int start, int end)
		{
			return value.Substring(start, end - start);
		}

		/// <summary>
		/// Splits on separator, keeping empty pieces.
		/// </summary>
		public static string[] Split(string value, string separator)
		{
			return value.Split(separator);
		}

		/// <summary>
		/// Splits a list such as "a; b;" on separator, trimming each piece when trim is set; empty
		/// pieces (and a null or empty list) give no entries.
		/// </summary>
		public static string[] SplitList(string value, string separator, bool trim)
		{
			StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries;
			if (trim) options |= StringSplitOptions.TrimEntries;
			return (value ?? "").Split(separator, options);
		}

		public static int CompareOrdinal(string first, string second)
		{
			return string.CompareOrdinal(first, second);
		}

		public static int CompareIgnoreCase(string first, string second)
		{
			return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
		}

		public static bool EqualsIgnoreCase(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Response bytes to text (UTF-8); null gives "".
		/// </summary>
		public static string DecodeUtf8(byte[] data)
		{
			return Decode(Encoding.UTF8, data);
		}

		/// <summary>
		/// JSON or message text to UTF-8 bytes.
		/// </summary>
		public static byte[] EncodeUtf8(string value)
		{
			return Encoding.UTF8.GetBytes(value);
		}

		/// <summary>
		/// Raw text to bytes, one byte per char.
		/// </summary>
		public static byte[] ToRawBytes(string value)
		{
			return Encoding.Latin1.GetBytes(value);
		}

		/// <summary>
		/// Raw bytes to text, one char per byte; null gives "".
		/// </summary>
		public static string ToRawText(byte[] data)
		{
			return Decode(Encoding.Latin1, data);
		}

		/// <summary>
		/// MIME text to bytes: raw, like ToRawBytes, so a queued message is written back byte for byte.
		/// </summary>
		public static byte[] ToMimeBytes(string value)
		{
			return ToRawBytes(value);
		}

		/// <summary>
		/// Encoder output or queued MIME bytes to text: raw, like ToRawText.
		/// </summary>
		public static string ToMimeText(byte[] data)
		{
			return ToRawText(data);
		}

		public static string DecodeText(byte[] data, string charset)
		{
			return Decode(Encoding.GetEncoding(charset), data);
		}

		private static string Decode(Encoding encoding, byte[] data)
		{
			return data == null ? "" : encoding.GetString(data);
		}

		/// <summary>
		/// Base64-encodes data, giving the encoded text's bytes.
		/// </summary>
		public static byte[] Base64EncodeToBytes(byte[] data)
		{
			return Encoding.ASCII.GetBytes(Base64Encode(data));
		}

		public static string Base64Encode(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		public static byte[] Base64Decode(string value)
		{
			return Convert.FromBase64String(value);
		}

		/// <summary>
		/// Base64url (RFC 4648 section 5), as Gmail's "raw" field takes it.
		/// </summary>
		public static string Base64UrlEncode(byte[] data)
		{
			return Base64Encode(data).Replace('+', '-').Replace('/', '_');
		}
	}

	internal static class MessageWaiter
	{
		/// <summary>
		/// Waits up to ms milliseconds on lockObj, which the caller holds; the lock is released
		/// while waiting.
		/// </summary>
		public static void Wait(object lockObj, int ms)
		{
			Monitor.Wait(lockObj, ms);
		}
	}
}
