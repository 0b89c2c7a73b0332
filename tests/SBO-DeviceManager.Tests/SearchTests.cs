using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager;
using static SboDeviceManager.Tests.TestSupport;

namespace SboDeviceManager.Tests
{
    // Network search, search settings, the device list and its buttons, order info.
    public class SearchTests
    {
        /// <summary>
        /// Builds a list entry with mask 255.255.255.0. The gateway and the remaining fields keep
        /// their defaults.
        /// </summary>
        private static Device_NetworkProperties Device(String strName, int iType, String strUniqueID, String strAddress, bool bInUse = false)
        {
            Device_NetworkProperties oDevice = new Device_NetworkProperties();
            oDevice.DeviceName = strName;
            oDevice.ApplicationTypeID = iType;
            oDevice.DeviceUniqueID = strUniqueID;
            oDevice.DeviceNetwork_Address = strAddress;
            oDevice.DeviceNetwork_Mask = "255.255.255.0";
            oDevice.DeviceInUse = bInUse;
            return oDevice;
        }

        /// <summary>
        /// Replaces the contents of the form's private property list and calls
        /// UpdateControls(true), so the list view shows these entries without a search.
        /// </summary>
        private static void ShowDevices(MainForm oForm, params Device_NetworkProperties[] oDevices)
        {
            Device_NetworkPropertyList oList = Field<Device_NetworkPropertyList>(oForm, "m_oNetworkPropertyList");
            oList.Clear();
            oList.AddRange(oDevices);
            oForm.UpdateControls(true);
        }

        [Fact]
        public void Search_ListsTheStandInsDevicesWithTheirFields()
        {
            using (new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                Assert.Equal(3, Field<ListView>(oForm, "m_oLstVNetworkList").Items.Count);
                ListViewItem oRow = Row(oForm, "SBO-1");
                // Eight columns in order: name, "address:port (host name)", status, a text that is
                // empty for SBO-1 and reads "Hall 2" for SBO-3, type, then three further device
                // values.
                Assert.Equal(new[] { "SBO-1", "127.0.0.11:17410 (sbo-one)", "Connectable", "", "SBO-M", "1.3.0.1", "100200301", "2.0" },
                    oRow.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                // Connectable rows are drawn green and not connectable ones red.
                Assert.Equal(Color.FromKnownColor(KnownColor.Green), oRow.ForeColor);
                ListViewItem oHeld = Row(oForm, "SBO-3");
                Assert.Equal("Not connectable (connected to another user)", oHeld.SubItems[2].Text);
                Assert.Equal("Hall 2", oHeld.SubItems[3].Text);
                Assert.Equal(Color.FromKnownColor(KnownColor.Red), oHeld.ForeColor);

                // Unticking "display all" hides the held device without a new search.
                Field<CheckBox>(oForm, "m_oCBDisplayAll").Checked = false;
                // Row returns null when no row carries that name.
                Assert.Null(Row(oForm, "SBO-3"));
                Assert.NotNull(Row(oForm, "SBO-2"));
            }
        }

        [Fact]
        public void DeviceList_StatusFollowsReachabilityAndUniqueID()
        {
            using (MainForm oForm = OpenMainForm())
            {
                ShowDevices(oForm,
                    Device("NoID", 1, "", "127.0.0.20"),
                    Device("Away", 1, "7", "10.250.1.2"),
                    Device("AwayNoID", 1, "", "10.250.1.3"),
                    Device("Unparsed", 1, "8", "no address"));
                // A local-subnet address (127.x) without a unique ID allows only the password
                // change. An address off the local subnets with an ID allows everything but the
                // password change. Off-subnet without an ID allows nothing. An address that does
                // not parse still shows as connectable.
                Assert.Equal("Partly connectable (only for a password change)", Row(oForm, "NoID").SubItems[2].Text);
                Assert.Equal("Partly connectable (not for a password change)", Row(oForm, "Away").SubItems[2].Text);
                Assert.Equal("Not connectable (no matching or valid network settings)", Row(oForm, "AwayNoID").SubItems[2].Text);
                Assert.Equal(Color.FromKnownColor(KnownColor.Red), Row(oForm, "AwayNoID").ForeColor);
                Assert.Equal("Connectable", Row(oForm, "Unparsed").SubItems[2].Text);
            }
        }

        [Fact]
        public void Buttons_FollowTheSelectedDevice()
        {
            using (MainForm oForm = OpenMainForm())
            {
                ShowDevices(oForm,
                    Device("Type1", 1, "1", "127.0.0.21"),
                    Device("Type1NoID", 1, "", "127.0.0.22"),
                    Device("Type1Away", 1, "3", "10.250.1.4"),
                    Device("Type2", 2, "4", "127.0.0.23"),
                    Device("Held", 1, "5", "127.0.0.24", true));
                // Selects the named row, or keeps the current selection for null. Returns a 1/0
                // string for the five toolbar buttons and the order-info item, in the order of the
                // comment below.
                Func<String, String> Buttons = (strName) =>
                {
                    if (strName != null) Row(oForm, strName).Selected = true;
                    return String.Join(",", new[] { "m_oBtnChangePassword", "m_oBtnChangeNetwork", "m_oBtnChangeFirmware", "m_oBtnBackupFirmware", "m_oBtnDownloadLicense" }
                        .Select(b => Field<ToolBarButton>(oForm, b).Enabled ? "1" : "0"))
                        + "," + (Field<MenuItem>(oForm, "m_oMnuItem_OrderInfo").Enabled ? "1" : "0");
                };
                // password, network, firmware, backup, add-in, order info
                Assert.Equal("0,1,1,1,1,0", Buttons(null));
                Assert.Equal("1,1,1,1,1,0", Buttons("Type1"));
                // No unique ID enables only the password change, and an unreachable device enables
                // everything but it. Type 2 adds order info but not the password change, and a
                // device in use by another user enables nothing.
                Assert.Equal("1,0,0,0,0,0", Buttons("Type1NoID"));
                Assert.Equal("0,1,1,1,1,0", Buttons("Type1Away"));
                Assert.Equal("0,1,1,1,1,1", Buttons("Type2"));
                Assert.Equal("0,0,0,0,0,0", Buttons("Held"));
            }
        }

        [Fact]
        public void Settings_OkSavesWhatANewPlugInReads_AndSearchesAgain_CancelKeepsThem()
        {
            using (new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                // Clearing the rows first shows that the three rows afterwards come from the
                // search started by OK.
                Field<ListView>(oForm, "m_oLstVNetworkList").Items.Clear();
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnFindAddDeviceProperties"), (oDialog) =>
                {
                    Assert.IsType<NetworkDiscovery_Properties_Dlg>(oDialog);
                    Field<NumericUpDown>(oDialog, "m_oNumTTL").Value = 2;
                    Field<Button>(oDialog, "m_oBtnOK").PerformClick();
                });
                Assert.Equal(3, Field<ListView>(oForm, "m_oLstVNetworkList").Items.Count);

                // A fresh plug-in that loads its preferences sees what OK saved: no broadcast, the
                // local address and TTL 2.
                PlugInModule_StandAloneDeviceManager oNewPlugIn = new PlugInModule_StandAloneDeviceManager();
                oNewPlugIn.Preferences.Load(oNewPlugIn);
                Assert.False(oNewPlugIn.Preferences.SearchBroadcast);
                Assert.Equal("127.0.0.1", oNewPlugIn.Preferences.SearchAddress);
                Assert.Equal(2, oNewPlugIn.Preferences.SearchTTL);

                // Called directly, the change returns false on Cancel, and the registry keeps the
                // saved address instead of the one typed.
                AnswerModals(() => Assert.False(oForm.PlugInModule.ActiveDeviceManager.NetworkDiscovery_ChangeProperties()), (oDialog) =>
                {
                    Field<TextBox>(oDialog, "m_oTxtAddress").Text = "127.0.0.99";
                    Field<Button>(oDialog, "m_oBtnCancel").PerformClick();
                });
                Assert.Equal("127.0.0.1", oNewPlugIn.RegistryRead("SearchAddress"));
            }
        }

