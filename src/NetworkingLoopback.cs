using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The transport between a host and the clients on this machine: a host listens at an address (a setting names it, where
/// none is given), a client joins the host listening there, and each side hands the other its commands, snapshots and streams.
/// </summary>
public static class NetworkingLoopback
{
    private static readonly Dictionary<string, NetworkingModulesUseCase> hosts = new Dictionary<string, NetworkingModulesUseCase>();

    public static bool IsListening(string address) => address != null && hosts.ContainsKey(address);

    public static void Listen(string address, NetworkingModulesUseCase host) => hosts[address ?? NetworkingsCommandLineArgs.ServerAddress] = host;

    public static NetworkingModulesUseCase Find(string address) => hosts.TryGetValue(address ?? NetworkingsCommandLineArgs.ServerAddress, out var host) ? host : null;

    public static void Close(NetworkingModulesUseCase host)
    {
        foreach (var key in hosts.Where(h => h.Value == host).Select(h => h.Key).ToArray()) hosts.Remove(key);
    }
}
