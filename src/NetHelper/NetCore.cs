/*
 * Reads adapter settings from the WMI class Win32_NetworkAdapterConfiguration and shapes them into
 * simple records: a full per-adapter dump for display, address and mask pairs with a matching
 * gateway attached, and a list of MAC addresses. It also gets the public address by downloading a
 * web page and cutting out the text between its first h2 tags. OnlineTestPingResult and
 * PingSettings hold one ping target's state and options for the list-view style selector and
 * converter. Every method is static and synchronous, and each call queries WMI again, so nothing
 * is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;

using System.Net;
using System.Net.Sockets;
using System.Windows;

namespace MelvoDor.NetworkAssistant.NetHelper
{
    /// <summary>
    /// One adapter as shown to the user, with each multi-valued WMI field flattened into a single
    /// string joined by " | ".
    /// </summary>
    public class NetworkAdapterInfo
    {
        public string NetworkAdapterName { get; set; }
        public string IPAddress { get; set; }
        public string IPSubnet { get; set; }
        public string MACAddress { get; set; }
        public string DefaultIPGateway { get; set; }
        public string DHCPEnabled { get; set; }

        /// <summary>
        /// Holds every non-null WMI property of the adapter as "Name=value" in enumeration order,
        /// and starts initialised so callers can add to it without a null check.
        /// </summary>
        public List<string> Details { get; set; } = new List<string>();
    }

    /// <summary>
    /// Row model for one ping target. Result drives the row colours and the label in the list
    /// views, and AvgTime and TTL also expose their backing fields as public fields.
    /// </summary>
    public class OnlineTestPingResult
    {
        private int m_Index;

        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }
        private Guid m_Token;

        public Guid Token
        {
            get { return m_Token; }
            set { m_Token = value; }
        }
        private string m_IPAddress;

        public string IPAddress
        {
            get { return m_IPAddress; }
            set { m_IPAddress = value; }
        }
        private OnlineTestPingResult_PingStatus m_PingStatus;

        public OnlineTestPingResult_PingStatus PingStatus
        {
            get { return m_PingStatus; }
            set { m_PingStatus = value; }
        }
        private string m_Note;

        public string Note
        {
            get { return m_Note; }
            set { m_Note = value; }
        }
        private OnlineTestPingResult_Result m_Result;

        public OnlineTestPingResult_Result Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }
        /// <summary>
        /// Each result starts with its own PingSettings, whose numbers are all zero and whose
        /// PingData is null until set.
        /// </summary>
        private PingSettings m_PingSettings = new PingSettings();

        public PingSettings PingSettings
        {
            get { return m_PingSettings; }
            set { m_PingSettings = value; }
        }
        public long m_AvgTime;

        public long AvgTime
        {
            get { return m_AvgTime; }
            set { m_AvgTime = value; }
        }
        public int m_TTL;

        public int TTL
        {
            get { return m_TTL; }
            set { m_TTL = value; }
        }
    }
    public class PingSettings
    {
        public int PingTimeout { get; set; }
        public int PingDelay { get; set; }
        public int PingMaxTtl { get; set; }
        public string PingData { get; set; }
        public int PingCount { get; set; }
    }

    /// <summary>
    /// One address with its mask and the gateway judged to belong to it. Empty strings, not null,
    /// mean absent, and GetDefaultLocalNetworkInfos relies on this.
    /// </summary>
    public class LocalNetworkInfo
    {
        public string IPAddress { get; set; } = String.Empty;
        public string IPSubnet { get; set; } = String.Empty;
        public string DefaultIPGateway { get; set; } = String.Empty;
    }

    public class NetCore
    {
        public static string EthernetAddress()
        {
            // Returns the MAC of the first IP-enabled adapter found.
            return EthernetAddress(0);
        }
        public static string EthernetAddress(int Index)
        {
            // Index must be below 10 or the count of IP-enabled adapters, whichever is larger, or
            // this throws IndexOutOfRangeException, and slots past the adapters found hold null.
            return EthernetAddressList()[Index];
        }
        public static string[] EthernetAddressList()
        {
            //获取以太网卡MAC地址
            string[] macAddresses = new string[10];
            // i counts IP-enabled adapters and is the next free slot in the array, which starts
            // with ten slots and grows by one for each IP-enabled adapter past the tenth.
            int i = 0;
            //获取网卡硬件地址
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject mo in mc.GetInstances())
            {
                if ((bool)mo["IPEnabled"] == true)
                {
                    // MAC strings are lower-cased, so "00:1A:2B" comes back as "00:1a:2b".
                    if (i >= macAddresses.Length) Array.Resize(ref macAddresses, i + 1);
                    macAddresses[i] = mo["MacAddress"].ToString().ToLower();
                    i++;
                }
            }
            mc.Dispose();
            return macAddresses;
        }

        public static LocalNetworkInfo GetDefaultLocalNetworkInfos()
        {
            // Returns the first entry whose gateway was filled in, or null when no address
            // received a gateway.
            return NetCore.GetLocalNetworkInfos().Find(n =>
            {
                return n.DefaultIPGateway != "";
            });
        }
        public static LocalNetworkInfo GetLocalNetworkInfos(int Index)
        {
            // Index must be below the count of the returned list.
            return NetCore.GetLocalNetworkInfos()[Index];
        }
        public static List<LocalNetworkInfo> GetLocalNetworkInfos()
        {
            List<LocalNetworkInfo> LocalNetworkInfoList = new List<LocalNetworkInfo>();

            ManagementClass mc;
            ManagementObjectCollection moc;
            mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            if (mc == null)
            {
                System.Windows.MessageBox.Show("mc == null");
                return null;
            }

            moc = mc.GetInstances();

            if (moc == null)
            {
                System.Windows.MessageBox.Show("moc == null");
                return null;
            }

            foreach (ManagementObject mo in moc)
            {
                // Adapters whose IPEnabled is null are reported in a message box and skipped,
                // which avoids failing the bool cast below.
                if (mo["IPEnabled"] == null)
                {
                    System.Windows.MessageBox.Show("mo[\"IPEnabled\"] == null");
                    continue;
                }

                if ((bool)mo["IPEnabled"] == true)
                {

                    System.Array addresses = (System.Array)(mo.Properties["IPAddress"].Value);
                    System.Array subnets = (System.Array)(mo.Properties["IPSubnet"].Value);
                    System.Array gateways = (System.Array)(mo.Properties["DefaultIPGateway"].Value);

                    // Only an adapter whose address, mask and gateway arrays are all non-null is
                    // used.
                    if (addresses != null && subnets != null && gateways != null)
                    {
                        // Addresses and masks are paired by position, so subnets must have at least
                        // as many entries as addresses. Spaces and line breaks are stripped from each
                        // value.
                        for (int i = 0; i < addresses.Length; i++)
                        {
                            LocalNetworkInfoList.Add(new LocalNetworkInfo()
                            {
                                IPAddress = addresses.GetValue(i).ToString().Replace(" ", "").Replace("\n", "").Replace("\r", ""),
                                IPSubnet = subnets.GetValue(i).ToString().Replace(" ", "").Replace("\n", "").Replace("\r", "")
                            });
                        }

                        for (int j = 0; j < gateways.Length; j++)
                        {
                            string addr = gateways.GetValue(j).ToString().Replace(" ", "").Replace("\n", "").Replace("\r", "");
                            int comparingValue = 0;
                            LocalNetworkInfo comparingLocalNetworkInfo = null;
                            foreach (var x in LocalNetworkInfoList)
                            {
                                var matchCount = MatchGateway(addr, x.IPAddress);
                                if (matchCount > comparingValue)
                                {
                                    comparingValue = matchCount;
                                    comparingLocalNetworkInfo = x;
                                }
                            }
                            if (comparingValue > 0)
                            {
                                comparingLocalNetworkInfo.DefaultIPGateway = addr;
                            }
                        }
                        // The loop stops after the first IP-enabled adapter that has all three
                        // arrays, so the list describes that one adapter only.
                        break;
                    }
                }
            }
            moc.Dispose();
            mc.Dispose();
            moc = null;
            mc = null;

            return LocalNetworkInfoList;
        }

        static int MatchGateway(string str1, string str2)
        {
            int matchCount = 0;
            int str1Len = str1.Length;
            int str2Len = str2.Length;
            int maxCount = str1Len < str2Len ? str1Len : str2Len;
            for (int i = 0; i < maxCount; i++)
            {
                if (str1[i] != str2[i])
                {
                    break;
                }
                matchCount++;
            }
            return matchCount;
        }

        /// <summary>
        /// Returns either the page's h2 text or, on any failure, the exception message, so callers
        /// get an address and an error in the same string.
        /// </summary>
        public static string GetWebIPAddress()
        {
            string ipadd = "";
            try
            {
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    webClient.Credentials = CredentialCache.DefaultCredentials;
                    byte[] result = webClient.DownloadData("http://www.net.cn/static/customercare/yourip.asp"); //从指定网站下载数据
                    // Encoding.Default on .NET Framework is the system ANSI code page, so the page
                    // is decoded with whatever code page the PC uses.
                    String str = System.Text.Encoding.Default.GetString(result);          //如果获取网站页面采用的是GB2312，则使用这句
                    int first = str.IndexOf("<h2>");
                    int last = str.IndexOf("</h2>", first);
                    ipadd = str.Substring(first + 4, last - first - 4);
                    return ipadd;
                }
            }
            catch (System.Exception exp)
            {
                if (exp is System.Net.WebException)
                {
                    return (exp as System.Net.WebException).Message;
                }
                return exp.Message;
            }
        }

        /// <summary>
        /// Returns one record per WMI configuration object, including adapters without IP enabled,
        /// with every property copied into Details.
        /// </summary>
        public static List<NetworkAdapterInfo> GetNetworkAdapterConfiguration()
        {
            List<NetworkAdapterInfo> ret = new List<NetworkAdapterInfo>();
            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM " + "Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection queryCollection = query.Get();
            // Each WMI object gets its own record, so properties enumerated before Caption stay
            // with their adapter.
            foreach (ManagementObject mo in queryCollection)
            {
                NetworkAdapterInfo tmpNetworkAdapterInfo = new NetworkAdapterInfo();
                string stringDelimiter=" | ";
                foreach (PropertyData data in mo.Properties)
                {
                    // Properties with a null value are left out of both the named fields and
                    // Details.
                    if (data == null ||data.Name == null ||data.Value ==null)
                    {
                        continue;
                    }

                    // Names are matched lower-cased, so the casing WMI uses does not matter, while
                    // Details keeps the original name.
                    string name = data.Name.ToLower();
                    switch (name)
                    {
                        case "caption":
                            tmpNetworkAdapterInfo.NetworkAdapterName = data.Value.ToString();
                            break;
                        case "ipaddress":
                            if(data.Value is String[]){
                                string joined = String.Empty;
                                string[] values = data.Value as String[];
                                if (values.Count() > 0)
                                {
                                    foreach (var v in values)
                                    {
                                        joined += stringDelimiter + v;
                                    }
                                    joined=joined.Remove(0, stringDelimiter.Length);
                                }
                                tmpNetworkAdapterInfo.IPAddress = joined;
                            }else{
                                tmpNetworkAdapterInfo.IPAddress = data.Value.ToString();
                            }
                            
                            break;
                        case "ipsubnet":
                            if(data.Value is String[]){
                                string joined = String.Empty;
                                string[] values = data.Value as String[];
                                if (values.Count() > 0)
                                {
                                    foreach (var v in values)
                                    {
                                        joined += stringDelimiter + v;
                                    }
                                    joined=joined.Remove(0, stringDelimiter.Length);
                                }
                                tmpNetworkAdapterInfo.IPSubnet = joined;
                            }else{
                                tmpNetworkAdapterInfo.IPSubnet = data.Value.ToString();
                            }
                            break;
                        case "macaddress":
                            tmpNetworkAdapterInfo.MACAddress = data.Value.ToString();
                            break;
                        case "defaultipgateway":
                            if(data.Value is String[]){
                                string joined = String.Empty;
                                string[] values = data.Value as String[];
                                if (values.Count() > 0)
                                {
                                    foreach (var v in values)
                                    {
                                        joined += stringDelimiter +v;
                                    }
                                    joined=joined.Remove(0, stringDelimiter.Length);
                                }
                                tmpNetworkAdapterInfo.DefaultIPGateway = joined;
                            }else{
                                tmpNetworkAdapterInfo.DefaultIPGateway = data.Value.ToString();
                            }
                            break;
                        case "dhcpenabled":
                            // DHCPEnabled becomes "是" or "否", the same labels
                            // ListViewValueConverter_OnlineTestPingResult.ConvertBack maps to true
                            // or false. Any other text gives an empty string.
                            var dhcpEnabled = data.Value.ToString().Replace(" ", "").ToLower();
                            if (dhcpEnabled == "true")
                            {
                                tmpNetworkAdapterInfo.DHCPEnabled = "是";
                            }
                            else if (dhcpEnabled == "false")
                            {
                                tmpNetworkAdapterInfo.DHCPEnabled = "否";
                            }
                            else
                            {
                                tmpNetworkAdapterInfo.DHCPEnabled = "";
                            }
                            break;
                        default:
                            break;
                    }
                    // incase data is array
                    if (data.Value is String[])
                    {
                        string joined = String.Empty;
                        string[] values = data.Value as String[];
                        if (values.Count() > 0)
                        {
                            foreach (var v in values)
                            {
                                joined += stringDelimiter + v;
                            }
                            joined = joined.Remove(0, stringDelimiter.Length);
                        }
                        // Array properties beyond the named five are joined the same way before
                        // going into Details.
                        tmpNetworkAdapterInfo.Details.Add(data.Name + "=" + joined);
                    }
                    else
                    {
                        tmpNetworkAdapterInfo.Details.Add(data.Name + "=" + data.Value.ToString());
                    }
                }
                // The record is added once per WMI object, after all of its properties have been
                // read.
                ret.Add(tmpNetworkAdapterInfo);
            }
            queryCollection.Dispose();
            query.Dispose();
            return ret;
        }
    }
}
