/*
 * Keypad that maps plate presses to digits through a pattern that can be shuffled, collecting up
 * to four digits. Presses and Delete do nothing while IsSetEnable is false.
 */
using System.Text;
using UnityEngine;

namespace ChaseGame.Entry.NumberPad
{
    public class NumberPad : MonoBehaviour
    {
        public const int DigitCount = 4;

        readonly StringBuilder m_Input = new StringBuilder();

        /// <summary>
        /// Plate index to digit; in this starting order plate n enters digit n.
        /// </summary>
        public int[] Pattern { get; private set; } = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public bool IsSetEnable { get; set; } = true;
        public int GetDigitInputted => m_Input.Length;
        public bool IsComplete => m_Input.Length >= DigitCount;

        public void SetPlateRandomPattern(int[] pattern)
        {
            // Fisher–Yates shuffle on a copy, leaving the caller's array untouched. Random.Range
            // excludes its int maximum, so j runs from 0 to i. Example: {0..9} might become
            // {3,7,0,...}, and plate 0 would then enter 3.
            var shuffled = (int[])pattern.Clone();
            for (int i = shuffled.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (shuffled[i], shuffled[j]) = (shuffled[j], shuffled[i]);
            }
            Pattern = shuffled;
        }

        public void PressPlate(int plateIndex)
        {
            // Presses after the fourth digit, or with an index outside the pattern, are ignored.
            if (IsSetEnable && !IsComplete && plateIndex >= 0 && plateIndex < Pattern.Length)
            {
                m_Input.Append(Pattern[plateIndex]);
            }
        }

        public void Delete()
        {
            if (IsSetEnable && m_Input.Length > 0)
            {
                // Shortening the builder drops the last digit entered.
                m_Input.Length--;
            }
        }

        public string GetInputString() => m_Input.ToString();

        public void ResetInput() => m_Input.Clear();
    }
}
