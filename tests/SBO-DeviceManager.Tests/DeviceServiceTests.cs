using System;
using System.Windows.Forms;
using Xunit;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager;
using static SboDeviceManager.Tests.TestSupport;

namespace SboDeviceManager.Tests
{
    // Password and network settings of a selected device, over its message port.
    public class DeviceServiceTests
    {
        /// <summary>
        /// Answer that fills the old, new and repeated password fields and presses OK. The dialog
        /// type is asserted, so a different modal fails here.
        /// </summary>
        private static Action<Form> PasswordDialog(String strOld, String strNew, String strRepeat)
        {
            return (oDialog) =>
            {
                Assert.IsType<Device_ChangePassword_Dlg>(oDialog);
                Field<TextBox>(oDialog, "m_oTxtOld").Text = strOld;
                Field<TextBox>(oDialog, "m_oTxtNew").Text = strNew;
                Field<TextBox>(oDialog, "m_oTxtRepeat").Text = strRepeat;
                Field<Button>(oDialog, "m_oBtnOK").PerformClick();
            };
        }

        [Fact]
        public void Password_ChangedWithTheRightOldPassword_RefusedWithAWrongOne()
        {
            // Unlike the boot-state tests there is no WaitUntilBooted: nothing here waits for a
            // device to restart.
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                Row(oForm, "SBO-1").Selected = true;
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangePassword"),
                    PasswordDialog("sbo-one", "new-secret", "new-secret"),
                    Message("The password was changed successfully."));
                Assert.Equal("new-secret", oStandIn.Device("SBO-1").Password);

                // Second attempt with the old password, which no longer matches. The device
                // refuses it and keeps the password set just before.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangePassword"),
                    PasswordDialog("sbo-one", "other", "other"),
                    Message("The old password was not accepted."));
                Assert.Equal("new-secret", oStandIn.Device("SBO-1").Password);

                // The dialog keeps itself open while the two new entries differ.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangePassword"),
                    PasswordDialog("new-secret", "a", "b"),
                    Message("The two entries of the new password do not match."),
                    (oDialog) => Field<Button>(oDialog, "m_oBtnCancel").PerformClick(),
                    Message("The password was not changed."));
            }
        }

        [Fact]
        public void Password_ToAStoppedDevice_ShowsTheConnectionError()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                Row(oForm, "SBO-1").Selected = true;
                // The device powers down after the search, so its row is still listed and
                // selectable but the connection fails. Only the end of the message is matched.
                oStandIn.Device("SBO-1").PowerDown();
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangePassword"),
                    PasswordDialog("sbo-one", "x", "x"),
                    Message(" could not be connected"));
            }
        }

        [Fact]
        public void NetworkSettings_ChangedThroughTheService_ShowInTheNextSearch()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                Row(oForm, "SBO-1").Selected = true;
                // No boot-state messages: with a device selected the dialog opens directly, and OK
                // applies the change without a success box. Any further modal would be recorded as
                // a failure.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeNetwork"), (oDialog) =>
                {
                    Assert.IsType<Device_ChangeNetworkSettings_Dlg>(oDialog);
                    Assert.Equal("127.0.0.11", Field<TextBox>(oDialog, "m_oTxtAddress").Text);
                    Field<TextBox>(oDialog, "m_oTxtHostName").Text = "line-7";
                    Field<NumericUpDown>(oDialog, "m_oNumMessagePort").Value = 17415;
                    Field<Button>(oDialog, "m_oBtnOK").PerformClick();
                });
                Assert.Equal("127.0.0.11:17415 (line-7)", Row(oForm, "SBO-1").SubItems[1].Text);
                Assert.Equal(17415, oStandIn.Device("SBO-1").MessagePort);
            }
        }

        [Fact]
        public void NetworkDialog_RefusesAnAddressThatDoesNotParse_AndCancelChangesNothing()
        {
            Device_NetworkProperties oDevice = new Device_NetworkProperties();
            oDevice.DeviceNetwork_Address = "127.0.0.11";
            oDevice.DeviceNetwork_Mask = "255.0.0.0";
            oDevice.DeviceNetwork_Gateway = "0.0.0.0";
            PlugInModule_StandAloneDeviceManager oPlugIn = new PlugInModule_StandAloneDeviceManager();
            Device_ChangeNetworkSettings_Dlg oDialog = new Device_ChangeNetworkSettings_Dlg(oDevice, oPlugIn.ActiveDeviceManager);
            // The first answer enters a three-part mask and a gateway that is no address, then
            // presses OK. The validation message follows while the dialog stays open, and the
            // third answer cancels it.
            AnswerModals(() => oDialog.ShowDialog(), (oShown) =>
                {
                    Field<TextBox>(oShown, "m_oTxtMask").Text = "255.0.0";
                    Field<TextBox>(oShown, "m_oTxtGateway").Text = "gateway";
                    Field<Button>(oShown, "m_oBtnOK").PerformClick();
                },
                Message("Address, subnet mask and gateway must be valid IP addresses."),
                (oShown) => Field<Button>(oShown, "m_oBtnCancel").PerformClick());
            // Cancel leaves the properties object at the values it had before the dialog.
            Assert.Equal("255.0.0.0", oDevice.DeviceNetwork_Mask);
            Assert.Equal("0.0.0.0", oDevice.DeviceNetwork_Gateway);
        }
    }
}
