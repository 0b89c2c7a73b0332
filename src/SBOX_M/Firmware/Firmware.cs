using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base;
using Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Interfaces;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Firmware
{
    // ----------------------------------------------------------------------
    // Summary:
    //     The connection to the boot shell of a device
    //
    // Description:
    //     While it boots, a device sends "SBO-BOOT <unique ID> <address> <port>"
    //     to BootPort. Whoever connects to that address and port in time holds
    //     the device in its boot shell, which takes the lines
    //       READ\t<block>                      -> OK\t<length>, then the bytes
    //       WRITE\t<block>\t<RAM address>\t<length>, then the bytes -> OK
    //       RESET                              -> the device restarts
    //     and answers ERR\t<reason> to what it cannot do.
    // ----------------------------------------------------------------------
    public class EShell
    {
        public enum eState
        {
            Disconnected,
            Connected
        }

        public const int BootPort = 17401;
        private const int BlockSize = 4096;

        private TcpClient m_oClient = null;
        private NetworkStream m_oStream = null;
        private eState m_eState = eState.Disconnected;
        private long m_lUniqueID = 0;

        public eState State { get { return m_eState; } }
        public long UniqueID { get { return m_lUniqueID; } }

        // ------------------------------------------------------------
        // Summary:
        //      Waits up to iTimeout_ms for a booting device (lUniqueID 0: any)
        //      and connects to its boot shell.
        //
        public bool Connect(long lUniqueID, int iTimeout_ms)
        {
            using (UdpClient oListener = new UdpClient())
            {
                oListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                oListener.Client.Bind(new IPEndPoint(IPAddress.Any, BootPort));
                DateTime oEnd = DateTime.Now.AddMilliseconds(iTimeout_ms);
                TimeSpan oLeft;
                while ((oLeft = oEnd - DateTime.Now) > TimeSpan.Zero
                    && oListener.Client.Poll((int)oLeft.TotalMilliseconds * 1000, SelectMode.SelectRead))
                {
                    IPEndPoint oFrom = null;
                    String[] oParts = Encoding.ASCII.GetString(oListener.Receive(ref oFrom)).Split(' ');
                    long lBootID;
                    if (oParts.Length != 4 || oParts[0] != "SBO-BOOT" || !long.TryParse(oParts[1], out lBootID)
                        || (lUniqueID != 0 && lUniqueID != lBootID))
                    {
                        continue;
                    }
                    try
                    {
                        m_oClient = new TcpClient();
                        m_oClient.Connect(IPAddress.Parse(oParts[2]), int.Parse(oParts[3]));
                        m_oClient.ReceiveTimeout = 10000;
                        m_oStream = m_oClient.GetStream();
                        m_lUniqueID = lBootID;
                        m_eState = eState.Connected;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The device left its boot window before the connection was made.
                        Trace.WriteLine(ex.Message);
                        Disconnect();
                    }
                }
            }
            return false;
        }

        // Reads a flash block; null when the device does not have it.
        public byte[] ReadBlock(String strName, ProgressWindow oProgress)
        {
            String[] oAnswer = Command("READ\t" + strName);
            if (oAnswer[0] != "OK")
                return null;
            byte[] oData = new byte[int.Parse(oAnswer[1])];
            for (int iDone = 0; iDone < oData.Length; )
            {
                int iRead = m_oStream.Read(oData, iDone, Math.Min(BlockSize, oData.Length - iDone));
                if (iRead == 0)
                    throw new EndOfStreamException(strName);
                iDone += iRead;
                Report(oProgress, iDone, oData.Length);
            }
            return oData;
        }

        // Writes a flash block through the device's RAM at uRAMStartAddress.
        public bool WriteBlock(String strName, uint uRAMStartAddress, byte[] oData, ProgressWindow oProgress)
        {
            Send("WRITE\t" + strName + "\t" + uRAMStartAddress.ToString("X8") + "\t" + oData.Length);
            for (int iDone = 0; iDone < oData.Length; )
            {
                int iCount = Math.Min(BlockSize, oData.Length - iDone);
                m_oStream.Write(oData, iDone, iCount);
                iDone += iCount;
                Report(oProgress, iDone, oData.Length);
            }
            return ReadLine()[0] == "OK";
        }

        // Leaves the boot shell; the device restarts.
        public void Disconnect()
        {
            try
            {
                if (m_eState == eState.Connected)
                    Send("RESET");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            if (m_oClient != null)
                m_oClient.Close();
            m_oClient = null;
            m_oStream = null;
            m_eState = eState.Disconnected;
        }

        private static void Report(ProgressWindow oProgress, int iDone, int iTotal)
        {
            if (oProgress != null)
                oProgress.SetProgress(iTotal == 0 ? 100 : (int)(100L * iDone / iTotal));
        }

        private String[] Command(String strLine)
        {
            Send(strLine);
            return ReadLine();
        }

        private void Send(String strLine)
        {
            if (m_eState != eState.Connected)
                throw new InvalidOperationException("no device connected");
            byte[] oLine = Encoding.ASCII.GetBytes(strLine + "\n");
            m_oStream.Write(oLine, 0, oLine.Length);
        }

        private String[] ReadLine()
        {
            StringBuilder oLine = new StringBuilder();
            int iChar;
            while ((iChar = m_oStream.ReadByte()) != '\n')
            {
                if (iChar < 0)
                    throw new EndOfStreamException("boot shell closed");
                oLine.Append((char)iChar);
            }
            return oLine.ToString().Split('\t');
        }
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     The firmware items for one device, and its boot-state connection
    // ----------------------------------------------------------------------
    public class FirmwareList : List<FirmwareItem>
    {
        public const int ConnectTimeout_ms = 20000;

        private long m_lUniqueID;
        private EShell m_oShell = new EShell();

        // The host is the plug-in module of the caller; the connection needs none of it.
        public FirmwareList(long lUniqueID, IDevicePlugInModule_SBOX_M itfHost)
        {
            m_lUniqueID = lUniqueID;
        }

        public EShell.eState State { get { return m_oShell.State; } }
        public long ConnectedDevice_UniqueID { get { return m_oShell.UniqueID; } }
        public EShell Shell { get { return m_oShell; } }

        // ------------------------------------------------------------
        // Summary:
        //      Progress window worker: ProcessData holds the unique ID of the
        //      device (0: whichever boots); returns true once it is connected.
        //
        public object ConnectDevice_Worker(ProgressWindow oProgress)
        {
            long lUniqueID = oProgress.ProcessData is long ? (long)oProgress.ProcessData : m_lUniqueID;
            return m_oShell.Connect(lUniqueID, ConnectTimeout_ms);
        }

        public void DisconnectDevice()
        {
            m_oShell.Disconnect();
        }
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     Steps that are written to the connected device one after the other
    // ----------------------------------------------------------------------
    public class FirmwareItem
    {
        private FirmwareList m_oFirmwareList;
        private List<FirmwareStep_FlashBlock> m_oFirmwareStepList = new List<FirmwareStep_FlashBlock>();

        public FirmwareItem(FirmwareList oFirmwareList)
        {
            m_oFirmwareList = oFirmwareList;
        }

        public List<FirmwareStep_FlashBlock> FirmwareStepList { get { return m_oFirmwareStepList; } }

        // Progress window worker: true when every step was written.
        public object Download(ProgressWindow oProgress)
        {
            foreach (FirmwareStep_FlashBlock oStep in m_oFirmwareStepList)
            {
                if (!oStep.Download(m_oFirmwareList, oProgress))
                    return false;
            }
            return true;
        }
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     One flash block of the device: its name and its data
    // ----------------------------------------------------------------------
    public class FirmwareStep_FlashBlock
    {
        private String m_strName = "";
        private byte[] m_oData = null;
        private uint m_uRAMStartAddress = 0;
        private bool m_bUseCurrentDevice_Data_ForCopy = false;
        private String m_strCurrentDevice_Name = "";

        public String Name { get { return m_strName; } set { m_strName = value; } }
        public byte[] Data { get { return m_oData; } set { m_oData = value; } }
        public uint RAMStartAddress { get { return m_uRAMStartAddress; } set { m_uRAMStartAddress = value; } }
        // The data comes from the block CurrentDevice_Name of the connected device.
        public bool UseCurrentDevice_Data_ForCopy { get { return m_bUseCurrentDevice_Data_ForCopy; } set { m_bUseCurrentDevice_Data_ForCopy = value; } }
        public String CurrentDevice_Name { get { return m_strCurrentDevice_Name; } set { m_strCurrentDevice_Name = value; } }

        // Reads the block CurrentDevice_Name from the connected device into Data.
        public bool ImportData_FromDevice(FirmwareList oFirmwareList, ProgressWindow oProgress)
        {
            try
            {
                byte[] oData = oFirmwareList.Shell.ReadBlock(m_strCurrentDevice_Name, oProgress);
                if (oData == null)
                    return false;
                m_oData = oData;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return false;
            }
        }

        // Writes Data into the block Name of the connected device.
        public bool Download(FirmwareList oFirmwareList, ProgressWindow oProgress)
        {
            if (m_oData == null && m_bUseCurrentDevice_Data_ForCopy && !ImportData_FromDevice(oFirmwareList, oProgress))
                return false;
            return m_oData != null && oFirmwareList.Shell.WriteBlock(m_strName, m_uRAMStartAddress, m_oData, oProgress);
        }
    }
}
