/*
 * Shows a tutorial goal caption with an optional icon and animates it in or out. Display with
 * ANIME_IN stores the text and hands off to coRenewText. That coroutine picks the icon sprite for
 * the mark, waits one frame, forces the layout group to recompute, and only then fires the "in"
 * trigger. IsRunning is true from the call until that coroutine ends, about one frame later. HIDE
 * clears the text and fires "out".
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoGoal : MonoBehaviour
    {
        /// <summary>
        /// Chooses which sprite coRenewText puts on goalImage; None deactivates the image.
        /// </summary>
        public enum TargetMark
        {
            None,
            KeyPower,
            ChargePoint,
            SkillButton,
            Stick,
            Goal,
            Dash,
            SkillGauge,
            Item,
            TeamScoreMax,
        }

        public bool IsRunning { get; protected set; }

        public enum Animation
        {
            ANIME_IN,
            HIDE
        }

        [SerializeField] private Animator animator = default;
        [SerializeField] private TextMeshProUGUI m_text = default;

        [SerializeField] private Image keyPowerImage;       // 精気の生成場所
        [SerializeField] private Image chargePointImage;    // 精気のチャージ場所
        [SerializeField] private Image skillButtonImage;    // おまじないのボタン
        [SerializeField] private Image stickImage;          // 操作スティック
        /// <summary>
        /// The only image coRenewText writes to, so every mark's sprite is shown here.
        /// </summary>
        [SerializeField] private Image goalImage = default; // ゴールエリア

        // スプライト群
        [SerializeField] private Sprite keyPowerSprite = default;
        [SerializeField] private Sprite chargePointSprite = default;
        [SerializeField] private Sprite skillButtonSprite = default;
        [SerializeField] private Sprite stickSprite = default;
        [SerializeField] private Sprite goalSprite = default;
        [SerializeField] private Sprite dashSprite = default;
        [SerializeField] private Sprite skillGaugeSprite = default;
        [SerializeField] private Sprite itemSprite = default;
        [SerializeField] private Sprite teamScoreSprite = default;


        /// <summary>
        /// Rebuilt by hand in coRenewText after the new text and icon are set.
        /// </summary>
        [SerializeField] private LayoutGroup layoutGroup = default;
        
        /// <summary>
        /// ANIME_IN with a null text does nothing, so the panel keeps its current text and state;
        /// mark only matters for ANIME_IN.
        /// </summary>
        public void Display(Animation animation, string text = null, TargetMark mark = TargetMark.None)
        {
            switch (animation)
            {
                case Animation.ANIME_IN:
                    if (text != null)
                    {
                        IsRunning = true;
                        text.Replace("\\n", "'\n'");
                        m_text.text = text;
                        // The "in" trigger is fired by the coroutine rather than here, so the
                        // panel animates in only after one frame of layout.
                        StartCoroutine(coRenewText(mark));
                    }
                    break;
                case Animation.HIDE:
                    m_text.text = string.Empty;
                    // Resetting "in" drops an "in" trigger the Animator has not yet consumed, so
                    // it cannot bring the panel straight back after "out".
                    animator.ResetTrigger("in");
                    animator.SetTrigger("out");
                    break;
            }
        }

        private IEnumerator coRenewText(TargetMark mark = TargetMark.None)
        {
            // The image object is active for every mark except None. Alpha is set back to opaque
            // because the None and default branch leaves it at 0.
            goalImage.gameObject.SetActive(mark != TargetMark.None);
            goalImage.color = goalImage.color.SetAlpha(1f);
            
            switch (mark)
            {
                case TargetMark.KeyPower:
                    goalImage.sprite = keyPowerSprite;
                    break;
                case TargetMark.ChargePoint:
                    goalImage.sprite = chargePointSprite;
                    break;
                case TargetMark.SkillButton:
                    goalImage.sprite = skillButtonSprite;
                    break;
                case TargetMark.Stick:
                    goalImage.sprite = stickSprite;
                    break;
                case TargetMark.Goal:
                    goalImage.sprite = goalSprite;
                    break;
                case TargetMark.Dash:
                    goalImage.sprite = dashSprite;
                    break;
                case TargetMark.SkillGauge:
                    goalImage.sprite = skillGaugeSprite;
                    break;
                case TargetMark.Item:
                    goalImage.sprite = itemSprite;
                    break;
                case TargetMark.TeamScoreMax:
                    goalImage.sprite = teamScoreSprite;
                    break;
                case TargetMark.None:
                default:
                    // An undefined mark value also lands here. Example: (TargetMark)99 passes the
                    // != None check, so the image stays active but fully transparent.
                    goalImage.color = goalImage.color.SetAlpha(0f);
                    break;
            };
            // Waiting one frame lets the UI register the new text and sprite before the layout
            // group measures them. The two calculate calls come before the two set calls because
            // the set pass uses the sizes they compute.
            yield return null;
            layoutGroup.CalculateLayoutInputHorizontal();
            layoutGroup.CalculateLayoutInputVertical();
            layoutGroup.SetLayoutHorizontal();
            layoutGroup.SetLayoutVertical();
            
            // Clears an "out" left pending by HIDE, so the panel ends in the shown state.
            animator.ResetTrigger("out");
            animator.SetTrigger("in");

            IsRunning = false;
        }
    }
}
