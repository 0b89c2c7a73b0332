using System;
using System.Windows.Forms;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces
{
    // ----------------------------------------------------------------------
    // Summary:
    //     What the device manager, its dialogs and the firmware classes use of
    //     the program that hosts the plug-in.
    // ----------------------------------------------------------------------
    public interface IDevicePlugInModule_SBOX_M
    {
        string Translate(String strID, String strDefault);
        String Language { get; set; }
        MultiSequenz ActiveMultiSequenz { get; }
        DeviceManager ActiveDeviceManager { get; }
        Preferences Preferences { get; }
        String RegistryRead(String KeyName);
        bool RegistryWrite(String KeyName, Object Value);
        void AddHelpSupport(Object oObject);
        void RemoveHelpSupport(Object oObject);
    }

    // A device settings page of the host; this program supplies none.
    public interface ITabPage_DeviceSettings
    {
    }

    // An archive record page of the host; this program supplies none.
    public interface ITabPage_ArchiveRecord
    {
    }
}

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Help
{
    // A help host; the stand-alone program has no context help.
    public interface IHelp_Host
    {
    }

    // The help members that a plug-in module offers its forms.
    public interface IHelp_Host_V0102 : IHelp_Host
    {
        Object HelpDelegate { get; }
        bool CreateHelpSupport(String strHelpLinkPath, String strHelpFilesPath);
        IHelp_Host HelpHost { get; }
        void AddHelpSupport(Object oObject);
        void RemoveHelpSupport(Object oObject);
    }
}

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces.V0102
{
    // Version 0.1.0.2 of the plug-in module interface.
    public interface IDevicePlugInModule_SBOX_M_V0102 : Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces.IDevicePlugInModule_SBOX_M
    {
    }
}
