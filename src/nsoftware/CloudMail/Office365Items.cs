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
    private MailAttachment2 obj = null;

    public OLAttachment() {
      obj = new MailAttachment2();
    }

    internal OLAttachment(MailAttachment2 obj) {
      this.obj = obj;
    }

    internal MailAttachment2 Unwrap() {
      return obj;
    }

    /// <summary>
    /// The Graph attachment type, e.g. "#microsoft.graph.fileAttachment".
    /// </summary>
    public string AttachmentType {
      get { return obj.q(); }
      set { obj.A(value); }
    }

    public string Id {
      get { return obj.c(); }
      set { obj.d(value); }
    }

    public string Name {
      get { return obj.TT(); }
      set { obj.L(value); }
    }

    public string ContentType {
      get { return obj.Tx(); }
      set { obj.X(value); }
    }

    public string ContentLocation {
      get { return obj.G(); }
      set { obj.M(value); }
    }

    public byte[] ContentBytes {
      get { return obj.TW(); }
      set { obj.q(value); }
    }

    public string ContentId {
      get { return obj.n(); }
      set { obj.b(value); }
    }

    public string LastModifiedDateTime {
      get { return obj.e(); }
      set { obj.t(value); }
    }

    public bool IsInline {
      get { return obj.A(); }
      set { obj.j(value); }
    }

    public int Size {
      get { return obj.k(); }
      set { obj.u(value); }
    }

    /// <summary>
    /// A local file to send as the attachment's content.
    /// </summary>
    public string LocalFile {
      get { return obj.TM(); }
      set { obj.v(value); }
    }

    /// <summary>
    /// A stream to send as the attachment's content.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream {
      get { return obj.Tl(); }
      set { obj.z(AttachmentStream.From(value)); }
    }

    public Object Clone() {
      return new OLAttachment((MailAttachment2)obj.Clone());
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
      get { return obj.u(); }
      set { obj.u(value); }
    }

    public string DisplayName {
      get { return obj.j(); }
      set { obj.j(value); }
    }

    public string Color {
      get { return obj.s(); }
      set { obj.s(value); }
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
      get { return obj.y(); }
      set { obj.gZ(value); }
    }

    public string DisplayName {
      get { return obj.n(); }
      set { obj.gl(value); }
    }

    public string ParentFolderId {
      get { return obj.c(); }
      set { obj.PU(value); }
    }

    public int ChildFolderCount {
      get { return obj.k(); }
      set { obj.gN(value); }
    }

    public int UnreadItemCount {
      get { return obj.f(); }
      set { obj.gJ(value); }
    }

    public int TotalItemCount {
      get { return obj.O(); }
      set { obj.gS(value); }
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
      get { return obj.au(); }
      set { obj.iu(value); }
    }

    public string Subject {
      get { return obj.av(); }
      set { obj.Tf(value); }
    }

    public string Sender {
      get { return obj.af(); }
      set { obj.Tk(value); }
    }

    public string From {
      get { return obj.aT(); }
      set { obj.iM(value); }
    }

    public string To {
      get { return obj.aJ(); }
      set { obj.Th(value); }
    }

    public string Cc {
      get { return obj.O(); }
      set { obj.ik(value); }
    }

    public string Bcc {
      get { return obj.M(); }
      set { obj.u(value); }
    }

    public string ReplyTo {
      get { return obj.aC(); }
      set { obj.Tl(value); }
    }

    public string ReceivedDateTime {
      get { return obj.aM(); }
      set { obj.TT(value); }
    }

    public string SentDateTime {
      get { return obj.aK(); }
      set { obj.TO(value); }
    }

    public string CreatedDateTime {
      get { return obj.aa(); }
      set { obj.iq(value); }
    }

    public string LastModifiedDateTime {
      get { return obj.aq(); }
      set { obj.TS(value); }
    }

    public bool HasAttachments {
      get { return obj.n(); }
      set { obj.f(value); }
    }

    public string BodyContentType {
      get { return obj.v(); }
      set { obj.c(value); }
    }

    public string BodyContent {
      get { return obj.f(); }
      set { obj.e(value); }
    }

    public string BodyPreview {
      get { return obj.e(); }
      set { obj.X(value); }
    }

    public string Importance {
      get { return obj.ag(); }
      set { obj.ie(value); }
    }

    public string ParentFolderId {
      get { return obj.aP(); }
      set { obj.Ti(value); }
    }

    public string ConversationId {
      get { return obj.s(); }
      set { obj.iO(value); }
    }

    public string ConversationIndex {
      get { return obj.ay(); }
      set { obj.@if(value); }
    }

    public string InternetMessageId {
      get { return obj.aI(); }
      set { obj.id(value); }
    }

    /// <summary>
    /// The internet message headers, one "name:value" per line.
    /// </summary>
    public string InternetMessageHeaders {
      get { return obj.ad(); }
      set { obj.iX(value); }
    }

    public string WebLink {
      get { return obj.aR(); }
      set { obj.Ta(value); }
    }

    public string InferenceClassification {
      get { return obj.aW(); }
      set { obj.ic(value); }
    }

    /// <summary>
    /// The category names, separated by commas.
    /// </summary>
    public string Categories {
      get { return obj.X(); }
      set { obj.d(value); }
    }

    public string FlagStatus {
      get { return obj.an(); }
      set { obj.iy(value); }
    }

    public bool DeliveryReceiptRequested {
      get { return obj.u(); }
      set { obj.q(value); }
    }

    public bool ReadReceiptRequested {
      get { return obj.q(); }
      set { obj.M(value); }
    }

    public bool IsRead {
      get { return obj.I(); }
      set { obj.y(value); }
    }

    public bool IsDraft {
      get { return obj.d(); }
      set { obj.n(value); }
    }

    public Object Clone() {
      return new OLMessageInfo((MailMessage)obj.Clone());
    }
  }
}
