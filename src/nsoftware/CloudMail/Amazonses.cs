using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using GraphMail;

namespace nsoftware.CloudMail {
/// <summary>
///   The Amazonses component is used to send email via the SES API.
/// </summary>
/// <remarks>
///   AmazonsesSES - The component is used to send email via the SES API.<br />
///   <br />
///   <b>Sending Email</b><br />
///   <br />
///   The following steps detail the process of sending an email with the Amazonses component.<br />
///   <br />
///   1) Set the AccessKey and SecretKey.<br />
///   2) Set the SSLProvider, SendTo, and From properties to the appropriate values.<br />
///   4) Set the desired message body:<br />
///   	- MessageText contains the plaintext message.<br />
///   	- MessageHTML contains the HTML-formatted message.<br />
///   	<br />
///   &nbsp;&nbsp;&nbsp;&nbsp;At least one of these two properties must be set. If both are set, then a multipart/alternative message is formed that contains both HTML and plaintext parts. The client mail application will then choose one of the two parts to display based on the HTML-support of the mail application and other factors, such as user settings.<br />
///   <br />
///   5) Call the <i>Send</i> method to connect to the mail server and send the email.<br />
///   <br />
///   <b>Sending Attachments</b><br />
///   <br />
///   Any number of attachments may be sent with the messages, including images. Images contained in the HTMLText may, optionally, be sent as embedded objects.<br />
///   <br />
///   To send embedded images, include them in the MessageHTML property with URL links in the form:<br />
///   <i>cid:myimg.gif</i>.<br />
///   Where 'myimg.gif' will be the content ID of a corresponding image in the Images collection.  Each instance of myimg.gif within the HTML will be replaced with the corresponding image in the Images collection with that content ID.<br />
///   <br />
///   To add attachments, use the Attachments collection to point to a file on disk or a MIME part object.<br />
///   <br />
///   To process attachments at the time they are sent use the LocalFile type to point to a file on disk or set the MIMEPartType to mptInputData and assign the attachment to the associated MIMEInputData property.<br />
///   <br />
///   To send attachments stored in memory, first create a MIME object, then assign the attachment contents to the <code>Contents</code> property. To attach text to the email message, use the MIME type to specify the format of the text to be sent (e.g. text/plain).<br />
///   <br />
///   <b>Firewall and Proxy Support</b><br />
///   <br />
///   When behind a firewall, the <code>Firewall</code> property should be set to an instance of the Firewall class, specifying the appropriate firewall type, host, port, and credentials if needed.<br />
///   <br />
///   When behind a proxy, the <code>FirewallType</code> property must still be used. The <code>Proxy</code> property should be set to an instance of the Proxy class, specifying the appropriate authentication scheme.
/// </remarks>
[DefaultEvent("OnSSLStatus")]
[LicenseProvider(typeof(AmazonsesExtraValues))]
public class Amazonses : Component, ISesEngineHost, IMailObject {

  private MailEngine obj;
  private Object syncObj;


  #region Event Handling


  private string rtk;

  // runtime key methods for .NET
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;
  /// <summary>
  /// httpCtx is always null and GetHttpContextBase always returns null, so this returns null and
  /// the constructor always takes the final else branch when rtk is null. The catch turns any
  /// failure into null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }catch{return null;};

  }
  private static object GetHttpContextBase() {return null;}


	private bool rtk_pass = false;
  public Amazonses() : this(null, null) { }
  public Amazonses(string rtk) : this(null, rtk) { }

  public Amazonses(IContainer container) : this(container, null) { }

