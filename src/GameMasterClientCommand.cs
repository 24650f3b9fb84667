/*
 * Handles client-side input in a networked match. OnClientUpdate picks up the local entry number,
 * records local input every frame and, at most about 61 times a second, sends the buffered input
 * as a command and clears it. OnClientInputFixedUpdate, through WorldSnapshotSimulate, loads the
 * server's world snapshot whenever its sequence number is new. It then merges the button masks of
 * local commands the server has not yet covered into one input for the local player and gives
 * every other player null input. baseCommandSequenceNumber is the cursor shared by these steps.
 */
using ChaseGame;
using UnityEngine;

public class GameMasterClientCommand
{
    private IInputNetworkingGameMaster gmUseCase;

    /// <summary>
    /// Sequence number of the last snapshot deserialized; a different number means a new snapshot
    /// has arrived.
    /// </summary>
    private int baseSnapshotSequenceNumber;
    /// <summary>
    /// Highest local command sequence number already merged into the temporary input.
    /// </summary>
    private int baseCommandSequenceNumber;

    /// <summary>
    /// Stays negative until OnClientUpdate receives an entry number, which keeps the fixed update
    /// inert.
    /// </summary>
    private int myEntryNumber = int.MinValue;

    /// <summary>
    /// バトル 入力
    /// </summary>
    public IChaseBattleInput BattleInput
    {
        get;
        set;
    }

    private NetworkingPlayerInput playerInput = new NetworkingPlayerInput();
    private float clientUpdateRateMS;
    private NetworkingPlayerInput tempCommandInput = new NetworkingPlayerInput();

    /// <summary>
    /// カメラの視線
    /// </summary>
    private Vector3 cameraDirect { get; set; } = Vector3.forward;

    public GameMasterClientCommand(
        IInputNetworkingGameMaster uc,
        NetworkingEventHub eventHub)
    {
        gmUseCase = uc;
        // The hub holds the same playerInput instance that OnClientUpdate fills and clears.
        eventHub.InputBattleUI = playerInput;
        // Camera forward changes arrive through this event and become the direction passed to
        // InputUpdate.
        eventHub.FollowCameraEventHub.Forword += onCameraDirect;
    }

    public void OnDisable( NetworkingEventHub eventHub)
    {
        gmUseCase = null;
        eventHub.InputBattleUI = null;
        // Removes the handler only if this is the same hub that was given to the constructor.
        eventHub.FollowCameraEventHub.Forword -= onCameraDirect;
    }

    public void OnClientInputFixedUpdate(
        IInputNetworkingModules useCase, ClientCommandApplyEvent ccApplyEvent)
    {
        // No simulation runs until the server has assigned this client an entry number.
        if (myEntryNumber < 0)
        {
            return;
        }

        useCase.WorldSnapshotSimulate(
            (int playerCount, EntityRecvedSnapshot lastEntityWorldSnapshot, EntityUserCommandTable[] commandTables, int commandHeadIndex)
            =>
            {
                // サーバから帰ってきた最新位置への補正
                if (baseSnapshotSequenceNumber == lastEntityWorldSnapshot.Packet.SnapshotSequenceNumber)
                {
                    // Same snapshot as before: nothing is deserialized, and only the next local
                    // command is merged, e.g. base 40 merges command 41 and moves the base to 41.
                    for (int entryNumber = 0; entryNumber < playerCount; entryNumber++)
                    {
                        if (entryNumber == myEntryNumber)
                        {
                            createMyTempCommandInput(baseCommandSequenceNumber + 1, commandTables, ccApplyEvent);
                        }
                        else
                        {
                            ccApplyEvent.OnPlayerInputFixedUpdate?.Invoke(entryNumber, null);
                        }
                    }

                    return;
                }

                // New snapshot: world state is replaced by the server's, and local commands are
                // merged up to the last command the server reports.
                var packet = lastEntityWorldSnapshot.Packet;
                baseSnapshotSequenceNumber = packet.SnapshotSequenceNumber;
                int localBaseCommandSequenceNumer = packet.LastCommandSequenceNumber;

                gmUseCase.DeserializeWorldSnapshot(packet.LastData);
                for (int entryNumber = 0; entryNumber < playerCount; entryNumber++)
                {
                    // If the server's last command number is not above the stored base, nothing is
                    // merged and the local player receives null input.
                    if (entryNumber == myEntryNumber)
                    {
                        // 基準位置から現在までのコマンドを合成し仮位置を設定する
                        createMyTempCommandInput(localBaseCommandSequenceNumer, commandTables, ccApplyEvent);
                    }
                    else
                    {
                        ccApplyEvent.OnPlayerInputFixedUpdate?.Invoke(entryNumber, null);
                    }
                }
                return;
            }
        );

        // ゲーム共有処理
        gmUseCase.OnCommonFixedUpdate();

        // 各プレイヤーの演出開始処理を読んでくる（仮置き）
        ccApplyEvent.OnPlayerFixedUpdate?.Invoke( false );
    }

