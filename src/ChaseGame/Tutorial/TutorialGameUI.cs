/*
 * Holds the tutorial's in-game UI parts as inspector-assigned references and hands them out
 * through read-only properties, so other tutorial code reaches each panel through this one
 * component. Chat, skill gauge and skill switch are not exposed; they are held here only so their
 * finalize methods can run when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// チュートリアルのゲームUI
  /// </summary>
  public class TutorialGameUI : MonoBehaviour
  {
    /// <summary>
    /// Serialized references; the properties below return them as they are, so an unassigned slot
    /// comes back as null.
    /// </summary>
    [SerializeField]
    TutorialInfoRightDevice m_infoRightDevice;
    [SerializeField]
    TutorialInfoLeftDevice m_infoLeftDevice;
    [SerializeField]
    TutorialTalkDialog m_infoDialog;
    [SerializeField]
    TutorialInfoMark m_infoMark;
    [SerializeField]
    TutorialInfoMonitor m_infoMonitor;
    [SerializeField]
    TutorialInfoTitle m_infoTitle;
    [SerializeField]
    tutorialInfoGood m_infoGood;
    [SerializeField]
    TutorialInfoCameraTrackPad m_infoCamera;
    [SerializeField]
    TutorialInfoGoal m_infoGoal;

    /// <summary>
    /// These three are set only in the inspector and are used solely by OnDestroy below.
    /// </summary>
    [SerializeField]
    UISkillSwitch FUISkillSwitch = null;
    [SerializeField]
    UIChat FUIChat = null;
    [SerializeField]
    UISkillGauge FUISkillGauge = null;

    #region GameUI取得
    // ゲーム情報右側UIオブジェクト
    public TutorialInfoRightDevice InfoRightDevice
    {
      get
      {
        return m_infoRightDevice;
      }
    }
    // ゲーム情報左側UIオブジェクト
    public TutorialInfoLeftDevice InfoLeftDevice
    {
      get
      {
        return m_infoLeftDevice;
      }
    }
    // ゲーム情報ダイアログUIオブジェクト
    public TutorialTalkDialog InfoDialog
    {
      get
      {
        return m_infoDialog;
      }
    }
    // マークUIオブジェクト
    public TutorialInfoMark InfoMark
    {
      get
      {
        return m_infoMark;
      }
    }
    // モニターUIオブジェクト
    public TutorialInfoMonitor InfoMonitor
    {
      get
      {
        return m_infoMonitor;
      }
    }
    // タイトルUIオブジェクト
    public TutorialInfoTitle InfoTitle
    {
      get
      {
        return m_infoTitle;
      }
    }
    // Good表示UIオブジェクト
    public tutorialInfoGood InfoGood
    {
      get
      {
        return m_infoGood;
      }
    }
    // カメラ、トラックパッドUIオブジェクト
    public TutorialInfoCameraTrackPad InfoCameraTrackPad
    {
      get
      {
        return m_infoCamera;
      }
    }
    // ゴール情報UIオブジェクト
    public TutorialInfoGoal InfoGoal
    {
      get
      {
        return m_infoGoal;
      }
    }
    #endregion

    /// <summary>
    /// 各UIのFinalize
    /// <para> エリアシーンでの生成に対するFinalize</para>
    /// </summary>
    /// <returns>なし</returns>
    public void OnDestroy()
    {
      // Each reference is dereferenced without a null check, so all three must be assigned; if an
      // earlier call throws, the later finalizers do not run.
      FUIChat.ChatFinalize();
      FUISkillGauge.SkillGaugeFinalize();
      FUISkillSwitch.SkillSwitchFinalize();
    }
  }
}
