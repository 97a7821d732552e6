/*
 * Composes an email through the MailerCore held in mailer, turns it into MIME text in mimeBuffer,
 * and hands that text to one of three provider engines chosen by serviceProvider.
 * InitializeService creates each engine lazily, once per provider, and ApplySettings pushes
 * certificates, account keys, proxy and firewall into it before every send. QueueMessage can
 * instead write the MIME text to a .queued file or return it as a string. SendQueuedDirectory
 * later sends those files, renaming each through .sending to .sent or .failed, or deleting it.
 * Engine events come back through the forwarder classes to MailService, which passes them on to
 * its host; the remaining classes are plain data records.
 */
using System;
using System.IO;

namespace GraphMail
{
	/// <summary>
	/// Holds four long values and a label; Clone calls the full constructor, so the copy gets its
	/// own TextBuffer holding the same text instead of sharing the original's buffer.
	/// </summary>
	internal sealed class TransferState : ICloneable
	{
		private long startOffset;
		private long byteCount;
		private long blockIndex;
		private long totalLength;
		/// <summary>
		/// Created with each instance, so the label getter and setter always work on a buffer this
		/// object owns.
		/// </summary>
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

	/// <summary>
	/// Public mail object whose message fields live in mailer; engine fields stay null until first
	/// needed, and currentAction together with syncLock keeps two sends from running at once.
	/// </summary>
	internal sealed class MailService : EngineBase, IEngineHost, IMailObject
	{
		/// <summary>
		/// Provider codes select the engine; SetServiceProvider accepts only 0, 1 and 2.
		/// </summary>
		private const int ProviderAmazonSes = 0;
		private const int ProviderGmail = 1;
		private const int ProviderOffice365 = 2;

		/// <summary>
		/// When true, a queued file that was sent is renamed to .sent instead of deleted; it is
		/// read and written through the "KeepQueue" setting in Configure.
		/// </summary>
		private bool keepQueue;
		private MailEngine mailEngine;
		private GmailClient gmailClient;
		private MailGraphClient graphClient;
		/// <summary>
		/// Zero means idle; DoAction sets it under syncLock for the length of an action and sets it
		/// back to zero in its finally block.
		/// </summary>
		private int currentAction;
		private FirewallSettings firewall;
		private ProxySettings proxy;
		/// <summary>
		/// Set on every QueueMessage call from whether the argument starts with "*".
		/// </summary>
		private bool queueToMemory;
		private MailerCore mailer;
		private CertificateHandle sslAcceptServerCert;
		private CertificateHandle sslCert;
		private int sslProvider;
		private MailerAccount account = new MailerAccount();
		private int serviceProvider = ProviderAmazonSes;
		/// <summary>
		/// Stays null unless the constructor's parent implements IEngineHost, in which case the
		/// Fire methods have nowhere to send events.
		/// </summary>
		private IEngineHost host = null;
		/// <summary>
		/// Holds the most recently built or loaded MIME message, which is passed to an engine as
		/// the "MIMEMessage=" setting.
		/// </summary>
		private TextBuffer mimeBuffer = new TextBuffer();
		/// <summary>
		/// Current queue output target; it is swapped and closed only under syncLock.
		/// </summary>
		private AttachmentStream outputStream = null;

		public MailService(object parent, object settingsObj) : base(settingsObj)
		{
			if (parent is IEngineHost)
			{
				host = (IEngineHost)parent;
			}

			// mailer must exist before ResetState runs, because every step there goes through it.
			mailer = new MailerCore(parent, settingsObj);

			firewall = new FirewallSettings();
			proxy = new ProxySettings();

			ResetState();
		}

		/// <summary>
		/// Returns the list owned by mailer, so attachments added to it are part of the next built
		/// message, and ResetState clears it.
		/// </summary>
		public ItemList GetAttachments()
		{
			return mailer.GetAttachments();
		}


