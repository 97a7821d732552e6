using System;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// Holds an offset, byte count, block index, total length and label; Clone copies all five into
	/// a new instance.
	/// </summary>
	internal sealed class TransferState : ICloneable
	{
		private long startOffset;
		private long byteCount;
		private long blockIndex;
		private long totalLength;
		private TextBuffer label = new TextBuffer();

		public TransferState(long startOffset, long byteCount, long blockIndex, long totalLength, string label)
		{
			this.startOffset = startOffset;
			this.byteCount = byteCount;
			this.blockIndex = blockIndex;
			this.totalLength = totalLength;
			this.label.SetText(label);
		}

		public TransferState()
		{
			startOffset = 0;
			byteCount = 0;
			blockIndex = 0;
			totalLength = 0;
			label.SetText("");
		}

		public long GetStartOffset()
		{
			return startOffset;
		}
		public long GetByteCount()
		{
			return byteCount;
		}
		public long GetBlockIndex()
		{
			return blockIndex;
		}
		public long GetTotalLength()
		{
			return totalLength;
		}
		public string GetLabel()
		{
			return label.GetText();
		}

		public void SetStartOffset(long value)
		{
			startOffset = value;
		}
		public void SetByteCount(long value)
		{
			byteCount = value;
		}
		public void SetBlockIndex(long value)
		{
			blockIndex = value;
		}
		public void SetTotalLength(long value)
		{
			totalLength = value;
		}
		public void SetLabel(string value)
		{
			label.SetText(value);
		}


		public object Clone()
		{
			return new TransferState(startOffset, byteCount, blockIndex, totalLength, label.GetText());
		}
	}

	internal sealed class MailService : IAsyncEngine, IMailClient3, IMailClient2
	{
		private const int ProviderSmtp = 0;
		private const int ProviderGmail = 1;
		private const int ProviderGraph = 2;

		private bool keepQueue;
		private MailEngine mailEngine;
		private GmailClient gmailClient;
		private MailGraphClient graphClient;
		private int currentAction;
		private FirewallSettings sslOptions;
		private ProxySettings firewallOptions;
		private bool queueToMemory;
		private MailerCore mailer;
		private CertificateHandle sourceMessage;
		private CertificateHandle targetMessage;
		private int timeout;
		private MessageFields messageFields = new MessageFields();
		private int serviceProvider = ProviderSmtp;
		private IMailClient3 host = null;
		private TextBuffer mimeBuffer = new TextBuffer();
		private AttachmentStream outputStream = null;

		public MailService(object parent, object settingsObj) : base(settingsObj)
		{
			if (parent is IMailClient3)
			{
				host = (IMailClient3)parent;
			}

			mailer = new MailerCore(parent, settingsObj);

			sslOptions = new FirewallSettings();
			firewallOptions = new ProxySettings();

			ResetState();
		}

		public ItemList GetAttachments()
		{
			return mailer.d();
		}


		/// <summary>
		/// Clears every property and drops the provider clients, so the next use creates fresh ones
		/// with default settings.
		/// </summary>
		private void ResetState()
		{
			mailer.j(false);
			mailer.A(false);
			mailer.ou(true);
			// Enables the BCC header by default on every reset.
			mailer.Configure("AddBCcHeader=True");
			serviceProvider = ProviderSmtp;

			messageFields.Reset();
			timeout = 0;
			queueToMemory = false;

			mailEngine = null;
			gmailClient = null;
			graphClient = null;
			outputStream = null;
			keepQueue = false;

			SetSubject("");
			SetBody("");
			SetFrom("");
			SetReplyTo("");
			SetPort(0);
			SetHost("");
			SetUserName("");
			SetPassword("");
			SetServer("");
			SetCharset("");
			SetAttachmentPath("");
			SetAuthToken("");
			mailer.d().Clear();
		}

		public string GetSubject()
		{
			return ((IMailerBase)mailer).L();
		}
		public string GetBody()
		{
			return mailer.v();
		}
		public string GetCharset()
		{
			return mailer.sR();
		}
		public string GetFrom()
		{
			return mailer.t();
		}
		public int GetPort()
		{
			return mailer.sA();
		}
		public string GetUserName()
		{
			return mailer.L();
		}
		public string GetReplyTo()
		{
			return mailer.gJ();
		}
		public string GetAuthToken()
		{
			return mailer.si();
		}
		public string GetHost()
		{
			return ((IMailerBase)mailer).z();
		}
		public string GetServer()
		{
			return mailer.q();
		}
		public string GetAttachmentPath()
		{
			return mailer.ss();
		}

		public void SetSubject(string value)
		{
			((IMailerBase)mailer).I(value);
		}
		public void SetBody(string value)
		{
			mailer.d(value);
		}
		public void SetFrom(string value)
		{
			mailer.t(value);
		}
		public void SetReplyTo(string value)
		{
			mailer.oQ(value);
		}
		public void SetPort(int value)
		{
			mailer.oF(value);
		}
		public void SetHost(string value)
		{
			mailer.I(value);
		}
		public void SetUserName(string value)
		{
			mailer.gT(value);
		}
		public void SetPassword(string value)
		{
			mailer.ob(value);
		}
		public void SetServer(string value)
		{
			mailer.oY(value);
		}
		public void SetCharset(string value)
		{
			mailer.oo(value);
		}
		public void SetAttachmentPath(string value)
		{
			mailer.p(value);
		}
		public void SetAuthToken(string value)
		{
			mailer.oj(value);
		}

		public FirewallSettings GetSslOptions()
		{
			return sslOptions;
		}
		public void SetSslOptions(FirewallSettings value)
		{
			sslOptions = value;
		}

		public bool IsIdle()
		{
			return currentAction == 0;
		}

		public ProxySettings GetFirewallOptions()
		{
			return firewallOptions;
		}
		public void SetFirewallOptions(ProxySettings value)
		{
			firewallOptions = value;
		}

		public int GetServiceProvider()
		{
			return serviceProvider;
		}
		public void SetServiceProvider(int value)
		{
			// Valid providers are 0 to 2, matching the three Provider constants.
			if ((value < 0) || (value >= 3))
			{
				throw new MailException(202, "Invalid service provider.");
			}

			serviceProvider = value;
		}

		public CertificateHandle GetSourceMessage()
		{
			return sourceMessage;
		}
		public void SetSourceMessage(CertificateHandle value)
		{
			sourceMessage = value;
		}

		public CertificateHandle GetTargetMessage()
		{
			return targetMessage;
		}
		public void SetTargetMessage(CertificateHandle value)
		{
			targetMessage = value;
		}

		/// <summary>
		/// The certificate of the current provider's last connection, read from its engine when asked.
		/// </summary>
		public CertificateHandle GetResultMessage()
		{
			IStatusProvider engine = serviceProvider == ProviderGmail ? gmailClient : serviceProvider == ProviderGraph ? graphClient : mailEngine;
			return engine?.GetSslServerCert();
		}

		public int GetTimeout()
		{
			return timeout;
		}
		public void SetTimeout(int value)
		{
			timeout = value;
		}

		public MessageFields GetMessageFields()
		{
			return messageFields;
		}
		public void SetMessageFields(MessageFields value)
		{
			messageFields = value;
		}

		/// <summary>
		/// Amazon SES has no token state, so it gets an empty OAuthConfig and no client is created.
		/// </summary>
		public OAuthConfig GetServiceResult()
		{
			if ((serviceProvider != ProviderGmail) && (serviceProvider != ProviderGraph))
			{
				return new OAuthConfig();
			}

			InitializeService();

			switch (serviceProvider)
			{
				case ProviderGmail:
				{
					return gmailClient.GetOAuthState();
				}
				case ProviderGraph:
				{
					return graphClient.GetOAuthState();
				}
			}

			return new OAuthConfig();
		}

		public void Reset()
		{
			ResetState();
		}

		/// <summary>
		/// KeepQueue, OverrideFilename and ParseHTML are handled here; every other setting goes to
		/// the current provider, created first if needed.
		/// </summary>
		protected internal override string Configure(ConfigQuery settings)
		{
			string retval;
			if (settings.IsNamed("KeepQueue"))
			{
				// With no value, the setting reads the current state; otherwise it stores the
				// value and returns an empty string.
				if (settings.IsRead())
				{
					retval = keepQueue.ToString();
				}
				else
				{
					keepQueue = settings.GetBoolValue();
					retval = "";
				}
			}
			else if (settings.IsNamed("OverrideFilename"))
			{
				retval = mailer.Configure(settings);
			}
			else if (settings.IsNamed("ParseHTML"))
			{
				if (settings.IsRead()) retval = mailer.z().ToString();
				else
				{
					mailer.ou(settings.GetBoolValue()); retval = "";
				}
			}
			else
			{
				InitializeService();		// Initialize underlying service

				switch (serviceProvider)
				{
					case ProviderSmtp:
					{
						retval = mailEngine.Configure(settings);
						break;
					}
					case ProviderGmail:
					{
						retval = gmailClient.GetOrSetSetting(settings);
						break;
					}
					case ProviderGraph:
					{
						retval = graphClient.GetProperty(settings);
						break;
					}
					default:
					{
						throw new MailException(202, "Invalid service provider.");
					}
				}
			}

			return retval;
		}
		/// <summary>
		/// Only refreshes the access token of the two token providers; for Amazon SES it does nothing.
		/// </summary>
		public void ProcessQueue()
		{
			if ((serviceProvider != ProviderGmail) && (serviceProvider != ProviderGraph))
			{
				return;
			}

			ApplySettings();

			switch (serviceProvider)
			{
				case ProviderGmail:
				{
					gmailClient.RefreshAccessToken();
					break;
				}
				case ProviderGraph:
				{
					graphClient.RefreshAccessToken();
					break;
				}
			}
		}

		public void Send()
		{
			DoAction(1);
		}

		public void SetLocalFile(string value)
		{
			mailer.L(value);
		}

		/// <summary>
		/// Index must be below the current attachment count, or error 202 is thrown.
		/// </summary>
		public void SetAttachmentStream(int index, AttachmentStream inputStream)
		{
			if (mailer.d().Count <= index)
			{
				throw new MailException(202, "Error: Bad Message Attachments size.");
			}

			((MailAttachment)(mailer.d()[index])).A(inputStream);
		}

		/// <summary>
		/// Sends every file the directory filter returns, in list order; an empty list returns
		/// without sending, and the first failure stops the loop and leaves later files untouched.
		/// </summary>
		public void SendQueuedDirectory(string queuedir)
		{
			FileHandle queueFolder = new FileHandle(queuedir);
			// The normalized path replaces the argument, so the error text and per-file paths use
			// that form.
			queuedir = queueFolder.GetFullPath();
			if (!queueFolder.Exists())
			{
				string error = "Could not find QueueDir \"" + queuedir + "\".";

				throw new MailException(202, error);
			}

			string[] list = queueFolder.List(new DirectoryFilter());
			if ((list == null) || (list.Length == 0))
			{
				return;
			}

			try
			{
				for (int i = 0; i < list.Length; i++)
				{
					SendQueuedFile(queuedir, list[i]);
				}
			}
			finally
			{
				ThrowHandlerError();
			}
		}

		/// <summary>
		/// Moves the queued file to a ".sending" name before reading it, so another pass over the
		/// directory does not pick up the same message twice.
		/// </summary>
		private void SendQueuedFile(string queueDir, string filename)
		{
			BeginOperation();

			FileHandle messageFile = null;
			FileReaderStream input = null;

			// Adds the separator only when missing, so "q" and "q/" give the same full path.
			if (!queueDir.EndsWith(FileHandle.GetSeparator(), StringComparison.Ordinal))
			{
				queueDir += FileHandle.GetSeparator();
			}

			string path = queueDir + filename;
			// Path without its extension; for "q/msg.queued" this gives "q/msg", from which the
			// ".sending", ".sent" and ".failed" names are built.
			string basePath = MailUtils.SubstringRange(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));

			messageFile = new FileHandle(path);

			// If the rename fails, nothing has been read or sent and the file keeps its
			// original name.
			if (!messageFile.RenameTo(new FileHandle(basePath + ".sending")))
			{
				throw new MailException(306, "Could not create file \"" + basePath + ".sending\".");
			}

			bool success = false;

			try
			{
				// After the rename the old handle no longer names a file, so a new handle for the
				// ".sending" file is opened.
				messageFile = new FileHandle(basePath + ".sending");
				input = new FileReaderStream(messageFile.GetFullPath(), "r");
				BinaryBuffer content = new BinaryBuffer();

				byte[] buffer = new byte[65536];
				int count = 0;

				while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					content.Append(buffer, 0, count);
				}

				mimeBuffer.SetText(MailUtils.ToMimeText(content.ToArray()));

				ApplySettings();		// initialize underlying service

				switch (serviceProvider)
				{
					case ProviderSmtp:
					{
						mailEngine.Configure("MIMEMessage=" + mimeBuffer.GetText());
						mailEngine.hj();
						break;
					}
					case ProviderGmail:
					{
						gmailClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						gmailClient.SendMessage();
						break;
					}
					case ProviderGraph:
					{
						graphClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						graphClient.SendMail(false);
						break;
					}
				}

				success = true;
			}
			catch (IOException)
			{
				throw new MailException(305, "Could not read file.");
			}
			finally
			{
				try
				{
					// Close errors are swallowed so the finally block still goes on to rename or
					// delete the file.
					if (input != null) input.Close();
				}
				catch (IOException)
				{
				}
				// Only a successful send either deletes the file or, with KeepQueue, renames it to
				// ".sent"; any failure renames it to ".failed", so it is not retried on the next
				// pass.
				if (success)
				{
					if (keepQueue)
					{
						if (!messageFile.RenameTo(new FileHandle(basePath + ".sent"))) throw new MailException(306, "Could not create file \"" + basePath + ".sent\".");
					}
					else
					{
						if (!messageFile.Delete()) throw new MailException(304, "Could not delete file \"" + basePath + ".sending\".");
					}
				}
				else
				{
					if (!messageFile.RenameTo(new FileHandle(basePath + ".failed"))) throw new MailException(306, "Could not create file \"" + basePath + ".failed\".");
				}
			}
		}

		/// <summary>
		/// A message starting with "*" queues to memory and returns the encoded MIME text; any
		/// other value is taken as a file location and the queued file path is returned.
		/// </summary>
		public string QueueMessage(string message)
		{
			queueToMemory = (message != null) && (message.StartsWith("*", StringComparison.Ordinal));

			mimeBuffer.Clear();

			FileHandle queueFile;
			string tempfile;
			int n;

			if (queueToMemory)
			{
				StreamCollector collector = new StreamCollector();

				byte[] result;

				try
				{
					// Swapping the stream under the lock closes any stream still open before the
					// collector takes its place.
					lock (syncLock)
					{
						CloseOutputStream();
						outputStream = collector;
					}
					BuildMimeMessage();

					outputStream.WriteAll(MailUtils.ToMimeBytes(mimeBuffer.GetText()));

					result = collector.ToArray();
				}
				catch (IOException ex)
				{
					throw new MailException(304, ex.Message);
				}
				finally
				{
					// The output stream is closed on every path, so a failed build does not keep
					// the file or collector open.
					CloseOutputStream();
				}

				return MailUtils.DecodeText(result, ((IEngineConfig)this).Charset.GetName());
			}
			else
			{
				queueFile = FileHandle.CreateTempFile(message);

				tempfile = queueFile.GetFullPath();

				try
				{
					OpenOutputFile(tempfile);

					BuildMimeMessage();
					outputStream.WriteAll(MailUtils.ToMimeBytes(mimeBuffer.GetText()));
					// Closed here, so a failed flush is reported instead of a partial file queued.
					outputStream.Close();
				}
				catch (IOException ex)
				{
					throw new MailException(303, ex.Message);
				}
				finally
				{
					CloseOutputStream();
				}

				// Tries "name.queued", then "name_0.queued", "name_1.queued" and so on, until a
				// rename succeeds or n reaches 10000; if none succeeds, error 306 is thrown.
				string queuedPath = MailUtils.SubstringRange(tempfile, 0, tempfile.LastIndexOf(".", StringComparison.Ordinal));
				n = 0;
				bool queued;
				while (!(queued = queueFile.RenameTo(new FileHandle(queuedPath + ".queued"))) && (n < 10000))
				{
					string basePath = MailUtils.SubstringRange(tempfile, 0, tempfile.LastIndexOf(".", StringComparison.Ordinal));
					queuedPath = basePath + "_" + (n++).ToString();
				}
				if (!queued) throw new MailException(306, "Could not create file \"" + queuedPath + ".queued\".");

				// Returns the queued name chosen in the loop.
				return new FileHandle(queuedPath + ".queued").GetFullPath();
			}
		}

		/// <summary>
		/// Send passes 1; any other nonzero action claims the busy slot and returns at once, and 0
		/// skips it and goes to base.KB.
		/// </summary>
		private void DoAction(int action)
		{
			if (action == 0)
			{
				base.DefaultAction();
				return;
			}

			// The busy check and the claim of currentAction happen under the same lock, so a
			// second concurrent call fails with 701 instead of running alongside.
			lock (syncLock)
			{
				if (currentAction != 0)
				{
					throw new MailException(701, "Busy performing current action.");
				}
				BeginOperation();
				currentAction = action;
			}

			try
			{
				if (action != 1)
				{
					return;
				}

				// The MIME text must be built before ApplySettings, because each provider receives
				// it through a "MIMEMessage=" setting just before its send call.
				BuildMimeMessage();
				ApplySettings();		// Initialize underlying service

				switch (serviceProvider)
				{
					case ProviderSmtp:
					{
						mailEngine.Configure("MIMEMessage=" + mimeBuffer.GetText());
						mailEngine.hj();
						break;
					}
					case ProviderGmail:
					{
						gmailClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						gmailClient.SendMessage();
						break;
					}
					case ProviderGraph:
					{
						graphClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						graphClient.SendMail(false);
						break;
					}
				}
			}
			finally
			{
				// The slot is always released in finally, so a failed send does not leave the
				// component reporting busy.
				lock (syncLock)
				{
					currentAction = 0;
					EndOperation();

					ThrowHandlerError();
				}
			}
		}

		/// <summary>
		///   performs lazy initialization of sub-objects
		/// </summary>
		private void InitializeService()
		{
			switch (serviceProvider)
			{
				case ProviderSmtp:
				{
					if (mailEngine == null)
					{
						SmtpEventForwarder forwarder = new SmtpEventForwarder(this);
						mailEngine = new MailEngine(forwarder, syncLock);
					}

					break;
				}
				case ProviderGmail:
				{
					if (gmailClient == null)
					{
						PopEventForwarder forwarder = new PopEventForwarder(this);
						gmailClient = new GmailClient(forwarder, syncLock);
					}

					break;
				}
				case ProviderGraph:
				{
					if (graphClient == null)
					{
						ImapEventForwarder forwarder = new ImapEventForwarder(this);
						graphClient = new MailGraphClient(forwarder, syncLock);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Pushes the current properties to the client on every send, so changes made after the
		/// client was created still apply.
		/// </summary>
		private void ApplySettings()
		{
			InitializeService();

			switch (serviceProvider)
			{
				case ProviderSmtp:
				{
					mailEngine.SetSslCert(targetMessage);
					mailEngine.SetSslAcceptServerCert(sourceMessage);
					mailEngine.SetSslProvider(timeout);
					((IEngineCredentials)mailEngine).M(messageFields.GetFieldOne());
					mailEngine.b(messageFields.GetFieldTwo());
					mailEngine.SetProxy(firewallOptions);
					mailEngine.SetFirewall(sslOptions);

					break;
				}
				case ProviderGmail:
				{
					gmailClient.SetSslCert(targetMessage);
					gmailClient.SetSslAcceptServerCert(sourceMessage);
					gmailClient.SetSslProvider(timeout);
					gmailClient.SetAccessToken(messageFields.GetFieldThree());
					gmailClient.SetProxy(firewallOptions);
					gmailClient.SetFirewall(sslOptions);

					break;
				}
				case ProviderGraph:
				{
					graphClient.SetSslCert(targetMessage);
					graphClient.SetSslAcceptServerCert(sourceMessage);
					graphClient.SetSslProvider(timeout);
					graphClient.SetAccessToken(messageFields.GetFieldThree());
					graphClient.SetProxy(firewallOptions);
					graphClient.SetFirewall(sslOptions);

					break;
				}
			}
		}

		/// <summary>
		/// Message text is the header block, a CRLF, then the body, which gives the blank line that
		/// separates MIME headers from the body.
		/// </summary>
		private void BuildMimeMessage()
		{
			TextBuffer msg = new TextBuffer();

			mimeBuffer.Clear();

			// Both calls on mailer must run before the header and body are read.
			mailer.X();
			mailer.M();

			msg.Append(((IMailerBase)mailer).j());
			msg.Append("\r\n");
			msg.AppendRawBytes(mailer.sj());

			mimeBuffer.SetText(msg.GetText(), msg.GetLength());
		}

		private void OpenOutputFile(string tempfile)
		{
			lock (syncLock)
			{
				try
				{
					CloseOutputStream();
					outputStream = new StreamAdapter(new FileStreamSource(tempfile));
				}
				catch (IOException ex)
				{
					throw new MailException(303, ex.Message);
				}
			}
		}

		/// <summary>
		/// Close errors are ignored and the field is always nulled, so a second call does nothing.
		/// </summary>
		private void CloseOutputStream()
		{
			lock (syncLock)
			{
				if (outputStream != null)
				{
					try
					{
						outputStream.Close();
					}
					catch (IOException)
					{
					}
					finally
					{
						outputStream = null;
					}
				}
			}
		}

		/// <summary>
		/// Events reach the host only when the parent passed in implements IMailClient3; otherwise
		/// they are dropped.
		/// </summary>
		public void FireLog(int logLevel, string message, string logType)
		{
			if (host != null) host.FireLog(logLevel, message, logType);
		}
		public override void FireError(int errorCode, string errorDescription)
		{
			if (host != null) host.FireError(errorCode, errorDescription);
		}
		public void FireSSLStatus(string message)
		{
			if (host != null) host.FireSSLStatus(message);
		}
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (host != null) host.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
	}

	/// <summary>
	/// Passes the Amazon SES engine's log and security events to the owning MailService; the identity
	/// list event is ignored.
	/// </summary>
	internal sealed class SmtpEventForwarder : IMailClient4, IMailClient2
	{
		protected internal MailService owner; // parent class instance

		internal static byte[] sharedBuffer;

		public SmtpEventForwarder(MailService value)
		{
			owner = value;
		}
		public void FireLog(int logLevel, string message, string logType)
		{
			owner.FireLog(logLevel, message, logType);
		}
		public void FireError(int errorCode, string errorDescription)
		{
			owner.FireError(errorCode, errorDescription);
		}
		public void FireSSLStatus(string message)
		{
			owner.FireSSLStatus(message);
		}
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireIdentityList(string identity)
		{
		}
	}

	/// <summary>
	/// Passes the Gmail client's log and security events to the owner; transfer and message events
	/// are ignored.
	/// </summary>
	internal sealed class PopEventForwarder : IMailComponentHost, IMailClient2
	{
		protected internal MailService owner; // parent class instance

		public PopEventForwarder(MailService value)
		{
			owner = value;
		}

		public void FireLog(int logLevel, string message, string logType)
		{
			owner.FireLog(logLevel, message, logType);
		}

		public void FireError(int errorCode, string errorDescription)
		{
			owner.FireError(errorCode, errorDescription);
		}

		public void FireSSLStatus(string message)
		{
			owner.FireSSLStatus(message);
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		}
		public void FireMessageHeader(string senderIdentity, string header)
		{
		}
		public void FireMessageInfo(string senderIdentity, string messageId, string ipAddress, string bodyFormat, string contentType, string messageParts, string encoding, string date, string from, string subject, string to, int size)
		{
		}
		public void FireMessagePart(string senderIdentity, string messageId, string contentType, string name, int size, string category)
		{
		}
	}

	/// <summary>
	/// Passes the Graph client's log and security events to the owner; list and transfer events are
	/// ignored.
	/// </summary>
	internal sealed class ImapEventForwarder : IMailEngineHost, IMailClient2
	{
		protected internal MailService owner; // parent class instance

		public ImapEventForwarder(MailService value)
		{
			owner = value;
		}

		public void FireLog(int logLevel, string message, string logType)
		{
			owner.FireLog(logLevel, message, logType);
		}

		public void FireError(int errorCode, string errorDescription)
		{
			owner.FireError(errorCode, errorDescription);
		}

		public void FireSSLStatus(string message)
		{
			owner.FireSSLStatus(message);
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		}
		public void FireMessageList(string mailbox, string id1, string id2, string subject, string messageType, bool isRead, string senderName, string senderEmail, string received)
		{
		}
		public void FireAttachmentList(string mailbox, string messageId, string folderId, string attachmentId, byte[] content, string contentType, string createDate, bool isHidden, int size)
		{
		}
		public void FireCategoryList(string mailbox, string categoryId, string label)
		{
		}
		public void FireFolderList(string mailbox, string folderId, string displayName, int displayOrder, int totalItemCount, int unreadItemCount)
		{
		}
	}

	internal sealed class MessageFields : DataRecord
	{
		private string fieldOne = "";
		private string fieldTwo = "";
		private string fieldThree = "";

		public void Reset()
		{
			fieldOne = "";
			fieldTwo = "";
			fieldThree = "";
		}

		public void SetFieldOne(string value)
		{
			fieldOne = value;
		}
		public void SetFieldTwo(string value)
		{
			fieldTwo = value;
		}
		public void SetFieldThree(string value)
		{
			fieldThree = value;
		}

		public string GetFieldOne()
		{
			return fieldOne;
		}
		public string GetFieldTwo()
		{
			return fieldTwo;
		}
		public string GetFieldThree()
		{
			return fieldThree;
		}
	}

	internal sealed class LoginCredentials : DataRecord
	{
		private string userName;
		private string password;

		public void SetUserName(string value)
		{
			userName = value;
		}
		public void SetPassword(string value)
		{
			password = value;
		}

		public string GetUserName()
		{
			return userName;
		}
		public string GetPassword()
		{
			return password;
		}
	}

	internal sealed class MessageSummary : DataRecord
	{
		private string subject;
		private string from;
		private string to;
		private string cc;
		private string charset;
		private string replyTo;
		private string messageId;
		private string body;
		private string date;
		private string bcc;
		private string htmlBody;
		private int priority;
		private ItemList attachments;
		private ItemList headers;

		public void SetSubject(string value)
		{
			subject = value;
		}
		public void SetFrom(string value)
		{
			from = value;
		}
		public void SetTo(string value)
		{
			to = value;
		}
		public void SetCc(string value)
		{
			cc = value;
		}
		public void SetHtmlBody(string value)
		{
			htmlBody = value;
		}
		public void SetPriority(int value)
		{
			priority = value;
		}
		public void SetReplyTo(string value)
		{
			replyTo = value;
		}
		public void SetCharset(string value)
		{
			charset = value;
		}
		public void SetBcc(string value)
		{
			bcc = value;
		}
		public void SetMessageId(string value)
		{
			messageId = value;
		}
		public void SetDate(string value)
		{
			date = value;
		}
		public void SetBody(string value)
		{
			body = value;
		}
		/// <summary>
		/// Copies the items into a new list, so later changes to the caller's list do not show
		/// here.
		/// </summary>
		public void SetAttachments(ItemList value)
		{
			attachments = new ItemList();
			attachments.AddRange(value);
		}
		public void SetHeaders(ItemList value)
		{
			headers = new ItemList();
			headers.AddRange(value);
		}

		public string GetSubject()
		{
			return subject;
		}
		public string GetFrom()
		{
			return from;
		}
		public string GetTo()
		{
			return to;
		}
		public string GetCc()
		{
			return cc;
		}
		public string GetHtmlBody()
		{
			return htmlBody;
		}
		public string GetReplyTo()
		{
			return replyTo;
		}
		public int GetPriority()
		{
			return priority;
		}
		public string GetCharset()
		{
			return charset;
		}
		public string GetBcc()
		{
			return bcc;
		}
		public string GetMessageId()
		{
			return messageId;
		}
		public string GetDate()
		{
			return date;
		}
		public string GetBody()
		{
			return body;
		}
		public ItemList GetAttachments()
		{
			return attachments;
		}
		public ItemList GetHeaders()
		{
			return headers;
		}
	}

	internal sealed class AttachmentInfo : DataRecord
	{
		private string fileName;
		private string contentType;
		private string description;
		private string encoding;
		private int size;

		private string contentId;

		public void SetFileName(string value)
		{
			fileName = value;
		}
		public void SetContentType(string value)
		{
			contentType = value;
		}
		public void SetSize(int value)
		{
			size = value;
		}
		public void SetDescription(string value)
		{
			description = value;
		}
		public void SetEncoding(string value)
		{
			encoding = value;
		}
		public void SetContentId(string value)
		{
			contentId = value;
		}

		public string GetFileName()
		{
			return fileName;
		}
		public string GetContentType()
		{
			return contentType;
		}
		public string GetEncoding()
		{
			return encoding;
		}
		public string GetDescription()
		{
			return description;
		}
		public int GetSize()
		{
			return size;
		}
		public string GetContentId()
		{
			return contentId;
		}
	}
}
