using UnityEngine;
using CheckPoint = CheckPointMlapi;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// チュートリアルの目的地
  /// </summary>
  [RequireComponent(typeof(CheckPoint))]
  public class TutorialDistination : MonoBehaviour
  {
    /// <summary>イベント送受信クラス</summary>
    TutorialEventHub m_eventHub;
    /// <summary> チェックポイントクラス </summary>
    CheckPoint m_checkPoint;

	  // Use this for initialization
	  void Start()
    {
      // EventHub取得
      m_eventHub = TutoData.EventHub;

      // チェックポイント取得
      m_checkPoint = GetComponent<CheckPoint>();
	  }
  }
}
