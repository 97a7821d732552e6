using System;
using System.Collections.Generic;

namespace GraphMail
{
	/// <summary>
	/// A Graph attachment: one listed by the service, or an outgoing one whose content comes from
	/// a stream, a local file or bytes (the source kind GetSourceKind(): 1, 2 or 3). Strings
	/// default to "".
	/// </summary>
	internal class MailAttachment2 : CopyableBase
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

		public MailAttachment2()
		{
		}

		private static string NotNull(string value)
		{
			return value == null ? "" : value;
		}

		public string c()
		{
			return this.id;
		}

		public void d(string value)
		{
			this.id = NotNull(value);
		}

		public string TT()
		{
			return this.name;
		}

		public void L(string value)
		{
			this.name = NotNull(value);
		}

		public string Tx()
		{
			return this.contentType;
		}

		public void X(string value)
		{
			this.contentType = NotNull(value);
		}

		/// <summary>
		/// Sets the content type from a file name's extension, with the extension table the async
		/// attachments use: an unknown extension keeps the type already set, and text/plain is
		/// used when none is.
		/// </summary>
		public void sj(string fileName)
		{
			FileAttachment resolver = new FileAttachment();
			resolver.SetContentType(this.contentType);
			resolver.ResolveContentType(NotNull(fileName));
			this.contentType = resolver.GetContentType();
		}

		public string G()
		{
			return this.contentLocation;
		}

		public void M(string value)
		{
			this.contentLocation = NotNull(value);
		}

		public byte[] TW()
		{
			return this.contentBytes;
		}

		public void q(byte[] value)
		{
			this.contentBytes = value == null ? new byte[0] : value;
		}

		public string n()
		{
			return this.contentId;
		}

		public void b(string value)
		{
			this.contentId = NotNull(value);
		}

		public string e()
		{
			return this.lastModifiedDateTime;
		}

		public void t(string value)
		{
			this.lastModifiedDateTime = NotNull(value);
		}

		public bool A()
		{
			return this.isInline;
		}

		public void j(bool value)
		{
			this.isInline = value;
		}

		public int k()
		{
			return this.size;
		}

		public void u(int value)
		{
			this.size = value;
		}

		/// <summary>
		/// The @odata.type, e.g. "#microsoft.graph.fileAttachment".
		/// </summary>
		public string q()
		{
			return this.odataType;
		}

		public void A(string value)
		{
			this.odataType = NotNull(value);
		}

		/// <summary>
		/// Where the content of an outgoing attachment comes from: 1 stream, 2 file, 3 bytes.
		/// </summary>
		public int M()
		{
			return this.sourceKind;
		}

		public void s(int value)
		{
			this.sourceKind = value;
		}

		public AttachmentStream Tl()
		{
			return this.inputStream;
		}

		public void z(AttachmentStream value)
		{
			this.inputStream = value;
		}

		public string TM()
		{
			return this.localFile;
		}

		public void v(string value)
		{
			this.localFile = NotNull(value);
		}

		/// <summary>
		/// For an item attachment: the id of the message to attach.
		/// </summary>
		public string I()
		{
			return this.itemMessageId;
		}

		public void y(string value)
		{
			this.itemMessageId = NotNull(value);
		}

		/// <summary>
		/// For an item attachment: JSON members added to the item, or the whole request body when
		/// there is no item message id.
		/// </summary>
		public string TY()
		{
			return this.itemJson;
		}

		public void n(string value)
		{
			this.itemJson = NotNull(value);
		}

		/// <summary>
		/// For a listed item attachment: the attached message.
		/// </summary>
		public MailMessage TV()
		{
			return this.itemMessage;
		}

		public void sP(MailMessage value)
		{
			this.itemMessage = value;
		}

		/// <summary>
		/// The attachment's JSON as the service sent it.
		/// </summary>
		public string TA()
		{
			return this.rawJson;
		}

		public void ss(string value)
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

		public string u()
		{
			return this.id;
		}

		public void u(string value)
		{
			this.id = value == null ? "" : value;
		}

		public string j()
		{
			return this.displayName;
		}

		public void j(string value)
		{
			this.displayName = value == null ? "" : value;
		}

		public string s()
		{
			return this.color;
		}

		public void s(string value)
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

		public string y()
		{
			return this.id;
		}

		public void gZ(string value)
		{
			this.id = value == null ? "" : value;
		}

		public string n()
		{
			return this.displayName;
		}

		public void gl(string value)
		{
			this.displayName = value == null ? "" : value;
		}

		public string c()
		{
			return this.parentFolderId;
		}

		public void PU(string value)
		{
			this.parentFolderId = value == null ? "" : value;
		}

		public int k()
		{
			return this.childFolderCount;
		}

		public void gN(int value)
		{
			this.childFolderCount = value;
		}

		public int f()
		{
			return this.unreadItemCount;
		}

		public void gJ(int value)
		{
			this.unreadItemCount = value;
		}

		public int O()
		{
			return this.totalItemCount;
		}

		public void gS(int value)
		{
			this.totalItemCount = value;
		}

		/// <summary>
		/// Display names of the child folders the response expanded, comma-separated; not kept.
		/// </summary>
		public void gQ(string value)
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
		public bool O(string field)
		{
			return this.changedFields.Contains(field);
		}

