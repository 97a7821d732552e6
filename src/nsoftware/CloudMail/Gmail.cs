/*
 * Wraps a Gmail client engine as a designer-friendly Component. Most properties and every
 * operation method forward to a private GmailClient held in obj, and any MailException thrown by
 * the engine is rethrown as CloudMailGmailException. The engine calls back through the Fire*
 * methods. Each one builds an event-args object, stamps it with the engine's charset name, and
 * raises the matching event, either directly or by posting it to the SynchronizationContext set in
 * InvokeThrough. The constructor creates syncObj and the engine before doing any license handling,
 * and the operation methods call RTKCheck before forwarding. Dispose releases the license object
 * and the engine.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Security.Permissions;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using GraphMail;
namespace nsoftware.CloudMail {
  // LicenseManager.Validate in the constructor looks up the provider through the LicenseProvider
  // attribute. DefaultEvent makes OnTransfer the event a designer opens by default.
  [LicenseProvider(typeof(nsoftware.CloudMail.GmailExtraValues))]
  [DefaultEvent("OnTransfer")]
  #pragma warning disable CS0168, CS0219, CS1591, CS0067
  public class Gmail : Component, IGmailEngineHost, IMailObject {
    /// <summary>
    /// Returns httpCtx if it is set, otherwise GetHttpContextBase(), and turns any exception into
    /// null. When the result is null, the constructor skips the web branch and takes the plain
    /// LicenseManager.Validate branch.
    /// </summary>
    private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
    private static object GetHttpContextBase() {
      return null;
    }
    /// <summary>
    /// The three shorter constructors pass null for whichever of container and rtk they lack and
    /// chain to the full constructor.
    /// </summary>
    public Gmail():this(null,null) {
    }
    public Gmail(String rtk) : this(null,rtk) {
    }
    public Gmail(IContainer container) : this(container, null) {
    }
    /// <summary>
    /// Becomes true only after RTKCheck's LicenseHelper.d call returns, so each instance makes that
    /// call at most once per successful run. The flag is per instance and is not synchronized.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Builds the engine first and then takes one of three license paths. With an explicit key, it
    /// stores the key and checks it at once. Under a non-null HTTP context at runtime, it validates
    /// under a temporary context and ignores the result. Otherwise it validates normally and keeps
    /// the License in lob.
    /// </summary>
    public Gmail(IContainer container, String rtk) {
      // Adding the component to the container lets the container dispose it along with its other
      // components.
      if (container != null) container.Add(this);
      try { 
        // syncObj must exist before the engine is built, because the engine receives it and
        // InvokeEvent later locks on it.
        syncObj = new object();
        obj = new GmailClient(this, syncObj);
        // These initial engine settings match the DefaultValue attributes on AutoDecodeParts
        // (true) and SSLProvider (sslpAutomatic). The designer omits values equal to their
        // defaults, so the two must stay in step.
        obj.SetProductName("CloudMail");
        obj.SetBuildNumber("8669");
        obj.SetDecodeData(true);
        obj.SetSslProvider((int)GmailSSLProviders.sslpAutomatic);
      } catch (MailException ce) {} 
      // A non-null rtk bypasses LicenseManager entirely. RTKCheck runs here, so a bad key fails at
      // construction rather than at the first operation.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide, so the lock on the LicenseManager type serializes the
        // swap-validate-restore sequence across all instances.
        lock (typeof(LicenseManager)) {
          LicenseContext prev = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // LockContext stops other code from replacing CurrentContext while validation runs.
            // UnlockContext must later receive the same licenseManagerLock object.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Gmail), this);
          } catch (Exception) {
          } finally {
            // The context is unlocked before the old one is restored, because LicenseManager
            // rejects setting CurrentContext while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prev;
          }
        }
      }
      else {
        // LicenseManager.Validate(Type, object) throws LicenseException when no valid license is
        // granted, so construction fails on this path. The returned License is kept for MyDispose.
        lob = LicenseManager.Validate(typeof(Gmail), this);
      }
    }
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("Cloud Mail 2022 - www.nsoftware.com")]
    [Editor("nsoftware.CloudMail.AboutGmailTypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About{ 
      // Returns a fixed string. The empty setter lets the property appear as editable in a
      // property grid without any value ever changing.
      get { return "Cloud Mail 2022 [Build 8669]"; }
      set { }
    }
    private String rtk;
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("GMail")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense{ 
      get { 
        // Returns a stored non-empty key as-is. Otherwise it asks LicenseHelper.s, swallows any
        // failure, caches the result in rtk, and returns "" instead of null.
        if (rtk != null && rtk.Length > 0) return rtk; else {
          try {
            // Passed by ref to satisfy the call's signature. Its value is not read afterwards.
            int tmp_extra_val_79 = 0;
            rtk = LicenseHelper.s(73, typeof(Gmail), ref tmp_extra_val_79);
          } catch (Exception e ) { 
          }
          return rtk ?? "";
        }
      }
      set { 
        // A null or empty value leaves rtk unchanged. "-" is non-empty, so it is first stored and
        // then cleared to null by the next statement. That makes the following get derive a key
        // again. For example, setting "-" after "ABC" leaves rtk null, not "ABC".
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
      }
    }
    /// <summary>
    /// rtk_pass is set only after LicenseHelper.d returns normally. If that call throws, the flag
    /// stays false and the next operation repeats the check.
    /// </summary>
    private void RTKCheck() { if (!rtk_pass) { LicenseHelper.d(73, typeof(Gmail), rtk); rtk_pass = true; } }
    /// <summary>
    /// Static key shared by every instance for LicenseManager.LockContext and UnlockContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object ();
    private static readonly object httpCtx = null;
    /// <summary>
    /// Holds the License returned by LicenseManager.Validate on the plain path. It stays null on
    /// the other two paths.
    /// </summary>
    private License lob;
    /// <summary>
    /// Disposes the License once and nulls it, so a repeated call skips it. The engine reference is
    /// not cleared, so obj.Dispose runs on every call.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
   
    /// <summary>
    /// The finally block guarantees base.Dispose runs even when MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try { 
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }
    /// <summary>
    /// Engine that performs all Gmail work. It is created with this instance as host and calls the
    /// Fire* methods below.
    /// </summary>
    private GmailClient obj;
    /// <summary>
    /// Lock object shared with the engine. InvokeEvent holds it while waiting for a marshalled
    /// handler.
    /// </summary>
    private Object syncObj;

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, GmailErrorEventArgs e);
    /// <summary>
    /// Called by the engine to raise OnError. Unlike the other Fire methods, a handler failure here
    /// goes only to obj.ReportHandlerError, because calling ReportEventError would raise OnError
    /// again from inside its own failure.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        GmailErrorEventArgs e = new GmailErrorEventArgs();
        // Each args object carries the engine's current charset name, read at fire time.
        e.Charset = obj.GetCharsetName();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          // Marshals only when InvokeThrough is set and the calling thread is not already running
          // in that context. Otherwise the handler runs synchronously on the engine's thread.
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnError, e);
          }
          else  OnError(this, e);
        }
        catch (Exception ex) {
          // Handler exceptions are wrapped with code -1 and handed back to the engine instead of
          // escaping into engine code.
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("This event fires once for each log message.")]
    public event OnLogHandler OnLog;
    public delegate void OnLogHandler(object sender, GmailLogEventArgs e);
    /// <summary>
    /// Raised once per log message. Its handler failures, like those of the other Fire methods
    /// below, are first raised as OnError through ReportEventError and then passed to the engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        GmailLogEventArgs e = new GmailLogEventArgs();
        e.Charset = obj.GetCharsetName();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnLog, e);
          }
          else  OnLog(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          // ReportEventError runs before ReportHandlerError, so OnError subscribers see the
          // failure before the engine acts on it.
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("Fired when a header is retrieved from the server.")]
    public event OnMessageHeaderHandler OnMessageHeader;
    public delegate void OnMessageHeaderHandler(object sender, GmailMessageHeaderEventArgs e);
    /// <summary>
    /// Raises OnMessageHeader with one header's field name and value per call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageHeader(string field, string value) {
      if (OnMessageHeader != null) {
        GmailMessageHeaderEventArgs e = new GmailMessageHeaderEventArgs();
        e.Charset = obj.GetCharsetName();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnMessageHeader, e);
          }
          else  OnMessageHeader(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the MessageHeader event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("Fired when a message is retrieved from the server.")]
    public event OnMessageInfoHandler OnMessageInfo;
    public delegate void OnMessageInfoHandler(object sender, GmailMessageInfoEventArgs e);
    /// <summary>
    /// Copies the engine's message summary fields, all strings except size, into the args unchanged
    /// before raising OnMessageInfo.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageInfo(string id, string threadId, string historyId, string internalDate, string subject, string labels, string from, string sentTo, string cc, string bcc, string snippet, int size) {
      if (OnMessageInfo != null) {
        GmailMessageInfoEventArgs e = new GmailMessageInfoEventArgs();
        e.Charset = obj.GetCharsetName();
        e._Id = id;
        e._ThreadId = threadId;
        e._HistoryId = historyId;
        e._InternalDate = internalDate;
        e._Subject = subject;
        e._Labels = labels;
        e._From = from;
        e._SentTo = sentTo;
        e._Cc = cc;
        e._Bcc = bcc;
        e._Snippet = snippet;
        e._Size = size;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnMessageInfo, e);
          }
          else  OnMessageInfo(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the MessageInfo event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("Fired when a message part is retrieved from the server.")]
    public event OnMessagePartHandler OnMessagePart;
    public delegate void OnMessagePartHandler(object sender, GmailMessagePartEventArgs e);
    /// <summary>
    /// Raises OnMessagePart with one part's id, attachment id, file name, content type, size and
    /// data.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessagePart(string id, string attachmentId, string filename, string contentType, int size, string data) {
      if (OnMessagePart != null) {
        GmailMessagePartEventArgs e = new GmailMessagePartEventArgs();
        e.Charset = obj.GetCharsetName();
        e._Id = id;
        e._AttachmentId = attachmentId;
        e._Filename = filename;
        e._ContentType = contentType;
        e._Size = size;
        e._Data = data;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnMessagePart, e);
          }
          else  OnMessagePart(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the MessagePart event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    public delegate void OnSSLServerAuthenticationHandler(object sender, GmailSSLServerAuthenticationEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        GmailSSLServerAuthenticationEventArgs e = new GmailSSLServerAuthenticationEventArgs();
        e.Charset = obj.GetCharsetName();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnSSLServerAuthentication, e);
          }
          else  OnSSLServerAuthentication(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
        // This write-back sits outside the try, so it runs even when the handler threw, keeping
        // any change made before the throw.
        accept[0] = e._Accept;
      }
	  }
	  [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    public delegate void OnSSLStatusHandler(object sender, GmailSSLStatusEventArgs e);
    /// <summary>
    /// Raises OnSSLStatus with one progress message per call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        GmailSSLStatusEventArgs e = new GmailSSLStatusEventArgs();
        e.Charset = obj.GetCharsetName();
        e._Message = message;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnSSLStatus, e);
          }
          else  OnSSLStatus(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }
	  [Description("This event is fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnTransferHandler(object sender, GmailTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        GmailTransferEventArgs e = new GmailTransferEventArgs();
        e.Charset = obj.GetCharsetName();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if (invoker != null && !Object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
            InvokeEvent(OnTransfer, e);
          }
          else  OnTransfer(this, e);
        }
        catch (Exception ex) {
          MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportHandlerError(ce);
        }
      }
	  }

    /// <summary>
    /// Raises OnError directly on the current thread with the wrapped exception's code and
    /// description. It does not go through InvokeThrough, and it does not set Charset.
    /// </summary>
    private void ReportEventError(MailException ce) {
      if (OnError != null) {
        GmailErrorEventArgs e = new GmailErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetDescription();
        OnError(this, e);
      }
    }
    /// <summary>
    /// Target context for marshalled events. Null means every event runs on the engine's calling
    /// thread.
    /// </summary>
    private SynchronizationContext invoker;

    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
    }

    /// <summary>
    /// Post is asynchronous, so this method holds syncObj and polls finished, calling
    /// MessageWaiter.Wait with syncObj and 10 between checks. finished is set in a finally block,
    /// so the wait ends even if the handler throws. Because that exception is raised in the target
    /// context, the caller's catch block does not see it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
          } finally { finished = true; }
        }, null);
        while (!finished) MessageWaiter.Wait(syncObj, 10);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Provides the raw attachment content.")]
    [Category("GMail")]
    [ReadOnly(true)]
    public byte[] AttachmentB {
      get {
    try {
        return obj.GetAttachmentBytes();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Provides the raw attachment content.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string Attachment {
      get { 
    try {
      return MailUtils.DecodeText(obj.GetAttachmentBytes(), obj.GetCharsetName());
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("An OAuth Authorization String.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string Authorization {
      get { 
    try {
      return obj.GetAccessToken();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetAccessToken(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Determines whether to automatically decode message parts.")]
    [Category("GMail")]
    [DefaultValue(true)]
    public bool AutoDecodeParts {
      get { 
    try {
      return obj.IsDecodeData();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetDecodeData(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("A set of properties related to firewall access.")]
    [Category("GMail")]
    public Firewall Firewall {
      get { 
    try {
      FirewallSettings settings = obj.GetFirewall();
      return (settings == null) ? null : new Firewall(settings);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetFirewall((value !=null) ? value.Unwrap() : null);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeFirewall() {
      return Firewall != null;
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("Provides the raw message content.")]
    [Category("GMail")]
    public byte[] MessageB {
      get {
    try {
        return obj.GetRawBytes();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Provides the raw message content.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string Message {
      get { 
    try {
      return MailUtils.DecodeText(obj.GetRawBytes(), obj.GetCharsetName());
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A semicolon separated list of files to attach to a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageAttachments {
      get { 
    try {
      return obj.GetAttachments();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetAttachments(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A comma separated list of recipients for blind carbon copies for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageBcc {
      get { 
    try {
      return obj.GetBcc();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetBcc(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The body content for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageBodyContent {
      get { 
    try {
      return obj.GetBody();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetBody(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The body content type for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageBodyContentType {
      get { 
    try {
      return obj.GetBodyType();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetBodyType(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A comma separated list of recipients for carbon copies for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageCc {
      get { 
    try {
      return obj.GetCc();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetCc(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("The total number of messages on the mailbox.")]
    [Category("GMail")]
    [DefaultValue(0)]
    public int MessageCount {
      get { 
    try {
      return obj.GetTotalMessages();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The author of a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageFrom {
      get { 
    try {
      return obj.GetFrom();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetFrom(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Collection of the headers of the message.")]
    [Category("GMail")]
    [Browsable(false)]
    public GLMessageHeaderList MessageHeaders {
      get { 
    try {
      return new GLMessageHeaderList(obj.GetHeaders(), false);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The index of the MessageInfo that should be used to populate the MessageHeaders and MessageParts collections.")]
    [Category("GMail")]
    [DefaultValue(0)]
    public int MessageIndex {
      get { 
     try {
       return obj.GetMessageIndex();
       }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
     try {
       obj.SelectMessage(value);
       }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Collection of information about retrieved messages.")]
    [Category("GMail")]
    [Browsable(false)]
    public GLMessageInfoList MessageInfo {
      get { 
    try {
      return new GLMessageInfoList(obj.GetMessages(), false);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The additional message headers for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageOtherHeaders {
      get { 
    try {
      return obj.GetCustomHeaders();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetCustomHeaders(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Description("Collection of message parts listed by the server.")]
    [Category("GMail")]
    public GLMessagePartList MessageParts {
      get { 
    try {
      return new GLMessagePartList(obj.GetParts(), true);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The subject of a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageSubject {
      get { 
    try {
      return obj.GetSubject();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetSubject(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A comma separated list of recipients for a message.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string MessageTo {
      get { 
    try {
      return obj.GetTo();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetTo(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The token to retrieve the next page with data.")]
    [Category("GMail")]
    [DefaultValue("")]
    public string NextPageToken {
      get { 
    try {
      return obj.GetPageToken();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetPageToken(value);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property holds the OAuth Settings.")]
    [Category("GMail")]
    public OAuthSettings OAuth {
      get { 
    try {
      OAuthConfig config = obj.GetOAuthState();
      return (config == null) ? null : new OAuthSettings(config);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeOAuth() {
      return false;
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property includes a set of properties related to proxy access.")]
    [Category("GMail")]
    public Proxy Proxy {
      get { 
    try {
      ProxySettings settings = obj.GetProxy();
      return (settings == null) ? null : new Proxy(settings);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetProxy((value !=null) ? value.Unwrap() : null);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeProxy() {
      return Proxy != null;
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Category("GMail")]
    [Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get { 
    try {
      CertificateHandle cert = obj.GetSslAcceptServerCert();
      return (cert == null) ? null : new Certificate(cert);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetSslAcceptServerCert((value !=null) ? value.Unwrap() : null);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during SSL negotiation.")]
    [Category("GMail")]
    [Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
      "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get { 
    try {
      CertificateHandle cert = obj.GetSslCert();
      return (cert == null) ? null : new Certificate(cert);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
    try {
      obj.SetSslCert((value !=null) ? value.Unwrap() : null);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [Category("GMail")]
    [DefaultValue(GmailSSLProviders.sslpAutomatic)]
    public GmailSSLProviders SSLProvider {
      get { 
     try {
       return (GmailSSLProviders) obj.GetSslProvider();
       }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
      set { 
     try {
       obj.SetSslProvider((int) value);
       }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    [Description("The server certificate for the last established connection.")]
    [Category("GMail")]
    public Certificate SSLServerCert {
      get { 
    try {
      CertificateHandle cert = obj.GetSslServerCert();
      return (cert == null) ? null : new Certificate(cert);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLServerCert() {
      return false;
    }
    
    
    /// <summary>
    /// Each operation from here on follows the same pattern: RTKCheck, a single engine call, and
    /// MailException rethrown as CloudMailGmailException.
    /// </summary>
    public void AddMessageLabels(string messageId, string labels) {
      RTKCheck();
    try {
      obj.AddLabels(messageId, labels);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to the engine's ImportMessage, with no arguments.
    /// </summary>
    public void AppendToMailbox() {
      RTKCheck();
    try {
      obj.ImportMessage();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to RefreshAccessToken on the engine.
    /// </summary>
    public void Authorize() {
      RTKCheck();
    try {
      obj.RefreshAccessToken();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public string Config(string configurationString) {
     // Four exact, case-sensitive keys are answered locally and return before RTKCheck runs. All
     // other strings, including null, go on to the engine.
     if (configurationString == "NodeID") return NodeIdProvider.s(); else if (configurationString == "BuildInfo") return "22.0.8669"; else if (configurationString == "MajorVersion") return "22"; else if (configurationString == "LicenseInfo") return LicenseHelper.H(73, typeof(Gmail), rtk, "");
      // Leading whitespace is trimmed and the prefix is matched case-insensitively. An '=' after
      // position 0 is required. For example, " usefipscompliantapi=true" calls LicenseHelper.L,
      // while "UseFIPSCompliantAPI" without '=' does not. Either way, the string still reaches
      // obj.Configure.
      if (configurationString != null && configurationString.TrimStart((char[])null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { LicenseHelper.L(rtk); }
      RTKCheck();
    try {
      return obj.Configure(configurationString);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }

    /// <summary>
    /// Forwards to the engine's GetProfile. The count is then read through MessageCount.
    /// </summary>
    public void CountMessages() {
      RTKCheck();
    try {
      obj.GetProfile();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void CreateDraft() {
      RTKCheck();
    try {
      obj.CreateDraft();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to TrashMessage. Restore calls UntrashMessage with an id.
    /// </summary>
    public void Delete(string messageId) {
      RTKCheck();
    try {
      obj.TrashMessage(messageId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void DeleteDraft(string draftId) {
      RTKCheck();
    try {
      obj.DeleteDraft(draftId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Passes the messageIds string to BatchDeleteMessages unchanged, with no splitting in this
    /// class.
    /// </summary>
    public void DeletePermanently(string messageIds) {
      RTKCheck();
    try {
      obj.BatchDeleteMessages(messageIds);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards both ids to the engine's GetAttachment. The call returns nothing here, and any data
    /// stays in the engine.
    /// </summary>
    public void FetchAttachment(string messageId, string attachmentId) {
      RTKCheck();
    try {
      obj.GetAttachment(messageId, attachmentId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void FetchMessage(string messageId) {
      RTKCheck();
    try {
      obj.FetchMessage(messageId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void FetchMessageHeaders(string messageId) {
      RTKCheck();
    try {
      obj.FetchMessageHeaders(messageId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void FetchMessageInfo(string messageId) {
      RTKCheck();
    try {
      obj.FetchMessageInfo(messageId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to GetRawMessage on the engine.
    /// </summary>
    public void FetchMessageRaw(string messageId) {
      RTKCheck();
    try {
      obj.GetRawMessage(messageId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Also goes through RTKCheck before reaching the engine's Interrupt.
    /// </summary>
    public void Interrupt() {
      RTKCheck();
    try {
      obj.Interrupt();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void ListDrafts(string filter) {
      RTKCheck();
    try {
      obj.ListDrafts(filter);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Both arguments are forwarded unchanged to ListMessages.
    /// </summary>
    public void ListMessages(string filter, string threadId) {
      RTKCheck();
    try {
      obj.ListMessages(filter, threadId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void RemoveMessageLabels(string messageId, string labels) {
      RTKCheck();
    try {
      obj.RemoveLabels(messageId, labels);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to the engine's Reset. The handlers, InvokeThrough and the license state held by
    /// this class are not touched.
    /// </summary>
    public void Reset() {
      RTKCheck();
    try {
      obj.Reset();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void Restore(string id) {
      RTKCheck();
    try {
      obj.UntrashMessage(id);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards the search key to SearchMessages.
    /// </summary>
    public void Search(string searchKey) {
      RTKCheck();
    try {
      obj.SearchMessages(searchKey);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Passes method, URL and body straight to SendHttpRequest.
    /// </summary>
    public void SendCustomRequest(string HTTPMethod, string URL, string postData) {
      RTKCheck();
    try {
      obj.SendHttpRequest(HTTPMethod, URL, postData);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    public void SendDraft(string draftId) {
      RTKCheck();
    try {
      obj.SendDraft(draftId);
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    /// <summary>
    /// Forwards to the engine's SendMessage, with no arguments.
    /// </summary>
    public void SendMail() {
      RTKCheck();
    try {
      obj.SendMessage();
      }
      catch (MailException e) {
        throw new CloudMailGmailException(e);
      }
    }
    #pragma warning restore CS0168, CS0219, CS1591, CS0067
  }
}
