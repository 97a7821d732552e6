namespace nsoftware.CloudMail {
  public enum GmailSSLProviders {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2
  }

  public enum Office365SSLProviders {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2
  }

  public enum AmazonsesSSLProviders {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2
  }

  public enum CloudmailerSSLProviders {
    sslpAutomatic = 0,
    sslpPlatform = 1,
    sslpInternal = 2
  }

  public enum AmazonsesImportances {
    miUnspecified = 0,
    miHigh = 1,
    miNormal = 2,
    miLow = 3
  }

  public enum CloudmailerImportances {
    miUnspecified = 0,
    miHigh = 1,
    miNormal = 2,
    miLow = 3
  }

  /// <summary>
  /// The mail service a Cloudmailer sends through (the engine accepts 0 to 2).
  /// </summary>
  public enum CloudmailerServiceProviders {
    spAmazonSES = 0,
    spGmail = 1,
    spOffice365 = 2
  }

  /// <summary>
  /// The kind of firewall a connection goes through.
  /// </summary>
  public enum FirewallTypes {
    fwNone = 0,
    fwTunnel = 1,
    fwSOCKS4 = 2,
    fwSOCKS5 = 3
  }
}