		/// <summary>
		/// Returns the message fields, account and provider to their defaults and drops all three
		/// engines, so settings pushed into them through Configure are lost and new engines are
		/// made on next use. Firewall, proxy and both certificate fields are kept.
		/// </summary>
		private void ResetState()
		{
			mailer.j(false);
			mailer.A(false);
			mailer.SetParseHtml(true);
			mailer.Configure("AddBCcHeader=True");
			serviceProvider = ProviderAmazonSes;

			account.Reset();
			sslProvider = 0;
			queueToMemory = false;

			// Nulling the engines forces InitializeService to build fresh ones for the next call.
			mailEngine = null;
			gmailClient = null;
			graphClient = null;
			outputStream = null;
			keepQueue = false;

			SetBcc("");
			SetCc("");
			SetFrom("");
			SetDeliveryNotificationTo("");
			SetImportance(0);
			SetMessageHtml("");
			SetMessageText("");
			SetOtherHeaders("");
			SetReadReceiptTo("");
			SetReplyTo("");
			SetSendTo("");
			SetSubject("");
			mailer.GetAttachments().Clear();
		}

		public string GetBcc()
		{
			return mailer.GetBcc();
		}
		public string GetCc()
		{
			return mailer.GetCc();
		}
		public string GetDeliveryNotificationTo()
		{
			return mailer.GetDeliveryNotificationTo();
		}
		public string GetFrom()
		{
			return mailer.GetFrom();
		}
		public int GetImportance()
		{
			return mailer.GetImportance();
		}
		public string GetMessageHtml()
		{
			return mailer.GetMessageHtml();
		}
		public string GetMessageText()
		{
			return mailer.GetMessageText();
		}
		public string GetReadReceiptTo()
		{
			return mailer.GetReadReceiptTo();
		}
		public string GetReplyTo()
		{
			return mailer.GetReplyTo();
		}
		public string GetSendTo()
		{
			return mailer.GetSendTo();
		}
		public string GetSubject()
		{
			return mailer.GetSubject();
		}

		public void SetBcc(string value)
		{
			mailer.SetBcc(value);
		}
		public void SetCc(string value)
		{
			mailer.SetCc(value);
		}
		public void SetFrom(string value)
		{
			mailer.SetFrom(value);
		}
		public void SetDeliveryNotificationTo(string value)
		{
			mailer.SetDeliveryNotificationTo(value);
		}
		public void SetImportance(int value)
		{
			mailer.SetImportance(value);
		}
		public void SetMessageHtml(string value)
		{
			mailer.SetMessageHtml(value);
		}
		public void SetMessageText(string value)
		{
			mailer.SetMessageText(value);
		}
		public void SetOtherHeaders(string value)
		{
			mailer.SetOtherHeaders(value);
		}
		public void SetReadReceiptTo(string value)
		{
			mailer.SetReadReceiptTo(value);
		}
		public void SetReplyTo(string value)
		{
			mailer.SetReplyTo(value);
		}
		public void SetSendTo(string value)
		{
			mailer.SetSendTo(value);
		}
		public void SetSubject(string value)
		{
			mailer.SetSubject(value);
		}

		public FirewallSettings GetFirewall()
		{
			return firewall;
		}
		/// <summary>
		/// The object is only stored here; an engine receives it at the next ApplySettings, which
		/// runs before each send.
		/// </summary>
		public void SetFirewall(FirewallSettings value)
		{
			firewall = value;
		}

		public bool IsIdle()
		{
			return currentAction == 0;
		}

		public ProxySettings GetProxy()
		{
			return proxy;
		}
		public void SetProxy(ProxySettings value)
		{
			proxy = value;
		}

		public int GetServiceProvider()
		{
			return serviceProvider;
		}
		/// <summary>
		/// Switching provider keeps any engine already built for another provider; each provider's
		/// engine is reused when that provider is selected again.
		/// </summary>
		public void SetServiceProvider(int value)
		{
			if ((value < 0) || (value >= 3))
			{
				throw new MailException(202, "Invalid service provider.");
			}

			serviceProvider = value;
		}

