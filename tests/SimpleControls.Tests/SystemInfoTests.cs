/*
 * Tests the system-information helpers on a Unix host running Mono. The checks cover logical
 * drives, comparisons between OS versions, and the MIME-type and printer-port lookups that read
 * the registry. The registry tests first write their own keys into Mono's emulated registry and
 * then check that the helpers find them. The instance's TempFolder holds the file for the
 * MIME-from-file check and is removed on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SimpleControls.SimpleSystemInfo;
using Xunit;

namespace SimpleControls.Tests
{
    /// <summary>
    /// The registry reads run on Mono's registry emulation, into which these tests first write
    /// their own keys, named in lower case as the emulation returns them.
    /// </summary>
    public class SystemInfoTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        [Fact]
        public void LogicalDrivesIncludeTheRoot()
        {
            // On Unix the file system root "/" is listed as a logical drive.
            Assert.Contains(SimpleDriveInfo.GetLogicalDrives(), d => d.Name == "/");
        }

        [Fact]
        public void OperatingSystemVersionsCompare()
        {
            var nt4 = new OSVersionInfo(OSPlatformId.Win32NT, 4, 0);
            var xp = new OSVersionInfo(OSPlatformId.Win32NT, 5, 1);
            // win98 has the higher minor number (10 against 0) yet must compare below nt4, so the
            // platform decides before the version numbers do.
            var win98 = new OSVersionInfo(OSPlatformId.Win32Windows, 4, 10);
            Assert.True(xp > OSVersionInfo.Win2000);
            Assert.True(nt4 < OSVersionInfo.Win2000);
            // A version equal to NT 5.0 must not be greater than Win2000.
            Assert.False(OSVersionInfo.Win2000 > new OSVersionInfo(OSPlatformId.Win32NT, 5, 0));
            Assert.True(win98 < nt4);

            // The explicit conversion must give exactly the platform, major and minor that
            // Environment.OSVersion reports; equality is checked as neither greater nor smaller.
            var running = (OSVersionInfo)new OperatingSystemVersion();
            var expected = new OSVersionInfo((OSPlatformId)Environment.OSVersion.Platform,
                Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
            Assert.False(running > expected || running < expected);
        }

        [Fact]
        public void MimeTypes()
        {
            // Mono's registry emulation splits key names at '/', so this content type has none.
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"MIME\Database\Content Type\x-simple-test"))
                key.SetValue("Extension", ".sctest");
            // The extension is stored in lower case and asked for in upper case, so the lookup
            // must ignore case.
            Assert.Equal("x-simple-test", SimpleMime.FindMimeFromExt(".SCTEST"));
            // An extension with no registry entry falls back to application/octet-stream.
            Assert.Equal("application/octet-stream", SimpleMime.FindMimeFromExt(".sc-unknown"));

            string file = _temp.File("data.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // urlmon is Windows only: the code's own fallback answers here.
            Assert.Equal("application/octet-stream", SimpleMime.GetMimeFromFile(file));
            // A missing file throws FileNotFoundException rather than returning the fallback type.
            Assert.Throws<FileNotFoundException>(() => SimpleMime.GetMimeFromFile(_temp.File("none")));
        }

        [Fact]
        public void PrinterPortsFromTheRegistry()
        {
            const string control = @"SYSTEM\CurrentControlSet\Control\Print\";
            // One port has HostName, Protocol and PortNumber; the other has only HostName, and
            // IsTCPIPPrinterPort must reject it.
            using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(control + @"Monitors\Standard TCP/IP Port\Ports"))
            {
                using (RegistryKey port = ports.CreateSubKey("sc_test_ip"))
                {
                    port.SetValue("HostName", "printer.test");
                    port.SetValue("Protocol", 1);
                    port.SetValue("PortNumber", 9100);
                }
                using (RegistryKey port = ports.CreateSubKey("sc_test_noprotocol"))
                    port.SetValue("HostName", "printer.test");
            }
            // These keys link a printer through its device instance id to Device Parameters naming
            // port usb042; a port name absent from that data, usb999, must be rejected.
            using (RegistryKey pnp = Registry.LocalMachine.CreateSubKey(control + @"Printers\sc test printer\PnPData"))
                pnp.SetValue("DeviceInstanceId", @"usbprint\sctest\1");
            using (RegistryKey device = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\usbprint\sctest\1\Device Parameters"))
                device.SetValue("PortName", "usb042");

            Assert.True(SimplePrinterInfo.IsTCPIPPrinterPort("sc_test_ip"));
            Assert.False(SimplePrinterInfo.IsTCPIPPrinterPort("sc_test_noprotocol"));
            Assert.True(SimplePrinterInfo.IsUSBPrinterPort("usb042"));
            Assert.False(SimplePrinterInfo.IsUSBPrinterPort("usb999"));
        }
    }
}
