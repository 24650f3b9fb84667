/*
 * Zeroes both team score displays when its events are set; its phase handler leaves the display
 * unchanged for every phase.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// スコアの集約UI
  /// </summary>
  public class TutorialGameUIScore : MonoBehaviour, ITutorialGameUI
  {
    private enum ScoreUpTarget
    {
      Player = 0,
      Enemy = 1,
      None = 2
    }

    [SerializeField] private SpriteNumberRenderer m_playerTeamScore = null;
    [SerializeField] private SpriteNumberRenderer m_enemyTeamScore = null;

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
      eventReciver = uEvent;
      commonEvent = cmnEvent;
      // Init runs before the subscription, so both scores read 0 before any phase change can reach
      // this view, and again each time SetEvent is called.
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
        // Guarded by the null check, so Dispose can be called more than once or before SetEvent.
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

    }

    protected void Init()
    {
      // Both renderers are serialized and default to null, so each must be assigned or SetEvent
      // throws here.
      m_playerTeamScore.Number = 0;
      m_enemyTeamScore.Number = 0;
    }
  }
}
