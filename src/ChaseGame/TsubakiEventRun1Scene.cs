/*
 * The round scene that ends with trophy and character rewards. Init activates its objects, sets
 * the timer, writes the period text and starts the scene animation at the given progress.
 * PlayRunAnim advances the progress to the target. On reaching 1 it plays the skits and reward
 * parts in order, then waits for the timer or a skip.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace ChaseGame
{
    class TsubakiEventRun1Scene : TsubakiEventScene
    {
        [SerializeField] public float AllRunTime = 10f;
        [SerializeField] TextMeshProUGUI PeriodString;

        // トロフィー報酬表示状態
        [SerializeField] public TsubakiEventReward RewardParts;
        // ガチャキャラ報酬表示状態
        [SerializeField] public EventCharaGet CharaGetParts;
        [SerializeField] public TsubakiEventSkitScene PrevSkitScene;
        [SerializeField] public TsubakiEventSkitScene SkitScene;

        protected const float REACH_CHECK_POINT = 1.0f;

        public override IEnumerator Init(ItemIconPool icon, List<string> rewards, string period, float start)
        {
            foreach (var obj in ActiveObjects)
            {
                obj.SetActive(true);
            }

            timer.SetTimer(waitTime);

            TextMeshProUtility.SetTextAdjustSize(PeriodString, period);

            sceneAnim.SetTrigger(animTrigger);
            
            yield return null;

            sceneAnim.SetFloat("rate", start);
        }
        public override IEnumerator PlayRunAnim(float start = 0f, float end = 1.0f)
        {
            // 開始ポイントはスタートとリザルトで共通とする

            // 表示されて1.5秒後に演出開始
            yield return new WaitForSeconds(1.5f);

            sceneAnim.SetTrigger("appeal_in");
            yield return null;

            // Waits until the current state on layer 1 has played once through, that is, until its
            // normalized time reaches 1.
            yield return new WaitWhile(
                () => sceneAnim.GetCurrentAnimatorStateInfo(1).normalizedTime < 1.0f);

            yield return new WaitForSeconds(REACH_CHECK_POINT);

            // miletime
            var frameTimer = start;
            OBLAZAAudio.PlaySfx("SFX_EVT_TSUBAKI4");

            // Progress rises by 1 / AllRunTime per second and is clamped to end, so going from 0.2
            // to 0.5 with AllRunTime 10 takes 3 seconds. The do-while writes the rate at least
            // once, even when start already equals end.
            do
            {
                frameTimer += Time.deltaTime / AllRunTime;
                if (frameTimer > end) { frameTimer = end; }
                sceneAnim.SetFloat("rate", frameTimer);
                yield return null;
            }
            while (frameTimer < end);

            OBLAZAAudio.StopLabel("SFX_EVT_TSUBAKI4");

            // リザルトなら報酬表示
            if(end >= 1.0f)
            {
                yield return PrevSkitScene?.Play();            // 直前のスキット再生（もしあれば）

                yield return RewardParts?.Play();               // トロフィー報酬

                yield return CharaGetParts?.Play(23f, 0.5f);    // ガチャキャラ報酬

                yield return SkitScene?.Play();                 // スキット再生（もしあれば）
            }

            // クリック演出開始
            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);
            // The timer starts only here, after any reward display, so its countdown covers just
            // this final wait.
            timer.StartTimer();

            yield return new WaitUntil(() =>
            {
                if (timer.IsTimeUp || IsSkipRequested)
                {
                    return true;
                }
                return false;
            });

            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, false);
        }
    }
}
