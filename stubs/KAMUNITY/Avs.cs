// Stand-in for the KAMUNITY e-amusement library: instance flags, AVS clocks and IDs, EA3 network status, PASELI coin status and balance.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace KAMUNITY
{
    public static class KamunityInstance
    {
        public static bool isActive { get; set; } = true;
        public static bool isEa3Boot { get; set; } = true;
    }

    // A static class, so that AvsTypes.X resolves under `using KAMUNITY;` (files name it as a qualifier).
    public static class AvsTypes
    {
        public enum AVS_CLOCK { LOCAL, NTP, NETWORK }

        // The healthy state carries both names: OPEN (PcbStatusMonitor) and EA3_STATUS_CONNECTED_NETWORK (DemoRoot).
        public enum EA3_STATUS
        {
            NONE = 0,
            EA3_STATUS_BOOTING = 1,
            EA3_STATUS_CONNECTING = 2,
            OPEN = 3,
            EA3_STATUS_CONNECTED_NETWORK = OPEN,
            EA3_STATUS_EAM_MAINTENANCE = 4,
            CLOSE = 5,
            NG_LOW = 6,
            NG_HIGH = 7,
            AUTH_NOT_AVAILABLE = 8,
        }

        // No fatal pp-data error (NONE, PcbStatusMonitor) is the running state (EA3_PP_STATUS_RUN, DemoRoot).
        public enum EA3_PP_STATUS { NONE = 0, EA3_PP_STATUS_RUN = NONE }

        // ACTIVE/OK: PASELI alive; NOT_ACTIVE/ERROR: PASELI set up but not reachable; DISABLE: no PASELI.
        public enum EA3_EACOIN_STATUS
        {
            EACOIN_DISABLE = 0,
            EACOIN_NOT_ACTIVE = 1,
            EA3_EACOIN_STATUS_ERROR = EACOIN_NOT_ACTIVE,
            EACOIN_ACTIVE = 2,
            EA3_EACOIN_STATUS_OK = EACOIN_ACTIVE,
        }

        public struct avs_net_in4_addr
        {
            public uint addr;
            public byte[] addr8 => BitConverter.GetBytes(addr);
            public avs_net_in4_addr(byte[] b) { addr = BitConverter.ToUInt32(b, 0); }
        }

        public struct avs_net_mac_addr
        {
            public byte[] mac_addr;
        }

        public class gheap_statistics
        {
            public int sz_bytes, total_free_block_size, free_block_size, minimize_free_block_size, alloc_count, free_count, max_alloc_size;
        }
    }

    public static class Avs
    {
        public static uint TimeGet(AvsTypes.AVS_CLOCK clock) => (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static int TimeGetLocalOffset() => 0;
        public static int TimeGetGmtOffset() => (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalSeconds;
        public static DateTime GetDateTime(AvsTypes.AVS_CLOCK clock) => DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Unspecified);

        // The stand-in's NTP server is this machine.
        public static int SntpGetAddr(ref AvsTypes.avs_net_in4_addr addr) { addr = new AvsTypes.avs_net_in4_addr(new byte[] { 127, 0, 0, 1 }); return 0; }

        static string Id(string kind)
        {
            var h = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + kind));
            return Convert.ToHexString(h, 0, 8);
        }

        public static string GetSystemId() => Id("system");
        public static string GetHardwareId() => Id("hardware");
        public static string GetAccountId() => Id("account");
        public static string GetLicenseId() => Id("license");
        public static string GetSoftIdCode() => "UJK:J:A:A:" + Id("soft").Substring(0, 10);

        public static void AvsGheapGetStat(AvsTypes.gheap_statistics s)
        {
            var gc = GC.GetGCMemoryInfo();
            s.sz_bytes = (int)Math.Min(int.MaxValue, gc.HeapSizeBytes);
            s.total_free_block_size = s.free_block_size = s.minimize_free_block_size = (int)Math.Min(int.MaxValue, gc.FragmentedBytes);
            s.alloc_count = (int)Math.Min(int.MaxValue, GC.GetTotalAllocatedBytes() >> 10);
            s.free_count = GC.CollectionCount(0);
            s.max_alloc_size = (int)Math.Min(int.MaxValue, gc.TotalAvailableMemoryBytes);
        }
    }

    public static class AvsEa3
    {
        public enum FACILITY_PATH_STRING { INSTALL_PLACE }

        public static AvsTypes.EA3_STATUS Status { get; set; } = AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK;
        public static AvsTypes.EA3_PP_STATUS PpStatus { get; set; } = AvsTypes.EA3_PP_STATUS.EA3_PP_STATUS_RUN;
        public static string InstallPlace { get; set; } = "JP-STANDIN";

        public static AvsTypes.EA3_STATUS Ea3GetStatus(out int authResultCode, out int httpStatusCode)
        {
            authResultCode = Status == AvsTypes.EA3_STATUS.OPEN ? 0 : (int)Status;
            httpStatusCode = Status == AvsTypes.EA3_STATUS.OPEN ? 200 : 503;
            return Status;
        }

        public static AvsTypes.EA3_PP_STATUS Ea3GetPpStatus() => PpStatus;

        public static int Ea3QueryFacilityPathString(FACILITY_PATH_STRING kind, StringBuilder sb, int capacity)
        {
            sb.Clear().Append(InstallPlace.Length < capacity ? InstallPlace : InstallPlace.Substring(0, capacity - 1));
            return sb.Length;
        }

        // Keepalive targets are the stand-in's own hosts on this machine: they answer while the network status is up.
        static readonly string[] hosts = { "router", "center", "server" };
        public static int KeepaliveFindByName(string name) => Array.IndexOf(hosts, name);
        public static bool KeepalivePing(int desc) => desc >= 0 && Status != AvsTypes.EA3_STATUS.NONE;

        static UnicastIPAddressInformation ip;
        static IPInterfaceProperties props;
        static PhysicalAddress mac;

        public static void NetCtrlFlush()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).FirstOrDefault();
            props = nic?.GetIPProperties();
            ip = props?.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            mac = nic?.GetPhysicalAddress();
        }

        static AvsTypes.avs_net_in4_addr Addr(System.Net.IPAddress a) =>
            a == null || a.AddressFamily != AddressFamily.InterNetwork ? default : new AvsTypes.avs_net_in4_addr(a.GetAddressBytes());

        public static AvsTypes.avs_net_in4_addr NetCtrlAddress() => Addr(ip?.Address);
        public static AvsTypes.avs_net_in4_addr NetCtrlNetmask() => Addr(ip?.IPv4Mask);
        public static AvsTypes.avs_net_in4_addr NetCtrlGateway() => Addr(props?.GatewayAddresses.FirstOrDefault()?.Address);
        public static AvsTypes.avs_net_in4_addr NetCtrlDns0() => Addr(props?.DnsAddresses.ElementAtOrDefault(0));
        public static AvsTypes.avs_net_in4_addr NetCtrlDns1() => Addr(props?.DnsAddresses.ElementAtOrDefault(1));
        public static AvsTypes.avs_net_in4_addr NetCtrlDhcp() => Addr(OperatingSystem.IsWindows() ? props?.DhcpServerAddresses.FirstOrDefault() : null);
        public static AvsTypes.avs_net_mac_addr[] NetCtrlMac() =>
            mac == null || mac.GetAddressBytes().Length == 0 ? new AvsTypes.avs_net_mac_addr[0] : new[] { new AvsTypes.avs_net_mac_addr { mac_addr = mac.GetAddressBytes() } };
    }

    // PASELI (e-money): alive while the network is up; the balance is 0 until a test's own call sets it.
    public static class AvsEa3Coin
    {
        public static int Balance { get; private set; }
        public static void SetBalance(int yen) => Balance = yen;

        public static AvsTypes.EA3_EACOIN_STATUS Ea3EacoinGetStatus() =>
            AvsEa3.Status == AvsTypes.EA3_STATUS.OPEN ? AvsTypes.EA3_EACOIN_STATUS.EACOIN_ACTIVE : AvsTypes.EA3_EACOIN_STATUS.EACOIN_NOT_ACTIVE;

        public static int Ea3EacoinQueryNotchCount() => 0;

        // Takes the price from the balance; false (nothing taken) when PASELI is not alive or the balance is short.
        public static bool Consume(int price)
        {
            if (Ea3EacoinGetStatus() != AvsTypes.EA3_EACOIN_STATUS.EACOIN_ACTIVE || price <= 0 || Balance < price) return false;
            Balance -= price;
            return true;
        }
    }

    public static class Bootstrap
    {
        public struct KeyInfo { public bool available; }
        public struct IKeyStatus { public KeyInfo license, account; }

        // No licence/account USB key is attached to this machine.
        public static int GetIkeyStatus(ref IKeyStatus status) { status = default; return 0; }
    }

    public static class Cardnumber
    {
        const string Alphabet = "0123456789ABCDEFGHJKLMNPRSTUWXYZ";

        // The 16-character user code printed for a card: its id's hash in a 32-letter alphabet.
        public static int ConvertCardNumberToUserCode(CardUid.CardType type, string uid, StringBuilder sb, int capacity)
        {
            var h = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes((int)type + ":" + uid));
            sb.Clear();
            for (int i = 0; i < 16 && i < capacity - 1; i++) sb.Append(Alphabet[h[i] & 31]);
            return sb.Length;
        }
    }
}

namespace KAMUNITY.IO.SERIAL.DEVICE
{
    // The card reader (ICCC) serial loop: one command exchange per frame the reader device polls.
    public static class Iccc
    {
        public static int commandLoop;
    }
}