		public CertificateHandle GetSslAcceptServerCert()
		{
			return sslAcceptServerCert;
		}
		public void SetSslAcceptServerCert(CertificateHandle value)
		{
			sslAcceptServerCert = value;
		}

		public CertificateHandle GetSslCert()
		{
			return sslCert;
		}
		public void SetSslCert(CertificateHandle value)
		{
			sslCert = value;
		}

		/// <summary>
		/// The certificate of the current provider's last connection, read from its engine when asked.
		/// </summary>
		public CertificateHandle GetSslServerCert()
		{
			// Picks the engine of the selected provider; if that engine has not been created yet,
			// the null-conditional call returns null.
			HttpEngine engine = serviceProvider == ProviderGmail ? gmailClient : serviceProvider == ProviderOffice365 ? graphClient : mailEngine;
			return engine?.GetSslServerCert();
		}

		public int GetSslProvider()
		{
			return sslProvider;
		}
		public void SetSslProvider(int value)
		{
			sslProvider = value;
		}

		public MailerAccount GetAccount()
		{
			return account;
		}
		public void SetAccount(MailerAccount value)
		{
			account = value;
		}

		/// <summary>
		/// Amazon SES has no token state, so it gets an empty OAuthConfig and no client is created.
		/// </summary>
		public OAuthConfig GetOAuth()
		{
			if ((serviceProvider != ProviderGmail) && (serviceProvider != ProviderOffice365))
			{
				return new OAuthConfig();
			}

			// Uses InitializeService rather than ApplySettings, so it reads the client's OAuth
			// state without first pushing the account's authorization into it.
			InitializeService();

			switch (serviceProvider)
			{
				case ProviderGmail:
				{
					return gmailClient.GetOAuthState();
				}
				case ProviderOffice365:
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
		/// Three names are handled here: a read returns the current value as text, such as "True"
		/// or "False" for KeepQueue, and a write returns "". Every other name goes to the selected
		/// provider's engine.
		/// </summary>
		protected internal override string Configure(ConfigQuery settings)
		{
			string retval;
			if (settings.IsNamed("KeepQueue"))
			{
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
				// OverrideFilename is handed to mailer unchanged, both for reads and writes.
				retval = mailer.Configure(settings);
			}
			else if (settings.IsNamed("ParseHTML"))
			{
				if (settings.IsRead()) retval = mailer.GetParseHtml().ToString();
				else
				{
					mailer.SetParseHtml(settings.GetBoolValue()); retval = "";
				}
			}
			else
			{
				// Because these settings are stored in that engine, they apply only to the
				// provider selected now and are discarded when Reset drops the engines.
				InitializeService();		// Initialize underlying service

				switch (serviceProvider)
				{
					case ProviderAmazonSes:
					{
						retval = mailEngine.Configure(settings);
						break;
					}
					case ProviderGmail:
					{
						retval = gmailClient.GetOrSetSetting(settings);
						break;
					}
					case ProviderOffice365:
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
		public void Authorize()
		{
			if ((serviceProvider != ProviderGmail) && (serviceProvider != ProviderOffice365))
			{
				return;
			}

			// ApplySettings copies the account's authorization into the client as its access token
			// before the refresh is asked for.
			ApplySettings();

			switch (serviceProvider)
			{
				case ProviderGmail:
				{
					gmailClient.RefreshAccessToken();
					break;
				}
				case ProviderOffice365:
				{
					graphClient.RefreshAccessToken();
					break;
				}
			}
		}

		/// <summary>
		/// Going through DoAction puts Send under the busy check, so a second Send during a running
		/// one fails with 701.
		/// </summary>
		public void Send()
		{
			DoAction(1);
		}

		public void AddAttachment(string value)
		{
			mailer.AddAttachment(value);
		}

		/// <summary>
		/// index must be below the attachment count, so the attachment has to be added with
		/// AddAttachment first; with three attachments, index 3 gives error 202.
		/// </summary>
		public void SetAttachmentStream(int index, AttachmentStream inputStream)
		{
			if (mailer.GetAttachments().Count <= index)
			{
				throw new MailException(202, "Error: Bad Message Attachments size.");
			}

			((MailAttachment)(mailer.GetAttachments()[index])).SetInputStream(inputStream);
		}

		/// <summary>
		/// Sends every file matched by QueuedFileFilter, one after another. A missing folder raises
		/// 202, and an empty listing returns before the try block. An exception from one file ends
		/// the loop and leaves later files where they are, and ThrowHandlerError runs in every case
		/// that enters the loop.
		/// </summary>
		public void SendQueuedDirectory(string queuedir)
		{
			FileHandle queueFolder = new FileHandle(queuedir);
			queuedir = queueFolder.GetFullPath();
			if (!queueFolder.Exists())
			{
				string error = "Could not find QueueDir \"" + queuedir + "\".";

				throw new MailException(202, error);
			}

			string[] list = queueFolder.List(new QueuedFileFilter());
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
		/// Renames the file to .sending, reads all of it, sends it through the selected provider,
		/// and then renames or deletes it depending on the result.
		/// </summary>
		private void SendQueuedFile(string queueDir, string filename)
		{
			BeginOperation();

			FileHandle messageFile = null;
			FileReaderStream input = null;

			// Adds a separator when missing, so "C:\q" plus "a.queued" becomes "C:\q\a.queued"
			// rather than "C:\qa.queued".
			if (!queueDir.EndsWith(FileHandle.GetSeparator(), StringComparison.Ordinal))
			{
				queueDir += FileHandle.GetSeparator();
			}

			string path = queueDir + filename;
			// Path without its last extension; "C:\q\a.queued" gives "C:\q\a", from which the
			// .sending, .sent and .failed names are built.
			string basePath = MailUtils.SubstringRange(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));

			messageFile = new FileHandle(path);

			// If the rename fails, error 306 is thrown before anything is read or sent, and the
			// file keeps its old name.
			if (!messageFile.RenameTo(new FileHandle(basePath + ".sending")))
			{
				throw new MailException(306, "Could not create file \"" + basePath + ".sending\".");
			}

			bool success = false;

			try
			{
				messageFile = new FileHandle(basePath + ".sending");
				input = new FileReaderStream(messageFile.GetFullPath(), "r");
				BinaryBuffer content = new BinaryBuffer();

				// Reads the whole file in 64 KB blocks; a 150,000-byte file arrives as 65536,
				// 65536 and 18928 bytes, all appended to content.
				byte[] buffer = new byte[65536];
				int count = 0;

				while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					content.Append(buffer, 0, count);
				}

				mimeBuffer.SetText(MailUtils.ToMimeText(content.ToArray()));

				// Runs before each file, so account, certificate, proxy and firewall changes made
				// between files reach the engine.
				ApplySettings();		// initialize underlying service

				switch (serviceProvider)
				{
					case ProviderAmazonSes:
					{
						mailEngine.Configure("MIMEMessage=" + mimeBuffer.GetText());
						mailEngine.Send();
						break;
					}
					case ProviderGmail:
					{
						gmailClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						gmailClient.SendMessage();
						break;
					}
					case ProviderOffice365:
					{
						graphClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						graphClient.SendMail(false);
						break;
					}
				}

				// Set only after the engine's send call returns, so any exception leaves it false
				// and the finally block marks the file .failed.
				success = true;
			}
			catch (IOException)
			{
				throw new MailException(305, "Could not read file.");
			}
			finally
			{
				// A failure to close is ignored so that the rename or delete below still runs.
				try
				{
					if (input != null) input.Close();
				}
				catch (IOException)
				{
				}
				// Three outcomes: sent with keepQueue gives .sent, sent without it deletes the
				// file, and failure gives .failed. Errors 306 or 304 raised here come from the
				// finally block and replace any exception already on its way out.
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

		public string QueueMessage(string message)
		{
			// A message starting with "*" builds the MIME text in memory and returns it; any other
			// value, null included, goes the queue-file path.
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
					// The old stream is closed and the collector installed under syncLock, so
					// outputStream is never replaced while another thread closes it.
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
					CloseOutputStream();
				}

				// The collected bytes are decoded with the object's Charset name before being
				// returned.
				return MailUtils.DecodeText(result, this.Charset.GetName());
			}
			else
			{
				// The argument is passed to CreateTempFile as given; the file written there is
				// renamed to .queued below.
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
				// n counts the suffixes already tried; the rename is attempted before n is
				// compared, so the first try has no suffix.
				n = 0;
				bool queued;
				while (!(queued = queueFile.RenameTo(new FileHandle(queuedPath + ".queued"))) && (n < 10000))
				{
					// The base is taken from tempfile again on each pass, so the names run "x_0",
					// "x_1" and so on, not "x_0_1".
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
		/// skips it and goes to base.DefaultAction.
		/// </summary>
		private void DoAction(int action)
		{
			if (action == 0)
			{
				base.DefaultAction();
				return;
			}

			// Checking and claiming currentAction under one lock means, of two callers arriving
			// together, only one proceeds and the other gets 701.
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

				// The message is built before the engine is set up, and the result in mimeBuffer
				// is what each provider receives.
				BuildMimeMessage();
				ApplySettings();		// Initialize underlying service

				switch (serviceProvider)
				{
					case ProviderAmazonSes:
					{
						mailEngine.Configure("MIMEMessage=" + mimeBuffer.GetText());
						mailEngine.Send();
						break;
					}
					case ProviderGmail:
					{
						gmailClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						gmailClient.SendMessage();
						break;
					}
					case ProviderOffice365:
					{
						graphClient.Configure("MIMEMessage=" + mimeBuffer.GetText());
						graphClient.SendMail(false);
						break;
					}
				}
			}
			finally
			{
				// Clearing currentAction in finally keeps the object usable after a failed send;
				// EndOperation and ThrowHandlerError then run under the same lock.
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
			// Builds only the selected provider's engine, and only when it is still null. Each
			// engine gets a forwarder pointing back at this object and shares syncLock with it.
			switch (serviceProvider)
			{
				case ProviderAmazonSes:
				{
					if (mailEngine == null)
					{
						SesEventForwarder forwarder = new SesEventForwarder(this);
						mailEngine = new MailEngine(forwarder, syncLock);
					}

					break;
				}
				case ProviderGmail:
				{
					if (gmailClient == null)
					{
						GmailEventForwarder forwarder = new GmailEventForwarder(this);
						gmailClient = new GmailClient(forwarder, syncLock);
					}

					break;
				}
				case ProviderOffice365:
				{
					if (graphClient == null)
					{
						Office365EventForwarder forwarder = new Office365EventForwarder(this);
						graphClient = new MailGraphClient(forwarder, syncLock);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Amazon SES receives the account's access key and secret key, while Gmail and Office 365
		/// receive the account's authorization string as an access token. Certificates, SSL
		/// provider, proxy and firewall go to all three.
		/// </summary>
		private void ApplySettings()
		{
			InitializeService();

			switch (serviceProvider)
			{
				case ProviderAmazonSes:
				{
					mailEngine.SetSslCert(sslCert);
					mailEngine.SetSslAcceptServerCert(sslAcceptServerCert);
					mailEngine.SetSslProvider(sslProvider);
					mailEngine.ResetAccessKeyId(account.GetAccessKey());
					mailEngine.ResetSecretKey(account.GetSecretKey());
					mailEngine.SetProxy(proxy);
					mailEngine.SetFirewall(firewall);

					break;
				}
				case ProviderGmail:
				{
					gmailClient.SetSslCert(sslCert);
					gmailClient.SetSslAcceptServerCert(sslAcceptServerCert);
					gmailClient.SetSslProvider(sslProvider);
					gmailClient.SetAccessToken(account.GetAuthorization());
					gmailClient.SetProxy(proxy);
					gmailClient.SetFirewall(firewall);

					break;
				}
				case ProviderOffice365:
				{
					graphClient.SetSslCert(sslCert);
					graphClient.SetSslAcceptServerCert(sslAcceptServerCert);
					graphClient.SetSslProvider(sslProvider);
					graphClient.SetAccessToken(account.GetAuthorization());
					graphClient.SetProxy(proxy);
					graphClient.SetFirewall(firewall);

					break;
				}
			}
		}

		/// <summary>
		/// Builds the body first and then the headers, in that order. It joins the header block, a
		/// CRLF line and the raw body bytes, and stores the result with its length in mimeBuffer.
		/// </summary>
		private void BuildMimeMessage()
		{
			TextBuffer msg = new TextBuffer();

			mimeBuffer.Clear();

			mailer.BuildBody();
			mailer.AddHeaders();

			msg.Append(mailer.GetHeaderBlock());
			msg.Append("\r\n");
			msg.AppendRawBytes(mailer.GetBodyBytes());

			mimeBuffer.SetText(msg.GetText(), msg.GetLength());
		}

		/// <summary>
		/// Any earlier stream is closed before the file is opened; an IOException while opening
		/// becomes error 303.
		/// </summary>
		private void OpenOutputFile(string tempfile)
		{
			lock (syncLock)
			{
				try
				{
					CloseOutputStream();
					outputStream = new StreamAdapter(new FileOutputStream(tempfile));
				}
				catch (IOException ex)
				{
					throw new MailException(303, ex.Message);
				}
			}
		}

		/// <summary>
		/// Close errors are swallowed and the field is set to null in every case, so a second call
		/// does nothing.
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
		/// Events reach the host only when the parent passed in implements IEngineHost; otherwise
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
	internal sealed class SesEventForwarder : ISesEngineHost, IMailObject
	{
		protected internal MailService owner; // parent class instance

		internal static byte[] sharedBuffer;

		public SesEventForwarder(MailService value)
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
	/// Forwards log, error and SSL events to the owning MailService; its transfer and message
	/// events have empty bodies, so nothing from them reaches the host.
	/// </summary>
	internal sealed class GmailEventForwarder : IGmailEngineHost, IMailObject
	{
		protected internal MailService owner; // parent class instance

		public GmailEventForwarder(MailService value)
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
	/// Forwards log, error and SSL events to the owning MailService; its transfer, message,
	/// attachment, category and folder list events are ignored.
	/// </summary>
	internal sealed class Office365EventForwarder : IGraphEngineHost, IMailObject
	{
		protected internal MailService owner; // parent class instance

		public Office365EventForwarder(MailService value)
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

	/// <summary>
	/// Credentials passed to engines by ApplySettings: the key pair for Amazon SES and the
	/// authorization for Gmail and Office 365. Reset and the field defaults make all three empty
	/// strings.
	/// </summary>
	internal sealed class MailerAccount : DataRecord
	{
		private string accessKey = "";
		private string secretKey = "";
		private string authorization = "";

		public void Reset()
		{
			accessKey = "";
			secretKey = "";
			authorization = "";
		}

		public void SetAccessKey(string value)
		{
			accessKey = value;
		}
		public void SetSecretKey(string value)
		{
			secretKey = value;
		}
		public void SetAuthorization(string value)
		{
			authorization = value;
		}

		public string GetAccessKey()
		{
			return accessKey;
		}
		public string GetSecretKey()
		{
			return secretKey;
		}
		public string GetAuthorization()
		{
			return authorization;
		}
	}

	/// <summary>
	/// A name and a value, both null until set.
	/// </summary>
	internal sealed class NameValueRecord : DataRecord
	{
		private string name;
		private string valueText;

		public void SetName(string value)
		{
			name = value;
		}
		public void SetValue(string value)
		{
			valueText = value;
		}

		public string GetName()
		{
			return name;
		}
		public string GetValue()
		{
			return valueText;
		}
	}

	/// <summary>
	/// Plain message record; SetParts and SetHeaders add the given entries to a new ItemList, so
	/// the record never holds the caller's list object, and the getters return the record's own
	/// lists.
	/// </summary>
	internal sealed class GmailMessageRecord : DataRecord
	{
		private string id;
		private string threadId;
		private string historyId;
		private string internalDate;
		private string from;
		private string labels;
		private string sentTo;
		private string bcc;
		private string cc;
		private string subject;
		private string snippet;
		private int size;
		private ItemList parts;
		private ItemList headers;

		public void SetId(string value)
		{
			id = value;
		}
		public void SetThreadId(string value)
		{
			threadId = value;
		}
		public void SetHistoryId(string value)
		{
			historyId = value;
		}
		public void SetInternalDate(string value)
		{
			internalDate = value;
		}
		public void SetSnippet(string value)
		{
			snippet = value;
		}
		public void SetSize(int value)
		{
			size = value;
		}
		public void SetLabels(string value)
		{
			labels = value;
		}
		public void SetFrom(string value)
		{
			from = value;
		}
		public void SetSubject(string value)
		{
			subject = value;
		}
		public void SetSentTo(string value)
		{
			sentTo = value;
		}
		public void SetCc(string value)
		{
			cc = value;
		}
		public void SetBcc(string value)
		{
			bcc = value;
		}
		public void SetParts(ItemList value)
		{
			parts = new ItemList();
			parts.AddRange(value);
		}
		public void SetHeaders(ItemList value)
		{
			headers = new ItemList();
			headers.AddRange(value);
		}

		public string GetId()
		{
			return id;
		}
		public string GetThreadId()
		{
			return threadId;
		}
		public string GetHistoryId()
		{
			return historyId;
		}
		public string GetInternalDate()
		{
			return internalDate;
		}
		public string GetSnippet()
		{
			return snippet;
		}
		public string GetLabels()
		{
			return labels;
		}
		public int GetSize()
		{
			return size;
		}
		public string GetFrom()
		{
			return from;
		}
		public string GetSubject()
		{
			return subject;
		}
		public string GetSentTo()
		{
			return sentTo;
		}
		public string GetCc()
		{
			return cc;
		}
		public string GetBcc()
		{
			return bcc;
		}
		public ItemList GetParts()
		{
			return parts;
		}
		public ItemList GetHeaders()
		{
			return headers;
		}
	}

	/// <summary>
	/// Plain part record; strings stay null and size stays 0 until set.
	/// </summary>
	internal sealed class GmailPartRecord : DataRecord
	{
		private string partId;
		private string attachmentId;
		private string fileName;
		private string contentType;
		private int size;

		private string data;

		public void SetPartId(string value)
		{
			partId = value;
		}
		public void SetAttachmentId(string value)
		{
			attachmentId = value;
		}
		public void SetSize(int value)
		{
			size = value;
		}
		public void SetFileName(string value)
		{
			fileName = value;
		}
		public void SetContentType(string value)
		{
			contentType = value;
		}
		public void SetData(string value)
		{
			data = value;
		}

		public string GetPartId()
		{
			return partId;
		}
		public string GetAttachmentId()
		{
			return attachmentId;
		}
		public string GetContentType()
		{
			return contentType;
		}
		public string GetFileName()
		{
			return fileName;
		}
		public int GetSize()
		{
			return size;
		}
		public string GetData()
		{
			return data;
		}
	}
}
