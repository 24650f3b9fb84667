/*
 * Events the networking layer raises toward game code: client-received stream commands, world
 * snapshot views, session lifecycle (host, server, client, single start, single change, shutdown),
 * and client connect or disconnect with a ulong and an int. Server-received stream handlers are
 * added and removed through methods instead of a settable property.
 */
using System;
using System.IO;

public interface IOutputNetworkingModules
{
    Action<NetworkingModulesControlEvent.ServerSendStreamCommand, Stream> OnClientRecvStream { get; set; }
    Action<EntityRecvedSnapshot> WorldSnapshotPacketView { get; set; }
    Action OnServerShutdown { get; set; }
    Action OnHostStarted { get; set; }
    Action OnServerStarted { get; set; }
    Action OnClientStarted { get; set; }
    Action OnSingleStarted { get; set; }
    Action OnSingleChanged { get; set; }
    Action<ulong, int> OnClientConnected { get; set; }
    Action<ulong, int> OnClientDisconnected { get; set; }
    void AddServerRecvStream(Action<int, Stream> handler);
    void RemoveServerRecvStream(Action<int, Stream> handler);
}
