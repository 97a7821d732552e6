using System;
using System.Collections.Generic;

namespace GraphMail
{
	/// <summary>
	/// A Graph attachment: one listed by the service, or an outgoing one whose content comes from
	/// a stream, a local file or bytes (the source kind GetSourceKind(): 1, 2 or 3). Strings
	/// default to "".
	/// </summary>
	internal class MessageAttachment : CopyableBase
	{
		private string id = "";
		private string name = "";
		private string contentType = "";
		private string contentLocation = "";
		private byte[] contentBytes = new byte[0];
		private string contentId = "";
		private string lastModifiedDateTime = "";
		private bool isInline = false;
		private int size = 0;
		private string odataType = "";
		private int sourceKind = 0;
		private AttachmentStream inputStream = null;
		private string localFile = "";
		private string itemMessageId = "";
		private string itemJson = "";
		private MailMessage itemMessage = null;
		private string rawJson = "";

		public MessageAttachment()
		{
		}

		private static string NotNull(string value)
		{
			return value == null ? "" : value;
		}

		public string GetId()
		{
			return this.id;
		}

		public void SetId(string value)
		{
			this.id = NotNull(value);
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = NotNull(value);
		}

		public string GetContentType()
		{
			return this.contentType;
		}

		public void SetContentType(string value)
		{
			this.contentType = NotNull(value);
		}

		/// <summary>
		/// Sets the content type from a file name's extension, with the extension table the async
		/// attachments use: an unknown extension keeps the type already set, and text/plain is
		/// used when none is.
		/// </summary>
		public void ResolveContentType(string fileName)
		{
			FileAttachment resolver = new FileAttachment();
			resolver.SetContentType(this.contentType);
			resolver.ResolveContentType(NotNull(fileName));
			this.contentType = resolver.GetContentType();
		}

		public string GetContentLocation()
		{
			return this.contentLocation;
		}

		public void SetContentLocation(string value)
		{
			this.contentLocation = NotNull(value);
		}

		public byte[] GetContentBytes()
		{
			return this.contentBytes;
		}

		public void SetContentBytes(byte[] value)
		{
			this.contentBytes = value == null ? new byte[0] : value;
		}

		public string GetContentId()
		{
			return this.contentId;
		}

		public void SetContentId(string value)
		{
			this.contentId = NotNull(value);
		}

		public string GetLastModifiedDateTime()
		{
			return this.lastModifiedDateTime;
		}

		public void SetLastModifiedDateTime(string value)
		{
			this.lastModifiedDateTime = NotNull(value);
		}

		public bool IsInline()
		{
			return this.isInline;
		}

		public void SetInline(bool value)
		{
			this.isInline = value;
		}

		public int GetSize()
		{
			return this.size;
		}

		public void SetSize(int value)
		{
			this.size = value;
		}

		/// <summary>
		/// The @odata.type, e.g. "#microsoft.graph.fileAttachment".
		/// </summary>
		public string GetODataType()
		{
			return this.odataType;
		}

		public void SetODataType(string value)
		{
			this.odataType = NotNull(value);
		}

		/// <summary>
		/// Where the content of an outgoing attachment comes from: 1 stream, 2 file, 3 bytes.
		/// </summary>
		public int GetSourceKind()
		{
			return this.sourceKind;
		}

		public void SetSourceKind(int value)
		{
			this.sourceKind = value;
		}

		public AttachmentStream GetInputStream()
		{
			return this.inputStream;
		}

		public void SetInputStream(AttachmentStream value)
		{
			this.inputStream = value;
		}

		public string GetLocalFile()
		{
			return this.localFile;
		}

		public void SetLocalFile(string value)
		{
			this.localFile = NotNull(value);
		}

		/// <summary>
		/// For an item attachment: the id of the message to attach.
		/// </summary>
		public string GetItemMessageId()
		{
			return this.itemMessageId;
		}

		public void SetItemMessageId(string value)
		{
			this.itemMessageId = NotNull(value);
		}

		/// <summary>
		/// For an item attachment: JSON members added to the item, or the whole request body when
		/// there is no item message id.
		/// </summary>
		public string GetItemJson()
		{
			return this.itemJson;
		}

		public void SetItemJson(string value)
		{
			this.itemJson = NotNull(value);
		}

		/// <summary>
		/// For a listed item attachment: the attached message.
		/// </summary>
		public MailMessage GetItemMessage()
		{
			return this.itemMessage;
		}

		public void SetItemMessage(MailMessage value)
		{
			this.itemMessage = value;
		}

		/// <summary>
		/// The attachment's JSON as the service sent it.
		/// </summary>
		public string GetJson()
		{
			return this.rawJson;
		}

		public void SetJson(string value)
		{
			this.rawJson = NotNull(value);
		}
	}

	internal class MailCategory : CopyableBase
	{
		private string id = "";
		private string displayName = "";
		private string color = "";

		public MailCategory()
		{
		}

		public string GetId()
		{
			return this.id;
		}

		public void SetId(string value)
		{
			this.id = value == null ? "" : value;
		}

