using System.Management;

namespace CH_BootLoader
{
    /// <summary>
    /// Network adapter configuration through WMI.
    /// </summary>
    public class IPConfig
    {
        /// <summary>
        /// Releases the DHCP lease of every IP-enabled adapter that uses DHCP, as
        /// "ipconfig /release" does.
        /// </summary>
        public void release()
        {
            ManagementClass adapters = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject adapter in adapters.GetInstances())
            {
                if ((bool)adapter["IPEnabled"] && (bool)adapter["DHCPEnabled"])
                {
                    adapter.InvokeMethod("ReleaseDHCPLease", null);
                }
            }
        }
    }
}
