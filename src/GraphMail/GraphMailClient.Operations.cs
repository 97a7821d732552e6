using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GraphMail
{
	/// <summary>
	/// The operations of the engine: the launchers of the state machines, the operations written
	/// as MailGraphClient does them, the parsers of the responses, and the event forwarders. The
	/// request codes are those of BuildRequestUrl and ExecuteRequestAsync.
	/// </summary>
	internal sealed partial class GraphMailClient
	{

		private Task ExecuteRequestAsync(int request)
		{
			return ExecuteRequestAsync(request, null, null);
		}

		private Task ExecuteRequestAsync(int request, object argument)
		{
			return ExecuteRequestAsync(request, argument, null);
		}

		/// <summary>
		/// Uploads an attachment larger than AttachmentSimpleUploadLimit through an upload session.
		/// </summary>
		private Task UploadLargeAttachmentAsync(string messageId, Attachment attachment)
		{
			BuildRequestUrl(39, messageId);
			return ExecuteRequestAsync(39, attachment);
		}

		private Task<string> BaseGetPropertyAsync(RequestContext query)
		{
			return base.GetPropertyAsync(query);
		}

		/// <summary>
		/// The message JSON built from the Message* properties and MessageAttachments.
		/// </summary>
		private Task<string> BuildMessageJsonAsync()
		{
			return BuildMessageJsonAsync(false, false);
		}

		private Task<string> BuildMessageJsonAsync(bool omitBody)
		{
			return BuildMessageJsonAsync(omitBody, false);
		}

		private Task<string> BuildMessageJsonAsync(bool omitBody, bool omitToRecipients)
		{
			ErrorStateMachine machine = new ErrorStateMachine();
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.OmitBody = omitBody;
			machine.OmitToRecipients = omitToRecipients;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		protected internal override Task<string> GetPropertyAsync(RequestContext query)
		{
			GetSettingStateMachine machine = new GetSettingStateMachine();
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.Query = query;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Authorize()
		{
			RefreshTokenStateMachine machine = new RefreshTokenStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Lists the messages of the mailbox (request 0) or of one folder (request 1).
		/// </summary>
		public Task ListMessages(string folderId, string filter)
		{
			ForwardStateMachine machine = new ForwardStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.FolderId = folderId;
			machine.Filter = filter;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task FetchMessage(string messageId)
		{
			MarkReadStateMachine machine = new MarkReadStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task FetchMessageRaw(string messageId)
		{
			CopyMessageStateMachine2 machine = new CopyMessageStateMachine2();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Sends the changed fields of a fetched message (request 8, PATCH).
		/// </summary>
		public Task Update(string messageId)
		{
			CreateReplyStateMachine machine = new CreateReplyStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Delete(string messageId)
		{
			CopyMessageStateMachine machine = new CopyMessageStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Copy(string messageId, string destinationId)
		{
			CopyItemStateMachine machine = new CopyItemStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.DestinationId = destinationId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task MoveMessage(string messageId, string destinationId)
		{
			ForwardMessageStateMachine machine = new ForwardMessageStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.DestinationId = destinationId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task SendMail(bool saveToSentItems)
		{
			ListFoldersStateMachine machine = new ListFoldersStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SaveToSentItems = saveToSentItems;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Forward(string messageId, string comment, string toRecipients)
		{
			CreateDraftStateMachine machine = new CreateDraftStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.Comment = comment;
			machine.ToRecipients = toRecipients;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Reply(string messageId, string comment)
		{
			DeleteMessageStateMachine machine = new DeleteMessageStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.Comment = comment;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task ReplyAll(string messageId, string comment)
		{
			MarkReadStateMachine2 machine = new MarkReadStateMachine2();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.Comment = comment;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Mode 0 makes a new blank draft and needs no message id. Modes 3, 1 and 2 make a forward,
		/// a reply and a reply-all draft of the given message.
		/// </summary>
		public async Task CreateDraft(int mode, string messageId)
		{
			int request = 0;
			if (mode == 0)
			{
				request = 3;
			}
			else
			{
				if (StringHelper.IsNullOrEmpty(messageId)) throw new CloudMailException2(1301, "Error: The message id cannot be null.");
				if (mode == 3)
				{
					request = 4;
				}
				else if (mode == 1)
				{
					request = 5;
				}
				else if (mode == 2)
				{
					request = 6;
				}
			}
			BuildRequestUrl(request, messageId);
			await ExecuteRequestAsync(request);
		}

		public async Task SendDraft(string messageId)
		{
			if (StringHelper.IsNullOrEmpty(messageId)) throw new CloudMailException2(1301, "Error: The message id cannot be null.");
			BuildRequestUrl(12, messageId);
			await ExecuteRequestAsync(12);
		}

		public async Task RenameFolder(string folderId, string newName)
		{
			if (StringHelper.IsNullOrEmpty(folderId)) throw new CloudMailException2(1301, "Error: The folder id cannot be null.");
			if (StringHelper.IsNullOrEmpty(newName)) throw new CloudMailException2(1301, "Error: The new folder name cannot be null.");
			BuildRequestUrl(28, folderId);
			await ExecuteRequestAsync(28, newName);
		}

		public async Task Search(string searchKey)
		{
			if (StringHelper.IsNullOrEmpty(searchKey)) throw new CloudMailException2(1301, "Error: The search key cannot be null.");
			BuildRequestUrl(36, "", searchKey, select);
			await ExecuteRequestAsync(36);
		}

		/// <summary>
		/// A URL that does not start with "http" is taken as relative to the base URL and joined to
		/// it with one slash.
		/// </summary>
		public async Task SendCustomRequest(string httpMethod, string url, string body)
		{
			if (StringHelper.IsNullOrEmpty(httpMethod)) throw new CloudMailException2(1301, "Error: http method cannot be null.");
			if (StringHelper.IsNullOrEmpty(url)) throw new CloudMailException2(1301, "Error: url cannot be null.");
			string requestUrl = url;
			if (!url.StartsWith(protocol.ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
			{
				requestUrl = baseUrl.Length > 0 ? baseUrl : "https://graph.microsoft.com/v1.0";
				requestUrl += url[0] == '/' ? url : "/" + url;
			}
			SetUrl(requestUrl);
			await ExecuteRequestAsync(37, httpMethod, body ?? "");
		}

		public async Task SetAttachmentInStream(int index, AttachmentStream2 stream)
		{
			if (!(outgoingAttachments.Count > index)) throw new CloudMailException2(1301, "Error: Bad Message Attachments size.");
			((MailAttachment2)outgoingAttachments[index]).z(stream);
		}

		/// <summary>
		/// Clears the request state and the cached lists and sets up the OAuth endpoints again.
		/// Page sizes, BaseURL, UserId, the upload limits and Select are kept.
		/// </summary>
		public override void Reset()
		{
			deliveryReceiptRequested = false;
			readReceiptRequested = false;
			authorization = "";
			messagesNextLink = "";
			foldersNextLink = "";
			deltaLink = "";
			deltaNextLink = "";
			bccRecipients = "";
			bodyContent = "";
			bodyContentType = "";
			ccRecipients = "";
			fromAddress = "";
			importance = "";
			internetMessageHeaders = "";
			replyToRecipients = "";
			subject = "";
			toRecipients = "";
			preferHeader = "";
			mimeContent = "";
			mimeMessage = "";
			messageContent = new BufferWriter();
			outgoingAttachments.Clear();
			attachments.Clear();
			categories.Clear();
			folders.Clear();
			messages.Clear();
			requestJson.v();
			responseJson.v();
			queryParamNames.Clear();
			queryParamValues.Clear();
			oauthClient.k("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
			base.ResetHttpState();
		}

		private AttachmentLoader ParseMessage(FolderInfo node)
		{
			AttachmentLoader message = new AttachmentLoader();
			// The raw JSON is kept so item attachments can reuse the message body later.
			message.Tq(StringHelper.SubstringBetween(responseJson.O(), node.ibm, node.s));
			FolderInfo child = node.r();
			while (child != null)
			{
				if (child.G() == 5)
				{
					child = child.y();
					continue;
				}
				string key = child.d();
				if (key.Equals("id")) message.iu(child.Wq());
				else if (key.Equals("createdDateTime")) message.iq(child.Wq());
				else if (key.Equals("lastModifiedDateTime")) message.TS(child.Wq());
				else if (key.Equals("changeKey")) message.@in(child.Wq());
				else if (key.Equals("categories"))
				{
					string categoryNames = "";
					for (FolderInfo category = child.r(); category != null; category = category.y())
					{
						if (categoryNames.Length > 0) categoryNames += ",";
						categoryNames += category.Wq();
					}
					message.d(categoryNames);
				}
				else if (key.Equals("receivedDateTime")) message.TT(child.Wq());
				else if (key.Equals("sentDateTime")) message.TO(child.Wq());
				else if (key.Equals("hasAttachments")) message.f(bool.Parse(child.Wq()));
				else if (key.Equals("internetMessageId")) message.id(child.Wq());
				else if (key.Equals("subject")) message.Tf(child.Wq());
				else if (key.Equals("bodyPreview")) message.X(child.Wq());
				else if (key.Equals("importance")) message.ie(child.Wq());
				else if (key.Equals("parentFolderId")) message.Ti(child.Wq());
				else if (key.Equals("conversationId")) message.iO(child.Wq());
				else if (key.Equals("conversationIndex")) message.@if(child.Wq());
				else if (key.Equals("isDeliveryReceiptRequested"))
				{
					// A value that cannot be parsed becomes false here, as in the sync engine.
					try
					{
						message.q(bool.Parse(child.Wq()));
					}
					catch (Exception)
					{
						message.q(false);
					}
				}
				else if (key.Equals("isReadReceiptRequested")) message.M(bool.Parse(child.Wq()));
				else if (key.Equals("isRead")) message.y(bool.Parse(child.Wq()));
				else if (key.Equals("isDraft")) message.n(bool.Parse(child.Wq()));
				else if (key.Equals("webLink")) message.Ta(child.Wq());
				else if (key.Equals("inferenceClassification")) message.ic(child.Wq());
				else if (key.Equals("body"))
				{
					for (FolderInfo part = child.r(); part != null; part = part.y())
					{
						if (part.d().Equals("content")) message.e(part.Wq());
						else if (part.d().Equals("contentType")) message.c(part.Wq());
					}
				}
				else if (key.Equals("sender")) message.Tk(FormatRecipient(child));
				else if (key.Equals("from")) message.iM(FormatRecipient(child));
				else if (key.Equals("toRecipients")) message.Th(FormatRecipients(child));
				else if (key.Equals("ccRecipients")) message.ik(FormatRecipients(child));
				else if (key.Equals("bccRecipients")) message.u(FormatRecipients(child));
				else if (key.Equals("replyTo")) message.Tl(FormatRecipients(child));
				else if (key.Equals("flag"))
				{
					for (FolderInfo flag = child.r(); flag != null; flag = flag.y())
					{
						if (flag.d().Equals("flagStatus")) message.iy(flag.Wq());
					}
				}
				else if (key.Equals("internetMessageHeaders"))
				{
					// Headers are joined as "name:value" lines separated by CRLF.
					string headers = "";
					for (FolderInfo header = child.r(); header != null; header = header.y())
					{
						for (FolderInfo field = header.r(); field != null; field = field.y())
						{
							if (field.d().Equals("name"))
							{
								if (headers.Length > 0) headers += "\r\n";
								headers = headers + field.Wq() + ":";
							}
							else if (field.d().Equals("value"))
							{
								headers += field.Wq();
							}
						}
					}
					message.iX(headers);
				}
				child = child.y();
			}
			message.y();
			return message;
		}

		private Attachment ParseAttachment(FolderInfo node)
		{
			Attachment attachment = new Attachment();
			// The raw JSON is kept for the AttachmentJSON setting.
			attachment.ss(StringHelper.SubstringBetween(responseJson.O(), node.ibm, node.s));
			for (FolderInfo child = node.r(); child != null; child = child.y())
			{
				if (child.G() == 5) continue;
				string key = child.d();
				if (key.Equals("id")) attachment.d(child.Wq());
				else if (key.Equals("name")) attachment.L(child.Wq());
				else if (key.Equals("lastModifiedDateTime")) attachment.t(child.Wq());
				else if (key.Equals("isInline")) attachment.j(bool.Parse(child.Wq()));
				else if (key.Equals("size")) attachment.u(int.Parse(child.Wq()));
				else if (key.Equals("contentType")) attachment.X(child.Wq());
				else if (key.Equals("contentId")) attachment.b(child.Wq());
				else if (key.Equals("contentLocation")) attachment.M(child.Wq());
				else if (key.Equals("contentBytes")) attachment.q(Convert.FromBase64String(child.Wq()));
				else if (key.Equals("@odata.type")) attachment.A(child.Wq());
				else if (key.Equals("item")) attachment.sP(ParseMessage(child));
			}
			return attachment;
		}

		private GraphCategory ParseCategory(FolderInfo node)
		{
			GraphCategory category = new GraphCategory();
			for (FolderInfo child = node.r(); child != null; child = child.y())
			{
				if (child.G() == 5) continue;
				string key = child.d();
				if (key.Equals("id")) category.u(child.Wq());
				else if (key.Equals("displayName")) category.j(child.Wq());
				else if (key.Equals("color")) category.s(child.Wq());
			}
			return category;
		}

		private GraphFolder ParseFolder(FolderInfo node)
		{
			GraphFolder folder = new GraphFolder();
			for (FolderInfo child = node.r(); child != null; child = child.y())
			{
				if (child.G() == 5) continue;
				string key = child.d();
				if (key.Equals("id")) folder.gZ(child.Wq());
				else if (key.Equals("displayName")) folder.gl(child.Wq());
				else if (key.Equals("parentFolderId")) folder.PU(child.Wq());
				else if (key.Equals("childFolderCount")) folder.gN(int.Parse(child.Wq()));
				else if (key.Equals("unreadItemCount")) folder.gJ(int.Parse(child.Wq()));
				else if (key.Equals("totalItemCount")) folder.gS(int.Parse(child.Wq()));
			}
			return folder;
		}

		private void RemoveMessage(string messageId)
		{
			for (int i = 0; i < messages.Count; i++)
			{
				if (((MailMessage)messages[i]).au().Equals(messageId))
				{
					messages.RemoveAt(i);
					break;
				}
			}
		}

		private void RemoveCategory(string categoryId)
		{
			for (int i = 0; i < categories.Count; i++)
			{
				if (((MailCategory)categories[i]).u().Equals(categoryId))
				{
					categories.RemoveAt(i);
					break;
				}
			}
		}

		private void RemoveFolder(string folderId)
		{
			for (int i = 0; i < folders.Count; i++)
			{
				if (((MailFolder)folders[i]).y().Equals(folderId))
				{
					folders.RemoveAt(i);
					break;
				}
			}
		}

		private void RemoveAttachment(string attachmentId)
		{
			for (int i = 0; i < attachments.Count; i++)
			{
				if (((MailAttachment2)attachments[i]).c().Equals(attachmentId))
				{
					attachments.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Only fields the message reports as changed go into the update; a cleared field is sent
		/// empty.
		/// </summary>
		private async Task WriteChangedStringAsync(ContactStore store, AttachmentLoader message, string name, string value)
		{
			if (message.O(name)) await WriteValueAsync(store, name, value, 2, true);
		}

		private async Task WriteChangedRawAsync(ContactStore store, AttachmentLoader message, string name, string value, int valueType)
		{
			if (message.O(name)) await WriteValueAsync(store, name, value, valueType, true);
		}

		private async Task WriteChangedAddressListAsync(ContactStore store, AttachmentLoader message, string name, string value)
		{
			if (message.O(name)) await WriteAddressPropertyAsync(store, name, value, true, true);
		}

		private async Task WriteChangedAddressesAsync(ContactStore store, AttachmentLoader message, string name, string value, bool asArray)
		{
			if (message.O(name)) await WriteAddressPropertyAsync(store, name, value, true, asArray);
		}

		/// <summary>
		/// Events go to the owner only when it is an IMailClient; otherwise they are dropped.
		/// </summary>
		public override void FireLog(int level, string message, string logType)
		{
			if (host != null) host.FireLog(level, message, logType);
		}

		public override void FireError(int code, string description)
		{
			if (host != null) host.FireError(code, description);
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (host != null) host.FireTransfer(direction, bytesTransferred, percentDone, text);
		}

		public override void FireSSLStatus(string message)
		{
			if (host != null) host.FireSSLStatus(message);
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (host != null) host.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public void FireMessageList(string id, string subject, string sender, string receivedDateTime, string sentDateTime, bool hasAttachments, string contentType, string content, string preview)
		{
			if (host != null) host.FireMessageList(id, subject, sender, receivedDateTime, sentDateTime, hasAttachments, contentType, content, preview);
		}

		public void FireAttachmentList(string id, string name, string contentType, string contentLocation, byte[] contentBytes, string contentId, string lastModifiedDateTime, bool isInline, int size)
		{
			if (host != null) host.FireAttachmentList(id, name, contentType, contentLocation, contentBytes, contentId, lastModifiedDateTime, isInline, size);
		}

		public void FireCategoryList(string id, string displayName, string color)
		{
			if (host != null) host.FireCategoryList(id, displayName, color);
		}

		public void FireFolderList(string id, string displayName, string parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount)
		{
			if (host != null) host.FireFolderList(id, displayName, parentFolderId, childFolderCount, unreadItemCount, totalItemCount);
		}

		private sealed partial class GetSettingStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public GraphMailClient Owner;
			public RequestContext Query;
			private TaskAwaiter<string> pendingAwaiter;
			private string awaitedValue;
			private string oauthResult;
			private string logLevelResult;
			private string fallbackResult;
			private string attachmentJson;
			private string requestPath;
			private int nameIndex;
			private int valueIndex;
			private int childIndex;
			private int childTextIndex;
			private int itemIndex;
			private int attachmentIndex;
			private Attachment currentAttachment;
		}

		/// <summary>
		/// Builds the message JSON: OmitBody leaves out the body, OmitToRecipients the toRecipients.
		/// </summary>
		private sealed partial class ErrorStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public GraphMailClient Owner;
			public bool OmitBody;
			public bool OmitToRecipients;
			private TaskAwaiter PendingAwaiter;
			private int AttachmentIndex;
			private Attachment CurrentAttachment;
			private AttachmentStream2 ContentStream;
			private SessionContext Uploader;
			private string ContentBase64;
			private FallbackHandler FileReader;
			private IOException IoError;
		}
	}
}
