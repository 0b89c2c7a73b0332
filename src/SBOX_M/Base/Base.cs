using System;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // A toolbar button that MainForm finds by its Name.
    public class ToolBarButton_Named : ToolBarButton
    {
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     The active sequence of the host; it owns the device manager
    // ----------------------------------------------------------------------
    public class MultiSequenz
    {
        private DeviceManager m_oDeviceManager;

        public MultiSequenz(IDevicePlugInModule_SBOX_M itfHost)
        {
            m_oDeviceManager = new DeviceManager(itfHost);
        }

        public DeviceManager DeviceManager
        {
            get { return m_oDeviceManager; }
        }
    }

    // The stand-alone host keeps no archive of sequences.
    public class MultiSequenzList
    {
    }

    // The stand-alone host has no single sequences.
    public class SingleSequenz
    {
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     Search settings: broadcast or unicast, the address and the TTL
    //
    // Description:
    //     They are kept as strings through the host's RegistryRead and
    //     RegistryWrite.
    // ----------------------------------------------------------------------
    public class Preferences
    {
        private bool m_bSearchBroadcast = true;
        private String m_strSearchAddress = IPAddress.Broadcast.ToString();
        private int m_iSearchTTL = 4;

        public bool SearchBroadcast { get { return m_bSearchBroadcast; } set { m_bSearchBroadcast = value; } }
        public String SearchAddress { get { return m_strSearchAddress; } set { m_strSearchAddress = value; } }
        public int SearchTTL { get { return m_iSearchTTL; } set { m_iSearchTTL = value; } }

        public void Load(IDevicePlugInModule_SBOX_M itfHost)
        {
            String strValue = itfHost.RegistryRead("SearchBroadcast");
            if (strValue != null) m_bSearchBroadcast = strValue == "1";
            strValue = itfHost.RegistryRead("SearchAddress");
            if (strValue != null) m_strSearchAddress = strValue;
            strValue = itfHost.RegistryRead("SearchTTL");
            int iValue;
            if (strValue != null && int.TryParse(strValue, out iValue)) m_iSearchTTL = iValue;
        }

        public void Save(IDevicePlugInModule_SBOX_M itfHost)
        {
            itfHost.RegistryWrite("SearchBroadcast", m_bSearchBroadcast ? "1" : "0");
            itfHost.RegistryWrite("SearchAddress", m_strSearchAddress);
            itfHost.RegistryWrite("SearchTTL", m_iSearchTTL.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class NetworkUtils
    {
        // ------------------------------------------------------------
        // Summary:
        //      True when a local IPv4 interface lies in the device's subnet,
        //      or, with a gateway, in the gateway's.
        //
        public static bool IsHostReachable(IPAddress oAddress, IPAddress oMask, IPAddress oGateway)
        {
            long lMask = Utils.IPV4AddressToLong(oMask);
            long lDevice = Utils.IPV4AddressToLong(oAddress) & lMask;
            long lGateway = Utils.IPV4AddressToLong(oGateway);
            foreach (NetworkInterface oInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation oLocal in oInterface.GetIPProperties().UnicastAddresses)
                {
                    if (oLocal.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;
                    long lLocal = Utils.IPV4AddressToLong(oLocal.Address) & lMask;
                    if (lLocal == lDevice || (lGateway != 0 && lLocal == (lGateway & lMask)))
                        return true;
                }
            }
            return false;
        }
    }

    public class Utils
    {
        // The inverse of new IPAddress(long): the first octet is the lowest byte.
        public static long IPV4AddressToLong(IPAddress oAddress)
        {
            return BitConverter.ToUInt32(oAddress.GetAddressBytes(), 0);
        }
    }
}
