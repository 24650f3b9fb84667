/*
 * Plays scripted tutorial conversations between two speakers, each with its own dialog box and
 * Animator. SetText stops any run in progress and starts StartChangeCapition. For each sentence,
 * that coroutine updates the hint icon, swaps the visible speaker, and types the sentence in
 * ChangeCaption. It then waits in CoWaitNextSentence for a timeout or key press. During typing,
 * CoInput can set the shared IsWaitState flag so the rest appears at once, and a next-button event
 * counts as a press through isPushNextButton.
 */
using System;
using System.Collections;
using System.Linq;
using ChaseGame.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Tutorial
{
    public class TutorialTalkDialog : MonoBehaviour, IDisposable
    {

        /// <summary>
        /// Source of the DialogData looked up by name in StartChangeCapition.
        /// </summary>
        [SerializeField] private TutorialTalk m_tutorialTalkList = default;
        [SerializeField] private Animator siroAnimator = default;
        [SerializeField] private Animator kuroAnimator = default;
        /// <summary>
        /// Font size used when a sentence's fontSize is below 1.
        /// </summary>
        [SerializeField] private int m_defaultFontSize = default;

        public enum Speaker
        {
            DESIRAN_WHITE,
            DESIRAN_BLACK,
            NONE,
        }

        public enum Animation
        {
            ANIME_IN,     // 発言者のテレビのみ関数の呼び出し中表示させる
            ANIME_NEXT,
            ANINE_OUT,    // 発言者のテレビのみを隠す
        }

        /// <summary>
        /// Animator of the speaker last chosen in Display; DisplayNextState works on it.
        /// </summary>
        private Animator m_currentAnimator;

        [SerializeField] private TMPro.TextMeshProUGUI m_siroDialog = default;
        [SerializeField] private TMPro.TextMeshProUGUI m_kuroDialog = default;

        [SerializeField] private Transform       hintRootTrans;      // 精気の説明をするonjectの脚部
        [SerializeField] private Image keyPowerImage;        // 精気の生成場所
        [SerializeField] private Image chargePointImage;     // 精気のチャージ場所
        [SerializeField] private Image skillButtonImage;     // おまじないのボタン
        [SerializeField] private Image stickImage;           // 操作スティック
        /// <summary>
        /// The only image coRenewMark writes to.
        /// </summary>
        [SerializeField] private Image goalImage = default;  // ゴールエリア
        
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
        

        [SerializeField] private LayoutGroup layoutGroup = default;

        /// <summary> 会話が終わったらtrueを返す </summary>
        public bool IsFinish { get; protected set; } = true;

        /// <summary>
        /// Handles to every coroutine a run may start, so SetText can stop them all; each handle
        /// goes back to null when its coroutine ends normally.
        /// </summary>
        private Coroutine m_coroutine = null;
        private Coroutine m_changeCaptionCoroutine = null;
        private Coroutine m_waitCoroutine = null;
        private Coroutine m_waitAnimationCoroutine = null;
        private Coroutine m_waitInputCoroutine = null;
        private TextMeshProUGUI m_currentDialog;
        private string m_currentTextName;

        // 現在会話しているキャラクター
        private Speaker m_currentSpeaker = Speaker.NONE;

        private const float WaitTime = 3.0f;
        private const int defaultValue = -1;

        /// <summary>
        /// Dispose must only follow this call, because Dispose uses commonEvent without a null
        /// check.
        /// </summary>
        public void SetButtonEvent(TutorialCommonEvent cmnEvent)
        {
            commonEvent = cmnEvent;
            commonEvent.OnNextDialog += onPushNextButton;
        }

        public void Dispose()
        {
            commonEvent.OnNextDialog -= onPushNextButton;
            commonEvent = null;
        }

        private TutorialCommonEvent commonEvent = null;
        /// <summary>
        /// Set by the next-button event and cleared when CoInput or CoWaitNextSentence acts on it;
        /// a press neither can act on stays pending.
        /// </summary>
        private bool isPushNextButton = false;

        private void onPushNextButton()
        {
            isPushNextButton = true;
        }

        /// <summary>
        /// For either speaker, the other speaker's box is sent out first and its next icon turned
        /// off. NONE, or any other value, ends the coroutine before touching an Animator. Only
        /// ANIME_IN records the speaker as current.
        /// </summary>
        public IEnumerator Display(Speaker speaker, Animation animation)
        {
            switch (speaker)
            {
                case Speaker.DESIRAN_WHITE:
                    kuroAnimator?.SetBool("nextIcon", false);
                    kuroAnimator.ResetTrigger("in");
                    kuroAnimator.SetTrigger("out");
                    m_currentAnimator = siroAnimator;
                    break;
                case Speaker.DESIRAN_BLACK:
                    siroAnimator?.SetBool("nextIcon", false);
                    siroAnimator.ResetTrigger("in");
                    siroAnimator.SetTrigger("out");
                    m_currentAnimator = kuroAnimator;
                    break;
                default:
                    yield break;
            }

            switch (animation)
            {
                case Animation.ANIME_IN:
                    m_currentSpeaker = speaker;
                    m_currentAnimator.ResetTrigger("out");
                    m_currentAnimator.SetTrigger("in");
                    break;
                case Animation.ANIME_NEXT:
                    m_currentAnimator.SetTrigger("next");
                    break;
                case Animation.ANINE_OUT:
                    m_currentAnimator.ResetTrigger("in");
                    m_currentAnimator.SetTrigger("out");
                    break;
            }

            // Yields one frame, so a caller waiting on this coroutine resumes a frame later; the
            // handle is cleared only on this normal end.
            yield return null;
            m_waitAnimationCoroutine = null;
        }

        /// <summary>
        /// Does nothing until Display has chosen an Animator.
        /// </summary>
        public void DisplayNextState(bool isDisplay)
        {
            m_currentAnimator?.SetBool("nextIcon", isDisplay);
        }

        /// <summary>
        /// While true, ChangeCaption skips its per-character waits, so the rest of the sentence
        /// appears in the same frame. ChangeCaption clears it at the start and sets it at the end.
        /// </summary>
        private bool IsWaitState { get; set; }

        /// <summary>
        /// Stops every coroutine of the previous run, so a call mid-sentence cuts that sentence
        /// off. Anything that run would have done at its end, such as resuming the timer or sending
        /// its speaker out, does not happen.
        /// </summary>
        public void SetText(string name, TutorialInfoGoal.TargetMark mark = TutorialInfoGoal.TargetMark.None)
        {
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
                m_coroutine = null;
            }

            if (m_waitCoroutine != null)
            {
                StopCoroutine(m_waitCoroutine);
                m_waitCoroutine = null;
            }

            if (m_changeCaptionCoroutine != null)
            {
                StopCoroutine(m_changeCaptionCoroutine);
                m_changeCaptionCoroutine = null;
            }

            if (m_waitAnimationCoroutine != null)
            {
                StopCoroutine(m_waitAnimationCoroutine);
                m_waitAnimationCoroutine = null;
            }

            if (m_waitInputCoroutine != null)
            {
                StopCoroutine(m_waitInputCoroutine);
                m_waitInputCoroutine = null;
            }

            IsFinish = false;
            m_coroutine = StartCoroutine(StartChangeCapition(name, mark));
        }

        /// <summary>
        /// name is matched against each DialogData name, and FirstOrDefault takes the first match
        /// if names repeat.
        /// </summary>
        public IEnumerator StartChangeCapition(string name, TutorialInfoGoal.TargetMark mark = TutorialInfoGoal.TargetMark.None)
        {
            // 現在の会話内容のテキストID
            m_currentTextName = name;

            // テキスト初期化 文字サイズは維持
            m_kuroDialog.text = string.Empty;
            m_siroDialog.text = string.Empty;

            DialogData data = m_tutorialTalkList.data.FirstOrDefault((x) => x.name == m_currentTextName);

            DisplayNextState(false);

            // A paused timer is resumed only if this coroutine reaches its end.
            if (data.isTimerManage == true)
            {
                TutoData.Timer.PauseTimer();
            }

            // With no sentences, the run goes straight to hiding the current speaker.
            if (data.pattern.Count > 0)
            {
                // After the delay the event fires with page 0. Each later call passes the 1-based
                // number of the sentence just finished, so two sentences give 0, 1, 2.
                yield return new WaitForSeconds(data.DisplayDelay);
                TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent?.Invoke(0);
                
                int page = 1;
                commonEvent?.OnDialogWaitInputState(true);
                foreach (var text in data.pattern)
                {
                    // Takes one frame for the icon and layout rebuild before the sentence starts.
                    yield return coRenewMark(text.mark);

                    // A speaker change runs Display before typing, so the new box is animating in;
                    // the same speaker keeps its box.
                    if (text.speaker != m_currentSpeaker)
                    {
                        m_waitAnimationCoroutine = StartCoroutine(Display(text.speaker, Animation.ANIME_IN));
                        yield return m_waitAnimationCoroutine;
                    }

                    // Any speaker other than DESIRAN_BLACK, NONE included, writes into the white
                    // speaker's box.
                    if (m_currentSpeaker == Speaker.DESIRAN_BLACK)
                    {
                        m_currentDialog = m_kuroDialog;
                    }
                    else
                    {
                        m_currentDialog = m_siroDialog;
                    }

                    // Example: fontSize 0 uses m_defaultFontSize, while fontSize 36 uses 36.
                    m_currentDialog.fontSize = (text.fontSize >= 1) ? text.fontSize : m_defaultFontSize;

                    m_changeCaptionCoroutine = StartCoroutine(ChangeCaption(text, data.canPushNextButton));
                    yield return m_changeCaptionCoroutine;
                    if (TutoData.EventHub != null)
                    {
                        TutoData.EventHub.TutorialUIEventHub.CompleteDisplayDialogEvent?.Invoke(page);
                    }

                    // The wait starts only after typing ends, so one press during typing completes
                    // the text and a later press moves on, both only when canFullOpen is true.
                    m_waitCoroutine = StartCoroutine(CoWaitNextSentence(data.canPushNextButton, text.waitNextSentence));
                    yield return m_waitCoroutine;

                    page++;
                }
                commonEvent?.OnDialogWaitInputState(false);
            }

            DisplayNextState(false);
            // If m_currentSpeaker is NONE, Display ends at once and nothing animates.
            m_waitAnimationCoroutine = StartCoroutine(Display(m_currentSpeaker, Animation.ANINE_OUT));
            yield return m_waitAnimationCoroutine;

            if (data.isTimerManage == true)
            {
                TutoData.Timer.ResumeTimer();
            }

            // Reset so that a following run, if its first sentence has a speaker, starts it with
            // ANIME_IN.
            m_currentSpeaker = Speaker.NONE;
            yield return new WaitForSeconds(0.5f);
            IsFinish = true;
            m_coroutine = null;
        }


        /// <summary>
        /// Makes the sentence being typed appear at once, like the fast-forward press but without
        /// the canFullOpen check.
        /// </summary>
        public void DisplayAll()
        {
            IsWaitState = true;
        }


        /// <summary>
        /// Adds one character at a time, showing the text and waiting data.waitNextChar seconds
        /// after each, unless IsWaitState is set. Characters from '&lt;' to '&gt;' are added with
        /// no update or wait, so a rich-text tag appears whole with the next character. A backslash
        /// then n becomes a line break, and a backslash then another non-backslash character
        /// becomes a space. Example: A\nB shows A, then the break, then B, with three waits.
        /// </summary>
        private IEnumerator ChangeCaption(ChaseGame.System.Dialog data, bool canFullOpen)
        {
            var text = "";
            var apply = true;
            var isLineFeedCode = false;
            IsWaitState = false;

            // The fast-forward watcher runs alongside the typing and is stopped once every
            // character is added.
            m_waitInputCoroutine = StartCoroutine(CoInput(canFullOpen));

            foreach (var a in data.Sentence)
            {
                if (a == '<')
                {
                    apply = false;
                }

                var o = ' ';
                if (isLineFeedCode == true)
                {
                    if (a == 'n')
                    {
                        o = '\n';
                    }

                    isLineFeedCode = false;
                }
                else
                {
                    o = a;
                }

                if (o == '\n')
                {
                    // An invisible glyph at 120% size goes at the end of each line and of the
                    // shown text, so every line carries that glyph's height.
                    text += "<size=120%><alpha=#00>1<alpha=#FF></size>";
                    text += $"{o}";
                }
                else if (a != '\\')
                {
                    text += $"{o}";
                }
                else
                {
                    isLineFeedCode = true;
                }

                {
                    // Inside a tag nothing is shown and no wait happens until the character after
                    // '>'.
                    if (apply == true)
                    {
                        m_currentDialog.text = text + "<size=120%><alpha=#00>1<alpha=#FF></size>";
                    }

                    // A backslash adds nothing visible, so it gets no wait.
                    if ((apply == true) && (a != '\\') && !IsWaitState)
                    {
                        yield return new WaitForSeconds(data.waitNextChar);
                    }
                }

                if (a == '>')
                {
                    apply = true;
                }
            }

            StopCoroutine(m_waitInputCoroutine);
            m_waitInputCoroutine = null;
            // Left true until the next ChangeCaption, so CoInput and DisplayAll treat the sentence
            // as fully shown.
            IsWaitState = true;
            m_changeCaptionCoroutine = null;
        }

        /// <summary>
        /// Polls once per frame until a press. A press counts only while typing and when
        /// canFullOpen is true; with canFullOpen false, the loop runs until ChangeCaption stops it.
        /// </summary>
        private IEnumerator CoInput(bool canFullOpen)
        {
            while (true)
            {
                if ((IsWaitState == false) && (UJKIO.IsTrigger(BooleanInputType.R) ||  UJKIO.IsTrigger(BooleanInputType.L) || isPushNextButton) && canFullOpen)
                {
                    isPushNextButton = false;
                    IsWaitState = true;
                    yield return null;
                    break;
                }
                yield return null;
            }
        }


        /// <summary>
        /// Shows the next icon when presses are allowed, then waits until wait seconds pass or, if
        /// canFullOpen, any key triggers. Example: wait 2 with no input ends after about 2 seconds
        /// of frame time, and wait 0 skips the loop.
        /// </summary>
        private IEnumerator CoWaitNextSentence(bool canFullOpen, float wait)
        {
            float time = 0.0f;
            if(canFullOpen == true)
            {
                DisplayNextState(true);
            }

            // The first input check happens a frame after the icon appears.
            yield return null;

            while (time < wait)
            {
                if (isTriggerAnykey() && canFullOpen)
                {
                   isPushNextButton = false;
                   yield return null;
                   break;
                }
                    
                time += Time.deltaTime;
                yield return null;
            }

            if (canFullOpen == true)
            {
                DisplayNextState(false);
            }
            yield return null;

            m_waitCoroutine = null;
        }


        /// <summary>
        /// True for any of five inputs or for a pending next-button press.
        /// </summary>
        private bool isTriggerAnykey()
        {
            return UJKIO.IsTrigger(BooleanInputType.R)
                   || UJKIO.IsTrigger(BooleanInputType.L) 
                   || UJKIO.IsTrigger(BooleanInputType.BU)
                   || UJKIO.IsTrigger(BooleanInputType.BD)
                   || UJKIO.IsTrigger(BooleanInputType.DECIDE)
                   || isPushNextButton;
        }
        
        
        
        
        
        
        
        /// <summary>
        /// Same mapping as TutorialInfoGoal.coRenewText, except None deactivates the image without
        /// zeroing its alpha. A mark with no case leaves the image active and opaque with its
        /// previous sprite.
        /// </summary>
        private IEnumerator coRenewMark(TutorialInfoGoal.TargetMark mark = TutorialInfoGoal.TargetMark.None)
        {
            goalImage.gameObject.SetActive(mark != TutorialInfoGoal.TargetMark.None);
            goalImage.color = goalImage.color.SetAlpha(1f);
            switch (mark)
            {
                case TutorialInfoGoal.TargetMark.KeyPower:
                    goalImage.sprite = keyPowerSprite;
                    break;
                case TutorialInfoGoal.TargetMark.ChargePoint:
                    goalImage.sprite = chargePointSprite;
                    break;
                case TutorialInfoGoal.TargetMark.SkillButton:
                    goalImage.sprite = skillButtonSprite;
                    break;
                case TutorialInfoGoal.TargetMark.Stick:
                    goalImage.sprite = stickSprite;
                    break;
                case TutorialInfoGoal.TargetMark.Goal:
                    goalImage.sprite = goalSprite;
                    break;
                case TutorialInfoGoal.TargetMark.Dash:
                    goalImage.sprite = dashSprite;
                    break;
                case TutorialInfoGoal.TargetMark.SkillGauge:
                    goalImage.sprite = skillGaugeSprite;
                    break;
                case TutorialInfoGoal.TargetMark.Item:
                    goalImage.sprite = itemSprite;
                    break;
                case TutorialInfoGoal.TargetMark.TeamScoreMax:
                    goalImage.sprite = teamScoreSprite;
                    break;
                case TutorialInfoGoal.TargetMark.None:
                    break;
            };
            // One frame lets the new sprite register before the layout group computes sizes and
            // then applies positions.
            yield return null;
            layoutGroup.CalculateLayoutInputHorizontal();
            layoutGroup.CalculateLayoutInputVertical();
            layoutGroup.SetLayoutHorizontal();
            layoutGroup.SetLayoutVertical();
        }
    }
}
