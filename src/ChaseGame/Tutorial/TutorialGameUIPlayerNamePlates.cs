/*
 * Switches the player, friend and enemy name plates on phase changes, using the same
 * subscribe-in-SetEvent, unsubscribe-in-Dispose pattern as the other tutorial views.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// プレイヤー名表示UI
  /// </summary>
  public class TutorialGameUIPlayerNamePlates : MonoBehaviour, ITutorialGameUI
  {
    /// <summary>
    /// Must be assigned in the inspector; ChangeDisplay turns it on in every phase without a null
    /// check.
    /// </summary>
    [SerializeField]
    GameObject m_playerPlate = null;
    [SerializeField]
    GameObject[] m_friendsPlates = null;
    [SerializeField]
    GameObject[] m_enemyPlates = null;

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
      // Three bands by enum order: before ExplainRule_TeamPost every plate shows; from TeamPost
      // through ExplainRule_Stun inclusive only the player's plate shows; after Stun every plate
      // shows again. The player's plate is on in all three bands.
      if (phase < TutorialPhase.ExplainRule_TeamPost)
      {
        m_playerPlate.SetActive(true);
        foreach (GameObject go in m_friendsPlates)
        {
          go.SetActive(true);
        }
        foreach (GameObject go in m_enemyPlates)
        {
          go.SetActive(true);
        }
      }
      else if (phase <= TutorialPhase.ExplainRule_Stun)
      {
        // 自機のみ表示
        m_playerPlate.SetActive(true);
        // Both arrays must be assigned, since foreach over a null array throws.
        foreach (GameObject go in m_friendsPlates)
        {
          go.SetActive(false);
        }
        foreach (GameObject go in m_enemyPlates)
        {
          go.SetActive(false);
        }
      }
      else
      {
        // 自機に加え、味方CPU、敵CPUを表示
        m_playerPlate.SetActive(true);
        foreach (GameObject go in m_friendsPlates)
        {
          go.SetActive(true);
        }
        foreach (GameObject go in m_enemyPlates)
        {
          go.SetActive(true);
        }
      }
    }

  }
}
