/*
 * Network probes: a TCP connect test, ICMP ping timing, Wake-on-LAN through MagicPacket, and
 * classification of IPv4 and IPv6 addresses as private or public. The string overloads parse first
 * and return false when parsing fails. Public is defined only as the negation of private for a
 * non-null address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace SimpleControls
{
    public class SimpleNet
    {
        public static bool IsPortOpen(string hostNameOrAddress, int port)
        {
            TcpClient client = new TcpClient();
            try
            {
                // Connect blocks until it succeeds or throws. Any exception, including a name
                // resolution failure, is reported as false.
                client.Connect(hostNameOrAddress, port);
                client.Close();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                client.Close();
            }
        }

        public static long Ping(string hostNameOrAddress)
        {
            // Uses a default timeout of 5000 milliseconds.
            return Ping(hostNameOrAddress, 5000);
        }

        public static long Ping(string hostNameOrAddress, int timeout)
        {
            PingReply reply;
            // Exceptions from Send are not caught here, so they reach the caller instead of
            // becoming -1.
            using (Ping pingSender = new Ping())
                reply = pingSender.Send(hostNameOrAddress, timeout);
            if (reply.Status == IPStatus.Success)
            {
                // Round trip in milliseconds. Every other status, including TimedOut, returns -1.
                return reply.RoundtripTime;
            }
            else
            {
                return -1;
            }
        }

        public static int WakeUp(string macAddress)
        {
            // check macaddress valid format
            if (macAddress.Length == 12 || macAddress.Length == 17)
            {
                // Only the length is checked here: 12 fits the bare form and 17 the separated
                // form. The characters themselves are left to MagicPacket.
                MagicPacket packet = new MagicPacket(macAddress);
                return packet.WakeUp();
            }
            else
            {
                throw new ApplicationException("Mac Address valid format: A1:B2:C3:D4:E5:F6 or A1-B2-C3-D4-E5-F6 or A1B2C3D4E5F6");
            }
        }

        public static bool IsPublicIPAddress(string ipString)
        {
            IPAddress ip = null;
            // An unparsable string counts as neither public nor private, because both string
            // overloads return false for it.
            return IPAddress.TryParse(ipString, out ip) && IsPublicIPAddress(ip);
        }
        public static bool IsPrivateIPAddress(string ipString)
        {
            IPAddress ip = null;
            return IPAddress.TryParse(ipString, out ip) && IsPrivateIPAddress(ip);
        }

        public static bool IsPublicIPAddress(IPAddress ip)
        {
            // Any non-null address that IsPrivateIPAddress rejects counts as public.
            return (ip != null && !IsPrivateIPAddress(ip));
        }

        /// <summary>
        /// IPv6 addresses are decided by the early return. For unique local addresses, masking the
        /// first byte with 0xFE keeps both 0xFC and 0xFD, so fc00:: and fd12:: both count as
        /// private.
        /// </summary>
        public static bool IsPrivateIPAddress(IPAddress ip)
        {
            // 検査対象が無効なIPアドレスの場合はfalseを返す
            if (ip == null) return false;

            // プライベートIPフラグ
            bool isPrivate = false;

            // IPアドレスをネットワークバイト（ビッグエンディアン）でバイト配列に格納
            byte[] addressBytes = ip.GetAddressBytes();

            // IPv6: loopback, link-local, site-local and unique local (fc00::/7)
            if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                return IPAddress.IsLoopback(ip) || ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || (addressBytes[0] & 0xFE) == 0xFC;

            // プライベートIPアドレスの定義に従ってチェックする
            switch (addressBytes[0])
            {
                // クラスAプライベートIPは「10.0.0.0～10.255.255.255」
                case 10:
                    isPrivate = true;
                    break;
                // クラスBプライベートIPは「172.16.0.0～172.31.255.255」
                case 172:
                    if (addressBytes[1] >= 0x10 && addressBytes[1] <= 0x1f)
                    {
                        isPrivate = true;
                    }
                    break;
                // クラスCプライベートIPは「192.168.0.0～192.168.255.255」
                case 192:
                    if (addressBytes[1] == 168)
                    {
                        isPrivate = true;
                    }
                    break;
                // リンクローカルIPは「169.254.0.0～169.254.255.255」
                case 169:
                    if (addressBytes[1] == 254)
                    {
                        isPrivate = true;
                    }
                    break;
                // ループバックIPは「127.0.0.1」
                case 127:
                    if (addressBytes[1] == 0 && addressBytes[2] == 0 && addressBytes[3] == 1)
                    {
                        isPrivate = true;
                    }
                    break;
            }

            // A first byte outside the switch, such as 8, leaves isPrivate false.
            return isPrivate;
        }
    }
}
