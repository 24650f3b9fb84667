/*
 * Shows or hides the head UI over the player's character and the name canvases over the other
 * units according to the tutorial phase. SetEvent subscribes ChangeDisplay to the phase-change
 * event and Dispose removes it. The scene transforms are found lazily on a phase change by
 * searching the battle unit root for fixed child paths, rather than through inspector references.
 */
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.Tutorial;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// Dashgaugeの集約UI
  /// </summary>
  public class TutorialGameUIDashgauge : MonoBehaviour, ITutorialGameUI
  {
    private Transform onHaed;
    /// <summary>
    /// One entry per battle unit, in the same order as BattlePlayerUnits, so index i in
    /// ChangeDisplay means the same unit in both; an entry is null where the path is missing.
    /// </summary>
    private List<Transform> onCpuHeads;
    private BattlePlayerUnitRoot unitRoot;
    private Transform children;
    private List<GameObject> onHeadUis;
    private GameObject keypowerGauge;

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
      // The lookup is retried on every phase change until the head root and its parts are found,
      // and each retry rebuilds onCpuHeads.
      if (onHaed == null ||
          children == null ||
          onHeadUis == null)
      {
        Initialze();
      }

      if (children != null && onHeadUis != null)
      {
        // Everything under the head root is hidden first, then the listed parts are turned back
        // on, so children not in onHeadUis stay hidden.
        foreach (Transform child in children)
        {
          child.gameObject.SetActive(false);
        }

        if (phase >= TutorialPhase.ExplainRule_Step)
        {
          onHaed.gameObject.SetActive(true);

          foreach (var go in onHeadUis)
          {
            go.gameObject.SetActive(true);
          }

          // Range test by enum order: the key power gauge is on only from ExplainRule_BreakItem
          // through ExplainRule_SkillItem, both ends included.
          bool flg = TutorialPhase.ExplainRule_BreakItem <= phase && phase <= TutorialPhase.ExplainRule_SkillItem;
          keypowerGauge.SetActive(flg);
        }
        else
        {
          onHaed.gameObject.SetActive(false);
        }
      }

      if (unitRoot != null && onCpuHeads != null && onCpuHeads.Count > 0)
      {
        for (int i = 0; i < onCpuHeads.Count; i++)
        {
          IBattlePlayerUnit unit = unitRoot.BattlePlayerUnits[i];
          if (unit.TeamMember.IsPlayer == false)
          {
            // Player-controlled units are left untouched; a CPU head shows only from
            // ExplainRule_DeviceClear on and only when the unit is a client enemy.
            if (phase >= TutorialPhase.ExplainRule_DeviceClear && unit.TeamMember.IsClientEnemy)
            {
              onCpuHeads[i]?.gameObject.SetActive(true);
            }
            else
            {
              onCpuHeads[i]?.gameObject.SetActive(false);
            }
          }
        }

        // These two phases force one fixed CPU head on after the loop; index 3 needs at least four
        // units.
        if (phase == TutorialPhase.ExplainRule_Attack)
        {
          onCpuHeads[1]?.gameObject.SetActive(true);
        }
        else if (phase == TutorialPhase.ExplainRule_Skill1)
        {
          onCpuHeads[3]?.gameObject.SetActive(true);
        }
      }
    }

    protected void Initialze()
    {
      unitRoot = FindObjectOfType<BattlePlayerUnitRoot>();
      IBattlePlayerUnit unit = unitRoot.BattlePlayerUnits[0];
      onHaed = unit.Rigidbody.transform.Find("player_chara_you(Clone)/base/name_canvas/root");

      onCpuHeads = new List<Transform>();

      for (int i = 0; i < unitRoot.BattlePlayerUnits.Length; i++)
      {
        Transform onCpuHead = unitRoot.BattlePlayerUnits[i].Rigidbody.transform.Find("player_chara(Clone)/base/name_canvas");
        onCpuHeads.Add(onCpuHead);
      }

      if (onHaed)
      {
        // GetComponentInChildren checks the object itself first, so this returns onHaed's own
        // Transform, and enumerating it in ChangeDisplay yields its direct children.
        children = onHaed.GetComponentInChildren<Transform>();
        onHeadUis = new List<GameObject>();

        Transform boost = onHaed.Find("boost");
        onHeadUis.Add(boost.gameObject);

        Transform name = onHaed.Find("name");
        onHeadUis.Add(name.gameObject);

        Transform injection = onHaed.Find("keypower_injection");
        onHeadUis.Add(injection.gameObject);

        Transform keypowerGauge = onHaed.Find("keypower_gauge");
        this.keypowerGauge = keypowerGauge.gameObject;
      }
    }
  }
}
