/*
 * Supplies a cached runtime license for licensed component types, obtained through LicenseHelper,
 * which calls back into this provider's IResourceLookup lookup to read a key from the
 * HKEY_CLASSES_ROOT registry hive. The shared CachedLicense is filled under a lock and reused by
 * later callers. ClassLicenseAttribute carries a license name on a class.
 */
namespace DravoTec.NetIEClient.Internal
{
  using DravoTec.NetIEClient;
  using Microsoft.Win32;
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Security;
  using System.Text;
  using System.Threading;
  internal sealed class LicenseKeyProvider : LicenseProvider, IResourceLookup
  {
    internal static RuntimeLicense CachedLicense;
    private static object syncRoot = new object();
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      // The license is rebuilt when nothing is cached, or at design time when the cached license
      // has Option25 set. The same test is repeated under the lock so that only one thread builds
      // it.
      if (CachedLicense == null || ((CachedLicense.GetEnabledFeatures() & LocaleOptions.Option25) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
      {
        try
        {
          Monitor.Enter(syncRoot);
          if (CachedLicense == null || ((CachedLicense.GetEnabledFeatures() & LocaleOptions.Option25) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
          {
            CachedLicense = LicenseHelper.GetLicense(context, type, instance, allowExceptions, this);
          }
        }
        finally
        {
          Monitor.Exit(syncRoot);
        }
      }
      else if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
      {
        context.SetSavedLicenseKey(type, CachedLicense.LicenseKey);
      }
      if (CachedLicense == null)
        return null;
      // Every caller, whether cached or newly built, is checked against the requesting type before
      // the license is returned.
      CachedLicense.ValidateCaller(type);
      return CachedLicense;
    }
    /// <summary>
    /// Skips the header lines up to the first blank line, then joins the following block with CRLF.
    /// For example, "h\n\nk1\nk2\n\nx" gives "k1\r\nk2". An empty result becomes null.
    /// </summary>
    private static string ReadLicenseFile(string path)
    {
      StreamReader streamReader = null;
      string text = null;
      if (System.IO.File.Exists(path))
      {
        try
        {
          streamReader = System.IO.File.OpenText(path);
          text = streamReader.ReadLine();
          while (text.Length != 0)
          {
            text = streamReader.ReadLine();
          }
          StringBuilder stringBuilder = new StringBuilder();
          stringBuilder.Append(streamReader.ReadLine());
          for (string text3 = streamReader.ReadLine(); text3 != null && text3.Length != 0; text3 = streamReader.ReadLine())
          {
            stringBuilder.Append("\r\n");
            stringBuilder.Append(text3);
          }
          text = stringBuilder.ToString();
        }
        catch
        {
        }
        finally
        {
          if (streamReader != null)
          {
            streamReader.Close();
          }
        }
        if (AdornmentPainter.IsNullOrEmpty(text))
        {
          text = null;
        }
        return text;
      }
      return null;
    }
    string IResourceLookup.GetLicenseKey(Type A_0, string A_1, ref LocaleOptions A_2)
    {
      // The registry name is resolved through LicenseHelper from the type and "License.txt".
      string text = LicenseHelper.GetLocalizedString(A_0, "License.txt");
      return LicenseKeyProvider.ReadRegisteredLicenseKey(text, A_1, A_0, ref A_2);
    }
    /// <summary>
    /// Reads the default value of HKCR\Licenses\name, or Licenses\name\version when a version is
    /// given, so "X" with "2" opens Licenses\X\2. On failure it returns null and sets status:
    /// Option31 for a security error on open, Option38 for another open error, Option21 for a
    /// missing key when a type is given, Option39 for a null value, and Option40 for a read error.
    /// </summary>
    internal static string ReadRegisteredLicenseKey(string name, string version, Type type, ref LocaleOptions status)
    {
      string text = "Licenses\\" + name;
      RegistryKey registryKey = null;
      if (version != null)
      {
        text = text + "\\" + version;
      }
      try
      {
        registryKey = Registry.ClassesRoot.OpenSubKey(text);
      }
      catch (Exception ex)
      {
        if (ex is SecurityException)
        {
          status = LocaleOptions.Option31;
          return null;
        }
        status = LocaleOptions.Option38;
        return null;
      }
      if (registryKey == null && type != null)
      {
        status = LocaleOptions.Option21;
        return null;
      }
      try
      {
        string text2 = (string)registryKey.GetValue(null);
        registryKey.Close();
        if (text2 != null)
        {
          return text2;
        }
        status = LocaleOptions.Option39;
        return null;
      }
      catch
      {
        status = LocaleOptions.Option40;
        return null;
      }
    }
  }
  [AttributeUsage(AttributeTargets.Class)]
  internal sealed class ClassLicenseAttribute : Attribute
  {
    private readonly string licenseName;
    public ClassLicenseAttribute(string name)
    {
      this.licenseName = name;
    }
    /// <summary>
    /// Returns an empty string, not null, when the attribute was built with a null name.
    /// </summary>
    public string GetLicenseName()
    {
      if (this.licenseName != null)
      {
        return this.licenseName;
      }
      return string.Empty;
    }
  }
}
