/*
 * Base for the round scenes. It holds their shared animator, timer and activated objects, plus the
 * skip check.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    abstract class TsubakiEventScene : MonoBehaviour, IEventPressSkip
    {
        [SerializeField] private ButtonTrigger TouchTrigger;

        public string Reward { get; set; } = "";

        [SerializeField] public int waitTime = 10;
        [SerializeField] public Animator sceneAnim;
        [SerializeField] public string animTrigger;
        [SerializeField] public EventTimer timer;
        [SerializeField] public GameObject[] ActiveObjects;

        private bool IsSkipRequest;

        public abstract IEnumerator Init(ItemIconPool icon, List<string> rewards, string period, float start);
        public abstract IEnumerator PlayRunAnim(float start = 0f, float end = 1.0f);
        public ItemIconPool IconPool { get; set; }

        // スキップ要求を受けているかどうか
        public bool IsSkipRequested
        {
            // A skip counts when the decide input fires, the touch trigger fires, or the flag is
            // set. Setting the property writes only the flag. TouchTrigger is read without a null
            // check, so it must be assigned.
            get => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest;
            set => IsSkipRequest = value;
        }
    }
}
