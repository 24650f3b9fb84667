/*
 * Shows the items in m_displayItem only during a window of tutorial phases, toggled through the
 * phase-change event subscribed in SetEvent and removed in Dispose.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// 残りの鬼の集約UI
  /// </summary>
  public class TutorialGameUIRemainingHito : MonoBehaviour, ITutorialGameUI
  {
    [SerializeField]
    GameObject[] m_displayItem = null;

    /// <summary> 表示制御用イベントハンドラ </summary>
    private TutorialUIEvent eventReciver = null;
    /// <summary> チュートリアルフラグ更新イベント </summary>
    private TutorialCommonEvent commonEvent = null;

    #region ITutorialGameUI
    /// <summary>
    /// 表示制御用イベントハンドラ設定。
    /// </summary>
    /// <param name="commonEvent">フェイズ変更イベント</param>
    /// <returns>なし</returns>
    public void SetEvent(TutorialUIEvent uEvent, TutorialCommonEvent cmnEvent)
    {
      // Phase handling starts only once this is called; until then the items keep whatever active
      // state the scene gave them.
      eventReciver = uEvent;
      commonEvent = cmnEvent;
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
      // Inclusive window by enum order: the items show from ExplainRule_PostBoss through
      // ExplainRule_StageClear and are hidden for any phase before or after it.
      if (TutorialPhase.ExplainRule_PostBoss <= phase && phase <= TutorialPhase.ExplainRule_StageClear)
      {
        foreach (GameObject go in m_displayItem)
        {
          go.SetActive(true);
        }
      }
      else
      {
        foreach (GameObject go in m_displayItem)
        {
          go.SetActive(false);
        }
      }
    }
  }
}
