/*
 * Runs one yes/no choice at a time. StartSelect resets the cursor to Yes and hands out a new
 * CallbackReceiver. Update moves the cursor with menu left/right and decides on the decide or
 * cancel input, and Decide passes a result only while the receiver exists and has not finished.
 */
using UnityEngine;

public class YesNoSelect : MonoBehaviour
{
    public enum Result
    {
        None,
        Yes,
        YES = Yes,
        No,
        NO = No,
        CancelOrNo = No,
        EMPTY,
        ERROR,
    }

    public enum CallbackTiming
    {
        Normal,
        Result,
        StartOnAppear,
        Yes_PressDown,
        ON_CANCELED,
        OnAllComplete,
    }

    public enum Mode
    {
        Normal,
        Same,
        Close,
        EMPTY_CANCELABLE,
    }

    CallbackReceiver<Result> m_Receiver;
    Mode m_Mode;

    public bool isSelecting => m_Receiver != null && !m_Receiver.isFinish;
    public Result cursor { get; private set; } = Result.Yes;

    public CallbackReceiver<Result> StartSelect(CallbackTiming timing, Mode mode = Mode.Normal)
    {
        m_Mode = mode;
        cursor = Result.Yes;
        m_Receiver = new CallbackReceiver<Result>();
        return m_Receiver;
    }

    public void Decide(Result result)
    {
        if (isSelecting)
        {
            m_Receiver.Callback(result);
        }
    }

    /// <summary>
    /// With the receiver nulled, selecting stops and later Decide calls do nothing.
    /// </summary>
    public void Abort() => m_Receiver = null;

    public void OnYes() => Decide(Result.Yes);

    public void OnNo() => Decide(Result.No);

    void Update()
    {
        if (!isSelecting)
        {
            return;
        }
        if (UJKIO.IsTrigger(BooleanInputType.MENU_LEFT))
        {
            cursor = Result.Yes;
        }
        else if (UJKIO.IsTrigger(BooleanInputType.MENU_RIGHT))
        {
            cursor = Result.No;
        }
        // The cursor moves before the decide check, so pressing right and decide in the same frame
        // picks No.
        if (UJKIO.IsDecideTrigger())
        {
            Decide(cursor);
        }
        else if (UJKIO.IsCancelTrigger())
        {
            // Cancel gives EMPTY only in EMPTY_CANCELABLE mode, otherwise No.
            Decide(m_Mode == Mode.EMPTY_CANCELABLE ? Result.EMPTY : Result.No);
        }
    }
}
