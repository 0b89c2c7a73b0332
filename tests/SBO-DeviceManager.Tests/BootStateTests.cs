using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.StandAloneDeviceManager;
using static SboDeviceManager.Tests.TestSupport;

namespace SboDeviceManager.Tests
{
    // Jobs through the boot-state connection: network settings of the device
    // that boots next, firmware, backup and add-in.
    public class BootStateTests
    {
        /// <summary>
        /// Expected parts of message boxes: Message checks them with Assert.Contains, so each only
        /// has to appear somewhere in the box's text.
        /// </summary>
        private const String ChooseByBoot = "No device was selected from the list.";
        private const String RequestReboot = "To make this connection the device must be restarted.";

        /// <summary>
        /// Builds an answer for the network dialog reached through the boot state. It asserts the
        /// dialog type and that address setting is disabled, lets oEdit read or change fields, then
        /// presses OK. A failed assertion inside is caught by AnswerModals, which records it and
        /// cancels the dialog.
        /// </summary>
        private static Action<Form> NetworkDialog(Action<Device_ChangeNetworkSettings_Dlg> oEdit)
        {
            return (oForm) =>
            {
                Device_ChangeNetworkSettings_Dlg oDialog = Assert.IsType<Device_ChangeNetworkSettings_Dlg>(oForm);
                Assert.True(oDialog.DisableAddressSetting);
                oEdit(oDialog);
                Field<Button>(oDialog, "m_oBtnOK").PerformClick();
            };
        }

