using System;
using GraphMail;

// Event arguments of the sync components. The Fire methods fill the fields; Charset is the engine's
// charset when the event was raised, and byte fields are also shown as text decoded with it.
namespace nsoftware.CloudMail {
  public class GmailErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }

  public class GmailLogEventArgs : EventArgs {
    internal string Charset;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;

    public int LogLevel {
      get { return _LogLevel; }
    }

    public string Message {
      get { return _Message; }
    }

    public string LogType {
      get { return _LogType; }
    }
  }

  public class GmailSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    public string CertEncoded {
      get { return MailUtils.DecodeText(_CertEncodedB, Charset); }
    }

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }

    public string CertIssuer {
      get { return _CertIssuer; }
    }

    public string Status {
      get { return _Status; }
    }

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }

  public class GmailSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;

    public string Message {
      get { return _Message; }
    }
  }

  public class Office365ErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }

  public class Office365LogEventArgs : EventArgs {
    internal string Charset;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;

    public int LogLevel {
      get { return _LogLevel; }
    }

    public string Message {
      get { return _Message; }
    }

    public string LogType {
      get { return _LogType; }
    }
  }

  public class Office365SSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    public string CertEncoded {
      get { return MailUtils.DecodeText(_CertEncodedB, Charset); }
    }

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }

    public string CertIssuer {
      get { return _CertIssuer; }
    }

    public string Status {
      get { return _Status; }
    }

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }

  public class Office365SSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;

    public string Message {
      get { return _Message; }
    }
  }

  public class AmazonsesErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }

  public class AmazonsesLogEventArgs : EventArgs {
    internal string Charset;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;

    public int LogLevel {
      get { return _LogLevel; }
    }

    public string Message {
      get { return _Message; }
    }

    public string LogType {
      get { return _LogType; }
    }
  }

  public class AmazonsesSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    public string CertEncoded {
      get { return MailUtils.DecodeText(_CertEncodedB, Charset); }
    }

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }

    public string CertIssuer {
      get { return _CertIssuer; }
    }

    public string Status {
      get { return _Status; }
    }

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }

  public class AmazonsesSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;

    public string Message {
      get { return _Message; }
    }
  }

  public class CloudmailerErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }

  public class CloudmailerLogEventArgs : EventArgs {
    internal string Charset;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;

    public int LogLevel {
      get { return _LogLevel; }
    }

    public string Message {
      get { return _Message; }
    }

    public string LogType {
      get { return _LogType; }
    }
  }

  public class CloudmailerSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    public string CertEncoded {
      get { return MailUtils.DecodeText(_CertEncodedB, Charset); }
    }

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }

    public string CertSubject {
      get { return _CertSubject; }
    }

    public string CertIssuer {
      get { return _CertIssuer; }
    }

    public string Status {
      get { return _Status; }
    }

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }

  public class CloudmailerSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;

    public string Message {
      get { return _Message; }
    }
  }

  public class GmailTransferEventArgs : EventArgs {
    internal string Charset;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal byte[] _TextB;

    public int Direction {
      get { return _Direction; }
    }

    public long BytesTransferred {
      get { return _BytesTransferred; }
    }

    public int PercentDone {
      get { return _PercentDone; }
    }

    public string Text {
      get { return MailUtils.DecodeText(_TextB, Charset); }
    }

    public byte[] TextB {
      get { return _TextB; }
    }
  }

  public class Office365TransferEventArgs : EventArgs {
    internal string Charset;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal byte[] _TextB;

    public int Direction {
      get { return _Direction; }
    }

    public long BytesTransferred {
      get { return _BytesTransferred; }
    }

    public int PercentDone {
      get { return _PercentDone; }
    }

    public string Text {
      get { return MailUtils.DecodeText(_TextB, Charset); }
    }

    public byte[] TextB {
      get { return _TextB; }
    }
  }

  public class GmailMessageHeaderEventArgs : EventArgs {
    internal string Charset;
    internal string _Field;
    internal string _Value;

    public string Field {
      get { return _Field; }
    }

    public string Value {
      get { return _Value; }
    }
  }

  public class GmailMessageInfoEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _ThreadId;
    internal string _HistoryId;
    internal string _InternalDate;
    internal string _Subject;
    internal string _Labels;
    internal string _From;
    internal string _SentTo;
    internal string _Cc;
    internal string _Bcc;
    internal string _Snippet;
    internal int _Size;

    public string Id {
      get { return _Id; }
    }

    public string ThreadId {
      get { return _ThreadId; }
    }

    public string HistoryId {
      get { return _HistoryId; }
    }

    public string InternalDate {
      get { return _InternalDate; }
    }

    public string Subject {
      get { return _Subject; }
    }

    public string Labels {
      get { return _Labels; }
    }

    public string From {
      get { return _From; }
    }

    public string SentTo {
      get { return _SentTo; }
    }

    public string Cc {
      get { return _Cc; }
    }

    public string Bcc {
      get { return _Bcc; }
    }

    public string Snippet {
      get { return _Snippet; }
    }

    public int Size {
      get { return _Size; }
    }
  }

  public class GmailMessagePartEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _AttachmentId;
    internal string _Filename;
    internal string _ContentType;
    internal int _Size;
    internal string _Data;

    public string Id {
      get { return _Id; }
    }

    public string AttachmentId {
      get { return _AttachmentId; }
    }

    public string Filename {
      get { return _Filename; }
    }

    public string ContentType {
      get { return _ContentType; }
    }

    public int Size {
      get { return _Size; }
    }

    public string Data {
      get { return _Data; }
    }
  }

  public class Office365AttachmentListEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _Name;
    internal string _ContentType;
    internal string _ContentLocation;
    internal byte[] _ContentBytesB;
    internal string _ContentId;
    internal string _LastModifiedDateTime;
    internal bool _IsInline;
    internal int _Size;

    public string Id {
      get { return _Id; }
    }

    public string Name {
      get { return _Name; }
    }

    public string ContentType {
      get { return _ContentType; }
    }

    public string ContentLocation {
      get { return _ContentLocation; }
    }

    public string ContentBytes {
      get { return MailUtils.DecodeText(_ContentBytesB, Charset); }
    }

    public byte[] ContentBytesB {
      get { return _ContentBytesB; }
    }

    public string ContentId {
      get { return _ContentId; }
    }

    public string LastModifiedDateTime {
      get { return _LastModifiedDateTime; }
    }

    public bool IsInline {
      get { return _IsInline; }
    }

    public int Size {
      get { return _Size; }
    }
  }

  public class Office365CategoryListEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _DisplayName;
    internal string _Color;

    public string Id {
      get { return _Id; }
    }

    public string DisplayName {
      get { return _DisplayName; }
    }

    public string Color {
      get { return _Color; }
    }
  }

  public class Office365FolderListEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _DisplayName;
    internal string _ParentFolderId;
    internal int _ChildFolderCount;
    internal int _UnreadItemCount;
    internal int _TotalItemCount;

    public string Id {
      get { return _Id; }
    }

    public string DisplayName {
      get { return _DisplayName; }
    }

    public string ParentFolderId {
      get { return _ParentFolderId; }
    }

    public int ChildFolderCount {
      get { return _ChildFolderCount; }
    }

    public int UnreadItemCount {
      get { return _UnreadItemCount; }
    }

    public int TotalItemCount {
      get { return _TotalItemCount; }
    }
  }

  public class Office365MessageListEventArgs : EventArgs {
    internal string Charset;
    internal string _Id;
    internal string _Subject;
    internal string _MessageSender;
    internal string _ReceivedDateTime;
    internal string _SentDateTime;
    internal bool _HasAttachments;
    internal string _BodyContentType;
    internal string _BodyContent;
    internal string _BodyPreview;

    public string Id {
      get { return _Id; }
    }

    public string Subject {
      get { return _Subject; }
    }

    public string MessageSender {
      get { return _MessageSender; }
    }

    public string ReceivedDateTime {
      get { return _ReceivedDateTime; }
    }

    public string SentDateTime {
      get { return _SentDateTime; }
    }

    public bool HasAttachments {
      get { return _HasAttachments; }
    }

    public string BodyContentType {
      get { return _BodyContentType; }
    }

    public string BodyContent {
      get { return _BodyContent; }
    }

    public string BodyPreview {
      get { return _BodyPreview; }
    }
  }

  public class AmazonsesIdentityListEventArgs : EventArgs {
    internal string Charset;
    internal string _Identity;

    public string Identity {
      get { return _Identity; }
    }
  }
}
