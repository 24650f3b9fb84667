/*
 * Runs the end of a battle. When the phase store reports that the ending is ready, it moves the
 * sub-phase to BattleIsOver. When the result store pre-fixes the result, it syncs danger points
 * before fixing the result: the server broadcasts each entry's raw danger point, and each client
 * stores them and answers with a ResultReceived command. The server waits for every connected
 * entry or for 15 seconds. After the store reports the fixed result, it picks the win type, runs
 * the end demo through dataAccess.OnGameEnd, moves the sub-phase to BattleResult and tells the
 * game master the game is over.
 */
using UnityEngine;
using ChaseGame.UI;
using System.Threading.Tasks;
using System;
using MLAPI.Serialization.Pooled;
using System.Text;

public class BattleIsOverUseCase : IDisposable
{
    /// <summary>
    /// Number of entry slots. The danger values sent, the array read on clients and resultReceived
    /// all use this size, so sender and receiver must agree on it.
    /// </summary>
    private const int totalEntryNum = 6;

    IOutputBattle output;
    IDataAccessBattle dataAccess;

    GameSubPhaseController gameSubPhaseController;
    IGameMainDataStores gameMainDataStores;
    IGameMainPhaseJudge gameMainPhaseJudge;
    IGameMainPhaseStore gameMainPhaseStore;
    IResultInfoStore resultInfoStore;

    private IInputNetworkingGameMaster _gmController; // 各キャラ向け GM に転送している
    private NetworkingModulesControlEvent netModuleControl;
    private NetworkingModulesPresenterEvent netPresenterEvent;
    private NetworkingModulesDataAccess netDataAccess;

    /// <summary>
    /// Set by the first fixed-result event, so the end sequence runs once per instance.
    /// </summary>
    private bool isResultFixed;
    /// <summary>
    /// One flag per entry slot, indexed by entry number; it is set only on the server path, when
    /// that entry's ResultReceived command arrives.
    /// </summary>
    private bool[] resultReceived; // クライアントから帰ってきたかどうか
    private bool isClientResultReceived; // クライアント用

    public BattleIsOverUseCase(NetworkingEventHub eh, IOutputBattle o, IDataAccessBattle da)
    {
        output = o;
        dataAccess = da;

        _gmController = eh.GameMasterController.UseCase;

        gameSubPhaseController = eh.GameSubPhaseController;

        var dataStore = eh.GameMasterDataAccessEventHub.GameMainDataStores;
        this.gameMainDataStores = dataStore;

        var judgements = gameMainDataStores.RuleJudgements;
        // Lets the cached phase judge be fetched again when this peer becomes the server.
        judgements.ChangedToServer += onChangedToServer;

        gameMainPhaseJudge = dataStore.RuleJudgements.Phase;
        gameMainPhaseStore = dataStore.PhaseStore;
        gameMainPhaseStore.OnReadyBattleIsOver += onReadyBattleIsOver;

        resultInfoStore = dataStore.ResultInfoStore;
        resultInfoStore.OnPreFixResultInfo += onPreFixResultInfo;
        resultInfoStore.OnFixResultInfo += onFixResultInfo;

        netModuleControl = eh.NetworkingModulesControlEventHub;
        netPresenterEvent = eh.NetworkingModulesPresenterEventHub;
        // Client side of the result exchange: this handler receives the danger broadcast.
        netPresenterEvent.OnClientRecvStream += onClientReceiveServerData;

        // Server side of the result exchange: this handler receives each client's acknowledgement.
        dataAccess.OnServerRecvCmdStream += onServerRecvStream;
        this.netDataAccess = eh.NetworkingModulesDataAccess;

        resultReceived = new bool[totalEntryNum];
    }

