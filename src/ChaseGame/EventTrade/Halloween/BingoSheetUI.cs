/*
 * Drives the bingo sheet. Prepare lays out the numbers in the given order, one per cell, and marks
 * numbers that are already opened. OpenNumber then plays the open effect on cells holding newly
 * drawn numbers. PlayBingo fires one line animation per completed bingo type, and StopBingo resets
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    public class BingoSheetUI : MonoBehaviour
    {
        [SerializeField]
        private Animator bingoAnimator;
        [SerializeField]
        private List<BingoSheetNumberUI> numberUIList;

        /// <summary>
        /// Set by Prepare; cell i shows order[i], and OpenNumber uses it to find a number's cell,
        /// so Prepare must run first.
        /// </summary>
        private List<int> order;


        private void Awake()
        {
        }
        public void Prepare(List<int> numberOrder, int cardNumber, List<int> openedNumbers)
        {
            order = numberOrder;
            // ランダム情報を一旦退避
            var rand = UnityEngine.Random.state;
            UnityEngine.Random.InitState(cardNumber);
            // Stops at the shorter of the cell list and the order list, so extra cells keep
            // whatever they showed before.
            for (int i = 0; i < numberUIList.Count && i < order.Count; i++)
                numberUIList[i].SetNumber(order[i], openedNumbers.Contains(order[i]));
            UnityEngine.Random.state = rand;  // ランダム情報を復元
        }

        public void OpenNumber(List<int> openNumbers)
        {
            // Only cells whose number appears in openNumbers play the effect, e.g. order [4,7,1]
            // and openNumbers [1] animates only the third cell.
            for (int i = 0; i < numberUIList.Count && i < order.Count; i++)
                if (openNumbers.Contains(order[i]))
                    numberUIList[i].PlayOpenNumber();
        }

        public void PlayBingo(List<BingoType> types)
        {
            foreach (var type in types)
            {
                var st = string.Empty;
                // Maps each line type to an animator trigger name; a type with no case leaves st
                // empty and fires nothing.
                switch (type)
                {
                    case BingoType.VERTICAL_1:
                        st = "v1";
                        break;
                    case BingoType.VERTICAL_2:
                        st = "v2";
                        break;
                    case BingoType.VERTICAL_3:
                        st = "v3";
                        break;
                    case BingoType.HORIZONTAL_1:
                        st = "h1";
                        break;
                    case BingoType.HORIZONTAL_2:
                        st = "h2";
                        break;
                    case BingoType.HORIZONTAL_3:
                        st = "h3";
                        break;
                    case BingoType.BACKSLASH:
                        st = "s1";
                        break;
                    case BingoType.SLASH:
                        st = "s2";
                        break;
                }

                if (st != string.Empty)
                    bingoAnimator.SetTrigger(st);
            }
        }

        public void StopBingo()
        {
            bingoAnimator.SetTrigger("reset");
        }
    }
}
