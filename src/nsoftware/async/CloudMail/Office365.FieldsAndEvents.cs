using System;
using System.ComponentModel;
using System.Threading;
using GraphMail;
using nsoftware.CloudMail;

namespace nsoftware.@async.CloudMail {
  /// <summary>
  /// LicenseManager.Validate uses this provider when validating the component.
  /// </summary>
  [LicenseProvider(typeof(Office365ExtraValues))]
  [DefaultEvent("OnTransfer")]
  public partial class Office365 : Component, IMailClient, IConfigurable {
    private GraphMailClient obj;
    private object syncObj;
    private SynchronizationContext invoker;
    private bool disposed = false;
    private string rtk;
    private bool rtk_pass = false;
    private License lob = null;

    private OnAttachmentListHandler onAttachmentList;
    private OnCategoryListHandler onCategoryList;
    private OnErrorHandler onError;
    private OnFolderListHandler onFolderList;
    private OnLogHandler onLog;
    private OnMessageListHandler onMessageList;
    private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
    private OnSSLStatusHandler onSSLStatus;
    private OnTransferHandler onTransfer;

    // One guard per operation: calls of the same operation on this instance run one at a time.
    private readonly SemaphoreSlim AddAttachmentGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim AddItemAttachmentGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim AuthorizeGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim CopyGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim CopyFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim CreateCategoryGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim CreateDraftGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim CreateFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim DeleteGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim DeleteAttachmentGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim DeleteCategoryGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim DeleteFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim FetchAttachmentGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim FetchMessageGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim FetchMessageRawGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ForwardGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim GetCategoryGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim GetFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ListAttachmentsGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ListCategoriesGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ListChangesGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ListFoldersGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ListMessagesGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim MoveFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim MoveMessageGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim RenameFolderGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ReplyGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ReplyAllGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim SearchGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim SendCustomRequestGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim SendDraftGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim SendMailGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim SetAttachmentInStreamGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim UpdateGuard = new SemaphoreSlim(1, 1);
    private readonly SemaphoreSlim UpdateCategoryGuard = new SemaphoreSlim(1, 1);

    public Office365() : this(null, null) {}
    public Office365(string rtk) : this(null, rtk) {}
    public Office365(IContainer container) : this(container, null) {}

