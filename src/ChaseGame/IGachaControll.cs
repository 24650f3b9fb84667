/*
 * Gacha contract: it lists schedules, draws by id and count and reports through a callback,
 * fetches receipts, maps billing results and checks whether an extra draw is possible.
 * DrawGachaResult has two values, and Succeeded and OK are extra names for Success.
 */
using System.Collections.Generic;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using static UJKNET.GachaType;

namespace ChaseGame
{
  public enum DrawGachaResult
  {
    /// <summary>
    /// Success is 0, so default(DrawGachaResult) reads as success; Failed is 1.
    /// </summary>
    Success,
    Failed,
    Succeeded = Success,
    OK = Success,
  }
}

namespace ChaseGame
{
  /// <summary>
  /// CoDrawGacha has no result in its return value; the outcome arrives through finishCallback once
  /// the IEnumerator is run.
  /// </summary>
  public interface IGachaControll
  {
    //どのガチャを表示するかをリストとして更新
    IEnumerable<GachaScheduleData> GetGachaScheduleList();

    //ガチャをひこうとしてくる
    global::System.Collections.IEnumerator CoDrawGacha(string gachaId, KAISU kaisu, global::System.Action<DrawGachaResult> finishCallback);

    //ガチャのリザルトを欲しがられたとき
    IEnumerable<UserReceiptData> GetGachaResult();

    //KYT決済リザルト
    BillingResult.Result ConvertConsumeResult(BillingResult.Result result);

    //おまけガチャ発生可能判定
    bool IsOmakeGettable(GachaScheduleData gachaScheduleData);
  }
}