  /// <summary>
  /// All other constructors end here. The engine is created and given default property values
  /// before any license check runs. A MailException raised while setting these defaults is
  /// discarded, so construction still completes.
  /// </summary>
  public Amazonses(IContainer container, string rtk) {

    if (container != null) container.Add(this);

    try {
      syncObj = new Object();
      obj = new MailEngine(this, syncObj);
      obj.SetProductName("CloudMail");
      obj.SetBuildNumber("8669");
      obj.ResetAccessKeyId("");
      // These calls seed the defaults the designer attributes declare: empty strings for the
      // address and body fields, 0 for Importance and SSLProvider, and 60 for Timeout.
      obj.SetBcc("");
      obj.SetCc("");
      obj.SetDeliveryNotificationTo("");
      obj.SetFrom("");
      obj.SetImportance(0);
      obj.SetMessageHtml("");
      obj.SetMessageText("");
      obj.SetReadReceiptTo("");
      obj.SetReplyTo("");
      obj.ResetSecretKey("");
      obj.SetSendTo("");
      obj.SetSslProvider((int)AmazonsesSSLProviders.sslpAutomatic);
      obj.SetSubject("");
      obj.SetOperationTimeout(60);
    }catch (MailException e) {}

    // An explicit runtime key takes priority over the LicenseManager path, and it is checked right
    // away.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
      lock (typeof(LicenseManager)) {
        LicenseContext prevContext = LicenseManager.CurrentContext;

        try {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          // LockContext stops other code from replacing CurrentContext while Validate runs. The
          // finally block must unlock before restoring prevContext; otherwise the restore would be
          // rejected and the global context would stay changed.
          LicenseManager.LockContext(licenseManagerLock);

          // Here a validation failure is swallowed, so construction succeeds. In the other branch,
          // a failure propagates out of the constructor instead.
          LicenseManager.Validate(typeof(Amazonses), (object) this);
        } catch (Exception e) {
          //fail silently
        } 
        finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = prevContext;
        }
      }
    } else {
      // The License object is kept in lob so MyDispose can release it.
      lob = LicenseManager.Validate(typeof(Amazonses), (object) this);
    }
  }

  // About
  [DefaultValue("Cloud Mail 2022 - www.nsoftware.com")]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor("nsoftware.CloudMail.AboutAmazonsesTypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [ParenthesizePropertyName(true)]
  public string About {
    get {return "Cloud Mail 2022 [Build 8669]";} set {return;}
  }

  [Browsable(false)]
  [DefaultValue("")]
  [Category("AmazonSES")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // The key is derived lazily on first read and cached in rtk. If derivation fails, an empty
    // string is returned and rtk stays null, so the next read tries again.
    get { if (rtk != null && rtk.Length > 0) return rtk; else {
      try {
        int ctx_p0 = 0;
        rtk = LicenseHelper.s(16, typeof(Amazonses),ref ctx_p0);
      } catch (Exception e) {}
      return (rtk == null)? "" : rtk;
    }}
    // Null or empty values are ignored and keep the current key. "-" is first stored and then
    // cleared to null, which brings back lazy derivation on the next get.
    set {if (value != null && value.Length > 0) {
      rtk = value;
    } if (value == "-") rtk = null;}
  }

  /// <summary>
  /// The key is verified once per instance. After the first call returns, rtk_pass short-circuits
  /// later calls. If LicenseHelper.d throws, rtk_pass stays false and the check repeats on the next
  /// call.
  /// </summary>
  private void RTKCheck() {
	if (!rtk_pass) {
    	LicenseHelper.d(16, typeof(Amazonses), rtk);
		rtk_pass = true;
	}
  }
  private License lob = null;

  /// <summary>
  /// The license is disposed and cleared before the engine, so a second call does not dispose lob
  /// again. The engine reference is not cleared.
  /// </summary>
  private void MyDispose() {
    if (lob != null) { lob.Dispose(); lob = null; }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// base.Dispose runs in finally so Component cleanup, including removal from its container,
  /// happens even if disposing the engine throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  public delegate void OnErrorHandler(object sender, AmazonsesErrorEventArgs e);
  public delegate void OnIdentityListHandler(object sender, AmazonsesIdentityListEventArgs e);
  public delegate void OnLogHandler(object sender, AmazonsesLogEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, AmazonsesSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, AmazonsesSSLStatusEventArgs e);

  private SynchronizationContext invoker;

  // Error
  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>
  /// <remarks>
  ///   Fires when information is available about errors during data delivery.
  ///   
  ///   The Description parameter is a text description of the error. The ErrorCode parameter is a standard Cloud Mail error value (see Appendix A for a complete list).
  /// </remarks>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      AmazonsesErrorEventArgs e = new AmazonsesErrorEventArgs();
      e.Charset = obj.GetCharsetName();
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        // Handlers are marshalled only when an invoker is set and the current thread is not
        // already running under it. Calling through the invoker from its own thread would block
        // the loop in InvokeEvent waiting on work that cannot start.
        if (invoker != null && invoker != SynchronizationContext.Current){
            InvokeEvent(this.OnError, e);
        } else this.OnError(this, e);
      }catch (Exception ex) {
        // Unlike the other Fire methods, this one does not call ReportEventError, so a throwing
        // Error handler is not fed back into OnError. That avoids an endless error-on-error loop.
        MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportHandlerError(ce);
      }
    }
  }

  // IdentityList
  /// <summary>
  ///   Fired for every identity when ListIdentities is called.
  /// </summary>
  /// <remarks>
  ///   Fires for every identity when ListIdentities is called.
  /// </remarks>
  [Description("Fired for every identity when ListIdentities is called.")]
  public event OnIdentityListHandler OnIdentityList;

  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireIdentityList(string identity) {
    if (OnIdentityList != null) {
      AmazonsesIdentityListEventArgs e = new AmazonsesIdentityListEventArgs();
      e.Charset = obj.GetCharsetName();
      e._Identity = identity;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current){
            InvokeEvent(this.OnIdentityList, e);
        } else this.OnIdentityList(this, e);
      }catch (Exception ex) {
        MailException ce = new MailException(ex, -1, "An unhandled error occurred in the IdentityList event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportHandlerError(ce);
      }
    }
  }

  // Log
  /// <summary>
  ///   This event fires once for each log message.
  /// </summary>
  /// <remarks>
  ///   This event fires to indicate communication and/or activity occurring during the connection.
  /// </remarks>
  [Description("This event fires once for each log message.")]
  public event OnLogHandler OnLog;

  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireLog(int logLevel, string message, string logType) {
    if (OnLog != null) {
      AmazonsesLogEventArgs e = new AmazonsesLogEventArgs();
      e.Charset = obj.GetCharsetName();
      e._LogLevel = logLevel;
      e._Message = message;
      e._LogType = logType;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current){
            InvokeEvent(this.OnLog, e);
        } else this.OnLog(this, e);
      }catch (Exception ex) {
        MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportHandlerError(ce);
      }
    }
  }

  // SSLServerAuthentication
  /// <summary>
  ///   Fired after the server presents its certificate to the client.
  /// </summary>
  /// <remarks>
  ///   This event is fired after the server presents its certificate. In the case where the client expects the server to have a valid certificate and the authentication fails, the return value of the event may be set to 0 to force the connection to continue.
  /// </remarks>
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      AmazonsesSSLServerAuthenticationEventArgs e = new AmazonsesSSLServerAuthenticationEventArgs();
      e.Charset = obj.GetCharsetName();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      // The engine passes accept as a one-element array so the handler's decision can be written
      // back. Only index 0 is read and written.
      e._Accept = accept[0];

      try {
        if (invoker != null && invoker != SynchronizationContext.Current){
            InvokeEvent(this.OnSSLServerAuthentication, e);
        } else this.OnSSLServerAuthentication(this, e);
      }catch (Exception ex) {
        MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportHandlerError(ce);
      }
      // Copied back after the handler, and also after a handler exception, so the value left in
      // accept[0] is whatever e._Accept held at that point.
      accept[0] = e._Accept;
    }
  }

  // SSLStatus
  /// <summary>
  ///   Shows the progress of the secure connection.
  /// </summary>
  /// <remarks>
  ///   Shows the progress of the secure connection.
  /// </remarks>
  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;

  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      AmazonsesSSLStatusEventArgs e = new AmazonsesSSLStatusEventArgs();
      e.Charset = obj.GetCharsetName();
      e._Message = message;

      try {
        if (invoker != null && invoker != SynchronizationContext.Current){
            InvokeEvent(this.OnSSLStatus, e);
        } else this.OnSSLStatus(this, e);
      }catch (Exception ex) {
        MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ce);
        obj.ReportHandlerError(ce);
      }
    }
  }



  /// <summary>
  /// Raises OnError directly on the current thread, bypassing InvokeThrough. Unlike FireError, it
  /// does not set Charset on the args.
  /// </summary>
  private void ReportEventError(MailException ce) {
    if (OnError != null) {
      AmazonsesErrorEventArgs e = new AmazonsesErrorEventArgs();
      e._ErrorCode = ce.GetCode();
      e._Description = ce.GetDescription();

      OnError(this, e);
    }
  }

  [DefaultValue(null)]
  [Browsable(true)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Posts the handler to the InvokeThrough context and blocks until it has run, so the firing
  /// thread sees any changes the handler makes to the event args. The wait runs under syncObj, so
  /// only one marshalled event is pending at a time. If the posted delegate never runs, this loop
  /// never ends.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      // The lambda parameter shadows the engine field of the same name; inside the lambda it is
      // the Post state, which is always null here.
      invoker.Post(obj => {
        try {
          onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
        } finally {
          // Set in finally so the waiting loop ends even when the handler throws. The exception
          // itself stays on the invoker's thread and does not reach the catch in the Fire method.
          finished = true;
        }
      }, null);
      while (!finished) MessageWaiter.Wait(syncObj, 10);
    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // The lock object used by InvokeEvent is syncObj, which was passed to the engine at
    // construction.
    get {return obj.GetSyncRoot();}
    set {obj.SetSyncRoot(value);}
  }

