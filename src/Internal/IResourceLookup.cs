/*
 * Declares an internal lookup that takes a type, a key and a LocaleOptions by ref, and returns a
 * string.
 */
using System;
using Microsoft.Win32;

namespace DravoTec.NetIEClient.Internal
{
  internal interface IResourceLookup
  {
    string GetLicenseKey(Type type, string key, ref LocaleOptions options);
  }
}
