/*
 * The system information tab: OS, CPU and RAM read through System.Management, and one UIAdapInfo
 * per network adapter with its name, IP, MAC, speed and status.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dragon
{
    public partial class SysInfoPage : UserControl
    {
        /// <summary>
        /// 2^20 bytes. Integer division by it gives whole megabytes rounded down, e.g. 8589934592
        /// bytes becomes 8192 MB.
        /// </summary>
        private const int MEGABYTE = 1048576;
        SystemInfo systemInfo;

        public SysInfoPage(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;

            // Each WMI lookup goes through QueryFirst, so a failed query shows the caption with an
            // empty value instead of throwing.
            txtOS.Text = Properties.Resources.OS + ": " + QueryFirst("SELECT Caption FROM Win32_OperatingSystem", "Caption");
            txtCPU.Text = Properties.Resources.CPU + ": " + QueryFirst("SELECT Name FROM Win32_Processor", "Name");
            string ram = QueryFirst("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory");
            ulong bytes;
            // If the text does not parse, the raw text is shown instead, and that text is empty
            // when the query failed.
            txtRAM.Text = Properties.Resources.RAM + ": " + (ulong.TryParse(ram, out bytes) ? (bytes / MEGABYTE) + " MB" : ram);

            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only loopback adapters are skipped; every other adapter gets a tile, whether it
                // is up or down.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                // Only the first IPv4 unicast address is kept; an adapter with none gets an empty
                // IP text.
                UnicastIPAddressInformation ip = adapter.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                UIAdapInfo adapInfo = new UIAdapInfo();
                adapInfo.AdapterName = adapter.Description;
                adapInfo.IPAddr = ip == null ? string.Empty : ip.Address.ToString();
                // Each byte becomes two uppercase hex digits joined by hyphens, e.g. bytes 0, 17,
                // 34 give "00-11-22".
                adapInfo.MacAddr = string.Join("-", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                // Speed is in bits per second, and integer division gives whole Mbps, e.g.
                // 100000000 gives "100 Mbps".
                adapInfo.Speed = adapter.Speed / 1000000 + " Mbps";
                adapInfo.ConnectStatus = adapter.OperationalStatus.ToString();
                // The tile is green only when the status is Up; every other status is gray.
                adapInfo.RecAdpColor = adapter.OperationalStatus == OperationalStatus.Up ? Brushes.SeaGreen : Brushes.Gray;
                adapInfo.Margin = new System.Windows.Thickness(5);
                wpAdapters.Children.Add(adapInfo);
            }
        }

        /// <summary>
        /// The property of the first object that the query returns, or an empty text when the
        /// query fails or returns nothing.
        /// </summary>
        private static string QueryFirst(string query, string property)
        {
            // Any failure to create the searcher, run the query or read the property is swallowed
            // here, and the method falls through to the empty result.
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        // Returns on the first object, so any later objects are ignored.
                        // Convert.ToString turns a null property value into an empty string.
                        return Convert.ToString(item[property]);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when the query returns no objects or throws.
            return string.Empty;
        }
    }
}
