/*
 * Holds one cell of the bingo sheet: a plain number, an effect number drawn over it, and a
 * background animator.
 */
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    // ビンゴシート上の数字単体に対してのクラス
    public class BingoSheetNumberUI : MonoBehaviour
    {
        [SerializeField]
        [Header("色なしの数字")]
        private SimpleNumberSprite baseNumber;
        [Header("演出用の数字")]
        [SerializeField]
        private SimpleNumberSprite openNumber;
        [SerializeField]
        private Animator openNumberAnimator;
        [Header("背景")]
        [SerializeField]
        private Animator backgroundAnimator;


        private void Awake()
        {
        }

        /// <summary>
        /// Both sprites get the same number so the effect layer lines up with the plain one when it
        /// animates in.
        /// </summary>
        public void SetNumber(int number, bool isOpened)
        {
            baseNumber.SetNumber(number);
            openNumber.SetNumber(number);
            // A cell opened on an earlier play fires the background in and out in the same call,
            // so only the number highlight stays visible.
            if (isOpened)
            {
                openNumberAnimator.SetTrigger("in");
                backgroundAnimator.SetTrigger("in");
                backgroundAnimator.SetTrigger("out");
            }
        }

        /// <summary>
        /// Unlike SetNumber, the background gets only its in trigger here, so the highlight is left
        /// on.
        /// </summary>
        public void PlayOpenNumber()
        {
            // 番号演出をする
            openNumberAnimator.SetTrigger("in");
            // 背景ハイライトをする
            backgroundAnimator.SetTrigger("in");
        }
    }
}
