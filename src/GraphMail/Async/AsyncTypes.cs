using System;
using System.IO;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The async engines' error. It is a MailException, so the sync parts it runs on report their
	/// errors in the same form; From turns one of those into this type.
	/// </summary>
	internal class AsyncMailException : MailException
	{
		public AsyncMailException(string message) : base(message)
		{
		}

		public AsyncMailException(Exception inner) : base(inner)
		{
		}

		public AsyncMailException(int code, string message) : base(code, message)
		{
		}

		public AsyncMailException(Exception inner, int code, string message) : base(inner, code, message)
		{
		}

		internal static AsyncMailException From(MailException error)
		{
			return error as AsyncMailException ?? new AsyncMailException(error, error.GetCode(), error.GetDescription());
		}
	}

	/// <summary>
	/// The owner of the async Graph engine; it takes the same events as the sync one.
	/// </summary>
	internal interface IMailClient : IGraphEngineHost
	{
	}

	/// <summary>
	/// The async engines' stream; its reads return tasks.
	/// </summary>
	internal class AsyncAttachmentStream : AttachmentStream
	{
		internal static new AsyncAttachmentStream From(Stream s) { return s == null || s is AsyncAttachmentStream ? (AsyncAttachmentStream)s : new AsyncAttachmentStream { inner = s }; }

		public Task<int> ReadAsync(byte[] buffer) { return Task.FromResult(ReadFully(buffer)); }

		public Task<int> ReadAsync(byte[] buffer, int offset, int length) { return Task.FromResult(ReadFully(buffer, offset, length)); }
	}

	internal sealed class MemoryContentStream : AsyncAttachmentStream
	{
		public MemoryContentStream(byte[] data)
		{
			inner = new MemoryStream(data ?? new byte[0], false);
		}
	}

	/// <summary>
	/// Reads a file; a missing file throws IOException.
	/// </summary>
	internal sealed class ByteContentStream : AsyncAttachmentStream
	{
		public ByteContentStream(string path)
		{
			inner = new FileStream(path, FileMode.Open, FileAccess.Read);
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

		public AttachmentCore(string name, AsyncAttachmentStream source) : base(name, source)
		{
		}

		public AttachmentCore(string name, AsyncAttachmentStream source, string encoding) : base(name, source)
		{
			SetCharset(encoding);
		}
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

		public bool GetAutoDetect() { return settings.GetAutoDetect(); }

		public void SetAutoDetect(bool value) { settings.SetAutoDetect(value); }

		public int GetFirewallType() { return settings.GetFirewallType(); }

		public void SetFirewallType(int value) { settings.SetFirewallType(value); }

		public string GetHost() { return settings.GetHost(); }

		public void SetHost(string value) { settings.SetHost(value); }

		public string GetPassword() { return settings.GetPassword(); }

		public void SetPassword(string value) { settings.SetPassword(value); }

		public int GetPort() { return settings.GetPort(); }

		public void SetPort(int value) { settings.SetPort(value); }

		public string GetUser() { return settings.GetUser(); }

		public void SetUser(string value) { settings.SetUser(value); }

		public object Clone() { return new FirewallCore((FirewallSettings)settings.Clone()); }
	}

	/// <summary>
	/// A configuration request of the async engines.
	/// </summary>
	internal sealed class AsyncConfigQuery : ConfigQuery
	{
		public AsyncConfigQuery(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// The Base64 encoder, with the steps the async engines await.
	/// </summary>
	internal sealed class AsyncBase64Encoder : Base64Encoder
	{
		public AsyncBase64Encoder(object owner, object context) : base(owner, context)
		{
		}

		public Task SetInputStreamAsync(AsyncAttachmentStream stream) { SetInputStream(stream); return Task.CompletedTask; }

		/// <summary>
		/// Encodes the input.
		/// </summary>
		public Task EncodeAsync() { Encode(); return Task.CompletedTask; }
	}

	internal sealed class AsyncXmlReplyReader : XmlReplyReader
	{
		public AsyncXmlReplyReader(object owner, object context) : base(owner, context)
		{
		}

		public Task ParseAsync(string text) { Load(text); return Task.CompletedTask; }
	}

	/// <summary>
	/// The JSON reader of the Amazon replies.
	/// </summary>
	internal sealed class AsyncJsonReplyReader : JsonReplyReader
	{
		public AsyncJsonReplyReader(object owner, object context) : base(owner, context)
		{
		}

		public Task ParseAsync(string text) { Load(text); return Task.CompletedTask; }
	}

	internal partial class OAuthClient
	{

		public Task<string> ConfigAsync(AsyncConfigQuery query)
		{
			try
			{
				return Task.FromResult(Config(query));
			}
			catch (MailException error)
			{
				return Task.FromException<string>(AsyncMailException.From(error));
			}
		}

		/// <summary>
		/// Gets a token from the token endpoint; true asks for a new one even when one is held.
		/// </summary>
		public Task RefreshAsync(bool force)
		{
			return Task.Run(() =>
			{
				try
				{
					Refresh(force);
				}
				catch (MailException error)
				{
					throw AsyncMailException.From(error);
				}
			});
		}
	}
}
