using System;
using System.ComponentModel;
using GraphMail;

namespace nsoftware.CloudMail {
  /// <summary>
  /// Shared body of the four component license providers. At run time it reads a key saved in the
  /// license context and hands it to the component; otherwise it obtains a key and saves it into
  /// the context. Either way construction gets a license object: the key itself is judged later,
  /// by each component's RTKCheck.
  /// </summary>
  static class ExtraValues {
    internal static License GetLicense(LicenseContext context, Type type, int productCode, Action<string> setRuntimeLicense) {
      LicenseBlob license = null;
      // With no context there is nothing to read or save, so no license is returned.
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedKey = null;
        try {
          savedKey = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException) { }
        if (savedKey != null) {
          license = new LicenseBlob(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          setRuntimeLicense(savedKey);
        }
        if (license != null) return license;
      }

      string key = null;
      int keyState = 0;
      try {
        key = LicenseHelper.s(productCode, type, ref keyState);
      }
      catch (Exception) { }
      if (key != null) context.SetSavedLicenseKey(type, key);

      return new LicenseBlob(null);
    }
  }

  sealed class GmailExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      return ExtraValues.GetLicense(context, type, 73, delegate(string key) { ((Gmail)instance).RuntimeLicense = key; });
    }
  }

  sealed class Office365ExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      return ExtraValues.GetLicense(context, type, 71, delegate(string key) { ((Office365)instance).RuntimeLicense = key; });
    }
  }

  sealed class AmazonsesExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      return ExtraValues.GetLicense(context, type, 16, delegate(string key) { ((Amazonses)instance).RuntimeLicense = key; });
    }
  }

  sealed class CloudmailerExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      return ExtraValues.GetLicense(context, type, 76, delegate(string key) { ((Cloudmailer)instance).RuntimeLicense = key; });
    }
  }
}
