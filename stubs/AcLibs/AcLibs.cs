// Stand-in for the cabinet maker's Ac* PCB libraries: POS event reports, the error registry, test-mode entry flag, e-amusement switch, boot sequence and security key check.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KAMUNITY;

public enum AcPosevType { game_entry, CARD_REGISTER, gacha_point, gacha_credit }

public static class AcPosev
{
    public static readonly List<AcPosevType> Reports = new List<AcPosevType>();

    public static void Report(AcPosevType type)
    {
        Reports.Add(type);
        Debug.Log("AcPosev " + type);
    }
}

public enum AcErrorProgramCode { PcbStatusMonitor, GameRuntime2 }

public struct AcErrorCode
{
    public int code, subCode;
    public AcErrorCode(int code, int subCode) { this.code = code; this.subCode = subCode; }
    public bool isValid => code != 0 || subCode != 0;
    public override string ToString() => code + "-" + subCode;
}

// The error the cabinet shows: as the maker's frame does, the first one puts the cabinet in its error state,
// its code is printed once and no game script is stepped after it (the frame loop goes on showing nothing).
public static class AcError
{
    public static AcErrorProgramCode? Program { get; private set; }
    public static AcErrorCode Code { get; private set; }

    public static void Set(AcErrorProgramCode program, AcErrorCode code)
    {
        if (Program != null) return;
        Program = program;
        Code = code;
        Debug.LogError($"AcError {program} {code}");
        UnityEngine.StandIn.Engine.Halted = true;
    }

    internal static void Clear() { Program = null; Code = default; }
}

public static class AcFrameGame
{
    public static bool EnableEnterTestMode { get; set; }
}

public static class AcFrameUtility
{
    public static bool IsEnableEamusement() => KamunityInstance.isEa3Boot;
}

public static class PcbControl
{
    // Waits for the e-amusement network to leave its booting/connecting states; reports an error unless it comes up.
    public static IEnumerator CoBoot(Action<bool> onEnd)
    {
        while (AvsEa3.Status == AvsTypes.EA3_STATUS.EA3_STATUS_BOOTING || AvsEa3.Status == AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTING)
            yield return null;
        onEnd?.Invoke(AvsEa3.Status != AvsTypes.EA3_STATUS.OPEN);
    }
}

// AC14: the cabinet's security key must be attached; the stand-in machine has none, so the check reports it missing.
public static class SecurityKeyCheck
{
    public const int KeyNotFound = 14;

    public static AcErrorCode CheckStatus()
    {
        var status = default(Bootstrap.IKeyStatus);
        Bootstrap.GetIkeyStatus(ref status);
        return status.license.available ? default : new AcErrorCode(KeyNotFound, 1);
    }
}