    /// <summary>
    /// All constructors end here, as in the sync component: the engine first, then the licence.
    /// </summary>
    public Office365(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        obj = new GraphMailClient(this, syncObj);
        // The starting values match the DefaultValue attributes of the receipt properties.
        obj.SetDeliveryReceiptRequested(false);
        obj.SetReadReceiptRequested(false);
        obj.SetSslProvider((int)Office365SSLProviders.sslpAutomatic);
      } catch (AsyncMailException) { }

      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Office365), this);
          } catch (Exception) {
            // ignore error
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        lob = LicenseManager.Validate(typeof(Office365), this);
      }
    }

    private static object GetHttpContext() {
      try {
        return httpCtx;
      } catch { return null; }
    }

    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Office365")]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try { int state = 0; rtk = LicenseKeyProvider.g(71, typeof(Office365), ref state); } catch (Exception) {}
        return rtk ?? "";
      }
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// The licence check runs until it passes once; a refused key throws every time.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseKeyProvider.d(71, typeof(Office365), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// An engine error that ends a call whose token was cancelled is the cancellation.
    /// </summary>
    private void CheckCancelException(AsyncMailException ex) {
      CancellationToken token = obj.GetCancellationToken();
      if (token.IsCancellationRequested) throw new OperationCanceledException(ex.GetDescription(), ex, token);
    }

    protected override void Dispose(bool disposing) {
      try {
        if (!disposed) {
          disposed = true;
          if (lob != null) {
            lob.Dispose();
            lob = null;
          }
          if (obj != null) obj.Dispose();
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAttachmentList(string id, string name, string contentType, string contentLocation, byte[] contentBytes, string contentId, string lastModifiedDateTime, bool isInline, int size) {
      if (onAttachmentList != null) {
        Office365AttachmentListEventArgs e = new Office365AttachmentListEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._Id = id;
        e._Name = name;
        e._ContentType = contentType;
        e._ContentLocation = contentLocation;
        e._ContentBytesB = contentBytes;
        e._ContentId = contentId;
        e._LastModifiedDateTime = lastModifiedDateTime;
        e._IsInline = isInline;
        e._Size = size;
        RaiseEvent(onAttachmentList, e, delegate { onAttachmentList(this, e); }, "AttachmentList");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCategoryList(string id, string displayName, string color) {
      if (onCategoryList != null) {
        Office365CategoryListEventArgs e = new Office365CategoryListEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._Id = id;
        e._DisplayName = displayName;
        e._Color = color;
        RaiseEvent(onCategoryList, e, delegate { onCategoryList(this, e); }, "CategoryList");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (onError != null) {
        Office365ErrorEventArgs e = new Office365ErrorEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        RaiseEvent(onError, e, delegate { onError(this, e); }, "Error");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFolderList(string id, string displayName, string parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount) {
      if (onFolderList != null) {
        Office365FolderListEventArgs e = new Office365FolderListEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._Id = id;
        e._DisplayName = displayName;
        e._ParentFolderId = parentFolderId;
        e._ChildFolderCount = childFolderCount;
        e._UnreadItemCount = unreadItemCount;
        e._TotalItemCount = totalItemCount;
        RaiseEvent(onFolderList, e, delegate { onFolderList(this, e); }, "FolderList");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (onLog != null) {
        Office365LogEventArgs e = new Office365LogEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        RaiseEvent(onLog, e, delegate { onLog(this, e); }, "Log");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageList(string id, string subject, string messageSender, string receivedDateTime, string sentDateTime, bool hasAttachments, string bodyContentType, string bodyContent, string bodyPreview) {
      if (onMessageList != null) {
        Office365MessageListEventArgs e = new Office365MessageListEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._Id = id;
        e._Subject = subject;
        e._MessageSender = messageSender;
        e._ReceivedDateTime = receivedDateTime;
        e._SentDateTime = sentDateTime;
        e._HasAttachments = hasAttachments;
        e._BodyContentType = bodyContentType;
        e._BodyContent = bodyContent;
        e._BodyPreview = bodyPreview;
        RaiseEvent(onMessageList, e, delegate { onMessageList(this, e); }, "MessageList");
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (onSSLServerAuthentication != null) {
        Office365SSLServerAuthenticationEventArgs e = new Office365SSLServerAuthenticationEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        RaiseEvent(onSSLServerAuthentication, e, delegate { onSSLServerAuthentication(this, e); }, "SSLServerAuthentication");
        // The handler's decision goes back to the engine.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (onSSLStatus != null) {
        Office365SSLStatusEventArgs e = new Office365SSLStatusEventArgs();
        e.Charset = ((ICharsetProvider)obj).GetCharset();
        e._Message = message;
        RaiseEvent(onSSLStatus, e, delegate { onSSLStatus(this, e); }, "SSLStatus");
      }
    }

    /// <summary>
    /// Runs a handler as FireTransfer does: through InvokeThrough when it is set and this thread
    /// is not on it. A handler's exception is reported through Error (except for Error itself)
    /// and handed to the engine, which ends the running operation with it.
    /// </summary>
    private void RaiseEvent(Delegate handler, EventArgs e, Action direct, string eventName) {
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(handler, e);
        }
        else {
          direct();
        }
      }
      catch (Exception ex) {
        AsyncMailException ce = new AsyncMailException(ex, -1, "An unhandled error occurred in the " + eventName + " event handler: " + ex.Message);
        if (eventName != "Error") ReportEventError(ce);
        obj.ReportHandlerError(ce);
      }
    }

    /// <summary>
    /// Adds or removes a handler without a lock: the combined list is stored only if no other
    /// thread changed the field meanwhile, otherwise the step is repeated.
    /// </summary>
    private static void ChangeHandler<T>(ref T field, T value, bool add) where T : Delegate {
      T original;
      do {
        original = field;
      } while (Interlocked.CompareExchange(ref field, (T)(add ? Delegate.Combine(original, value) : Delegate.Remove(original, value)), original) != original);
    }

    [Description("Fired when an attachment is retrieved from the server.")]
    public event OnAttachmentListHandler OnAttachmentList {
      add { ChangeHandler(ref onAttachmentList, value, true); }
      remove { ChangeHandler(ref onAttachmentList, value, false); }
    }

    [Description("Fired when an attachment is retrieved from the server.")]
    public event OnCategoryListHandler OnCategoryList {
      add { ChangeHandler(ref onCategoryList, value, true); }
      remove { ChangeHandler(ref onCategoryList, value, false); }
    }

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      add { ChangeHandler(ref onError, value, true); }
      remove { ChangeHandler(ref onError, value, false); }
    }

    [Description("Fired when a folder is retrieved by the server.")]
    public event OnFolderListHandler OnFolderList {
      add { ChangeHandler(ref onFolderList, value, true); }
      remove { ChangeHandler(ref onFolderList, value, false); }
    }

    [Description("This event fires once for each log message.")]
    public event OnLogHandler OnLog {
      add { ChangeHandler(ref onLog, value, true); }
      remove { ChangeHandler(ref onLog, value, false); }
    }

    [Description("Fired when a message is retrieved from the server.")]
    public event OnMessageListHandler OnMessageList {
      add { ChangeHandler(ref onMessageList, value, true); }
      remove { ChangeHandler(ref onMessageList, value, false); }
    }

    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
      add { ChangeHandler(ref onSSLServerAuthentication, value, true); }
      remove { ChangeHandler(ref onSSLServerAuthentication, value, false); }
    }

    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus {
      add { ChangeHandler(ref onSSLStatus, value, true); }
      remove { ChangeHandler(ref onSSLStatus, value, false); }
    }

    [Description("This event is fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer {
      add { ChangeHandler(ref onTransfer, value, true); }
      remove { ChangeHandler(ref onTransfer, value, false); }
    }

    public delegate void OnAttachmentListHandler(object sender, Office365AttachmentListEventArgs e);

    public delegate void OnCategoryListHandler(object sender, Office365CategoryListEventArgs e);

    public delegate void OnErrorHandler(object sender, Office365ErrorEventArgs e);

    public delegate void OnFolderListHandler(object sender, Office365FolderListEventArgs e);

    public delegate void OnLogHandler(object sender, Office365LogEventArgs e);

    public delegate void OnMessageListHandler(object sender, Office365MessageListEventArgs e);

    public delegate void OnSSLServerAuthenticationHandler(object sender, Office365SSLServerAuthenticationEventArgs e);

    public delegate void OnSSLStatusHandler(object sender, Office365SSLStatusEventArgs e);

    public delegate void OnTransferHandler(object sender, Office365TransferEventArgs e);
  }
}
