/*
 * Declares a device's identity and network settings as read-write properties, plus methods for its
 * display name and address, its application version and whether it can be connected to.
 * SecurityException adds nothing to Exception but its own type, so a caller can catch it apart
 * from other errors.
 */
using System;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces
{
    // ----------------------------------------------------------------------
    // Summary:
    //     What a device reports of itself when it answers a network search
    // ----------------------------------------------------------------------
    public interface IDevice_NetworkProperties
    {
        String DeviceName { get; set; }
        String DeviceUniqueID { get; set; }
        int ApplicationTypeID { get; set; }
        String ApplicationTypeName { get; set; }
        String HardwareVersion { get; set; }
        String NetworkName { get; set; }
        /// <summary>
        /// Unlike HardwareVersion, which is a string, the boot loader version is a System.Version,
        /// so it can be compared part by part.
        /// </summary>
        Version BootloaderVersion { get; set; }
        String DeviceNetwork_Address { get; set; }
        String DeviceNetwork_Mask { get; set; }
        String DeviceNetwork_Gateway { get; set; }
        int DeviceNetwork_AddressSettings { get; set; }
        String DeviceNetwork_HostName { get; set; }
        String DeviceNetwork_DomainName { get; set; }
        int DeviceNetwork_DataPort { get; set; }
        int DeviceNetwork_MessagePort { get; set; }
        int DeviceNetwork_Search_TTL { get; set; }

        bool IsDeviceConnectable();
        String GetDisplayName();
        String GetDisplayAddress();
        String GetApplicationVersion();
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     Thrown when a device rejects the password that it was given
    // ----------------------------------------------------------------------
    public class SecurityException : Exception
    {
        /// <summary>
        /// Only a message is passed on to Exception; there is no constructor that takes an inner
        /// exception.
        /// </summary>
        public SecurityException(String strMessage) : base(strMessage)
        {
        }
    }
}
