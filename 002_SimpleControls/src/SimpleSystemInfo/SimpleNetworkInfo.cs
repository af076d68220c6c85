/*
 * Static lookups of host, domain, user and adapter details through DNS, Environment and
 * NetworkInformation. The parameterless GetIPAddresses resolves the local host name through DNS.
 * One GetMacAddress overload collects every non-empty physical address. The other finds the
 * adapter that owns a given unicast address.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace SimpleControls.SimpleSystemInfo
{
    public class SimpleNetworkInfo
    {
        public static string GetHostName()
        {
            return Dns.GetHostName();
        }

        public static string GetDomainName()
        {
            // Taken from the machine's IP global properties, not from the user's domain that
            // GetUserDomainName reads from Environment.
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            return ipProperties.DomainName;
        }

        public static string[] GetIPAddresses()
        {
            return GetIPAddresses(GetHostName());
        }

        public static string[] GetIPAddresses(string hostName)
        {
            // Resolution goes through DNS, so failures throw from GetHostAddresses. Each address
            // becomes its ToString form, in the order returned.
            IPAddress[] ipList = Dns.GetHostAddresses(hostName);
            string[] strIpList = new string[ipList.Length];
            for (int i = 0; i < ipList.Length; i++)
            {
                strIpList[i] = ipList[i].ToString();
            }
            return strIpList;
        }

        public static string GetUserDomainName()
        {
            return Environment.UserDomainName;
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        // get all not empty mac addresses
        public static string[] GetMacAddress()
        {
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            string[] retMacAddresses = null;
            if (allNetworkInterfaces != null && allNetworkInterfaces.Length > 0)
            {
                // The first pass stores the string for every interface by index and counts the
                // non-empty ones, so the result can be sized exactly. An interface without a
                // hardware address gives an empty string.
                string[] macAddresses = new string[allNetworkInterfaces.Length];
                int macAddressesCounter = 0;
                for(int x=0; x<allNetworkInterfaces.Length; x++)
                {
                    System.Net.NetworkInformation.PhysicalAddress pa = allNetworkInterfaces[x].GetPhysicalAddress();
                    macAddresses[x] = pa.ToString();
                    if (!string.IsNullOrEmpty(macAddresses[x]))
                    {
                        macAddressesCounter++;
                    }
                }
                if (macAddressesCounter > 0)
                {
                    // The second pass copies only non-empty entries and keeps interface order.
                    // With three interfaces where the middle one is empty, the result has two
                    // entries.
                    retMacAddresses = new string[macAddressesCounter];
                    int retMacCounter = 0;
                    for (int x = 0; x < macAddresses.Length; x++)
                    {
                        if (!string.IsNullOrEmpty(macAddresses[x]))
                        {
                            retMacAddresses[retMacCounter] = macAddresses[x];
                            retMacCounter++;
                        }
                    }
                }
            }

            // Returns null, not an empty array, when there are no interfaces or none has an
            // address.
            return retMacAddresses;
        }

        // get mac address using Ip address
        public static string GetMacAddress(string ipAddress)
        {
            // Get all network interface info  
            NetworkInterface[] allNetworkInterfaces =NetworkInterface.GetAllNetworkInterfaces();
            string ret = null;
            // Query all data  
            if (allNetworkInterfaces != null && allNetworkInterfaces.Length > 0)
            {
                for (int i = 0; i < allNetworkInterfaces.Length; i++)
                {
                    // Take all unicast address information  
                    IPInterfaceProperties ipProperties = allNetworkInterfaces[i].GetIPProperties();
                    UnicastIPAddressInformationCollection uniCast = ipProperties.UnicastAddresses;
                    if (uniCast.Count > 0)
                    {
                        foreach (UnicastIPAddressInformation localIP in uniCast)
                        {
                            // Matches on the exact ToString text, so ipAddress must be written the
                            // way IPAddress.ToString writes it.
                            if (localIP.Address.ToString() == ipAddress)
                            {
                                ret = allNetworkInterfaces[i].GetPhysicalAddress().ToString();
                                // This break leaves only the inner loop; the check below ends the
                                // outer one.
                                break;
                            }
                        }
                    }
                    // An empty physical address does not stop the search, so a later interface
                    // holding the same address can replace it.
                    if (!string.IsNullOrEmpty(ret))
                    {
                        break;
                    }
                }
            }
            // Null when no interface holds the address.
            return ret;
        }
    }
}
