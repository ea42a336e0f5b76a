/*
 * Writes one value under an HKEY_CURRENT_USER key, opening it writable or creating it when
 * missing. Permission and IO failures are logged as warnings rather than thrown.
 */
using System;
using System.IO;
using System.Security;
using Axis.Core.Logging;
using Microsoft.Win32;

namespace Common.OS.Private
{
  internal class RegistryWriter : IRegistryWriter
  {
    public void WriteToCurrentUser(string keyName, string subkeyName, object value)
    {
      try
      {
        // Opened with write access, since SetValue on a read-only key would throw.
        using (RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName, true))
        {
          if (k == null)
          {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(keyName);
            registryKey?.SetValue(subkeyName, value);
          }
          else
          {
            k?.SetValue(subkeyName, value);
          }
        }
      }
      catch (SecurityException se)
      {
        Log.Warn($"No permission to write to registry: {keyName}, {se}");
      }
      catch (UnauthorizedAccessException ue)
      {
        Log.Warn($"Not authorized to write to registry key: {keyName} value: {subkeyName}, {ue}");
      }
      catch (IOException ioe)
      {
        Log.Warn($"IO error when writing to registry key: {keyName} value: {subkeyName}, {ioe}");
      }
    }
  }
}