        [Fact]
        public void OrderInfo_PutsTheSelectedDevicesDataOnTheClipboard()
        {
            using (new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                // The clipboard gets six lines joined by CRLF, two of them empty for SBO-2.
                Row(oForm, "SBO-2").Selected = true;
                Field<MenuItem>(oForm, "m_oMnuItem_OrderInfo").PerformClick();
                Assert.Equal("100200302\r\n\r\n\r\nSBO-IO\r\n2.1.0.4\r\n1.1", Clipboard.GetText());
            }
        }

        [Fact]
        public void Search_WithNoDeviceOrABadAddress_ShowsItsMessage()
        {
            using (MainForm oForm = OpenMainForm())
            {
                Field<CheckBox>(oForm, "m_oCBDisplayAll").Checked = false;
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnFindAddDevice"), Message("No device was found over Ethernet."));

                // An address that does not parse makes the search fail with an error message. The
                // finally block restores the search settings, because the registry key is shared
                // with later tests.
                oForm.PlugInModule.RegistryWrite("SearchAddress", "not.an.address");
                try
                {
                    AnswerModals(() => ClickToolBar(oForm, "m_oBtnFindAddDevice"), Message("Error while searching for devices: "));
                }
                finally
                {
                    PointSearchAtThisMachine();
                }
            }
        }

        [Fact]
        public void IsHostReachable_WhenALocalInterfaceSharesTheSubnetOfDeviceOrGateway()
        {
            IPAddress oMask = IPAddress.Parse("255.255.255.0");
            Assert.True(NetworkUtils.IsHostReachable(IPAddress.Parse("127.0.0.77"), IPAddress.Parse("255.0.0.0"), IPAddress.Any));
            Assert.False(NetworkUtils.IsHostReachable(IPAddress.Parse("10.250.1.2"), oMask, IPAddress.Any));
            Assert.True(NetworkUtils.IsHostReachable(IPAddress.Parse("10.250.1.2"), IPAddress.Parse("255.0.0.0"), IPAddress.Parse("127.0.0.1")));
        }
    }
}