#endregion
  /// <summary>
  ///   The Access Key Id for the Amazon Web Services account.
  /// </summary>
  /// <remarks>
  ///   This is a required parameter used for signing the request as well as indicating the account name.
  /// 
  ///   To retrieve your access key id log in to <a href="https://aws-portal.amazon.com/gp/aws/securityCredentials">your Amazon user account</a>, and then select the Access Credentials link to find the appropriate value in the Your Access Key ID column.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The Access Key Id for the Amazon Web Services account.")]
  [DefaultValue("")]
  public string AccessKey {
    get{
        try {
          return obj.GetAccessKeyId();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.ResetAccessKeyId(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   This property contains paths of the files to attach to the message.
  /// </summary>
  /// <remarks>
  ///   <b>Configuration Note</b>
  ///   <br />
  /// <br />
  /// 
  ///   This property is not available at design time.
  /// <br />
  /// <br />
  /// 
  ///   This property contains the list of file attachments on the message before any of the Send methods have been called.  File attachments are added using the AddAttachment method.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [Category("AmazonSES")]
  [Description("This property contains paths of the files to attach to the message.")]
  public FileAttachmentList Attachments { get { try {return new FileAttachmentList(obj.GetAttachments(), false);} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   A comma separated list of addresses for blind carbon copies (optional).
  /// </summary>
  /// <remarks>
  ///   Email addresses may be specified, or complete addresses (i.e. a display name followed by the address in angle brackets).
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A comma separated list of addresses for blind carbon copies (optional).")]
  [DefaultValue("")]
  public string BCc {
    get{
        try {
          return obj.GetBcc();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetBcc(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A comma separated list of addresses for carbon copies (optional).
  /// </summary>
  /// <remarks>
  ///   Email addresses may be specified, or complete addresses (i.e. a display name followed by the address in angle brackets).
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A comma separated list of addresses for carbon copies (optional).")]
  [DefaultValue("")]
  public string Cc {
    get{
        try {
          return obj.GetCc();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetCc(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   Email address to which to send a delivery notification.
  /// </summary>
  /// <remarks>
  ///   If this is set, a delivery notification about this message will be sent to the specified address (a comma separated list may be specified for multiple addresses).
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("Email address to which to send a delivery notification.")]
  [DefaultValue("")]
  public string DeliveryNotificationTo {
    get{
        try {
          return obj.GetDeliveryNotificationTo();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetDeliveryNotificationTo(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A set of properties related to firewall access.
  /// </summary>
  /// <remarks>
  ///   This property includes settings related to firewall traversal. To use a firewall, set the Type property to indicate the firewall type, and FirewallHost to indicate the name of the firewall.  See the feature description for details on firewalls.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A set of properties related to firewall access.")]
  public Firewall Firewall {
    get {
      try {
        FirewallSettings settings = obj.GetFirewall();
        // A null engine value maps to a null Firewall, and ShouldSerializeFirewall then leaves it
        // out of designer code. Setting null passes null through to the engine.
        return (settings != null)? new Firewall(settings): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
    set {
      try {
        obj.SetFirewall((value != null) ? value.Unwrap() : null);
      } catch(MailException e) { throw new CloudMailAmazonsesException(e); }

    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {return Firewall != null;}

  /// <summary>
  ///   The email address of the sender (required).
  /// </summary>
  /// <remarks>
  ///   This is the email address to use in the FROM header of the message.  An email address to send message event to may also be included by including the 'ReturnAddress' XPath in the XParams property.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The email address of the sender (required).")]
  [DefaultValue("")]
  public string From {
    get{
        try {
          return obj.GetFrom();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetFrom(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A collection of identity attributes.
  /// </summary>
  /// <remarks>
  ///   GetIdentityVerificationAttributes - The verification attributes of the specified identity.<br />
  ///   ListIdentities - The list of identities for the Amazon Web Services account. Paged results are navigated with IdentityMarker.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  [Category("AmazonSES")]
  [Description("A collection of identity attributes.")]
  public AmazonSESIdentityList Identities { get { try {return new AmazonSESIdentityList(obj.GetIdentities(), true);} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   The offset marker used to navigate paged results.
  /// </summary>
  /// <remarks>
  ///   ListIdentities - Use this marker to navigate paged results, leave blank for all identities.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Category("AmazonSES")]
  [Description("The offset marker used to navigate paged results.")]
  [DefaultValue("")]
  public string IdentityMarker {
    get{
        try {
          return obj.GetIdentityMarker();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetIdentityMarker(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   The current status of the component.
  /// </summary>
  /// <remarks>
  ///   This property is valid at design time, run time, and in the debugger.
  /// 
  ///   This property is read-only and not available at design time.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  [ReadOnly(true)]
  [Category("AmazonSES")]
  [Description("The current status of the component.")]
  [DefaultValue(true)]
  public bool Idle { get { try {return obj.IsIdle();} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   This property includes the embedded images in the HTML message.
  /// </summary>
  /// <remarks>
  ///   <b>Configuration Note</b>
  ///   <br />
  /// <br />
  /// 
  ///   This property is not available at design time.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("This property includes the embedded images in the HTML message.")]
  public HTMLImageList Images { get { try {return new HTMLImageList(obj.GetImages(), false);} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   Importance of the mail message (optional).
  /// </summary>
  /// <remarks>
  ///   This property can be used to indicate the general importance of the message in terms of how likely it is to be noticed or read by the recipient.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("Importance of the mail message (optional).")]
  [DefaultValue(AmazonsesImportances.miUnspecified)]
  public AmazonsesImportances Importance {
    get{
        try {
          // The engine's int is cast straight to the enum. A value outside the declared members
          // still comes back as an undefined AmazonsesImportances value.
          return (AmazonsesImportances) obj.GetImportance();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetImportance((int) value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
  /// </summary>
  /// <remarks>
  ///   This property may be set to the name or IP address of a local network interface.  If it is left blank then the operating system will choose the interface.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValue("")]
  public string LocalHost {
    get{
        try {
          return obj.GetLocalHost();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetLocalHost(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   This property includes the HTML version of the message.
  /// </summary>
  /// <remarks>
  ///   If both MessageText and MessageHTML are set, a multipart/alternative message is sent that contains both an html and a text version. The client mail application will then choose one of the two parts to display based on the application's HTML support and the user's settings. The MessageHTML property is used to set or retrieve the HTML content of this email, while the MessageText property may be used to specify a PlainText version of the to send with this email.
  /// </remarks>
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("This property includes the HTML version of the message.")]
  public string MessageHTML {
    get{
        try {
          return obj.GetMessageHtml();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetMessageHtml(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   The collection of recipients of the message.
  /// </summary>
  /// <remarks>
  ///   <b>Configuration Note</b>
  ///   <br />
  /// <br />
  /// 
  ///   This property is not available at design time.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The collection of recipients of the message.")]
  public MessageRecipientList MessageRecipients { get { try {return new MessageRecipientList(obj.GetRecipients(), false);} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   This property includes the plaintext version of the message.
  /// </summary>
  /// <remarks>
  ///   If both MessageText and MessageHTML are set, a multipart/alternative message is sent that contains both an html and a text version. The client mail application will then choose one of the two parts to display based on the application's HTML support and the user's settings. The MessageText property is used to set or retrieve the PlainText content of this email, while the MessageHTML property may be used to specify an HTML version of the email to send with this email.
  /// </remarks>
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("This property includes the plaintext version of the message.")]
  public string MessageText {
    get{
        try {
          return obj.GetMessageText();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetMessageText(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   An RFC 822 compliant string consisting of extra headers.
  /// </summary>
  /// <remarks>
  ///   This property is used to set or retrieve any headers beyond those supported directly by the Amazonses component.  The full Internet standard "RFC 822 - Standard for the format of ARPA Internet Text Messages" may be viewed at <a href="http://www.w3.org/Protocols/rfc822/Overview.html">http://www.w3.org/Protocols/rfc822/Overview.html</a>.
  /// </remarks>
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Category("AmazonSES")]
  [Description("An RFC 822 compliant string consisting of extra headers.")]
  public string OtherHeaders {
    get{
        try {
          return obj.GetOtherHeaders();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetOtherHeaders(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   This property includes a set of properties related to proxy access.
  /// </summary>
  /// <remarks>
  ///   This property includes settings related to firewall or proxy traversal. To use a proxy, use the FirewallType, FirewallHost, FirewallPort, FirewallUser, and FirewallPassword configuration settings. This property should only be used to set advanced proxy properties, and only works in combination with the proxy information in the FirewallType properties. See the feature description for details on proxies and firewalls.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("This property includes a set of properties related to proxy access.")]
  public Proxy Proxy {
    get {
      try {
        ProxySettings settings = obj.GetProxy();
        // Same null mapping as Firewall. A new wrapper is built on every read, so compare the
        // settings themselves rather than the references.
        return (settings != null)? new Proxy(settings): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
    set {
      try {
        obj.SetProxy((value != null) ? value.Unwrap() : null);
      } catch(MailException e) { throw new CloudMailAmazonsesException(e); }

    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {return Proxy != null;}

  /// <summary>
  ///   Holds information about the current send quotas.
  /// </summary>
  /// <remarks>
  ///   GetSendQuota - Information about the current send quotas.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [ReadOnly(true)]
  [Category("AmazonSES")]
  [Description("Holds information about the current send quotas.")]
  public AmazonSESQuotaInfo QuotaInfo {
    get {
      try {
        SendQuota quota = obj.GetQuota();
        // Stays null until the engine holds quota data, and GetSendQuota fills it in. It is never
        // serialized.
        return (quota != null)? new AmazonSESQuotaInfo(quota): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeQuotaInfo() { return false; } //readonly

  /// <summary>
  ///   Email address to send a read receipt to.
  /// </summary>
  /// <remarks>
  ///   If specified, the recipient of the message will be asked for consent to send the read receipt (a comma separated list may be specified for multiple addresses). If not specified, no read receipt is requested.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("Email address to send a read receipt to.")]
  [DefaultValue("")]
  public string ReadReceiptTo {
    get{
        try {
          return obj.GetReadReceiptTo();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetReadReceiptTo(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A mail address to which to reply (optional).
  /// </summary>
  /// <remarks>
  ///   This is used to specify a reply mail address if it is different from the From address.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A mail address to which to reply (optional).")]
  [DefaultValue("")]
  public string ReplyTo {
    get{
        try {
          return obj.GetReplyTo();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetReplyTo(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   The Secret Access Key for the Amazon Web Services account.
  /// </summary>
  /// <remarks>
  ///   The Secret Access Key is obtained in the same manner as the Access Key ID, from the Access Credentials link.  Instead of looking at the Access Key ID column, please look at the Secret Access Key column.
  /// </remarks>
  [Browsable(true)]
  [Category("AmazonSES")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The Secret Access Key for the Amazon Web Services account.")]
  [DefaultValue("")]
  public string SecretKey {
    get{
        try {
          return obj.GetSecretKey();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.ResetSecretKey(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A collection of sending statistic data points.
  /// </summary>
  /// <remarks>
  ///   GetSendStatistics - Send statistics from the past two weeks, in 15 minute increments.
  /// </remarks>
  [Browsable(false)]
  [Category("AmazonSES")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("A collection of sending statistic data points.")]
  public AmazonSESSendDataPointList SendStatDetails { get { try {return new AmazonSESSendDataPointList(obj.GetDataPoints(), true);} catch(MailException e) { throw new CloudMailAmazonsesException(e); }}}

  /// <summary>
  ///   A comma separated list of addresses for destinations (required).
  /// </summary>
  /// <remarks>
  ///   The destinations ( <i>SendTo</i>, <i>CC</i>, and <i>BCC</i> ) are used as the recipients of the message. Since SES may not add email headers to an email message unless they are explicitly set by the application, only the <i>SendTo</i> value will be used for sending if different from the <i>CC</i> and <i>BCC</i> values.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A comma separated list of addresses for destinations (required).")]
  [DefaultValue("")]
  public string SendTo {
    get{
        try {
          return obj.GetSendTo();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetSendTo(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
  /// </summary>
  /// <remarks>
  ///   This property is used by the client to specify that the server should be unconditionally accepted (i.e. no validation will take place) if its certificate matches the certificate specified.
  /// 
  ///   For a match to occur, the client must specify all of the certificate's properties (e.g. PublicKey, Issuer) with the exception of ValidFrom, ValidTo, and PrivateKey.  See the SSLCert property for a description of these properties.
  /// 
  ///   To unconditionally trust a self-signed certificate that the server sends, set this property to the exact same value as the SSLCert property (e.g. Amazonses1.SSLAcceptServerCert = Amazonses1.SSLCert).
  /// 
  ///   See the DotNet component suite guide as well as the Cloud Mail differences section of the guide for more details on your Cloud Mail version.
  /// </remarks>
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLAcceptServerCert {
    get {
      try {
        CertificateHandle cert = obj.GetSslAcceptServerCert();
        // Null means no pinned certificate. Assigning null passes null to the engine.
        return (cert != null)? new Certificate(cert): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
    set {
      try {
        obj.SetSslAcceptServerCert((value != null) ? value.Unwrap() : null);
      } catch(MailException e) { throw new CloudMailAmazonsesException(e); }

    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

  /// <summary>
  ///   The certificate to be used during SSL negotiation.
  /// </summary>
  /// <remarks>
  ///   If this property is set prior to making a connection, the specified certificate will be used during SSL negotiation (if SSL is selected).
  /// 
  ///   Set this property to a valid Certificate object in order to use that certificate information. For more details, see the definition of the Certificate type.
  /// 
  ///   See the DotNet component suite guide as well as the Cloud Mail differences section of the guide for more details on your Cloud Mail version.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The certificate to be used during SSL negotiation.")]
  [Editor("nsoftware.CloudMail.CertificateUITypeEditor, nsoftware.CloudMail.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SSLCert {
    get {
      try {
        CertificateHandle cert = obj.GetSslCert();
        return (cert != null)? new Certificate(cert): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
    set {
      try {
        obj.SetSslCert((value != null) ? value.Unwrap() : null);
      } catch(MailException e) { throw new CloudMailAmazonsesException(e); }

    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() { return SSLCert != null; }

  /// <summary>
  ///   This specifies the SSL/TLS implementation to use.
  /// </summary>
  /// <remarks>
  ///   This specifies whether the component will use the operating system's SSL/TLS functionality provided by Microsoft Schannel or will use its own internal implementation.
  /// 
  ///   <b>Values</b>
  ///   - sslpAutomatic (0): Default setting.  If implicit SSL is selected, the component will use the platform's implementation. Otherwise, the internal implementation will be used.  This allows the best possible compatibility with non-SSL functionality.
  ///   - sslpPlatform (1): Always use the platform's SSL/TLS implementation (ie: platform's Schannel DLL).
  ///   - sslpInternal (2): Always use the component's internal SSL/TLS implementation.
  /// 
  /// 
  ///   See the DotNet component suite guide as well as the Cloud Mail differences section of the guide for more details on your Cloud Mail version.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("This specifies the SSL/TLS implementation to use.")]
  [DefaultValue(AmazonsesSSLProviders.sslpAutomatic)]
  public AmazonsesSSLProviders SSLProvider {
    get{
        try {
          // Same unchecked int-to-enum cast as Importance. The setter passes the enum's int value,
          // so 0, 1 and 2 map to Automatic, Platform and Internal.
          return (AmazonsesSSLProviders) obj.GetSslProvider();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetSslProvider((int) value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   The server certificate for the last established connection.
  /// </summary>
  /// <remarks>
  ///   This is the X509 version 3 (RFC 2459) certificate received from the server.
  /// 
  ///   If this property is queried after a successful connection to a server, a non-null reference will be returned with the appropriate certificate properties.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
  [Category("AmazonSES")]
  [Description("The server certificate for the last established connection.")]
  public Certificate SSLServerCert {
    get {
      try {
        CertificateHandle cert = obj.GetSslServerCert();
        // Read-only and null until a connection has been made. ShouldSerializeSSLServerCert keeps
        // it out of designer code.
        return (cert != null)? new Certificate(cert): null;
      } catch (MailException e) { throw new CloudMailAmazonsesException(e); }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() { return false; } //readonly

  /// <summary>
  ///   The subject of the mail message (optional).
  /// </summary>
  /// <remarks>
  ///   This property can be used to set or retrieve the content of the Subject header of the message.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("The subject of the mail message (optional).")]
  [DefaultValue("")]
  public string Subject {
    get{
        try {
          return obj.GetSubject();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetSubject(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }

  /// <summary>
  ///   A timeout for the component.
  /// </summary>
  /// <remarks>
  ///   This property is used to indicate a timeout for the component.  The default value for the Timeout property is 60 seconds.  A timeout of -1 indicates that no timeout will be applied (the operation is a blocking operation and will not return control to the user until it has completed within the above mentioned rules).
  /// 
  ///   The Timeout property will affect all methods of the component.  For example if the timeout is set to 10 seconds, and Send is called, the entire send operation must complete within 10 seconds to avoid generating a timeout error.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Category("AmazonSES")]
  [Description("A timeout for the component.")]
  [DefaultValue(60)]
  public int Timeout {
    get{
        try {
          // The constructor seeds 60, and -1 is documented as no timeout.
          return obj.GetOperationTimeout();
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
    set{
        try {
          obj.SetOperationTimeout(value);
        }
        catch(MailException e) { throw new CloudMailAmazonsesException(e); }
      
    }
  }


  /// <summary>
  ///   Adds a file as an attachment to the message.
  /// </summary>
  /// <remarks>
  ///   This adds an attachment to the MessageAttachments collection. FileName specifies the path of a local file or a URL pointing to a remote file.
  /// </remarks>
  /// <param name="fileName">The file to be added as an attachment.</param>
  /// <returns></returns> 
  public void AddAttachment(string fileName) {
    // Every public operation runs RTKCheck before touching the engine, so a failing runtime key
    // surfaces on the first call rather than at construction.
    RTKCheck();
    try {
      obj.AddAttachment(fileName);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Sets or retrieves a configuration setting.
  /// </summary>
  /// <remarks>
  ///   This method is used to set or query configuration settings of the component.
  /// </remarks>
  /// <param name="configurationString">The setting to query, or a setting and value in the form name=value.</param>
  /// <returns>The value of the setting.</returns> 
  public string Config(string configurationString) {
    // These keys are answered locally without RTKCheck, so they work even before a runtime key
    // passes the check. LicenseInfo reports on the current rtk, which may still be null.
    if (configurationString == "NodeID") return NodeIdProvider.s();
    else if(configurationString == "BuildInfo") { return "22.0.8669"; }
    else if(configurationString == "MajorVersion") { return "22"; }
    else if(configurationString == "LicenseInfo") { return LicenseHelper.H(16, typeof(Amazonses), rtk, "");
    } else {
      // Only assignments are caught here, not queries: IndexOf('=') > 0 requires an "=" after at
      // least one character. The prefix match is case-insensitive and ignores leading whitespace,
      // so " usefipscompliantapi=true" also triggers the license call.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.L(rtk);
      }
      RTKCheck();
      try {
        // Every other string, including null, goes to the engine. Engine errors are rewrapped as
        // CloudMailAmazonsesException like in every other member.
        return obj.Configure(configurationString);
      }
      catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    }
  }

  /// <summary>
  ///   Delete one email address from verified status inside the Amazon SES service.
  /// </summary>
  /// <remarks>
  ///   This method removes the specified identity from the verified identities of the account.
  /// </remarks>
  /// <param name="identity">Email address to remove from verified status.</param>
  /// <returns></returns> 
  public void DeleteIdentity(string identity) {
    RTKCheck();
    try {
      obj.DeleteIdentity(identity);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  
  /// <summary>
  ///   This method processes events from the internet stack.
  /// </summary>
  /// <remarks>
  ///   This method processes events from the internet stack.
  /// </remarks>
  /// <returns></returns> 
  public void DoEvents() {
    RTKCheck();
    try {
      obj.DoEvents();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Gets the attributes for email identities.
  /// </summary>
  /// <remarks>
  ///   You can execute this operation no more than once per second.
  /// </remarks>
  /// <param name="identity">The email address to be verified.</param>
  /// <param name="attributeType">How to list the email identities.</param>
  /// <returns></returns> 
  public void GetIdentityAttributes(string identity, int attributeType) {
    RTKCheck();
    try {
      // attributeType is passed through as an int without range checks here.
      obj.GetIdentityAttributes(identity, attributeType);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Gets the sending limits for the Amazon Web Services account.
  /// </summary>
  /// <remarks>
  ///   Details about the current send quotas will be stored in the QuotaInfo property after a successful request. You can execute this operation no more than once per second.
  /// </remarks>
  /// <returns></returns> 
  public void GetSendQuota() {
    RTKCheck();
    try {
      obj.GetSendQuota();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Gets the sending data for the Amazon Web Services account.
  /// </summary>
  /// <remarks>
  ///   Each data point will be in the SendStatDetails collection.
  /// </remarks>
  /// <returns></returns> 
  public void GetSendStatistics() {
    RTKCheck();
    try {
      obj.GetSendStatistics();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Retrieves the specified XML element or attribute value.
  /// </summary>
  /// <remarks>
  ///   This method can be used to retrieve the value of an XML element or attribute specified by XPath.
  /// </remarks>
  /// <param name="XPath">The XML element or attribute path that you want the return value for.</param>
  /// <returns>The value of the specified XML element or attribute.</returns> 
  public string GetXValue(string XPath) {
    RTKCheck();
    try {
      return obj.GetXValue(XPath);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Interrupt the current method.
  /// </summary>
  /// <remarks>
  ///   This method stops a method as soon as possible.
  /// </remarks>
  /// <returns></returns> 
  public void Interrupt() {
    RTKCheck();
    try {
      // Also gated by RTKCheck, so Interrupt can throw from the license check before it reaches
      // the engine.
      obj.Interrupt();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Gets the list of identities for the Amazon Web Services account.
  /// </summary>
  /// <remarks>
  ///   Each item will be stored in the Identities collection on completion.
  /// </remarks>
  /// <param name="identityType">What type of identities to list.</param>
  /// <returns></returns> 
  public void ListIdentities(int identityType) {
    RTKCheck();
    try {
      // Results arrive through OnIdentityList per identity and in the Identities collection.
      // IdentityMarker selects the page.
      obj.ListIdentities(identityType);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Reset all configurable properties.
  /// </summary>
  /// <remarks>
  ///   This method is used to reset all configurable properties to their default values.
  /// </remarks>
  /// <returns></returns> 
  public void Reset() {
    RTKCheck();
    try {
      // Resets engine state through ResetEngine. The RuntimeLicense key, InvokeThrough and the rtk_pass
      // flag are held by this wrapper and are left unchanged.
      obj.ResetEngine();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   This method sends out an email message.
  /// </summary>
  /// <remarks>
  ///   Call this method to send out an email message.
  /// </remarks>
  /// <returns></returns> 
  public void Send() {
    RTKCheck();
    try {
      // Send errors arrive as MailException and are rethrown as CloudMailAmazonsesException.
      // Handler exceptions raised during the send are passed to the engine through
      // ReportHandlerError instead of being thrown here.
      obj.Send();
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Sends a custom request to a REST endpoint.
  /// </summary>
  /// <remarks>
  ///   This method can be used to send a custom request to a REST endpoint. The endpoint resource 'url' can be modified to meet your needs. If data is being submitted it is sent as the second parameter. The method can be supplied with non-standard headers in the otherHeaders parameter.
  /// </remarks>
  /// <param name="url">Specifies the path to an endpoint resource.</param>
  /// <param name="requestData">Specifies the data to be sent.</param>
  /// <param name="otherHeaders">Specifies any headers for form elements.</param>
  /// <returns></returns> 
  public string SendCustomRequest(string url, string requestData, string otherHeaders) {
    RTKCheck();
    try {
      // The engine's result string is returned unchanged.
      return obj.SendSignedRequest(url, requestData, otherHeaders);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   This method saves an input stream to an attachment by index in the Attachments collection.
  /// </summary>
  /// <remarks>
  ///   This method saves an input stream to an attachment by index in the Attachments collection.
  /// </remarks>
  /// <param name="index">Index of the attachment.</param>
  /// <param name="inputStream">Input stream to use for MIMEInputData.</param>
  /// <returns>Nothing</returns> 
  public void SetAttachmentInStream(int index, System.IO.Stream inputStream) {
    RTKCheck();
    try {
      obj.SetAttachmentInStream(index, AttachmentStream.From(inputStream));
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Enables or disables feedback forwarding for an email identity.
  /// </summary>
  /// <remarks>
  ///   This method enables or disables forwarding of feedback for the specified identity.
  /// </remarks>
  /// <param name="identity">The email address to be verified.</param>
  /// <param name="forwardingEnabled">Set to enable forwarding, or disable forwarding.</param>
  /// <returns></returns> 
  public void SetIdentityFeedbackForwarding(string identity, bool forwardingEnabled) {
    RTKCheck();
    try {
      obj.SetIdentityFeedbackForwarding(identity, forwardingEnabled);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Sets the SNS topic of a notification type for an email identity.
  /// </summary>
  /// <remarks>
  ///   This method sets the SNS topic that is used for the given notification type of the identity.
  /// </remarks>
  /// <param name="identity">The email address to be verified.</param>
  /// <param name="notificationType">The notification type to set.</param>
  /// <param name="snsTopic">The SNS topic for the notification type.</param>
  /// <returns></returns> 
  public void SetIdentityNotificationTopic(string identity, int notificationType, string snsTopic) {
    RTKCheck();
    try {
      obj.SetIdentityNotificationTopic(identity, notificationType, snsTopic);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   This method saves an input stream to a message.
  /// </summary>
  /// <remarks>
  ///   This method saves an input stream to a message.
  /// </remarks>
  /// <param name="messageStream">Input stream to use for MIMEInputData.</param>
  /// <returns>Nothing</returns> 
  public void SetMessageHTMLStream(System.IO.Stream messageStream) {
    RTKCheck();
    try {
      obj.SetMessageHtmlStream(AttachmentStream.From(messageStream));
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Requests verification of a domain on behalf of an account.
  /// </summary>
  /// <remarks>
  ///   This method requests verification of the specified domain and returns the verification token.
  /// </remarks>
  /// <param name="identity">The domain to be verified.</param>
  /// <returns>The verification token.</returns> 
  public string VerifyDomain(string identity) {
    RTKCheck();
    try {
      // Returns the token the engine reports for the domain.
      return obj.VerifyDomain(identity);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }

  /// <summary>
  ///   Requests verification of an email identity.
  /// </summary>
  /// <remarks>
  ///   This method sends an email message to the specified email identity for that user to verify.
  /// </remarks>
  /// <param name="identity">The email address to be verified.</param>
  /// <returns></returns> 
  public void VerifyEmail(string identity) {
    RTKCheck();
    try {
      obj.VerifyEmail(identity);
    }
    catch(MailException e) { throw new CloudMailAmazonsesException(e); }
    
  }


}

}
