/*
 * A round scene with checkpoint reward icons. Init sets up the scene like the other round scenes,
 * fills the checkpoint images with icons from the configured reward index range, and prepares the
 * trophy part with the starting reward. PlayRunAnim runs the same progress animation. When
 * progress reaches 1, it plays the trophy reward, a half-second pause and the skit, then waits for
 * the timer or a skip.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace ChaseGame
{
    class TsubakiEventRunScene : TsubakiEventScene
    {
        [SerializeField] public float AllRunTime = 10f;

        [SerializeField] int StartCheckPointRewardIndex;
        [SerializeField] int EndCheckPointRewardIndex;
        [SerializeField] List<Image> CheckpointImg;
        [SerializeField] TextMeshProUGUI PeriodString;

        // トロフィー報酬表示状態
        [SerializeField] public EventReward RewardParts;

        // スキット再生
        [SerializeField] public TsubakiEventSkitScene SkitScene;

        protected const float REACH_CHECK_POINT = 1.0f;


        void Awake()
        {
        }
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

            // チェックポイントの反映
            var start_index = EndCheckPointRewardIndex;

            // 表示領域の最終要素から表示
            int lastIndex = CheckpointImg.Count - 1;

            // Images are filled from the last one backwards with rewards from
            // EndCheckPointRewardIndex downward. Images reached after the index drops below
            // StartCheckPointRewardIndex are hidden. For example, 3 images with indices 2 to 3
            // show rewards[3] last, rewards[2] in the middle, and hide the first. Both indices
            // must be valid positions in rewards.
            for (int i = 0; i < CheckpointImg.Count; i++)
            {
                var checkPoint = CheckpointImg[(lastIndex - i)];

                if (start_index >= StartCheckPointRewardIndex)
                {
                    checkPoint.enabled = true;

                    //イベント報酬リストと[start_index] >= StartCheckPointRewardIndexが一致するアイテムを表示

                    checkPoint.sprite = icon.Rent(rewards[start_index]);
                }
                else
                {
                    checkPoint.enabled = false;
                }

                start_index--;
            }

            // トロフィー報酬表示
            yield return RewardParts?.Init(icon, rewards[StartCheckPointRewardIndex]);
        }
        public override IEnumerator PlayRunAnim(float start = 0f, float end = 1.0f)
        {
            // 開始ポイントはスタートとリザルトで共通とする

            // 表示されて1.5秒後に演出開始
            yield return new WaitForSeconds(1.5f);

            sceneAnim.SetTrigger("appeal_in");
            yield return null;

            yield return new WaitWhile(
                () => sceneAnim.GetCurrentAnimatorStateInfo(1).normalizedTime < 1.0f);

            yield return new WaitForSeconds(REACH_CHECK_POINT);

            // miletime
            var nearPointTimer = start;
            OBLAZAAudio.PlaySfx("SFX_EVT_TSUBAKI4");

            do
            {
                // Same pacing as the other round scene: progress rises by 1 / AllRunTime per
                // second and stops exactly at end.
                nearPointTimer += Time.deltaTime / AllRunTime;
                if (nearPointTimer > end) { nearPointTimer = end; }
                sceneAnim.SetFloat("rate", nearPointTimer);
                yield return null;
            }
            while (nearPointTimer < end);

            OBLAZAAudio.StopLabel("SFX_EVT_TSUBAKI4");

            // リザルトなら報酬表示
            if(end >= 1.0f)
            {
                yield return RewardParts?.Play(10f);       // トロフィー報酬

                yield return new WaitForSeconds(0.5f);

                yield return SkitScene?.Play();
            }

            // クリック演出開始
            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);
            // The countdown starts only after any reward display, so it times just the final wait
            // for a skip.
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
