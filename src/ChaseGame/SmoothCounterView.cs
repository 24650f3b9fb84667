/*
 * Animates an integer label stored in a TextPrerenderProcessor entry. Play records an easing from
 * the label's current value to a target over a duration. Update writes the interpolated value each
 * frame until the stop time, then writes the exact target and clears the easing. The current value
 * is read back by parsing the label text, converting full-width digits first when _isWideFormat is
 * set, so the label is the only stored number. Reset cancels any easing and writes a value at
 * once.
 */
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// 滑らかに値のラベル表示を切り替えます。
    /// </summary>
    [DisallowMultipleComponent]
    public class SmoothCounterView : MonoBehaviour
    {
        [SerializeField]
        private TextPrerenderProcessor _prerenderProcessor;

        [SerializeField]
        private string _label = "count";

        [SerializeField]
        private bool _isWideFormat = true;

        /// <summary>
        /// カウントラベルの目標値
        /// </summary>
        public int TargetValue => this._parameter?.TargetValue ?? CurrentValue;

        /// <summary>
        /// カウントラベルの現在値
        /// </summary>
        public int CurrentValue
        {
            get
            {
                if (_prerenderProcessor)
                {
                    var labelValue = _prerenderProcessor[this._label];
                    int value = 0;
                    if (int.TryParse(this._isWideFormat ? CGPUtility.ReplaceToNarrowString(labelValue) : labelValue, out value))
                    {
                        return value;
                    }
                }

                // A missing processor or unparsable text reads as 0.
                return 0;
            }

            private set
            {
                if (_prerenderProcessor)
                {
                    this._prerenderProcessor[this._label] = this._isWideFormat ? CGPUtility.ReplaceToWideNumber(value, "D") : string.Format("{0}", value);
                }
            }
        }

        /// <summary>
        /// スムーズに値を書き換える
        /// </summary>
        public void Play(int targetValue, float duration = 0.2f)
        {
            // Starting from CurrentValue means a Play during another easing continues from the
            // value shown now.
            this._parameter = new EasingParameter(targetValue, CurrentValue, Time.time, duration);
        }

        /// <summary>
        /// スムーズな書き換えを停止して、値を直接書き換える
        /// </summary>
        public void Reset(int targetValue)
        {
            this._parameter = null;
            this.CurrentValue = targetValue;
        }

        void Start()
        {
            // Rewrites the label in the chosen format; with no Play before Start, this is the
            // parsed current value.
            this.CurrentValue = this.TargetValue;
        }

        void Update()
        {
            if (this._parameter.HasValue)
            {
                var time = Time.time;
                // At or after the stop time, the exact target is written, so rounding never leaves
                // the label short.
                if (time >= this._parameter.Value.StopTime)
                {
                    this.CurrentValue = this._parameter.Value.TargetValue;
                    this._parameter = null;
                    return;
                }

                this.CurrentValue = this._parameter.Value.Convert(time);
            }
        }

        private struct EasingParameter
        {
            public int TargetValue { get; }
            public int BaseValue { get; }
            public float StartTime { get; }
            public float StopTime => this.StartTime + this.Duration;
            public float Duration { get; }

            public EasingParameter(int target, int basic, float startTime, float duration)
            {
                this.TargetValue = target;
                this.BaseValue = basic;
                this.StartTime = startTime;
                this.Duration = duration;
            }

            public int Convert(float time)
            {
                // Linear easing: from 10 to 30 over 0.2 s, at 0.05 s in the rate is 0.25 and the
                // result is 15; Clamp01 holds times outside the range at the endpoints.
                float rate = Mathf.Clamp01((time - this.StartTime) / this.Duration);
                return Mathf.RoundToInt((this.TargetValue - this.BaseValue) * rate) + this.BaseValue;
            }
        }
        private EasingParameter? _parameter;
    }
}
