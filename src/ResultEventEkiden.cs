/*
 * Plays the relay-event result sequence: a runner animation moves along a course of checkpoints by
 * the distance from this play, each checkpoint reached shows its reward, and the new total
 * distance is saved. MainEvent drives everything as one coroutine. It turns the event's checkpoint
 * distances into metres in m_CheckPoints, which CheckArrivePoint, NextCheckPointRatio and
 * MoveRunner all index by segment, segment i running from m_CheckPoints[i] to m_CheckPoints[i +
 * 1]. The outward leg ends at index 4 and a play that reaches it stops there, so the return leg
 * starts on a later play. Collected rewards and the distance are written only after a closing
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame;
using ChaseGame.Timer;
using ChaseGame.UserData;

public class ResultEventEkiden : ResultEventBase
{

  /// <summary>
  /// Outcomes of CheckArrivePoint for the segment the runner is currently on.
  /// </summary>
  private enum ArriveCheckPoint
  {
    NONE = 0,
    ARRIVE,
    OUTWARD,
    RETRUN
  }

  SystemEventData2301ekiden eventData;
  string eventId = "2301ekiden";

  /// <summary>
  /// Index of the outward goal in the zero-prefixed m_CheckPoints; segment indexes below it belong
  /// to the outward leg, the rest to the return leg.
  /// </summary>
  const int m_0utwardGoalIdx = 4;
  /// <summary>
  /// Upper limit in metres on the distance a single play can add.
  /// </summary>
  const int m_MaxOnceDis = 1500;

  /// <summary>
  /// Checkpoint distances in metres, with a 0 inserted at the front by MainEvent.
  /// </summary>
  List<int> m_CheckPoints;

  // 区間表示
  [SerializeField]
  List<TextMeshProUGUI> m_KukanTexts;

  // 期間表示
  [SerializeField]
  TextMeshProUGUI m_PeriodText;

  [SerializeField]
  Animator m_MainEventAnim;

  // 往路
  [SerializeField]
  Animator m_OutwardAnim;

  // 復路
  [SerializeField]
  Animator m_ReturnAnim;

  [SerializeField]
  GameObject m_OutwardStartObj;

  [SerializeField]
  GameObject m_OutwardGoalObj;

  [SerializeField]
  GameObject m_ReturnStartObj;

  [SerializeField]
  GameObject m_ReturnGoalObj;

  [SerializeField]
  TextMeshProUGUI m_Distacne;

  [SerializeField]
  GameObject m_CharaChange;

  [SerializeField]
  GameObject m_CharaChange_l;

  [SerializeField]
  List<GameObject> m_rewardItemObjs = new List<GameObject>();

  [SerializeField]
  List<Animator> m_OutwardTsukas = new List<Animator>();

  [SerializeField]
  List<Animator> m_ReturnTsukas = new List<Animator>();

  [SerializeField]
  List<Animator> m_OutwardDowns = new List<Animator>();

  [SerializeField]
  List<Animator> m_ReturnDowns = new List<Animator>();

  // アイテム獲得表示
  [SerializeField]
  ItemAcquisitionPopup m_itemAcquisitionPopup;

  [SerializeField]
  Animator m_OpeningAnim;

  [SerializeField]
  Animator m_Opening_TitleAnim;

  [SerializeField]
  Animator m_GoalTextAnim;

  [SerializeField]
  Animator m_OutwardGoalAnim;

  [SerializeField]
  Animator m_ReturnGoalAnim;

  [SerializeField]
  Image m_JikkyoImg;

  [SerializeField]
  private List<Sprite> m_JikkyoSprites = new List<Sprite>();

  // イベント終了判定
  TimerSystem m_timerSystem;

  /// <summary>
  /// Seconds of the closing wait after the run, passed to the timer.
  /// </summary>
  [SerializeField]
  float m_EventEndTime = 10;

  /// <summary>
  /// Seconds of animation per km that MoveRunner aims for.
  /// </summary>
  private const float m_TargetTimePer1km = 2.5f;

  /// <summary>
  /// Run triggers by segment index; the list is mirrored, so the return leg uses the characters in
  /// reverse, e.g. index 4 fires chara4 and index 7 chara1.
  /// </summary>
  List<string> m_CharaRunTrigerName = new List<string> { "chara1", "chara2", "chara3", "chara4", "chara4", "chara3", "chara2","chara1" };

  [SerializeField]
  List<Sprite> m_RunnerImgaes = new List<Sprite>();

  [SerializeField]
  List<Sprite> m_BigRunnerImgaes = new List<Sprite>();

  [SerializeField]
  private Button m_EventTouchTrigger;

  [SerializeField]
  private ButtonTrigger m_SkipItemPopupTrigger;

  [SerializeField]
  private ButtonTrigger m_SkipEventPopupTrigger;

  // イベント本体
  public override IEnumerator MainEvent()
  {
    eventData = SystemDataManager.Instance.GetEventData<SystemEventData2301ekiden>(eventId);
    // Each missing prerequisite (event data, save data, timer) ends the coroutine before anything
    // is shown or saved.
    if (eventData == null) { yield break; }

    Event2301Data eventSaveData = XrpcDataManager.Instance.EventData.Event2301;
    if (eventSaveData == null) { yield break; }

    // イベントの終わる時間を設定
    m_timerSystem = transform.parent.parent.Find("TimerSystem").GetComponent<TimerSystem>();
    if (m_timerSystem == null) { yield break; }
    // The timer is started and paused right away, so the closing countdown only runs once
    // ResumeTimer is called after the run has played out.
    m_timerSystem.StartTimer(m_EventEndTime);
    m_timerSystem.PauseTimer();

    // 期間表示を変更
    m_PeriodText.text = TimeConterter.ToFormatOneMinAgo(TimeConterter.ToLocalizedDateTime(eventData.stoptime), "M/d H:mm") + "まで実施中！";


    // 保存データから距離を取得
    int currentDis = eventSaveData.runDistance;

    // リザリトの距離を加算
    int distacne = resultPlayerInfo.RunDistance;

    // 1プレイの距離演出上限に合わせる
    if (distacne >= m_MaxOnceDis)
    {
      distacne = m_MaxOnceDis;
    }

    // Target total in metres; for example 7000 saved plus a 2000 m run capped to 1500 gives 8500.
    int resultDis = currentDis + distacne;

    // 横断演出を作成
    // A copy: the server's event data is kept for the next play, so it is not scaled in place.
    m_CheckPoints = new List<int>(eventData.distance);
    for (int i = 0; i < m_CheckPoints.Count; i++)
    {
      m_CheckPoints[i] *= 1000;   //kmをmに変換
    }

    // Shows only this play's capped distance in km with three decimals, e.g. 1234 m becomes 1.234,
    // converted to full-width characters.
    m_Distacne.text = ((float)distacne / 1000).ToString("F3").ConvertFullWidthChar();
    // Finds, before the zero start is inserted, the first checkpoint still beyond the saved
    // distance; after the insert this same number is the segment the runner is in. With
    // checkpoints 5000, 10000, ... and 7000 saved it is 1, the segment from 5000 to 10000.
    int lastArrivePointIdx = m_CheckPoints.FindIndex(n => currentDis < n);

    // 表示中Index
    int runnerIndex = lastArrivePointIdx;

    // -1 means the saved distance already reached the last checkpoint, so there is nothing left to
    // run.
    if (lastArrivePointIdx < 0)
    {
      yield break;
    }
    // The leading 0 makes m_CheckPoints[i] the start and m_CheckPoints[i + 1] the end of segment
    // i, the first segment included.
    m_CheckPoints.Insert(0, 0);

    // アイテム取得表示用リソース作成
    IEnumerable<string> rewardItemIds = eventData.reward;

    // itemIcon取得
    yield return m_itemIconPool.Reload(rewardItemIds);

    // アイテム獲得ポップアップにも同じ情報を渡します
    m_itemAcquisitionPopup.ItemIconPool = m_itemIconPool;

    // 表示演出を初期化
    yield return InitEkidenImg(lastArrivePointIdx);

    // 実況用初期化
    System.Random rand = new System.Random();
    // A commentary sprite is picked at random on each play.
    var index = rand.Next(m_JikkyoSprites.Count);
    m_JikkyoImg.sprite = m_JikkyoSprites[index];


    // The start and goal markers and the section labels follow the leg the runner is on: sections
    // are numbered from 1 on the outward leg and from 5 in reverse on the return leg.
    if (lastArrivePointIdx < m_0utwardGoalIdx)
    {
      m_OutwardGoalObj.SetActive(true);
      m_ReturnGoalObj.SetActive(false);

      m_OutwardStartObj.SetActive(true);
      m_ReturnStartObj.SetActive(false);
      SetKukanText(1);
    }
    else
    {
      m_OutwardGoalObj.SetActive(false);
      m_ReturnGoalObj.SetActive(true);

      m_OutwardStartObj.SetActive(false);
      m_ReturnStartObj.SetActive(true);
      SetKukanText(5, true);
    }

    // 到着している区画から何％のところに点光源はいるか
    float beforeRatio = NextCheckPointRatio(lastArrivePointIdx, currentDis);
    // The ratio must lie in [0, 1): 1 or more would mean the segment is already complete, and -1
    // is the error value from NextCheckPointRatio for an empty or negative segment.
    if (beforeRatio >= 1.0f || beforeRatio < 0.0f)
    {
      Debug.LogError("不正な数値が入っています");
      yield break;
    }

    // 一応ここでも横断中のキャラ取得
    Animator selectAnim = SelectRunnerAnimation(lastArrivePointIdx);
    // One frame passes so the run trigger set in SelectRunnerAnimation can be processed before
    // InitRunnerAnimtion reads the current state and freezes it at beforeRatio.
    yield return null;
    yield return InitRunnerAnimtion(selectAnim, beforeRatio);

    // 箱根駅伝BGM
    UJKAudio.PlayMenuBgm("BGM_EVENT1", null);

    // メインイベント開始
    m_MainEventAnim.SetTrigger("on");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_MainEventAnim);
    yield return new WaitForSeconds(0.7f);

    // 開始演出
    if (eventSaveData.isStartEvent == false)
    {
      // The full opening plays only while isStartEvent is false; the flag is set here, and later
      // plays show only the title animation.
      eventSaveData.isStartEvent = true;

      // 開始演出
      yield return ShowOpening();
    }
    else
    {
      yield return ShowOpening_Title();
    }

    yield return ShowAppeal(selectAnim);

    List<int> rewardList = new List<int>() { };
    float endPer = 0.0f;

    bool isCheckEnd = false; 
    var getRewardIds = new List<RewardItemData>() { };
    // Each pass handles one segment starting at beforeRatio; only ARRIVE loops again, moving to
    // the next segment from ratio 0, and every other result ends the run. With a target of 8500
    // and the runner in segment 1 (5000 to 10000), the result is NONE and the runner stops at
    // ratio 0.7.
    while (!isCheckEnd)
    {
      ArriveCheckPoint arriveCheckPttoint = CheckArrivePoint(lastArrivePointIdx, resultDis);
      switch (arriveCheckPttoint)
      {
        // 未到着
        case ArriveCheckPoint.NONE:
          endPer = NextCheckPointRatio(lastArrivePointIdx,resultDis);
          yield return MoveRunner(lastArrivePointIdx, selectAnim, beforeRatio, endPer);
          isCheckEnd = true;
          yield return new WaitForSeconds(1.0f);
          break;
        // 通常到着
        case ArriveCheckPoint.ARRIVE:
          endPer = 1.0f;
          // Rewards are indexed by segment, so reaching the end of segment i collects reward[i];
          // the collected list is handed out only after the closing wait.
          getRewardIds.Add(new RewardItemData(eventData.reward[lastArrivePointIdx], false));

          yield return MoveRunner(lastArrivePointIdx, selectAnim, beforeRatio, endPer);
          yield return new WaitForSeconds(0.9f);

          // アイテム獲得演出
          yield return ShowGetReward(lastArrivePointIdx);

          // キャラ変更演出
          if (lastArrivePointIdx < m_0utwardGoalIdx)
          {
            // runnerIndex equals lastArrivePointIdx here, since both advance by one per arrival;
            // the big images for it and the next index make up the handover.
            yield return ChangeRunner(runnerIndex);
          }
          else
          {
              yield return ChangeRunner_l(runnerIndex);
          }

          // The reached checkpoint's reward object is hidden and the next segment's run animation
          // selected; the marker icons below still use the old index, as runnerIndex is advanced
          // only afterwards.
          m_rewardItemObjs[lastArrivePointIdx].SetActive(false);
          lastArrivePointIdx += 1;
          selectAnim = SelectRunnerAnimation(lastArrivePointIdx);

          yield return null;
          yield return ShowTsukaIcon(runnerIndex);
          yield return ShowDownIcon(runnerIndex);

          beforeRatio = 0.0f;
          yield return InitRunnerAnimtion(selectAnim, beforeRatio);
          runnerIndex += 1;
          break;
        // 往路到着
        case ArriveCheckPoint.OUTWARD:
          endPer = 1.0f;
          getRewardIds.Add(new RewardItemData(eventData.reward[lastArrivePointIdx], false));

          yield return MoveRunner(lastArrivePointIdx, selectAnim, beforeRatio, endPer);
          yield return new WaitForSeconds(0.5f);

          // ゴール演出
          yield return ShowGoalText();
          yield return new WaitForSeconds(0.6f);

          // アイテム獲得演出
          yield return ShowGetReward(lastArrivePointIdx);
          yield return new WaitForSeconds(1.0f);

          // After the goal animation the target is cut back to the outward goal distance, so any
          // distance beyond it is dropped and the next play starts at the first return segment
          // from ratio 0.
          yield return ShowOutwardGoal();

          // 距離を往復先↑の距離に変更
          resultDis = m_CheckPoints[lastArrivePointIdx + 1];
          isCheckEnd = true;
          break;

        // 復路到着
        case ArriveCheckPoint.RETRUN:
          endPer = 1.0f;
          // Only the final reward is added with its second argument set to true.
          getRewardIds.Add(new RewardItemData(eventData.reward[lastArrivePointIdx], true));

          rewardList.Add(lastArrivePointIdx);

          yield return MoveRunner(lastArrivePointIdx, selectAnim, beforeRatio, endPer);
          yield return new WaitForSeconds(0.5f);

          // ゴール演出
          yield return ShowGoalText();
          yield return new WaitForSeconds(0.6f);

          // アイテム獲得演出
          yield return ShowGetReward(lastArrivePointIdx);
          yield return new WaitForSeconds(1.0f);

          yield return ShowReturnGoal();

          isCheckEnd = true;

          break;
    default:
          break;
      };
    }

    // ループ親演出開始
    UJKIO.SetBoolean(BooleanOutputType.GameIconBtnNewLabel, true);
    // The timer paused at the start now counts down; the wait ends when it finishes or when the
    // decide input or skip button fires, and the label flag is on only during this wait.
    m_timerSystem.ResumeTimer();
    while (!m_timerSystem.IsFinish)
    {
      if (UJKIO.IsDecideTrigger() || m_SkipEventPopupTrigger.IsTriggered)
      {
        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        break;
      }

      yield return null;
    }
    UJKIO.SetBoolean(BooleanOutputType.GameIconBtnNewLabel, false);

    // アイテム付与
    GetRewardItems(getRewardIds);

    // 走った距離を計算し保持 
    XrpcDataManager.Instance.EventData.Event2301.runDistance = resultDis;
    // The saved total is the capped sum, or the outward goal distance when the runner reached it
    // on this play, so the next play resumes exactly there.
    XrpcDataManager.Instance.EventData.Event2301.dirty = true;

    UJKAudio.StopBgm("BGM_EVENT1", 1.0f);
  }

  /// <summary>
  /// NONE when resultDis falls short of the end of segment LastArrivePointIdx; otherwise OUTWARD
  /// when that end is index 4, RETRUN when it is the last checkpoint, and ARRIVE for any other. The
  /// outward test comes first.
  /// </summary>
  ArriveCheckPoint CheckArrivePoint(int LastArrivePointIdx, int resultDis)
  {
    if (m_CheckPoints[LastArrivePointIdx + 1] <= resultDis)
    {
      // 往路のゴール地点なら
      if (LastArrivePointIdx + 1 == m_0utwardGoalIdx)
      {
        return ArriveCheckPoint.OUTWARD;
      }

      // 最終ｷﾙﾒｰﾄﾙ通過
      if (m_CheckPoints.Count - 1 <= LastArrivePointIdx + 1)
      {
        return ArriveCheckPoint.RETRUN;
      }

      return ArriveCheckPoint.ARRIVE;
    }

    return ArriveCheckPoint.NONE;
  }

  // 現在のいる区間から、次の区間の中で今何処にいるか%で出す
  float NextCheckPointRatio(int currentIdx, int currentDis)
  {

    // The result is the fraction of the segment covered: for segment 1 from 5000 to 10000 and 7000
    // metres, (7000 - 5000) / 5000 gives 0.4; values below 0 or of 1 and above mean the distance
    // lies outside the segment.
    var sectionLength = m_CheckPoints[currentIdx + 1] - m_CheckPoints[currentIdx];
    if (sectionLength <= 0f)
    {
      Debug.LogError("0,若しくはマイナスの値が入っています");
      return -1f;
    }

    return (float)((currentDis - m_CheckPoints[currentIdx])) / sectionLength;
  }

  /// <summary>
  /// Indexes below 4 drive the outward animator, the rest the return animator, each fired with the
  /// run trigger for that index.
  /// </summary>
  Animator SelectRunnerAnimation(int index)
  {
    if (index < m_0utwardGoalIdx)
    {
      m_OutwardAnim.SetTrigger(m_CharaRunTrigerName[index]);
      return m_OutwardAnim;
    }
    m_ReturnAnim.SetTrigger(m_CharaRunTrigerName[index]);
    return m_ReturnAnim;
  }

  /// <summary>
  /// Jumps the current state to normalized time startPer, waits one frame for it to apply, then
  /// sets speed to 0 so the runner holds there.
  /// </summary>
  IEnumerator InitRunnerAnimtion(Animator runnerAnim, float startPer)
  {
    // 開始位置を設定
    runnerAnim.Play(runnerAnim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, startPer);
    yield return null;
    runnerAnim.SetFloat("speed", 0.0f);
  }

  IEnumerator MoveRunner(int LastArrivePointIdx, Animator runnerAnim, float startPer, float endPer)
  {

    if(LastArrivePointIdx + 1 > m_CheckPoints.Count)
    {
      yield break;
    }

    // 実際の進行時間と、目標時間で比率を取る
    var clipSecondsPerKm = runnerAnim.GetCurrentAnimatorClipInfo(0)[0].clip.length
       / ((m_CheckPoints[LastArrivePointIdx + 1] - m_CheckPoints[LastArrivePointIdx]) / 1000f);

    // mult is clipSecondsPerKm divided by the 2.5 second target: a 10 second clip over a 5 km
    // segment gives 2 seconds per km and a mult of 0.8, written to the speed parameter below.
    float mult = 1f / (m_TargetTimePer1km / clipSecondsPerKm);

    float nowPer = startPer;

    // 開始位置を設定
    runnerAnim.Play(runnerAnim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, startPer);
    yield return null;

    // アニメーション速度指定
    runnerAnim.SetFloat("speed", mult);

    //走る音の開始
    UJKAudio.PlaySfx("SFX_EVT_METER1");

    // 終了場所まで移動を続ける
    while (nowPer < endPer)
    {
      // Progress is polled from normalizedTime each frame; once it reaches endPer the state is
      // snapped back to exactly endPer, so a frame's overshoot does not carry the runner past the
      // target point.
      nowPer = runnerAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
      if (nowPer >= endPer)
      {
        runnerAnim.Play(runnerAnim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, endPer);
        yield return null;
        break;
      }

      yield return null;
    }
    //走る音の停止
    UJKAudio.StopLabel("SFX_EVT_METER1");

    // Speed 0 freezes the runner at endPer, the point the next segment or the final display starts
    // from.
    runnerAnim.SetFloat("speed", 0.0f);

  }

  /// <summary>
  /// Needs big images for runnerIndex and the next index, or it skips the handover; it shows the
  /// outgoing and incoming runners, activates m_CharaChange, waits until its state reaches
  /// normalized time 1, then hides it again.
  /// </summary>
  IEnumerator ChangeRunner(int runnerIndex)
  {
    if (m_BigRunnerImgaes.Count <= runnerIndex || m_BigRunnerImgaes.Count <= runnerIndex + 1)
    {
      yield break;
    }

    // 参照取得
    Image charaAnim1 = m_CharaChange.transform.Find("chara_1").GetComponent<Image>();
    Image charaAnim2 = m_CharaChange.transform.Find("chara_2").GetComponent<Image>();
    Animator changeAnim = m_CharaChange.GetComponent<Animator>();
    if (charaAnim1 == null || charaAnim2 == null || changeAnim == null)
    {
      yield break;
    }

    //次のキャラのイラストをセット
    charaAnim1.sprite = m_BigRunnerImgaes[runnerIndex];
    charaAnim2.sprite = m_BigRunnerImgaes[runnerIndex + 1];

    // 衣装交代開始
    m_CharaChange.SetActive(true);
    yield return new WaitWhile(() => changeAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
    m_CharaChange.SetActive(false);
  }

  /// <summary>
  /// Same handover as ChangeRunner, used on the return leg with the m_CharaChange_l object and the
  /// same big image list.
  /// </summary>
  IEnumerator ChangeRunner_l(int runnerIndex)
  {
    if (m_BigRunnerImgaes.Count <= runnerIndex || m_BigRunnerImgaes.Count <= runnerIndex + 1)
    {
      yield break;
    }

    // 参照取得
    Image charaAnim1 = m_CharaChange_l.transform.Find("chara_1").GetComponent<Image>();
    Image charaAnim2 = m_CharaChange_l.transform.Find("chara_2").GetComponent<Image>();
    Animator changeAnim = m_CharaChange_l.GetComponent<Animator>();
    if (charaAnim1 == null || charaAnim2 == null || changeAnim == null)
    {
      yield break;
    }

    //次のキャラのイラストをセット
    charaAnim1.sprite = m_BigRunnerImgaes[runnerIndex];
    charaAnim2.sprite = m_BigRunnerImgaes[runnerIndex + 1];


    // 衣装交代開始
    m_CharaChange_l.SetActive(true);
    yield return new WaitWhile(() => changeAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
    m_CharaChange_l.SetActive(false);
  }

  // 獲得済みのメダルを内外まで表示
  IEnumerator InitEkidenImg(int lastArrivePointIdx)
  {
    // 復路から始まった時は切り替える
    int index = lastArrivePointIdx < m_0utwardGoalIdx ? 0 : m_0utwardGoalIdx;
    // The leg is chosen from lastArrivePointIdx: the outward leg covers reward objects 0 to 3, the
    // return leg 4 up to the last object, each with its own marker icon lists.
    int maxIndex = lastArrivePointIdx < m_0utwardGoalIdx ? m_0utwardGoalIdx : m_rewardItemObjs.Count;
    List<Animator> tsukaAnim = lastArrivePointIdx < m_0utwardGoalIdx ? m_OutwardTsukas: m_ReturnTsukas;
    List<Animator> downAnim = lastArrivePointIdx < m_0utwardGoalIdx ? m_OutwardDowns : m_ReturnDowns;

    // 一度本体を消しておく
    foreach (var img in m_rewardItemObjs)
    {
      img.SetActive(false);
    }

    // 塚,落下物をIn
    for (int i = lastArrivePointIdx; i < maxIndex; i++)
    {

      // Only rewards still ahead on this leg are shown; objects with an Image get the item sprite,
      // the others show the item name fitted to their fixed text width.
      Image objCmp = m_rewardItemObjs[i].GetComponent<Image>();
      // 画像として表示されるアイテムか、テキスト扱いか判定
      if (objCmp != null)
      {
        var op = GetItemSpriteOp(eventData.reward[i]);
        yield return op;
        objCmp.sprite = op.resource;
      }
      else
      {
        TextMeshProUGUI itemName = m_rewardItemObjs[i].transform.Find("text").GetComponent<TextMeshProUGUI>();
        string itmeNameString = MasterDataManager.GetInstance().GetItemName(eventData.reward[i]);
        // 幅が変わらないので固定
        float lastWidth = itemName.rectTransform.rect.width;
        itemName.SetTextAdjust(itmeNameString, lastWidth);
      }
      m_rewardItemObjs[i].SetActive(true);
    }

    for (int i = index; i < lastArrivePointIdx; i++)
    {
      // Markers for checkpoints already passed on this leg are triggered and then jumped to their
      // end frame, so they appear finished without playing; slot 3 stops the loop with an error,
      // so the icon lists are only indexed 0 to 2.
      var iconIdx = i % m_0utwardGoalIdx;
      if (i % m_0utwardGoalIdx == m_0utwardGoalIdx - 1)
      {
        Debug.LogError("存在しないindexにアクセスしようとしています");
        yield break;
      }

      tsukaAnim[iconIdx].SetTrigger("in");
      downAnim[iconIdx].SetTrigger("in");
      yield return null;
      tsukaAnim[iconIdx].Play(tsukaAnim[iconIdx].GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 1f);
      downAnim[iconIdx].Play(downAnim[iconIdx].GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 1f);
    }
  }

  // アイテム獲得演出
  IEnumerator ShowGetReward(int rewardIdx)
  {
    // 取得したアイテムを表示
    m_itemAcquisitionPopup.Rebuild(eventData.reward[rewardIdx], 1);

    // 獲得したアイテムをホームに表示
    m_itemAcquisitionPopup.Open();
    yield return new WaitUntil(() => m_itemAcquisitionPopup.IsAppeared);

    // WaitWithCondition is given 5.0 and a predicate that is true on the skip button, which also
    // plays a click sound, or on the decide input; the popup is then closed and its disappearance
    // awaited.
    yield return new WaitWithCondition(5.0f, () =>
    {
      if (m_SkipItemPopupTrigger.IsTriggered)
      {
        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        return true;
      }

      return UJKIO.IsDecideTrigger();
    });

    m_itemAcquisitionPopup.Close();
    yield return new WaitUntil(() => m_itemAcquisitionPopup.IsDisappeared);
  }

  // 開始演出
  IEnumerator ShowOpening()
  {
    m_OpeningAnim.SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_OpeningAnim);
    yield return new WaitForSeconds(0.5f);
  }

  IEnumerator ShowOpening_Title()
  {
    m_Opening_TitleAnim.SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_Opening_TitleAnim);
    yield return new WaitForSeconds(0.5f);
  }

  // 往路ゴール演出
  IEnumerator ShowOutwardGoal()
  {
    m_OutwardGoalAnim.SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_OutwardGoalAnim);
    yield return new WaitForSeconds(0.5f);
  }

  // 復路ゴール演出
  IEnumerator ShowReturnGoal()
  {
    m_ReturnGoalAnim.SetTrigger("in");
    UJKAudio.PlaySfx("SFX_EVT_REWARD1");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_ReturnGoalAnim);
    // The final goal is held for 3 seconds, longer than the 0.5 seconds after the other goal and
    // opening animations.
    yield return new WaitForSeconds(3f);
  }

  IEnumerator ShowTsukaIcon(int runnerIndex)
  {
    // 復路から始まった時は切り替える
    List<Animator> tsukaAnim = runnerIndex < m_0utwardGoalIdx ? m_OutwardTsukas : m_ReturnTsukas;
    // runnerIndex is the checkpoint just reached; its value modulo 4 picks the marker slot in the
    // leg's list, and slot 3 is rejected with an error.
    var tsukaIdx = runnerIndex % m_0utwardGoalIdx;
    if (tsukaIdx == 3)
    {

      Debug.LogError("存在しないindexにアクセスしようとしています");
      yield break;
    }

    tsukaAnim[tsukaIdx].SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(tsukaAnim[tsukaIdx]);
  }

  IEnumerator ShowDownIcon(int runnerIndex)
  {
    // 復路から始まった時は切り替える
    List<Animator> downAnim = runnerIndex < m_0utwardGoalIdx ? m_OutwardDowns : m_ReturnDowns;
    // Same slot rule as ShowTsukaIcon, written with the literal 4.
    var downIdx = runnerIndex % 4;
    if (downIdx == 3)
    {
      Debug.LogError("存在しないindexにアクセスしようとしています");
      yield break;
    }

    downAnim[downIdx].SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(downAnim[downIdx]);
  }

  IEnumerator ShowGoalText()
  {
    m_GoalTextAnim.SetTrigger("in");
    yield return null;
    yield return AnimatorUtil.CoWaitForAnimation(m_GoalTextAnim);
  }

  IEnumerator ShowAppeal(Animator animator)
  {
    animator.SetTrigger("appeal_in");
    yield return null;
    // Completion is read from layer 1 of the animator, not layer 0, before appeal_out is fired.
    yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(1).normalizedTime < 1.0f);
    animator.SetTrigger("appeal_out");
    yield return new WaitForSeconds(0.5f);
  }

  // 区間表示を変更
  private void SetKukanText(int startKukan , bool isReverse = false)
  {
    var kukans = m_KukanTexts;
    // Each section text gets consecutive numbers from startKukan; reversed, the list is numbered
    // from its end, so with four texts and a start of 5 the last shows 5 and the first 8.
    if (isReverse)
    {
      kukans = Enumerable.Reverse(m_KukanTexts).ToList();
    }
    foreach (TextMeshProUGUI kukan in kukans)
    {
      kukan.text = (startKukan.ToString() + "区").ConvertFullWidthChar();
      startKukan++;
    }
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
  }

}
