using System;
using System.ComponentModel;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// One message listed or fetched by Gmail. The engine record keeps the fields in setters named
  /// for other purposes (see GmailClient.ParseMessage); each property below uses the pair that
  /// field is stored in.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GLMessageInfo : ICloneable {
    private MessageSummary obj = null;

    public GLMessageInfo() {
      obj = new MessageSummary();
    }

    internal GLMessageInfo(MessageSummary obj) {
      this.obj = obj;
    }

    internal MessageSummary Unwrap() {
      return obj;
    }

    public string Id {
      get { return obj.GetSubject(); }
      set { obj.SetSubject(value); }
    }

    public string ThreadId {
      get { return obj.GetFrom(); }
      set { obj.SetFrom(value); }
    }

    public string HistoryId {
      get { return obj.GetTo(); }
      set { obj.SetTo(value); }
    }

    public string InternalDate {
      get { return obj.GetCc(); }
      set { obj.SetCc(value); }
    }

    public string Subject {
      get { return obj.GetBcc(); }
      set { obj.SetBcc(value); }
    }

    /// <summary>
    /// The label ids (or names) of the message, separated by commas.
    /// </summary>
    public string Labels {
      get { return obj.GetReplyTo(); }
      set { obj.SetReplyTo(value); }
    }

    public string From {
      get { return obj.GetCharset(); }
      set { obj.SetCharset(value); }
    }

    public string SentTo {
      get { return obj.GetMessageId(); }
      set { obj.SetMessageId(value); }
    }

    public string Cc {
      get { return obj.GetDate(); }
      set { obj.SetDate(value); }
    }

    public string Bcc {
      get { return obj.GetBody(); }
      set { obj.SetBody(value); }
    }

    public string Snippet {
      get { return obj.GetHtmlBody(); }
      set { obj.SetHtmlBody(value); }
    }

    /// <summary>
    /// The estimated size of the message in bytes.
    /// </summary>
    public int Size {
      get { return obj.GetPriority(); }
      set { obj.SetPriority(value); }
    }

    public Object Clone() {
      MessageSummary copy = new MessageSummary();
      copy.SetSubject(obj.GetSubject());
      copy.SetFrom(obj.GetFrom());
      copy.SetTo(obj.GetTo());
      copy.SetCc(obj.GetCc());
      copy.SetBcc(obj.GetBcc());
      copy.SetReplyTo(obj.GetReplyTo());
      copy.SetCharset(obj.GetCharset());
      copy.SetMessageId(obj.GetMessageId());
      copy.SetDate(obj.GetDate());
      copy.SetBody(obj.GetBody());
      copy.SetHtmlBody(obj.GetHtmlBody());
      copy.SetPriority(obj.GetPriority());
      if (obj.GetAttachments() != null) copy.SetAttachments(obj.GetAttachments());
      if (obj.GetHeaders() != null) copy.SetHeaders(obj.GetHeaders());
      return new GLMessageInfo(copy);
    }
  }

  /// <summary>
  /// One header of the selected message.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GLMessageHeader : ICloneable {
    private LoginCredentials obj = null;

    public GLMessageHeader() {
      obj = new LoginCredentials();
    }

    internal GLMessageHeader(LoginCredentials obj) {
      this.obj = obj;
    }

    internal LoginCredentials Unwrap() {
      return obj;
    }

    public string Field {
      get { return obj.GetUserName(); }
      set { obj.SetUserName(value); }
    }

    public string Value {
      get { return obj.GetPassword(); }
      set { obj.SetPassword(value); }
    }

    public Object Clone() {
      LoginCredentials copy = new LoginCredentials();
      copy.SetUserName(obj.GetUserName());
      copy.SetPassword(obj.GetPassword());
      return new GLMessageHeader(copy);
    }
  }

  /// <summary>
  /// One part of the selected message, as listed by the server.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GLMessagePart : ICloneable {
    private AttachmentInfo obj = null;

    internal GLMessagePart(AttachmentInfo obj) {
      this.obj = obj;
    }

    internal AttachmentInfo Unwrap() {
      return obj;
    }

    /// <summary>
    /// The part id.
    /// </summary>
    public string Id {
      get { return obj.GetFileName(); }
    }

    /// <summary>
    /// The attachment id, when the part's body is held as an attachment on the server.
    /// </summary>
    public string AttachmentId {
      get { return obj.GetContentType(); }
    }

    public string Filename {
      get { return obj.GetDescription(); }
    }

    public string ContentType {
      get { return obj.GetEncoding(); }
    }

    public int Size {
      get { return obj.GetSize(); }
    }

    /// <summary>
    /// The part's data (decoded when AutoDecodeParts is set).
    /// </summary>
    public string Data {
      get { return obj.GetContentId(); }
    }

    public Object Clone() {
      AttachmentInfo copy = new AttachmentInfo();
      copy.SetFileName(obj.GetFileName());
      copy.SetContentType(obj.GetContentType());
      copy.SetDescription(obj.GetDescription());
      copy.SetEncoding(obj.GetEncoding());
      copy.SetSize(obj.GetSize());
      copy.SetContentId(obj.GetContentId());
      return new GLMessagePart(copy);
    }
  }
}
