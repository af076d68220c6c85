/*
 * Exercises the network and process helpers against the local machine. It covers open and closed
 * ports on loopback, Wake-on-LAN packets captured by a local UDP socket, private and public
 * address checks, starting, finding and killing processes, and basic host and user information.
 * Each instance owns a TempFolder, which the process test fills with a copied executable and a
 * start script, and Dispose removes it. MagicPacket is aimed through its static Address and Port
 * properties, so that setting stays in force after the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SimpleControls.SimpleSystemInfo;
using Xunit;

namespace SimpleControls.Tests
{
    public class NetProcessTests : IDisposable
    {
        readonly TempFolder _temp = new TempFolder();

        public void Dispose() { _temp.Dispose(); }

        [Fact]
        public void PortCheckAndPingOnLoopback()
        {
            // Port 0 lets the operating system choose a free port, which is read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.True(SimpleNet.IsPortOpen("127.0.0.1", port));
            // Once the listener is stopped nothing accepts on that port, so the same port must now
            // report closed.
            listener.Stop();
            Assert.False(SimpleNet.IsPortOpen("127.0.0.1", port));

            // A reachable loopback host must give a non-negative result.
            Assert.True(SimpleNet.Ping("127.0.0.1", 2000) >= 0);
        }

        [Fact]
        public void MagicPacketReachesTheSetAddress()
        {
            // The receiver binds to an OS-chosen loopback port, and MagicPacket is aimed at it so
            // that the packet can be read back here.
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                MagicPacket.Address = "127.0.0.1";
                MagicPacket.Port = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;

                // 102 bytes is the magic packet size: 6 bytes of 0xFF followed by the 6-byte MAC
                // repeated 16 times (6 + 16 × 6).
                Assert.Equal(102, SimpleNet.WakeUp("01-23-45-67-89-AB"));

                IPEndPoint from = null;
                byte[] packet = receiver.Receive(ref from);
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 6), packet.Take(6));
                // Repetition i starts at byte 6 + 6i, so the last one (i = 15) covers bytes 96 to
                // 101.
                for (int i = 0; i < 16; i++)
                    Assert.Equal(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB }, packet.Skip(6 + 6 * i).Take(6));
            }
        }

        [Fact]
        public void MacAddressOfAnotherLengthIsRefused()
        {
            // Three octets instead of six must be refused; this also shows colons being taken as
            // separators as well as dashes.
            Assert.Throws<ApplicationException>(() => SimpleNet.WakeUp("01:23:45"));
        }

        [Fact]
        public void PrivateAndPublicAddresses()
        {
            // These lists test the edges of each private block, link-local addresses and loopback,
            // where just the one loopback address counts. The false list holds addresses just
            // outside those blocks, the next loopback address, a public address and text that
            // isn't an address.
            foreach (string ip in new[] { "10.1.2.3", "172.16.0.1", "172.31.255.255", "192.168.1.1", "169.254.0.9", "127.0.0.1" })
                Assert.True(SimpleNet.IsPrivateIPAddress(ip), ip);
            foreach (string ip in new[] { "172.32.0.1", "192.169.0.1", "127.0.0.2", "8.8.8.8", "not an ip" })
                Assert.False(SimpleNet.IsPrivateIPAddress(ip), ip);
            Assert.True(SimpleNet.IsPublicIPAddress("8.8.8.8"));
            // The IPAddress overload must answer false for null rather than throw.
            Assert.False(SimpleNet.IsPrivateIPAddress((IPAddress)null));
        }

        static string NameOf(Process p)
        {
            // ProcessName throws InvalidOperationException for a process that exits between
            // listing and reading; an empty name lets the search move on.
            try { return p.ProcessName; } catch (InvalidOperationException) { return ""; }
        }

        [Fact]
        public void ProcessesAreStartedFoundAndKilled()
        {
            // A private copy of sleep gives the process a name nothing else on the machine has, so
            // killing by that name touches only this process.
            string copy = _temp.File("scsleep");
            File.Copy("/bin/sleep", copy);
            string script = _temp.File("start.sh");
            // exec replaces the shell, so the process left running is the copied binary and not
            // sh.
            File.WriteAllText(script, "#!/bin/sh\nexec " + copy + " 60\n");
            // The script must be executable before StartProcess runs it, hence the wait for chmod.
            Process.Start("chmod", "+x " + script).WaitForExit();

            SimpleProcess.StartProcess(script);
            // Mono names this process after its executable, with or without the folder.
            string name = null;
            // The process appears asynchronously; the search is retried up to 50 times, sleeping
            // 100 ms after each miss, which is about 5 seconds in all.
            for (int i = 0; i < 50 && name == null; i++, Thread.Sleep(100))
                name = Process.GetProcesses().Select(NameOf).FirstOrDefault(n => n.EndsWith(copy) || n == "scsleep");
            Assert.NotNull(name);
            Assert.True(SimpleProcess.Exists(name));

            SimpleProcess.KillProcessesByName(name);
            // Killing also completes asynchronously, so the test waits up to about 5 seconds for
            // the name to vanish.
            for (int i = 0; i < 50 && SimpleProcess.Exists(name); i++)
                Thread.Sleep(100);
            Assert.False(SimpleProcess.Exists(name));

            // Starting a file that does not exist must not throw; the lines after it check Exists
            // by id with this process's id and with an id no process has.
            SimpleProcess.StartProcess(_temp.File("missing"));
            Assert.True(SimpleProcess.Exists(Process.GetCurrentProcess().Id));
            Assert.False(SimpleProcess.Exists(int.MaxValue));
        }

        [Fact]
        public void ProcessIsKilledById()
        {
            var sleeper = Process.Start("sleep", "60");
            SimpleProcess.KillProcessesById(sleeper.Id);
            // WaitForExit(5000) returns true only if the sleeper ended within 5 seconds, long
            // before its 60-second sleep would end on its own.
            Assert.True(sleeper.WaitForExit(5000));
            // An unknown id must be ignored without an exception.
            SimpleProcess.KillProcessesById(int.MaxValue);
        }

        [Fact]
        public void NamesAndAddressesOfThisMachine()
        {
            Assert.Equal(Dns.GetHostName(), SimpleNetworkInfo.GetHostName());
            // A literal address passed to GetIPAddresses comes back as the single result.
            Assert.Equal(new[] { "127.0.0.1" }, SimpleNetworkInfo.GetIPAddresses("127.0.0.1"));
            Assert.NotEmpty(SimpleNetworkInfo.GetIPAddresses());
            Assert.Equal(Environment.UserName, SimpleNetworkInfo.GetUserName());
            Assert.Equal(Environment.UserDomainName, SimpleNetworkInfo.GetUserDomainName());
            Assert.NotNull(SimpleNetworkInfo.GetDomainName());
            string[] macs = SimpleNetworkInfo.GetMacAddress();
            // GetMacAddress may return null; when it doesn't, no entry may be empty.
            Assert.True(macs == null || macs.All(m => m.Length > 0));
        }
    }
}
