/*
 * Lets the player advance the tutorial dialog: the button becomes clickable only while the common
 * event reports the dialog waiting for input, and a click raises OnNextDialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
  /// <summary>
  /// 次ダイアログボタンの集約UI
  /// </summary>
  public class TutorialGameUINextDialogButton : MonoBehaviour, ITutorialGameUI
  {
    TutorialUIEvent eventReciver = null;
    TutorialCommonEvent commonEvent = null;

    [SerializeField]
    private Button button = null;
    [SerializeField]
    private Image image = null;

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
      // This view listens to the common event, not the game UI event that the other tutorial views
      // use.
      commonEvent.OnDialogWaitInputState += onChangeDialogState;

      button.onClick.AddListener(onClick);
    }

    /// <summary>
    /// ViewのDispose。
    /// </summary>
    /// <returns>なし</returns>
    public void Dispose()
    {
      if (eventReciver != null)
      {
        eventReciver = null;
      }
      if (commonEvent != null)
      {
        commonEvent.OnDialogWaitInputState -= onChangeDialogState;
        commonEvent = null;
      }

      // Removes every listener added from code, including any attached elsewhere, so a later click
      // cannot reach onClick after commonEvent is cleared.
      button.onClick.RemoveAllListeners();
    }
    #endregion

    /// <summary>
    /// ダイアログの状態が変更通知を受けたときの動作。
    /// </summary>
    /// <param name="isActive">アクティブ：true、非アクティブ：false</param>
    /// <returns>なし</returns>
    private void onChangeDialogState(bool isActive)
    {
      button.interactable = isActive;
      // The raycast target is switched too, so while inactive the image stops catching pointer
      // input.
      image.raycastTarget = isActive;
    }

    /// <summary>
    /// ボタン押下時の処理。
    /// </summary>
    /// <returns>なし</returns>
    private void onClick()
    {
      commonEvent.OnNextDialog?.Invoke();
    }
  }
}