		public string GetDisplayName()
		{
			return this.displayName;
		}

		public void SetDisplayName(string value)
		{
			this.displayName = value == null ? "" : value;
		}

		public string GetColor()
		{
			return this.color;
		}

		public void SetColor(string value)
		{
			this.color = value == null ? "" : value;
		}
	}

	internal class MailFolder : CopyableBase
	{
		private string id = "";
		private string displayName = "";
		private string parentFolderId = "";
		private int childFolderCount = 0;
		private int unreadItemCount = 0;
		private int totalItemCount = 0;

		public MailFolder()
		{
		}

		public string GetId()
		{
			return this.id;
		}

		public void SetId(string value)
		{
			this.id = value == null ? "" : value;
		}

		public string GetDisplayName()
		{
			return this.displayName;
		}

		public void SetDisplayName(string value)
		{
			this.displayName = value == null ? "" : value;
		}

		public string GetParentFolderId()
		{
			return this.parentFolderId;
		}

		public void SetParentFolderId(string value)
		{
			this.parentFolderId = value == null ? "" : value;
		}

		public int GetChildFolderCount()
		{
			return this.childFolderCount;
		}

		public void SetChildFolderCount(int value)
		{
			this.childFolderCount = value;
		}

		public int GetUnreadItemCount()
		{
			return this.unreadItemCount;
		}

		public void SetUnreadItemCount(int value)
		{
			this.unreadItemCount = value;
		}

		public int GetTotalItemCount()
		{
			return this.totalItemCount;
		}

		public void SetTotalItemCount(int value)
		{
			this.totalItemCount = value;
		}

		/// <summary>
		/// Display names of the child folders the response expanded, comma-separated; not kept.
		/// </summary>
		public void SetChildFolderNames(string value)
		{
		}
	}

	/// <summary>
	/// A Graph message. Each setter records the JSON name of its field, so an update sends only
	/// the fields changed since the last ClearChanges() (IsChanged(name) tells). Strings default
	/// to "".
	/// </summary>
	internal class MailMessage : CopyableBase
	{
		private List<string> changedFields = new List<string>();
		private bool hasAttachments = false;
		private bool isDeliveryReceiptRequested = false;
		private bool isDraft = false;
		private bool isRead = false;
		private bool isReadReceiptRequested = false;
		private string bccRecipients = "";
		private string content = "";
		private string contentType = "";
		private string bodyPreview = "";
		private string categories = "";
		private string ccRecipients = "";
		private string conversationId = "";
		private string conversationIndex = "";
		private string createdDateTime = "";
		private string flagStatus = "";
		private string from = "";
		private string messageId = "";
		private string importance = "";
		private string inferenceClassification = "";
		private string internetMessageHeaders = "";
		private string internetMessageId = "";
		private string lastModifiedDateTime = "";
		private string parentFolderId = "";
		private string receivedDateTime = "";
		private string replyTo = "";
		private string sender = "";
		private string sentDateTime = "";
		private string subject = "";
		private string toRecipients = "";
		private string webLink = "";
		private string json = "";

		public MailMessage()
		{
		}

		/// <summary>
		/// A copy with its own change list.
		/// </summary>
		public override object Clone()
		{
			MailMessage copy = (MailMessage)base.Clone();
			copy.changedFields = new List<string>(this.changedFields);
			return copy;
		}

		private string Change(string field, string value)
		{
			if (!this.changedFields.Contains(field))
				this.changedFields.Add(field);
			return value == null ? "" : value;
		}

		private bool Change(string field, bool value)
		{
			if (!this.changedFields.Contains(field))
				this.changedFields.Add(field);
			return value;
		}

		/// <summary>
		/// Whether the field with this JSON name was set since the last ClearChanges().
		/// </summary>
		public bool IsChanged(string field)
		{
			return this.changedFields.Contains(field);
		}

		/// <summary>
		/// Forgets the changes; the values stay.
		/// </summary>
		public void ClearChanges()
		{
			this.changedFields.Clear();
		}

		public bool HasAttachments()
		{
			return this.hasAttachments;
		}

		public void SetHasAttachments(bool value)
		{
			this.hasAttachments = Change("hasAttachments", value);
		}

		public bool IsDeliveryReceiptRequested()
		{
			return this.isDeliveryReceiptRequested;
		}

		public void SetDeliveryReceiptRequested(bool value)
		{
			this.isDeliveryReceiptRequested = Change("isDeliveryReceiptRequested", value);
		}

		public bool IsDraft()
		{
			return this.isDraft;
		}

		public void SetDraft(bool value)
		{
			this.isDraft = Change("isDraft", value);
		}

		public bool IsRead()
		{
			return this.isRead;
		}

		public void SetRead(bool value)
		{
			this.isRead = Change("isRead", value);
		}

		public bool IsReadReceiptRequested()
		{
			return this.isReadReceiptRequested;
		}

		public void SetReadReceiptRequested(bool value)
		{
			this.isReadReceiptRequested = Change("isReadReceiptRequested", value);
		}

