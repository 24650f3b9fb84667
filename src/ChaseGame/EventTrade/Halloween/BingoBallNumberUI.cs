/*
 * Shows one drawn bingo-ball result by giving each configured slot a number sprite and firing its
 * cover and effect animations. Play writes the numbers, then starts CoOpenBall, which keeps
 * IsPlaying true for a fixed five seconds so callers can poll it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    [Serializable]
    public class NumberUISet
    {
        public Animator coverAnimator;
        public Animator effectAnimator;
        public SimpleNumberSprite sprite;
    }

    // ビンゴボールの単体に対してのクラス
    public class BingoBallNumberUI : MonoBehaviour
    {
        [SerializeField]
        private List<NumberUISet> simpleNumberSprites;
        public bool IsPlaying { get; private set; }

        public void Play(List<int> openNumber)
        {
            IsPlaying = true;
            // Numbers beyond the slot count are ignored, and slots beyond the number count keep
            // their old sprite.
            for (int i = 0; i < openNumber.Count && i < simpleNumberSprites.Count; i++)
                simpleNumberSprites[i].sprite.SetNumber(openNumber[i]);
            StartCoroutine(CoOpenBall());
        }

        private IEnumerator CoOpenBall()
        {
            // Every configured slot is animated, including any that got no new number in Play.
            foreach (var obj in simpleNumberSprites)
            {
                obj.coverAnimator.SetTrigger("out");
                obj.effectAnimator.SetTrigger("in");
            }

            yield return new WaitForSeconds(5f);
            IsPlaying = false;
        }
    }
}
