
using System;
using System.Collections;
using System.Text;

namespace GraphMail
{

	/// <summary>
	/// The sync MailUtils under the async names.
	/// </summary>
	internal static class StringHelper
	{

		public static bool IsNullOrEmpty(string value) { return MailUtils.IsNullOrEmpty(value); }

		public static string SubstringFrom(string value, int start) { return MailUtils.SubstringFrom(value, start); }

		public static string SubstringBetween(string value, int start, int end) { return MailUtils.SubstringRange(value, start, end); }

		public static string[] SplitList(string value, string separator, bool trim) { return MailUtils.SplitList(value, separator, trim); }

		public static string[] Split(string value, string separator) { return MailUtils.Split(value, separator); }

		public static string BytesToString(byte[] data) { return MailUtils.DecodeUtf8(data); }

		public static byte[] Utf8Bytes(string value) { return MailUtils.EncodeUtf8(value); }

		public static byte[] Latin1Bytes(string value) { return MailUtils.ToRawBytes(value); }

		public static string Latin1String(byte[] data) { return MailUtils.ToRawText(data); }

		public static byte[] MimeBytes(string value) { return MailUtils.ToMimeBytes(value); }

		public static byte[] Base64Bytes(byte[] data) { return MailUtils.Base64EncodeToBytes(data); }

		public static string Base64String(byte[] data) { return MailUtils.Base64Encode(data); }

		public static string MimeString(byte[] data) { return MailUtils.ToMimeText(data); }

		public static string Decode(byte[] data, string charset) { return MailUtils.DecodeText(data, charset); }

		/// <summary>
		/// A copy of length bytes of data from offset.
		/// </summary>
		public static byte[] CopyRange(byte[] data, int offset, int length)
		{
			byte[] copy = new byte[length];
			Array.Copy(data, offset, copy, 0, length);
			return copy;
		}
	}

	/// <summary>
	/// Text of event arguments and attachment data in a component's charset ("" is UTF-8).
	/// </summary>
	internal static class TextCodec
	{
		static TextCodec()
		{
			// Lets Encode encode to the legacy code-page charsets a component's Charset may name.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public static string Decode(byte[] data, string charset)
		{
			return TextConverter.DecodeText(data, string.IsNullOrEmpty(charset) ? "UTF-8" : charset);
		}

		public static byte[] Encode(string value, string charset)
		{
			if (value == null) return new byte[0];
			return Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "UTF-8" : charset).GetBytes(value);
		}
	}

	internal static class ThreadWaiter
	{
		/// <summary>
		/// Waits on the held lock for at most ms milliseconds.
		/// </summary>
		public static void Wait(object lockObj, int ms) { MessageWaiter.Wait(lockObj, ms); }

		public static void Put(Hashtable table, object key, object value) { table[key] = value; }

		public static object Get(Hashtable table, object key) { return table[key]; }

		public static int Count(Hashtable table) { return table.Count; }
	}

	internal static class FileContent
	{
		/// <summary>
		/// The bytes of a file.
		/// </summary>
		public static byte[] ReadAllBytes(string path) { return FileBytes.Read(path); }
	}

	internal static class MachineIdentity
	{
		public static string M() { return NodeIdProvider.s(); }
	}
}
