/*
 * Plays the matching-rank result sequence. Open starts a single coroutine that loads the character
 * image and the before and after rank icons, shows the old rank and gauge, and animates the gauge
 * toward its new value. If the rank changed, it then plays a rank-up or rank-down effect. It waits
 * up to m_waitDuration seconds, ending early on the decide input or the skip trigger, and fires
 * the out animation. IsOpen stays true while the coroutine runs, so a second Open during playback
 * is ignored, and loaded asset handles are released only when the component is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace ChaseGame
{
    public class ResultMatchingRank : MonoBehaviour
    {
        [HeaderAttribute("表示待機時間")]
        [SerializeField] float m_waitDuration = 5.0f;
        [SerializeField] private ButtonTrigger m_skipTrigger;

        /// <summary>
        /// Asset handles from every run collect here and are released together in OnDestroy, so the
        /// sprites stay valid while they are shown.
        /// </summary>
        private List<IAssetRelease> m_Assets = new List<IAssetRelease>();

        Coroutine m_mainCoroutine = null;

        /// <summary>
        /// The handle is cleared at the end of CoRankGauge, which re-enables Open.
        /// </summary>
        public bool IsOpen => m_mainCoroutine != null;

        public void Open(  int beforeRank, int beforeGauge,
                                int afterRank, int afterGauge,
                                int charaID, bool isInterval)
        {
            if (IsOpen)
            {
                return;
            }
            m_mainCoroutine = StartCoroutine(CoRankGauge(beforeRank, beforeGauge,
                                                            afterRank, afterGauge,
                                                            charaID, isInterval));
        }

        IEnumerator CoRankGauge(
                int beforeRank, int beforeGauge,
                int afterRank, int afterGauge, 
                int charaID, bool isInterval)
        {
            Animator mainAnimator = GetComponent<Animator>();

            // Requires this exact child hierarchy under "main"; each lookup is chained directly
            // into GetComponent.
            Slider gaugeSlider = transform.Find("main/rank_gauge").GetComponent<Slider>();
            Image rank1Image = transform.Find("main/rank/rank_1").GetComponent<Image>();
            Image rank2Image = transform.Find("main/rank/rank_2").GetComponent<Image>();

            CharacterImage characterImage = transform.Find("main/base_2/character").GetComponent<CharacterImage>();
            Animator rankAnimator = transform.Find("main/rank").GetComponent<Animator>();
            transform.Find("main/season_end").gameObject.SetActive(isInterval);

            // S評価以降の専用表示
            TMP_Text rankSPoint = transform.Find("main/s_ascii").GetComponent<TMP_Text>();

            // S display applies at rank 13 or higher with a gauge above 100: rank 13 with gauge
            // 120 counts as S, while gauge 100 does not.
            bool isBeforeS = (beforeRank >= 13) && (beforeGauge > 100);
            bool isAfterS = (afterRank >= 13) && (afterGauge > 100);

            // Set when the S state differs between before and after, so the gauge loop toggles the
            // point label as the value crosses 100.
            bool pointDispInTheMiddle = false;

            // 前後どちらでもS評価は使われていない
            if ( (!isBeforeS) && (!isAfterS) )
            {
                rankSPoint.gameObject.SetActive(false);
            }
            // 開始時のみS評価
            else if ( (isBeforeS) && (!isAfterS) )
            {
                rankSPoint.gameObject.SetActive(true);
                rankSPoint.text = CGPUtility.ReplaceToWideNumber(beforeGauge, "D");
                // 途中で非表示に戻す
                pointDispInTheMiddle = true;
            }
            // 終了時のみS評価
            else if ( (!isBeforeS) && (isAfterS) )
            {
                rankSPoint.gameObject.SetActive(false);
                // 途中でS評価の表示開始
                pointDispInTheMiddle = true;
            }
            else
            {
                rankSPoint.gameObject.SetActive(true);
                rankSPoint.text = CGPUtility.ReplaceToWideNumber(beforeGauge, "D");
            }

            // キャラ画像変更
            var opCharaDataset = ContentsAssetLoader.LoadCharaImageDataset(charaID, ContentsAssetLoader.CharaSpriteVariation.MiniCap);
            // Each handle is registered before yielding, so it is released on destroy even if the
            // object dies mid-load.
            m_Assets.Add(opCharaDataset);
            yield return opCharaDataset;
            characterImage.SetDataset(opCharaDataset.resource);
            characterImage.faceType = CharacterImage.FaceType.Normal;

            // ランクマークスプライト
            var opBeforeRankSprite = ContentsAssetLoader.LoadMatchingRankIcon(beforeRank);
            m_Assets.Add(opBeforeRankSprite);
            yield return opBeforeRankSprite;

            var opAfterRankSprite = ContentsAssetLoader.LoadMatchingRankIcon(afterRank);
            m_Assets.Add(opAfterRankSprite);
            yield return opAfterRankSprite;

            // まずはランク、ゲージのみ
            gaugeSlider.value = Mathf.Min(1.0f, beforeGauge/100.0f);
            rank1Image.sprite = opBeforeRankSprite.resource;

            mainAnimator.SetTrigger("in");

            // Fixed one-second pause after the in animation starts, before the gauge begins to
            // move.
            yield return new WaitForSeconds(1.0f);
            // ゲージ演出
            const float gaugeSpeed = 100.0f;

            bool isIncrease = (beforeGauge < afterGauge);
            bool isReduce = (beforeGauge > afterGauge);
            // Stays empty when the gauge is unchanged, so no sound plays; StopLabel after the loop
            // is still called with this value.
            string gaugeSfx = "";
            if (isIncrease)
            {
                gaugeSfx = "SFX_SYS_GAUGE3";
            }
            else if (isReduce)
            {
                gaugeSfx = "SFX_SYS_GAUGE4";
            }
            if (!string.IsNullOrEmpty(gaugeSfx))
            {
                UJKAudio.PlaySfx(gaugeSfx);
            }

            int currentGauge = beforeGauge;
            bool bLoop = true;
            while (bLoop)
            {
                // The per-frame step is deltaTime × 100, truncated: 60 fps gives (int)1.67 = 1, 30
                // fps gives 3 and 20 fps gives 5. The gauge therefore moves up to about 100 points
                // per second and at least 1 point per frame.
                int effValue = (int)(Time.deltaTime * gaugeSpeed);
                // 最低１秒で３０フレームだったら　１／３０＝0.033333　秒毎の計算になる。１フレームで進める値「ｘ」を求めるには　0.033333*ｘ = 1 
                // ゆえに、1／0.033333=30でｘ＝30、となる
                // １／６０フレームだったら1／0.0167＝60でｘ＝60，
                // よって、１秒かかるとすると、ｘ＝１／Time.deltaTime で１秒あたりの変動値が算出される。

                if (effValue < 1)
                {
                    effValue = 1;
                }

                if (isIncrease)
                {
                    // Min and Max stop the step exactly at afterGauge instead of overshooting, and
                    // that equality is what ends the loop.
                    currentGauge = Mathf.Min(afterGauge, currentGauge + effValue);
                }
                else if (isReduce)
                {
                    currentGauge = Mathf.Max(afterGauge, currentGauge - effValue);
                }
                else
                {
                    // With no gauge change, the loop still makes one pass to draw the final value.
                    bLoop = false;
                }

                float rate = Mathf.Clamp(currentGauge / 100.0f, 0.0f, 1.0f);

                if (afterGauge == currentGauge)
                {
                    bLoop = false;
                }

                gaugeSlider.value = rate;

                if (pointDispInTheMiddle)
                {
                    // Only when the S state changes mid-animation is the label shown or hidden,
                    // tracking whether the animated gauge is above 100.
                    rankSPoint.gameObject.SetActive(currentGauge > 100);
                }
                if (rankSPoint.gameObject.activeSelf)
                {
                    rankSPoint.text = CGPUtility.ReplaceToWideNumber(currentGauge, "D");
                }

                // One gauge step per frame.
                yield return null;
            }
            UJKAudio.StopLabel(gaugeSfx);

            // ランク増減演出
            if (beforeRank < afterRank)
            {
                // アップ
                characterImage.faceType = CharacterImage.FaceType.NormalBlink;
                // rank2Image and the rank animator are touched only when the rank changed; equal
                // ranks get no rank effect or sound.
                rank2Image.sprite = opAfterRankSprite.resource;
                rankAnimator.SetTrigger("up");

                UJKAudio.PlaySfx("SFX_SYS_RANK1");
                UJKAudio.PlayVox("VOX_SYS_W_RANK1");
            }
            else if (afterRank < beforeRank)
            {
                // ランクダウン
                characterImage.faceType = CharacterImage.FaceType.NormalDamage;
                rank2Image.sprite = opAfterRankSprite.resource;
                rankAnimator.SetTrigger("down");

                UJKAudio.PlaySfx("SFX_SYS_RANK2");
            }

            // 最後に残る
            float startTime = Time.time;
            // Input is polled every frame against Time.time, which is scaled time, so the wait
            // follows timeScale.
            while (Time.time - startTime < this.m_waitDuration)
            {
                // 決定ボタンで終了
                if (UJKIO.IsDecideTrigger())
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    break;
                }

                // スキップに入れておいた命令
                if (m_skipTrigger && m_skipTrigger.IsTriggered)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");
                    break;
                }

                yield return null;
            }

            // 演出終了してアウトアニメ
            mainAnimator.SetTrigger("out");

            // Clearing the handle lets Open start a new run; the out animation is triggered but
            // not waited for.
            m_mainCoroutine = null;
        }

        private void OnDestroy()
        {
            foreach (var item in m_Assets)
            {
                // Releases every handle loaded by any run of the sequence.
                item.Release();
            }
            m_Assets.Clear();
        }
    }
}
