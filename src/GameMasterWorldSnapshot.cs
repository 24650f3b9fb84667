/*
 * Does the server-side work of a networked match. Each fixed step merges every client's commands
 * received since its last processed sequence number into one input per player, applies it, and
 * then runs the server and shared game updates. OnServerSnapshotUpdate builds and sends a world
 * snapshot at most once every 50 ms of wall-clock time. nextSeqNumbers holds, per entry number,
 * the next command sequence expected.
 */
using System;

public class GameMasterWorldSnapshot
{
    private IInputNetworkingGameMaster gmUseCase;

    /// <summary>
    /// プレイヤのコマンドシーケンスナンバ
    /// </summary>
    private int[] nextSeqNumbers;

    private long lastPassedSnapshotUpdateMS;

    private NetworkingPlayerInput tempCommandInput = new NetworkingPlayerInput();

    // 送信レート 50ms == 20Hz
    private const long snapshotUpdateRateMS = 50;

    public GameMasterWorldSnapshot(
        IInputNetworkingGameMaster uc,
        NetworkingEventHub eventHub)
    {
        gmUseCase = uc;

        // Six slots, one per entry number; int.MinValue marks a player whose first packet has not
        // been seen yet.
        nextSeqNumbers = new int[6];
        for (int i = 0; i < nextSeqNumbers.Length; ++i)
        {
            nextSeqNumbers[i] = int.MinValue;
        }
    }

    public void OnDisable(NetworkingEventHub eventHub)
    {
        gmUseCase = null;
        nextSeqNumbers = null;
    }

    public void OnServerInputFixedUpdate(
        IInputNetworkingModules useCase, ClientCommandApplyEvent applyEvent, int myEntryNumber)
    {
        useCase.ClientsCommandApply(
            (int entryNumber, ClientUserCommandPacket[] packets, int packetHead)
            =>
        {
            int nextSeqNumber = nextSeqNumbers[entryNumber];

            int packetSeqNumber = packets[packetHead].CommandSequenceNumber;

            // On a player's first packet, processing starts at the newest command, so older
            // buffered commands are not replayed.
            if (nextSeqNumber < 0)
            {
                nextSeqNumber = packetSeqNumber;
            }

            NetworkingGameMasterClientCommandEntity cmdInput;
            float horizontal = 0.0f;
            float vertical = 0.0f;
            byte buttons = 0;
            byte pressButtons = 0;
            byte buttonChat = 0;

            int testCount = 0;
            int skippedCount = 0;
            // Walks the ring from the next expected sequence to the newest, e.g. next 10 and
            // newest 12 in an 8-slot ring read slots 2, 3 and 4.
            for (int i = nextSeqNumber; i <= packetSeqNumber; i++)
            {
                ClientUserCommandPacket p = packets[i % packets.Length];
                // A slot not holding sequence i means that command is missing; it is logged as
                // skipped but still counts toward testCount.
                if (p.CommandSequenceNumber != i)
                {
                    skippedCount++;
                    ++testCount;
                    continue;
                }

                ClientUserCommandData data = p.CommandData;

                gmUseCase.DeserializeClientCommand(data, out cmdInput);

                buttons |= cmdInput.ButtonMask;
                pressButtons |= cmdInput.PressButtonMask;
                buttonChat |= cmdInput.ChatMask;
                // Buttons are ORed so a press in any merged command is kept, while the lever axes
                // take the values of the last decoded command.
                horizontal = cmdInput.LeverH;
                vertical = cmdInput.LeverV;

                ++testCount;
            }

            if (0 < skippedCount)
            {
                UnityEngine.Debug.Log($"skip command {nextSeqNumber} <= {skippedCount} <= {packetSeqNumber}");
            }

            // Set past the newest sequence even if some commands were skipped.
            nextSeqNumbers[entryNumber] = packetSeqNumber + 1;

            // testCount is zero only when no sequence lies in the range, and the player then
            // receives null input.
            if (0 < testCount)
            {
                tempCommandInput.ButtonUnMask(buttons);
                tempCommandInput.PressButtonUnMask(pressButtons);
                tempCommandInput.ChatUnMask(buttonChat);
                tempCommandInput.H = horizontal;
                tempCommandInput.V = vertical;

                applyEvent.OnPlayerInputFixedUpdate?.Invoke(entryNumber, tempCommandInput);
            }
            else
            {
                applyEvent.OnPlayerInputFixedUpdate?.Invoke(entryNumber, null);
            }

            return;
        });

        gmUseCase.OnServerFixedUpdate();

        // ゲーム共有処理
        gmUseCase.OnCommonFixedUpdate();

        // 各プレイヤーの演出開始処理を読んでくる（仮置き）
        applyEvent.OnPlayerFixedUpdate?.Invoke( true );
    }

    public void OnServerSnapshotUpdate(
        IInputNetworkingModules nmUseCase)
    {
        // Uses wall-clock milliseconds rather than game time; since the last send time starts at
        // 0, the first call always sends.
        long passIntervalMS = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        if (passIntervalMS - lastPassedSnapshotUpdateMS < snapshotUpdateRateMS)
        {
            return;
        }
        lastPassedSnapshotUpdateMS = passIntervalMS;

        // サーバ送信スナップショット作成
        gmUseCase.ServerCollectWorldSnapshot();
        gmUseCase.SerializeWorldSnapshot(nmUseCase);

        nmUseCase.ServerFrameUpdate();
    }
}
