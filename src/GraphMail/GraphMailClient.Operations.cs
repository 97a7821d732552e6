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

		private Task<string> BaseGetPropertyAsync(AsyncConfigQuery query)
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
			BuildMessageJsonStateMachine machine = new BuildMessageJsonStateMachine();
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.OmitBody = omitBody;
			machine.OmitToRecipients = omitToRecipients;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		protected internal override Task<string> GetPropertyAsync(AsyncConfigQuery query)
		{
			GetPropertyStateMachine machine = new GetPropertyStateMachine();
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.Query = query;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Authorize()
		{
			AuthorizeStateMachine machine = new AuthorizeStateMachine();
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
			ListMessagesStateMachine machine = new ListMessagesStateMachine();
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
			FetchMessageStateMachine machine = new FetchMessageStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task FetchMessageRaw(string messageId)
		{
			FetchMessageRawStateMachine machine = new FetchMessageRawStateMachine();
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
			UpdateStateMachine machine = new UpdateStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Delete(string messageId)
		{
			DeleteStateMachine machine = new DeleteStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.MessageId = messageId;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Copy(string messageId, string destinationId)
		{
			CopyStateMachine machine = new CopyStateMachine();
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
			MoveMessageStateMachine machine = new MoveMessageStateMachine();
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
			SendMailStateMachine machine = new SendMailStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.SaveToSentItems = saveToSentItems;
			machine.State = -1;
			machine.Builder.Start(ref machine);
			return machine.Builder.Task;
		}

		public Task Forward(string messageId, string comment, string toRecipients)
		{
			ForwardMessageStateMachine machine = new ForwardMessageStateMachine();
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
			ReplyStateMachine machine = new ReplyStateMachine();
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
			ReplyAllStateMachine machine = new ReplyAllStateMachine();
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
				if (MailUtils.IsNullOrEmpty(messageId)) throw new AsyncMailException(1301, "Error: The message id cannot be null.");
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
			if (MailUtils.IsNullOrEmpty(messageId)) throw new AsyncMailException(1301, "Error: The message id cannot be null.");
			BuildRequestUrl(12, messageId);
			await ExecuteRequestAsync(12);
		}

		public async Task RenameFolder(string folderId, string newName)
		{
			if (MailUtils.IsNullOrEmpty(folderId)) throw new AsyncMailException(1301, "Error: The folder id cannot be null.");
			if (MailUtils.IsNullOrEmpty(newName)) throw new AsyncMailException(1301, "Error: The new folder name cannot be null.");
			BuildRequestUrl(28, folderId);
			await ExecuteRequestAsync(28, newName);
		}

		public async Task Search(string searchKey)
		{
			if (MailUtils.IsNullOrEmpty(searchKey)) throw new AsyncMailException(1301, "Error: The search key cannot be null.");
			BuildRequestUrl(36, "", searchKey, select);
			await ExecuteRequestAsync(36);
		}

		/// <summary>
		/// A URL that does not start with "http" is taken as relative to the base URL and joined to
		/// it with one slash.
		/// </summary>
		public async Task SendCustomRequest(string httpMethod, string url, string body)
		{
			if (MailUtils.IsNullOrEmpty(httpMethod)) throw new AsyncMailException(1301, "Error: http method cannot be null.");
			if (MailUtils.IsNullOrEmpty(url)) throw new AsyncMailException(1301, "Error: url cannot be null.");
			string requestUrl = url;
			if (!url.StartsWith(protocol.ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
			{
				requestUrl = baseUrl.Length > 0 ? baseUrl : "https://graph.microsoft.com/v1.0";
				requestUrl += url[0] == '/' ? url : "/" + url;
			}
			SetUrl(requestUrl);
			await ExecuteRequestAsync(37, httpMethod, body ?? "");
		}

		public async Task SetAttachmentInStream(int index, AsyncAttachmentStream stream)
		{
			if (!(outgoingAttachments.Count > index)) throw new AsyncMailException(1301, "Error: Bad Message Attachments size.");
			((MessageAttachment)outgoingAttachments[index]).SetInputStream(stream);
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
			messageContent = new BinaryBuffer();
			outgoingAttachments.Clear();
			attachments.Clear();
			categories.Clear();
			folders.Clear();
			messages.Clear();
			requestJson.Reset();
			responseJson.Reset();
			queryParamNames.Clear();
			queryParamValues.Clear();
			oauthClient.Reset("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "offline_access mail.readwrite mail.send user.read");
			base.ResetHttpState();
		}

		private AsyncMailMessage ParseMessage(JsonNode node)
		{
			AsyncMailMessage message = new AsyncMailMessage();
			// The raw JSON is kept so item attachments can reuse the message body later.
			message.SetJson(MailUtils.SubstringRange(responseJson.GetSource(), node.start, node.end));
			JsonNode child = node.GetFirstChild();
			while (child != null)
			{
				if (child.GetValueType() == JsonNode.TypeNull)
				{
					child = child.GetNextSibling();
					continue;
				}
				string key = child.GetName();
				if (key.Equals("id")) message.SetId(child.GetText());
				else if (key.Equals("createdDateTime")) message.SetCreatedDateTime(child.GetText());
				else if (key.Equals("lastModifiedDateTime")) message.SetLastModifiedDateTime(child.GetText());
				else if (key.Equals("changeKey")) message.SetChangeKey(child.GetText());
				else if (key.Equals("categories"))
				{
					string categoryNames = "";
					for (JsonNode category = child.GetFirstChild(); category != null; category = category.GetNextSibling())
					{
						if (categoryNames.Length > 0) categoryNames += ",";
						categoryNames += category.GetText();
					}
					message.SetCategories(categoryNames);
				}
				else if (key.Equals("receivedDateTime")) message.SetReceivedDateTime(child.GetText());
				else if (key.Equals("sentDateTime")) message.SetSentDateTime(child.GetText());
				else if (key.Equals("hasAttachments")) message.SetHasAttachments(bool.Parse(child.GetText()));
				else if (key.Equals("internetMessageId")) message.SetInternetMessageId(child.GetText());
				else if (key.Equals("subject")) message.SetSubject(child.GetText());
				else if (key.Equals("bodyPreview")) message.SetBodyPreview(child.GetText());
				else if (key.Equals("importance")) message.SetImportance(child.GetText());
				else if (key.Equals("parentFolderId")) message.SetParentFolderId(child.GetText());
				else if (key.Equals("conversationId")) message.SetConversationId(child.GetText());
				else if (key.Equals("conversationIndex")) message.SetConversationIndex(child.GetText());
				else if (key.Equals("isDeliveryReceiptRequested"))
				{
					// A value that cannot be parsed becomes false here, as in the sync engine.
					try
					{
						message.SetDeliveryReceiptRequested(bool.Parse(child.GetText()));
					}
					catch (Exception)
					{
						message.SetDeliveryReceiptRequested(false);
					}
				}
				else if (key.Equals("isReadReceiptRequested")) message.SetReadReceiptRequested(bool.Parse(child.GetText()));
				else if (key.Equals("isRead")) message.SetRead(bool.Parse(child.GetText()));
				else if (key.Equals("isDraft")) message.SetDraft(bool.Parse(child.GetText()));
				else if (key.Equals("webLink")) message.SetWebLink(child.GetText());
				else if (key.Equals("inferenceClassification")) message.SetInferenceClassification(child.GetText());
				else if (key.Equals("body"))
				{
					for (JsonNode part = child.GetFirstChild(); part != null; part = part.GetNextSibling())
					{
						if (part.GetName().Equals("content")) message.SetContent(part.GetText());
						else if (part.GetName().Equals("contentType")) message.SetContentType(part.GetText());
					}
				}
				else if (key.Equals("sender")) message.SetSender(FormatRecipient(child));
				else if (key.Equals("from")) message.SetFrom(FormatRecipient(child));
				else if (key.Equals("toRecipients")) message.SetToRecipients(FormatRecipients(child));
				else if (key.Equals("ccRecipients")) message.SetCcRecipients(FormatRecipients(child));
				else if (key.Equals("bccRecipients")) message.SetBccRecipients(FormatRecipients(child));
				else if (key.Equals("replyTo")) message.SetReplyTo(FormatRecipients(child));
				else if (key.Equals("flag"))
				{
					for (JsonNode flag = child.GetFirstChild(); flag != null; flag = flag.GetNextSibling())
					{
						if (flag.GetName().Equals("flagStatus")) message.SetFlagStatus(flag.GetText());
					}
				}
				else if (key.Equals("internetMessageHeaders"))
				{
					// Headers are joined as "name:value" lines separated by CRLF.
					string headers = "";
					for (JsonNode header = child.GetFirstChild(); header != null; header = header.GetNextSibling())
					{
						for (JsonNode field = header.GetFirstChild(); field != null; field = field.GetNextSibling())
						{
							if (field.GetName().Equals("name"))
							{
								if (headers.Length > 0) headers += "\r\n";
								headers = headers + field.GetText() + ":";
							}
							else if (field.GetName().Equals("value"))
							{
								headers += field.GetText();
							}
						}
					}
					message.SetInternetMessageHeaders(headers);
				}
				child = child.GetNextSibling();
			}
			message.ClearChanges();
			return message;
		}

		private Attachment ParseAttachment(JsonNode node)
		{
			Attachment attachment = new Attachment();
			// The raw JSON is kept for the AttachmentJSON setting.
			attachment.SetJson(MailUtils.SubstringRange(responseJson.GetSource(), node.start, node.end));
			for (JsonNode child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetValueType() == JsonNode.TypeNull) continue;
				string key = child.GetName();
				if (key.Equals("id")) attachment.SetId(child.GetText());
				else if (key.Equals("name")) attachment.SetName(child.GetText());
				else if (key.Equals("lastModifiedDateTime")) attachment.SetLastModifiedDateTime(child.GetText());
				else if (key.Equals("isInline")) attachment.SetInline(bool.Parse(child.GetText()));
				else if (key.Equals("size")) attachment.SetSize(int.Parse(child.GetText()));
				else if (key.Equals("contentType")) attachment.SetContentType(child.GetText());
				else if (key.Equals("contentId")) attachment.SetContentId(child.GetText());
				else if (key.Equals("contentLocation")) attachment.SetContentLocation(child.GetText());
				else if (key.Equals("contentBytes")) attachment.SetContentBytes(Convert.FromBase64String(child.GetText()));
				else if (key.Equals("@odata.type")) attachment.SetODataType(child.GetText());
				else if (key.Equals("item")) attachment.SetItemMessage(ParseMessage(child));
			}
			return attachment;
		}

		private MailCategory ParseCategory(JsonNode node)
		{
			MailCategory category = new MailCategory();
			for (JsonNode child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetValueType() == JsonNode.TypeNull) continue;
				string key = child.GetName();
				if (key.Equals("id")) category.SetId(child.GetText());
				else if (key.Equals("displayName")) category.SetDisplayName(child.GetText());
				else if (key.Equals("color")) category.SetColor(child.GetText());
			}
			return category;
		}

		private MailFolder ParseFolder(JsonNode node)
		{
			MailFolder folder = new MailFolder();
			for (JsonNode child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				if (child.GetValueType() == JsonNode.TypeNull) continue;
				string key = child.GetName();
				if (key.Equals("id")) folder.SetId(child.GetText());
				else if (key.Equals("displayName")) folder.SetDisplayName(child.GetText());
				else if (key.Equals("parentFolderId")) folder.SetParentFolderId(child.GetText());
				else if (key.Equals("childFolderCount")) folder.SetChildFolderCount(int.Parse(child.GetText()));
				else if (key.Equals("unreadItemCount")) folder.SetUnreadItemCount(int.Parse(child.GetText()));
				else if (key.Equals("totalItemCount")) folder.SetTotalItemCount(int.Parse(child.GetText()));
			}
			return folder;
		}

		private void RemoveMessage(string messageId)
		{
			for (int i = 0; i < messages.Count; i++)
			{
				if (((MailMessage)messages[i]).GetId().Equals(messageId))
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
				if (((MailCategory)categories[i]).GetId().Equals(categoryId))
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
				if (((MailFolder)folders[i]).GetId().Equals(folderId))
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
				if (((MessageAttachment)attachments[i]).GetId().Equals(attachmentId))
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
		private async Task WriteChangedStringAsync(AsyncJsonDocument store, AsyncMailMessage message, string name, string value)
		{
			if (message.IsChanged(name)) await WriteValueAsync(store, name, value, 2, true);
		}

		private async Task WriteChangedRawAsync(AsyncJsonDocument store, AsyncMailMessage message, string name, string value, int valueType)
		{
			if (message.IsChanged(name)) await WriteValueAsync(store, name, value, valueType, true);
		}

		private async Task WriteChangedAddressListAsync(AsyncJsonDocument store, AsyncMailMessage message, string name, string value)
		{
			if (message.IsChanged(name)) await WriteAddressPropertyAsync(store, name, value, true, true);
		}

		private async Task WriteChangedAddressesAsync(AsyncJsonDocument store, AsyncMailMessage message, string name, string value, bool asArray)
		{
			if (message.IsChanged(name)) await WriteAddressPropertyAsync(store, name, value, true, asArray);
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

		private sealed partial class GetPropertyStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public GraphMailClient Owner;
			public AsyncConfigQuery Query;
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
		private sealed partial class BuildMessageJsonStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public GraphMailClient Owner;
			public bool OmitBody;
			public bool OmitToRecipients;
			private TaskAwaiter PendingAwaiter;
			private int AttachmentIndex;
			private Attachment CurrentAttachment;
			private AsyncAttachmentStream ContentStream;
			private AsyncBase64Encoder Uploader;
			private string ContentBase64;
			private FileHandle FileReader;
			private IOException IoError;
		}
	}
}
