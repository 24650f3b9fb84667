/*
 * Holds one Action<int, bool> callback that callers set and invoke; there is no logic here.
 */
using System;

public class SkillDataStoreTsubakiInvide
{
    public Action<int, bool> OnChangeDisplayOmenState { get; set; }
}
