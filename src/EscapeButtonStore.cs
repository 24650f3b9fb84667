/*
 * Tracks whether the escape gate may be used and which entry escaped first. ServerSetCondition
 * combines the phase and score flags into IsEscapePossible. Only when that result flips does it
 * enable or disable the button and raise OnChangeEscapePossible. ServerEscape latches the first
 * caller while the gate is open. The snapshot pair copies the four values to and from an
 * INetEscape. ClientApply goes through ServerSetCondition, so clients get the same button toggling
 * and event.
 */
using System;

// The escape gate: open once the phase allows it and a runner team's master key is full; the first runner through wins.
public class EscapeButtonStore : IEscapeButtonStore
{
    private bool phaseIsOk, scoreIsOk, escaped;
    private int firstEntryNumber = -1;

    public IEscapeButton EscapeButton { get; }
    public Action<bool> OnChangeEscapePossible { get; set; }
    public bool IsEscapePossible => phaseIsOk && scoreIsOk;
    public bool Escaped => escaped;

    public EscapeButtonStore(IEscapeButton escapeButton) => EscapeButton = escapeButton;

    public void ServerSetCondition(bool phaseOk, bool scoreOk)
    {
        // Comparing before and after keeps repeated calls quiet: going from (true,false) to
        // (true,true) fires once with true, while calling (true,true) again fires nothing.
        bool before = IsEscapePossible;
        phaseIsOk = phaseOk;
        scoreIsOk = scoreOk;
        if (before != IsEscapePossible)
        {
            EscapeButton?.SetEnable(IsEscapePossible);
            OnChangeEscapePossible?.Invoke(IsEscapePossible);
        }
    }

    public void ServerEscape(int entryNumber)
    {
        // The first successful call wins. Later calls, or any call while the gate is closed, leave
        // escaped and firstEntryNumber untouched.
        if (!IsEscapePossible || escaped) return;
        escaped = true;
        firstEntryNumber = entryNumber;
    }

    public int ServerGetFirstEscapeEntryNumber() => firstEntryNumber;

    public void ServerCollectWorldSnapshot(IEscapeButtonStore.INetEscape escape)
    {
        escape.PhaseIsOk = phaseIsOk;
        escape.ScoreIsOk = scoreIsOk;
        escape.Escaped = escaped;
        // No escaper is held as -1 but sent as 0. The receiving side tells the two apart only
        // through Escaped.
        escape.FirstEntryNumber = Math.Max(0, firstEntryNumber);
    }

    public void ClientApply(IEscapeButtonStore.INetEscape escape)
    {
        ServerSetCondition(escape.PhaseIsOk, escape.ScoreIsOk);
        escaped = escape.Escaped;
        // Undoes the clamp: with Escaped false the received 0 is read back as -1, meaning no one.
        firstEntryNumber = escape.Escaped ? escape.FirstEntryNumber : -1;
    }
}
