using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// Firewall settings of a component. An instance read from a component wraps the engine's own
  /// settings object, so changes through it reach the engine directly.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Firewall : ICloneable, IDisposable {
    private FirewallSettings obj = null;

    public Firewall() {
      obj = new FirewallSettings();
    }

    internal Firewall(FirewallSettings obj) {
      this.obj = obj;
    }

    internal FirewallSettings Unwrap() {
      return obj;
    }

    /// <summary>
    /// Whether to attempt to detect the firewall automatically.
    /// </summary>
    [DefaultValue(false)]
    public bool AutoDetect {
      get {
        try {
          return obj.GetAutoDetect();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetAutoDetect(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// The type of the firewall.
    /// </summary>
    [DefaultValue(FirewallTypes.fwNone)]
    public FirewallTypes FirewallType {
      get {
        try {
          return (FirewallTypes)obj.GetFirewallType();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetFirewallType((int)value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Name or IP address of the firewall.
    /// </summary>
    [DefaultValue("")]
    public string Host {
      get {
        try {
          return obj.GetHost();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetHost(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Password for authentication to the firewall.
    /// </summary>
    [DefaultValue("")]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Firewall port number.
    /// </summary>
    [DefaultValue(0)]
    public int Port {
      get {
        try {
          return obj.GetPort();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetPort(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// User name for authentication to the firewall.
    /// </summary>
    [DefaultValue("")]
    public string User {
      get {
        try {
          return obj.GetUser();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetUser(value);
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
      return new Firewall((FirewallSettings)obj.Clone());
    }
  }

  /// <summary>
  /// HTTP proxy settings of a component. Requests go through the proxy given by Server and Port
  /// (HTTPS through a CONNECT tunnel); User and Password answer the proxy's authentication
  /// challenge. An instance read from a component wraps the engine's settings object.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Proxy : ICloneable {
    private ProxySettings obj = null;

    public Proxy() {
      obj = new ProxySettings();
    }

    internal Proxy(ProxySettings obj) {
      this.obj = obj;
    }

    internal ProxySettings Unwrap() {
      return obj;
    }

    /// <summary>
    /// Whether to use the proxy configured for the system instead of Server and Port.
    /// </summary>
    [DefaultValue(false)]
    public bool AutoDetect {
      get {
        try {
          return obj.GetAutoDetect();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetAutoDetect(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Name or IP address of the proxy server. Empty means no proxy.
    /// </summary>
    [DefaultValue("")]
    public string Server {
      get {
        try {
          return obj.GetServer();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetServer(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Port of the proxy server; 0 means 80.
    /// </summary>
    public int Port {
      get {
        try {
          return obj.GetPort();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetPort(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// User name for authentication to the proxy.
    /// </summary>
    [DefaultValue("")]
    public string User {
      get {
        try {
          return obj.GetUser();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetUser(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    /// <summary>
    /// Password for authentication to the proxy.
    /// </summary>
    [DefaultValue("")]
    public string Password {
      get {
        try {
          return obj.GetPassword();
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        } catch (MailException ex) {
          throw new CloudMailException(ex);
        }
      }
    }

    public Object Clone() {
      return new Proxy((ProxySettings)obj.Clone());
    }
  }

  /// <summary>
  /// An X.509 certificate: the server certificate of a connection, a certificate to accept as the
  /// server's (SSLAcceptServerCert), or a client certificate with its private key (SSLCert).
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Certificate {
    private CertificateHandle obj = null;

    /// <summary>
    /// Builds a certificate from its DER encoding.
    /// </summary>
    public Certificate(byte[] encoded) {
      obj = new CertificateHandle(X509CertificateLoader.LoadCertificate(encoded));
    }

    /// <summary>
    /// Loads a certificate and its private key from a PKCS#12 (.pfx) file.
    /// </summary>
    public Certificate(string pfxFile, string password) {
      obj = new CertificateHandle(X509CertificateLoader.LoadPkcs12FromFile(pfxFile, password));
    }

    internal Certificate(CertificateHandle obj) {
      this.obj = obj;
    }

    internal CertificateHandle Unwrap() {
      return obj;
    }

    private X509Certificate2 Cert {
      get { return obj.GetCertificate(); }
    }

    /// <summary>
    /// The DER encoding, Base64-encoded.
    /// </summary>
    public string Encoded {
      get { return Cert == null ? "" : Convert.ToBase64String(Cert.RawData); }
    }

    /// <summary>
    /// The DER encoding.
    /// </summary>
    public byte[] EncodedB {
      get { return Cert == null ? new byte[0] : Cert.RawData; }
    }

    public string Subject {
      get { return Cert == null ? "" : Cert.Subject; }
    }

    public string Issuer {
      get { return Cert == null ? "" : Cert.Issuer; }
    }

    public string SerialNumber {
      get { return Cert == null ? "" : Cert.SerialNumber; }
    }

    /// <summary>
    /// The SHA-1 thumbprint as upper-case hex.
    /// </summary>
    public string Thumbprint {
      get { return Cert == null ? "" : Cert.Thumbprint; }
    }

    public DateTime EffectiveDate {
      get { return Cert == null ? DateTime.MinValue : Cert.NotBefore; }
    }

    public DateTime ExpirationDate {
      get { return Cert == null ? DateTime.MinValue : Cert.NotAfter; }
    }

    public bool HasPrivateKey {
      get { return Cert != null && Cert.HasPrivateKey; }
    }
  }

  /// <summary>
  /// OAuth settings of a component. It wraps the engine's live settings object, so values set here
  /// are used by the next Authorize or automatic token request.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class OAuthSettings {
    private OAuthConfig obj = null;

    internal OAuthSettings(OAuthConfig obj) {
      this.obj = obj;
    }

    public string ClientId {
      get { return obj.GetClientId(); }
      set { obj.SetClientId(value); }
    }

    public string ClientSecret {
      get { return obj.GetClientSecret(); }
      set { obj.SetClientSecret(value); }
    }

    /// <summary>
    /// The scopes asked for, separated by spaces.
    /// </summary>
    public string AuthorizationScope {
      get { return obj.GetAuthorizationScope(); }
      set { obj.SetAuthorizationScope(value); }
    }

    public string ServerAuthURL {
      get { return obj.GetServerAuthURL(); }
      set { obj.SetServerAuthURL(value); }
    }

    public string ServerTokenURL {
      get { return obj.GetServerTokenURL(); }
      set { obj.SetServerTokenURL(value); }
    }

    public string RefreshToken {
      get { return obj.GetRefreshToken(); }
      set { obj.SetRefreshToken(value); }
    }

    public string ReturnURL {
      get { return obj.GetReturnURL(); }
      set { obj.SetReturnURL(value); }
    }
  }

  /// <summary>
  /// The credentials a Cloudmailer uses with its service provider: the access key and secret key
  /// for Amazon SES, or the OAuth authorization (access token) for Gmail and Office 365.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class CloudMailerAccount {
    private MailerAccount obj = null;

    public CloudMailerAccount() {
      obj = new MailerAccount();
    }

    internal CloudMailerAccount(MailerAccount obj) {
      this.obj = obj;
    }

    internal MailerAccount Unwrap() {
      return obj;
    }

    [DefaultValue("")]
    public string AccessKey {
      get { return obj.GetAccessKey(); }
      set { obj.SetAccessKey(value); }
    }

    [DefaultValue("")]
    public string SecretKey {
      get { return obj.GetSecretKey(); }
      set { obj.SetSecretKey(value); }
    }

    [DefaultValue("")]
    public string Authorization {
      get { return obj.GetAuthorization(); }
      set { obj.SetAuthorization(value); }
    }
  }

  /// <summary>
  /// The Amazon SES send quota, as returned by GetSendQuota.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class AmazonSESQuotaInfo {
    private SendQuota obj = null;

    internal AmazonSESQuotaInfo(SendQuota obj) {
      this.obj = obj;
    }

    /// <summary>
    /// The most messages that may be sent in 24 hours.
    /// </summary>
    public string Max24HourSend {
      get { return obj.GetMax24HourSend(); }
    }

    /// <summary>
    /// The most messages that may be sent per second.
    /// </summary>
    public string MaxSendRate {
      get { return obj.GetMaxSendRate(); }
    }

    /// <summary>
    /// The messages sent in the last 24 hours.
    /// </summary>
    public string SentLast24Hours {
      get { return obj.GetSentLast24Hours(); }
    }
  }
}
