/*
 * Reads BIOS data through WMI's Win32_BIOS class and caches both the instance collection and the
 * serial number in static fields.
 */
using System;
using System.Management;

namespace SimpleControls.SimpleSystemInfo
{
  public class SimpleBIOSInfo
  {
    public static ManagementObjectCollection BIOSInfo
    {
      get
      {
        if(_biosInfo == null)
        {
          try
          {
            // A failed query is swallowed and leaves the cache null, so the next access tries
            // again.
            _biosInfo = (new ManagementClass("Win32_BIOS")).GetInstances();
          }
          catch
          {
          }
        }

        return _biosInfo;
      }
    }
    private static ManagementObjectCollection _biosInfo = null;

    public static string SerialNumber
    {
      get
      {
        try
        {
          // Only a non-empty result counts as cached; an empty serial number is queried again on
          // each access.
          if(String.IsNullOrEmpty(_serialNumber))
          {
            // With several instances, the last one's value wins. A null BIOSInfo makes foreach
            // throw, and the catch then returns the empty string.
            foreach(ManagementObject mo in BIOSInfo)
            {
              _serialNumber = SimpleUtils.IfNull(
                mo.Properties["SerialNumber"].Value, 
                String.Empty
              );
            }
          }
        }
        catch
        {
        }
        return _serialNumber;
      }
    }
    private static string _serialNumber = String.Empty;

  }
}