		public string GetBccRecipients()
		{
			return this.bccRecipients;
		}

		public void SetBccRecipients(string value)
		{
			this.bccRecipients = Change("bccRecipients", value);
		}

		/// <summary>
		/// Body content.
		/// </summary>
		public string GetContent()
		{
			return this.content;
		}

		public void SetContent(string value)
		{
			this.content = Change("content", value);
		}

		/// <summary>
		/// Body content type ("text" or "html").
		/// </summary>
		public string GetContentType()
		{
			return this.contentType;
		}

		public void SetContentType(string value)
		{
			this.contentType = Change("contentType", value);
		}

		public string GetBodyPreview()
		{
			return this.bodyPreview;
		}

		public void SetBodyPreview(string value)
		{
			this.bodyPreview = Change("bodyPreview", value);
		}

		/// <summary>
		/// Category names, comma-separated.
		/// </summary>
		public string GetCategories()
		{
			return this.categories;
		}

		public void SetCategories(string value)
		{
			this.categories = Change("categories", value);
		}

		public string GetCcRecipients()
		{
			return this.ccRecipients;
		}

		public void SetCcRecipients(string value)
		{
			this.ccRecipients = Change("ccRecipients", value);
		}

		public string GetConversationId()
		{
			return this.conversationId;
		}

		public void SetConversationId(string value)
		{
			this.conversationId = Change("conversationId", value);
		}

		public string GetConversationIndex()
		{
			return this.conversationIndex;
		}

		public void SetConversationIndex(string value)
		{
			this.conversationIndex = Change("conversationIndex", value);
		}

		public string GetCreatedDateTime()
		{
			return this.createdDateTime;
		}

		public void SetCreatedDateTime(string value)
		{
			this.createdDateTime = Change("createdDateTime", value);
		}

		public void SetChangeKey(string value)
		{
			Change("changeKey", value);
		}

		public string GetFlagStatus()
		{
			return this.flagStatus;
		}

		public void SetFlagStatus(string value)
		{
			this.flagStatus = Change("flagStatus", value);
		}

		public string GetFrom()
		{
			return this.from;
		}

		public void SetFrom(string value)
		{
			this.from = Change("from", value);
		}

		public string GetId()
		{
			return this.messageId;
		}

		public void SetId(string value)
		{
			this.messageId = Change("id", value);
		}

		public string GetImportance()
		{
			return this.importance;
		}

		public void SetImportance(string value)
		{
			this.importance = Change("importance", value);
		}

		public string GetInferenceClassification()
		{
			return this.inferenceClassification;
		}

		public void SetInferenceClassification(string value)
		{
			this.inferenceClassification = Change("inferenceClassification", value);
		}

		/// <summary>
		/// Internet message headers as "name:value" lines joined by CRLF.
		/// </summary>
		public string GetInternetMessageHeaders()
		{
			return this.internetMessageHeaders;
		}

		public void SetInternetMessageHeaders(string value)
		{
			this.internetMessageHeaders = Change("internetMessageHeaders", value);
		}

		public string GetInternetMessageId()
		{
			return this.internetMessageId;
		}

		public void SetInternetMessageId(string value)
		{
			this.internetMessageId = Change("internetMessageId", value);
		}

		public string GetLastModifiedDateTime()
		{
			return this.lastModifiedDateTime;
		}

		public void SetLastModifiedDateTime(string value)
		{
			this.lastModifiedDateTime = Change("lastModifiedDateTime", value);
		}

		public string GetParentFolderId()
		{
			return this.parentFolderId;
		}

		public void SetParentFolderId(string value)
		{
			this.parentFolderId = Change("parentFolderId", value);
		}

		public string GetReceivedDateTime()
		{
			return this.receivedDateTime;
		}

		public void SetReceivedDateTime(string value)
		{
			this.receivedDateTime = Change("receivedDateTime", value);
		}

		public string GetReplyTo()
		{
			return this.replyTo;
		}

		public void SetReplyTo(string value)
		{
			this.replyTo = Change("replyTo", value);
		}

		public string GetSender()
		{
			return this.sender;
		}

		public void SetSender(string value)
		{
			this.sender = Change("sender", value);
		}

		public string GetSentDateTime()
		{
			return this.sentDateTime;
		}

		public void SetSentDateTime(string value)
		{
			this.sentDateTime = Change("sentDateTime", value);
		}

		public string GetSubject()
		{
			return this.subject;
		}

		public void SetSubject(string value)
		{
			this.subject = Change("subject", value);
		}

		public string GetToRecipients()
		{
			return this.toRecipients;
		}

		public void SetToRecipients(string value)
		{
			this.toRecipients = Change("toRecipients", value);
		}

		public string GetWebLink()
		{
			return this.webLink;
		}

		public void SetWebLink(string value)
		{
			this.webLink = Change("webLink", value);
		}

		/// <summary>
		/// The message's JSON as the service sent it.
		/// </summary>
		public string GetJson()
		{
			return this.json;
		}

		public void SetJson(string value)
		{
			this.json = Change("json", value);
		}
	}
}
