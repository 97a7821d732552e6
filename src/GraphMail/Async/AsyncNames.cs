// The async-side files (GraphMailClient, SignedHttpClient, MailRecords.cs and the async Office365)
// name the shared runtime differently from the sync side. Where a type is never named with its
// namespace, the async name is an alias of the sync type, and the async member names are the
// extension methods below.
global using QueryParameterList = GraphMail.ParamList;
global using BufferWriter = GraphMail.BinaryBuffer;
global using Tokenizer = GraphMail.KeyValueSplitter;
global using FolderInfo = GraphMail.JsonNode;
global using ProxyCore = GraphMail.ProxySettings;
global using CertificateCore = GraphMail.CertificateHandle;
global using OAuthCore = GraphMail.OAuthConfig;
global using GraphException = GraphMail.LabeledItem;
global using ClientSettings = GraphMail.ConnectionSettings;

using System;
using System.Collections;
using System.Text;

namespace GraphMail
{
	internal static class AsyncNames
	{
		// QueryParameterList (ParamList)

		public static void G(this ParamList list, string value) { list.c(value); }

		public static string f(this ParamList list, int index) { return list.u(index); }

		public static void k(this ParamList list, int index, string value) { list.n(index, value); }

		public static int b(this ParamList list, string value) { return list.y(value); }

		public static int GetCount(this ParamList list) { return list.s(); }

		public static string GetItem(this ParamList list, int index) { return list.u(index); }

		public static void SetItem(this ParamList list, int index, string value) { list.n(index, value); }

		public static void SetCount(this ParamList list, int count) { list.j(count); }

		// BufferWriter (BinaryBuffer)

		public static void b(this BinaryBuffer buffer) { buffer.M(); }

		public static void Di(this BinaryBuffer buffer, byte[] bytes) { buffer.c(bytes); }

		public static void O(this BinaryBuffer buffer, byte[] bytes, int offset, int length) { buffer.c(bytes, offset, length); }

		public static byte[] k(this BinaryBuffer buffer) { return buffer.j(); }

		public static string p(this BinaryBuffer buffer) { return buffer.r(); }

		// Tokenizer (KeyValueSplitter)

		public static void s(this KeyValueSplitter splitter, string text, string separator) { splitter.I(text, separator); }

		public static bool d(this KeyValueSplitter splitter) { return splitter.v(); }

		public static string I(this KeyValueSplitter splitter) { return splitter.q(); }

		public static string n(this KeyValueSplitter splitter) { return splitter.A(); }

		// FolderInfo (JsonNode)

		public static FolderInfo v(this JsonNode node) { return node.y(); }

		/// <summary>
		/// The value type; 5 is null.
		/// </summary>
		public static int I(this JsonNode node) { return node.G(); }

		public static string p(this JsonNode node) { return node.d(); }

		public static string aW(this JsonNode node) { return node.Wq(); }

		public static string GetName(this JsonNode node) { return node.d(); }

		public static string GetInnerText(this JsonNode node) { return node.Wq(); }
	}

	/// <summary>
	/// The sync MailUtils under the async names.
	/// </summary>
	internal static class StringHelper
	{
		public static bool DM(string value) { return IsNullOrEmpty(value); }

		public static bool IsNullOrEmpty(string value) { return MailUtils.gJ(value); }

		public static string Gk(string value, int start) { return SubstringFrom(value, start); }

		public static string SubstringFrom(string value, int start) { return MailUtils.bg(value, start); }

		public static string aF(string value, int start, int end) { return MailUtils.q(value, start, end); }

		public static string[] v(string value, string separator, bool trim) { return MailUtils.w(value, separator, trim); }

		public static string[] Gs(string value, string separator) { return MailUtils.bd(value, separator); }

		public static string DD(byte[] data) { return BytesToString(data); }

		public static string BytesToString(byte[] data) { return MailUtils.JO(data); }

		public static byte[] DT(string value) { return MailUtils.Jw(value); }

		public static byte[] DP(string value) { return MailUtils.JN(value); }

		public static string Dh(byte[] data) { return MailUtils.JP(data); }

		public static byte[] De(string value) { return MailUtils.JI(value); }

		public static byte[] j(byte[] data) { return MailUtils.O(data); }

		public static string r(byte[] data) { return MailUtils.I(data); }

		public static string Df(byte[] data) { return MailUtils.JT(data); }

		public static string Gc(byte[] data, string charset) { return MailUtils.bY(data, charset); }

		/// <summary>
		/// A copy of length bytes of data from offset.
		/// </summary>
		public static byte[] d(byte[] data, int offset, int length)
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

		public static string O(byte[] data, string charset)
		{
			return TextConverter.A(data, string.IsNullOrEmpty(charset) ? "UTF-8" : charset);
		}

		public static byte[] k(string value, string charset)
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
		public static void N(object lockObj, int ms) { MessageWaiter.X(lockObj, ms); }

		public static void h(Hashtable table, object key, object value) { table[key] = value; }

		public static object R(Hashtable table, object key) { return table[key]; }

		public static int a(Hashtable table) { return table.Count; }
	}

	internal static class jA
	{
		/// <summary>
		/// The bytes of a file.
		/// </summary>
		public static byte[] kb(string path) { return Base64Helper.gv(path); }
	}

	internal static class MachineIdentity
	{
		public static string M() { return NodeIdProvider.s(); }
	}
}
