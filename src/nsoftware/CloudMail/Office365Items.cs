using System;
using System.ComponentModel;
using System.IO;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// An attachment of a message: listed from the server (Attachments) or to be sent
  /// (MessageAttachments). For an outgoing attachment set Name and one source: LocalFile,
  /// InputStream or ContentBytes.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class OLAttachment : ICloneable {
    private MessageAttachment obj = null;

    public OLAttachment() {
      obj = new MessageAttachment();
    }

    internal OLAttachment(MessageAttachment obj) {
      this.obj = obj;
    }

    internal MessageAttachment Unwrap() {
      return obj;
    }

    /// <summary>
    /// The Graph attachment type, e.g. "#microsoft.graph.fileAttachment".
    /// </summary>
    public string AttachmentType {
      get { return obj.GetODataType(); }
      set { obj.SetODataType(value); }
    }

    public string Id {
      get { return obj.GetId(); }
      set { obj.SetId(value); }
    }

    public string Name {
      get { return obj.GetName(); }
      set { obj.SetName(value); }
    }

    public string ContentType {
      get { return obj.GetContentType(); }
      set { obj.SetContentType(value); }
    }

    public string ContentLocation {
      get { return obj.GetContentLocation(); }
      set { obj.SetContentLocation(value); }
    }

    public byte[] ContentBytes {
      get { return obj.GetContentBytes(); }
      set { obj.SetContentBytes(value); }
    }

    public string ContentId {
      get { return obj.GetContentId(); }
      set { obj.SetContentId(value); }
    }

    public string LastModifiedDateTime {
      get { return obj.GetLastModifiedDateTime(); }
      set { obj.SetLastModifiedDateTime(value); }
    }

    public bool IsInline {
      get { return obj.IsInline(); }
      set { obj.SetInline(value); }
    }

    public int Size {
      get { return obj.GetSize(); }
      set { obj.SetSize(value); }
    }

    /// <summary>
    /// A local file to send as the attachment's content.
    /// </summary>
    public string LocalFile {
      get { return obj.GetLocalFile(); }
      set { obj.SetLocalFile(value); }
    }

    /// <summary>
    /// A stream to send as the attachment's content.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream {
      get { return obj.GetInputStream(); }
      set { obj.SetInputStream(AttachmentStream.From(value)); }
    }

    public Object Clone() {
      return new OLAttachment((MessageAttachment)obj.Clone());
    }
  }

  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class OLCategory : ICloneable {
    private MailCategory obj = null;

    public OLCategory() {
      obj = new MailCategory();
    }

    internal OLCategory(MailCategory obj) {
      this.obj = obj;
    }

    internal MailCategory Unwrap() {
      return obj;
    }

    public string Id {
      get { return obj.GetId(); }
      set { obj.SetId(value); }
    }

    public string DisplayName {
      get { return obj.GetDisplayName(); }
      set { obj.SetDisplayName(value); }
    }

    public string Color {
      get { return obj.GetColor(); }
      set { obj.SetColor(value); }
    }

    public Object Clone() {
      return new OLCategory((MailCategory)obj.Clone());
    }
  }

  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class OLFolder : ICloneable {
    private MailFolder obj = null;

    public OLFolder() {
      obj = new MailFolder();
    }

    internal OLFolder(MailFolder obj) {
      this.obj = obj;
    }

    internal MailFolder Unwrap() {
      return obj;
    }

    public string Id {
      get { return obj.GetId(); }
      set { obj.SetId(value); }
    }

    public string DisplayName {
      get { return obj.GetDisplayName(); }
      set { obj.SetDisplayName(value); }
    }

    public string ParentFolderId {
      get { return obj.GetParentFolderId(); }
      set { obj.SetParentFolderId(value); }
    }

    public int ChildFolderCount {
      get { return obj.GetChildFolderCount(); }
      set { obj.SetChildFolderCount(value); }
    }

    public int UnreadItemCount {
      get { return obj.GetUnreadItemCount(); }
      set { obj.SetUnreadItemCount(value); }
    }

    public int TotalItemCount {
      get { return obj.GetTotalItemCount(); }
      set { obj.SetTotalItemCount(value); }
    }

    public Object Clone() {
      return new OLFolder((MailFolder)obj.Clone());
    }
  }

  /// <summary>
  /// One message listed or fetched from Office 365. Changing a property marks that field as
  /// changed, and Update sends the changed fields to the server.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class OLMessageInfo : ICloneable {
    private MailMessage obj = null;

    public OLMessageInfo() {
      obj = new MailMessage();
    }

    internal OLMessageInfo(MailMessage obj) {
      this.obj = obj;
    }

    internal MailMessage Unwrap() {
      return obj;
    }

    public string Id {
      get { return obj.GetId(); }
      set { obj.SetId(value); }
    }

    public string Subject {
      get { return obj.GetSubject(); }
      set { obj.SetSubject(value); }
    }

    public string Sender {
      get { return obj.GetSender(); }
      set { obj.SetSender(value); }
    }

    public string From {
      get { return obj.GetFrom(); }
      set { obj.SetFrom(value); }
    }

    public string To {
      get { return obj.GetToRecipients(); }
      set { obj.SetToRecipients(value); }
    }

    public string Cc {
      get { return obj.GetCcRecipients(); }
      set { obj.SetCcRecipients(value); }
    }

    public string Bcc {
      get { return obj.GetBccRecipients(); }
      set { obj.SetBccRecipients(value); }
    }

    public string ReplyTo {
      get { return obj.GetReplyTo(); }
      set { obj.SetReplyTo(value); }
    }

    public string ReceivedDateTime {
      get { return obj.GetReceivedDateTime(); }
      set { obj.SetReceivedDateTime(value); }
    }

    public string SentDateTime {
      get { return obj.GetSentDateTime(); }
      set { obj.SetSentDateTime(value); }
    }

    public string CreatedDateTime {
      get { return obj.GetCreatedDateTime(); }
      set { obj.SetCreatedDateTime(value); }
    }

    public string LastModifiedDateTime {
      get { return obj.GetLastModifiedDateTime(); }
      set { obj.SetLastModifiedDateTime(value); }
    }

    public bool HasAttachments {
      get { return obj.HasAttachments(); }
      set { obj.SetHasAttachments(value); }
    }

    public string BodyContentType {
      get { return obj.GetContentType(); }
      set { obj.SetContentType(value); }
    }

    public string BodyContent {
      get { return obj.GetContent(); }
      set { obj.SetContent(value); }
    }

    public string BodyPreview {
      get { return obj.GetBodyPreview(); }
      set { obj.SetBodyPreview(value); }
    }

    public string Importance {
      get { return obj.GetImportance(); }
      set { obj.SetImportance(value); }
    }

    public string ParentFolderId {
      get { return obj.GetParentFolderId(); }
      set { obj.SetParentFolderId(value); }
    }

    public string ConversationId {
      get { return obj.GetConversationId(); }
      set { obj.SetConversationId(value); }
    }

    public string ConversationIndex {
      get { return obj.GetConversationIndex(); }
      set { obj.SetConversationIndex(value); }
    }

    public string InternetMessageId {
      get { return obj.GetInternetMessageId(); }
      set { obj.SetInternetMessageId(value); }
    }

    /// <summary>
    /// The internet message headers, one "name:value" per line.
    /// </summary>
    public string InternetMessageHeaders {
      get { return obj.GetInternetMessageHeaders(); }
      set { obj.SetInternetMessageHeaders(value); }
    }

    public string WebLink {
      get { return obj.GetWebLink(); }
      set { obj.SetWebLink(value); }
    }

    public string InferenceClassification {
      get { return obj.GetInferenceClassification(); }
      set { obj.SetInferenceClassification(value); }
    }

    /// <summary>
    /// The category names, separated by commas.
    /// </summary>
    public string Categories {
      get { return obj.GetCategories(); }
      set { obj.SetCategories(value); }
    }

    public string FlagStatus {
      get { return obj.GetFlagStatus(); }
      set { obj.SetFlagStatus(value); }
    }

    public bool DeliveryReceiptRequested {
      get { return obj.IsDeliveryReceiptRequested(); }
      set { obj.SetDeliveryReceiptRequested(value); }
    }

    public bool ReadReceiptRequested {
      get { return obj.IsReadReceiptRequested(); }
      set { obj.SetReadReceiptRequested(value); }
    }

    public bool IsRead {
      get { return obj.IsRead(); }
      set { obj.SetRead(value); }
    }

    public bool IsDraft {
      get { return obj.IsDraft(); }
      set { obj.SetDraft(value); }
    }

    public Object Clone() {
      return new OLMessageInfo((MailMessage)obj.Clone());
    }
  }
}
