/*
 * Reads one registry value from HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE. Returns null when the key
 * or value is missing, or when a permission or IO error occurs, which is logged as a warning.
 */
using System;
using System.IO;
using System.Security;
using Axis.Core.Logging;
using Microsoft.Win32;

namespace Common.OS.Private
{
  internal class RegistryReader : IRegistryReader
  {
    public object ReadLocalMachine(string keyName, string subkeyName)
    {
      return ReadHelper(RegistryHive.LocalMachine, keyName, subkeyName);
    }

    public object ReadCurrentUser(string keyName, string subkeyName)
    {
      return ReadHelper(RegistryHive.CurrentUser, keyName, subkeyName);
    }

    private static object ReadHelper(RegistryHive hive, string keyName, string subkeyName)
    {
      try
      {
        // Only the two hives used by the public methods are handled; any other hive falls through
        // to null.
        if (hive == RegistryHive.CurrentUser)
        {
          using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(keyName))
          {
            if (registryKey != null)
            {
              // GetValue returns null for a missing value name, so a key that exists without that
              // value also yields null.
              return registryKey.GetValue(subkeyName);
            }
          }
        }
        if (hive == RegistryHive.LocalMachine)
        {
          using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(keyName))
          {
            if (registryKey != null)
            {
              return registryKey.GetValue(subkeyName);
            }
          }
        }
      }
      catch (SecurityException se)
      {
        Log.Warn($"No permission to read registry key: {keyName} value: {subkeyName}, {se}");
      }
      catch (UnauthorizedAccessException ue)
      {
        Log.Warn($"Not authorized to read registry key: {keyName} value: {subkeyName}, {ue}");
      }
      catch (IOException ioe)
      {
        Log.Warn($"IO exception when read registry key: {keyName} value: {subkeyName}, {ioe}");
      }
      return null;
    }
  }
}
