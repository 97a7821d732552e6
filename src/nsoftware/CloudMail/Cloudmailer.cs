/*
 * Cloudmailer is a designer-ready Component that wraps a GraphMail.MailService engine. The
 * constructor creates the engine with a private lock object, seeds it with empty or default
 * settings, and then runs one of three license paths. Every public property and method forwards to
 * the engine and turns any GraphMail.MailException into a CloudMailCloudmailerException. Each
 * action method runs RTKCheck before it reaches the engine. The hidden public Fire methods raise
 * the four events, either directly or marshalled through InvokeThrough, and send handler
 * exceptions back through the engine's ReportHandlerError. Dispose releases the license object and
 * the engine.
 */
using System;
using GraphMail;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace nsoftware.CloudMail {
	/// <summary>
	///   <para>Provides a comprehensive API for sending email.</para>
	/// </summary>
	[LicenseProvider(typeof(CloudmailerExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Cloudmailer : System.ComponentModel.Component, GraphMail.IEngineHost, GraphMail.IMailObject {

		#region Events and Event Handlers

		/// <summary>
		/// Handlers receive an error code and description. An exception thrown by a handler is
		/// caught in FireError and reported to the engine (n), never back to OnError, so a
		/// failing Error handler cannot re-enter itself.
		/// </summary>
		public delegate void OnErrorHandler(object sender, CloudmailerErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// The args take the engine's current charset name before the handler runs. If no handler
		/// is attached, nothing is built, so a missing OnError subscription silently drops the
		/// error.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;
			CloudmailerErrorEventArgs e = new CloudmailerErrorEventArgs();
			e.Charset = m_cloudmailer.GetCharsetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				// Events are marshalled only when a context is set and the caller is not already
				// on it. Calling directly from that same context means InvokeEvent never posts to
				// the current context and then waits there for a callback that could not run until
				// the wait ended.
				if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
				} else OnError(this, e);
			}
			catch (Exception ex) {
				GraphMail.MailException ce = new GraphMail.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				m_cloudmailer.ReportHandlerError(ce);
			}
		}

		public delegate void OnLogHandler(object sender, CloudmailerLogEventArgs e);
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;
		/// <summary>
		/// Fires once per message given by the engine. A null OnLog returns before any args are
		/// allocated, so logging costs nothing when no one listens.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog == null) return;
			CloudmailerLogEventArgs e = new CloudmailerLogEventArgs();
			e.Charset = m_cloudmailer.GetCharsetName();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try {
				if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
					InvokeEvent(OnLog, e);
				} else OnLog(this, e);
			}
			catch (Exception ex) {
				GraphMail.MailException ce = new GraphMail.MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				// A failing Log handler is reported twice: first to OnError through
				// ReportEventError, then to the engine through ReportHandlerError.
				ReportEventError(ce);
				m_cloudmailer.ReportHandlerError(ce);
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, CloudmailerSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication == null) return;
			CloudmailerSSLServerAuthenticationEventArgs e = new CloudmailerSSLServerAuthenticationEventArgs();
			e.Charset = m_cloudmailer.GetCharsetName();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// The handler sees the engine's current decision and may flip it. For example,
			// accept[0] false with a handler that sets e.Accept = true ends with accept[0] true.
			e._Accept = accept[0];
			try {
				if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
					InvokeEvent(OnSSLServerAuthentication, e);
				} else OnSSLServerAuthentication(this, e);
			}
			catch (Exception ex) {
				GraphMail.MailException ce = new GraphMail.MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(ce);
				m_cloudmailer.ReportHandlerError(ce);
			}
			// This sits after the try/catch, so the value is copied back even when the handler
			// throws. Whatever e._Accept held when the handler failed is what the engine receives.
			accept[0] = e._Accept;
		}

		public delegate void OnSSLStatusHandler(object sender, CloudmailerSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus == null) return;
			CloudmailerSSLStatusEventArgs e = new CloudmailerSSLStatusEventArgs();
			e.Charset = m_cloudmailer.GetCharsetName();
			e._Message = message;
			try {
				if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
					InvokeEvent(OnSSLStatus, e);
				} else OnSSLStatus(this, e);
			}
			catch (Exception ex) {
				GraphMail.MailException ce = new GraphMail.MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(ce);
				m_cloudmailer.ReportHandlerError(ce);
			}
		}

		/// <summary>
		/// Builds fresh error args from the exception's code and description and calls OnError
		/// directly on the current thread, not through InvokeThrough. Unlike FireError, it sets no
		/// Charset and wraps the call in no try/catch.
		/// </summary>
		private void ReportEventError(GraphMail.MailException ex)
		{
			if (OnError == null) return;
			CloudmailerErrorEventArgs e = new CloudmailerErrorEventArgs();
			e._ErrorCode = ex.GetCode();
			e._Description = ex.GetDescription();
			OnError(this, e);
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Shared by every instance as the key passed to LicenseManager.LockContext and
		/// UnlockContext. The same object must unlock the context that locked it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		/// <summary>
		/// Returns the cached context if one is set, otherwise the result of GetHttpContextBase.
		/// Any exception from either is swallowed and becomes null, so the constructor's branch
		/// test never throws here.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// When null, events are raised on whatever thread calls the Fire method.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// <para>If set to a valid Control, all event calls are synchronized through it.</para>
		/// </summary>
		[DefaultValue((string)null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler to the InvokeThrough context and blocks the calling thread until it
		/// has run. The whole hand-off holds syncObj, which the constructor also passed to the
		/// engine. DynamicInvoke wraps a handler exception in TargetInvocationException, and that
		/// exception is raised on the posting context, not in this method.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (this.syncObj) {
				var finished = false;
				this.invoker.Post((obj) => {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} finally {
						// Setting the flag in finally ensures the wait below ends even when the
						// handler throws.
						finished = true;
					}
				}, null);
				// Polls in steps of 10 through MessageWaiter.Wait on syncObj until the posted
				// callback has run.
				while (!finished) {
					GraphMail.MessageWaiter.Wait(syncObj, 10);
				}
			}
		}

		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// <para>Creates a new instance of Cloudmailer.</para>
		/// </summary>
		public Cloudmailer() : this(null, null)
		{
		}

		/// <summary>
		/// A non-null key takes the explicit-key path in the main constructor, which checks it
		/// immediately.
		/// </summary>
		public Cloudmailer(string rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Used by designers, so the component is added to the container and disposed with it.
		/// </summary>
		public Cloudmailer(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// Set once the runtime key has passed LicenseHelper.d. A failed check throws
		/// before this line, so the check is repeated on the next call.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// <para>Creates a new instance of Cloudmailer.</para>
		/// </summary>
		public Cloudmailer(System.ComponentModel.IContainer container, string rtk) 
		{
			// Registration comes first, so the container holds the component even if a later
			// license step throws.
			if (container != null) {
				container.Add(this);
			}

			// syncObj is created before the engine because the engine receives it as its lock. A
			// MailException from any setter below is swallowed, which leaves the defaults set up
			// to that point in place.
			try {
				syncObj = new object();
				m_cloudmailer = new GraphMail.MailService(this, syncObj);
				m_cloudmailer.SetProductName("CloudMail");
				m_cloudmailer.SetBuildNumber("8669");
				// These empty strings and sslpAutomatic match the DefaultValue attributes on the
				// BCc, Cc, From, SSLProvider and similar properties, so the designer treats a new
				// instance as unchanged.
				m_cloudmailer.SetBcc("");
				m_cloudmailer.SetCc("");
				m_cloudmailer.SetDeliveryNotificationTo("");
				m_cloudmailer.SetFrom("");
				m_cloudmailer.SetImportance(0);
				m_cloudmailer.SetMessageHtml("");
				m_cloudmailer.SetMessageText("");
				m_cloudmailer.SetReadReceiptTo("");
				m_cloudmailer.SetReplyTo("");
				m_cloudmailer.SetSendTo("");
				m_cloudmailer.SetSslProvider((int)CloudmailerSSLProviders.sslpAutomatic);
				m_cloudmailer.SetSubject("");
			} catch (GraphMail.MailException) {
			}
			// There are three license paths. An explicit key is stored and checked at once. A
			// runtime-mode instance with an HTTP context is checked under a temporary license
			// context with failures ignored. Any other instance goes through
			// LicenseManager.Validate, which throws on failure.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				// Locking on the LicenseManager type serializes every constructor that swaps the
				// process-wide CurrentContext, so two instances cannot overwrite each other's
				// saved context.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext ctxc = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The replacement context applies only to the Validate call. Any exception
						// from it is dropped, so this path never stops construction.
						System.ComponentModel.LicenseManager.CurrentContext = new GraphMail.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.CloudMail.Cloudmailer), this);
					} catch (Exception) {
					} finally {
						// The finally block unlocks with the same key used to lock and restores
						// the saved context, even when Validate throws.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = ctxc;
					}
				}
			} else {
				// The returned License is kept in lob so MyDispose can release it. A failed
				// validation throws out of the constructor.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.CloudMail.Cloudmailer), this);
			}
		}

		/// <summary>
		/// <para>Information about the component. Click to visit the product web page.</para>
		/// </summary>
		[DefaultValue("Cloud Mail 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.CloudMail.AboutCloudmailerTypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "Cloud Mail 2022 [Build 8669]"; }
			// The setter discards the value, so a serialized About entry can be assigned back
			// without effect.
			set { }
		}

		/// <summary>
		/// <para>Runtime license key (derived automatically from the development license).</para>
		/// </summary>
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				// A non-empty stored key is returned as is. Otherwise a key is produced through
				// LicenseHelper, cached in rtk and returned. Any exception leaves rtk unchanged,
				// and a null result is reported as an empty string.
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int ticks = 0;
					rtk = LicenseHelper.s(76, typeof(nsoftware.CloudMail.Cloudmailer), ref ticks);
				} catch (Exception) {}
				return rtk ?? "";
			}
			set {
				// A null or empty value leaves the stored key alone. Assigning a new key does not
				// reset rtk_pass, so once a check has passed, later action calls do not check the
				// new key.
				if (value != null && value.Length > 0)
				{
					rtk = value;
				}
				// "-" is non-empty, so the branch above stores it first, and this line then clears
				// rtk to null.
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// Called at the start of each action method and by Config for every key except its four
		/// fixed answers.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass)
			{
				LicenseHelper.d(76, typeof(nsoftware.CloudMail.Cloudmailer), rtk);
				rtk_pass = true;
			}
		}
		#endregion

		#region IDisposable

		/// <summary>
		/// Holds the License returned by the default constructor path. The other two paths leave it
		/// null.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Runs for both disposing true and false. base.Dispose is placed in finally, so container
		/// removal and the Disposed event still happen if releasing the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// lob is cleared after disposal, so the license is released at most once. The engine
		/// reference is not cleared.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (m_cloudmailer != null)
				m_cloudmailer.Dispose();
		}

		#endregion

		#region NVT Interface

		/// <summary>
		/// The engine that owns all message state. The constructor assigns it before anything else
		/// uses it, and every property and method reaches the message through it.
		/// </summary>
		private GraphMail.MailService m_cloudmailer;
		private object syncObj;
		private string rtk;

		/// <summary>
		/// <para>Gets or sets an object that can be used to synchronize access to this component.</para>
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return m_cloudmailer.GetSyncRoot(); } set { m_cloudmailer.SetSyncRoot(value); } }

		#endregion //NVT Interface

		#region Properties
		/// <summary>
		/// Account credentials.
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Account credentials.")]
		public CloudMailerAccount Account {
			// Each read builds a new CloudMailerAccount around the engine's current account
			// object, or returns null when the engine has none.
			get {
				try {
					GraphMail.MailerAccount fields = m_cloudmailer.GetAccount();
					return fields == null ? null : new CloudMailerAccount(fields);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					// A null value is passed to the engine as null. Otherwise the wrapper's
					// underlying engine object is passed.
					m_cloudmailer.SetAccount(value == null ? null : value.Unwrap());
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAccount() {
			return Account != null;
		}

		/// <summary>
		/// <para>This property contains paths of the files to attach to the message.</para>
		/// </summary>
		[Browsable(false)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property contains paths of the files to attach to the message.")]
		public FileAttachmentList Attachments {
			get {
				try {
					// A new list wrapper is built over the engine's attachment collection on every
					// read. There is no setter; attachments are added with AddAttachment.
					return new FileAttachmentList(m_cloudmailer.GetAttachments(), false);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A comma separated list of addresses for blind carbon copies (optional).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A comma separated list of addresses for blind carbon copies (optional).")]
		public string BCc {
			get {
				try {
					// Like every string property in this class, this is a direct pass-through.
					// Only GraphMail.MailException is translated, and other exceptions pass
					// through unchanged.
					return m_cloudmailer.GetBcc();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetBcc(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A comma separated list of addresses for carbon copies (optional).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A comma separated list of addresses for carbon copies (optional).")]
		public string Cc {
			get {
				try {
					return m_cloudmailer.GetCc();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetCc(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Email address to which to send a delivery notification.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Email address to which to send a delivery notification.")]
		public string DeliveryNotificationTo {
			get {
				try {
					return m_cloudmailer.GetDeliveryNotificationTo();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetDeliveryNotificationTo(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A set of properties related to firewall access.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					GraphMail.FirewallSettings settings = m_cloudmailer.GetFirewall();
					return settings == null ? null : new Firewall(settings);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null;
		}

		/// <summary>
		/// <para>The email address of the sender (required).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The email address of the sender (required).")]
		public string From {
			get {
				try {
					return m_cloudmailer.GetFrom();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetFrom(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>The current status of the component.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue((Boolean) true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The current status of the component.")]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try {
					// Read-only. It reflects the engine's state at the moment of the call and is
					// never stored in the component.
					return m_cloudmailer.IsIdle();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Importance of the mail message (optional).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue(CloudmailerImportances.miUnspecified)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Importance of the mail message (optional).")]
		public CloudmailerImportances Importance {
			get {
				try {
					// The engine's integer is cast to the enum without a range check, so a value
					// outside the declared members comes back as an unnamed enum value.
					return (CloudmailerImportances) m_cloudmailer.GetImportance();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetImportance((int) value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>This property includes the HTML version of the message.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the HTML version of the message.")]
		public string MessageHTML {
			get {
				try {
					return m_cloudmailer.GetMessageHtml();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetMessageHtml(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>This property includes the plaintext version of the message.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the plaintext version of the message.")]
		public string MessageText {
			get {
				try {
					return m_cloudmailer.GetMessageText();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetMessageText(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>This property holds the OAuth Settings.</para>
		/// </summary>
		[Browsable(false)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property holds the OAuth Settings.")]
		[ReadOnly(true)]
		public OAuthSettings OAuth {
			get {
				try {
					GraphMail.OAuthConfig config = m_cloudmailer.GetOAuth();
					return config == null ? null : new OAuthSettings(config);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeOAuth() {
			return false;
		}

		/// <summary>
		/// <para>This property includes a set of properties related to proxy access.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
				try {
					GraphMail.ProxySettings settings = m_cloudmailer.GetProxy();
					return settings == null ? null : new Proxy(settings);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetProxy(value == null ? null : value.Unwrap());
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return Proxy != null;
		}

		/// <summary>
		/// <para>Email address to send a read receipt to.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Email address to send a read receipt to.")]
		public string ReadReceiptTo {
			get {
				try {
					return m_cloudmailer.GetReadReceiptTo();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetReadReceiptTo(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A mail address to which to reply (optional).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A mail address to which to reply (optional).")]
		public string ReplyTo {
			get {
				try {
					return m_cloudmailer.GetReplyTo();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetReplyTo(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>A comma separated list of addresses for destinations (required).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A comma separated list of addresses for destinations (required).")]
		public string SendTo {
			get {
				try {
					return m_cloudmailer.GetSendTo();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetSendTo(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>The mail service provider.</para>
		/// </summary>
		[Browsable(false)]
		[Category("CloudMailer")]
		[DefaultValue(CloudmailerServiceProviders.spAmazonSES)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The mail service provider.")]
		public CloudmailerServiceProviders ServiceProvider {
			get {
				try {
					// The int-to-enum cast is unchecked both ways. Both the designer and property
					// browsing hide this property.
					return (CloudmailerServiceProviders) m_cloudmailer.GetServiceProvider();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetServiceProvider((int) value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					GraphMail.CertificateHandle cert = m_cloudmailer.GetSslAcceptServerCert();
					return cert == null ? null : new Certificate(cert);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					// A null certificate is passed to the engine as null, which clears the
					// setting.
					m_cloudmailer.SetSslAcceptServerCert(value == null ? null : value.Unwrap());
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		/// <para>The certificate to be used during SSL negotiation.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					GraphMail.CertificateHandle cert = m_cloudmailer.GetSslCert();
					return cert == null ? null : new Certificate(cert);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetSslCert(value == null ? null : value.Unwrap());
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		/// <para>This specifies the SSL/TLS implementation to use.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue(CloudmailerSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public CloudmailerSSLProviders SSLProvider {
			get {
				try {
					return (CloudmailerSSLProviders) m_cloudmailer.GetSslProvider();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetSslProvider((int) value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		/// <summary>
		/// <para>The server certificate for the last established connection.</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					GraphMail.CertificateHandle cert = m_cloudmailer.GetSslServerCert();
					return cert == null ? null : new Certificate(cert);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		/// <para>The subject of the mail message (optional).</para>
		/// </summary>
		[Browsable(true)]
		[Category("CloudMailer")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The subject of the mail message (optional).")]
		public string Subject {
			get {
				try {
					return m_cloudmailer.GetSubject();
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
			set {
				try {
					m_cloudmailer.SetSubject(value);
				}
				catch (GraphMail.MailException ex) {
					throw new CloudMailCloudmailerException(ex);
				}
			}
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// <para>Adds a file to the message attachment list.</para>
		/// </summary>
		public void AddAttachment(string fileName) {
			// The license check runs before the engine sees the file name, so an unchecked key
			// fails here first.
			RTKCheck();
			try {
				m_cloudmailer.AddAttachment(fileName);
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Initiate authorization for a OAUTH-enabled mail service provider.</para>
		/// </summary>
		public void Authorize() {
			RTKCheck();
			try {
				m_cloudmailer.Authorize();
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Sets or retrieves a configuration setting.</para>
		/// </summary>
		public string Config(string configurationString) {
			// The four fixed keys NodeID, BuildInfo, MajorVersion and LicenseInfo are answered
			// before RTKCheck and never reach the engine. For example, "BuildInfo" returns
			// "22.0.8669" even before any license check has passed.
			if (configurationString == "NodeID") return GraphMail.NodeIdProvider.s();
			else if (configurationString == "BuildInfo") return "22.0.8669";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return LicenseHelper.H(76, typeof(Cloudmailer), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			{
				// This call passes the current key and then falls through, so the setting still
				// goes through RTKCheck and the engine below.
				LicenseHelper.L(this.rtk);
			}
			// Any key other than the fixed four, including null, is checked and then handled by
			// the engine, whose string result is returned.
			RTKCheck();
			try {
				return m_cloudmailer.Configure(configurationString);
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Processes queued emails.</para>
		/// </summary>
		public void ProcessQueue(string queueDir) {
			RTKCheck();
			try {
				// Hands the whole directory to the engine, which sends the messages found there.
				// Its errors come back wrapped.
				m_cloudmailer.SendQueuedDirectory(queueDir);
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Composes and queues the message into a queue directory.</para>
		/// </summary>
		public string Queue(string queueDir) {
			RTKCheck();
			try {
				// The string returned is whatever the engine's QueueMessage gives back for the
				// queued message.
				return m_cloudmailer.QueueMessage(queueDir);
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Reset the component.</para>
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				// Resetting goes through the engine, so any state that depends on its defaults is
				// reset there.
				m_cloudmailer.Reset();
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Sends the message to the service provider to be delivered to its destinations.</para>
		/// </summary>
		public void Send() {
			RTKCheck();
			try {
				// The engine builds and sends the message from the properties set above. Engine
				// failures surface as CloudMailCloudmailerException.
				m_cloudmailer.Send();
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		/// <summary>
		/// <para>Allows to use a stream as attachment.</para>
		/// </summary>
		/// <param name="index">
		///   <para>The index of the attachment that will use the stream.</para>
		/// </param>
		/// <param name="inputStream">
		///   <para>An input stream to use as attachment.</para>
		/// </param>
		public void SetAttachmentInStream(int index, System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// The stream is wrapped with AttachmentStream.From and bound to the attachment at
				// the given index.
				m_cloudmailer.SetAttachmentStream(index, GraphMail.AttachmentStream.From(inputStream));
			}
			catch (GraphMail.MailException ex) {
				throw new CloudMailCloudmailerException(ex);
			}
		}

		#endregion //Methods

	}
}
