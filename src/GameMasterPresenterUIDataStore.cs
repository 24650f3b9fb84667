/*
 * Builds one UI presenter per battle team member and indexes them for the UI as the client, its
 * friends and its enemies. The constructor sizes every array from the member count and assumes two
 * teams of equal size. SetUiId must run once the team store and unit root are filled, before
 * BattlePlayerForUI, Friends or Enemies are read. It places each presenter at its UI id and
 * records the entry number to UI id mapping that BattlePlayerForUI uses.
 */
using System;

/// <summary>
/// 外部からの注文にこたえていく操作UI
/// リクエストのたびにデータを更新するのでCurrent命名規則で作る
/// </summary>
public class GameMasterPresenterUIDataStore : IBattlePlayerForUIDataStore
{
    private IBattleTeamStore battleTeamStore;
    private IBattlePlayerForUI[] battlePlayerForUIs;
    /// <summary>
    /// Maps an entry number (the index) to a UI id, and that UI id indexes battlePlayerForUIs.
    /// </summary>
    private int[] entryNumberToUIId;

    public int ClientEntryNumber { get { return battleTeamStore.ClientPlayerEntryNumber; } }
    public IBattlePlayerForUI[] Friends { private set; get; }
    public IBattlePlayerForUI[] Enemies { private set; get; }

    public GameMasterPresenterUIDataStore(IBattleTeamStore iBTS)
    {
        battleTeamStore = iBTS;
        battlePlayerForUIs = new IBattlePlayerForUI[iBTS.Members.Length];
        // With 8 members, Friends has 4 slots: the client at index 0 plus up to 3 friends. Enemies
        // starts with 4 slots but SetUiId replaces that array.
        Friends = new IBattlePlayerForUI[iBTS.Members.Length / 2];  // 正確に配列を作るためには、チームが正式に決まってからやるべし
        Enemies = new IBattlePlayerForUI[iBTS.Members.Length / 2];  // 正確に配列を作るためには、チームが正式に決まってからやるべし        
        entryNumberToUIId = new int[iBTS.Members.Length];
    }

    public void Dispose()
    {
        if (battlePlayerForUIs != null)
        {
            for (int i = 0; i < battlePlayerForUIs.Length; ++i)
            {
                if (battlePlayerForUIs[i] != null)
                {
                    battlePlayerForUIs[i].Dispose();
                    battlePlayerForUIs[i] = null;
                }
            }
            battlePlayerForUIs = null;
        }
        Friends = null;
        Enemies = null;
    }
    
    /// <summary>
    /// エントリーNoからBattlePlayerForUIを特定
    /// </summary>
    /// <param name="entryNumber">エントリーNo</param>
    /// <returns></returns>
    public IBattlePlayerForUI BattlePlayerForUI(int entryNumber)
    {
        // Negative entry numbers, such as an unset client entry, are clamped to 0, so the caller
        // gets entry 0's presenter.
        if(entryNumber < 0)
        {
            entryNumber = 0;
        }

        // Two-step lookup from entry number to UI id to presenter. Before SetUiId runs, the map is
        // all zeros and the slots are null, so this returns null.
        return battlePlayerForUIs[entryNumberToUIId[entryNumber]];
    }

    public void SetUiId(IBattlePlayerUnitRoot iBPUR)
    {
        // On a server with no client entry (negative), entry 0 is treated as "self" when splitting
        // friends from enemies.
        int clientEN = battleTeamStore.ClientPlayerEntryNumber;
        if (clientEN < 0)
        {
            clientEN = 0;
        }

        System.Collections.Generic.List<IBattlePlayerForUI> friendList = new System.Collections.Generic.List<IBattlePlayerForUI>();           
        System.Collections.Generic.List<IBattlePlayerForUI> enemyList = new System.Collections.Generic.List<IBattlePlayerForUI>();

        for (int i = 0; i < battleTeamStore.Members.Length; ++i)
        {
            IBattlePlayerUnit bpUnit = iBPUR.BattlePlayerUnits[i];
            IBattlePlayerForUI uiBP = null;
            int uiId = -1;
            if (i == clientEN)
            {
                uiId = 0;   // 自分のUiIdは常に０で固定
                uiBP = new GameMasterPresenterUI(i, uiId, bpUnit.GameObject.transform);
            }
            else
            {
                // Friends and enemies are counted from the entry that stands for the client (0 on a server without one).
                if (battleTeamStore.Member(i).Team == battleTeamStore.Member(clientEN).Team)
                {
                    // Friends are numbered 1, 2, 3 in member order. Example: 8 members, client
                    // entry 2, and same-team entries 0, 1 and 3 get UI ids 1, 2 and 3.
                    uiId = friendList.Count + 1;    // 味方のUIIdは 1 あるいは、それ以上
                    uiBP = new GameMasterPresenterUI(i, uiId, bpUnit.GameObject.transform);
                    friendList.Add(uiBP);
                }
                else if (battleTeamStore.Member(i).Team != battleTeamStore.Member(clientEN).Team)
                {
                    // Enemies are numbered from half the member count upward. With 8 members the
                    // ids are 4, 5, 6 and 7. This layout only fits when each team has exactly
                    // Members.Length / 2 members.
                    uiId = (battleTeamStore.Members.Length / 2) + enemyList.Count;    // 敵のUIIdは 大体プレイヤー数の半分よりも大きな数字
                    uiBP = new GameMasterPresenterUI(i, uiId, bpUnit.GameObject.transform);
                    enemyList.Add(uiBP);
                }
                else {
                    UnityEngine.Debug.Log($"{this.GetType()} {i} isnot friend and enemy.");
                }
            }
            UnityEngine.Debug.Log($"SetUiId uiId:{uiId}");
            battlePlayerForUIs[uiId] = uiBP;
            entryNumberToUIId[i] = uiId;
        }

        // The client's presenter, always stored at UI id 0, becomes the first friend entry.
        Friends[0] = battlePlayerForUIs[0];

        UnityEngine.Debug.Log($"fLC:{friendList.Count} eLC:{enemyList.Count} FL:${Friends.Length}");

        // Friends are copied in after the client, so the order of Friends matches ascending UI id.
        Array.Copy(friendList.ToArray(), 0, Friends, 1, friendList.Count);
        // Replaced with an array sized to the enemies actually found.
        Enemies = enemyList.ToArray();

        // Builds one debug log showing the entry to UI id map and the entry-UI id pairs of
        // Friends, Enemies and all slots.
        string log = $"{this.GetType()} EnToUIId:";
        foreach (int id in entryNumberToUIId)
        {
            log += $"{id}, ";
        }
        log += "\n";

        log += $"Fri:";
        foreach (var item in Friends)
        {
            log += $"{item.EntryNumber}-{item.UIId}, ";
        }
        log += "\n";

        log += $"Ene:";
        foreach (var item in Enemies)
        {
            log += $"{item.EntryNumber}-{item.UIId}, ";
        }
        log += "\n";

        log += $"All:";
        foreach (var item in battlePlayerForUIs)
        {
            log += $"{item.EntryNumber}-{item.UIId}, ";
        }

        UnityEngine.Debug.Log(log);
    }
}
