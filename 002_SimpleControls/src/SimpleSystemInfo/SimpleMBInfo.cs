/*
 * Lazily queries the Win32_BaseBoard WMI class and caches the instances and serial number in
 * static fields shared by all callers.
 */
using System.Management;

namespace SimpleControls.SimpleSystemInfo
{
	/// <summary>
	/// Summary description for MBInfo.
	/// </summary>
	public class SimpleMBInfo
	{  
		#region ' MBInfo '
		private static ManagementObjectCollection _mbInfo = null;
		public static ManagementObjectCollection MBInfo
		{
			get
			{
				// A failed query is swallowed and leaves the field null, so the next access tries
				// again.
				if (_mbInfo == null)
				{
					try
					{
						ManagementClass BaseBoardClass = new ManagementClass("Win32_BaseBoard");
						_mbInfo = BaseBoardClass.GetInstances();
					}
					catch 
					{}
				}	
				return _mbInfo;
			}
		}
		#endregion

		#region ' SerialNumber '
		private static string _serialNumber = string.Empty;
		public static string SerialNumber
		{
			get
			{
				if (MBInfo == null) 
					return string.Empty ;

				try
				{
					if (string.IsNullOrEmpty(_serialNumber))
					{
						// With several boards the last one's serial wins; an empty result is not
						// cached and triggers a fresh read next time.
						foreach (ManagementObject mo in MBInfo)
							_serialNumber = SimpleUtils.IfNull(mo.Properties["SerialNumber"].Value, string.Empty) ;
					}
				}
				catch{}
				return _serialNumber;
			}
		}
		#endregion
	}
}
