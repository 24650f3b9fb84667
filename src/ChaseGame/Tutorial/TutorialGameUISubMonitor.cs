/*
 * Wires the skill change button into the tutorial: on each phase change it registers onSkillChange
 * with the input UI from ExplainRule_ItemTutorialEnd onward, and the handler writes the chosen
 * skill into the client player's tutorial input and passes that input to the skill data store.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// サブモニタの集約UI
  /// </summary>
  public class TutorialGameUISubMonitor : MonoBehaviour, ITutorialGameUI
  {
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
      // The as cast gives null unless PlayerInputUI is a TutorialInputUI, so the input UI must be
      // of that type. The reset runs on every phase change, before the conditional subscription
      // below.
      TutorialInputUI inputUI = TutoData.EventHub.PlayerInputUI as TutorialInputUI;
      inputUI.ResetChangeSkillEvent();

      if (phase >= TutorialPhase.ExplainRule_ItemTutorialEnd)
      {
        inputUI.OnSkillChangeButtonPressed += onSkillChange;
      }
    }

    protected void onSkillChange(GameConstants.Skill skill)
    {
      IGameMainDataStores mainDataStores = TutoData.EventHub.GameMainDataStores;
      IBattlePlayerUnit player = mainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
      TutorialPlayerInput input = player.SyncUseCase.ChaseBattleInput as TutorialPlayerInput;
      // The skill is set on the input before the store reads it, and ResetChangeSkill is called
      // only after the store has been updated.
      input.SetCurrentSkill(skill);
      mainDataStores.SkillDataStore.OnServerInputUpdate(player.EntryNumber, (IChaseBattleInput)input);
      input.ResetChangeSkill();
    }
  }
}
