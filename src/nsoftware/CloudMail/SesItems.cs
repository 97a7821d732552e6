using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// A file attached to an outgoing message. Its content comes from File, from InputStream or from
  /// Data, in that order of preference.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class FileAttachment : ICloneable, IDisposable {
    private MailAttachment obj = null;

    public FileAttachment() {
      obj = new MailAttachment();
    }

    public FileAttachment(string file) {
      obj = new MailAttachment(file);
    }

    public FileAttachment(string name, string file) {
      obj = new MailAttachment(name, file);
    }

    public FileAttachment(string name, Stream inputStream) {
      obj = new MailAttachment(name, AttachmentStream.From(inputStream));
    }

    public FileAttachment(string name, Stream inputStream, string encoding) {
      obj = new MailAttachment(name, AttachmentStream.From(inputStream), encoding);
    }

    internal FileAttachment(MailAttachment obj) {
      this.obj = obj;
    }

    internal MailAttachment Unwrap() {
      return obj;
    }

    public byte[] DataB {
      get {
        try {
          return obj.GetData();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetData(value != null ? (byte[])value.Clone() : null);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// The content as text in the attachment's encoding.
    /// </summary>
    public string Data {
      get {
        try {
          return MailUtils.DecodeText(obj.GetData(), obj.GetEncoding());
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          string charset = obj.GetEncoding();
          Encoding encoding = (charset == null || charset.Length == 0) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
          obj.SetData(value == null ? null : encoding.GetBytes(value));
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    public void SetData(byte[] data, int offset, int length) {
      try {
        obj.SetData(data, offset, length);
      } catch (MailException ex) {
        throw new CloudMailException(ex);
      }
    }

    [DefaultValue("")]
    public string File {
      get {
        try {
          return obj.GetFile();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetFile(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream {
      get {
        try {
          return obj.GetInputStream();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetInputStream(AttachmentStream.From(value));
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetName(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    public void Dispose() {
      if (obj != null && obj is IDisposable) {
        ((IDisposable)(Object)obj).Dispose();
      }
      obj = null;
    }

    public Object Clone() {
      return new FileAttachment((MailAttachment)obj.Clone());
    }
  }

  /// <summary>
  /// An image embedded in the HTML message. The HTML refers to it as "cid:" followed by Id; its
  /// content comes from InputStream, File or ImageData, in that order of preference.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class HTMLImage : ICloneable {
    private MailAttachment obj = null;

    public HTMLImage() {
      obj = new MailAttachment();
    }

    public HTMLImage(string id, string file) : this() {
      obj.SetContentId(id);
      obj.SetFile(file);
    }

    internal HTMLImage(MailAttachment obj) {
      this.obj = obj;
    }

    internal MailAttachment Unwrap() {
      return obj;
    }

    /// <summary>
    /// The content id the HTML refers to.
    /// </summary>
    [DefaultValue("")]
    public string Id {
      get { return obj.GetContentId(); }
      set { obj.SetContentId(value); }
    }

    [DefaultValue("")]
    public string File {
      get { return obj.GetFile(); }
      set { obj.SetFile(value); }
    }

    /// <summary>
    /// The name of the image part; its MIME type follows from the name's extension.
    /// </summary>
    [DefaultValue("")]
    public string Name {
      get { return obj.GetName(); }
      set { obj.SetName(value); }
    }

    public byte[] ImageData {
      get { return obj.GetData(); }
      set { obj.SetData(value != null ? (byte[])value.Clone() : null); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream {
      get { return obj.GetInputStream(); }
      set { obj.SetInputStream(AttachmentStream.From(value)); }
    }

    public Object Clone() {
      return new HTMLImage((MailAttachment)obj.Clone());
    }
  }

  /// <summary>
  /// A recipient of the message.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class MessageRecipient : ICloneable {
    private RecipientInfo obj = null;

    public MessageRecipient() {
      obj = new RecipientInfo();
    }

    internal MessageRecipient(RecipientInfo obj) {
      this.obj = obj;
    }

    internal RecipientInfo Unwrap() {
      return obj;
    }

    [DefaultValue("")]
    public string Address {
      get { return obj.GetEmailAddress(); }
      set { obj.SetEmailAddress(value); }
    }

    [DefaultValue("")]
    public string Name {
      get { return obj.GetDisplayName(); }
      set { obj.SetDisplayName(value); }
    }

    /// <summary>
    /// "To", "Cc" or "Bcc".
    /// </summary>
    [DefaultValue("")]
    public string RecipientType {
      get { return obj.GetRecipientType(); }
      set { obj.SetRecipientType(value); }
    }

    public Object Clone() {
      return new MessageRecipient((RecipientInfo)obj.Clone());
    }
  }

  /// <summary>
  /// An identity (email address or domain) of the account, with the attributes the last request
  /// returned for it.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class AmazonSESIdentity : ICloneable {
    private IdentityRecord obj = null;

    internal AmazonSESIdentity(IdentityRecord obj) {
      this.obj = obj;
    }

    internal IdentityRecord Unwrap() {
      return obj;
    }

    public string Identity {
      get { return obj.GetIdentity(); }
    }

    public string VerificationStatus {
      get { return obj.GetVerificationStatus(); }
    }

    public string VerificationToken {
      get { return obj.GetVerificationToken(); }
    }

    public bool DkimEnabled {
      get { return String.Equals(obj.GetDkimEnabled(), "true", StringComparison.OrdinalIgnoreCase); }
    }

    public string DkimVerificationStatus {
      get { return obj.GetDkimVerificationStatus(); }
    }

    /// <summary>
    /// The DKIM tokens, separated by commas.
    /// </summary>
    public string DkimTokens {
      get { return obj.GetDkimTokens(); }
    }

    public string BounceTopic {
      get { return obj.GetBounceTopic(); }
    }

    public string ComplaintTopic {
      get { return obj.GetComplaintTopic(); }
    }

    public string DeliveryTopic {
      get { return obj.GetDeliveryTopic(); }
    }

    public bool ForwardingEnabled {
      get { return String.Equals(obj.GetForwardingEnabled(), "true", StringComparison.OrdinalIgnoreCase); }
    }

    public Object Clone() {
      return new AmazonSESIdentity((IdentityRecord)obj.Clone());
    }
  }

  /// <summary>
  /// One sending statistics data point (a 15 minute interval). The values are kept as the service
  /// wrote them.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class AmazonSESSendDataPoint : ICloneable {
    private SendDataPoint obj = null;

    internal AmazonSESSendDataPoint(SendDataPoint obj) {
      this.obj = obj;
    }

    internal SendDataPoint Unwrap() {
      return obj;
    }

    public string Timestamp {
      get { return obj.GetTimestamp(); }
    }

    public string DeliveryAttempts {
      get { return obj.GetDeliveryAttempts(); }
    }

    public string Bounces {
      get { return obj.GetBounces(); }
    }

    public string Complaints {
      get { return obj.GetComplaints(); }
    }

    public string Rejects {
      get { return obj.GetRejects(); }
    }

    public Object Clone() {
      return new AmazonSESSendDataPoint((SendDataPoint)obj.Clone());
    }
  }
}
