/*
 * Switches an animated circle text to match the current shop menu by firing an Animator trigger
 * chosen per menu mode. The mode-to-trigger pairs come from the serialized circleTexts list. The
 * previous mode's trigger is reset before the new one is set, so only the new one stays pending.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    public class ShopCircleText : MonoBehaviour
    {
        
        [global::System.Serializable]
        private struct CircleText
        {
            public ShopConstants.SelectMenu mode;
            public string triggerName;

            CircleText(ShopConstants.SelectMenu mode, Animator animator)
            {
                this.mode = mode;
                this.triggerName = "";
            }
        }
        
        [SerializeField] private Animator textAnimator;
        [SerializeField] private List<CircleText> circleTexts;
        private ShopConstants.SelectMenu currentMode = ShopConstants.SelectMenu.DRESS;
        // Start is called before the first frame update
        void Start()
        {
            setCircleTrigger(ShopConstants.SelectMenu.DRESS);
        }

        public void setCircleTrigger(ShopConstants.SelectMenu selectMode)
        {
            if (currentMode == selectMode)
            {
                return;
            }
            
            // List.Find returns a default struct when nothing matches, and its mode is NONE (0),
            // so an unregistered mode is caught here; an entry registered as NONE is rejected the
            // same way.
            CircleText setText = circleTexts.Find(n => n.mode == selectMode);
            if (setText.mode == ShopConstants.SelectMenu.NONE)
            {
                Debug.Log("指定されたMODEが登録されていません");
                return;
            }
            
            CircleText currentText = circleTexts.Find(n => n.mode == currentMode);
            textAnimator?.ResetTrigger(currentText.triggerName);
            
            textAnimator?.SetTrigger(setText.triggerName);
            // The mode is recorded only after a successful switch, so calling again with the same
            // mode does nothing.
            currentMode = selectMode;
        }
    }
}
