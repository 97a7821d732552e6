using System;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// An error reported by a component or one of its helper objects. Code is the error code of the
  /// engine error, Message its description; the engine error is kept as the inner exception.
  /// </summary>
  public class CloudMailException : Exception {
    private int code;

    internal CloudMailException(MailException ex) : base(ex.GetDescription(), ex) {
      code = ex.GetCode();
    }

    /// <summary>
    /// The error code.
    /// </summary>
    public int Code {
      get { return code; }
    }
  }

  public class CloudMailGmailException : CloudMailException {
    internal CloudMailGmailException(MailException ex) : base(ex) { }
  }

  public class CloudMailOffice365Exception : CloudMailException {
    internal CloudMailOffice365Exception(MailException ex) : base(ex) { }
  }

  public class CloudMailAmazonsesException : CloudMailException {
    internal CloudMailAmazonsesException(MailException ex) : base(ex) { }
  }

  public class CloudMailCloudmailerException : CloudMailException {
    internal CloudMailCloudmailerException(MailException ex) : base(ex) { }
  }
}
