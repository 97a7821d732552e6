using System;
using System.IO;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The async engines' error. It is a MailException, so the sync parts it runs on report their
	/// errors in the same form; From turns one of those into this type.
	/// </summary>
	internal class CloudMailException2 : MailException
	{
		public CloudMailException2(string message) : base(message)
		{
		}

		public CloudMailException2(Exception inner) : base(inner)
		{
		}

		public CloudMailException2(int code, string message) : base(code, message)
		{
		}

		public CloudMailException2(Exception inner, int code, string message) : base(inner, code, message)
		{
		}

		public int M() { return q(); }

		public string k() { return v(); }

		internal static CloudMailException2 From(MailException error)
		{
			return error as CloudMailException2 ?? new CloudMailException2(error, error.q(), error.v());
		}
	}

	/// <summary>
	/// The owner of the async Graph engine; it takes the same events as the sync one.
	/// </summary>
	internal interface IMailClient : IMailEngineHost
	{
	}

	internal class ObjectList : ItemList
	{
	}

	/// <summary>
	/// The async engines' stream; its reads return tasks.
	/// </summary>
	internal class AttachmentStream2 : AttachmentStream
	{
		internal static new AttachmentStream2 From(Stream s) { return s == null || s is AttachmentStream2 ? (AttachmentStream2)s : new AttachmentStream2 { y = s }; }

		public Task<int> WQ(byte[] buffer) { return Task.FromResult(KC(buffer)); }

		public Task<int> s(byte[] buffer, int offset, int length) { return Task.FromResult(Vo(buffer, offset, length)); }

		public long hU() { return KT(); }

		public void hV() { Ko(); }
	}

	internal sealed class MemoryContentStream : AttachmentStream2
	{
		public MemoryContentStream(byte[] data)
		{
			y = new MemoryStream(data ?? new byte[0], false);
		}
	}

	/// <summary>
	/// Reads a file; a missing file throws IOException.
	/// </summary>
	internal sealed class ByteContentStream : AttachmentStream2
	{
		public ByteContentStream(string path)
		{
			y = new FileStream(path, FileMode.Open, FileAccess.Read);
		}
	}

	/// <summary>
	/// The item of the async FileAttachmentList: the attachment record of MailRecords.cs.
	/// </summary>
	internal sealed class AttachmentCore : FileAttachment
	{
		public AttachmentCore()
		{
		}

		public AttachmentCore(string file) : base(file)
		{
		}

		public AttachmentCore(string name, string file) : base(name, file)
		{
		}

		public AttachmentCore(string name, AttachmentStream2 source) : base(name, source)
		{
		}

		public AttachmentCore(string name, AttachmentStream2 source, string encoding) : base(name, source)
		{
			SetCharset(encoding);
		}

		public byte[] n() { return GetRawBytes(); }

		public void d(byte[] data) { SetRawData(data); }

		public void c(byte[] data, int offset, int length) { LoadRawData(data, offset, length); }

		public string y() { return GetFilePath(); }

		public void H(string file) { SetFilePath(file); }

		public AttachmentStream2 u() { return GetSource(); }

		public void y(AttachmentStream2 source) { SetSource(source); }

		/// <summary>
		/// The name shown for the attachment.
		/// </summary>
		public string q() { return GetFileExtension(); }

		public void Wg(string name) { SetFileExtension(name); }

		public string hR() { return GetCharset(); }
	}

	/// <summary>
	/// The firewall settings of an async engine: a view of the engine's FirewallSettings, so
	/// changes made through it reach the engine.
	/// </summary>
	internal sealed class FirewallCore : ICloneable
	{
		private readonly FirewallSettings settings;

		public FirewallCore() : this(new FirewallSettings())
		{
		}

		internal FirewallCore(FirewallSettings settings)
		{
			this.settings = settings;
		}

		internal FirewallSettings Unwrap() { return settings; }

		public bool d() { return settings.d(); }

		public void r(bool value) { settings.r(value); }

		public int b() { return settings.b(); }

		public void G(int value) { settings.G(value); }

		public string j() { return settings.j(); }

		public void j(string value) { settings.j(value); }

		public string u() { return settings.u(); }

		public void A(string value) { settings.A(value); }

		public int A() { return settings.A(); }

		public void O(int value) { settings.O(value); }

		public string M() { return settings.M(); }

		public void s(string value) { settings.s(value); }

		public object Clone() { return new FirewallCore((FirewallSettings)settings.Clone()); }
	}

	/// <summary>
	/// A configuration request of the async engines.
	/// </summary>
	internal sealed class RequestContext : ConfigQuery
	{
		public RequestContext(string text) : base(text)
		{
		}

		public bool IsName(string name) { return s(name); }

		public bool IsGet() { return u(); }

		public int GetInt() { return base.d(); }

		public bool GetBool() { return base.X(); }

		public string GetString() { return base.M(); }

		public int GetIndex() { return s(); }

		public string GetName() { return base.A(); }

		public string GetIndexText() { return j(); }

		public string GetValueText() { return b(); }

		public bool M(string name) { return s(name); }

		/// <summary>
		/// True for a read.
		/// </summary>
		public new bool d() { return u(); }

		/// <summary>
		/// The value as a bool.
		/// </summary>
		public new bool A() { return base.X(); }

		public new string X() { return base.M(); }

		public string e() { return base.M(); }
	}

	/// <summary>
	/// The Base64 encoder, with the steps the async engines await.
	/// </summary>
	internal sealed class SessionContext : Base64Encoder
	{
		public SessionContext(object owner, object context) : base(owner, context)
		{
		}

		public void s(int format) { b(format); }

		public void Wr(bool value) { sj(value); }

		public Task O(AttachmentStream2 stream) { A(stream); return Task.CompletedTask; }

		/// <summary>
		/// Encodes the input.
		/// </summary>
		public Task I() { t(); return Task.CompletedTask; }

		public byte[] M() { return r(); }

		/// <summary>
		/// Lower-case hex of data.
		/// </summary>
		public static byte[] VP(byte[] data, bool upper) { return b(data, upper); }
	}

	internal sealed class ResponseReader : TextResponseReader
	{
		public ResponseReader(object owner, object context) : base(owner, context)
		{
		}

		public void sW() { ss(); }

		public void TK(bool value) { L(value); }

		public Task p(string text) { X(text); return Task.CompletedTask; }

		public bool TJ(string path) { return sP(path); }

		public void Te(string path) { sj(path); }

		public string sC() { return su(); }
	}

	/// <summary>
	/// The JSON reader of the Amazon replies.
	/// </summary>
	internal sealed class XmlNavigator : XmlResponseReader
	{
		public XmlNavigator(object owner, object context) : base(owner, context)
		{
		}

		public void q(bool value) { A(value); }

		public Task @if(string text) { sW(text); return Task.CompletedTask; }

		public bool il(string path) { return sP(path); }

		public void ik(string path) { ss(path); }

		public string sb() { return af(); }

		public string sA() { return aP(); }
	}

	/// <summary>
	/// The Amazon query signer; the work is SignatureCalculator's.
	/// </summary>
	internal sealed class QuerySigner
	{
		private readonly SignatureCalculator calculator = new SignatureCalculator();

		public int M() { return calculator.ResetParameters(); }

		public int s(string name, string value) { return calculator.AddParameter(name, value); }

		public int k() { return calculator.AddTimestampParam(); }

		public int M(string key) { return calculator.SetCanonicalString(key); }

		public int s(string url, ylR output, string method) { return calculator.SignQuery(url, output, method); }

		public int M(ylR key, ylR data, string algorithm, ylR output, bool encode) { return calculator.ComputeHmacCore(key, data, algorithm, output, encode); }

		public static int b(ylR output) { return SignatureCalculator.GetIso8601Timestamp(output); }

		public static int j(ylR dateHeader, ylR amzDate) { return SignatureCalculator.GetTimestamps(dateHeader, amzDate); }

		public static int u(string first, string second) { return SignatureCalculator.CompareOrdinal(first, second); }
	}

	internal partial class FileHandle
	{
		/// <summary>
		/// Exists (the sync s()).
		/// </summary>
		public bool A() { return s(); }

		/// <summary>
		/// Length (the sync r()).
		/// </summary>
		public long M() { return r(); }
	}

	internal static partial class HmacProvider
	{
		/// <summary>
		/// A message digest (the sync v()).
		/// </summary>
		public static byte[] C(string algorithm, byte[] data) { return v(algorithm, data); }
	}

	/// <summary>
	/// The A-dialect names of the text buffer.
	/// </summary>
	internal partial class ylR
	{
		public void s(string value) { u(value); }

		public void X(char value) { I(value); }

		public void u(int value) { H(value); }

		/// <summary>
		/// Sets the text to fmt with each "%s" replaced by arg.
		/// </summary>
		public void u(string fmt, string arg) { j(fmt, arg); }

		public void d(string value, bool[] safe, string extra) { O(value, safe, extra); }

		/// <summary>
		/// Keeps only the chars from start up to (not including) end.
		/// </summary>
		public void I(int start, int end) { X(start, end); }

		public void y(int index) { Ja(index); }

		public string sC(int index) { return JL(index); }

		public int n(string value) { return JM(value); }

		public int w(string value, int from) { return O(value, from); }

		public int z(char value) { return JP(value); }

		public bool t(string value) { return JJ(value); }

		public bool L(string value) { return Ju(value); }

		public bool sj(string value) { return JD(value); }

		/// <summary>
		/// Lower case.
		/// </summary>
		public void p() { X(); }

		public void f() { M(); }

		public void L() { base.b(); }

		public void ss(TextBuffer other) { JH(other); }

		public int v(string value, int length) { return p(value, length); }

		/// <summary>
		/// Sets the text to the first length bytes of data in hex.
		/// </summary>
		public void JM(byte[] data, int length) { M(data, length); }
	}

	internal partial class OAuthClient
	{
		/// <summary>
		/// Resets the settings and sets the default endpoints and scope (the sync k).
		/// </summary>
		public void s(string authUrl, string tokenUrl, string scope) { k(authUrl, tokenUrl, scope); }

		public OAuthCore O() { return r(); }

		public bool CanHandle(RequestContext query) { return M(query); }

		public bool IsPrefixedSetting(RequestContext query) { return e(query); }

		public Task<string> ConfigAsync(RequestContext query)
		{
			try
			{
				return Task.FromResult(H(query));
			}
			catch (MailException error)
			{
				return Task.FromException<string>(CloudMailException2.From(error));
			}
		}

		public bool L() { return H(); }

		public bool j() { return y(); }

		public Task e(bool force) { return RefreshAsync(force); }

		/// <summary>
		/// Gets a token from the token endpoint; true asks for a new one even when one is held.
		/// </summary>
		public Task RefreshAsync(bool force)
		{
			return Task.Run(() =>
			{
				try
				{
					k(force);
				}
				catch (MailException error)
				{
					throw CloudMailException2.From(error);
				}
			});
		}

		public string A() { return d(); }

		public string GetAuthorization() { return d(); }
	}
}