        [Fact]
        public void NetworkWithoutSelection_WritesTheEditedConfigBlocks_AndTheNextSearchListsThem()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                oStandIn.WaitUntilBooted();
                // Answers in order: the notice that no device is selected, then the restart
                // request whose OK power-cycles SBO-1 while the box is still open, then the
                // dialog, then the success message. A missing or extra modal fails the test.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeNetwork"),
                    Message(ChooseByBoot),
                    Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-1")),
                    NetworkDialog((oDialog) =>
                    {
                        // The fields start from SBO-1's current address, host name and message
                        // port before they are edited.
                        Assert.Equal("127.0.0.11", Field<TextBox>(oDialog, "m_oTxtAddress").Text);
                        Assert.Equal("sbo-one", Field<TextBox>(oDialog, "m_oTxtHostName").Text);
                        Assert.Equal(17410, Field<NumericUpDown>(oDialog, "m_oNumMessagePort").Value);
                        Field<TextBox>(oDialog, "m_oTxtAddress").Text = "127.0.0.31";
                        Field<TextBox>(oDialog, "m_oTxtHostName").Text = "moved";
                        Field<NumericUpDown>(oDialog, "m_oNumMessagePort").Value = 17419;
                    }),
                    Message("The network settings were changed successfully"));
                Assert.Equal("127.0.0.31:17419 (moved)", Row(oForm, "SBO-1").SubItems[1].Text);
            }
        }

        [Fact]
        public void NetworkWithoutSelection_OkWithoutChanges_LeavesBothBlocksByteForByte()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                oStandIn.WaitUntilBooted();
                SboDeviceStub.Device oDevice = oStandIn.Device("SBO-2");
                // Copies of both config blocks taken before the job, to compare with afterwards.
                byte[] oConfig0 = oDevice.ReadBlock(SboDeviceStub.Device.Config0);
                byte[] oConfig1 = oDevice.ReadBlock(SboDeviceStub.Device.Config1);
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeNetwork"),
                    Message(ChooseByBoot),
                    Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-2")),
                    NetworkDialog((oDialog) => Assert.Equal("127.0.0.12", Field<TextBox>(oDialog, "m_oTxtAddress").Text)),
                    Message("The network settings were changed successfully"));
                // OK with unchanged fields must leave both blocks equal to the copies taken before
                // the job.
                Assert.Equal(oConfig0, oDevice.ReadBlock(SboDeviceStub.Device.Config0));
                Assert.Equal(oConfig1, oDevice.ReadBlock(SboDeviceStub.Device.Config1));
            }
        }

        [Fact]
        public void NetworkWithoutSelection_ConfigBlockWithoutItsMarker_StopsBeforeTheDialog()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                oStandIn.WaitUntilBooted();
                SboDeviceStub.Device oDevice = oStandIn.Device("SBO-2");
                byte[] oConfig0 = oDevice.ReadBlock(SboDeviceStub.Device.Config0);
                System.Text.Encoding.ASCII.GetBytes("Other Config  ").CopyTo(oConfig0, 4);
                oDevice.WriteBlock(SboDeviceStub.Device.Config0, oConfig0);
                // The manager reports the received data as not correct and then the job as failed.
                // No network dialog opens, and the exact answer count proves it.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeNetwork"),
                    Message(ChooseByBoot),
                    Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-2")),
                    Message("The data received is not correct"),
                    Message("The network settings could not be changed"));
                // The refused block stays as the test wrote it, so the manager wrote nothing back.
                Assert.Equal(oConfig0, oDevice.ReadBlock(SboDeviceStub.Device.Config0));
            }
        }

        [Fact]
        public void NetworkWithoutSelection_WhenNoDeviceBoots_ShowsConnectionFailed()
        {
            using (StandIn oStandIn = new StandIn())
            using (MainForm oForm = OpenMainForm())
            {
                oStandIn.WaitUntilBooted();
                // The restart request is answered OK with no reboot, so no device enters its boot
                // state and the connection attempt fails.
                AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeNetwork"),
                    Message(ChooseByBoot),
                    Message(RequestReboot),
                    Message("The connection could not be made."),
                    Message("The network settings could not be changed"));
            }
        }

        [Fact]
        public void Firmware_Backup_AndAddIn_GoIntoAndOutOfTheDevicesFlashBlocks()
        {
            // A unique temp folder for the firmware, backup and add-in files. The finally block
            // deletes it even when an assertion fails.
            String strFolder = Path.Combine(Path.GetTempPath(), "sbo-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            try
            {
                using (StandIn oStandIn = new StandIn())
                using (MainForm oForm = OpenMainForm())
                {
                    oStandIn.WaitUntilBooted();
                    SboDeviceStub.Device oDevice = oStandIn.Device("SBO-1");
                    // 100000 bytes from a seeded Random: the same content every run, which a
                    // truncated or shifted transfer would not match.
                    byte[] oFirmware = new byte[100000];
                    new Random(1).NextBytes(oFirmware);
                    File.WriteAllBytes(Path.Combine(strFolder, "firmware.bin"), oFirmware);
                    // With SBO-1 selected, no "no device selected" notice comes. The file dialog
                    // opens first, then the restart request.
                    Row(oForm, "SBO-1").Selected = true;
                    AnswerModals(() => ClickToolBar(oForm, "m_oBtnChangeFirmware"),
                        ChooseFile(Path.Combine(strFolder, "firmware.bin")),
                        Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-1")),
                        Message("The data was transferred to the device successfully."));
                    // The firmware block must hold exactly the file's bytes.
                    Assert.Equal(oFirmware, oDevice.ReadBlock(DeviceManager.FirmwareBlockName));

                    // Selects SBO-1 again for the backup. The block is saved to backup.bin, chosen
                    // in the file dialog, and must equal the firmware just written.
                    Row(oForm, "SBO-1").Selected = true;
                    AnswerModals(() => ClickToolBar(oForm, "m_oBtnBackupFirmware"),
                        ChooseFile(Path.Combine(strFolder, "backup.bin")),
                        Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-1")),
                        Message("The backup of the firmware was saved."));
                    Assert.Equal(oFirmware, File.ReadAllBytes(Path.Combine(strFolder, "backup.bin")));

                    // With no selection the add-in goes to the device that boots next.
                    File.WriteAllText(Path.Combine(strFolder, "addin.bin"), "add-in of SBO-1");
                    // Clearing the selection makes the add-in job show the "no device selected"
                    // notice before the file dialog.
                    Field<ListView>(oForm, "m_oLstVNetworkList").SelectedItems.Clear();
                    AnswerModals(() => ClickToolBar(oForm, "m_oBtnDownloadLicense"),
                        Message(ChooseByBoot),
                        ChooseFile(Path.Combine(strFolder, "addin.bin")),
                        Message(RequestReboot, DialogResult.OK, () => oStandIn.Reboot("SBO-1")),
                        Message("The data was transferred to the device successfully."));
                    // The add-in block must hold the file's bytes.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(strFolder, "addin.bin")), oDevice.ReadBlock(DeviceManager.AddInBlockName));
                }
            }
            finally
            {
                // Recursive delete removes the three files together with the folder.
                Directory.Delete(strFolder, true);
            }
        }
    }
}
