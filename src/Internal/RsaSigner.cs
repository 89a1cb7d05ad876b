/*
 * Wraps an RSA provider that signs data with SHA-1 and checks signatures on base64 text. Each
 * constructor builds the provider through CreateProvider, either fresh or loaded from key XML that
 * is given directly or read from a file, and Dispose clears it. VerifySignature reports failures
 * through its ref code instead of throwing, using a distinct option value for each failing stage.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace DravoTec.NetIEClient.Internal
{
	internal sealed class RsaSigner : IDisposable
	{
		internal static string KeyContainerName = "SysaVo_DravoTec";
		static bool machineStoreFirst = false;

		RSACryptoServiceProvider rsa;

        static RSACryptoServiceProvider CreateProvider()
		{
			CspParameters par = new CspParameters();
            par.KeyContainerName = KeyContainerName;
			par.Flags = CspProviderFlags.UseMachineKeyStore;

			RSACryptoServiceProvider provider;
			// Tries the machine key container first or the default provider first, falling back to
			// the other, and gives null when both constructors fail.
			if (machineStoreFirst)
			{
				try 
				{
					provider = new RSACryptoServiceProvider(par);
				}
				catch 
				{
					try
					{
						provider = new RSACryptoServiceProvider();
					}
					catch
					{
						return null;
					}					
				}
            }
			else
			{
                try
                {
                    provider = new RSACryptoServiceProvider();
                }
                catch
                {
                    try
                    {
                        provider = new RSACryptoServiceProvider(par);
                    }
                    catch 
                    {
                        return null;
                    }                    
                }
			}
			try
			{
				// Keys are not kept in the container, and a provider that refuses this setting is
				// still returned.
				provider.PersistKeyInCsp = false;
			}
			catch
			{}
			return provider;
		}
		static string ReadFile(string fileName)
		{
			StreamReader rd = File.OpenText(fileName);
			string xml = rd.ReadToEnd();
			rd.Close();
			return xml;
		}
	
		static RSACryptoServiceProvider FromXml(string xml)
		{
            RSACryptoServiceProvider provider = CreateProvider();
			try 
			{
				provider.FromXmlString(xml);
				return provider;
			}
			catch 
			{
				// Bad XML, or a null provider, yields null, so the signer has no key and
				// verification later reports Option35.
				return null;
			}
		}

		static RSACryptoServiceProvider FromFile(string fileName)
		{
			string xml = ReadFile(fileName);
			return FromXml(xml);
		}
		static void WriteKeys(RSACryptoServiceProvider provider, string pub, string priv)
		{
			StreamWriter wr = File.CreateText(pub);
			wr.Write(provider.ToXmlString(false));
			wr.Close();
			wr = File.CreateText(priv);
			wr.Write(provider.ToXmlString(true));
			wr.Close();
		}
		public void Dispose()
		{
			if (rsa != null)
			{
				rsa.Clear();
				rsa = null;
			}
		}
		public RsaSigner()
		{
			rsa = CreateProvider();
		}

		public RsaSigner(string fileName)
		{
			rsa = FromFile(fileName);
		}
		public RsaSigner(string publicKey, int dummy)
		{
			rsa = FromXml(publicKey);
		}

		public void SaveKeys(string pub, string priv)
		{
			WriteKeys(rsa, pub, priv);
		}
		public string SignData(byte[] bytes, bool sig)
		{
			SHA1CryptoServiceProvider hash = new SHA1CryptoServiceProvider();
			byte[] sign = rsa.SignData(bytes, hash);
			StringWriter wr = new StringWriter(System.Globalization.CultureInfo.CurrentCulture);
			string signStr = Convert.ToBase64String(sign);

			// With sig set, the output is base64 data, CRLF, then the base64 signature, which is
			// the layout SplitLicense divides; otherwise it is only the signature.
			if (sig)
			{
				string str = Convert.ToBase64String(bytes);
				wr.Write(str);
				wr.Write("\r\n");
			}

			wr.Write(signStr);
			wr.Close();
			hash.Clear();
			return wr.ToString();
		}

		public string SignStream(Stream stream, bool sig)
		{
			// Reads the whole stream from position zero into one buffer sized from its length.
			int len = (int)stream.Length;
			byte[] bytes = new byte[len];
			stream.Position = 0;
			stream.Read(bytes, 0, len);
			return SignData(bytes, sig);
		}
        
		public bool VerifySignature(string encoded, string signed, ref LocaleOptions code)
		{
			byte[] src,sig;
			try
			{
                src = Convert.FromBase64String(encoded);
				sig = Convert.FromBase64String(signed);
			}
			catch
			{
				// Malformed base64 in either the data or the signature fails here.
				code = LocaleOptions.Option33;
				return false;
			}

			SHA1CryptoServiceProvider hash;
			try
			{
				hash = new SHA1CryptoServiceProvider();
			}
			catch
			{
				code = LocaleOptions.Option34;
				return false;
			}

			bool retVal = false;
			if (rsa != null)
			{
				try
				{
					byte[] sourceHash = hash.ComputeHash(src);
					
					// The OID tells VerifyHash the hash is SHA-1, matching the one computed above;
					// a mismatch sets Option37, the code that makes TryGetLicenseFile try the
					// alternate key.
					if (rsa.VerifyHash(sourceHash, "1.3.14.3.2.26", sig))
						retVal = true;
					else
						code = LocaleOptions.Option37;
				}
				catch
				{
					code = LocaleOptions.Option36;
				}
			}
			else
				code = LocaleOptions.Option35;
			hash.Clear();
			return retVal;
		}
	}
}
