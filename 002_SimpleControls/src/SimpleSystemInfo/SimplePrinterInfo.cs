/*
 * Answers questions about the machine's printers by combining WMI queries on Win32_Printer,
 * Win32_ParallelPort and Win32_SerialPort with registry reads under HKEY_LOCAL_MACHINE and
 * winspool calls. The WMI collections and the registry port lists are fetched on first use and
 * cached in static fields for the life of the process, so printers or ports added later are not
 * seen. The status and availability lookups do re-read the one printer they return.
 * IsPhysicalPrinter chains the other lookups: PnP data from the registry, the driver name and port
 * from WMI, and then the port-type tests. PrinterProperties and DocumentProperties open a printer
 * handle, show the driver's dialog and close the handle on every path.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;

namespace SimpleControls.SimpleSystemInfo
{
    /// <summary>
    /// Summary description for SimplePrinterInfo.
    /// </summary>

    public class SimplePrinterInfo
    {
        /// <summary>
        /// Passed to OpenPrinter by reference; only DesiredAccess is set in this class, so the data
        /// type and DEVMODE pointers stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        private struct PRINTER_DEFAULTS {
            /// Type: LPTSTR->TCHAR*
            public System.IntPtr pDatatype;
            
            /// Type: LPDEVMODE->_devicemodeA*
            public System.IntPtr pDevMode;
            
            /// Type: ACCESS_MASK->DWORD->unsigned int
            public int DesiredAccess;
        }

        /// <summary>
        /// Mirrors the level-2 record that GetPrinter writes; the field order must match the native
        /// layout because Marshal.PtrToStructure and StructureToPtr copy it field by field in
        /// sequence.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        private struct PRINTER_INFO_2 {
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pServerName;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrinterName;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pShareName;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPortName;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDriverName;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pComment;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pLocation;
            
            /// Type: LPDEVMODE->_devicemodeA*
            public System.IntPtr pDevMode;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pSepFile;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrintProcessor;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDatatype;
            
            /// Type: LPTSTR->TCHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pParameters;
            
            /// Type: PSID->VOID*
            public System.IntPtr pSecurityDescriptor;
            
            /// Type: DWORD->unsigned int
            public uint Attributes;
            
            /// Type: DWORD->unsigned int
            public uint Priority;
            
            /// Type: DWORD->unsigned int
            public uint DefaultPriority;
            
            /// Type: DWORD->unsigned int
            public uint StartTime;
            
            /// Type: DWORD->unsigned int
            public uint UntilTime;
            
            /// Type: DWORD->unsigned int
            public uint Status;
            
            /// Type: DWORD->unsigned int
            public uint cJobs;
            
            /// Type: DWORD->unsigned int
            public uint AveragePPM;
        }

        /// <summary>
        /// Mode flags for DocumentProperties, combined below as 8 | 4 | 2 = 14: read the input
        /// DEVMODE, show the dialog, write the result back. IDOK and IDCANCEL are the dialog
        /// results it can return.
        /// </summary>
        private const int DM_OUT_BUFFER = 2;
		private const int DM_IN_PROMPT = 4;
		private const int DM_IN_BUFFER = 8;
		private const int IDOK = 1;
		private const int IDCANCEL = 2;

		/// <summary>
		/// Access-right bits that are OR-ed into the OpenPrinter access mask.
		/// </summary>
		private const int DELETE = 0x00010000;
		private const int READ_CONTROL = 0x00020000;
		private const int WRITE_DAC = 0x00040000;
		private const int WRITE_OWNER = 0x00080000;
		private const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;

		private const int SERVER_ACCESS_ADMINISTER = 0x00000001;
		private const int SERVER_ACCESS_ENUMERATE = 0x00000002;

		private const int PRINTER_ACCESS_USE = 0x00000008;
		private const int PRINTER_ACCESS_ADMINISTER = 0x00000004;

		/// <summary>
		/// 0x000F0000 | 0x4 | 0x8 = 0x000F000C.
		/// </summary>
		private const int PRINTER_ALL_ACCESS = 
			(STANDARD_RIGHTS_REQUIRED |
			PRINTER_ACCESS_ADMINISTER |
			PRINTER_ACCESS_USE);

		/// <summary>
		/// 0x00020000 | 0x8 = 0x00020008.
		/// </summary>
		private const int PRINTER_NORMAL_ACCESS = 
			(READ_CONTROL | PRINTER_ACCESS_USE);

		/// <summary>
		/// Numbered like the Availability codes of a Win32_Printer object, so a raw value converts
		/// by a plain cast; for example 3 becomes RunningOrFullPower.
		/// </summary>
		public enum Availability
		{
			Other = 1,
			Unknown = 2,
			RunningOrFullPower = 3,
			Warning = 4,
			InTest = 5,
			NotApplicable = 6,
			PowerOff = 7,
			OffLine = 8,
			OffDuty = 9,
			Degraded = 10,
			NotInstalled = 11,
			InstallError = 12,
			PowerSaveUnknown = 13,
			PowerSaveLowPowerMode = 14,
			PowerSaveStandby = 15,
			PowerSaveCycle = 16,
			PowerSaveWarning = 17
		}

		/// <summary>
		/// Same scheme for the PrinterStatus property: 3 is Idle, the only value IsPrinterReady
		/// accepts.
		/// </summary>
		public enum PrinterStatus
		{
			Other = 1,
			Unknown = 2,
			Idle = 3,
			Printing = 4,
			WarmingUp = 5,
			StoppedPrinting = 6,
			Offline = 7
		}

		/// <summary>
		/// Lazy caches: null means not loaded yet, and once set they are never cleared.
		/// </summary>
		private static ManagementObjectCollection _parallelPorts = null;
		private static ManagementObjectCollection _serialPorts = null;
		
		private static string[] _tcpIPPrinterPorts = null;
		private static string[] _usbPrintPorts = null;
		
		private static ManagementObjectCollection _printers = null;
		#region Windows API Imports

		[DllImport("winspool.drv", EntryPoint="DocumentProperties",
				SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter,
				string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput,
				int fMode);

		[DllImport("winspool.drv", EntryPoint="PrinterProperties",
				CallingConvention=CallingConvention.StdCall)]
		private static extern bool PrinterProperties(IntPtr hwnd, IntPtr hPrinter);

		[DllImport("winspool.drv", EntryPoint="OpenPrinter",
				SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		private static extern bool OpenPrinter(string pPrinterName,
				ref IntPtr hPrinter, int pDefault);

		/// <summary>
		/// This overload takes a PRINTER_DEFAULTS so an access mask can be requested; the int
		/// overload above is called with 0, which becomes a null pointer.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="OpenPrinter",
                 SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter(string pPrinterName,
                ref IntPtr hPrinter, ref PRINTER_DEFAULTS pDefault);


		[DllImport("winspool.drv", EntryPoint="ClosePrinter",
				SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		private static extern bool ClosePrinter(IntPtr phPrinter);

		/// <summary>
		/// The two GetPrinter declarations differ only in int versus uint sizes; DocumentProperties
		/// uses the int one.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint="GetPrinter",
			SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool GetPrinter(
			IntPtr hPrinter,
			int dwLevel,
			IntPtr pPrinter,
			int dwBuf,
			ref int dwNeeded);

		[DllImport("winspool.drv", EntryPoint="GetPrinter",
			 SetLastError=true, CallingConvention=CallingConvention.StdCall)]
		public static extern bool GetPrinter(
		   IntPtr hPrinter,
		   uint dwLevel,
		   IntPtr pPrinter,
		   uint dwBuf,
		   ref uint dwNeeded);
           
        [DllImport("winspool.drv", EntryPoint="SetPrinter", SetLastError=true)]
		private static extern bool SetPrinter(
			// HANDLE->void*
			IntPtr hPrinter,
			// DWORD->unsigned int
			uint Level,
			// LPBYTE->BYTE*
			IntPtr pPrinter,
			// DWORD->unsigned int
			uint Command);

		[DllImport("winspool.Drv", EntryPoint="SetDefaultPrinter", SetLastError=true, CharSet=CharSet.Auto)]
		public static extern bool SetDefaultPrinter(string Name);   
     
		/// <summary>
		/// size is counted in characters and goes in as the buffer's capacity.
		/// </summary>
		[DllImport("winspool.Drv", EntryPoint="GetDefaultPrinter", SetLastError=true, CharSet=CharSet.Auto)]
		protected static extern bool GetDefaultPrinter (StringBuilder pszBuffer, ref int size);
		#endregion

        #region Port Methods
		/// <summary>
		/// 并口集合
		/// </summary>
		public static ManagementObjectCollection ParallelPorts
		{
			get
			{
				// The first call runs the WMI query; later calls return the same collection, whose
				// objects keep the values read at that time.
				if(_parallelPorts == null)
				{
					ManagementClass parallelPorts = new ManagementClass("Win32_ParallelPort");	

					_parallelPorts = parallelPorts.GetInstances();
				}

				return _parallelPorts;
			}
		}

		/// <summary>
		/// 串口集合
		/// </summary>
		public static ManagementObjectCollection SerialPorts
		{
			get
			{
				if(_serialPorts == null)
				{
					ManagementClass serialPorts = new ManagementClass("Win32_SerialPort");	

					_serialPorts = serialPorts.GetInstances();
				}

				return _serialPorts;
			}
		}
        
        /// <summary>
        /// 用串口还是并口打印
        /// </summary>
		public static bool IsParallelPort(string portName)
		{
			// The port name is compared after dropping colons, so "LPT1:" becomes "LPT1" and must
			// equal a DeviceID exactly, case included.
			ManagementObjectCollection objs = ParallelPorts;
			
			string port = portName.Replace( ":", "" );
			bool parallelPort = false;
			
			foreach(ManagementObject obj in objs)
			{
				if(port == obj["DeviceID"].ToString())
				{
					parallelPort = true;
					break;
				}
			}
			
			return parallelPort;
		}


		public static bool IsSerialPort(string portName)
		{
			ManagementObjectCollection objs = SerialPorts;
			
			// Same colon stripping as IsParallelPort, so "COM1:" becomes "COM1", matched exactly
			// against Win32_SerialPort DeviceID values.
			string port = portName.Replace( ":", "" );
			bool serialPort = false;
			
			foreach(ManagementObject obj in objs)
			{
				if(port == obj["DeviceID"].ToString())
				{
					serialPort = true;
					break;
				}
			}
			
			return serialPort;
		}
		
		/// <summary>
		/// Not available from Manegement Object
		/// Searched Registry
		/// </summary>
        public static string[] TCPIPPrinterPorts
        {
            get
            {
					//if already cached
				if(_tcpIPPrinterPorts != null)
					return _tcpIPPrinterPorts;

                // Each subkey name under this key is taken as a port name; IsTCPIPPrinterPort
                // compares printer port names against these names.
                const string key = @"SYSTEM\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports";

				RegistryKey rkRoot = Registry.LocalMachine.OpenSubKey(key);

					//might not be installed
                if (rkRoot == null)
                {
                    // An empty array, not null, is cached, so a missing key is not searched for
                    // again on later calls.
                    _tcpIPPrinterPorts = new string[0];
                    return _tcpIPPrinterPorts;
                }

                string[] keys = rkRoot.GetSubKeyNames();
				
                if (keys == null)
                {
                    _tcpIPPrinterPorts = new string[0];
                    rkRoot.Close();
                    return _tcpIPPrinterPorts;
                }

                ArrayList tcpPorts = new ArrayList();

                for (int i = 0; i < keys.Length; i++)
                {
                    // A subkey is kept only if it has a non-empty HostName or IPAddress and
                    // non-negative Protocol and PortNumber values. -1 is passed as the fallback,
                    // so a missing number fails the test. Each opened subkey is closed on every
                    // branch.
                    RegistryKey rkSubPort = rkRoot.OpenSubKey(keys[i]);
				
					//We need HostName OR IPAddress, PortNumber, Protocol
                    string hostName = SimpleUtils.IfNull(rkSubPort.GetValue("HostName"), string.Empty);
                    string ipAdr = SimpleUtils.IfNull(rkSubPort.GetValue("IPAddress"), string.Empty);

                    if (string.IsNullOrEmpty(hostName) && string.IsNullOrEmpty(ipAdr))
                    {
                        rkSubPort.Close();
                        continue;
                    }

                    int protocol = SimpleUtils.IfNull(rkSubPort.GetValue("Protocol"), -1);
                    if (protocol < 0)
                    {
                        rkSubPort.Close();
                        continue;
                    }

                    int portNum = SimpleUtils.IfNull(rkSubPort.GetValue("PortNumber"), -1);
                    if (portNum < 0)
                    {
                        rkSubPort.Close();
                        continue;
                    }

                    rkSubPort.Close();

                    tcpPorts.Add(keys[i]);
                }
                
                rkRoot.Close();

				//list to array
                _tcpIPPrinterPorts =  new string[tcpPorts.Count];
                // Copies the ArrayList into the cached array; later calls return this same array
                // instance, so a caller that changes it changes the cache.
                for(int i=0; i < tcpPorts.Count; i++)
					_tcpIPPrinterPorts[i] = tcpPorts[i] as string;
				
				return _tcpIPPrinterPorts;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the cached registry key names; unlike the parallel
        /// and serial tests, no colon is removed.
        /// </summary>
        public static bool IsTCPIPPrinterPort(string portName)
        {
			bool printerPort = false;

			string[] ports = TCPIPPrinterPorts;

			foreach(string port in ports)
			{
				if(portName == port)
				{
					printerPort = true;
					break;
				}
			}

			return printerPort;
        }
		
		/// <summary>
		/// Not available from Manegement Object
		/// Searched Registry
		/// </summary>
        public static string[] USBPrinterPorts
        {
            get
            {
					//if already cached
				if(_usbPrintPorts != null)
					return _usbPrintPorts;
				
				// Takes two registry hops per printer: the printer's PnPData DeviceInstanceId,
				// then that device's Device Parameters PortName, which is the value collected.
				const string key = @"SYSTEM\CurrentControlSet\Control\Print\Printers";

				RegistryKey rkRoot = Registry.LocalMachine.OpenSubKey(key);

				string[] keys = rkRoot.GetSubKeyNames();
				
					//might not be installed
				if(keys == null)
                {
                    _usbPrintPorts = new string[0];
                    rkRoot.Close();
                    return _usbPrintPorts;
                }

                ArrayList usbPorts = new ArrayList();

                for (int i = 0; i < keys.Length; i++)
                {
                    // A printer that lacks PnPData, a DeviceInstanceId, a Device Parameters key or
                    // a PortName is skipped; only printers with all four contribute a port name.
                    RegistryKey rkSubPort = rkRoot.OpenSubKey(keys[i] + "\\PnPData");

                    if (rkSubPort == null)
                        continue;

                    string instId = SimpleUtils.IfNull(rkSubPort.GetValue("DeviceInstanceId"), string.Empty);

                    if (string.IsNullOrEmpty(instId))
                    {
                        rkSubPort.Close();
                        continue;
                    }

                    rkSubPort.Close();
                    // instId is inserted as a relative path under Enum; for example, an id "A\B\C"
                    // opens SYSTEM\CurrentControlSet\Enum\A\B\C\Device Parameters.
                    string subKey = string.Format(@"SYSTEM\CurrentControlSet\Enum\{0}\Device Parameters", instId);
                    RegistryKey rkDeviceParameters = Registry.LocalMachine.OpenSubKey(subKey);

                    if (rkDeviceParameters == null)
                        continue;

                    string portName = SimpleUtils.IfNull(rkDeviceParameters.GetValue("PortName"), string.Empty);
                    if (string.IsNullOrEmpty(portName))
                    {
                        rkDeviceParameters.Close();
                        continue;
                    }
                    rkDeviceParameters.Close();
                    usbPorts.Add(portName);
                }
                
                rkRoot.Close();

					//list to array
                _usbPrintPorts = new string[usbPorts.Count];
                for(int i=0; i < usbPorts.Count; i++)
					_usbPrintPorts[i] = usbPorts[i] as string;
				
				return _usbPrintPorts;
            }
        }
        
        #endregion

        #region Printer Methods
		
		/// <summary>
		/// Exact match against the PortName values that USBPrinterPorts collected from the
		/// registry.
		/// </summary>
		public static bool IsUSBPrinterPort(string portName)
		{
			bool printerPort = false;
			
			string[] ports = USBPrinterPorts;
			
			foreach(string port in ports)
			{
				if(portName == port)
				{
					printerPort = true;
					break;
				}
			}
			
			return printerPort;
		}

		/// <summary>
		/// Tests run in order and stop at the first failure: the PnP HardwareID and Manufacturer
		/// must be non-empty, then the driver name is screened, then the port type is checked for
		/// local printers only. Each step scans the cached Printers collection again by name.
		/// </summary>
		public static bool IsPhysicalPrinter(string printerName)
		{
			if(string.IsNullOrEmpty(GetHardwareID(printerName)))
				return false;
				
			if(string.IsNullOrEmpty(GetManufacturer(printerName)))
				return false;
				
			string driverName = GetPrinterDriver(printerName);
			
			if(string.IsNullOrEmpty(driverName))
				return false;
			
			// Lower-cased once so the substring checks ignore case; a driver named "Office
			// Document Writer" contains "document" and is rejected.
			driverName = driverName.ToLowerInvariant();
			
			if(driverName.Contains("pdf") ||
					driverName.Contains("image") || 
					driverName.Contains("document") ||
					driverName.Contains("writer") ||
					driverName.Contains("virtual")) 
				return false;
				
			// Network printers are accepted without the port test; a local printer passes only if
			// its port appears in at least one of the four port lists.
			if(!IsNetworkPrinter(printerName))
			{
				string port = GetPrinterPort(printerName);
				
				if(!IsParallelPort(port) && 
						!IsTCPIPPrinterPort(port) &&
				   !IsSerialPort(port) && 
						!IsUSBPrinterPort(port))
						return false;
			}
				
			return true;
		}

		public static ManagementObjectCollection Printers
		{
			get
			{
				if(_printers == null)
				{
					ManagementClass printers = new ManagementClass("Win32_Printer");	

					_printers = printers.GetInstances();
				}
				return _printers;
			}
		}
		/// <summary>
		/// Linear scan by exact, case-sensitive Name; returns the first match, or null when the
		/// collection is empty or no name matches.
		/// </summary>
		private static ManagementObject GetPrinterObject(string printerName)
		{
			ManagementObjectCollection printers = Printers;
			
			if(printers == null || printers.Count < 1)
				return null;
				
			ManagementObject printer = null;
			
			foreach(ManagementObject p in printers)
			{
				if(printerName == p["Name"].ToString())
				{
					printer = p;
					break;
				}
			}
			
			return printer;
		}
		/// <summary>
		/// null when no printer has this name, which IsPhysicalPrinter handles with IsNullOrEmpty.
		/// </summary>
		public static string GetPrinterDriver(string printerName)
		{
			string driver = null;
			
			ManagementObject printer = GetPrinterObject(printerName);
				
			if(printer != null)
				driver = printer["DriverName"].ToString();
				
			return driver;
		}
		public static string GetPrinterPort(string printerName)
		{
			string port = null;
			
			ManagementObject printer = GetPrinterObject(printerName);
				
			if(printer != null)
				port = printer["PortName"].ToString();
				
			return port;
		}

		/// <summary>
		/// false when the name matches no printer.
		/// </summary>
		public static bool IsNetworkPrinter(string printerName)
		{
			bool network = false;
			
			ManagementObject printer = GetPrinterObject(printerName);
			
			if(printer != null)
			{
				//some printer objects don't have a Network attribute
				//so check the servername
				try
				{
					network = Convert.ToBoolean(printer["Network"]);
				}
				catch
				{
					network = !string.IsNullOrEmpty(SimpleUtils.IfNull(printer["ServerName"], string.Empty));
				}
			}
				
			return network;
		}

		/// <summary>
		/// Builds the registry path of a printer's PnPData key, which differs for network and local
		/// printers, and reads one value from it.
		/// </summary>
		private static string GetPnPData(string printerName, string keyName)
		{
			bool network = IsNetworkPrinter(printerName);
		
			string path;
			
			if(network)
			{
                // Network names have the form \\server\printer; for "\\srv\lab" end is 5, the
                // server part is Substring(2, 3) = "srv" and the printer part is Substring(6) =
                // "lab".
                int end = printerName.IndexOf(@"\", 2);
                
				path = string.Format(
						@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Providers\LanMan Print Services\Servers\{0}\Printers\{1}\PnPData",
                        printerName.Substring(2,end-2), 
                        printerName.Substring(end + 1));
			}
			else
			{
				// A local printer's name is used as a single key name under the Printers key.
				path = string.Format(
						@"SYSTEM\CurrentControlSet\Control\Print\Printers\{0}\PnPData",
							printerName);
			}
            
            // A missing key or value gives string.Empty rather than null, so callers only need
            // IsNullOrEmpty.
            RegistryKey rkPath = Registry.LocalMachine.OpenSubKey(path);
            
            if(rkPath == null)
				return string.Empty;
				
			string val = SimpleUtils.IfNull(rkPath.GetValue(keyName), string.Empty);
			
			rkPath.Close();

			return val;
		}

		public static string GetHardwareID(string printerName)
		{
			return GetPnPData(printerName, "HardwareID");
		}


		public static string GetManufacturer(string printerName)
		{
			return GetPnPData(printerName, "Manufacturer");
			
		}

		/// <summary>
		/// Returns null, not an empty array, when WMI reports no printers; names keep the
		/// collection's order.
		/// </summary>
		public static string[] GetPrinterList()
		{
			ManagementObjectCollection printers = Printers;
			
			if(printers == null || printers.Count < 1)
				return null;
				
			string[] printerList = new string[printers.Count];
			
			int i = 0;
			foreach(ManagementObject printer in printers)
			{
				printerList[i] = printer["Name"].ToString();
				i++;				
			}
				
			return printerList;
							
		}

		/// <summary>
		/// Builds one PrinterInfo per WMI object in collection order, with the same null-when-empty
		/// rule as GetPrinterList.
		/// </summary>
		public static PrinterInfo[] GetPrinterInfo()
		{
			ManagementObjectCollection printers = Printers;
			
			if(printers == null || printers.Count < 1)
				return null;
				
			
			PrinterInfo[] printerInfo = new PrinterInfo[printers.Count];
			
			int i = 0;
			foreach(ManagementObject printer in printers)
			{
				printerInfo[i] = new PrinterInfo(printer);
				i++;				
			}
				
			return printerInfo;
							
		}
		
		public static PrinterInfo GetPrinterInfo(string printerName)
		{
			ManagementObjectCollection printers = Printers;
			
			if(printers == null || printers.Count < 1)
				return null;
				
			// The loop does not stop at a match, so if several objects share a name the last one
			// is returned; null if none matches.
			PrinterInfo pi = null;
			
			foreach(ManagementObject printer in printers)
			{
				if(printer["Name"].ToString() == printerName)
					pi = new PrinterInfo(printer);
			}
				
			return pi;
							
		}
		public static string GetDefaultPrinter()
		{
			// 256 characters is the capacity offered, and size passes that length in.
			StringBuilder sb = new StringBuilder(256);
			int size = sb.Capacity;

			bool success = GetDefaultPrinter(sb, ref size);
			
			if(!success) 
			{
				int errInt = Marshal.GetLastWin32Error();
				throw new Win32Exception(errInt);
			}
			
			return sb.ToString();
		}
		#endregion

		#region PrinterProperties & DocumentProperties


		/// <summary>
		/// Opens the printer with no defaults, shows its properties dialog, and closes the handle
		/// on both the success and failure paths.
		/// </summary>
		public static void PrinterProperties(IntPtr parentWindow, string printerName)
		{
			IntPtr printer = IntPtr.Zero;

			bool success = false;

			success = OpenPrinter(printerName, ref printer, 0);

			if( !success ) 
			{
				int errInt = Marshal.GetLastWin32Error();
				throw new Win32Exception(errInt);
			}

			success = PrinterProperties(parentWindow, printer);
			
			//Always close, even if error occurred
			if( !success ) 
			{
				// The error code is read before ClosePrinter so that call cannot overwrite the
				// last Win32 error.
				int errInt = Marshal.GetLastWin32Error();
				ClosePrinter(printer);
				throw new Win32Exception(errInt);
			}

			ClosePrinter(printer);
		}

		/// <summary>
		/// Returns true only when the user confirms the dialog with OK. On Cancel (IDCANCEL, 2) the
		/// DEVMODE is still saved with SetPrinter and false is returned. The handle and buffer are
		/// released in the finally on every path, including a thrown Win32Exception.
		/// </summary>
		public static bool DocumentProperties(IntPtr parentWindow, string printerName)
		{
			IntPtr hPrinter = IntPtr.Zero;
			IntPtr pAddr = IntPtr.Zero;
			
			try
			{
			
				//Open printer handle (with all access)
				PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
				// All access: SetPrinter at level 2 below needs PRINTER_ACCESS_ADMINISTER.
				defaults.DesiredAccess = PRINTER_ALL_ACCESS;
				
				bool returnValue = false;
				
				returnValue = OpenPrinter(printerName, ref hPrinter, ref defaults);
				
				if(!returnValue)
					throw new Win32Exception(Marshal.GetLastWin32Error());
						
				// The first GetPrinter call has a null buffer and size 0, so it only reports the
				// required size; its return value is ignored and iBytesNeeded is checked instead.
				int iBytesNeeded = 0;
			
			// Get the buffer size
				returnValue = GetPrinter(hPrinter, 2, IntPtr.Zero, 0, ref iBytesNeeded);
					
				if(iBytesNeeded <= 0)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				
				// The level-2 record, with its strings and DEVMODE, lives in this one unmanaged
				// block, which PtrToStructure reads, StructureToPtr overwrites and the finally
				// frees.
				pAddr = Marshal.AllocHGlobal(iBytesNeeded);
				
				returnValue = GetPrinter(hPrinter, 2, pAddr, iBytesNeeded, ref iBytesNeeded);
				
				if(!returnValue)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				
			//Print Info Struct

				PRINTER_INFO_2 printerInfo2 = (PRINTER_INFO_2)Marshal.PtrToStructure(pAddr, typeof(PRINTER_INFO_2));

				//Call document properties - nCopies.
				
				int ret = DocumentProperties(parentWindow, hPrinter, printerName,
				printerInfo2.pDevMode, printerInfo2.pDevMode, DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER);
				
				//check for cancel
				if(ret < 0)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				
				//SetPrinter fails if security info is passed
				printerInfo2.pSecurityDescriptor = IntPtr.Zero;
					
				//Marshall back, save. The old strings point into the GetPrinter buffer, so they are
				//not freed here; the new copies are freed after SetPrinter.
				Marshal.StructureToPtr(printerInfo2, pAddr, false);
				
				// pDevMode was passed as both input and output, so the dialog edited the DEVMODE
				// inside pAddr in place, and this call saves that edited block; Command 0 applies
				// the record rather than a printer command.
				returnValue = SetPrinter(hPrinter, 2, pAddr, 0);
				Marshal.DestroyStructure(pAddr, typeof(PRINTER_INFO_2));

				if(!returnValue)
					throw new Win32Exception(Marshal.GetLastWin32Error());

                return ret == IDOK;
			}
			finally
			{
				if(pAddr != IntPtr.Zero)
                    Marshal.FreeHGlobal(pAddr);

                if (hPrinter != IntPtr.Zero)
                    ClosePrinter(hPrinter);
			}

		}
        #endregion

        #region Status/Availabilty
        /// <summary>
        /// A null printer or a null property gives Unknown; otherwise the ushort casts straight
        /// into the enum, and a number outside 1–17 yields an unnamed enum value rather than an
        /// error.
        /// </summary>
        public static Availability GetPrinterAvailability(ManagementObject printer)
        {
            if (printer == null || printer["Availability"] == null)
                return Availability.Unknown;
            
            ushort a = (ushort)printer["Availability"];
                
            return (Availability)Enum.ToObject(typeof(Availability), a);
        }
        
        /// <summary>
        /// Unknown when the name matches no printer, because GetPrinterObject then returns null.
        /// </summary>
        public static Availability GetPrinterAvailability(string printerName)
        {
            ManagementObject printer = GetPrinterObject(printerName);
            // Re-reads the printer, because the collection keeps the first query's values.
            if (printer != null)
                printer.Get();
            return GetPrinterAvailability(printer);
        }
        
        public static SimplePrinterInfo.PrinterStatus GetPrinterStatus(ManagementObject printer)
        {
            if (printer == null || printer["PrinterStatus"] == null)
                return SimplePrinterInfo.PrinterStatus.Unknown;
                
            ushort stat = (ushort)printer["PrinterStatus"];
            
            return (PrinterStatus)Enum.ToObject(typeof(PrinterStatus), stat);
        }

        /// <summary>
        /// Re-reads the object, as GetPrinterAvailability(string) does, so the status reflects the
        /// present state rather than the cached query.
        /// </summary>
        public static SimplePrinterInfo.PrinterStatus GetPrinterStatus(string printerName)
        {
            ManagementObject printer = GetPrinterObject(printerName);
            if (printer != null)
                printer.Get();
            return GetPrinterStatus(printer);
        }
        /// <summary>
        /// Only Idle counts as ready, so a printer that is Printing (4) or WarmingUp (5) gives
        /// false, as does an unknown name.
        /// </summary>
        public static bool IsPrinterReady(string printerName)
        {
            return GetPrinterStatus(printerName) == PrinterStatus.Idle;
        }

		#endregion
    }
}
