/*
 * Runs a roulette gauge that fills by a randomly chosen per-frame step until it reaches 1.0 or
 * StopGauge is called. The fill is shown through the animator's "rate" float. The GaugeBAD,
 * GaugeGOOD and GaugeGREAT methods set Value to 3, 4 or 5, and MakeUI reads that value to choose
 * its judge view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
    public class GaugeUI : MonoBehaviour
    {
        [SerializeField]
        Animator RouletteAnim;
        [SerializeField]
        List<float> Speeds;

        const float MIN_ROULETTE = 0.0f;
        const float MAX_ROULETTE = 1.0f;

        /// <summary>
        /// StartGauge does not reset this, so the fill carries over from one call to the next.
        /// </summary>
        float roulette;
        public int Value { get; set; } = 3;
        public bool IsActive { get; set; }

        public IEnumerator StartGauge()
        {
            // The step is added once per frame. A step of 0.02 reaches 1.0 after 50 frames.
            float speed = Speeds[Random.Range(0, Speeds.Count)];

            IsActive = true;
            RouletteAnim.SetTrigger("in");
            RouletteAnim.SetFloat("rate", roulette);
            // The loop ends either when StopGauge clears IsActive or when the fill reaches the
            // clamped maximum.
            while (IsActive && roulette < MAX_ROULETTE)
            {
                roulette += speed;
                if (roulette > MAX_ROULETTE)
                {
                    roulette = MAX_ROULETTE;
                }
                RouletteAnim.SetFloat("rate", roulette);
                yield return null;
            }
            RouletteAnim.SetFloat("rate", roulette);
            IsActive = false;
            Debug.Log("GAUGE FINISH : " + roulette);
        }

        public void StopGauge()
        {
            IsActive = false;
            Debug.Log("GAUGE STOP : " + roulette);
        }

        public void GaugeBAD()
        {
            Value = 3;
            Debug.Log("GAUGE INTO BAD");
        }

        public void GaugeGOOD()
        {

            Value = 4;
            Debug.Log("GAUGE INTO GOOD");
        }

        public void GaugeGREAT()
        {

            Value = 5;
            Debug.Log("GAUGE INTO GREAT");
        }

    }
}
