/*
 * Resolves component licenses and verifies signed license text. GetLicense first tries a saved
 * runtime key from the LicenseContext and then asks the provider, which must implement
 * IResourceLookup, for a key. At run time it may retry with the public key token of the first
 * outside signed assembly that called the type's constructor, found by walking the stack. License
 * strings are split into data and signature at the first CRLF and checked with an RSA public key
 * read from the resources that SetResources supplies.
 */
using System;
using System.Text;
using System.Security;
using System.Reflection;
using System.Resources;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Diagnostics;

namespace DravoTec.NetIEClient.Internal
{
	internal struct LicenseHelper
	{
		static ResourceSet resourceSet = null;

		internal const string NewLine = "\r\n";

		/// <summary>
		/// Gets the public key token of an assembly as a hex string
		/// </summary>
		internal static string GetPublicKeyTokenString(Assembly assembly)
		{
			if (assembly == null) return null;
			try
			{
				AssemblyName assemblyName = assembly.GetName();
				byte[] key = assemblyName.GetPublicKeyToken();
				if (key != null)
				{
					StringBuilder stringBuilder = new StringBuilder(key.Length);
					for (int i = 0; i < key.Length; i++) 
					{
						// Each byte becomes two lowercase hex digits, so an 8-byte token gives 16
						// characters.
						stringBuilder.Append(key[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
					}
					string str = stringBuilder.ToString();
					return str;
				}
				return null;
			}
			catch (SecurityException)
			{
				string fullName = assembly.FullName;
				int pos = fullName.IndexOf("PublicKeyToken=");
				if (pos== -1)
					return null;
				pos += "PublicKeyToken=".Length;
				int end = fullName.IndexOf(',',pos);
				if (end == -1)
					end = fullName.Length;

				string s = fullName.Substring(pos,end-pos);
				return s;
			}
		}
		internal static string GetCallerKeyToken(Type type, string publicKey) 
		{
			StackTrace st = new StackTrace();
			for (int i = 0; i < st.FrameCount; ++i) 
			{
				MethodBase m = st.GetFrame(i).GetMethod();
				// Looks for a constructor frame of the given type; FrameAssembly is checked first,
				// so DeclaringType is non-null before Equals runs.
				if (FrameAssembly(st.GetFrame(i)) == null || !m.DeclaringType.Equals(type) || !m.IsConstructor)
					continue;

				Assembly currentCallingAssembly = m.DeclaringType.Assembly;
				i++;
				// Skips the remaining frames from the type's own assembly, so only outside callers
				// are examined.
				while (i < st.FrameCount && FrameAssembly(st.GetFrame(i)) == currentCallingAssembly)
					i++;

				while (i < st.FrameCount) 
				{
					Assembly parentAssembly = FrameAssembly(st.GetFrame(i));
					string assemblyKey = GetPublicKeyTokenString(parentAssembly);
					// An unsigned caller ends the search with null only when publicKey is null;
					// otherwise it is passed over. A signed caller is returned when publicKey is
					// null or equal to its token.
					if (assemblyKey == null)
					{
						if (publicKey == null)
							return null;
					}
					else if (publicKey == null || publicKey == assemblyKey)
					{
						return assemblyKey;
					}
					i++;
				}
			}
			return null;
		}
		/// <summary>
		/// Null for a frame without a declaring type (a dynamic method); such a caller counts as
		/// unsigned.
		/// </summary>
		static Assembly FrameAssembly(StackFrame frame)
		{
			MethodBase m = frame.GetMethod();
			return (m == null || m.DeclaringType == null) ? null : m.DeclaringType.Assembly;
		}
		public static RuntimeLicense GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions, LicenseProvider provider) 
		{
            LicenseUsageMode licenseUsageMode = LicenseUsageMode.Runtime;
            if (context != null)
                licenseUsageMode = context.UsageMode;
			// A non-design request first tries the key saved in the context, only when an entry
			// assembly exists, and otherwise falls through with caller checks enabled for Runtime
			// use.
			bool designMode = (licenseUsageMode == LicenseUsageMode.Designtime);
			bool checkCaller = false;
			string licenseKey = null;
			if (!designMode)
			{
				if (context != null && Assembly.GetEntryAssembly() != null)
					licenseKey = context.GetSavedLicenseKey(type, null);
				if (licenseKey != null)
					return new RuntimeLicense(type, licenseKey, false, default(LocaleOptions));
				checkCaller = (licenseUsageMode == LicenseUsageMode.Runtime);
				designMode = true;
			}

			LocaleOptions code = default(LocaleOptions);
			IResourceLookup lookup = (IResourceLookup)provider;
			licenseKey = lookup.GetLicenseKey(type, null, ref code);
			string callerKey = null;
			if (licenseKey == null && checkCaller)
			{
				// With no direct key at run time, the calling assembly's token selects a
				// caller-specific key from the provider.
				callerKey = GetCallerKeyToken(type, null);
				if (callerKey != null)
					licenseKey = lookup.GetLicenseKey(type, callerKey, ref code);
			}

			if (licenseKey != null) 
			{
				RuntimeLicense license = new RuntimeLicense(type, licenseKey, designMode, default(LocaleOptions));
				string licenseData = license.GetLicenseString();
				if (callerKey != null)
				{
					// A caller-specific key is accepted only when its license text contains
					// "caller=<token>"; the license then gains Option25 and has its key cleared.
					// Caller-restricted text reached without a caller key is rejected below.
					if (licenseData == null || licenseData.IndexOf("caller=" + callerKey) == -1)
						return null;
					license.SetEnabledFeatures(license.GetEnabledFeatures() | LocaleOptions.Option25);
					license.ClearLicenseKey();
					return license;
				}
				if (licenseData != null && licenseData.IndexOf("caller=") != -1)
					return null;
				// At run time, a license with Option20 is dropped unless a caller search with an
				// empty-string key finds a match.
				if (licenseUsageMode == LicenseUsageMode.Runtime && (license.GetEnabledFeatures() & LocaleOptions.Option20) != 0 && GetCallerKeyToken(type, "") == null)
					license = null;
				// The key is stored only in Designtime use, where the saved-key path at the top
				// can find it later.
				if (context != null && licenseUsageMode == LicenseUsageMode.Designtime)
					context.SetSavedLicenseKey(type, licenseKey);
				if (license != null)
					return license;
			}
			// Every failure ends here: null when exceptions are disallowed, otherwise a
			// LicenseException naming the usage mode and the type.
			if (!allowExceptions) 
			{
				return null;
			}
			string type2 = (licenseUsageMode == LicenseUsageMode.Designtime) ? "Design Time" : "Run Time";
			throw new LicenseException(type, instance, "Couldn't get " + type2 + " license for '" + type.FullName + "'" );
		}
		public static void SetResources(ResourceSet var)
		{
			resourceSet = var;
		}
		public static object GetResource(string name)
		{
			if(resourceSet == null)
				return null;
			return resourceSet.GetObject(name); 
		}
		public static string GetLocalizedString(Type type, string name)
		{
			string key = null;
			if(type != null)
			{
				// With exactly one ClassLicenseAttribute the key is Namespace.LicenseName.name,
				// for example "Ns.Grid.License.xml" for license name Grid; otherwise it is
				// FullName.name, and a null type uses name alone.
				object[] attrs = type.GetCustomAttributes(typeof(ClassLicenseAttribute), true);
				if(attrs != null && attrs.Length == 1) 
				{
					ClassLicenseAttribute attr = (ClassLicenseAttribute)attrs[0];
					key = type.Namespace + "." + attr.GetLicenseName() + "." + name;
				}
				else
				{
					key = type.FullName + "." + name;
				}
			} 
			else 
			{
				key = name;
			}
			// Null when SetResources hasn't been called or the key is absent.
			return (string)GetResource(key);
		}

		private static bool VerifyWithKey(string publicKey, string license, string sig, ref LocaleOptions code)
		{
            RsaSigner verifier = new RsaSigner(publicKey, 0);
			bool status = verifier.VerifySignature(license, sig, ref code);
			verifier.Dispose();
			return status;
		}
		internal static bool TryVerifyLicense(string publicKey, string source, out string license, ref LocaleOptions code)
		{
			string sig;
			SplitLicense(source, out license, out sig);
			return VerifyWithKey(publicKey, license, sig, ref code);
		}
		internal static bool TryGetLicenseFile(Type type, string source, out string license, out bool alternate, ref LocaleOptions code) 
		{
			alternate = false;
			string sig;
			SplitLicense(source, out license, out sig);
			// Text with no CRLF has no signature and fails at once with Option32.
			if (sig == null)
			{
				code = LocaleOptions.Option32;
				return false;
			}
			bool done = VerifyWithKey(GetLocalizedString(type, UseJavaLicense ? "LicenseJava.xml" : "License.xml"), license, sig, ref code);
			// Only a signature mismatch (Option37) earns a retry with the alternate key; the
			// alternate flag then tells the caller that the second key was used.
			if (done || code != LocaleOptions.Option37)
				return done;

			// try with the alternate key
			code = default(LocaleOptions);
			alternate = true;
			return VerifyWithKey(GetLocalizedString((Type)null, "SysaVo.AlternateLicense.xml"), license, sig, ref code);
		}
		static void SplitLicense(string str, out string license, out string sig) 
		{
			// Splits at the first CRLF: "AAA\r\nBBB" gives license "AAA" and signature "BBB", and
			// later CRLFs stay in the signature.
			int index = str.IndexOf("\r\n");
			license = (index < 0) ? str : str.Substring(0, index);
			sig = (index < 0) ? null : str.Substring(index + 2);
		}

		internal static bool UseJavaLicense;
	}
}
