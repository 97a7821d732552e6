/*
 * Wraps the Gmail REST API over an inherited HTTP engine. Each public operation checks its
 * arguments and picks a numeric request kind. It then calls BuildRequestUrl and ProcessRequest
 * with that same kind, so the endpoint and the reply handling match. ProcessRequest gets a token
 * if needed, sends the request and parses the JSON reply into shared state: the messages list, the
 * headers and parts lists, the raw and attachment buffers, and the cached labels. Results are
 * forwarded as events to the owner when it implements IGmailEngineHost. Behaviour is tuned through
 * named settings read and written by GetOrSetSetting.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GraphMail
{
#pragma warning disable
	internal sealed class GmailClient : HttpEngine, IGmailEngineHost, IMailObject
	{
		/// <summary>
		/// Sent as maxResults on every non-thread list request, so it caps how many entries one
		/// page adds to messages.
		/// </summary>
		private int messagePageSize = 100;
		private bool includeSpamTrash = false;
		private bool resolveLabelNames = false;
		/// <summary>
		/// Controls how much detail is requested and parsed. GetFormatString maps it to a format.
		/// Values below 2 parse parts, below 3 parse payload headers, and only 0 fetches attachment
		/// data inline. A value of 4 skips the per-message follow-up in ListItems and lets every
		/// error from a single-message fetch propagate.
		/// </summary>
		private int responseType = 0;
		/// <summary>
		/// When true, base64url body and attachment data is decoded before it is stored or handed
		/// to events; when false the encoded text is kept as received.
		/// </summary>
		private bool decodeData = true;
		private string accessToken = "";
		/// <summary>
		/// True only while ListItems runs. It makes single-message fetches replace the entry at
		/// currentListIndex instead of moving the message to the front of the list.
		/// </summary>
		private bool isRefreshingList = false;
		/// <summary>
		/// Set by BuildRequestUrl when a thread id is given. It tells ProcessRequest to parse parts
		/// from the listing itself, and it is cleared after the listing or in ListItems' finally
		/// block.
		/// </summary>
		private bool isThreadRequest = false;
		/// <summary>
		/// Empty means the next list call starts a fresh listing and clears messages. After each
		/// list reply it holds nextPageToken, or empty when there are no more pages.
		/// </summary>
		private string pageToken = "";
		/// <summary>
		/// Encoded "data" field of the last attachment reply; ParsePart decodes it again to fill a
		/// part's text.
		/// </summary>
		private string attachmentData = "";
		private string rawData = "";
		/// <summary>
		/// Id of the message most recently parsed. ParsePart uses it to build the attachment URL,
		/// so it must be set before that message's parts are parsed.
		/// </summary>
		private string currentMessageId = "";
		private int totalMessages = 0;
		private int messageIndex = 0;
		/// <summary>
		/// Position in messages of the entry being refreshed during ListItems; it is reset to 0
		/// after the loop.
		/// </summary>
		private int currentListIndex = 0;
		private string rawMessage = "";
		/// <summary>
		/// Id returned by the last send, import or draft send, readable only through the
		/// SentMessageID setting.
		/// </summary>
		private string sentMessageId = "";
		private string subject = "";
		private string from = "";
		private string to = "";
		private string cc = "";
		private string bcc = "";
		private string body = "";
		private string bodyType = "";
		/// <summary>
		/// Semicolon-separated list; each entry becomes one attachment MimePart in
		/// BuildMessageJson.
		/// </summary>
		private string attachments = "";
		/// <summary>
		/// Comma-separated "Name:Value" entries written as extra header lines when no MIMEMessage
		/// is set.
		/// </summary>
		private string customHeaders = "";
		/// <summary>
		/// When non-empty, this text is sent as the whole message and the subject, recipient, body
		/// and attachment fields are ignored.
		/// </summary>
		private string mimeMessage = "";
		private string replyTo = "";
		private BinaryBuffer rawBuffer = new BinaryBuffer();
		private BinaryBuffer attachmentBuffer = new BinaryBuffer();
		private ItemList parts = new ItemList();
		private ItemList messages = new ItemList();
		private ItemList headers = new ItemList();
		/// <summary>
		/// Label cache of NameValueRecords, with the id as name and the display name as value. It
		/// is filled once on demand and emptied only by Reset.
		/// </summary>
		private ItemList labels = new ItemList();
		/// <summary>
		/// Reused for every reply. The XPath and XText settings navigate whatever it last parsed,
		/// including replies from SendHttpRequest.
		/// </summary>
		private JsonDocument responseJson = null;
		private JsonDocument requestJson = null;
		private MimeBuilder mimeBuilder = null;
		private Base64Encoder base64 = null;
		private IGmailEngineHost host = null;
		private OAuthClient oauthClient = null;

		public GmailClient(object owner, object context) : base(owner, context)
		{
			// Events reach a host only when the owner implements IGmailEngineHost; otherwise the
			// Fire methods do nothing.
			if (owner is IGmailEngineHost)
			{
				this.host = (IGmailEngineHost)owner;
			}

			SetContentType("application/json");
			this.responseJson = new JsonDocument(null, context);
			this.requestJson = new JsonDocument(null, context);
			this.mimeBuilder = new MimeBuilder(null, context);
			this.base64 = new Base64Encoder(null, context);
			// The OAuth client gets this instance as a collaborator and the same endpoints and
			// scopes that Reset reapplies.
			this.oauthClient = new OAuthClient(null, context, this);
			this.oauthClient.Reset("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/gmail.readonly https://www.googleapis.com/auth/gmail.modify https://www.googleapis.com/auth/gmail.compose https://mail.google.com/");
		}

		public override void SetAccessToken(string value)
		{
			// The local copy is what ProcessRequest checks before fetching an OAuth token itself;
			// a non-empty value here suppresses that fetch.
			this.accessToken = value;
			base.SetAccessToken(value);
		}

		public void SetDecodeData(bool value)
		{
			this.decodeData = value;
		}

		public void SetPageToken(string value)
		{
			this.pageToken = value;
		}

		public void SetTo(string value)
		{
			this.to = value;
		}

		public void SetCc(string value)
		{
			this.cc = value;
		}

		public void SetBcc(string value)
		{
			this.bcc = value;
		}

		public void SetFrom(string value)
		{
			this.from = value;
		}

		public void SetSubject(string value)
		{
			this.subject = value;
		}

		public void SetBody(string value)
		{
			this.body = value;
		}

		public void SetBodyType(string value)
		{
			this.bodyType = value;
		}

		public void SetAttachments(string value)
		{
			this.attachments = value;
		}

		public void SelectMessage(int index)
		{
			// The index is not range-checked here. The current headers and parts lists are
			// emptied, then refilled from the chosen message, so a message with no headers or
			// parts leaves them empty.
			this.messageIndex = index;
			this.headers.Clear();
			this.parts.Clear();
			GmailMessageRecord message = (GmailMessageRecord)this.messages[this.messageIndex];
			if (message.GetParts() != null && message.GetParts().Count > 0)
				this.parts.AddRange(message.GetParts());
			if (message.GetHeaders() != null && message.GetHeaders().Count > 0)
				this.headers.AddRange(message.GetHeaders());
		}

		public void SetCustomHeaders(string value)
		{
			this.customHeaders = value;
		}

		public override string GetAccessToken()
		{
			// This may differ from the value given to SetAccessToken. After an OAuth refresh the
			// base engine holds the authorization header string instead.
			return base.GetAccessToken();
		}

		public bool IsDecodeData()
		{
			return this.decodeData;
		}

		public string GetPageToken()
		{
			return this.pageToken;
		}

		public string GetTo()
		{
			return this.to;
		}

		public string GetCc()
		{
			return this.cc;
		}

		public string GetBcc()
		{
			return this.bcc;
		}

		public string GetFrom()
		{
			return this.from;
		}

		public string GetSubject()
		{
			return this.subject;
		}

		public string GetBody()
		{
			return this.body;
		}

		public string GetBodyType()
		{
			return this.bodyType;
		}

		public string GetAttachments()
		{
			return this.attachments;
		}

		public int GetTotalMessages()
		{
			return this.totalMessages;
		}

		public int GetMessageIndex()
		{
			return this.messageIndex;
		}

		public byte[] GetRawBytes()
		{
			return this.rawBuffer.ToArray();
		}

		public byte[] GetAttachmentBytes()
		{
			return this.attachmentBuffer.ToArray();
		}

		public ItemList GetParts()
		{
			return this.parts;
		}

		public ItemList GetHeaders()
		{
			return this.headers;
		}

		public ItemList GetMessages()
		{
			return this.messages;
		}

		public string GetCustomHeaders()
		{
			return this.customHeaders;
		}

		public OAuthConfig GetOAuthState()
		{
			return this.oauthClient.GetConfig();
		}

		public override void Reset()
		{
			// Clears per-request and message state and rebuilds both buffers. The page size,
			// spam/trash flag, label resolution, response type, decode flag, MIMEMessage, reply-to
			// and messageIndex keep their values.
			this.accessToken = "";
			this.pageToken = "";
			this.isRefreshingList = false;
			this.isThreadRequest = false;
			this.attachmentData = "";
			this.rawData = "";
			this.currentMessageId = "";
			this.totalMessages = 0;
			this.rawMessage = "";
			this.sentMessageId = "";
			this.to = "";
			this.from = "";
			this.subject = "";
			this.cc = "";
			this.bcc = "";
			this.body = "";
			this.bodyType = "";
			this.attachments = "";
			this.customHeaders = "";
			this.currentListIndex = 0;
			this.rawBuffer = new BinaryBuffer();
			this.attachmentBuffer = new BinaryBuffer();
			this.parts.Clear();
			this.messages.Clear();
			this.headers.Clear();
			this.labels.Clear();
			this.responseJson.Reset();
			this.requestJson.Reset();
			this.mimeBuilder.Reset();
			this.base64.Reset();
			// The OAuth client is reset to the same endpoints and scopes as in the constructor,
			// which discards any token it held.
			this.oauthClient.Reset("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/gmail.readonly https://www.googleapis.com/auth/gmail.modify https://www.googleapis.com/auth/gmail.compose https://mail.google.com/");
			base.ResetHttpState();
		}

		protected internal override string GetOrSetSetting(ConfigQuery setting)
		{
			// Each branch either returns the current value as text on a read or stores the new
			// value on a write. Writes fall through to the empty return at the end. For example,
			// reading MessagePageSize with no earlier write returns "100".
			if (setting.IsNamed("MessagePageSize"))
			{
				if (setting.IsRead())
				{
					return this.messagePageSize.ToString() ?? "";
				}
				this.messagePageSize = setting.GetIntValue();
			}
			else if (setting.IsNamed("IncludeSpamTrash"))
			{
				if (setting.IsRead())
				{
					// bool.ToString gives "True" or "False", so reads of boolean settings return
					// those capitalised words.
					return this.includeSpamTrash.ToString() ?? "";
				}
				this.includeSpamTrash = setting.GetBoolValue();
			}
			else if (setting.IsNamed("ResolveLabelNames"))
			{
				if (setting.IsRead())
				{
					return this.resolveLabelNames.ToString() ?? "";
				}
				this.resolveLabelNames = setting.GetBoolValue();
			}
			else if (setting.IsNamed("ResponseType"))
			{
				if (setting.IsRead())
				{
					return this.responseType.ToString() ?? "";
				}
				this.responseType = setting.GetIntValue();
			}
			else if (setting.IsNamed("MIMEMessage"))
			{
				if (setting.IsRead()) return this.mimeMessage;
				this.mimeMessage = setting.GetValue();
			}
			else if (setting.IsNamed("MessageReplyTo"))
			{
				if (setting.IsRead()) return this.replyTo;
				this.replyTo = setting.GetValue();
			}
			else if (setting.IsNamed("XPath"))
			{
				// Writing XPath moves the cursor in the last parsed reply; reading it reports the
				// cursor's current path.
				if (setting.IsRead()) return this.responseJson.GetPath();
				this.responseJson.MoveTo(setting.GetValue());
			}
			else if (setting.IsNamed("XText") && setting.IsRead())
			{
				return this.responseJson.GetText();
			}
			else if (this.oauthClient.IsOwnSetting(setting))
			{
				return this.oauthClient.Config(setting);
			}
			else if (setting.IsNamed("LogLevel"))
			{
				if (setting.IsRead()) return base.GetOrSetSetting(setting);
				// A LogLevel write is applied to the OAuth client and then passed to the base
				// engine, so both log at the same level.
				this.oauthClient.Config(setting);
				return base.GetOrSetSetting(setting);
			}
			else if (setting.IsNamed("SentMessageID") && setting.IsRead())
			{
				return this.sentMessageId;
			}
			else
			{
				return base.GetOrSetSetting(setting);
			}
			return "";
		}

		public void RefreshAccessToken()
		{
			// The refresh is forced with true, while ProcessRequest uses false. The resulting
			// authorization header replaces the base engine's token.
			this.oauthClient.Refresh(true);
			base.SetAccessToken(this.oauthClient.GetAuthorizationHeader());
		}

		public void GetProfile()
		{
			// Kind 8 reads the profile; only messagesTotal is kept, in totalMessages.
			int kind = 8;
			BuildRequestUrl(kind);
			ProcessRequest(kind);
		}

		public void SearchMessages(string searchKey)
		{
			if (MailUtils.IsNullOrEmpty(searchKey))
				throw new MailException(1301, "Error: The search key cannot be null.");

			// Kind 7 shares the list path with kind 0, with the search key sent as the q
			// parameter.
			ListItems(7, searchKey, null);
		}

		public override void TrashMessage(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message ID cannot be null.");

			// Ids starting with "r" are treated as draft ids throughout this class, and trashing
			// applies to messages only.
			if (messageId.StartsWith("r", StringComparison.Ordinal))
				throw new MailException(1301, "Error: This method does not support draft operations.");

			int kind = 10;
			BuildRequestUrl(kind, messageId);
			ProcessRequest(kind, messageId);
		}

		public void BatchDeleteMessages(string messageIds)
		{
			// The ids are semicolon-separated; all are validated when the request body is built,
			// before anything is sent.
			if (MailUtils.IsNullOrEmpty(messageIds))
				throw new MailException(1301, "Error: The message IDs cannot be null.");

			int kind = 11;
			BuildRequestUrl(kind, messageIds);
			ProcessRequest(kind, messageIds);
		}

		public void UntrashMessage(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message ID cannot be null.");

			int kind = 12;
			BuildRequestUrl(kind, messageId);
			ProcessRequest(kind, messageId);
		}

		public void SendDraft(string draftId)
		{
			if (MailUtils.IsNullOrEmpty(draftId))
				throw new MailException(1301, "Error: The draft ID cannot be null.");

			int kind = 13;
			// The URL carries no id; the draft id travels in the JSON body built in
			// ProcessRequest.
			BuildRequestUrl(kind);
			ProcessRequest(kind, draftId);
		}

		public void DeleteDraft(string draftId)
		{
			if (MailUtils.IsNullOrEmpty(draftId))
				throw new MailException(1301, "Error: The draft ID cannot be null.");

			int kind = 15;
			BuildRequestUrl(kind, draftId);
			ProcessRequest(kind, draftId);
		}

		public void CreateDraft()
		{
			int kind = 14;
			BuildRequestUrl(kind);
			ProcessRequest(kind);
		}

		public void SendMessage()
		{
			int kind = 16;
			BuildRequestUrl(kind);
			ProcessRequest(kind);
		}

		public void ImportMessage()
		{
			int kind = 17;
			BuildRequestUrl(kind);
			ProcessRequest(kind);
		}

		public void AddLabels(string messageId, string labelNames)
		{
			// Labels are loaded first because BuildModifyLabelsJson maps display names to label
			// ids through the cache and throws for any name not found.
			if (this.labels == null || this.labels.Count == 0)
				this.LoadLabels();

			int kind = 18;
			BuildRequestUrl(kind, messageId);
			ProcessRequest(kind, messageId, labelNames);
		}

		public void RemoveLabels(string messageId, string labelNames)
		{
			if (this.labels == null || this.labels.Count == 0)
				this.LoadLabels();

			int kind = 19;
			BuildRequestUrl(kind, messageId);
			ProcessRequest(kind, messageId, labelNames);
		}

		public void ListMessages(string query, string threadId)
		{
			ListItems(0, query, threadId);
		}

		public void ListDrafts(string query)
		{
			ListItems(1, query, "");
		}

		/// <summary>
		/// Works in two phases. The list request adds one entry per id, then each entry is fetched
		/// again with kind 3 and replaced in place. For example, a page of 100 ids costs 101
		/// requests unless responseType is 4 or a thread id is given.
		/// </summary>
		private void ListItems(int kind, string query, string threadId)
		{
			// Labels are loaded before listing so ParseMessage can turn label ids into names.
			if ((this.labels == null || this.labels.Count == 0) && this.resolveLabelNames)
				this.LoadLabels();

			this.isRefreshingList = true;
			try
			{
				BuildRequestUrl(kind, "", query, threadId);
				ProcessRequest(kind);

				// Thread listings already return full messages and responseType 4 asks only for
				// ids, so neither needs a follow-up fetch.
				if (this.responseType != 4 && MailUtils.IsNullOrEmpty(threadId))
				{
					for (int index = 0; index < this.messages.Count; index++)
					{
						// Set before each fetch so ProcessRequest, seeing isRefreshingList,
						// replaces exactly this entry.
						this.currentListIndex = index;
						GmailMessageRecord message = (GmailMessageRecord)this.messages[index];
						kind = 3;
						BuildRequestUrl(kind, message.GetId());
						ProcessRequest(kind, message.GetId());
					}

					this.currentListIndex = 0;
				}
			}
			finally
			{
				// Runs even when a request throws, so a failed listing cannot leave later fetches
				// in list-refresh or thread mode.
				this.isRefreshingList = false;
				this.isThreadRequest = false;
			}
		}

		public void FetchMessageHeaders(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message id cannot be null.");

			if ((this.labels == null || this.labels.Count == 0) && this.resolveLabelNames)
				this.LoadLabels();

			// Kinds 2, 3 and 4 build the same URL and share one branch in ProcessRequest. The
			// detail returned depends on responseType, not on which of the three fetch methods is
			// called.
			BuildRequestUrl(2, messageId);
			ProcessRequest(2, messageId);
		}

		public void FetchMessageInfo(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message id cannot be null.");

			if ((this.labels == null || this.labels.Count == 0) && this.resolveLabelNames)
				this.LoadLabels();

			BuildRequestUrl(3, messageId);
			ProcessRequest(3, messageId);
		}

		public void FetchMessage(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message id cannot be null.");

			if ((this.labels == null || this.labels.Count == 0) && this.resolveLabelNames)
				this.LoadLabels();

			BuildRequestUrl(4, messageId);
			ProcessRequest(4, messageId);
		}

		public void GetRawMessage(string messageId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message id cannot be null.");

			BuildRequestUrl(6, messageId);
			// Called without the id, so the draft check in ProcessRequest never applies. The
			// decoded raw content lands in rawBuffer and rawMessage.
			ProcessRequest(6);
		}

		public void GetAttachment(string messageId, string attachmentId)
		{
			if (MailUtils.IsNullOrEmpty(messageId))
				throw new MailException(1301, "Error: The message id cannot be null.");

			if (MailUtils.IsNullOrEmpty(attachmentId))
				throw new MailException(1301, "Error: The attachment id cannot be null.");

			BuildRequestUrl(5, messageId, attachmentId);
			// The decoded attachment ends up in attachmentBuffer and is read through
			// GetAttachmentBytes.
			ProcessRequest(5);
		}

		public void SendHttpRequest(string httpMethod, string url, string postData)
		{
			if (MailUtils.IsNullOrEmpty(httpMethod))
				throw new MailException(1301, "Error: http method cannot be null.");

			if (MailUtils.IsNullOrEmpty(url))
				throw new MailException(1301, "Error: url cannot be null.");

			// The caller's URL is used as given, skipping BuildRequestUrl. The reply is parsed
			// into responseJson for the XPath and XText settings.
			SetUrl(url);
			ProcessRequest(9, httpMethod, postData);
		}

		private void LoadLabels()
		{
			// Appends to the cache without clearing it, so callers only call this when the cache
			// is empty.
			int kind = 20;
			BuildRequestUrl(kind);
			ProcessRequest(kind);
		}

		private void BuildRequestUrl(int kind)
		{
			BuildRequestUrl(kind, "", "");
		}

		private void BuildRequestUrl(int kind, string id)
		{
			BuildRequestUrl(kind, id, "");
		}

		private void BuildRequestUrl(int kind, string id, string extra)
		{
			BuildRequestUrl(kind, id, extra, "");
		}

		/// <summary>
		/// Maps a request kind to its endpoint and sets it on the engine. List kinds also change
		/// state: they may clear messages and set isThreadRequest. This must therefore run before
		/// the ProcessRequest call for the same kind.
		/// </summary>
		private void BuildRequestUrl(int kind, string id, string extra, string threadId)
		{
			string url = "https://gmail.googleapis.com/gmail/v1/users";
			switch (kind)
			{
				case 0:
				case 1:
				case 7:
				{
					// Kind 1 lists drafts. Kinds 0 and 7 list messages, or fetch one thread when a
					// thread id is given.
					if (kind == 1)
						url = url + "/me/drafts";
					else
					{
						if (!MailUtils.IsNullOrEmpty(threadId))
						{
							url = url + "/me/threads/" + threadId;
							this.isThreadRequest = true;
						}
						else
							url = url + "/me/messages";
					}

					string query;
					if (!this.isThreadRequest)
					{
						// For example, page size 100, spam/trash off and query "is:unread" give
						// "maxResults=100&includeSpamTrash=False&q=" followed by the encoded
						// query.
						query = "maxResults=" + this.messagePageSize.ToString();
						query = query + "&includeSpamTrash=" + this.includeSpamTrash.ToString();
						if (!MailUtils.IsNullOrEmpty(extra))
							query = query + "&q=" + UrlEncode(extra, true);
						// No page token means a new listing, so earlier results are dropped. With
						// a token the next page is appended to the existing list.
						if (MailUtils.IsNullOrEmpty(this.pageToken))
						{
							this.messages.Clear();
						}
						else
						{
							query = query + "&pageToken=" + this.pageToken;
						}
					}
					else
					{
						// A thread is fetched whole with a format and no paging, and it always
						// replaces the current list.
						this.messages.Clear();
						query = "format=" + GetFormatString();
					}

					url = url + "?" + query;
					break;
				}

				case 2:
				case 3:
				case 4:
				{
					// Draft ids go to the drafts endpoint, whose reply nests the message;
					// ProcessRequest unwraps it.
					if (id.StartsWith("r", StringComparison.Ordinal))
						url = url + "/me/drafts/" + id;
					else
						url = url + "/me/messages/" + id;

					string query = "format=" + GetFormatString();
					url = url + "?" + query;
					break;
				}

				case 5:
					url = url + "/me/messages/" + id + "/attachments/" + extra;
					break;
				case 6:
				{
					url = url + "/me/messages/" + id;
					string query = "format=RAW";
					url = url + "?" + query;
					break;
				}

				case 8:
					url = url + "/me/profile";
					break;
				case 10:
					url = url + "/me/messages/" + id + "/trash";
					break;
				case 15:
					url = url + "/me/drafts/" + id;
					break;
				case 11:
					url = url + "/me/messages/batchDelete";
					break;
				case 12:
					url = url + "/me/messages/" + id + "/untrash";
					break;
				case 13:
					url = url + "/me/drafts/send";
					break;
				case 14:
					url = url + "/me/drafts";
					break;
				case 16:
					url = url + "/me/messages/send";
					break;
				case 17:
					url = url + "/me/messages/import";
					break;
				case 18:
				case 19:
					url = url + "/me/messages/" + id + "/modify";
					break;
				case 20:
					url = url + "/me/labels";
					break;
			}

			SetUrl(url);
		}

		private string GetFormatString()
		{
			// Values 0 and 1 give FULL, 2 gives METADATA, 3 and 4 give MINIMAL, and anything else
			// falls back to FULL.
			switch (this.responseType)
			{
				case 0:
				case 1:
					return "FULL";
				case 2:
					return "METADATA";
				case 3:
				case 4:
					return "MINIMAL";
				default:
					return "FULL";
			}
		}

		private void ProcessRequest(int kind)
		{
			ProcessRequest(kind, null, null);
		}

		private void ProcessRequest(int kind, object arg)
		{
			ProcessRequest(kind, arg, null);
		}

		private void ProcessRequest(int kind, object arg, object arg2)
		{
			// A token is fetched only when OAuth is enabled, a token can be obtained and none was
			// set through SetAccessToken. The base setter used here leaves the local field empty,
			// so this check runs again on each request.
			if (this.oauthClient.IsEnabled() && this.oauthClient.CanGetToken() && MailUtils.IsNullOrEmpty(this.accessToken))
			{
				this.oauthClient.Refresh(false);
				base.SetAccessToken(this.oauthClient.GetAuthorizationHeader());
			}

			switch (kind)
			{
				case 0:
				case 1:
				case 7:
				{
					Send(1);
					this.ParseResponse();
					// The page token is updated after every list reply; a reply without
					// nextPageToken ends paging by clearing it.
					if (this.responseJson.TryMoveTo("/json/nextPageToken"))
					{
						this.pageToken = this.responseJson.GetText();
					}
					else
					{
						this.pageToken = "";
					}

					if (kind == 1)
					{
						// A reply with no drafts or messages array adds nothing. This break skips
						// the isThreadRequest reset below, which ListItems' finally block then
						// performs.
						if (this.responseJson.HasPath("/json/drafts"))
							this.responseJson.MoveTo("/json/drafts");
						else
							break;
					}
					else
					{
						if (this.responseJson.HasPath("/json/messages"))
							this.responseJson.MoveTo("/json/messages");
						else
							break;
					}

					JsonNode node = this.responseJson.GetCurrent().GetFirstChild();
					while (node != null)
					{
						GmailMessageRecord message;
						if (kind == 1)
						{
							// Draft entries wrap the message, so the message is parsed from the
							// nested node and its id is replaced by the draft id.
							message = ParseMessage(node.GetChild("message"));
							message.SetId(node.GetChild("id").GetText());
						}
						else
							message = ParseMessage(node);

						if (this.isThreadRequest)
						{
							// Thread listings get no follow-up fetch, so parts are parsed here
							// when responseType asks for them.
							if (this.responseType < 2)
							{
								this.parts.Clear();
								JsonNode partsNode = node.GetChild("payload").GetChild("parts");
								if (partsNode != null)
								{
									ParseParts(partsNode);
								}
								else
								{
									ParseSinglePart(node);
								}

								message.SetParts(this.parts);
							}
						}

						this.messages.Add(message);
						// The sibling is taken before the event fires, and each listed entry
						// raises one MessageInfo event.
						node = node.GetNextSibling();
						FireMessageInfo(message.GetId(), message.GetThreadId(), message.GetHistoryId(), message.GetInternalDate(), message.GetSubject(), message.GetLabels(), message.GetFrom(), message.GetSentTo(), message.GetCc(), message.GetBcc(), message.GetSnippet(), message.GetSize());
					}

					this.isThreadRequest = false;
					break;
				}

				case 2:
				case 3:
				case 4:
				{
					GmailMessageRecord message;
					// Except with responseType 4, a MailException with code 151 ends this request
					// quietly and leaves messages unchanged; any other code is rethrown.
					if (this.responseType != 4)
					{
						try
						{
							Send(1);
						}
						catch (MailException ex)
						{
							if (ex.GetCode() == 151)
							{
								break;
							}

							throw ex;
						}
					}
					else
					{
						Send(1);
					}

					this.ParseResponse();
					// Draft replies nest the message under "message"; other replies are the
					// message itself.
					if (arg != null && ((string)arg).StartsWith("r", StringComparison.Ordinal))
						this.responseJson.MoveTo("/json/message");
					else
						this.responseJson.MoveTo("/json");

					message = ParseMessage(this.responseJson.GetCurrent());
					if (arg != null && ((string)arg).StartsWith("r", StringComparison.Ordinal))
						message.SetId((string)arg);
					if (this.responseType < 2)
					{
						this.parts.Clear();
						JsonNode partsNode = this.responseJson.GetCurrent().GetChild("payload").GetChild("parts");
						if (partsNode != null)
						{
							ParseParts(partsNode);
						}
						else
						{
							ParseSinglePart(this.responseJson.GetCurrent());
						}

						message.SetParts(this.parts);
					}

					// During a listing the entry is replaced at its own position. Otherwise any
					// copy with the same id is removed and the fresh one goes to the front: with
					// [A, B, C], fetching C gives [C, A, B].
					if (this.isRefreshingList)
					{
						this.messages.RemoveAt(this.currentListIndex);
						this.messages.Insert(this.currentListIndex, message);
					}
					else
					{
						RemoveMessageById(message.GetId());
						this.messages.Insert(0, message);
					}

					FireMessageInfo(message.GetId(), message.GetThreadId(), message.GetHistoryId(), message.GetInternalDate(), message.GetSubject(), message.GetLabels(), message.GetFrom(), message.GetSentTo(), message.GetCc(), message.GetBcc(), message.GetSnippet(), message.GetSize());
					break;
				}

				case 5:
					Send(1);
					this.ParseResponse();
					this.responseJson.MoveTo("/json");
					// The encoded data is stored in attachmentData, and the buffer holds decoded
					// bytes or the encoded text depending on decodeData.
					this.ParseAttachmentData(this.responseJson.GetCurrent());
					break;
				case 6:
				{
					Send(1);
					this.ParseResponse();
					this.responseJson.MoveTo("/json");
					JsonNode node = this.responseJson.GetCurrent();
					while (node != null)
					{
						// Parsing the raw-format reply fills rawBuffer and rawMessage from its raw
						// field; the message is appended without replacing an existing copy.
						GmailMessageRecord message = ParseMessage(node);
						this.messages.Add(message);
						node = node.GetNextSibling();
						FireMessageInfo(message.GetId(), message.GetThreadId(), message.GetHistoryId(), message.GetInternalDate(), message.GetSubject(), message.GetLabels(), message.GetFrom(), message.GetSentTo(), message.GetCc(), message.GetBcc(), message.GetSnippet(), message.GetSize());
					}

					break;
				}

				case 8:
					Send(1);
					this.ParseResponse();
					if (this.responseJson.TryMoveTo("/json/messagesTotal"))
					{
						// A missing or non-numeric messagesTotal leaves totalMessages at 0.
						this.totalMessages = ParseInt(this.responseJson.GetText());
					}
					else
					{
						this.totalMessages = 0;
					}

					break;
				case 9:
				{
					string httpMethod = (string)arg;
					string postData = (string)arg2;
					// A body is attached only when post data is given, encoded as UTF-8.
					if (!MailUtils.IsNullOrEmpty(postData))
						SetRequestData(MailUtils.EncodeUtf8(postData));
					this.SetVerbOverride(httpMethod);
					Send(2);
					this.ParseResponse();
					break;
				}

				case 10:
					Send(2);
					// The trashed message is also dropped from the local list; a message not in
					// the list is ignored.
					RemoveMessageById((string)arg);
					break;
				case 15:
					Send(6);
					RemoveMessageById((string)arg);
					break;
				case 11:
				{
					string ids = (string)arg;
					// The body is built before sending, so a draft id in the list throws before
					// any request goes out.
					SetRequestData(MailUtils.EncodeUtf8(BuildBatchDeleteJson(ids)));
					Send(2);
					foreach (string id in MailUtils.SplitList(ids, ";", true))
						RemoveMessageById(id);
					break;
				}

				case 12:
					Send(2);
					break;
				case 13:
				{
					// The request document is reset so the body holds only {"id": draftId}.
					this.requestJson.Reset();
					this.requestJson.StartObject();
					this.requestJson.WriteMember("id", (string)arg, JsonDocument.ValueString);
					this.requestJson.EndObject();
					SetRequestData(MailUtils.EncodeUtf8(this.requestJson.GetOutput()));
					Send(2);
					this.ParseResponse();
					this.responseJson.MoveTo("/json");
					this.sentMessageId = ParseMessage(this.responseJson.GetCurrent()).GetId();
					break;
				}

				case 14:
					SetRequestData(MailUtils.EncodeUtf8(BuildMessageJson(true)));
					Send(2);
					this.ParseResponse();
					this.responseJson.MoveTo("/json");
					// The new draft is put at the front of messages without raising a MessageInfo
					// event.
					this.messages.Insert(0, ParseMessage(this.responseJson.GetCurrent()));
					break;
				case 16:
				case 17:
				{
					// Send and import post the same body, {"raw": ...}, and differ only in the URL
					// set earlier.
					SetRequestData(MailUtils.EncodeUtf8(BuildMessageJson(false)));
					Send(2);
					this.ParseResponse();
					this.responseJson.MoveTo("/json");
					this.sentMessageId = ParseMessage(this.responseJson.GetCurrent()).GetId();
					break;
				}

				case 18:
				case 19:
				{
					// The label names are semicolon-separated display names; the same builder
					// fills addLabelIds or removeLabelIds.
					string labelNames = (string)arg2;
					if (kind == 18)
						SetRequestData(MailUtils.EncodeUtf8(BuildModifyLabelsJson(labelNames, true)));
					else
						SetRequestData(MailUtils.EncodeUtf8(BuildModifyLabelsJson(labelNames, false)));
					Send(2);
					break;
				}

				case 20:
					Send(1);
					this.ParseResponse();
					this.responseJson.MoveTo("/json/labels");
					// Each label becomes an id-to-name pair appended to the cache.
					for (JsonNode node = this.responseJson.GetCurrent().GetFirstChild(); node != null; node = node.GetNextSibling())
					{
						this.labels.Add(ParseLabel(node));
					}

					break;
			}
		}

		/// <summary>
		/// Turns one of the API's base64url fields into bytes. The encoder is reset on each call, so
		/// the result must be read before the next call.
		/// </summary>
		internal byte[] DecodeBase64Url(string data)
		{
			this.base64.Reset();
			this.base64.SetOption(false);
			this.base64.SetFormat(Base64Encoder.FormatBase64Url);
			this.base64.SetInput(MailUtils.EncodeUtf8(data));
			this.base64.Decode();
			return this.base64.GetDecoded();
		}

		/// <summary>
		/// Any parse failure, including null or a value out of int range, yields 0 instead of an
		/// exception.
		/// </summary>
		internal static int ParseInt(string value)
		{
			try
			{
				return int.Parse(value);
			}

			catch (Exception)
			{
				return 0;
			}
		}

		private void ParseResponse()
		{
			// The parser is reset first, so each reply replaces the previous tree; the response
			// body is read as UTF-8.
			this.responseJson.Reset();
			this.responseJson.SetBuildTree(true);
			this.responseJson.SetParseOption(3);
			this.responseJson.AddInput(MailUtils.DecodeUtf8(GetResponseBody()));
			this.responseJson.ParseInput();
		}

		/// <summary>
		/// Reads the partId, filename, mimeType and body fields of one part. Unknown fields are
		/// ignored, so field order in the reply does not matter.
		/// </summary>
		private GmailPartRecord ParsePart(JsonNode partNode)
		{
			GmailPartRecord part = new GmailPartRecord();
			for (JsonNode child = partNode.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				string name = child.GetName();
				if (name.Equals("partId"))
				{
					part.SetPartId(child.GetText());
				}
				else if (name.Equals("filename"))
				{
					part.SetFileName(child.GetText());
				}
				else if (name.Equals("body"))
				{
					// The body's size field is read unconditionally, even for parts that carry
					// neither data nor an attachment id.
					part.SetSize(ParseInt(child.GetChild("size").GetText()));
					if (child.GetChild("attachmentId") != null)
					{
						string attachmentId = child.GetChild("attachmentId").GetText();
						part.SetAttachmentId(attachmentId);
						// With responseType 0 the attachment is downloaded right away with a
						// nested request for currentMessageId. That request replaces the engine
						// URL and responseJson contents, and the part gets the attachment's text.
						if (this.responseType == 0)
						{
							BuildRequestUrl(5, this.currentMessageId, attachmentId);
							ProcessRequest(5);
							part.SetData(this.decodeData ? MailUtils.DecodeUtf8(DecodeBase64Url(this.attachmentData)) : this.attachmentData);
						}
					}
					else if (child.GetChild("data") != null)
					{
						string data = child.GetChild("data").GetText();
						if (this.decodeData)
						{
							part.SetData(MailUtils.DecodeUtf8(DecodeBase64Url(data)));
						}
						else
						{
							part.SetData(data);
						}
					}
				}
				else if (name.Equals("mimeType"))
				{
					part.SetContentType(child.GetText());
				}
			}

			return part;
		}

		private GmailMessageRecord ParseMessage(JsonNode messageNode)
		{
			GmailMessageRecord message = new GmailMessageRecord();
			// The raw buffer is cleared for every parsed message, so it only ever holds the raw
			// content of the last one.
			this.rawBuffer.Clear();
			for (JsonNode child = messageNode.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				string name = child.GetName();
				if (name.Equals("id"))
				{
					// Recorded so that ParsePart, which runs after this, can build attachment URLs
					// for this message.
					this.currentMessageId = child.GetText();
					message.SetId(this.currentMessageId);
				}
				else if (name.Equals("threadId"))
				{
					message.SetThreadId(child.GetText());
				}
				else if (name.Equals("historyId"))
				{
					message.SetHistoryId(child.GetText());
				}
				else if (name.Equals("internalDate"))
				{
					message.SetInternalDate(child.GetText());
				}
				else if (name.Equals("snippet"))
				{
					message.SetSnippet(child.GetText());
				}
				else if (name.Equals("sizeEstimate"))
				{
					message.SetSize(ParseInt(child.GetText()));
				}
				else if (name.Equals("labelIds"))
				{
					ItemList labelNodes = child.GetChildren();
					StringBuilder labelText = new StringBuilder();
					// Label ids are joined with commas, with no trailing comma. If the cache maps
					// id "B" to "Work" and has no entry for "A", the ids A and B give "A,Work"
					// when resolution is on.
					for (int index = 0; index < child.GetChildCount(); index++)
					{
						if (this.resolveLabelNames)
						{
							string labelName = ((JsonNode)labelNodes[index]).GetText();
							for (int labelIndex = 0; labelIndex < this.labels.Count; labelIndex++)
							{
								if (MailUtils.EqualsIgnoreCase(labelName, ((NameValueRecord)this.labels[labelIndex]).GetName()))
								{
									labelName = ((NameValueRecord)this.labels[labelIndex]).GetValue();
									break;
								}
							}

							labelText.Append(labelName);
						}
						else
						{
							labelText.Append(((JsonNode)labelNodes[index]).GetText());
						}

						if (index != child.GetChildCount() - 1) labelText.Append(",");
					}

					message.SetLabels(labelText.ToString());
				}
				else if (name.Equals("payload") && this.responseType < 3)
				{
					this.headers.Clear();
					for (int index = 0; index < child.GetChild("headers").GetChildCount(); index++)
					{
						ItemList headerPair = child.GetChild("headers").GetChild(index).GetChildren();
						// Name and value are taken by position, so each header object must list
						// its name before its value.
						string headerName = ((JsonNode)headerPair[0]).GetText();
						string headerValue = ((JsonNode)headerPair[1]).GetText();
						// Delivered-To and To both fill the recipient field, and whichever comes
						// later in the header list wins.
						if (headerName.Equals("Delivered-To") || headerName.Equals("To"))
							message.SetSentTo(headerValue);
						else if (headerName.Equals("From"))
							message.SetFrom(headerValue);
						else if (headerName.Equals("Subject"))
							message.SetSubject(headerValue);
						else if (headerName.Equals("Cc"))
							message.SetCc(headerValue);
						else if (headerName.Equals("Bcc"))
							message.SetBcc(headerValue);
						// Headers and labels are name/value pairs: the name or id, and the value or
						// display name.
						NameValueRecord header = new NameValueRecord();
						header.SetName(headerName);
						header.SetValue(headerValue);
						this.headers.Add(header);
						// One MessageHeader event fires per header, during parsing and before the
						// message's MessageInfo event.
						FireMessageHeader(headerName, headerValue);
					}

					message.SetHeaders(this.headers);
				}
				else if (name.Equals("raw"))
				{
					this.rawData = child.GetText();
					// The raw field is base64url text. It is decoded to bytes for GetRawBytes and
					// also kept as text in rawMessage.
					this.rawBuffer.Append(DecodeBase64Url(this.rawData));
					this.rawMessage = this.rawBuffer.ToRawText();
				}
			}

			return message;
		}

		private NameValueRecord ParseLabel(JsonNode labelNode)
		{
			NameValueRecord label = new NameValueRecord();
			for (JsonNode child = labelNode.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				string name = child.GetName();
				// The label id becomes the name and the display name becomes the value, the
				// pairing that ParseMessage and BuildModifyLabelsJson look up.
				if (name.Equals("id"))
					label.SetName(child.GetText());
				else if (name.Equals("name"))
					label.SetValue(child.GetText());
			}

			return label;
		}

		private void ParseAttachmentData(JsonNode attachmentNode)
		{
			JsonNode child = attachmentNode.GetFirstChild();
			this.attachmentBuffer.Clear();
			this.attachmentData = "";
			while (child != null)
			{
				string name = child.GetName();
				if (name.Equals("data"))
				{
					// If several data fields appear, the last one wins.
					this.attachmentData = child.GetText();
				}
				child = child.GetNextSibling();
			}

			// An empty or missing data field leaves the buffer empty; otherwise it gets decoded
			// bytes or the encoded text, depending on decodeData.
			if (this.attachmentData.Length > 0)
			{
				if (this.decodeData)
					this.attachmentBuffer.Append(DecodeBase64Url(this.attachmentData));
				else
					this.attachmentBuffer.AppendRawText(this.attachmentData);
			}
		}

		private void ParseParts(JsonNode partsNode)
		{
			// Walks the tree depth-first, with each part added and reported before its own
			// sub-parts. A nested multipart therefore appears in parts as a flat list.
			for (int index = 0; index < partsNode.GetChildCount(); index++)
			{
				JsonNode partNode = partsNode.GetChild(index);
				GmailPartRecord part = ParsePart(partNode);
				this.parts.Add(part);
				FireMessagePart(part.GetPartId(), part.GetAttachmentId(), part.GetFileName(), part.GetContentType(), part.GetSize(), part.GetData());
				JsonNode subParts = partNode.GetChild("parts");
				if (subParts != null && subParts.GetChildCount() > 0)
					ParseParts(subParts);
			}
		}

		/// <summary>
		/// Handles a message whose payload has no parts array, treating the payload itself as the
		/// only part. Unlike ParseParts, it raises no MessagePart event.
		/// </summary>
		private void ParseSinglePart(JsonNode messageNode)
		{
			GmailPartRecord part = new GmailPartRecord();
			JsonNode payload = messageNode.GetChild("payload");
			part.SetFileName(payload.GetChild("filename").GetText());
			part.SetContentType(payload.GetChild("mimeType").GetText());
			part.SetPartId(payload.GetChild("partId").GetText());
			payload = payload.GetChild("body");
			part.SetSize(ParseInt(payload.GetChild("size").GetText()));
			if (payload.GetChild("data") != null)
			{
				string data = payload.GetChild("data").GetText();
				if (this.decodeData)
				{
					part.SetData(MailUtils.DecodeUtf8(DecodeBase64Url(data)));
				}
				else
				{
					part.SetData(data);
				}
			}

			this.parts.Add(part);
		}

		/// <summary>
		/// Builds the JSON body for sending, importing or drafting. The MIMEMessage text is used as
		/// is when set; otherwise headers and a MIME body are assembled from the fields. Either way
		/// the result is base64url-encoded into "raw".
		/// </summary>
		private string BuildMessageJson(bool asDraft)
		{
			this.requestJson.Reset();
			BinaryBuffer buffer = new BinaryBuffer();
			if (this.mimeMessage.Length > 0)
			{
				buffer.AppendRawText(this.mimeMessage);
			}
			else
			{
				StringBuilder headerText = new StringBuilder();
				// Each header line ends with "\n", and only non-empty fields produce a line.
				if (!MailUtils.IsNullOrEmpty(this.subject))
				{
					headerText.Append("Subject: ").Append(this.subject).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.from))
				{
					headerText.Append("From: ").Append(this.from).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.to))
				{
					headerText.Append("To: ").Append(this.to).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.cc))
				{
					headerText.Append("Cc: ").Append(this.cc).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.bcc))
				{
					headerText.Append("Bcc: ").Append(this.bcc).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.replyTo))
				{
					headerText.Append("Reply-To: ").Append(this.replyTo).Append("\n");
				}

				if (!MailUtils.IsNullOrEmpty(this.customHeaders))
				{
					// For example, "X-A:1,X-B:2" adds the lines "X-A: 1" and "X-B: 2". An entry
					// that does not split into exactly two pieces is skipped.
					string[] headerEntries = MailUtils.SplitList(this.customHeaders, ",", true);
					for (int index = 0; index < headerEntries.Length; index++)
					{
						string[] pair = MailUtils.SplitList(headerEntries[index], ":", true);
						if (pair.Length != 2)
							continue;

						headerText.Append(pair[0]).Append(": ").Append(pair[1]).Append("\n");
					}
				}

				this.mimeBuilder.Reset();
				// The first part is the body: HTML when bodyType is "html" in any case, plain text
				// otherwise, encoded as quoted-printable from UTF-8.
				this.mimeBuilder.GetParts().Add(new MimePart());
				if (MailUtils.EqualsIgnoreCase(this.bodyType, "html"))
				{
					((MimePart)this.mimeBuilder.GetParts()[0]).SetContentType("text/html");
				}
				else
				{
					((MimePart)this.mimeBuilder.GetParts()[0]).SetContentType("text/plain");
				}

				((MimePart)this.mimeBuilder.GetParts()[0]).SetEncoding(MimePart.EncodingQuotedPrintable);
				((MimePart)this.mimeBuilder.GetParts()[0]).SetData(MailUtils.EncodeUtf8(this.body));
				string[] attachmentFiles = MailUtils.SplitList(this.attachments, ";", true);
				for (int index = 0; index < attachmentFiles.Length; index++)
				{
					MimePart attachmentPart = new MimePart(attachmentFiles[index]);
					// A non-empty content id is wrapped in angle brackets, so "img1" becomes
					// "<img1>".
					if (attachmentPart.GetContentId().Length > 0)
					{
						attachmentPart.SetContentId("<" + attachmentPart.GetContentId() + ">");
					}

					this.mimeBuilder.GetParts().Add(attachmentPart);
				}

				this.mimeBuilder.Encode();
				// The builder's MIME headers follow the hand-written ones, and a blank line
				// separates headers from body.
				headerText.Append(this.mimeBuilder.GetHeaders()).Append("\r\n\r\n");
				buffer.Append(MailUtils.EncodeUtf8(headerText.ToString()));
				buffer.Append(this.mimeBuilder.GetBody());
			}

			this.requestJson.StartObject();
			AddJsonField(this.requestJson, "raw", MailUtils.Base64UrlEncode(buffer.ToArray()));
			this.requestJson.EndObject();
			// Drafts nest the message object, giving {"message": {"raw": ...}}; sends and imports
			// post {"raw": ...} directly.
			if (asDraft)
			{
				return "{ \"message\": " + this.requestJson.GetOutput() + " }";
			}
			else
			{
				return this.requestJson.GetOutput();
			}
		}

		/// <summary>
		/// Builds {"ids": [...]} from a semicolon-separated list, so "a;b" becomes the ids "a" and
		/// "b". It throws on the first draft id before any request is made.
		/// </summary>
		private string BuildBatchDeleteJson(string messageIds)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{\n\"");
			builder.Append("ids");
			builder.Append("\": [\n");
			string[] ids = MailUtils.SplitList(messageIds, ";", true);
			for (int index = 0; index < ids.Length; index++)
			{
				if (ids[index].StartsWith("r", StringComparison.Ordinal))
					throw new MailException(1301, "Error: Batch delete operations is not supported in drafts. Use DeleteDraft method instead.");

				builder.Append("\"").Append(ids[index]).Append("\"");
				if (index < ids.Length - 1)
					builder.Append(",\n");
			}

			builder.Append("\n]\n}");
			return builder.ToString();
		}

		/// <summary>
		/// Maps each semicolon-separated display name to its label id, ignoring case, and emits the
		/// ids in order. For example, "work" with a cached pair Label_1/Work gives "Label_1"; any
		/// unknown name aborts the whole request.
		/// </summary>
		private string BuildModifyLabelsJson(string labelNames, bool add)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{\n\"");
			if (add)
				builder.Append("addLabelIds");
			else
				builder.Append("removeLabelIds");
			builder.Append("\": [\n");
			string[] names = MailUtils.SplitList(labelNames, ";", true);
			for (int index = 0; index < names.Length; index++)
			{
				bool found = false;
				for (int labelIndex = 0; labelIndex < this.labels.Count; labelIndex++)
				{
					string labelName = ((NameValueRecord)this.labels[labelIndex]).GetValue();
					if (MailUtils.EqualsIgnoreCase(labelName, names[index]))
					{
						builder.Append("\"").Append(((NameValueRecord)this.labels[labelIndex]).GetName()).Append("\"");
						found = true;
						break;
					}
				}

				if (!found)
					throw new MailException(1301, "Error: The label '" + names[index] + "' does not exist.");

				if (index < names.Length - 1)
					builder.Append(",\n");
			}

			builder.Append("\n]\n}");
			return builder.ToString();
		}

		private void AddJsonField(JsonDocument document, string name, string value)
		{
			AddJsonField(document, name, value, JsonDocument.ValueString);
		}

		private void AddJsonField(JsonDocument document, string name, string value, int valueType)
		{
			// Empty values are left out, so a member is written only when it has content.
			if (!MailUtils.IsNullOrEmpty(value))
			{
				document.WriteMember(name, value, valueType);
			}
		}

		private void RemoveMessageById(string messageId)
		{
			// Removes only the first message with a matching id; an id not in the list changes
			// nothing.
			for (int index = 0; index < this.messages.Count; index++)
			{
				GmailMessageRecord message = (GmailMessageRecord)this.messages[index];
				if (message.GetId().Equals(messageId))
				{
					this.messages.Remove(message);
					return;
				}
			}
		}

		/// <summary>
		/// Each event is forwarded to the host when one was found in the constructor; without a
		/// host it is dropped.
		/// </summary>
		public override void FireLog(int level, string message, string logType)
		{
			if (this.host != null)
			{
				this.host.FireLog(level, message, logType);
			}
		}

		public override void FireError(int code, string description)
		{
			if (this.host != null)
			{
				this.host.FireError(code, description);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (this.host != null)
			{
				this.host.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public void FireMessageInfo(string id, string threadId, string historyId, string internalDate, string subject, string labels, string from, string sentTo, string cc, string bcc, string snippet, int size)
		{
			if (this.host != null)
			{
				this.host.FireMessageInfo(id, threadId, historyId, internalDate, subject, labels, from, sentTo, cc, bcc, snippet, size);
			}
		}

		public void FireMessageHeader(string field, string value)
		{
			if (this.host != null)
			{
				this.host.FireMessageHeader(field, value);
			}
		}

		public void FireMessagePart(string id, string attachmentId, string filename, string contentType, int size, string data)
		{
			if (this.host != null)
			{
				this.host.FireMessagePart(id, attachmentId, filename, contentType, size, data);
			}
		}

		public override void FireSSLStatus(string message)
		{
			// The base engine handles the SSL event first, then the host is told, so both see the
			// same accept array for server authentication.
			base.FireSSLStatus(message);
			if (this.host != null)
			{
				this.host.FireSSLStatus(message);
			}
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			base.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			if (this.host != null)
			{
				this.host.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
	}

#pragma warning restore
}
