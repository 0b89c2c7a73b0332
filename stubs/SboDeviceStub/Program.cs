// Stand-in for SBO devices (hardware that cannot be had here). It simulates
// every device of a state folder at once, on loopback addresses only:
//   - search: answers "SBO-SEARCH" datagrams on 127.0.0.1:17400,
//   - message port (TCP, at the device's address): PASSWORD and NETWORK requests,
//   - boot state: for BootWindow_ms after a power-up it announces itself to
//     127.0.0.1:17401 and takes a boot shell connection on port 17402, which
//     reads and writes its flash blocks by name; leaving the shell restarts it.
// A device folder holds device.ini (identity and first network settings) and
// its flash blocks as "<block name>.bin"; missing config blocks are made from
// device.ini at the first start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SboDeviceStub
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: SboDeviceStub.exe <state folder>");
                Environment.Exit(2);
            }
            DeviceStub stub = new DeviceStub(args[0]);
            stub.Start();
            foreach (Device device in stub.Devices)
                Console.WriteLine("{0}: {1}:{2} unique ID {3}", device.Name, device.Address, device.MessagePort, device.UniqueID);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    // All devices of a state folder and the search responder they share.
    public class DeviceStub
    {
        public const int SearchPort = 17400;
        public readonly List<Device> Devices;
        private UdpClient searchSocket;

        public DeviceStub(string stateFolder)
        {
            Devices = Directory.GetDirectories(stateFolder).OrderBy(d => d).Select(d => new Device(d)).ToList();
        }

        public void Start()
        {
            searchSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, SearchPort));
            new Thread(AnswerSearches) { IsBackground = true }.Start();
            foreach (Device device in Devices)
                device.PowerUp();
        }

        public void Stop()
        {
            searchSocket.Close();
            foreach (Device device in Devices)
                device.PowerDown();
        }

        private void AnswerSearches()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    if (Encoding.ASCII.GetString(searchSocket.Receive(ref from)) != "SBO-SEARCH")
                        continue;
                    foreach (Device device in Devices.Where(d => !d.InBootShell))
                    {
                        byte[] answer = Encoding.UTF8.GetBytes(device.Describe());
                        searchSocket.Ttl = (short)Math.Max(1, Math.Min(255, device.SearchTTL));
                        searchSocket.Send(answer, answer.Length, from);
                    }
                }
            }
            catch (Exception) // closed by Stop
            {
            }
        }
    }

    public class Device
    {
        public const string Config0 = "Zallevia Config 0";
        public const string Config1 = "Zallevia Config 1";
        public const string Firmware = "Zallevia Firmware";
        public const int BootPort = 17401;
        public const int ShellPort = 17402;
        public const int BootWindow_ms = 5000;

        private readonly string folder;
        private readonly Dictionary<string, string> identity = new Dictionary<string, string>();
        private readonly object sync = new object();
        private TcpListener messageListener;
        private TcpListener shellListener;
        private int generation;

        public string Address { get; private set; }
        public string Mask { get; private set; }
        public string Gateway { get; private set; }
        public int AddressSettings { get; private set; }
        public string HostName { get; private set; }
        public string DomainName { get; private set; }
        public int DataPort { get; private set; }
        public int MessagePort { get; private set; }
        public int SearchTTL { get; private set; }
        public bool InBootShell { get; private set; }

        public Device(string folder)
        {
            this.folder = folder;
            foreach (string line in File.ReadAllLines(IniPath))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                    identity[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
            if (!File.Exists(BlockPath(Config0)))
                WriteBlock(Config0, MakeConfig0());
            if (!File.Exists(BlockPath(Config1)))
                WriteBlock(Config1, MakeConfig1());
            if (!File.Exists(BlockPath(Firmware)))
                WriteBlock(Firmware, Encoding.ASCII.GetBytes("SBO firmware " + Get("FirmwareVersion") + " of " + Name + "\n"));
        }

        public string Name { get { return Get("DeviceName"); } }
        public string UniqueID { get { return Get("UniqueID"); } }
        public string Password { get { return Get("Password"); } }
        private string IniPath { get { return Path.Combine(folder, "device.ini"); } }

        private string Get(string key)
        {
            string value;
            return identity.TryGetValue(key, out value) ? value : "";
        }

        private string BlockPath(string name)
        {
            return Path.Combine(folder, name + ".bin");
        }

        public byte[] ReadBlock(string name)
        {
            return File.Exists(BlockPath(name)) ? File.ReadAllBytes(BlockPath(name)) : null;
        }

        public void WriteBlock(string name, byte[] data)
        {
            File.WriteAllBytes(BlockPath(name), data);
        }

        // ------------------------------------------------------------------
        // Power and restart
        // ------------------------------------------------------------------

        // Starts from the flash blocks: boot window first, then the services.
        public void PowerUp()
        {
            lock (sync)
            {
                int myGeneration = ++generation;
                LoadSettings();
                InBootShell = false;
                if (!IPAddress.Parse(Address).ToString().StartsWith("127."))
                    return; // not on this machine's network: listed, but not reachable
                messageListener = Listen(MessagePort);
                new Thread(() => Serve(messageListener, HandleMessage)) { IsBackground = true }.Start();
                shellListener = Listen(ShellPort);
                new Thread(() => Boot(myGeneration, shellListener)) { IsBackground = true }.Start();
            }
        }

        public void PowerDown()
        {
            lock (sync)
            {
                generation++;
                if (messageListener != null) messageListener.Stop();
                if (shellListener != null) shellListener.Stop();
                messageListener = shellListener = null;
            }
        }

        private void Restart()
        {
            PowerDown();
            PowerUp();
        }

        private TcpListener Listen(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(Address), port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            return listener;
        }

        private void Serve(TcpListener listener, Action<TcpClient> handle)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => { using (client) handle(client); }) { IsBackground = true }.Start();
                }
            }
            catch (Exception) // listener stopped
            {
            }
        }

        // ------------------------------------------------------------------
        // Boot state
        // ------------------------------------------------------------------

        private void Boot(int myGeneration, TcpListener listener)
        {
            byte[] announcement = Encoding.ASCII.GetBytes("SBO-BOOT " + UniqueID + " " + Address + " " + ShellPort);
            DateTime end = DateTime.Now.AddMilliseconds(BootWindow_ms);
            TcpClient client = null;
            try
            {
                using (UdpClient sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    while (client == null && DateTime.Now < end && myGeneration == generation)
                    {
                        sender.Send(announcement, announcement.Length, new IPEndPoint(IPAddress.Loopback, BootPort));
                        if (listener.Server.Poll(250000, SelectMode.SelectRead))
                            client = listener.AcceptTcpClient();
                    }
                }
            }
            catch (Exception) // powered down during the boot window
            {
                return;
            }
            if (client != null)
            {
                InBootShell = true;
                using (client)
                    RunShell(client.GetStream());
                Restart();
                return;
            }
            lock (sync)
            {
                if (myGeneration == generation)
                    listener.Stop(); // booted: the shell is gone until the next power-up
            }
        }

        private void RunShell(NetworkStream stream)
        {
            try
            {
                string line;
                while ((line = ReadLine(stream)) != null && line != "RESET")
                {
                    string[] parts = line.Split('\t');
                    string answer;
                    if (parts[0] == "READ" && parts.Length == 2)
                    {
                        byte[] data = ReadBlock(parts[1]);
                        answer = data == null ? "ERR\tno block " + parts[1] : "OK\t" + data.Length;
                        Send(stream, answer);
                        if (data != null)
                            stream.Write(data, 0, data.Length);
                        continue;
                    }
                    // EShell.WriteBlock sends the RAM start address as parts[2]; this stub never
                    // reads it and writes the received bytes straight into the block's file.
                    if (parts[0] == "WRITE" && parts.Length == 4)
                    {
                        byte[] data = new byte[int.Parse(parts[3])];
                        for (int done = 0, read; done < data.Length; done += read)
                            if ((read = stream.Read(data, done, data.Length - done)) == 0)
                                throw new EndOfStreamException();
                        WriteBlock(parts[1], data);
                        answer = "OK";
                    }
                    else
                    {
                        answer = "ERR\tunknown command";
                    }
                    Send(stream, answer);
                }
            }
            catch (IOException) // the client went away: the device restarts all the same
            {
            }
        }

        // ------------------------------------------------------------------
        // Services on the message port
        // ------------------------------------------------------------------

        private void HandleMessage(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            string command = ReadLine(stream);
            Dictionary<string, string> values = new Dictionary<string, string>();
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                    values[line.Substring(0, pos)] = line.Substring(pos + 1);
            }
            if (command == "PASSWORD")
            {
                bool accepted = values.ContainsKey("Old") && values["Old"] == Password && values.ContainsKey("New");
                if (accepted)
                {
                    identity["Password"] = values["New"];
                    File.WriteAllLines(IniPath, identity.Select(kv => kv.Key + "=" + kv.Value));
                }
                Send(stream, accepted ? "OK" : "DENIED");
            }
            else if (command == "NETWORK")
            {
                Func<string, string> text = key => values.ContainsKey(key) ? values[key] : "";
                Func<string, int> number = key => { int n; int.TryParse(text(key), out n); return n; };
                byte[] config0 = ReadBlock(Config0);
                byte[] config1 = ReadBlock(Config1);
                PutConfig0(config0, text("Address"), text("Mask"), text("Gateway"), number("AddressSettings"), text("HostName"), text("DomainName"));
                PutConfig1(config1, number("DataPort"), number("MessagePort"), number("SearchTTL"));
                WriteBlock(Config0, config0);
                WriteBlock(Config1, config1);
                Restart(); // answers at the new address and ports from now on
                Send(stream, "OK");
            }
            else
            {
                Send(stream, "ERR\tunknown command");
            }
        }

        public string Describe()
        {
            StringBuilder text = new StringBuilder("SBO-DEVICE\n");
            foreach (string key in new[] { "DeviceName", "UniqueID", "ApplicationTypeID", "ApplicationTypeName", "FirmwareVersion", "HardwareVersion", "NetworkName", "InUse" })
                text.Append(key).Append('=').Append(Get(key)).Append('\n');
            text.Append("Address=").Append(Address).Append("\nMask=").Append(Mask).Append("\nGateway=").Append(Gateway)
                .Append("\nAddressSettings=").Append(AddressSettings).Append("\nHostName=").Append(HostName)
                .Append("\nDomainName=").Append(DomainName).Append("\nDataPort=").Append(DataPort)
                .Append("\nMessagePort=").Append(MessagePort).Append("\nSearchTTL=").Append(SearchTTL).Append('\n');
            return text.ToString();
        }

        // ------------------------------------------------------------------
        // Config blocks: "Zallevia Config 0" (addresses at 20, 24, 52, address
        // settings at 60, host name at 580, domain name at 837, boot loader
        // version at 2130) and "Zallevia Config 1" (ports at 0 and 4, TTL at 292)
        // ------------------------------------------------------------------

        private void LoadSettings()
        {
            byte[] config0 = ReadBlock(Config0);
            byte[] config1 = ReadBlock(Config1);
            Address = new IPAddress(config0.Skip(20).Take(4).ToArray()).ToString();
            Mask = new IPAddress(config0.Skip(24).Take(4).ToArray()).ToString();
            Gateway = new IPAddress(config0.Skip(52).Take(4).ToArray()).ToString();
            AddressSettings = BitConverter.ToInt32(config0, 60);
            HostName = GetName(config0, 580);
            DomainName = GetName(config0, 837);
            DataPort = BitConverter.ToInt32(config1, 0);
            MessagePort = BitConverter.ToInt32(config1, 4);
            SearchTTL = BitConverter.ToInt32(config1, 292);
        }

        private byte[] MakeConfig0()
        {
            byte[] block = new byte[4096];
            Encoding.ASCII.GetBytes("RedBoot Config").CopyTo(block, 4);
            int tmp;
            PutConfig0(block, Get("Address"), Get("Mask"), Get("Gateway"), int.TryParse(Get("AddressSettings"), out tmp) ? tmp : 0, Get("HostName"), Get("DomainName"));
            Version version = new Version(Get("BootloaderVersion"));
            int[] parts = { version.Major, version.Minor, version.Build, version.Revision };
            for (int i = 0; i < 4; i++)
                BitConverter.GetBytes(parts[i]).CopyTo(block, 2130 + 4 * i);
            return block;
        }

        private byte[] MakeConfig1()
        {
            byte[] block = new byte[296];
            PutConfig1(block, int.Parse(Get("DataPort")), int.Parse(Get("MessagePort")), int.Parse(Get("SearchTTL")));
            return block;
        }

        private static void PutConfig0(byte[] block, string address, string mask, string gateway, int addressSettings, string hostName, string domainName)
        {
            IPAddress.Parse(address).GetAddressBytes().CopyTo(block, 20);
            IPAddress.Parse(mask).GetAddressBytes().CopyTo(block, 24);
            IPAddress.Parse(gateway).GetAddressBytes().CopyTo(block, 52);
            BitConverter.GetBytes(addressSettings).CopyTo(block, 60);
            PutName(block, 580, hostName);
            PutName(block, 837, domainName);
        }

        private static void PutConfig1(byte[] block, int dataPort, int messagePort, int searchTTL)
        {
            BitConverter.GetBytes(dataPort).CopyTo(block, 0);
            BitConverter.GetBytes(messagePort).CopyTo(block, 4);
            BitConverter.GetBytes(searchTTL).CopyTo(block, 292);
        }

        private static string GetName(byte[] block, int position)
        {
            int length = BitConverter.ToInt16(block, position);
            return length > 0 && length <= 255 ? Encoding.ASCII.GetString(block, position + 2, length) : "";
        }

        private static void PutName(byte[] block, int position, string name)
        {
            Array.Clear(block, position, 257);
            BitConverter.GetBytes((short)name.Length).CopyTo(block, position);
            Encoding.ASCII.GetBytes(name).CopyTo(block, position + 2);
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                    return line.Count == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                line.Add((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        private static void Send(Stream stream, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
