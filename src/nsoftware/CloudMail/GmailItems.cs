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
    private GmailMessageRecord obj = null;

    public GLMessageInfo() {
      obj = new GmailMessageRecord();
    }

    internal GLMessageInfo(GmailMessageRecord obj) {
      this.obj = obj;
    }

    internal GmailMessageRecord Unwrap() {
      return obj;
    }

    public string Id {
      get { return obj.GetId(); }
      set { obj.SetId(value); }
    }

    public string ThreadId {
      get { return obj.GetThreadId(); }
      set { obj.SetThreadId(value); }
    }

    public string HistoryId {
      get { return obj.GetHistoryId(); }
      set { obj.SetHistoryId(value); }
    }

    public string InternalDate {
      get { return obj.GetInternalDate(); }
      set { obj.SetInternalDate(value); }
    }

    public string Subject {
      get { return obj.GetSubject(); }
      set { obj.SetSubject(value); }
    }

    /// <summary>
    /// The label ids (or names) of the message, separated by commas.
    /// </summary>
    public string Labels {
      get { return obj.GetLabels(); }
      set { obj.SetLabels(value); }
    }

    public string From {
      get { return obj.GetFrom(); }
      set { obj.SetFrom(value); }
    }

    public string SentTo {
      get { return obj.GetSentTo(); }
      set { obj.SetSentTo(value); }
    }

    public string Cc {
      get { return obj.GetCc(); }
      set { obj.SetCc(value); }
    }

    public string Bcc {
      get { return obj.GetBcc(); }
      set { obj.SetBcc(value); }
    }

    public string Snippet {
      get { return obj.GetSnippet(); }
      set { obj.SetSnippet(value); }
    }

    /// <summary>
    /// The estimated size of the message in bytes.
    /// </summary>
    public int Size {
      get { return obj.GetSize(); }
      set { obj.SetSize(value); }
    }

    public Object Clone() {
      GmailMessageRecord copy = new GmailMessageRecord();
      copy.SetId(obj.GetId());
      copy.SetThreadId(obj.GetThreadId());
      copy.SetHistoryId(obj.GetHistoryId());
      copy.SetInternalDate(obj.GetInternalDate());
      copy.SetSubject(obj.GetSubject());
      copy.SetLabels(obj.GetLabels());
      copy.SetFrom(obj.GetFrom());
      copy.SetSentTo(obj.GetSentTo());
      copy.SetCc(obj.GetCc());
      copy.SetBcc(obj.GetBcc());
      copy.SetSnippet(obj.GetSnippet());
      copy.SetSize(obj.GetSize());
      if (obj.GetParts() != null) copy.SetParts(obj.GetParts());
      if (obj.GetHeaders() != null) copy.SetHeaders(obj.GetHeaders());
      return new GLMessageInfo(copy);
    }
  }

  /// <summary>
  /// One header of the selected message.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GLMessageHeader : ICloneable {
    private NameValueRecord obj = null;

    public GLMessageHeader() {
      obj = new NameValueRecord();
    }

    internal GLMessageHeader(NameValueRecord obj) {
      this.obj = obj;
    }

    internal NameValueRecord Unwrap() {
      return obj;
    }

    public string Field {
      get { return obj.GetName(); }
      set { obj.SetName(value); }
    }

    public string Value {
      get { return obj.GetValue(); }
      set { obj.SetValue(value); }
    }

    public Object Clone() {
      NameValueRecord copy = new NameValueRecord();
      copy.SetName(obj.GetName());
      copy.SetValue(obj.GetValue());
      return new GLMessageHeader(copy);
    }
  }

  /// <summary>
  /// One part of the selected message, as listed by the server.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GLMessagePart : ICloneable {
    private GmailPartRecord obj = null;

    internal GLMessagePart(GmailPartRecord obj) {
      this.obj = obj;
    }

    internal GmailPartRecord Unwrap() {
      return obj;
    }

    /// <summary>
    /// The part id.
    /// </summary>
    public string Id {
      get { return obj.GetPartId(); }
    }

    /// <summary>
    /// The attachment id, when the part's body is held as an attachment on the server.
    /// </summary>
    public string AttachmentId {
      get { return obj.GetAttachmentId(); }
    }

    public string Filename {
      get { return obj.GetFileName(); }
    }

    public string ContentType {
      get { return obj.GetContentType(); }
    }

    public int Size {
      get { return obj.GetSize(); }
    }

    /// <summary>
    /// The part's data (decoded when AutoDecodeParts is set).
    /// </summary>
    public string Data {
      get { return obj.GetData(); }
    }

    public Object Clone() {
      GmailPartRecord copy = new GmailPartRecord();
      copy.SetPartId(obj.GetPartId());
      copy.SetAttachmentId(obj.GetAttachmentId());
      copy.SetFileName(obj.GetFileName());
      copy.SetContentType(obj.GetContentType());
      copy.SetSize(obj.GetSize());
      copy.SetData(obj.GetData());
      return new GLMessagePart(copy);
    }
  }
}
