/*
 * Wraps a mail engine (the MailGraphClient in obj) as a designer-friendly component. Every
 * property and operation forwards to that engine and turns its MailException into a
 * CloudMailOffice365Exception. The engine reports results back through the public Fire methods.
 * Each one builds an event-argument object and runs the attached handlers, either on the calling
 * thread or, when InvokeThrough names another SynchronizationContext, by posting to it and waiting
 * until the handler finishes. The constructor configures the engine and runs license validation.
 * Each operation method calls RTKCheck before delegating, and Dispose releases the license object
 * and then the engine.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using GraphMail;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;


namespace nsoftware.CloudMail {
	/// <summary>
	/// LicenseManager.Validate reads the LicenseProvider attribute to find its provider, so both
	/// validation branches in the constructor depend on it. DefaultEvent tells designers to wire
	/// OnTransfer when the component is double-clicked.
	/// </summary>
	[LicenseProvider(typeof(Office365ExtraValues))]
	[DefaultEvent("OnTransfer")]
	
	public class Office365 : Component, IGraphEngineHost, IMailObject {
	/// <summary>
	/// This static key is passed to both LockContext and UnlockContext in the ASP.NET branch of the
	/// constructor. LicenseManager only unlocks with the same object that locked it, so the two
	/// calls must share this one instance across all components.
	/// </summary>
	private static readonly object licenseManagerLock = new object();

	/// <summary>
	/// The engine calls this once per attachment it lists. The argument object is built only when a
	/// handler is attached, so with no subscriber the call costs nothing. A handler exception is
	/// wrapped with code -1, raised on the Error event and handed to the engine, so it is never
	/// thrown back into the engine's own loop.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireAttachmentList(string id, string name, string contentType, string contentLocation, byte[] contentBytes, string contentId, string lastModifiedDateTime, bool isInline, int size)
	{
		if (onAttachmentList != null) {
			Office365AttachmentListEventArgs e = new Office365AttachmentListEventArgs();
			// The charset is copied onto each argument object so that its string accessors can
			// convert between the text fields and their byte forms the same way the engine does.
			e.Charset = obj.GetCharsetName();
			e._Id = id;
			e._Name = name;
			e._ContentType = contentType;
			e._ContentLocation = contentLocation;
			e._ContentBytesB = contentBytes;
			e._ContentId = contentId;
			e._LastModifiedDateTime = lastModifiedDateTime;
			e._IsInline = isInline;
			e._Size = size;
			try {
				// Posting is needed only when the handler must run on a different context. With no
				// invoker, or when the caller already runs on that context, the handler is called
				// directly; posting from inside the target context and then waiting would stall.
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onAttachmentList, e);
				} else { onAttachmentList(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the AttachmentList event handler: " + ex.Message);
				// ReportEventError raises the Error event directly. obj.ReportHandlerError then
				// lets the engine record or act on the same failure.
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// Called by the engine for each category it lists, with the id, display name and colour of one
	/// category. It follows the same guarded, marshalled call and error wrapping as
	/// FireAttachmentList.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCategoryList(string id, string displayName, string color)
	{
		if (onCategoryList != null) {
			Office365CategoryListEventArgs e = new Office365CategoryListEventArgs();
			e.Charset = obj.GetCharsetName();
			e._Id = id;
			e._DisplayName = displayName;
			e._Color = color;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onCategoryList, e);
				} else { onCategoryList(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the CategoryList event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// Unlike the other Fire methods, the catch block here does not call ReportEventError. A
	/// throwing Error handler is therefore not invoked a second time for its own failure, which
	/// would repeat for as long as it kept throwing; the failure goes only to the engine.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		if (onError != null) {
			Office365ErrorEventArgs e = new Office365ErrorEventArgs();
			e.Charset = obj.GetCharsetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onError, e);
				} else { onError(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// One call per folder listed by the engine. The three counts are passed through unchanged from
	/// the engine as ints.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFolderList(string id, string displayName, string parentFolderId, int childFolderCount, int unreadItemCount, int totalItemCount)
	{
		if (onFolderList != null) {
			Office365FolderListEventArgs e = new Office365FolderListEventArgs();
			e.Charset = obj.GetCharsetName();
			e._Id = id;
			e._DisplayName = displayName;
			e._ParentFolderId = parentFolderId;
			e._ChildFolderCount = childFolderCount;
			e._UnreadItemCount = unreadItemCount;
			e._TotalItemCount = totalItemCount;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onFolderList, e);
				} else { onFolderList(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the FolderList event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// Carries the engine's log lines. logLevel and logType are passed through as given, with no
	/// filtering in this class, so any level filtering happens in the engine or the handler.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(int logLevel, string message, string logType)
	{
		if (onLog != null) {
			Office365LogEventArgs e = new Office365LogEventArgs();
			e.Charset = obj.GetCharsetName();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onLog, e);
				} else { onLog(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// One call per listed message. The dates arrive as strings and are stored untouched, so
	/// parsing them is up to the handler.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireMessageList(string id, string subject, string messageSender, string receivedDateTime, string sentDateTime, bool hasAttachments, string bodyContentType, string bodyContent, string bodyPreview)
	{
		if (onMessageList != null) {
			Office365MessageListEventArgs e = new Office365MessageListEventArgs();
			e.Charset = obj.GetCharsetName();
			e._Id = id;
			e._Subject = subject;
			e._MessageSender = messageSender;
			e._ReceivedDateTime = receivedDateTime;
			e._SentDateTime = sentDateTime;
			e._HasAttachments = hasAttachments;
			e._BodyContentType = bodyContentType;
			e._BodyContent = bodyContent;
			e._BodyPreview = bodyPreview;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onMessageList, e);
				} else { onMessageList(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the MessageList event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// accept is an in/out slot: element 0 seeds e._Accept before the handler runs, and the
	/// handler's final choice is written back afterwards, so the engine sees the decision after
	/// this returns. The array must have at least one element. The write-back sits after the try
	/// block, so it happens even when the handler threw. With no handler attached, accept[0] keeps
	/// the engine's value.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if (onSSLServerAuthentication != null) {
			Office365SSLServerAuthenticationEventArgs e = new Office365SSLServerAuthenticationEventArgs();
			e.Charset = obj.GetCharsetName();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// Element 0 is read before any handler runs, so an empty array fails here rather than
			// in handler code.
			e._Accept = accept[0];
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onSSLServerAuthentication, e);
				} else { onSSLServerAuthentication(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
			// This relies on InvokeEvent blocking until the posted handler completes. Otherwise a
			// handler running on another context could change _Accept after this line had already
			// copied it back.
			accept[0] = e._Accept;
		}

	}

	/// <summary>
	/// Passes progress text from the secure connection to the handler as a single message string.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message)
	{
		if (onSSLStatus != null) {
			Office365SSLStatusEventArgs e = new Office365SSLStatusEventArgs();
			e.Charset = obj.GetCharsetName();
			e._Message = message;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onSSLStatus, e);
				} else { onSSLStatus(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}

	/// <summary>
	/// direction, byte count and percent are passed through as the engine computed them. text is
	/// the raw chunk, kept as bytes; the charset set just below lets the argument object turn it
	/// into text.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
	{
		if (onTransfer != null) {
			Office365TransferEventArgs e = new Office365TransferEventArgs();
			e.Charset = obj.GetCharsetName();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(onTransfer, e);
				} else { onTransfer(this, e); }
			} catch (Exception ex) {
				MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				ReportEventError(ce);
				obj.ReportHandlerError(ce);
			}
		}

	}
	
	/// <summary>
	/// The engine that does all protocol work. Each property and method of this class delegates to
	/// it, and it calls the Fire methods back on this instance through IGraphEngineHost.
	/// </summary>
	private MailGraphClient obj;
    /// <summary>
    /// Shared lock object: it is given to the engine at construction and is also the monitor
    /// InvokeEvent holds while waiting, so event marshalling and the engine's own locking use the
    /// same object.
    /// </summary>
    private object syncObj;
	/// <summary>
	/// Holds the runtime license string. It is set by the constructor, by the RuntimeLicense
	/// setter, or lazily by the RuntimeLicense getter, and it is passed to the LicenseHelper calls
	/// in RTKCheck and Config.
	/// </summary>
	private string rtk;

	/// <summary>
	/// Backing delegates for the public events. They are changed only through the compare-and-swap
	/// loops in the event accessors and are read once per Fire call.
	/// </summary>
	private Office365.OnAttachmentListHandler onAttachmentList;
	private Office365.OnCategoryListHandler onCategoryList;
	private Office365.OnErrorHandler onError;
	private Office365.OnFolderListHandler onFolderList;
	private Office365.OnLogHandler onLog;
	private Office365.OnMessageListHandler onMessageList;
	private Office365.OnSSLServerAuthenticationHandler onSSLServerAuthentication;
	private Office365.OnSSLStatusHandler onSSLStatus;
	private Office365.OnTransferHandler onTransfer;

    /// <summary>
    /// When this is non-null, event handlers are posted to this context instead of running on the
    /// engine's thread.
    /// </summary>
    private SynchronizationContext invoker;

	// For use within ASP.NET applications:
	private static object httpCtx = null;

	/// <summary>
	/// Returns the cached context if one is set, otherwise the value of GetHttpContextBase. Any
	/// exception becomes null, and a null result keeps the constructor off the ASP.NET license
	/// path.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch { return null; }
	}

	/// <summary>
	/// As shown, this returns null. Together with a null httpCtx, it makes the constructor choose
	/// between the rtk branch and the plain LicenseManager.Validate branch.
	/// </summary>
	private static object GetHttpContextBase() {
		return null;
	}

	
	// Construction

	public Office365() : this(null, null) {}
	/// <summary>
	/// Passing a non-null rtk makes the main constructor skip LicenseManager validation and run
	/// RTKCheck instead.
	/// </summary>
	public Office365(string rtk) : this(null, rtk) {}
	/// <summary>
	/// Used by designers: the container adds the component, so it is disposed together with its
	/// container.
	/// </summary>
	public Office365(IContainer container) : this(container, null) {}

	/// <summary>
	/// Set after the first successful LicenseHelper.d call, so RTKCheck does that work at most once
	/// per instance. It is not reset if rtk changes later.
	/// </summary>
	private bool rtk_pass = false;
	
	/// <summary>
	/// The engine is created and given its defaults before any license handling, so a license
	/// failure thrown from the last branch happens after obj already exists. Of the three license
	/// paths, only the first makes its check through rtk; the other two use LicenseManager.
	/// </summary>
	public Office365(IContainer container, string rtk) {
		if (container != null) container.Add(this);
		// A MailException during engine setup is swallowed, so construction continues and license
		// handling below still runs.
		try {
            syncObj = new object();
			obj = new MailGraphClient(this, syncObj);
			// The product name and build number are handed to the engine as plain strings and are
			// not read anywhere else in this class.
			obj.SetProductName("CloudMail");
			obj.SetBuildNumber("8669");
			// These three defaults match the DefaultValue attributes on MessageDeliveryReceipt,
			// MessageReadReceipt and SSLProvider. If they differ, designers serialize values the
			// user never changed.
			obj.SetDeliveryReceiptRequested(false);
obj.SetReadReceiptRequested(false);
obj.SetSslProvider((int)Office365SSLProviders.sslpAutomatic);
		} catch (MailException) { }

		// An explicit rtk wins. Next comes an ASP.NET runtime with a detected HTTP context, and
		// otherwise plain LicenseManager validation, whose result is stored in lob.
		if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// We're in an ASP.NET scenario.
		  	lock (typeof(System.ComponentModel.LicenseManager)) {
		  		// The current license context is saved so the finally block can restore it
		  		// whatever Validate does.
		  		System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
		    	try {
		      		System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
		      		// Locking the context keeps other components from replacing CurrentContext
		      		// while this validation runs under the temporary context. The matching
		      		// UnlockContext in finally must use the same licenseManagerLock key.
		      		System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
		      		// In this branch a validation exception is swallowed and the returned License
		      		// is not stored, so lob stays null and MyDispose has nothing to release.
		      		System.ComponentModel.LicenseManager.Validate(typeof(Office365), this);
		    	} catch (Exception) {
		    	  // ignore error
		    	} finally {
		      		// Unlock must come before the context is restored: LicenseManager will not let
		      		// CurrentContext be set while the context is locked.
		      		System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
		        	System.ComponentModel.LicenseManager.CurrentContext = oldContext;
		    	}
		  	}
		} else {
			// LicenseManager.Validate throws LicenseException when no valid license is granted, so
			// in this branch a failure stops construction. The License it returns is kept in lob
			// so MyDispose can release it.
			lob = LicenseManager.Validate(typeof(Office365), this);
		}		
	}
	
	[Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("Office365")]
	[DefaultValue("")]
	public string RuntimeLicense {
		// A non-empty rtk is returned as is. Otherwise LicenseHelper.s fills it and the result is
		// cached for later reads. If that call throws, rtk stays null and the getter returns the
		// empty string.
		get {
			if (rtk != null && rtk.Length > 0) return rtk;
			try { int _dm = 0; rtk = LicenseHelper.s(71, typeof(Office365), ref _dm); } catch (Exception) {}
			return rtk ?? "";
		}
		// Null and empty values are ignored, so a designer writing "" cannot erase a stored key.
		// The value "-" clears it: the first branch stores "-", and the second then replaces it
		// with null. The next get then asks LicenseHelper.s again.
		set {
			if (value != null && value.Length > 0) {
				rtk = value;
			}
			if (value == "-") rtk = null;
		} 

	}

	/// <summary>
	/// Every operation method calls this first. The rtk_pass flag makes LicenseHelper.d run only on
	/// the first call.
	/// </summary>
	private void RTKCheck() {
		if (!rtk_pass) {
			LicenseHelper.d(71, typeof(Office365), rtk);
			rtk_pass = true;
		}
	}
	
	[ParenthesizePropertyName(true)][Description("Information about the component. Click to visit the product web page.")]
	[Editor("nsoftware.CloudMail.AboutOffice365TypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[DefaultValue("Cloud Mail 2022 - www.mailcomponents.example")]
		public string About {
		// Returns a fixed string. The empty setter lets designers treat About as read-write
		// without any effect.
		get { return "Cloud Mail 2022 [Build 8669]"; }
	set { }
	}

	/// <summary>
	/// The License returned by LicenseManager.Validate in the constructor's last branch. It stays
	/// null for the other two paths.
	/// </summary>
	License lob = null;
	/// <summary>
	/// lob is nulled after disposal, so a second call does not dispose it twice. obj is not
	/// cleared, so a repeated call disposes the engine again.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}

		
		if (obj != null) obj.Dispose();
}
	
	/// <summary>
	/// The finally block makes base.Dispose run even if releasing the license or the engine throws,
	/// so the component still leaves its container.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try { MyDispose(); }
		finally { base.Dispose(disposing); }
	}

	
    // Events
	
	[Description("Fired when an attachment is retrieved from the server.")]
	public event Office365.OnAttachmentListHandler OnAttachmentList {
	// Lock-free subscribe. It reads the current delegate, builds the combined one, and publishes
	// it only if the field still holds what was read; otherwise it retries. Example: two threads
	// add A and B at once. One CompareExchange succeeds with A. The other sees that the field
	// changed, loops, and combines B onto A, so neither subscription is lost.
	add { Office365.OnAttachmentListHandler origVal = onAttachmentList;
		Office365.OnAttachmentListHandler newVal;
		do {
			origVal = this.onAttachmentList;
			newVal = (Office365.OnAttachmentListHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnAttachmentListHandler>
			(ref this.onAttachmentList, newVal, origVal) != (object)origVal);
	}
	// Same retry loop for unsubscribing. Delegate.Remove drops the last matching occurrence, and
	// removing a handler that was never added leaves the field unchanged.
	remove { Office365.OnAttachmentListHandler origVal = onAttachmentList;
		Office365.OnAttachmentListHandler newVal;
		do {
			origVal = this.onAttachmentList;
			newVal = (Office365.OnAttachmentListHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnAttachmentListHandler>
			(ref this.onAttachmentList, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Fired when an attachment is retrieved from the server.")]
	public event Office365.OnCategoryListHandler OnCategoryList {
	// Same compare-and-swap subscription as OnAttachmentList, for the category event.
	add { Office365.OnCategoryListHandler origVal = onCategoryList;
		Office365.OnCategoryListHandler newVal;
		do {
			origVal = this.onCategoryList;
			newVal = (Office365.OnCategoryListHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnCategoryListHandler>
			(ref this.onCategoryList, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnCategoryListHandler origVal = onCategoryList;
		Office365.OnCategoryListHandler newVal;
		do {
			origVal = this.onCategoryList;
			newVal = (Office365.OnCategoryListHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnCategoryListHandler>
			(ref this.onCategoryList, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Information about errors during data delivery.")]
	public event Office365.OnErrorHandler OnError {
	// Subscribers here also receive the handler failures from every other event, which
	// ReportEventError raises.
	add { Office365.OnErrorHandler origVal = onError;
		Office365.OnErrorHandler newVal;
		do {
			origVal = this.onError;
			newVal = (Office365.OnErrorHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnErrorHandler>
			(ref this.onError, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnErrorHandler origVal = onError;
		Office365.OnErrorHandler newVal;
		do {
			origVal = this.onError;
			newVal = (Office365.OnErrorHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnErrorHandler>
			(ref this.onError, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Fired when a folder is retrieved by the server.")]
	public event Office365.OnFolderListHandler OnFolderList {
	// Same lock-free update pattern, applied to the folder event's backing field.
	add { Office365.OnFolderListHandler origVal = onFolderList;
		Office365.OnFolderListHandler newVal;
		do {
			origVal = this.onFolderList;
			newVal = (Office365.OnFolderListHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnFolderListHandler>
			(ref this.onFolderList, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnFolderListHandler origVal = onFolderList;
		Office365.OnFolderListHandler newVal;
		do {
			origVal = this.onFolderList;
			newVal = (Office365.OnFolderListHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnFolderListHandler>
			(ref this.onFolderList, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("This event fires once for each log message.")]
	public event Office365.OnLogHandler OnLog {
	// Same lock-free update pattern for OnLog.
	add { Office365.OnLogHandler origVal = onLog;
		Office365.OnLogHandler newVal;
		do {
			origVal = this.onLog;
			newVal = (Office365.OnLogHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnLogHandler>
			(ref this.onLog, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnLogHandler origVal = onLog;
		Office365.OnLogHandler newVal;
		do {
			origVal = this.onLog;
			newVal = (Office365.OnLogHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnLogHandler>
			(ref this.onLog, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Fired when a message is retrieved from the server.")]
	public event Office365.OnMessageListHandler OnMessageList {
	// Same lock-free update pattern for OnMessageList.
	add { Office365.OnMessageListHandler origVal = onMessageList;
		Office365.OnMessageListHandler newVal;
		do {
			origVal = this.onMessageList;
			newVal = (Office365.OnMessageListHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnMessageListHandler>
			(ref this.onMessageList, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnMessageListHandler origVal = onMessageList;
		Office365.OnMessageListHandler newVal;
		do {
			origVal = this.onMessageList;
			newVal = (Office365.OnMessageListHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnMessageListHandler>
			(ref this.onMessageList, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Fired after the server presents its certificate to the client.")]
	public event Office365.OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
	// Each handler in the chain sees the same argument object, so with several subscribers the
	// last one to set Accept decides the value copied back to the engine.
	add { Office365.OnSSLServerAuthenticationHandler origVal = onSSLServerAuthentication;
		Office365.OnSSLServerAuthenticationHandler newVal;
		do {
			origVal = this.onSSLServerAuthentication;
			newVal = (Office365.OnSSLServerAuthenticationHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnSSLServerAuthenticationHandler>
			(ref this.onSSLServerAuthentication, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnSSLServerAuthenticationHandler origVal = onSSLServerAuthentication;
		Office365.OnSSLServerAuthenticationHandler newVal;
		do {
			origVal = this.onSSLServerAuthentication;
			newVal = (Office365.OnSSLServerAuthenticationHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnSSLServerAuthenticationHandler>
			(ref this.onSSLServerAuthentication, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("Shows the progress of the secure connection.")]
	public event Office365.OnSSLStatusHandler OnSSLStatus {
	// Same lock-free update pattern for OnSSLStatus.
	add { Office365.OnSSLStatusHandler origVal = onSSLStatus;
		Office365.OnSSLStatusHandler newVal;
		do {
			origVal = this.onSSLStatus;
			newVal = (Office365.OnSSLStatusHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnSSLStatusHandler>
			(ref this.onSSLStatus, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnSSLStatusHandler origVal = onSSLStatus;
		Office365.OnSSLStatusHandler newVal;
		do {
			origVal = this.onSSLStatus;
			newVal = (Office365.OnSSLStatusHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnSSLStatusHandler>
			(ref this.onSSLStatus, newVal, origVal) != (object)origVal);
	}
	}
	
	[Description("This event is fired while a document transfers (delivers document).")]
	public event Office365.OnTransferHandler OnTransfer {
	// Same lock-free update pattern for the transfer event, which is this component's default
	// event.
	add { Office365.OnTransferHandler origVal = onTransfer;
		Office365.OnTransferHandler newVal;
		do {
			origVal = this.onTransfer;
			newVal = (Office365.OnTransferHandler)System.Delegate.Combine(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnTransferHandler>
			(ref this.onTransfer, newVal, origVal) != (object)origVal);
	}
	remove { Office365.OnTransferHandler origVal = onTransfer;
		Office365.OnTransferHandler newVal;
		do {
			origVal = this.onTransfer;
			newVal = (Office365.OnTransferHandler)System.Delegate.Remove(origVal, value);
		} while (
			(object)System.Threading.Interlocked.CompareExchange<Office365.OnTransferHandler>
			(ref this.onTransfer, newVal, origVal) != (object)origVal);
	}
	}

	/// <summary>
	/// This invokes the Error handlers directly on the current thread, ignoring InvokeThrough, and
	/// leaves the argument's Charset unset. It has no try block, so an exception thrown by an Error
	/// handler here leaves the calling Fire method's catch block.
	/// </summary>
	private void ReportEventError(MailException ce) {
		if (onError != null) {
			Office365ErrorEventArgs e = new Office365ErrorEventArgs();
			// The code and description come from the wrapped MailException; for handler failures
			// the code is always -1.
			e._ErrorCode = ce.GetCode();
			e._Description = ce.GetDescription();
			onError(this, e);
		}
	}

	/// <summary>
	/// Every event delegate uses the (sender, args) shape. The Fire methods always pass this
	/// component as sender.
	/// </summary>
	public delegate void OnAttachmentListHandler(object sender, Office365AttachmentListEventArgs e);
	
	public delegate void OnCategoryListHandler(object sender, Office365CategoryListEventArgs e);
	
	public delegate void OnErrorHandler(object sender, Office365ErrorEventArgs e);
	
	public delegate void OnFolderListHandler(object sender, Office365FolderListEventArgs e);
	
	public delegate void OnLogHandler(object sender, Office365LogEventArgs e);
	
	public delegate void OnMessageListHandler(object sender, Office365MessageListEventArgs e);
	
	public delegate void OnSSLServerAuthenticationHandler(object sender, Office365SSLServerAuthenticationEventArgs e);
	
	public delegate void OnSSLStatusHandler(object sender, Office365SSLStatusEventArgs e);
	
	public delegate void OnTransferHandler(object sender, Office365TransferEventArgs e);

	/// <summary>
	/// Setting this to a SynchronizationContext makes every Fire method post handlers to it and
	/// block until they finish. Setting null returns to calling handlers directly.
	/// </summary>
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[Browsable(true)]

	public SynchronizationContext InvokeThrough {
	  get { return this.invoker; }
	  set { this.invoker = value; }
	}
	/// <summary>
	/// Runs the handler on the invoker's context and blocks the caller until it completes, so
	/// argument fields the handler changes, such as Accept, are final when this returns. The
	/// finally block sets finished even when the handler throws, so the wait loop always ends once
	/// the posted callback has run.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		// syncObj is the monitor passed to MessageWaiter.Wait below and is also shared with the
		// engine.
		lock (syncObj) {
            bool finished = false;
            invoker.Post(delegate (object state) {
                try
                {
                    // DynamicInvoke calls every delegate in the chain with the component as sender
                    // and the prepared argument object.
                    onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                }
                finally
                {
                    finished = true;
                }
            }, null);

            while (!finished)
            {
                // Waits on syncObj for up to 10 ms per round and then checks the flag again, so
                // completion is noticed within about one interval after the handler returns.
                MessageWaiter.Wait(syncObj, 10);
            }
        }
	}


	/// <summary>
	/// The getter and setter both go straight to the engine's sync root; this class keeps no copy.
	/// </summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot { get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

	
	// Runtime Properties
	
            
    /// <summary>
    /// Collection of attachments listed by the server.
    /// </summary>
	
    [Browsable(false)]
    [Category("Office365")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Collection of attachments listed by the server.")]
    public OLAttachmentList Attachments { 
		// Each read builds a new OLAttachmentList over the engine's current attachment data, so
		// callers should keep the result rather than re-read the property inside a loop.
		get { 
			try {
        		return new OLAttachmentList(obj.GetAttachments(), false);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

    /// <summary>
    /// An OAuth Authorization String.
    /// </summary>

	[Browsable(false)]
	[DefaultValue("")]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("An OAuth Authorization String.")]
	public string Authorization {
		// Reads and writes the engine's access token directly; this class neither checks nor
		// caches it.
		get {
			try {
				return obj.GetAccessToken();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetAccessToken(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// Collection of categories listed by the server.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Collection of attachments listed by the server.")]
	public OLCategoryList Categories { 
		// A new OLCategoryList wrapper is built around the engine's categories on every read.
		get { 
			try {
				return new OLCategoryList(obj.GetCategories(), false);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The page marker for listing changed messages.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The page marker for listing changed messages.")]
	public string ChangeMarker {
		// Maps to the engine's delta next-link, while NextChangeMarker maps to its delta link; the
		// two values are distinct.
		get {
			try {
				return obj.GetDeltaNextLink();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetDeltaNextLink(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A set of properties related to firewall access.
	/// </summary>
		
	[Browsable(true)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A set of properties related to firewall access.")]
	public Firewall Firewall {
		get { 
			try {
				// GetFirewall is called twice: once to test for null and once to wrap the result.
				// A null engine value gives null, not an empty Firewall.
				return (obj.GetFirewall() != null) ? new Firewall(obj.GetFirewall()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set { 
			try {
				// A null value is passed to the engine as null, and other values are unwrapped to
				// the engine's own type.
				obj.SetFirewall((value != null) ? value.Unwrap() : null);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// Designers call ShouldSerializeFirewall by naming convention; the Firewall setting is written
	/// only when the engine has one.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() { return Firewall != null; }

	
	/// <summary>
	/// Collection of folders listed by the server.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Collection of folders listed by the server.")]
	public OLFolderList Folders { 
		get { 
			try {
				// A new OLFolderList wrapper is built around the engine's folder data on every
				// read.
				return new OLFolderList(obj.GetFolders(), false);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The page marker for listing folders.
	/// </summary>
    
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The page marker for listing folders.")]
	public string ListFoldersMarker {
		get {
			try {
				// Maps to the engine's folder next-link, which is the paging position for folder
				// listings.
				return obj.GetFoldersNextLink();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetFoldersNextLink(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The page marker for listing messages.
	/// </summary>
    
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The page marker for listing messages.")]
	public string ListMessagesMarker {
		get {
			try {
				// Maps to the engine's message next-link, which is the paging position for message
				// listings.
				return obj.GetMessagesNextLink();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetMessagesNextLink(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// Provides the raw message content.
	/// </summary>
    
	[Browsable(false)]
    [Category("Office365")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Provides the raw message content.")]
	public byte[] MessageB {
		get {
			try {
				// Returns the engine's raw message bytes without decoding; Message gives the same
				// bytes as text.
				return obj.GetRawMessageBytes();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// Provides the raw message content.
	/// </summary>
    
	[Browsable(false)]
    [Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Provides the raw message content.")]
	public string Message {
		get {
			try {
				// The same bytes as MessageB, decoded with the engine's current charset, so
				// changing the charset changes the text returned for the same bytes.
				return MailUtils.DecodeText(obj.GetRawMessageBytes(), obj.GetCharsetName());
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

            
    /// <summary>
    /// A collection of attachments to add to a message.
    /// </summary>
	
    [Browsable(false)]
    [Category("Office365")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A collection of attachments to add to a message.")]
    public OLAttachmentList MessageAttachments { 
		get { 
			try {
        		// This is the outgoing attachment set, separate from the listed Attachments;
        		// SetAttachmentInStream indexes into it.
        		return new OLAttachmentList(obj.GetOutgoingAttachments(), false);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A comma separated list of recipients for blind carbon copies for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A comma separated list of recipients for blind carbon copies for a message.")]
	public string MessageBcc {
		get {
			try {
				// The recipient string is passed to and from the engine unchanged; this class
				// neither splits nor checks its addresses.
				return obj.GetBccRecipients();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetBccRecipients(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The body content for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The body content for a message.")]
	public string MessageBodyContent {
		get {
			try {
				// Body text and its content type are stored separately in the engine; setting one
				// does not change the other.
				return obj.GetBodyContent();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetBodyContent(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The body content type for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The body content type for a message.")]
	public string MessageBodyContentType {
		get {
			try {
				return obj.GetBodyContentType();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetBodyContentType(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A comma separated list of recipients for carbon copies for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A comma separated list of recipients for carbon copies for a message.")]
	public string MessageCc {
		get {
			try {
				return obj.GetCcRecipients();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetCcRecipients(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// Whether or not a message will request a Delivery Receipt.
	/// </summary>
		
	[Browsable(true)]
	[Category("Office365")]
	[DefaultValue(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Whether or not a message will request a Delivery Receipt.")]
	public bool MessageDeliveryReceipt {
		get {
			try {
				// This getter and the matching setter talk to the engine directly; the constructor
				// sets the engine to false to match DefaultValue(false).
				return obj.IsDeliveryReceiptRequested();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetDeliveryReceiptRequested(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The author of a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The author of a message.")]
	public string MessageFrom {
		get {
			try {
				// The sender address is stored in the engine exactly as given.
				return obj.GetFromAddress();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetFromAddress(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The importance of a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The importance of a message.")]
	public string MessageImportance {
		get {
			try {
				// Importance travels as a plain string; this class checks no allowed values.
				return obj.GetImportance();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetImportance(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

            
    /// <summary>
    /// Collection of information about retrieved messages.
    /// </summary>
	
    [Browsable(false)]
    [Category("Office365")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Collection of information about retrieved messages.")]
    public OLMessageInfoList MessageInfo { 
		get { 
			try {
        		// Each read wraps the engine's current message list in a new OLMessageInfoList.
        		return new OLMessageInfoList(obj.GetMessages(), false);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The additional message headers for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The additional message headers for a message.")]
	public string MessageOtherHeaders {
		get {
			try {
				// Extra headers are stored as one string in the engine, exactly as given.
				return obj.GetInternetMessageHeaders();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetInternetMessageHeaders(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// Whether or not a message will request a Read Receipt.
	/// </summary>
	
	[Browsable(true)]
	[Category("Office365")]
	[DefaultValue(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Whether or not a message will request a Read Receipt.")]
	public bool MessageReadReceipt {
		get {
			try {
				// Kept in the engine; the constructor sets it to false to match
				// DefaultValue(false).
				return obj.IsReadReceiptRequested();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetReadReceiptRequested(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A mail address to reply to.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A mail address to reply to.")]
	public string MessageReplyTo {
		get {
			try {
				// Reply-to recipients pass to and from the engine unchanged.
				return obj.GetReplyToRecipients();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetReplyToRecipients(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// The subject of a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The subject of a message.")]
	public string MessageSubject {
		get {
			try {
				// The subject passes to and from the engine unchanged.
				return obj.GetSubject();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetSubject(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A comma separated list of recipients for a message.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A comma separated list of recipients for a message.")]
	public string MessageTo {
		get {
			try {
				// To recipients pass to and from the engine unchanged.
				return obj.GetToRecipients();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetToRecipients(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

	
	/// <summary>
	/// A marker indicating which page of changes to return in the future.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A marker indicating which page of changes to return in the future.")]
	public string NextChangeMarker {
		get {
			try {
				// Maps to the engine's delta link, which is separate from ChangeMarker's delta
				// next-link.
				return obj.GetDeltaLink();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetDeltaLink(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	
	/// <summary>
	/// This property holds the OAuth Settings.
	/// </summary>
	
	[Browsable(false)]
	[Category("Office365")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property holds the OAuth Settings.")]
	public OAuthSettings OAuth {
		get { 
			try {
				// Read-only view over the engine's OAuth state; it is null when the engine has
				// none. GetOAuthState is called twice, once to test and once to wrap.
				return (obj.GetOAuthState() != null) ? new OAuthSettings(obj.GetOAuthState()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// Always false, so OAuth state is never written into designer code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeOAuth() { return false; }
	
	/// <summary>
	/// This property includes a set of properties related to proxy access.
	/// </summary>
		
	[Browsable(true)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("This property includes a set of properties related to proxy access.")]
	public Proxy Proxy {
		get { 
			try {
				// Same null handling as Firewall: null from the engine gives null, and the setter
				// passes null through.
				return (obj.GetProxy() != null) ? new Proxy(obj.GetProxy()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set { 
			try {
				obj.SetProxy((value != null) ? value.Unwrap() : null);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// Proxy settings are serialized only when the engine has a proxy object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return Proxy != null; }

	
	/// <summary>
	/// The parts of a message that should be retrieved.
	/// </summary>
		
	[Browsable(false)]
	[Category("Office365")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The parts of a message that should be retrieved.")]
	public string Select {
		get {
			try {
				// The value is stored as a string in the engine unchanged; nothing here parses the
				// list.
				return obj.GetSelectProperties();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetSelectProperties(value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	
	
	/// <summary>
	/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	/// </summary>
    
	[Browsable(true)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	public Certificate SSLAcceptServerCert { 
		get { 
			try {
				// GetSslAcceptServerCert is called twice. A null value from the engine gives null,
				// and a null value in the setter clears the engine's setting.
				return (obj.GetSslAcceptServerCert() != null) ? new Certificate(obj.GetSslAcceptServerCert()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set { 
			try {
				obj.SetSslAcceptServerCert((value != null) ? value.Unwrap() : null);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// The accept certificate is serialized only when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
	
	
	/// <summary>
	/// The certificate to be used during SSL negotiation.
	/// </summary>
    
	[Browsable(true)]
	[Category("Office365")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("The certificate to be used during SSL negotiation.")]
	public Certificate SSLCert {
		get {
			try {
				// Same null mapping as SSLAcceptServerCert, for the certificate the component
				// presents.
				return (obj.GetSslCert() != null) ? new Certificate(obj.GetSslCert()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set { 
			try {
				obj.SetSslCert((value != null) ? value.Unwrap() : null);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// The client certificate is serialized only when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() { return SSLCert != null; }
	
	
	/// <summary>
	/// This specifies the SSL/TLS implementation to use.
	/// </summary>
		
	[Browsable(true)]
	[Category("Office365")]
	[DefaultValue(Office365SSLProviders.sslpAutomatic)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This specifies the SSL/TLS implementation to use.")]
	public Office365SSLProviders SSLProvider {
		get {
			try {
				// The engine stores the provider as an int, and the casts in both directions
				// depend on the enum's numeric values matching the engine's.
				return (Office365SSLProviders)obj.GetSslProvider();
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
		set {
			try {
				obj.SetSslProvider((int)value);
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}

            
    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
	
    [Browsable(true)]
    [Category("Office365")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert { 
		get { 
			try {
        		// Read-only view of the engine's last server certificate; null means the engine
        		// holds none.
        		return (obj.GetSslServerCert() != null) ? new Certificate(obj.GetSslServerCert()) : null;
			} catch (MailException e) {
				throw new CloudMailOffice365Exception(e);
			}
		}
	}
	/// <summary>
	/// Always false, because this certificate comes from the last connection and is not a setting.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() { return false; }
	

	/// <summary>
	/// Provides an attachment to an outgoing message.
	/// </summary>
	public void AddAttachment(string messageId, string name, string localFile)
	{
		// Every operation below calls RTKCheck before delegating. Only the first call per instance
		// does any work, and a failure there happens before the engine is touched.
		RTKCheck();
		try {
			obj.AddFileAttachment(messageId, name, localFile);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Provides an item attachment to an outgoing message.
	/// </summary>
	public void AddItemAttachment(string messageId, string msgToAttachId, string itemJSON)
	{
		// Passes the item's JSON text to the engine unchanged.
		RTKCheck();
		try {
			obj.AddItemAttachment(messageId, msgToAttachId, itemJSON);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Authorizes with the server.
	/// </summary>
	public void Authorize()
	{
		// Asks the engine to refresh its access token; Authorization then reads whatever token the
		// engine holds.
		RTKCheck();
		try {
			obj.RefreshAccessToken();
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Set or retrieve component configuration settings.
	/// </summary>
	public string Config(string configurationString)
	{
		// These four keys are answered here without calling RTKCheck or the engine. Every other
		// string, null included, goes on to the engine.
		if (configurationString == "NodeID") return NodeIdProvider.s();
		else if (configurationString == "BuildInfo") return "22.0.8669";
		else if (configurationString == "MajorVersion") return "22";
		else if (configurationString == "LicenseInfo") return LicenseHelper.H(71, typeof(Office365), rtk, "");
		// TrimStart with an empty array trims leading whitespace, and the match ignores case.
		// Example: " usefipscompliantapi=true" starts with the key after trimming and has '=' at a
		// position above 0, so LicenseHelper.L runs before the engine receives the string. A bare
		// "UseFIPSCompliantAPI" with no '=' skips that call.
		if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			LicenseHelper.L(rtk);
		RTKCheck();
		try {
			// The engine's reply is returned unchanged; set and get requests both pass through
			// this call.
			return obj.Configure(configurationString);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}


	/// <summary>
	/// Copies the message or folder to the destination.
	/// </summary>
	public void Copy(string id, string destinationId)
	{
		RTKCheck();
		try {
			// Delegates to the engine's message copy with the given id and destination.
			obj.CopyMessage(id, destinationId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Copy a folder id to destination_id.
	/// </summary>
	public void CopyFolder(string id, string destFolderID)
	{
		RTKCheck();
		try {
			// Folder copying uses a separate engine call from Copy.
			obj.CopyFolder(id, destFolderID);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Creates a category in the mailbox.
	/// </summary>
	public void CreateCategory(string displayName, string color)
	{
		RTKCheck();
		try {
			// The display name and colour go to the engine unchanged.
			obj.CreateCategory(displayName, color);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Initialize the MessageClass for reply and forward drafts.
	/// </summary>
	public void CreateDraft(int draftType, string id)
	{
		RTKCheck();
		try {
			// draftType is passed as an int; this class checks no range on it.
			obj.CreateDraftMessage(draftType, id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Creates a folder in the specified parent folder id.
	/// </summary>
	public void CreateFolder(string folderName, string parentFolderId)
	{
		RTKCheck();
		try {
			// The engine decides how an empty or null parentFolderId is handled.
			obj.CreateFolder(folderName, parentFolderId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Deletes a message or folder from the server mailbox.
	/// </summary>
	public void Delete(string id)
	{
		RTKCheck();
		try {
			// Delegates to the engine's message delete with the given id.
			obj.DeleteMessage(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Deletes an attachment from the server mailbox.
	/// </summary>
	public void DeleteAttachment(string id, string attachmentId)
	{
		RTKCheck();
		try {
			// Needs both the message id and the attachment id.
			obj.DeleteAttachment(id, attachmentId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Deletes a category.
	/// </summary>
	public void DeleteCategory(string id)
	{
		RTKCheck();
		try {
			// Removes the category with the given id through the engine.
			obj.DeleteCategory(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Deletes a folder from the server mailbox.
	/// </summary>
	public void DeleteFolder(string id)
	{
		RTKCheck();
		try {
			// Folders use their own engine delete, separate from Delete.
			obj.DeleteFolder(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Fetches a particular attachment and returns it in the attachments collection.
	/// </summary>
	public void FetchAttachment(string id, string attachmentId)
	{
		RTKCheck();
		try {
			// Asks the engine for one attachment of one message.
			obj.GetAttachment(id, attachmentId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Fetches a particular message.
	/// </summary>
	public void FetchMessage(string id)
	{
		RTKCheck();
		try {
			// Retrieves a single message through the engine.
			obj.GetMessage(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Fetches an individual message's raw data.
	/// </summary>
	public void FetchMessageRaw(string id)
	{
		RTKCheck();
		try {
			// Fetches the MIME form of the message; MessageB and Message read the engine's raw
			// bytes.
			obj.GetMessageMime(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Creates a message that is a forward of the message specified by id parameter.
	/// </summary>
	public void Forward(string id, string messageHTML, string toRecipients)
	{
		RTKCheck();
		try {
			// The HTML comment and recipient list go to the engine unchanged.
			obj.ForwardMessage(id, messageHTML, toRecipients);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Gets a category.
	/// </summary>
	public void GetCategory(string id)
	{
		RTKCheck();
		try {
			// Retrieves a single category through the engine.
			obj.GetCategory(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Gets information about a folder.
	/// </summary>
	public void GetFolder(string id)
	{
		RTKCheck();
		try {
			// Retrieves a single folder through the engine.
			obj.GetFolder(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Interrupt the current method.
	/// </summary>
	public void Interrupt()
	{
		RTKCheck();
		try {
			// Even Interrupt runs RTKCheck first, so its first use per instance also does the
			// license work.
			obj.Interrupt();
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Lists the attachments of a message.
	/// </summary>
	public void ListAttachments(string id)
	{
		RTKCheck();
		try {
			// Listed attachments are delivered through the engine's callbacks, such as
			// FireAttachmentList.
			obj.ListAttachments(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Lists the MasterCategories owned by the user.
	/// </summary>
	public void ListCategories()
	{
		RTKCheck();
		try {
			// Listed categories are delivered through the engine's callbacks, such as
			// FireCategoryList.
			obj.ListCategories();
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Lists the messages that were changed.
	/// </summary>
	public void ListChanges(string id, int maxPageSize)
	{
		RTKCheck();
		try {
			// maxPageSize goes to the engine as given; its paging position is read and written
			// through ChangeMarker and NextChangeMarker.
			obj.ListDeltaChanges(id, maxPageSize);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Lists the child folders in the specified parent folder id.
	/// </summary>
	public void ListFolders(string parentFolderId)
	{
		RTKCheck();
		try {
			// The paging position for folders is kept in ListFoldersMarker.
			obj.ListFolders(parentFolderId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Lists the messages in the specified parent folder id.
	/// </summary>
	public void ListMessages(string folderId, string filter)
	{
		RTKCheck();
		try {
			// The filter string goes to the engine unchanged; the paging position is kept in
			// ListMessagesMarker.
			obj.ListMessages(folderId, filter);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Moves a folder from one folder to another.
	/// </summary>
	public void MoveFolder(string id, string destFolderId)
	{
		RTKCheck();
		try {
			// Moves a folder to the destination folder through the engine.
			obj.MoveFolder(id, destFolderId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Moves a message from one folder to another.
	/// </summary>
	public void MoveMessage(string id, string destinationId)
	{
		RTKCheck();
		try {
			// Message moves use their own engine call, separate from folder moves.
			obj.MoveMessage(id, destinationId);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Renames a folder.
	/// </summary>
	public void RenameFolder(string folderId, string newName)
	{
		RTKCheck();
		try {
			// Renames the folder through the engine.
			obj.RenameFolder(folderId, newName);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Creates a message reply to the message specified by the id parameter.
	/// </summary>
	public void Reply(string id, string messageHTML)
	{
		RTKCheck();
		try {
			// Reply and ReplyAll differ only in the engine call they make.
			obj.ReplyToMessage(id, messageHTML);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Creates a message reply to all recipients of the message specified by the id parameter.
	/// </summary>
	public void ReplyAll(string id, string messageHTML)
	{
		RTKCheck();
		try {
			// Same as Reply, but through the engine's reply-all call.
			obj.ReplyAllToMessage(id, messageHTML);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Resets the component's properties to their initial values.
	/// </summary>
	public void Reset()
	{
		RTKCheck();
		try {
			// Only the engine is reset. Event subscriptions, InvokeThrough, rtk and rtk_pass
			// belong to this class and keep their values.
			obj.Reset();
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Searches all messages where subject or the contents of the message matches the supplied keyword.
	/// </summary>
	public void Search(string searchKey)
	{
		RTKCheck();
		try {
			// The search key goes to the engine unchanged.
			obj.SearchMessages(searchKey);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Sends a custom HTTP request to the server using the specified method and URL.
	/// </summary>
	public void SendCustomRequest(string HTTPMethod, string URL, string postData)
	{
		RTKCheck();
		try {
			// The method, URL and body go to the engine unchanged, so the caller is responsible
			// for the URL's form.
			obj.SendCustomRequest(HTTPMethod, URL, postData);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Sends a reply or forwarded draft.
	/// </summary>
	public void SendDraft(string id)
	{
		RTKCheck();
		try {
			// Sends an already created draft by its id.
			obj.SendDraft(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Sends an email message.
	/// </summary>
	public void SendMail(bool saveToSentItems)
	{
		RTKCheck();
		try {
			// Sends using the engine's current message fields; saveToSentItems goes to the engine
			// as given.
			obj.SendMail(saveToSentItems);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Provides input stream from which attachments.[index].data will be read.
	/// </summary>
	public void SetAttachmentInStream(int index, System.IO.Stream inputStream)
	{
		RTKCheck();
		try {
			// The caller's stream is wrapped by AttachmentStream.From before the engine sees it.
			// index selects an entry in MessageAttachments.
			obj.SetOutgoingAttachmentStream(index, AttachmentStream.From(inputStream));
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Updates a message or draft on the server.
	/// </summary>
	public void Update(string id)
	{
		RTKCheck();
		try {
			// Calls the engine's save operation, which writes the current message fields to the
			// item with this id.
			obj.SaveMessage(id);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}

	/// <summary>
	/// Updates a category in the mailbox.
	/// </summary>
	public void UpdateCategory(string id, string color)
	{
		RTKCheck();
		try {
			// Sends the new colour for the given category id to the engine.
			obj.UpdateCategory(id, color);
		} catch (MailException e) {
			throw new CloudMailOffice365Exception(e);
		}
	}


    }
}
