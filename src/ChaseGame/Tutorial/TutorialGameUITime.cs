/*
 * Shows the tutorial clock from ExplainRule_Specification onward and writes each timer tick into
 * its text. SetEvent resets the text and subscribes the phase handler; ticks arrive through a
 * separate TutorialUIEvent given to SetTimerEvent, which can differ from the one given to
 * SetEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// 時計の集約UI
  /// </summary>
  public class TutorialGameUITime : MonoBehaviour, ITutorialGameUI
  {
    [SerializeField]
    GameObject m_displayItem = null;
    [SerializeField]
    TextMeshProUGUI m_time = null;

    /// <summary> 表示制御用イベントハンドラ </summary>
    private TutorialUIEvent eventReciver = null;
    /// <summary> チュートリアルフラグ更新イベント </summary>
    private TutorialCommonEvent commonEvent = null;
    /// <summary> チュートリアル用タイマー更新イベント </summary>
    private TutorialUIEvent timerEventReciver = null;

    #region ITutorialGameUI
    /// <summary>
    /// 表示制御用イベントハンドラ設定。
    /// </summary>
    /// <param name="commonEvent">フェイズ変更イベント</param>
    /// <returns>なし</returns>
    public void SetEvent(TutorialUIEvent uEvent, TutorialCommonEvent cmnEvent)
    {
      eventReciver = uEvent;
      commonEvent = cmnEvent;
      Init();
      eventReciver.ChangeGameUIEvent += ChangeDisplay;
    }

    /// <summary>
    /// ViewのDispose。
    /// </summary>
    /// <returns>なし</returns>
    public void Dispose()
    {
      if (eventReciver != null)
      {
        eventReciver.ChangeGameUIEvent -= ChangeDisplay;
        eventReciver = null;
      }
      if (commonEvent != null)
      {
        commonEvent = null;
      }
    }

    #endregion

    /// <summary>
    /// 表示状態の変更。
    /// </summary>
    /// <param name="phase">TutorialPhase</param>
    /// <returns>なし</returns>
    protected void ChangeDisplay(TutorialPhase phase)
    {
      // Hidden for every phase before ExplainRule_Specification and shown for it and every later
      // phase.
      if (phase >= TutorialPhase.ExplainRule_Specification)
      {
        m_displayItem.SetActive(true);
      }
      else
      {
        m_displayItem.SetActive(false);
      }
    }

    /// <summary>
    /// 各Componentの初期化処理。
    /// </summary>
    protected void Init()
    {
      // Written as a full-width zero, matching the wide digits OnChangeTime writes.
      m_time.text = "０";
    }

    /// <summary>
    /// チュートリアルタイマーイベント設定。
    /// </summary>
    /// <returns>なし</returns>
    public void SetTimerEvent(TutorialUIEvent e)
    {
      timerEventReciver = e;
      timerEventReciver.TutorialTimerEvent += OnChangeTime;
    }

    /// <summary>
    /// チュートリアル時間が更新された際のイベントハンドラ。
    /// </summary>
    /// <param name="time">秒総数</param>
    /// <returns>なし</returns>
    protected void OnChangeTime(int time)
    {
      // Ticks are dropped while the clock is hidden, so when it appears it shows the last value
      // written, or the zero from Init. D3 is the standard .NET format that pads to at least three
      // digits, so 7 seconds becomes 007 before the wide conversion.
      if (m_displayItem.activeSelf == true)
      {
        m_time.text = CGPUtility.ReplaceToWideNumber(time, "D3");
      }
    }
  }
}
