
using System;
using System.Collections;
using System.Text;

namespace GraphMail
{
	internal static class StringHelper
	{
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
			return MailUtils.DecodeText(data, string.IsNullOrEmpty(charset) ? "UTF-8" : charset);
		}

		public static byte[] Encode(string value, string charset)
		{
			if (value == null) return new byte[0];
			return Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "UTF-8" : charset).GetBytes(value);
		}
	}

	internal static class ThreadWaiter
	{

		public static void Put(Hashtable table, object key, object value) { table[key] = value; }

		public static object Get(Hashtable table, object key) { return table[key]; }

		public static int Count(Hashtable table) { return table.Count; }
	}

	internal static class MachineIdentity
	{
		public static string M() { return NodeIdProvider.s(); }
	}
}
