/*
 * Receives networking output through delegate properties that listeners assign. Streams received
 * by the server fan out to a list of handlers, and each handler gets the stream rewound to its
 * start.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class NetworkingModulesPresenterEvent : IOutputNetworkingModules
{
    /// <summary>
    /// Kept as a list so handlers can be added and removed one at a time; a handler added twice is
    /// called twice.
    /// </summary>
    private readonly List<Action<int, Stream>> serverRecvStreams = new List<Action<int, Stream>>();

    public Action<NetworkingModulesControlEvent.ServerSendStreamCommand, Stream> OnClientRecvStream { get; set; }
    public Action<EntityRecvedSnapshot> WorldSnapshotPacketView { get; set; }
    public Action OnServerShutdown { get; set; }
    public Action OnHostStarted { get; set; }
    public Action OnServerStarted { get; set; }
    public Action OnClientStarted { get; set; }
    public Action OnSingleStarted { get; set; }
    public Action OnSingleChanged { get; set; }
    public Action<ulong, int> OnClientConnected { get; set; }
    public Action<ulong, int> OnClientDisconnected { get; set; }

    public void AddServerRecvStream(Action<int, Stream> handler) => serverRecvStreams.Add(handler);
    public void RemoveServerRecvStream(Action<int, Stream> handler) => serverRecvStreams.Remove(handler);

    public void ServerRecvStream(int entryNumber, Stream stream)
    {
        // The array snapshot lets a handler add or remove handlers during the loop.
        foreach (var handler in serverRecvStreams.ToArray())
        {
            // Each handler reads from the start even after an earlier one has consumed the stream,
            // so the stream must support seeking.
            stream.Seek(0, SeekOrigin.Begin);
            handler(entryNumber, stream);
        }
    }
}
