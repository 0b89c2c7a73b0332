/*
 * Holds what one device reports about itself and its network settings, and converts between that
 * and the line-based text the devices exchange. FromMessage parses an answer into a new object,
 * filling the fields it has keys for and leaving missing or unreadable ones empty or zero.
 * ToMessage writes back only the nine network settings, under the same keys FromMessage reads for
 * them. Equality and hashing rest on the unique ID and address alone, so list searches and
 * dictionaries treat two answers from one device at one address as the same entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // ----------------------------------------------------------------------
    // Summary:
    //     Properties of one device as its answer to a search reports them
    //
    // Description:
    //     On the network a device describes itself as lines "Key=Value";
    //     FromMessage reads them, ToMessage writes them. An empty object
    //     stands for "the device that boots next".
    // ----------------------------------------------------------------------
    public class Device_NetworkProperties : IDevice_NetworkProperties
    {
        private String m_strDeviceName = "";
        private String m_strDeviceUniqueID = "";
        private int m_iApplicationTypeID = 0;
        private String m_strApplicationTypeName = "";
        private String m_strApplicationVersion = "";
        private String m_strHardwareVersion = "";
        private String m_strNetworkName = "";
        private bool m_bDeviceInUse = false;
        private Version m_oBootloaderVersion = new Version(0, 0, 0, 0);
        private String m_strAddress = "";
        private String m_strMask = "";
        private String m_strGateway = "";
        private int m_iAddressSettings = 0;
        private String m_strHostName = "";
        private String m_strDomainName = "";
        private int m_iDataPort = 0;
        private int m_iMessagePort = 0;
        private int m_iSearchTTL = 0;

        /// <summary>
        /// Like every string setter here, maps null to "", so the display helpers can concatenate
        /// these fields without null checks.
        /// </summary>
        public String DeviceName { get { return m_strDeviceName; } set { m_strDeviceName = value ?? ""; } }
        public String DeviceUniqueID { get { return m_strDeviceUniqueID; } set { m_strDeviceUniqueID = value ?? ""; } }
        public int ApplicationTypeID { get { return m_iApplicationTypeID; } set { m_iApplicationTypeID = value; } }
        public String ApplicationTypeName { get { return m_strApplicationTypeName; } set { m_strApplicationTypeName = value ?? ""; } }
        public String ApplicationVersion { get { return m_strApplicationVersion; } set { m_strApplicationVersion = value ?? ""; } }
        public String HardwareVersion { get { return m_strHardwareVersion; } set { m_strHardwareVersion = value ?? ""; } }
        public String NetworkName { get { return m_strNetworkName; } set { m_strNetworkName = value ?? ""; } }
        public bool DeviceInUse { get { return m_bDeviceInUse; } set { m_bDeviceInUse = value; } }
        public Version BootloaderVersion { get { return m_oBootloaderVersion; } set { m_oBootloaderVersion = value; } }
        public String DeviceNetwork_Address { get { return m_strAddress; } set { m_strAddress = value ?? ""; } }
        public String DeviceNetwork_Mask { get { return m_strMask; } set { m_strMask = value ?? ""; } }
        public String DeviceNetwork_Gateway { get { return m_strGateway; } set { m_strGateway = value ?? ""; } }
        public int DeviceNetwork_AddressSettings { get { return m_iAddressSettings; } set { m_iAddressSettings = value; } }
        public String DeviceNetwork_HostName { get { return m_strHostName; } set { m_strHostName = value ?? ""; } }
        public String DeviceNetwork_DomainName { get { return m_strDomainName; } set { m_strDomainName = value ?? ""; } }
        public int DeviceNetwork_DataPort { get { return m_iDataPort; } set { m_iDataPort = value; } }
        public int DeviceNetwork_MessagePort { get { return m_iMessagePort; } set { m_iMessagePort = value; } }
        public int DeviceNetwork_Search_TTL { get { return m_iSearchTTL; } set { m_iSearchTTL = value; } }

        public bool IsDeviceConnectable()
        {
            // A device that another client holds takes no connection.
            return !m_bDeviceInUse;
        }

        public String GetDisplayName()
        {
            // Example: name Box and address A give "Box (A)"; with both empty the result is " ()".
            return m_strDeviceName + " (" + m_strAddress + ")";
        }

        public String GetDisplayAddress()
        {
            // InvariantCulture keeps the port as plain digits. Example: address A, port 5000 and
            // host name box1 give "A:5000 (box1)"; with no host name the text ends after the port.
            String strAddress = m_strAddress + ":" + m_iMessagePort.ToString(CultureInfo.InvariantCulture);
            if (m_strHostName.Length > 0)
            {
                strAddress += " (" + m_strHostName + ")";
            }
            return strAddress;
        }

        public String GetApplicationVersion()
        {
            return m_strApplicationVersion;
        }

        // Two answers are the same device when its unique ID and its address agree.
        public override bool Equals(object obj)
        {
            IDevice_NetworkProperties oOther = obj as IDevice_NetworkProperties;
            // Accepts any IDevice_NetworkProperties, not only this class; the == comparisons are
            // ordinal and case-sensitive, so IDs that differ only in case count as different
            // devices.
            return oOther != null && oOther.DeviceUniqueID == m_strDeviceUniqueID
                && oOther.DeviceNetwork_Address == m_strAddress;
        }

        public override int GetHashCode()
        {
            // Built from the same two values Equals compares, so equal objects get equal hash
            // codes, as Dictionary and HashSet require.
            return (m_strDeviceUniqueID + "@" + m_strAddress).GetHashCode();
        }

        // ------------------------------------------------------------
        // Summary:
        //      The network settings of oSettings as lines "Key=Value"
        //
        public static String ToMessage(IDevice_NetworkProperties oSettings)
        {
            StringBuilder oText = new StringBuilder();
            // Each line ends with '\n', the last one included; FromMessage skips the empty piece
            // that follows it because that piece has no '='.
            oText.Append("Address=").Append(oSettings.DeviceNetwork_Address).Append('\n');
            oText.Append("Mask=").Append(oSettings.DeviceNetwork_Mask).Append('\n');
            oText.Append("Gateway=").Append(oSettings.DeviceNetwork_Gateway).Append('\n');
            oText.Append("AddressSettings=").Append(oSettings.DeviceNetwork_AddressSettings).Append('\n');
            oText.Append("HostName=").Append(oSettings.DeviceNetwork_HostName).Append('\n');
            oText.Append("DomainName=").Append(oSettings.DeviceNetwork_DomainName).Append('\n');
            oText.Append("DataPort=").Append(oSettings.DeviceNetwork_DataPort).Append('\n');
            oText.Append("MessagePort=").Append(oSettings.DeviceNetwork_MessagePort).Append('\n');
            oText.Append("SearchTTL=").Append(oSettings.DeviceNetwork_Search_TTL).Append('\n');
            return oText.ToString();
        }

        // ------------------------------------------------------------
        // Summary:
        //      Reads a device's answer to a search
        //
        public static Device_NetworkProperties FromMessage(String strMessage)
        {
            Dictionary<String, String> oValues = new Dictionary<String, String>();
            // strMessage must not be null, since Split is called on it; lines ending in "\r\n"
            // also work because the trailing '\r' is trimmed from each value.
            foreach (String strLine in strMessage.Split('\n'))
            {
                int iPos = strLine.IndexOf('=');
                // iPos > 0 skips lines without '=' (IndexOf gives -1) and lines that start with
                // '=' and so have no key. Only the first '=' splits, so "Key=a=b" stores "a=b".
                if (iPos > 0)
                {
                    // A key repeated in the message keeps its last value; keys match
                    // case-sensitively and are not trimmed, so " Address=x" is not found as
                    // Address.
                    oValues[strLine.Substring(0, iPos)] = strLine.Substring(iPos + 1).TrimEnd('\r');
                }
            }
            Func<String, String> Text = (strKey) => oValues.ContainsKey(strKey) ? oValues[strKey] : "";
            // TryParse leaves 0 on failure, so a missing or non-numeric value gives 0; for example
            // "DataPort=abc" yields DataPort 0.
            Func<String, int> Number = (strKey) => { int iValue; int.TryParse(Text(strKey), out iValue); return iValue; };

            Device_NetworkProperties oDevice = new Device_NetworkProperties();
            oDevice.DeviceName = Text("DeviceName");
            // Some message keys differ from the property names: UniqueID, FirmwareVersion and
            // InUse.
            oDevice.DeviceUniqueID = Text("UniqueID");
            oDevice.ApplicationTypeID = Number("ApplicationTypeID");
            oDevice.ApplicationTypeName = Text("ApplicationTypeName");
            oDevice.ApplicationVersion = Text("FirmwareVersion");
            oDevice.HardwareVersion = Text("HardwareVersion");
            oDevice.NetworkName = Text("NetworkName");
            // Only the exact text "1" means in use; "true", "01" or a missing key leave the device
            // connectable.
            oDevice.DeviceInUse = Text("InUse") == "1";
            oDevice.DeviceNetwork_Address = Text("Address");
            oDevice.DeviceNetwork_Mask = Text("Mask");
            oDevice.DeviceNetwork_Gateway = Text("Gateway");
            oDevice.DeviceNetwork_AddressSettings = Number("AddressSettings");
            oDevice.DeviceNetwork_HostName = Text("HostName");
            oDevice.DeviceNetwork_DomainName = Text("DomainName");
            oDevice.DeviceNetwork_DataPort = Number("DataPort");
            oDevice.DeviceNetwork_MessagePort = Number("MessagePort");
            oDevice.DeviceNetwork_Search_TTL = Number("SearchTTL");
            // BootloaderVersion is not read from the message and keeps its initial 0.0.0.0.
            return oDevice;
        }
    }

    // The devices that a search found.
    public class Device_NetworkPropertyList : List<IDevice_NetworkProperties>
    {
    }
}
