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

		public static bool gJ(string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static string bg(string value, int start)
		{
			return value.Substring(start);
		}

		/// <summary>
		/// Java substring: the chars from start up to (not including) end.
		/// </summary>
		public static string q(string value, int start, int end)
		{
			return value.Substring(start, end - start);
		}

		/// <summary>
		/// Splits on separator, keeping empty pieces.
		/// </summary>
		public static string[] bd(string value, string separator)
		{
			return value.Split(separator);
		}

		/// <summary>
		/// Splits a list such as "a; b;" on separator, trimming each piece when trim is set; empty
		/// pieces (and a null or empty list) give no entries.
		/// </summary>
		public static string[] w(string value, string separator, bool trim)
		{
			StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries;
			if (trim) options |= StringSplitOptions.TrimEntries;
			return (value ?? "").Split(separator, options);
		}

		public static int bL(string first, string second)
		{
			return string.CompareOrdinal(first, second);
		}

		public static int bo(string first, string second)
		{
			return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
		}

		public static bool bs(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Response bytes to text (UTF-8); null gives "".
		/// </summary>
		public static string JO(byte[] data)
		{
			return Decode(Encoding.UTF8, data);
		}

		/// <summary>
		/// JSON or message text to UTF-8 bytes.
		/// </summary>
		public static byte[] Jw(string value)
		{
			return Encoding.UTF8.GetBytes(value);
		}

		/// <summary>
		/// Raw text to bytes, one byte per char.
		/// </summary>
		public static byte[] JN(string value)
		{
			return Encoding.Latin1.GetBytes(value);
		}

		/// <summary>
		/// Raw bytes to text, one char per byte; null gives "".
		/// </summary>
		public static string JP(byte[] data)
		{
			return Decode(Encoding.Latin1, data);
		}

		/// <summary>
		/// MIME text to bytes: raw, like ToRawBytes, so a queued message is written back byte for byte.
		/// </summary>
		public static byte[] JI(string value)
		{
			return JN(value);
		}

		/// <summary>
		/// Encoder output or queued MIME bytes to text: raw, like ToRawText.
		/// </summary>
		public static string JT(byte[] data)
		{
			return JP(data);
		}

		public static string bY(byte[] data, string charset)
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
		public static byte[] O(byte[] data)
		{
			return Encoding.ASCII.GetBytes(I(data));
		}

		public static string I(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		public static byte[] u(string value)
		{
			return Convert.FromBase64String(value);
		}

		/// <summary>
		/// Base64url (RFC 4648 section 5), as Gmail's "raw" field takes it.
		/// </summary>
		public static string w(byte[] data)
		{
			return I(data).Replace('+', '-').Replace('/', '_');
		}
	}

	internal static class TextConverter
	{
		public static string A(byte[] data, string charset)
		{
			return MailUtils.bY(data, charset);
		}
	}

	internal static class MessageWaiter
	{
		/// <summary>
		/// Waits up to ms milliseconds on lockObj, which the caller holds; the lock is released
		/// while waiting.
		/// </summary>
		public static void X(object lockObj, int ms)
		{
			Monitor.Wait(lockObj, ms);
		}
	}
}
