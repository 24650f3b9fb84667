/*
 * Defines the byte command codes passed between client and server. Its two delegate properties are
 * the entry points for sending streams; the controller subscribes the use case's send methods to
 * them.
 */
using System;
using System.IO;

public class NetworkingModulesControlEvent
{
    /// <summary>
    /// Values follow declaration order, so inserting or reordering members changes the numbers both
    /// ends must agree on.
    /// </summary>
    public enum netCommand : byte
    {
        HEARTBEAT,
        NEXT_PHASE,
        CUSTOMIZE,
        CHANGE_ROLE,
        EMOTE,
        STAGE_NAME,
        ResultReceived,
        modulesClientSendNetSync,
    }

    public enum ServerSendStreamCommand : byte
    {
        HEARTBEAT,
        STAGE_NAME,
        CUSTOMIZE,
        EMOTE,
        BattleResult,
        GeneralSyncData,
        StreamData1,
        modulesclientSendNetSyncLast,
        ActivateItemObject,
        DeactivateItemObject,
        KagikoAoE,
        MirokuThunderbolt,
        MiyomiChokureiActivate,
        PineBomb,
        PineBombExplode,
        SendManHoleActive,
        SendManHoleBlastActive,
        SlashSpawn,
        TsubakiInvide,
        TsubakiInvideEnd,
    }

    public Action<Stream> ClientSendStream { get; set; }
    public Action<ServerSendStreamCommand, Stream> ServerSendAllClientsStream { get; set; }
}
