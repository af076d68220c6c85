using System;
using System.Net.Sockets;
using SimpleControls.SimpleCrypto;

namespace SimpleControls
{
    /// <summary>
    /// Wake-on-LAN magic packet: 6 bytes 0xFF, then the 6 MAC bytes 16 times, sent by UDP.
    /// </summary>
    public class MagicPacket
    {
        /// <summary>
        /// Where WakeUp sends the packet: the broadcast address and port 9 unless set otherwise.
        /// </summary>
        public static string Address = "255.255.255.255";
        public static int Port = 9;

        private byte[] _macBytes;

        /// <summary>
        /// Takes A1:B2:C3:D4:E5:F6, A1-B2-C3-D4-E5-F6 or A1B2C3D4E5F6.
        /// </summary>
        public MagicPacket(string macAddress)
        {
            _macBytes = CryptoCommon.HexStringToByteArray(macAddress.Replace(":", "").Replace("-", ""));
        }

        /// <summary>
        /// Returns the number of bytes sent.
        /// </summary>
        public int WakeUp()
        {
            byte[] packet = new byte[6 + 16 * _macBytes.Length];
            for (int i = 0; i < 6; i++)
                packet[i] = 0xFF;
            for (int i = 0; i < 16; i++)
                Buffer.BlockCopy(_macBytes, 0, packet, 6 + i * _macBytes.Length, _macBytes.Length);

            using (UdpClient client = new UdpClient())
            {
                client.EnableBroadcast = true;
                return client.Send(packet, packet.Length, Address, Port);
            }
        }
    }
}
