using System;

namespace ChaseGame.Tutorial
{
  public class TutorialUIEvent
  {
    /// <summary> ボタン有効・無効イベント(name of button, button.interactable) </summary>
    public Action<int, int> ChangeTutorialUIEvent { get; set; }

    /// <summary> ゲーム中表示ModelView処理イベント(phase) </summary>
    public Action<TutorialPhase> ChangeGameUIEvent { get; set; }

    /// <summary> 各ステップの初期化完了を通知する </summary>
    public Action<TutorialPhase> FinishInitializeStep { get; set; }
    /// <summary> チュートリアル用タイマーイベント </summary>
    public Action<int> TutorialTimerEvent { get; set; }

    /// <summary> ゴール付近の警報等のイベント </summary>
    public Action ReachWinScore { get; set; }

    /// <summary>
    /// Each event is a settable property, so assigning with "=" instead of "+=" replaces every
    /// existing subscriber.
    /// </summary>
    public Action<int> CompleteDisplayDialogEvent { get; set; }

    /// <summary> ウィンドウ内ボタンのinteractive設定イベント </summary>
    public Action<int, bool> ButtonEnableEvent { get; set; }

    /// <summary> ダウンのイベント（プレイヤー種別,被害者名,加害者名） </summary>
    public Action<int,int,int> OnDownPlayer { get; set; }

    /// <summary> 逆鱗所持のイベント（プレイヤー種別,キャラ名,倒した数） </summary>
    public Action<int, string, int> OnGekihaOwn { get; set; }

    /// <summary> 役職更新通知イベント（変更後役職,チーム） </summary>
    public Action<GameConstants.Role, int> OnChangeRole { get; set; }
    /// <summary> 役職変更完了通知イベント（変更後役職） </summary>
    public Action<GameConstants.Role> OnChangeRoleFinished { get; set; }

    /// <summary> アイテム取得完了イベント（アイテムID） </summary>
    public Action<int, int> OnPlayerGetItem { get; set; }
    /// <summary> アイテム使用完了イベント（アイテムID） </summary>
    public Action<int, int> OnUseItem { get; set; }
  }
}
