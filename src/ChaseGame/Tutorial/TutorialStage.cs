/*
 * Sets up and switches the tutorial stage's scene objects. StartTurorial must run first: it
 * activates the tutorial root, copies the destination checkpoints into CheckPointList, hides the
 * tutorial clear objects, and hands the common event to each ITutorialObject found on the listed
 * transforms. ChangeTutorialStage then switches walls, fences, clear objects and the ground
 * animation per stage type, and the read-only properties expose spawn and movement points to other
 * tutorial code.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Tutorial
{
  public class TutorialStage : MonoBehaviour
  {
    [SerializeField]
    GameObject[] m_westWalls;

    [SerializeField]
    GameObject m_TutorialObject = null;

    /// <summary> 目的地オブジェクト配列 </summary>
    [SerializeField]
    CheckPointMlapi[] m_tutorialDistination;

    /// <summary> 泥棒が強制移動で向かう地点 </summary>
    [SerializeField]
    Transform m_attackCheckPosition = default;

    /// <summary> 開始地点 </summary>
    [SerializeField]
    Transform m_startPointPosition = default;

    /// <summary> 強制位置移動の場所 </summary>
    [SerializeField]
    Transform[] m_forceMovePosition;

    /// <summary> 味方の配置場所 </summary>
    [SerializeField]
    Transform[] m_friendSpawnPosition;
    /// <summary> 敵の配置場所 </summary>
    [SerializeField]
    Transform[] m_enemySpawnPosition;

    /// <summary> このポジションにマスターはいます </summary>
    [SerializeField]
    Transform m_unusePosition = default;

    /// <summary> 電池持っているポジションかえりの場所</summary>
    [SerializeField]
    Transform startBackPoint = default;

    /// <summary> 充電ポイント </summary>
    [SerializeField]
    public Transform chargePointInTutorial = default ;

    /// <summary> クリア時 </summary>
    [SerializeField]
    GameObject[] m_ClearObj;
    /// <summary> クリア時 </summary>
    [SerializeField]
    GameObject[] m_TutorialClearObj;

    /// <summary>
    /// Shown at the checkpoints and in PrePark1 and PrePark2, hidden in PrePark3 and Park.
    /// </summary>
    [SerializeField]
    GameObject[] fenceChargeObjs = null;

    /// <summary>
    /// Every use goes through ?., so a null reference is skipped rather than thrown.
    /// </summary>
    [SerializeField]
    GameObject westWallCollisionObj = null;

    /// <summary> 地面遷移の切り替え用アニメーター </summary>
    [SerializeField]
    Animator m_groundAnimator = default;

    /// <summary> 生成したオブジェクト </summary>
    [SerializeField]
    List<Transform> tutorialObjectTransForms = null;

    /// <summary>
    /// Filled by StartTurorial from tutorialObjectTransForms; stays null until then.
    /// </summary>
    List<ITutorialObject> tutorialObjects = null;

    /// <summary> チュートリアルフラグ更新イベント </summary>
    TutorialCommonEvent commonEvent = null;
    /// <summary>
    /// Rebuilt by StartTurorial from m_tutorialDistination, in the same order.
    /// </summary>
    public List<CheckPointMlapi> CheckPointList { get; private set; }

    // 開始地点
    public Transform StartPoint 
    { 
      get
      {
        return m_startPointPosition;
      }
      private set
      {
        m_startPointPosition = value;
      }
    }
    /// <summary> 強制位置移動の場所 </summary>
    public Transform[] ForceMovePoint
    {
      get
      {
        return m_forceMovePosition;
      }
    }
    /// <summary> 味方の配置場所 </summary>
    public Transform[] FriendSpawnPoint
    {
      get
      {
        return m_friendSpawnPosition;
      }
    }
    /// <summary> 敵の配置場所 </summary>
    public Transform[] EnemySpawnPoint
    {
      get
      {
        return m_enemySpawnPosition;
      }
    }

    /// <summary> このポジションにマスターはいます </summary>
    public Transform UnuseCharaPosition {
      get
      {
        return m_unusePosition;
      }
      private set
      {
         m_unusePosition = value;
      }
    }

    public Transform StartBackPoint {
      get
      {
        return startBackPoint;
      }
      private set
      {
        startBackPoint = value;
      }
    }
    /// <summary> 泥棒がタイマー終了時に向かうポイント </summary>
    public Transform UsuallyPoint 
    {
      get 
      { 
        return m_attackCheckPosition; 
      }
    }

    /// <summary>
    /// Returns the public field chargePointInTutorial, which other code can also assign directly.
    /// </summary>
    public Transform ChargePointInTutorial
    {
      get
      {
        return chargePointInTutorial;
      }
    }

    /// <summary>
    /// 環境セットアップ
    /// </summary>
    public void StartTurorial(TutorialCommonEvent e)
    {
      m_TutorialObject.SetActive(true);

      this.CheckPointList = new List<CheckPointMlapi>();
      // 泥棒が目的地にしなけばならない地点
      foreach (var checkPoint in m_tutorialDistination)
      {
        this.CheckPointList.Add(checkPoint);
      }
      // Both a missing and an empty array are skipped; the other serialized arrays used here have
      // no such guard.
      if (m_TutorialClearObj != null && m_TutorialClearObj.Length != 0)
      {
        foreach (var clearObj in m_TutorialClearObj)
        {
          clearObj.gameObject.SetActive(false);
        }
      }

      commonEvent = e;
      tutorialObjects = new List<ITutorialObject>();

      // Transforms without an ITutorialObject component are skipped, so the list may be shorter
      // than the transform list.
      foreach (var t in tutorialObjectTransForms)
      {
        var obj = t.GetComponent<ITutorialObject>();

         if (obj != null)
        {
          tutorialObjects.Add(obj);
        }
      }
      // Events are handed out only after the whole list is built.
      foreach (var o in tutorialObjects)
      {
        o.SetEvent(commonEvent);
      }
    }

    /// <summary>
    /// Disposes what StartTurorial registered; tutorialObjects is null until StartTurorial has run,
    /// so the component needs to have been started before it is disabled.
    /// </summary>
    private void OnDisable()
    {
      foreach (var o in tutorialObjects)
      {
        o.Dispose();
      }
    }

    /// <summary> オブジェクトの変更 </summary>
    /// <param name="type">初め、CheckPoint、峠</param>
    public void ChangeTutorialStage(StageType type)
    {
      // West walls and fences per case: checkpoints on and on, PrePark1 off and on, PrePark2 on
      // and on, PrePark3 on and off, Park off and off; the wall collision object matches the walls
      // in each of these, and Start changes neither.
      switch (type)
      {
        // Only the clear objects are shown here; walls, fences and the ground animation are left
        // as they were.
        case StageType.Start:
          foreach (var clearObj in m_ClearObj)
          {
            clearObj.gameObject.SetActive(true);
          }
          break;
        case StageType.CheckPoint1:
          // SetWallOnCheck does not read its argument, so the three checkpoint cases produce the
          // same state.
          SetWallOnCheck(0);
          break;
        case StageType.CheckPoint2:
          SetWallOnCheck(1);
          break;
        case StageType.CheckPoint3:
          SetWallOnCheck(2);
          break;
        case StageType.PrePark1:
          // Each pre-park and park case fires the ground animator's change trigger and hides the
          // clear objects before setting walls and fences.
          m_groundAnimator.SetTrigger("change");

          foreach (var clearObj in m_ClearObj)
          {
            clearObj.gameObject.SetActive(false);
          }
          foreach (var westWall in m_westWalls)
          {
            westWall.SetActive(false);
          }
          foreach (var obj in fenceChargeObjs)
          {
            obj.SetActive(true);
          }
          westWallCollisionObj?.SetActive(false);
          break;
        case StageType.PrePark2:
          m_groundAnimator.SetTrigger("change");
          foreach (var clearObj in m_ClearObj)
          {
            clearObj.gameObject.SetActive(false);
          }
          foreach (var westWall in m_westWalls)
          {
            westWall.SetActive(true);
          }

          foreach (var obj in fenceChargeObjs)
          {
            obj.SetActive(true);
          }
          westWallCollisionObj?.SetActive(true);
          break;
        case StageType.PrePark3:
          m_groundAnimator.SetTrigger("change");
          foreach (var clearObj in m_ClearObj)
          {
            clearObj.gameObject.SetActive(false);
          }
          foreach (var westWall in m_westWalls)
          {
            westWall.SetActive(true);
          }
          foreach (var obj in fenceChargeObjs)
          {
            obj.SetActive(false);
          }
          westWallCollisionObj?.SetActive(true);
          break;
        case StageType.Park:
          m_groundAnimator.SetTrigger("change");
          foreach (var clearObj in m_ClearObj)
          {
            clearObj.gameObject.SetActive(false);
          }
          foreach (var westWall in m_westWalls)
          {
            westWall.SetActive(false);
          }

          foreach (var obj in fenceChargeObjs)
          {
            obj.SetActive(false);
          }
          westWallCollisionObj?.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Shows clear objects, west walls, fences and the wall collision object together, the state
    /// used for every checkpoint stage.
    /// </summary>
    private void SetWallOnCheck(int CheckNum)
    {
      foreach (var clearObj in m_ClearObj)
      {
        clearObj.gameObject.SetActive(true);
      }

      for (int i = 0; i < m_westWalls.Length; i++)
      {
        m_westWalls[i].SetActive(true);
      }

      foreach (var obj in fenceChargeObjs)
      {
        obj.SetActive(true);
      }
      westWallCollisionObj?.SetActive(true);
    }

    /// <summary>
    /// Park is declared before the PrePark values, so its underlying value is 4 and PrePark1 to
    /// PrePark3 are 5 to 7.
    /// </summary>
    public enum StageType
    {
      Start,
      CheckPoint1,
      CheckPoint2,
      CheckPoint3,
      Park,
      PrePark1,
      PrePark2,
      PrePark3
    }
  }
}
