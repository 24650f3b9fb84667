/*
 * Shows a bingo sheet whose nine numbers are shuffled from the card number, plays the draw
 * animations, and reports which lines are complete. Setup must run first, since it fills
 * NumberList and OpenedNumbers, which CheckBingo reads. CoPlayOpenAnimation runs three steps in
 * order: the sheet animation, then the ball animation for the drawn numbers, then the UI marks
 * those numbers open. CheckBingo treats NumberList as a square grid stored row by row and returns
 * one BingoType for each full column, row and diagonal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    public class BingoAction : MonoBehaviour
    {
        [SerializeField]
        EventTimer Timer;

        [SerializeField]
        BingoSheetUI bingoSheetUI;

        [SerializeField]
        BingoBallUI bingoBallUI;

        [SerializeField]
        Animator bingoAnimator;

        /// <summary>
        /// Sheet numbers in grid order, row by row; Setup always fills it with 1 to 9 once each.
        /// </summary>
        List<int> NumberList;
        /// <summary>
        /// Kept as the same list instance passed to Setup, so CheckBingo sees whatever that list
        /// holds when it runs.
        /// </summary>
        List<int> OpenedNumbers;

        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }


        internal void Setup(int cardNumber, List<int> openedNumbers)
        {
            // The global Random state is saved here and restored at the end, so seeding with the
            // card number does not change the random sequence other code sees.
            var oldState = UnityEngine.Random.state;

            UnityEngine.Random.InitState(cardNumber);
            // Ordering by a random key with a fixed seed shuffles 1..9, and the same card number
            // always gives the same layout.
            var numberList = Enumerable.Range(1, 9).OrderBy((x) => UnityEngine.Random.Range(0.0f, 1.0f)).ToList();

            bingoSheetUI.Prepare(numberList, cardNumber, openedNumbers);
            NumberList = numberList;
            OpenedNumbers = openedNumbers;

            UnityEngine.Random.state = oldState;
        }
        internal IEnumerator CoPlayOpenAnimation(List<int> drawNumbers)
        {
            yield return CoOpenSheet(drawNumbers);
            yield return bingoBallUI.Play(drawNumbers);
            bingoSheetUI.OpenNumber(drawNumbers);
        }

        IEnumerator CoOpenSheet(List<int> drawNumbers)
        {
            // The trigger name carries the count of drawn numbers, so two numbers fire "in2".
            bingoAnimator.SetTrigger($"in{drawNumbers.Count}");

            yield return null;
        }

        internal IEnumerator CoPlayBingoAnimation(List<BingoType> types)
        {
            // A null or empty list ends at once, with no highlight and no wait.
            if (types == null || types.Count <= 0)
                yield break;

            bingoSheetUI.PlayBingo(types);
            // The bingo highlight stays on for 1.8 seconds before StopBingo.
            yield return new WaitForSeconds(1.8f);
            bingoSheetUI.StopBingo();
        }

        /// <summary>
        /// Index j*size+i walks down column i. For size 3 and i = 1 it checks indices 1, 4 and 7,
        /// so a full column i adds LINE_0 + i.
        /// </summary>
        public List<BingoType> CheckBingo(int bingoSheetOneSideSize)
        {
            List<BingoType> bingoTypes = new List<BingoType>();

            for (int i = 0; i < bingoSheetOneSideSize; i++)
            {
                var lineBingo = true;

                for (int j = 0; j < bingoSheetOneSideSize; j++)
                {
                    if (!OpenedNumbers.Contains(NumberList[j * bingoSheetOneSideSize + i]))
                    {
                        lineBingo = false;
                    }
                }

                if (lineBingo)
                {
                    bingoTypes.Add((BingoType)(BingoType.LINE_0 + i));
                }
            }

            // Index i*size+j walks across row i, so a full row adds ROW_0 + i.
            for (int i = 0; i < bingoSheetOneSideSize; i++)
            {
                var BingoLine = true;

                for (int j = 0; j < bingoSheetOneSideSize; j++)
                {
                    if (!OpenedNumbers.Contains(NumberList[i * bingoSheetOneSideSize + j]))
                    {
                        BingoLine = false;
                    }
                }

                if (BingoLine)
                {
                    bingoTypes.Add((BingoType)(BingoType.ROW_0 + i));
                }
            }

            // The backslash diagonal uses indices 0, 4 and 8 for size 3.
            var backslashCheck = true;
            for (int i = 0; i < bingoSheetOneSideSize; i++)
            {
                if (!OpenedNumbers.Contains(NumberList[i * bingoSheetOneSideSize + i]))
                {
                    backslashCheck = false;
                }
            }

            if (backslashCheck)
            {
                bingoTypes.Add(BingoType.BACKSLASH);
            }


            // The slash diagonal uses i*size+(size-i-1), which gives indices 2, 4 and 6 for size
            // 3.
            var slashCheck = true;
            for (int i = 0; i < bingoSheetOneSideSize; i++)
            {
                if (!OpenedNumbers.Contains(NumberList[i * bingoSheetOneSideSize + (bingoSheetOneSideSize - i - 1)]))
                {
                    slashCheck = false;
                }
            }

            if (slashCheck)
            {
                bingoTypes.Add(BingoType.SLASH);
            }

            return bingoTypes;
        }
    }
}
