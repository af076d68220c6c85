/*
 * Lists logical drives through .NET and reads disk serial numbers from the WMI class
 * Win32_PhysicalMedia. The WMI instances are queried once, on first use, and kept in a static
 * field for later calls.
 */
using System.Management;

namespace SimpleControls.SimpleSystemInfo
{
    public class SimpleDriveInfo
    {
        public static System.IO.DriveInfo[] GetLogicalDrives()
        {
            return System.IO.DriveInfo.GetDrives();
        }

        /// <summary>
        /// Shared by all callers and never refreshed, so media added later are not seen.
        /// </summary>
        static ManagementObjectCollection _physicalMediaInfo;

        public static ManagementObjectCollection PhysicalMediaInfo
        {
            get
            {
                if (_physicalMediaInfo == null)
                    _physicalMediaInfo = new ManagementClass("Win32_PhysicalMedia").GetInstances();

                return _physicalMediaInfo;
            }
        }

        /// <summary>
        /// Returns the first non-empty serial, or an empty string if none is found.
        /// </summary>
        public static string GetSerialNumber()
        {
            string serialNumber = string.Empty;
            foreach (ManagementObject wmi in PhysicalMediaInfo)
                if (string.IsNullOrEmpty(serialNumber) && wmi.Properties["SerialNumber"].Value != null)
                {
                    serialNumber = wmi.Properties["SerialNumber"].Value.ToString();

                    if (!string.IsNullOrEmpty(serialNumber))
                        break;
                }

            return serialNumber;
        }

        /// <summary>
        /// One slot per WMI instance, in enumeration order; a slot stays null where no serial was
        /// reported.
        /// </summary>
        public static string[] GetSerialNumbers()
        {
            string[] serialNumbers = new string[PhysicalMediaInfo.Count];
            int i = 0;
            foreach (ManagementObject wmi in PhysicalMediaInfo)
            {
                if (wmi.Properties["SerialNumber"].Value != null)
                    serialNumbers[i] = wmi.Properties["SerialNumber"].Value.ToString();
                i++;
            }

            return serialNumbers;
        }
    }
}
