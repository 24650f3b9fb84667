/*
 * Runs a stamp-card tie-in event through the IEventMain steps: Init loads reward icons and
 * prepares the scene, PlayModeSelect plays it, and Finish writes the outcome into the user's event
 * data. Init leaves IsOpen false when the data has the wrong type, the stamp count already reaches
 * the last needed count, or the scene fails to initialise. The remaining play steps just yield one
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using ChaseGame;
using ChaseGame.UserData;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;

// TALBETOR2023連動企画
public class TALBETOR2023Event : MonoBehaviour, IEventMain
{
  [SerializeField]
  private TALBETOR2023EventScene EventScene;

  public const int STAMP_COUNT_MAX = 10;

  // アイテムアイコンプール
  private ItemIconPool ItemIconPool;

  // システム側のイベントデータ
  private SystemEventData2309TALBETOR2023 SystemData { get; set; }

  // これがXRPCのユーザーデータ
  private Event2309TALBETOR2023Data UserData
  {
    get
    {
      return XrpcDataManager.Instance.EventData.Event2309TALBETOR;
    }
  }

  // 開催可能かどうか
  public bool IsOpen { get; private set; }

  // 初回イベントかどうか
  public bool IsFirstEvent { get { return false; } }

  // 初期化
  public IEnumerator Init(SystemEventDataBase systemEventData)
  {
    if (systemEventData is SystemEventData2309TALBETOR2023)
    {
      // データが付与    
      SystemData = systemEventData as SystemEventData2309TALBETOR2023;

      // 全部たまって入れば何もやらんでOK
      if (SystemData.needCount[SystemData.needCount.Count - 1] <= UserData.stampCount)
      {
        // Once the stamp count reaches needCount's last entry, Init stops here and IsOpen stays
        // false.
        yield break;
      }

      // アイテムアイコンプール作成
      ItemIconPool = new ItemIconPool();

      // ここまで何もないはずだけど、ここでもnullチェック
      if (ItemIconPool == null)
      {
        yield break;
      }

      // 画像取得
      yield return ItemIconPool.Reload(SystemData.reward);

      // 演出初期化
      yield return EventScene.Init(
        ItemIconPool,
        SystemData.reward,
        SystemData.needCount,
        UserData.stampCount,
        SystemData.period_message);

      // 初期化完了チェック
      if (!EventScene.IsInitComplete)
      {
        yield break;
      }

      // Set only after every step above has succeeded.
      IsOpen = true;
    }
  }

  /// <summary>
  /// Progress is the stamp count taken from the scene over STAMP_COUNT_MAX, e.g. 4 stamps give 0.4.
  /// </summary>
  public IEnumerator Finish()
  {
    // カウントインクリメント
    ++UserData.count;

    // スタンプを今のカウントに合わせる
    UserData.stampCount = EventScene.StampCount;

    // フラグ化
    UserData.dirty = true;

    // 進捗率を計算
    UserData.progress = UserData.stampCount / (float)STAMP_COUNT_MAX;

    yield return null;

  }

  // オープニング演出開始
  public IEnumerator PlayOpening()
  {
    yield return null;
  }

  // 演出開始
  public IEnumerator PlayModeSelect()
  {
    yield return EventScene.Play();
  }

  public IEnumerator PlayEnding()
  {
    yield return null;
  }

  public IEnumerator PlayResult(IResultInfo resultInfo)
  {
    yield return null;
  }

  private void OnDestroy()
  {
    // The pool exists only if Init got past the stamp check, hence the null-conditional Dispose.
    ItemIconPool?.Dispose();
  }
}