    /// <summary>
    /// ORs the button, press and chat masks of commands from baseCommandSequenceNumber + 1 up to
    /// newCmdSeqNum, then moves the base to newCmdSeqNum.
    /// </summary>
    private void createMyTempCommandInput(int newCmdSeqNum, EntityUserCommandTable[] commandTables, ClientCommandApplyEvent ccApplyEvent)
    {
        byte button = 0;
        byte pressButton = 0;
        byte chat = 0;
        int testCount = 0;

        // サーバから帰ってきた最新位置＋１から、現在の時間までにクライアントが実施したコマンドを合成し現在とする
        for (int i = baseCommandSequenceNumber + 1; i <= newCmdSeqNum; i++)
        {
            // commandTables is a ring indexed by sequence modulo its length, e.g. length 32 and
            // sequence 70 read slot 6.
            ClientUserCommandPacket packet = commandTables[i % commandTables.Length].CommandPacket;
            // A slot holding a sequence below i does not contain command i and is skipped, though
            // it still counts toward testCount.
            if (packet.CommandSequenceNumber >= i)
            {
                ClientUserCommandData data = packet.CommandData;
                gmUseCase.DeserializeClientCommand(data, out var entity);
                // Each command is decoded into tempCommandInput, and only its masks are
                // accumulated.
                gmUseCase.ClientCommandEntityToNetworkingInput(ref tempCommandInput);
                button |= tempCommandInput.ButtonMask();
                pressButton |= tempCommandInput.PressButtonMask();
                chat |= tempCommandInput.ChatMask();
            }
            ++testCount;
        }

        // Advanced even when some slots were skipped.
        baseCommandSequenceNumber = newCmdSeqNum;

        // The loop runs once for each command past the merged base, so a null input is sent only
        // when no command was sent since.
        if (0 < testCount)
        {
            tempCommandInput.ButtonUnMask(button);
            tempCommandInput.PressButtonUnMask(pressButton);
            tempCommandInput.ChatUnMask(chat);
            ccApplyEvent.OnPlayerInputFixedUpdate?.Invoke(myEntryNumber, tempCommandInput);
        }
        else
        {
            ccApplyEvent.OnPlayerInputFixedUpdate?.Invoke(myEntryNumber, null);
        }
    }

    /// <summary>
    /// クライアント サーバのスナップショット受信 コマンドの送信
    /// </summary>
    /// <param name="useCase"></param>
    /// <param name="ccApplyEvent"></param>
    public void OnClientUpdate(IInputNetworkingModules useCase, ClientCommandApplyEvent ccApplyEvent)
    {
        {
            // Checked every frame, and the game master is told only when the number changes.
            int entryNumber = useCase.GetMyEntryNumber();
            if (myEntryNumber != entryNumber)
            {
                myEntryNumber = entryNumber;

                // サーバから自分の番号の通達が来たので設定する
                gmUseCase.ClientPlayerEntryNumber(myEntryNumber);
            }
        }

        if (null != BattleInput)
        {
            playerInput.InputUpdate(BattleInput, cameraDirect);
        }

        // クライアント通信リミット
        float passIntervalMS = Time.time;
        // Enforces at least 1/61 s, about 16.4 ms of scaled time, between sends; frames inside
        // that window only add to the buffered input.
        float rate60FPS = 1.0f / 61.0f;
        if (passIntervalMS - clientUpdateRateMS < rate60FPS)
        {
            return;
        }

        clientUpdateRateMS = passIntervalMS;

        // コマンド通信
        gmUseCase.SerializeClientCommand(useCase, playerInput);
        // Input is cleared only after a send, so presses made between sends are carried into the
        // next command.
        useCase.ClientFrameUpdate();

        // 送信した入力情報をクリアする
        playerInput.InputClear();

        return;
    }

    /// <summary>
    /// 視点切り替えコールバック
    /// </summary>
    private void onCameraDirect( Vector3 forword )
    {
        cameraDirect = forword;
    }
}