		/// <summary>
		/// Forgets the changes; the values stay.
		/// </summary>
		public void y()
		{
			this.changedFields.Clear();
		}

		public bool n()
		{
			return this.hasAttachments;
		}

		public void f(bool value)
		{
			this.hasAttachments = Change("hasAttachments", value);
		}

		public bool u()
		{
			return this.isDeliveryReceiptRequested;
		}

		public void q(bool value)
		{
			this.isDeliveryReceiptRequested = Change("isDeliveryReceiptRequested", value);
		}

		public bool d()
		{
			return this.isDraft;
		}

		public void n(bool value)
		{
			this.isDraft = Change("isDraft", value);
		}

		public bool I()
		{
			return this.isRead;
		}

		public void y(bool value)
		{
			this.isRead = Change("isRead", value);
		}

		public bool q()
		{
			return this.isReadReceiptRequested;
		}

		public void M(bool value)
		{
			this.isReadReceiptRequested = Change("isReadReceiptRequested", value);
		}

		public string M()
		{
			return this.bccRecipients;
		}

		public void u(string value)
		{
			this.bccRecipients = Change("bccRecipients", value);
		}

		/// <summary>
		/// Body content.
		/// </summary>
		public string f()
		{
			return this.content;
		}

		public void e(string value)
		{
			this.content = Change("content", value);
		}

		/// <summary>
		/// Body content type ("text" or "html").
		/// </summary>
		public string v()
		{
			return this.contentType;
		}

		public void c(string value)
		{
			this.contentType = Change("contentType", value);
		}

		public string e()
		{
			return this.bodyPreview;
		}

		public void X(string value)
		{
			this.bodyPreview = Change("bodyPreview", value);
		}

		/// <summary>
		/// Category names, comma-separated.
		/// </summary>
		public string X()
		{
			return this.categories;
		}

		public void d(string value)
		{
			this.categories = Change("categories", value);
		}

		public string O()
		{
			return this.ccRecipients;
		}

		public void ik(string value)
		{
			this.ccRecipients = Change("ccRecipients", value);
		}

		public string s()
		{
			return this.conversationId;
		}

		public void iO(string value)
		{
			this.conversationId = Change("conversationId", value);
		}

		public string ay()
		{
			return this.conversationIndex;
		}

		public void @if(string value)
		{
			this.conversationIndex = Change("conversationIndex", value);
		}

		public string aa()
		{
			return this.createdDateTime;
		}

		public void iq(string value)
		{
			this.createdDateTime = Change("createdDateTime", value);
		}

		public void @in(string value)
		{
			Change("changeKey", value);
		}

		public string an()
		{
			return this.flagStatus;
		}

		public void iy(string value)
		{
			this.flagStatus = Change("flagStatus", value);
		}

		public string aT()
		{
			return this.from;
		}

		public void iM(string value)
		{
			this.from = Change("from", value);
		}

		public string au()
		{
			return this.messageId;
		}

		public void iu(string value)
		{
			this.messageId = Change("id", value);
		}

		public string ag()
		{
			return this.importance;
		}

		public void ie(string value)
		{
			this.importance = Change("importance", value);
		}

		public string aW()
		{
			return this.inferenceClassification;
		}

		public void ic(string value)
		{
			this.inferenceClassification = Change("inferenceClassification", value);
		}

		/// <summary>
		/// Internet message headers as "name:value" lines joined by CRLF.
		/// </summary>
		public string ad()
		{
			return this.internetMessageHeaders;
		}

		public void iX(string value)
		{
			this.internetMessageHeaders = Change("internetMessageHeaders", value);
		}

		public string aI()
		{
			return this.internetMessageId;
		}

		public void id(string value)
		{
			this.internetMessageId = Change("internetMessageId", value);
		}

		public string aq()
		{
			return this.lastModifiedDateTime;
		}

		public void TS(string value)
		{
			this.lastModifiedDateTime = Change("lastModifiedDateTime", value);
		}

		public string aP()
		{
			return this.parentFolderId;
		}

		public void Ti(string value)
		{
			this.parentFolderId = Change("parentFolderId", value);
		}

		public string aM()
		{
			return this.receivedDateTime;
		}

		public void TT(string value)
		{
			this.receivedDateTime = Change("receivedDateTime", value);
		}

		public string aC()
		{
			return this.replyTo;
		}

		public void Tl(string value)
		{
			this.replyTo = Change("replyTo", value);
		}

		public string af()
		{
			return this.sender;
		}

		public void Tk(string value)
		{
			this.sender = Change("sender", value);
		}

		public string aK()
		{
			return this.sentDateTime;
		}

		public void TO(string value)
		{
			this.sentDateTime = Change("sentDateTime", value);
		}

		public string av()
		{
			return this.subject;
		}

		public void Tf(string value)
		{
			this.subject = Change("subject", value);
		}

		public string aJ()
		{
			return this.toRecipients;
		}

		public void Th(string value)
		{
			this.toRecipients = Change("toRecipients", value);
		}

		public string aR()
		{
			return this.webLink;
		}

		public void Ta(string value)
		{
			this.webLink = Change("webLink", value);
		}

		/// <summary>
		/// The message's JSON as the service sent it.
		/// </summary>
		public string ae()
		{
			return this.json;
		}

		public void Tq(string value)
		{
			this.json = Change("json", value);
		}
	}
}
