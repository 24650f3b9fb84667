/*
 * Snapshot contract of EscapeButtonStore. The server fills an INetEscape, which packs the four
 * values into one byte, and clients apply it. Only the first escaper's entry is exposed for
 * reading.
 */
using System;

public interface IEscapeButtonStore
{
    public interface INetEscape
    {
        bool PhaseIsOk { get; set; }
        bool ScoreIsOk { get; set; }
        bool Escaped { get; set; }
        int FirstEntryNumber { get; set; }
        byte Serialize();
        void Deserialize(byte val);
    }

    IEscapeButton EscapeButton { get; }
    Action<bool> OnChangeEscapePossible { get; set; }
    int ServerGetFirstEscapeEntryNumber();
    void ServerCollectWorldSnapshot(INetEscape escape);
    void ClientApply(INetEscape escape);
}
