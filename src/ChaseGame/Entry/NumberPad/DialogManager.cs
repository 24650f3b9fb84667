/*
 * Tracks number-pad dialog state as an int: -1 means hidden, and any other value set by Init or
 * SetInputState marks it shown.
 */
using UnityEngine;

namespace ChaseGame.Entry.NumberPad
{
    public class DialogManager : MonoBehaviour
    {
        public const int DontShow = -1;

        public int inputState { get; private set; } = DontShow;
        public bool isShown => inputState != DontShow;

        public void Init() => inputState = 0;

        /// <summary>
        /// Passing DontShow hides the dialog again.
        /// </summary>
        public void SetInputState(int digits) => inputState = digits;
    }
}
