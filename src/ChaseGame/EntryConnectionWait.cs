/*
 * Asks the card server about the current card and holds the entry flow until the answer arrives.
 * CoMain sends an inquire request with the card's type and uid. Its callback either marks the
 * entry as broken by a connection error or stores the card details and passes them to the play
 * session. In both cases the callback sets m_isConnectionFinish, which the coroutine checks each
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.UserData;
using KAMUNITY;

namespace ChaseGame
{
    namespace Entry 
    {
        public class EntryConnectionWait : AEntryPartsBase
        {
            /// <summary>
            /// Only the request callback sets this; the wait loop below polls it.
            /// </summary>
            bool m_isConnectionFinish;

            protected override IEnumerator CoMain()
            {
                // 現行データと互換が取れていないため、一律初回プレイとして起動する
                EntrySceneData.IsNewEaUser = true;
                // 通信終了フラグ
                m_isConnectionFinish = false;
                // inquire通信を実行
                XrpcModuleCardmng.XrpcMethodInquire.Request(
                    "",
                    EntrySceneData.UserCode.type,
                    EntrySceneData.UserCode.uid,
                    false,
                    (xrpc,res,cb_param) =>
                    {
                        if (xrpc.Status.HasError())
                        {
                            // エラー起動切り替え
                            EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BCONNECTION;
                        }
                        else
                        {
                            // カード情報を取得
                            EntrySceneData.ReadCardInfo.Set(res.binded, res.refid, res.dataid);
                            // inquireをセーブ処理へ転送
                            UJKPlaySession.Instance.SetEntryResult(
                                    EntrySceneData.UserCode,
                                    res.ecflag,
                                    res.binded,
                                    res.refid,
                                    res.dataid,
                                    res.expired
                                    );
                        }
                        // This is set on both branches so that an error also lets CoMain finish.
                        // BreakEntry records which branch ran.
                        m_isConnectionFinish = true;
                    },
                    null
                    );

                // There is no time limit here, so the coroutine ends only after the callback has
                // run.
                while (m_isConnectionFinish == false)
                {
                    yield return null;
                }
            }
        }
    }
}