    public void Dispose()
    {
        Debug.Log($"{this.GetType()} Disposed");
        _gmController = null;
        gameSubPhaseController = null;

        var judgements = this.gameMainDataStores.RuleJudgements;
        judgements.ChangedToServer -= onChangedToServer;

        this.gameMainDataStores = null;
        gameMainPhaseJudge = null;
        gameMainPhaseStore.OnReadyBattleIsOver -= onReadyBattleIsOver;

        gameMainPhaseStore = null;

        resultInfoStore.OnPreFixResultInfo -= onPreFixResultInfo;
        resultInfoStore.OnFixResultInfo -= onFixResultInfo;
        resultInfoStore = null;
        netModuleControl = null;
        netPresenterEvent.OnClientRecvStream -= onClientReceiveServerData;
        netPresenterEvent = null;
        dataAccess.OnServerRecvCmdStream -= onServerRecvStream;
        dataAccess = null;
        netDataAccess = null;
    }


    //デモが終わったら呼ばれる
    private void onReadyBattleIsOver()
    {
        gameMainDataStores.BattlePlayerUnitRoot.OnRoleChangeAnimation();

        gameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.BattleIsOver);
        gameMainPhaseJudge.BattleIsOvered();
    }

    // 演出の前
    private async void onPreFixResultInfo()
    {
        Debug.Log($"{this.GetType()} onPreFixResultInfo start");

        float timestamp = 0;

        // データを送る
        if (gameMainDataStores.IsServer)
        {
            // The broadcast goes out first and the timer starts after it, so the 15-second limit
            // covers only the wait for acknowledgements.
            this.serverSendBattleResult();

            timestamp = Time.time;

            // 全員からデータが帰ってくるまで待つ
            while (this.serverIsResultReceived() == false)
            {
                // Polls every 10 ms; past 15 s it logs and fixes the result without the missing
                // acks.
                await Task.Delay(10);
                if (Time.time - timestamp > 15f)
                {
                    // The timeout log lists each entry's connection and answer state; for example,
                    // "en:2 con:True recv:False" marks an entry that was still awaited.
                    var sb = new StringBuilder();
                    for (int i = 0; i < totalEntryNum; i++)
                    {
                        sb.Append($"en:{i} con:{netDataAccess.IsConnectClient(i)} recv:{resultReceived[i]}");
                    }

                    UnityEngine.Debug.LogError($"{this.GetType()} onPreFixResultInfo server timeout [{sb.ToString()}]");
                    break;
                }
            }
        }
        else
        {
            // Clients send nothing here; onClientReceiveServerData sets the flag that ends this
            // loop when the broadcast arrives.
            timestamp = Time.time;

            // データを受ける
            while (isClientResultReceived == false)
            {
                await Task.Delay(10);
                if (Time.time - timestamp > 15f)
                {
                    UnityEngine.Debug.LogError($"{this.GetType()} onPreFixResultInfo client timeout");
                    break;
                }
            }
        }

        // 結果を確定させる
        resultInfoStore.FixResult();

        Debug.Log($"{this.GetType()} onPreFixResultInfo end");
    }

    //勝敗被害情報確定を検知した時に呼ばれる
    private async void onFixResultInfo(IResultInfo resultInfo)
    {
        // A repeated fixed-result event finds the flag set and does nothing.
        if (isResultFixed == false)
        {
            isResultFixed = true;

            Debug.Log($"{this.GetType()} onFixedResult");

            //勝敗判定
            IWinLoseTeamJudgement judge = dataAccess.GameMainDataStores.RuleJudgements.WinLoseTeamJudgement;

            // A draw is checked before the client-winner flag, so it takes precedence; if neither
            // flag is set, the boss wins.
            if (judge.IsDraw == true)
            {
                //実行
                await ASyncExceptionCatch.Await(startBattleIsOverDemo(ChaseGame.GameConstants.WINTYPE.DRAW, judge.Settle));
            }
            else if (judge.IsClientWinner)
            {
                //実行
                await ASyncExceptionCatch.Await(startBattleIsOverDemo(ChaseGame.GameConstants.WINTYPE.USER_WIN, judge.Settle));
            }
            else
            {
                //実行
                await ASyncExceptionCatch.Await(startBattleIsOverDemo(ChaseGame.GameConstants.WINTYPE.BOSS_WIN, judge.Settle));
            }

            //ステートの設定
            gameSubPhaseController?.SetParameter(GameSubPhaseController.Parameters.BattleResult);

            // ここで終了処理
            _gmController.GameIsOver();
        }
    }

    private void onChangedToServer()
    {
        // Fetches the phase judge again from the current rule judgements after the switch to
        // server, so onReadyBattleIsOver uses the judge that is current at that point.
        gameMainPhaseJudge = gameMainDataStores.RuleJudgements.Phase;
    }

    //勝敗発表＆ロード画面へ
    private async Task startBattleIsOverDemo(ChaseGame.GameConstants.WINTYPE wt, ChaseGame.GameConstants.SETTLETYPE st)
    {
        UnityEngine.Debug.Log($"{this.GetType()} onBattleIsOver:{wt}");
        // The task is started before the log line and awaited after it, so the log marks the call
        // and not its completion.
        var t = dataAccess.OnGameEnd(wt, st, output);
        UnityEngine.Debug.Log($"{this.GetType()} dataAccess.OnGameEnd(wt) called");
        await ASyncExceptionCatch.Await(t);
    }

    // [ NetWork Send Module ==================================

    private void serverSendBattleResult()
    {
        // Raw danger points indexed by entry number; only the first totalEntryNum values are sent.
        var danger = dataAccess.GameMainDataStores.RuleJudgements.ClientDanger.GetRawDangerPoint();

        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                // Six floats are written in entry order 0 to 5, and onClientReceiveServerData
                // reads them back in the same order, so the layout must change on both sides
                // together.
                for (int i = 0; i < totalEntryNum; i++)
                {
                    writer.WriteSingle(danger[i]);
                }
            }
            // Sent after the writer has been disposed while the pooled buffer is still open; the
            // buffer is disposed at the end of the using block.
            netModuleControl.ServerSendAllClientsStream?.Invoke(
                NetworkingModulesControlEvent.ServerSendStreamCommand.BattleResult,
                stream);
        }
    }

    private void onClientReceiveServerData(
        NetworkingModulesControlEvent.ServerSendStreamCommand command,
        System.IO.Stream stream)
    {
        // Other stream commands that arrive on the same event are ignored here.
        if (command == NetworkingModulesControlEvent.ServerSendStreamCommand.BattleResult)
        {
            var rawdanger = new float[totalEntryNum];

            // データを更新する
            using (var reader = PooledNetworkReader.Get(stream))
            {
                for (int i = 0; i < totalEntryNum; i++)
                {
                    rawdanger[i] = reader.ReadSingle();
                }
            }
            // データセット
            dataAccess.GameMainDataStores.RuleJudgements.ClientDanger.SetRawDangerPoint(rawdanger);

            // Setting the flag before replying ends the client's wait in onPreFixResultInfo; the
            // reply carries only the command byte.
            this.isClientResultReceived = true;
            this.clientSendServerData();
        }
    }

    private void clientSendServerData()
    {
        using (var stream = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(stream))
            {
                writer.WriteByte((byte)NetworkingModulesControlEvent.netCommand.ResultReceived);
            }
            netModuleControl.ClientSendStream?.Invoke(stream);
        }
    }

    private void onServerRecvStream(
        int entryNumber,
        NetworkingModulesControlEvent.netCommand cmd,
        PooledNetworkReader reader)
    {
        if (cmd != NetworkingModulesControlEvent.netCommand.ResultReceived)
        {
            return;
        }

        // entryNumber must lie in 0 to 5, the size of resultReceived; a repeated acknowledgement
        // just sets the flag again.
        resultReceived[entryNumber] = true;
    }

    private bool serverIsResultReceived()
    {
        // Only connected entries count. With entries 0 and 3 connected and only 0 answered, this
        // returns false; once 3 answers or disconnects, it returns true. With no entry connected,
        // it returns true at once.
        for (int i = 0; i < resultReceived.Length; i++)
        {
            if (netDataAccess.IsConnectClient(i) == true
                && resultReceived[i] == false)
            {
                return false;
            }
        }

        return true;
    }
}
