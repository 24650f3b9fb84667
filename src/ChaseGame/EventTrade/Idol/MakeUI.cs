/*
 * Runs the make step of the idol event: a countdown, a gauge roulette, and then a judge view
 * chosen by the gauge result. StartRoulette is a coroutine that plays these stages in order and
 * invokes the callback at the end. StopRoulette lets a caller halt the gauge early. Open writes
 * the reward labels and plays the in animation and sound. Close plays the out animation, and
 * IsCloseFinish turns true only when OutEffectFinish is called.
 */
using ChaseGame.EventKakigori;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
    public class MakeUI : MonoBehaviour
    {
        [SerializeField]
        Animator MakeAnim;
        [SerializeField]
        Animator RouletteCharaAnim;

        [SerializeField]
        Animator ButtonPressInfoAnim;
        [SerializeField]
        CountDownUI CountDown;
        [SerializeField]
        GaugeUI Gauge;
        [SerializeField]
        List<JudgeUI> Judges;

        [SerializeField]
        List<TextMeshProUGUI> RewardCounts;

        public void Open()
        {
            // The labels 5, 4 and 3 match Judges 0, 1 and 2 and the gauge values GREAT, GOOD and
            // BAD. They are converted to full-width digits.
            RewardCounts[0].text = TextMeshProUtility.ConvertFullWidthChar(5.ToString());
            RewardCounts[1].text = TextMeshProUtility.ConvertFullWidthChar(4.ToString());
            RewardCounts[2].text = TextMeshProUtility.ConvertFullWidthChar(3.ToString());

            MakeAnim.SetTrigger("in");
            CallOpenSE();
        }

        public void Close()
        {
            MakeAnim.SetTrigger("out");
            CallCloseSE();
        }

        public bool IsCloseFinish { get; private set; } = false;

        public void OutEffectFinish() => IsCloseFinish = true;
        public void Finish() => gameObject.SetActive(false);

        public IEnumerator StartRoulette(Action callback)
        {
            CountDown.StartCount();
            yield return new WaitUntil(() => CountDown.IsCountUp);

            CountDown.Finish();
            RouletteCharaAnim.SetTrigger("in");

            yield return Gauge.StartGauge();

            RouletteCharaAnim.SetTrigger("out");

            // The gauge Value picks the judge: 5 picks Judges[0], 4 picks Judges[1] and 3 picks
            // Judges[2].
            JudgeUI judge = Gauge.Value switch
            {
                5 => Judges[0],
                4 => Judges[1],
                3 => Judges[2],
                _ => null
            };

            // Any other value skips the judge view but still reaches the callback.
            if (judge != null)
            {
                judge.StartJudgeView();

                yield return new WaitUntil(() => judge.IsViewFinish);

                judge.Finish();
            }

            ButtonPressInfoAnim.SetTrigger("out");
            callback();
        }

        public void StopRoulette()
        {
            // Stops the gauge only while it is running, so a late call leaves the finished result
            // untouched.
            if (Gauge.IsActive)
            {
                Gauge.StopGauge();
            }
        }

        private void CallOpenSE()
        {
            OBLAZAAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }

        private void CallCloseSE()
        {
            OBLAZAAudio.PlaySfx("SFX_EVT_TSUBAKI5");
        }
    }
}
