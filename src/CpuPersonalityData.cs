/*
 * Holds a CPU's seven tuning levels, all starting at LevelMin. SetParam stores them as given in
 * one fixed argument order, and the random and tutorial setters go through it.
 */
using UnityEngine;

public class CpuPersonalityData
{
    public const int LevelMin = 1;
    public const int LevelMax = 9;

    public int ThinkLevel { get; private set; } = LevelMin;
    public int HitoGotoGoalLevel { get; private set; } = LevelMin;
    public int HitoCollectKeyLevel { get; private set; } = LevelMin;
    public int UseItemTimingLevel { get; private set; } = LevelMin;
    public int OniChaseLevel { get; private set; } = LevelMin;
    public int OniDefenceLevel { get; private set; } = LevelMin;
    public int UseSkillTimingLevel { get; private set; } = LevelMin;

    public void SetParam(int think, int hitoGotoGoal, int hitoCollectKey, int useItemTiming, int oniChase, int oniDefence, int useSkillTiming)
    {
        ThinkLevel = think;
        HitoGotoGoalLevel = hitoGotoGoal;
        HitoCollectKeyLevel = hitoCollectKey;
        UseItemTimingLevel = useItemTiming;
        OniChaseLevel = oniChase;
        OniDefenceLevel = oniDefence;
        UseSkillTimingLevel = useSkillTiming;
    }

    public void SetRandomParam()
    {
        // Random.Range with int bounds excludes the maximum, so LevelMax + 1 lets each level land
        // anywhere from 1 to 9.
        int r() => Random.Range(LevelMin, LevelMax + 1);
        SetParam(r(), r(), r(), r(), r(), r(), r());
    }

    // The tutorial CPUs think at the lowest level so the player can catch and escape them.
    public void SetTutorialParam() => SetParam(LevelMin, LevelMin, LevelMin, LevelMin, LevelMin, LevelMin, LevelMin);
}
