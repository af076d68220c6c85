/*
 * Snapshots one printer's WMI management object into read-only fields. From copies text properties
 * with empty-string fallbacks, delegates status and availability decoding to SimplePrinterInfo,
 * and reads the five attribute flags only when the running OS compares later than Windows 2000.
 * The constructor calls From once; From is public, so it can be called again to refresh the same
 * instance.
 */
using System.Management;

namespace SimpleControls.SimpleSystemInfo
{
	public class PrinterInfo
	{
		#region ' Private member variables and public readonly ' 
		private string _status = string.Empty;
		private string _deviceID = string.Empty;
		private string _driverName = string.Empty;
		private string _name = string.Empty;
		private string _portName = string.Empty ;
		private string _shareName = string.Empty;
		private string _serverName = string.Empty ;
		private SimplePrinterInfo.PrinterStatus _printerStatus = SimplePrinterInfo.PrinterStatus.Unknown;
		private SimplePrinterInfo.Availability _availability = SimplePrinterInfo.Availability.Unknown;
		/// <summary>
		/// These flags stay false unless the OS check in From passes.
		/// </summary>
		private bool _default = false;
		private bool _direct = false;
		private bool _local = false;
		private bool _network = false;
		private bool _shared = false;
		private bool _spoolEnabled = false ;

		public bool Default { get { return _default;} }
		public bool Direct { get { return _direct; } }
		public bool Local { get { return _local; } }
		public bool Network { get { return _network; } }
		public bool Shared { get { return _shared; } }
		public bool SpoolEnabled { get { return _spoolEnabled;} }
		public string Status { get { return _status;} }
		public string DeviceID { get { return _deviceID;} }
		public string DriverName { get { return _driverName;} }
		public string Name { get { return _name;} }
		public string PortName { get { return _portName;} }
		public string ShareName { get { return _shareName;} }
		public string ServerName { get { return _serverName;} }
		public SimplePrinterInfo.PrinterStatus PrinterStatus { get { return _printerStatus;} }
		public SimplePrinterInfo.Availability Availability { get { return _availability;} }

		#endregion  '  Public readonly and private member variables '

		/// <summary>
		/// Constructor.
		/// </summary>
		public PrinterInfo(ManagementObject printer)
		{
			From(printer);
		}

		public void From(ManagementObject printer)
		{
			OperatingSystemVersion os = new OperatingSystemVersion();
			// The explicit cast turns the detected version into an OSVersionInfo so it can be
			// ordered against Win2000; equal to Win2000 counts as not later.
			bool isWin2KBetter = (OSVersionInfo)os > SimpleSystemInfo.OSVersionInfo.Win2000 ;
			_deviceID = SimpleUtils.IfNull(printer["DeviceID"], string.Empty) ;
			_driverName = SimpleUtils.IfNull(printer["DriverName"], string.Empty) ;
			_name = SimpleUtils.IfNull(printer["Name"], string.Empty) ;
			_portName = SimpleUtils.IfNull(printer["PortName"], string.Empty) ;
			_shareName = SimpleUtils.IfNull(printer["ShareName"], string.Empty) ;
			// Convert.ToBoolean unwraps the boxed value returned for SpoolEnabled, or the false
			// fallback.
			_spoolEnabled = System.Convert.ToBoolean(SimpleUtils.IfNull(printer["SpoolEnabled"], false));
			_status = SimpleUtils.IfNull(printer["Status"], string.Empty);
			_serverName = SimpleUtils.IfNull(printer["ServerName"], string.Empty);
			// Both enum values come from SimplePrinterInfo reading the same object.
			_printerStatus = SimplePrinterInfo.GetPrinterStatus(printer);
			_availability = SimplePrinterInfo.GetPrinterAvailability(printer);

			// When this is false on a repeat call, the five flags keep whatever the previous call
			// set instead of being reset.
			if (isWin2KBetter) 
			{
				_default = System.Convert.ToBoolean(SimpleUtils.IfNull(printer["Default"], false));
				_direct = System.Convert.ToBoolean( SimpleUtils.IfNull(printer["Direct"], false));
				_local = System.Convert.ToBoolean(SimpleUtils.IfNull(printer["Local"], false));
				_network = System.Convert.ToBoolean(SimpleUtils.IfNull(printer["Network"], false));
				_shared = System.Convert.ToBoolean(SimpleUtils.IfNull(printer["Shared"], false));
			}
		}

	}
}
