using System;
using UnityEngine;

// The name plate above a player: who it is, what the game phase shows and the dash gauge under it.
public class BattlePlayerUnitNamePlate : IDisposable
{
    public int EntryNumber { get; }
    public GameObject Root { get; private set; }
    public bool IsSelf { get; }
    public string Name { get; }
    public GameMainPhaseDefine.Phase Phase { get; private set; }
    public float DashGauge { get; private set; }

    public BattlePlayerUnitNamePlate(int entryNumber, GameObject root, bool isSelf, string name, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        Root = root;
        IsSelf = isSelf;
        Name = name;
    }

    public void ChangePhase(GameMainPhaseDefine.Phase phase) => Phase = phase;
    public void OnChangeDashGauge(float energy) => DashGauge = energy;

    public void Dispose()
    {
        if (Root != null) UnityEngine.Object.Destroy(Root);
        Root = null;
    }
}
