/*
 * Finds devices by a UDP search, sends password and network-settings requests to one device over
 * TCP, and moves firmware and add-in images to and from the device's flash. DeviceFind reloads the
 * Preferences and collects the answers into the caller's list. The service methods open a dialog
 * first and return false when the user cancels it. The flash services follow a fixed order: pick a
 * file, confirm the reboot prompt, Connect to the booting device, run the block transfer in a
 * progress window, and call DisconnectDevice once Connect has succeeded, whether the transfer
 * works or throws. All texts go through the host's Translate with German defaults.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Firmware;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base
{
    // ----------------------------------------------------------------------
    // Summary:
    //     Finds devices on the network and calls their services
    //
    // Description:
    //     Search: a datagram "SBO-SEARCH" to SearchPort at the address of the
    //     Preferences; each device answers "SBO-DEVICE" and lines "Key=Value".
    //     Services: a TCP request to the device's message port, a command line,
    //     lines "Key=Value" and an empty line; the device answers one line.
    //     Firmware, backup and add-in go through the boot-state connection
    //     (FirmwareList) to the device's flash blocks.
    // ----------------------------------------------------------------------
    public class DeviceManager
    {
        /// <summary>
        /// UDP port the search datagram is sent to. The answers are read on the sending client's
        /// own port, not on this one.
        /// </summary>
        public const int SearchPort = 17400;
        public const String SearchRequest = "SBO-SEARCH";
        public const String SearchAnswer = "SBO-DEVICE";
        public const String FirmwareBlockName = "Zallevia Firmware";
        public const String AddInBlockName = "Zallevia AddIn";
        public const uint RAMStartAddress = 0xA1C00000;
        /// <summary>
        /// Length of the whole search window. It is shared by all answers and does not restart with
        /// each one.
        /// </summary>
        private const int SearchTime_ms = 1000;
        /// <summary>
        /// Used both as the longest wait for the TCP connect and as the receive timeout for the
        /// answer line.
        /// </summary>
        private const int ServiceTimeout_ms = 5000;

        private IDevicePlugInModule_SBOX_M m_itfHost;

        public DeviceManager(IDevicePlugInModule_SBOX_M itfHost)
        {
            m_itfHost = itfHost;
        }

        /// <summary>
        /// These three pass calls through to the host, so dialogs that hold only the DeviceManager
        /// can reach help and translation.
        /// </summary>
        public void AddHelpSupport(Object oObject)
        {
            m_itfHost.AddHelpSupport(oObject);
        }

        public void RemoveHelpSupport(Object oObject)
        {
            m_itfHost.RemoveHelpSupport(oObject);
        }

        public String Translate(String strID, String strDefault)
        {
            return m_itfHost.Translate(strID, strDefault);
        }

        // ------------------------------------------------------------
        // Summary:
        //      Searches as the Preferences say and fills oList with the devices
        //      that answered within SearchTime_ms. A socket failure throws.
        //
        public int DeviceFind(Device_NetworkPropertyList oList)
        {
            Preferences oPreferences = m_itfHost.Preferences;
            // Reloads the stored settings on every search, so values saved by
            // NetworkDiscovery_ChangeProperties take effect at once. A SearchAddress that doesn't
            // parse makes IPAddress.Parse throw FormatException before any socket opens.
            oPreferences.Load(m_itfHost);
            IPEndPoint oTarget = new IPEndPoint(IPAddress.Parse(oPreferences.SearchAddress), SearchPort);

            // Bound to any local address and a free port, so the answers come back to this socket.
            // The using block closes it on every exit, including a throw.
            using (UdpClient oClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                oClient.EnableBroadcast = oPreferences.SearchBroadcast;
                // The stored int is narrowed to short for the socket's TTL; the default of 4
                // passes through unchanged.
                oClient.Ttl = (short)oPreferences.SearchTTL;
                byte[] oRequest = Encoding.ASCII.GetBytes(SearchRequest);
                oClient.Send(oRequest, oRequest.Length, oTarget);

                DateTime oEnd = DateTime.Now.AddMilliseconds(SearchTime_ms);
                TimeSpan oLeft;
                // Each pass polls only for the time left, in microseconds as Poll expects: with
                // 400 ms left it polls for 400000 µs. The loop ends when the deadline passes or
                // when a poll runs out with nothing to read.
                while ((oLeft = oEnd - DateTime.Now) > TimeSpan.Zero
                    && oClient.Client.Poll((int)oLeft.TotalMilliseconds * 1000, SelectMode.SelectRead))
                {
                    IPEndPoint oFrom = null;
                    String strAnswer = Encoding.UTF8.GetString(oClient.Receive(ref oFrom));
                    // Only datagrams whose first line is exactly SBO-DEVICE are parsed; other
                    // datagrams are dropped.
                    if (strAnswer.StartsWith(SearchAnswer + "\n"))
                    {
                        oList.Add(Device_NetworkProperties.FromMessage(strAnswer));
                    }
                }
            }
            // Counts the whole list, so entries the caller put in before the call are included in
            // the result.
            return oList.Count;
        }

        // ------------------------------------------------------------
        // Summary:
        //      Lets the user edit the search settings; true when they were saved
        //
        public bool NetworkDiscovery_ChangeProperties()
        {
            Preferences oPreferences = m_itfHost.Preferences;
            // Loads first so the dialog starts from the stored values. The values are saved only
            // on OK, so Cancel leaves the stored settings as they were.
            oPreferences.Load(m_itfHost);
            NetworkDiscovery_Properties_Dlg oDlg = new NetworkDiscovery_Properties_Dlg(oPreferences, this);
            if (oDlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            oPreferences.Save(m_itfHost);
            return true;
        }

        // ------------------------------------------------------------
        // Summary:
        //      Asks for the old and the new password and changes it on the device.
        //      A rejected old password throws SecurityException.
        //
        public bool DeviceService_ChangePassword(IDevice_NetworkProperties oNetworkProperties)
        {
            Device_ChangePassword_Dlg oDlg = new Device_ChangePassword_Dlg(this);
            if (oDlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // The request is the PASSWORD command followed by an Old and a New line;
            // ServiceRequest adds the closing empty line.
            String strAnswer = ServiceRequest(oNetworkProperties.DeviceNetwork_Address, oNetworkProperties.DeviceNetwork_MessagePort,
                "PASSWORD\nOld=" + oDlg.OldPassword + "\nNew=" + oDlg.NewPassword + "\n");
            // DENIED throws. OK returns true. Any other answer, including a null from a closed
            // connection, returns false.
            if (strAnswer == "DENIED")
            {
                throw new SecurityException(oNetworkProperties.GetDisplayName() + ": password rejected");
            }
            return strAnswer == "OK";
        }

        // ------------------------------------------------------------
        // Summary:
        //      Lets the user edit the device's network settings and sends them
        //      to the device, which then answers at its new address and ports.
        //
        public bool DeviceService_ChangeNetworkSettings(IDevice_NetworkProperties oNetworkProperties)
        {
            // Address and port are captured before the dialog opens. OK writes the edited values
            // into this same properties object, and the request must still reach the device at the
            // address and port it uses now.
            String strAddress = oNetworkProperties.DeviceNetwork_Address;
            int iMessagePort = oNetworkProperties.DeviceNetwork_MessagePort;
            Device_ChangeNetworkSettings_Dlg oDlg = new Device_ChangeNetworkSettings_Dlg(oNetworkProperties, this);
            if (oDlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            return ServiceRequest(strAddress, iMessagePort, "NETWORK\n" + Device_NetworkProperties.ToMessage(oNetworkProperties)) == "OK";
        }

        // Sends one request to a device's message port and returns its answer line.
        private String ServiceRequest(String strAddress, int iPort, String strRequest)
        {
            using (TcpClient oClient = new TcpClient())
            {
                // Waits at most ServiceTimeout_ms for the connection. A refused connection comes
                // out of Wait as an AggregateException, not as this TimeoutException.
                if (!oClient.ConnectAsync(IPAddress.Parse(strAddress), iPort).Wait(ServiceTimeout_ms))
                {
                    throw new TimeoutException(strAddress + ":" + iPort + " did not answer");
                }
                oClient.ReceiveTimeout = ServiceTimeout_ms;
                NetworkStream oStream = oClient.GetStream();
                // The appended newline ends the request. A request that already ends in a newline
                // therefore gets the empty line the device waits for.
                byte[] oRequest = Encoding.UTF8.GetBytes(strRequest + "\n");
                oStream.Write(oRequest, 0, oRequest.Length);
                // Reads a single line. ReadLine gives null if the device closes without sending a
                // line, and a read that outlasts the receive timeout throws.
                return new StreamReader(oStream, Encoding.UTF8).ReadLine();
            }
        }

        #region boot-state services

        public bool DeviceService_ChangeFirmware(IDevice_NetworkProperties oNetworkProperties)
        {
            return DownloadFile(oNetworkProperties, FirmwareBlockName, Translate("Device_ChangeFirmware_Dlg.Title", "Firmware des Gerätes ändern"));
        }

        public bool DeviceService_DownloadAddIn(IDevice_NetworkProperties oNetworkProperties)
        {
            return DownloadFile(oNetworkProperties, AddInBlockName, Translate("Device_DownloadAddIn_Dlg.Title", "Firmware Add-In zum Gerät übertragen"));
        }

        // ------------------------------------------------------------
        // Summary:
        //      Saves the device's firmware block to a file that the user picks
        //
        public bool DeviceService_BackupFirmware(IDevice_NetworkProperties oNetworkProperties)
        {
            SaveFileDialog oFileDlg = new SaveFileDialog();
            oFileDlg.Title = Translate("Device_BackupFirmware_Dlg.Title", "Backup der Firmware des Gerätes");
            // The file is chosen before the reboot prompt. Cancelling either one returns false
            // before any connection is made.
            if (oFileDlg.ShowDialog() != DialogResult.OK || !RequestReboot())
            {
                return false;
            }
            // The upload throws on failure, so the file is written only with data that was
            // actually read.
            byte[] oData = FlashBlock_Upload(UniqueID(oNetworkProperties), FirmwareBlockName);
            File.WriteAllBytes(oFileDlg.FileName, oData);
            ShowDone(Translate("Device_BackupFirmware_Dlg.BackupOK", "Das Backup der Firmware wurde gespeichert."));
            return true;
        }

        // Downloads a file that the user picks into a flash block of the device.
        private bool DownloadFile(IDevice_NetworkProperties oNetworkProperties, String strBlockName, String strTitle)
        {
            OpenFileDialog oFileDlg = new OpenFileDialog();
            oFileDlg.Title = strTitle;
            if (oFileDlg.ShowDialog() != DialogResult.OK || !RequestReboot())
            {
                return false;
            }
            // The arguments are evaluated before the call, so a missing or unreadable file throws
            // here before any connection is made.
            FlashBlock_Download(UniqueID(oNetworkProperties), strBlockName, File.ReadAllBytes(oFileDlg.FileName));
            ShowDone(Translate("Device_ChangeFirmware_Dlg.FirmwareDownloadOK", "Die Daten wurden erfolgreich zum Gerät übertragen."));
            return true;
        }

        // An empty unique ID (the device that boots next) is 0.
        private static long UniqueID(IDevice_NetworkProperties oNetworkProperties)
        {
            long lUniqueID;
            // Any text that doesn't parse as a long, whether empty or non-numeric, gives 0;
            // "12345" gives 12345.
            return long.TryParse(oNetworkProperties.DeviceUniqueID, out lUniqueID) ? lUniqueID : 0;
        }

        private bool RequestReboot()
        {
            // True only for OK; Cancel stops the service before Connect.
            return DialogResult.OK == MessageBox.Show(Translate("Device_ChangeFirmware_Dlg.RequestReboot",
                "Um diese Verbindung herzustellen, muss das Gerät neu gestartet werden.\r\n"
                + "Bestätigen Sie hierzu den Dialog mit 'OK' und führen danach einen Neustart des Gerät innerhalb 20sec. durch (Stromversorgung trennen und wieder verbinden)."),
                Translate("DialogTitle.Info", "Hinweis"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
        }

        private void ShowDone(String strText)
        {
            MessageBox.Show(strText + "\r\n\r\n" + Translate("Device_ChangeFirmware_Dlg.FirmwareDownload_Abort",
                "Das Gerät führt nun einen Neustart durch.\r\nSobald die LED 'A' am Gerät wieder grün leuchtet bzw. blinkt drücken Sie hier den OK Knopf."),
                Translate("DialogTitle.Info", "Hinweis"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        // ------------------------------------------------------------
        // Summary:
        //      Connects to the device in its boot state, writes oData into the
        //      named flash block and disconnects, which restarts the device.
        //      Throws when the connection or the download fails.
        //
        private void FlashBlock_Download(long lUniqueID, String strBlockName, byte[] oData)
        {
            // Connect disconnects by itself when it fails, so the try starts only once an open
            // connection has been returned.
            FirmwareList oFirmwareList = Connect(lUniqueID);
            try
            {
                // The download is a single FirmwareItem holding a single flash-block step, placed
                // at RAMStartAddress.
                FirmwareItem oFirmwareItem = new FirmwareItem(oFirmwareList);
                oFirmwareList.Add(oFirmwareItem);
                FirmwareStep_FlashBlock oBlock = new FirmwareStep_FlashBlock();
                oBlock.Name = strBlockName;
                oBlock.Data = oData;
                oBlock.RAMStartAddress = RAMStartAddress;
                oFirmwareItem.FirmwareStepList.Add(oBlock);
                if (!RunWithProgress(Translate("Device_ChangeFirmware_Dlg.Download", "Daten übertragen"),
                    new DelegateProgressWindowThread(oFirmwareItem.Download), null))
                {
                    throw new IOException(strBlockName + ": download failed");
                }
            }
            finally
            {
                // Runs after success and after a throw, so the device is released and restarts in
                // both cases.
                oFirmwareList.DisconnectDevice();
            }
        }

        // Reads a named flash block from the device in its boot state; throws on failure.
        private byte[] FlashBlock_Upload(long lUniqueID, String strBlockName)
        {
            FirmwareList oFirmwareList = Connect(lUniqueID);
            try
            {
                FirmwareStep_FlashBlock oBlock = new FirmwareStep_FlashBlock();
                oBlock.Name = strBlockName;
                // Both names are set to the block name. The result is taken from oBlock.Data after
                // ImportData_FromDevice has run in the progress window.
                oBlock.CurrentDevice_Name = strBlockName;
                if (!RunWithProgress(Translate("Device_ChangeFirmware_Dlg.Upload", "Daten vom Gerät lesen"),
                    (oProgress) => oBlock.ImportData_FromDevice(oFirmwareList, oProgress), null))
                {
                    throw new IOException(strBlockName + ": upload failed");
                }
                return oBlock.Data;
            }
            finally
            {
                // Runs after success and after a throw, as in FlashBlock_Download.
                oFirmwareList.DisconnectDevice();
            }
        }

        private FirmwareList Connect(long lUniqueID)
        {
            FirmwareList oFirmwareList = new FirmwareList(lUniqueID, m_itfHost);
            // lUniqueID is handed to the worker as the progress window's ProcessData.
            if (!RunWithProgress(Translate("Device_ChangeFirmware_Dlg.ConnectDevice", "Verbindung herstellen"),
                new DelegateProgressWindowThread(oFirmwareList.ConnectDevice_Worker), lUniqueID))
            {
                // Released here because no caller's finally is reached when Connect throws.
                oFirmwareList.DisconnectDevice();
                throw new IOException(Translate("Device_ChangeFirmware_Dlg.ConnectionFailed", "Die Verbindung konnte nicht hergestellt werden."));
            }
            return oFirmwareList;
        }

        private static bool RunWithProgress(String strTitle, DelegateProgressWindowThread dlgWork, Object oProcessData)
        {
            ProgressWindow oProgress = new ProgressWindow(null, null);
            oProgress.Text = strTitle;
            oProgress.AllowAbort = false;
            oProgress.ProcessData = oProcessData;
            oProgress.StartThread_DoWork(dlgWork, ThreadPriority.Normal, strTitle);
            // Success requires ProcessResult to be a boxed true. Null, false, or a value of
            // another type all count as failure.
            return oProgress.ProcessResult is bool && (bool)oProgress.ProcessResult;
        }

        #endregion boot-state services
    }
}
