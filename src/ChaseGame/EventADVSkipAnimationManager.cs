using UnityEngine;
using UJKNET;
using UJKNET.UxrpcMasterTypes;

namespace ChaseGame
{
    /// <summary>
    /// Jumps the target animation forward to a preset frame when a skip is requested. Only one jump
    /// happens per request.
    /// </summary>
    public class EventADVSkipAnimationManager : MonoBehaviour
    {
        private const int INVALID_FRAME_NUMBER = -1;

        [SerializeField] private Animator target;//スキップ対象のアニメーター
        [SerializeField] private string SkipSoundName = "";//スキップの際に鳴らすSE
        [SerializeField] private ButtonTrigger TouchTrigger;

        private int lastRequestSkipFrameCount = INVALID_FRAME_NUMBER; //最後にリクエストされたスキップフレーム線数

        private bool IsSkipRequest;


        //スキップ要件を取る
        public bool IsSkipRequested { get => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered|| IsSkipRequest; set => IsSkipRequest = value; }

        private void EventSkipEnable(int frame)
        {
            lastRequestSkipFrameCount = frame;
        }

        private void Update()
        {
            //遷移中なら無効フレームにする
            if (target.IsInTransition(0))
            {
                lastRequestSkipFrameCount = INVALID_FRAME_NUMBER;
            }

            //スキップボタンが押されたら
            if (lastRequestSkipFrameCount != INVALID_FRAME_NUMBER && IsSkipRequested == true)
            {
                var currentAnim = target.GetCurrentAnimatorStateInfo(0);
                var clip = target.GetCurrentAnimatorClipInfo(0)[0].clip;
                if (clip == null) return;
                // Converts the frame number to normalized time. For example, frame 30 in a 2 s
                // clip at 30 fps gives 30 / 60 = 0.5.
                var normalized = (float)lastRequestSkipFrameCount / (clip.length * clip.frameRate);
                var current = currentAnim.normalizedTime;
                //設定したスキップ対象フレームまでスキップ処理する
                if (normalized > current)
                {
                    target.Play(currentAnim.shortNameHash, 0, normalized);
                    //スキップ時のSEが設定されていれば鳴らす
                    if (!string.IsNullOrEmpty(SkipSoundName))
                    {
                        // Stops the skip sound before replaying it, so repeated skips do not stack
                        // the sound.
                        UJKAudio.StopLabel(SkipSoundName);
                        UJKAudio.PlaySfx(SkipSoundName);
                    }

                    //リクエストクリア処理
                    lastRequestSkipFrameCount = INVALID_FRAME_NUMBER;
                }
            }
        }
    }
}
