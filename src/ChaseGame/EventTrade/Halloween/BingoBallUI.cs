/*
 * Picks the ball display that matches how many numbers were drawn and plays it. The returned
 * coroutine ends only when that display clears IsPlaying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    // ビンゴボールの個数に合わせて表示を切り替えるモノ
    public class BingoBallUI : MonoBehaviour
    {
        [SerializeField]
        private BingoBallNumberUI bingoBallCount1UI;
        [SerializeField]
        private BingoBallNumberUI bingoBallCount2UI;
        [SerializeField]
        private BingoBallNumberUI bingoBallCount3UI;

        public IEnumerator Play(List<int> displayNumbers)
        {
            var ui = bingoBallCount1UI;

            // Only counts 1 to 3 have a display, so a list of 0 numbers or more than 3 throws
            // instead of playing anything.
            switch (displayNumbers.Count)
            {
                case 1:
                    ui = bingoBallCount1UI;
                    break;
                case 2:
                    ui = bingoBallCount2UI;
                    break;
                case 3:
                    ui = bingoBallCount3UI;
                    break;
                default:
                    throw new Exception("出てきたボールの数が規定個数超えています");
            }

            ui.Play(displayNumbers);

            // Polled every frame, so the coroutine ends after the five-second wait in
            // BingoBallNumberUI.CoOpenBall.
            yield return new WaitUntil(() => { return !ui.IsPlaying; });
        }
    }
}
