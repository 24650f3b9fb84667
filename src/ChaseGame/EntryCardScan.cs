/*
 * Card-scan entry step. It first gets a card code from the play session, or by polling the reader.
 * Guest input or a timer timeout can end that wait instead. After the scan the entry timer is
 * paused. For a non-guest entry that is not broken, the step then sends a card inquiry
 * asynchronously and shows a waiting banner for at least c_displayTimeMin seconds. It then shows a
 * result text for c_resultDisplayTime. That text depends on whether the user is new, on the
 * outcome of a separate data check-in, or on the kind of failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using KAMUNITY;
using ChaseGame.UserData;

namespace ChaseGame
{
  namespace Entry
  {
  /**
  * @brief カードスキャン
  */
  public class EntryCardScan  : AEntryPartsBase
  {
    [SerializeField]
    GameObject m_loadingBannerObject;
    [SerializeField]
    TextMeshProUGUI m_bannerText;

    [SerializeField]
    GameObject m_fadeGestStartObject;
    [SerializeField]
    Button m_entryGuestButton;

    /// <summary>
    /// Set by the guest button listener and read by the scan loop; nothing here resets it.
    /// </summary>
    bool entryGuestFlag = false;

    /// <summary>
    /// Set by the inquiry callback or by the no-card path; CoConnectionWait polls it.
    /// </summary>
    bool m_isConnectionFinish = false;

    string c_waitText = "<cspace=-3>ｅ-ａｍｕｓｅｍｅｎｔ ｐａｓｓ</cspace>を確認しています　しばらくお待ちください…";
    string c_errorPassDataText = "<cspace=-3>ｅ-ａｍｕｓｅｍｅｎｔ ｐａｓｓ</cspace>を確認できません";
    string c_errorText = "ただいま回線が混雑しています　再度お試しください";
    string c_playingAnotherMachineText = "別の筐体でプレー中です。この筐体ではプレーできません。";
    string c_correctText = "確認しました";
    float c_displayTimeMin = 2.0f;      /**< 接続の確認中表示時間の最短値 */
    float c_resultDisplayTime = 2.0f;   /**< 接続後、結果を確認する時間 */

    protected override IEnumerator Start()
    {
      m_loadingBannerObject.SetActive(false);
      m_fadeGestStartObject.SetActive(false);

      m_entryGuestButton.onClick.AddListener(()=>{
        entryGuestFlag = true;
      });
      // The override has no yield, so it is not an iterator; the hiding and listener setup run as
      // soon as Start is called, and the base coroutine is handed back to Unity.
      return base.Start();
    }

    protected override IEnumerator CoMain()
    {
      yield return CoCardScanStep();
      // The timer is paused whatever the scan outcome, so the connection wait and result display
      // run outside the timeout.
      EntrySceneData.TimerSystem.PauseTimer();
      // Guests and entries already broken, such as by a timeout, skip the server inquiry.
      if (EntrySceneData.IsGuestPlayer == false && EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NONE)
      {
        yield return CoConnectionWait();
      }
    }

    IEnumerator CoCardScanStep()
    {
      EntrySceneData.IsNewEaUser = false;
      {
        var cardUid = UJKPlaySession.Instance.cardUid;
        // When the session already holds a card, the reader is not polled.
        if(cardUid != null)
        {
          EntrySceneData.UserCode = cardUid;
          m_fadeGestStartObject.SetActive(true);
        }
        else
        {
          //ISM待機
          yield return new WaitUntil(() => { return UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Ready; });
          // These outputs stay on only while polling; the lines after the branch turn both off on
          // every path.
          UJKIO.SetBoolean(BooleanOutputType.Application, true);
          UJKIO.SetBoolean(BooleanOutputType.Occupation, true);
          // Checks in each frame run in order: a card read wins over guest input, and guest input
          // wins over a timeout.
          while (EntrySceneData.UserCode == null)
          {
            var tempCardUid = UJKIO.GetCardUid();
            if (tempCardUid != null)
            {
              EntrySceneData.UserCode = tempCardUid;
              m_fadeGestStartObject.SetActive(true);
              UJKAudio.PlaySfx("SFX_SYS_EPASS1");
              break;
            }
            if (UJKIO.IsDecideTrigger() == true || entryGuestFlag == true || DebugIO.TurboSkip)
            {
              EntrySceneData.IsGuestPlayer = true;
              m_fadeGestStartObject.SetActive(false);
              UJKAudio.PlaySfx("SFX_SYS_INPUT1");
              break;
            }
            // A timeout leaves UserCode null and breaks the entry with BCANSEL.
            if (EntrySceneData.TimerSystem.IsFinish == true)
            {
              EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCANSEL;
              break;
            }
            yield return null;
          }
        }
        UJKIO.SetBoolean(BooleanOutputType.Application, false);
        UJKIO.SetBoolean(BooleanOutputType.Occupation, false);
      }
    }



    protected IEnumerator CoConnectionWait()
    {
      EntrySceneData.IsNewEaUser = false;
      m_isConnectionFinish = false;
      m_loadingBannerObject.SetActive(true);

      if (EntrySceneData.UserCode != null)
      {
        ////////ここに、カード周りの設定がある
        m_bannerText.text = c_waitText;

        // Asynchronous request; the callback records the result and sets m_isConnectionFinish.
        XrpcModuleCardmng.XrpcMethodInquire.Request("",
          EntrySceneData.UserCode.type,
          EntrySceneData.UserCode.uid,
          false,
          (xrpc, res, cb_param) =>
          {
            if(xrpc.Status.HasError() == true)
            {
              // Codes 110 and 112 mark the user as new instead of breaking the entry; any other
              // error breaks it with BCONNECTION.
              if(xrpc.Status.status_code == 112 || xrpc.Status.status_code == 110 )
              {
                  EntrySceneData.IsNewEaUser = true;
Debug.Log("Card Scan : Expired or Not bind");
              }
              else 
              {
Debug.Log(string.Format("Card Scan Status : {0}", xrpc.Status.status_code));
                  EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;             
              }
            }
            else
            {
Debug.Log(string.Format("Card Scan : success"));
              // On success the binding data is stored both in ReadCardInfo and in the play
              // session.
              EntrySceneData.ReadCardInfo.Set(res.binded, res.refid, res.dataid);
              UJKPlaySession.Instance.SetEntryResult(EntrySceneData.UserCode, res.ecflag, res.binded, res.refid, res.dataid, res.expired);
            }
            m_isConnectionFinish = true;
          }, null);
      }
      else
      {
        // With no card code the entry breaks at once, and the flag is set so the wait below cannot
        // block.
        EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;
        m_isConnectionFinish = true;
      }

      //最短時間表示
      yield return new WaitForSeconds(c_displayTimeMin);

      //read待ち
      while (m_isConnectionFinish == false)
      {
        // Polled only after the minimum wait, so a 0.5 s reply still shows the banner for 2 s,
        // while a 3 s reply shows it for about 3 s.
        yield return null;
      }



      // A new user gets the confirmation text without the data check-in.
      if (EntrySceneData.IsNewEaUser)
      {
        m_bannerText.text = c_correctText;

        UJKAudio.PlaySfx("SFX_SYS_START1");
      }
      else if (EntrySceneData.BreakEntry == EntrySceneData.BREAK_ENTEY.NONE)
      {
        //(2021/12/28) ユーザーデータ処理のため処理を切り分ける
        yield return XrpcDataManager.Instance.CoCheckIn();

        // Only None counts as success here; any other error type is shown as play on another
        // cabinet.
        if (XrpcDataManager.Instance.ErrorType == XrpcMethodErrorType.None)
        {
          m_bannerText.text = c_correctText;

          UJKAudio.PlaySfx("SFX_SYS_START1");
        }
        else
        {
          m_bannerText.text = c_playingAnotherMachineText;
          EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;
        }
      }
      else if (EntrySceneData.UserCode.uid == null)
      {
        m_bannerText.text = c_errorPassDataText;
      }
      else
      {
        m_bannerText.text = c_errorText;
      }

      yield return new WaitForSeconds(c_resultDisplayTime);
    }
  }
  }
}
