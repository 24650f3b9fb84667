/*
 * Defines a ScriptableObject asset holding a list of named dialog entries. Each entry has a
 * display delay, an ordered list of speaker lines with waits between lines and between characters,
 * and flags for the next button and for timer handling.
 */
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.Tutorial;

namespace ChaseGame.System
{
    public class TutorialTalk : ScriptableObject
    {
        public const int c_errorIndex = -1;

        public List<DialogData> data;
    }

    [global::System.Serializable]
    public class DialogData
    {
        public string name;
        public float DisplayDelay;
        public List<Dialog> pattern;
        public bool canPushNextButton;
        public bool isTimerManage;

        /// <summary>
        /// A new entry starts unnamed with no lines and no delay, with the next button off and
        /// timer handling on.
        /// </summary>
        public DialogData()
        {
            name = string.Empty;
            pattern = new List<Dialog>();
            DisplayDelay = 0;
            canPushNextButton = false;
            isTimerManage = true;
        }
    }

    [global::System.Serializable]
    public class Dialog
    {
        public TutorialTalkDialog.Speaker speaker;
        [Multiline(4)]
        public string Sentence;
        public float waitNextSentence;
        public float waitNextChar;
        public int fontSize;
        public TutorialInfoGoal.TargetMark mark;

        public Dialog()
        {
            speaker = TutorialTalkDialog.Speaker.DESIRAN_BLACK;
            Sentence = string.Empty;
            waitNextSentence = 3.0f;
            // The font size starts at c_errorIndex, -1, rather than a real size; waitNextChar
            // keeps its default of 0.
            fontSize = TutorialTalk.c_errorIndex;
        }
    }
}
