/*
 * Buffers tutorial button and stick input behind a mode switch. InputUpdate ORs the button states
 * of another IChaseBattleInput into two latched arrays, and the getters report them until
 * InputClear empties them. SetActiveInput chooses whether everything, only the skill button, or
 * nothing gets through, and blocked getters return false or 0. Stick movement is read from the
 * GamePad singleton and turned into a camera-relative direction, while skill changes are tracked
 * through a flag raised by SetCurrentSkill and lowered by ResetChangeSkill.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// プレイヤー情報のInput
    /// IInputBattleShortCutを使えばshortcut UIのInputになる
    /// 参考：PlayerInputUI
    /// </summary>
    public class TutorialPlayerInput : IChaseBattleInput, IInputBattleShortCut
    {
        /// <summary>
        /// The mode field starts at this enum's first value, EnableAll, so input flows until
        /// SetActiveInput says otherwise.
        /// </summary>
        private enum InputType
        {
            EnableAll,      //    InputModuleによる情報取得
            EnableSkillButton,  //    スキルボタンのみ
            Disable,        //    情報取得を無効化
        }
        public enum Button
        {
            Jump,
            Sliding,
            Attack,
            Skill,
            Dash,
            SkillIndex,
        }

        public enum Chat
        {
            Chat1,
            Chat2,
            Chat3,
            Chat4,
            Chat5,
            Chat6,
            Chat7,
            Chat8,
        }

        /// <summary>
        /// One slot per Button value, six in all, indexed by casting the enum, so adding a value
        /// grows both arrays.
        /// </summary>
        public bool[] IsButtonOn = new bool[Enum.GetValues(typeof(Button)).Length];
        public bool[] IsButtonPress = new bool[Enum.GetValues(typeof(Button)).Length];

        private int skillIndex;
        private InputType enablePlayerInput;
        private GameConstants.Skill currentSkill;
        private bool isChangeSkill;

        public float H { get; set; }

        #region IChaseBattleInput

        public bool IsJumpButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonOn[(int)Button.Jump];
        }

        public bool IsSlideButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonOn[(int)Button.Sliding];
        }

        public bool IsActionButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonOn[(int)Button.Attack];
        }

        public bool IsDashButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonOn[(int)Button.Dash];
        }

        /// <summary>
        /// This is the only getter that is also open in EnableSkillButton mode;
        /// IsSpecialButtonPress stays closed in that mode.
        /// </summary>
        public bool IsSpecialButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll &&
                enablePlayerInput != InputType.EnableSkillButton)
            {
                return false;
            }
            return IsButtonOn[(int)Button.Skill];
        }

        /// <summary>
        /// Returns the latched change flag rather than a button state, and it stays true after a
        /// skill change until ResetChangeSkill.
        /// </summary>
        public bool IsSkillChangeButtonOn()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return isChangeSkill;
        }

        public bool IsJumpButtonPress()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonPress[(int)Button.Jump];
        }

        public bool IsSlideButtonPress()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonPress[(int)Button.Sliding];
        }

        public bool IsDashButtonPress()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonPress[(int)Button.Dash];
        }

        public bool IsActionButtonPress()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonPress[(int)Button.Attack];
        }

        public bool IsSpecialButtonPress()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return false;
            }
            return IsButtonPress[(int)Button.Skill];
        }

        public GameConstants.Skill CurrentSkill() { return currentSkill; }

        #endregion

        /// <summary>
        /// Setting the same skill again leaves the flag untouched.
        /// </summary>
        public void SetCurrentSkill(GameConstants.Skill skill)
        {
            if (currentSkill != skill)
            {
                currentSkill = skill;
                isChangeSkill = true;
            }
        }

        public void ResetChangeSkill()
        {
            isChangeSkill = false;
        }

        /// <summary>
        /// onlySkillButton matters only when enabling; disabling always selects Disable.
        /// </summary>
        public void SetActiveInput(bool enable, bool onlySkillButton = false)
        {
            if (enable)
            {
                enablePlayerInput = onlySkillButton ? InputType.EnableSkillButton : InputType.EnableAll;
            }
            else
            {
                enablePlayerInput = InputType.Disable;
            }
        }

        /// <summary>
        /// Movement is blocked in skill-button-only mode as well as when input is disabled.
        /// </summary>
        public float GetHorizontal()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return 0f;
            }
            return CalcMoveVector().x;
        }

        public float GetVertical()
        {
            if (enablePlayerInput != InputType.EnableAll)
            {
                return 0f;
            }
            return CalcMoveVector().z;
        }
        /// <summary>
        /// Ignores its argument, and IsEnable below reports true regardless, so gating goes through
        /// SetActiveInput.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            return;
        }

        public bool IsEnable => true;

        /// <summary>
        /// Virtual; reads the left stick from the GamePad singleton.
        /// </summary>
        public virtual float GetPadHorizontal()
        {
            return GamePad.Instance.GetLeftHorizontal();
        }

        public virtual float GetPadVertical()
        {
            return GamePad.Instance.GetLeftVertical();
        }

        public void ChangeSet()
        {
        }

        public void InputUpdate(IChaseBattleInput input)
        {
            if (input != null)
            {
                // Uses OR, so a press stays latched until InputClear; clear the arrays after each
                // consumption or buttons stay on. Dash is latched in both the On and Press arrays.
                IsButtonOn[(int)Button.Jump] |= input.IsJumpButtonOn();
                IsButtonOn[(int)Button.Sliding] |= input.IsSlideButtonOn();
                IsButtonOn[(int)Button.Attack] |= input.IsActionButtonOn();
                IsButtonOn[(int)Button.Skill] |= input.IsSpecialButtonOn();
                IsButtonOn[(int)Button.Dash] |= input.IsDashButtonOn();
                // Assigned rather than ORed, so this slot reflects skillIndex at the latest update
                // only.
                IsButtonOn[(int)Button.SkillIndex] = skillIndex != 0;

                IsButtonPress[(int)Button.Jump] |= input.IsJumpButtonPress();
                IsButtonPress[(int)Button.Sliding] |= input.IsSlideButtonPress();
                IsButtonPress[(int)Button.Dash] |= input.IsDashButtonPress();
                IsButtonPress[(int)Button.Attack] |= input.IsActionButtonPress();
                IsButtonPress[(int)Button.Skill] |= input.IsSpecialButtonPress();
            }
        }

        /// <summary>
        /// Resets every slot of both arrays, including SkillIndex, but leaves the skill change flag
        /// and the input mode alone.
        /// </summary>
        public void InputClear()
        {
            for (int i = 0; i < IsButtonOn.Length; ++i)
            {
                IsButtonOn[i] = false;
            }
            for (int i = 0; i < IsButtonPress.Length; ++i)
            {
                IsButtonPress[i] = false;
            }
        }

        /// <summary>
        /// Projects the camera's forward onto the ground plane so that pitch does not slow
        /// movement, then combines it with the pad axes into a direction.
        /// </summary>
        private Vector3 CalcMoveVector()
        {
            Vector3 directionPad = new Vector3(GetPadHorizontal(), 0, GetPadVertical());

            Vector3 cameraDirection = Camera.main.transform.forward;
            cameraDirection.y = 0;
            cameraDirection.Normalize();
            // A camera looking straight up or down leaves no horizontal forward; Unity's Normalize
            // yields zero for such a tiny vector, so no movement is returned.
            if (cameraDirection.sqrMagnitude < float.Epsilon)
            {
                return Vector3.zero;
            }

            var forward = cameraDirection * (directionPad.z);
            // Cross(up, forward) gives the camera's right on the ground. With forward (0,0,1), pad
            // x of 1 and pad z of 0.5, the result is (1,0,0.5).
            var direction = Vector3.Cross(Vector3.up, cameraDirection) * directionPad.x;

            return forward + direction;
        }

        #region スキル変更 IInputBattleShortCut
        /// <summary>
        /// スキル変更コールバック登録
        /// </summary>
        public UnityAction<GameConstants.Skill> OnChangeSkill
        {
            // Returns null when no GamePad instance exists; the setter writes straight to the
            // instance.
            get
            {
                return GamePad.Instance == null ? null : GamePad.Instance.OnChangeSkill;
            }

            set
            {
                GamePad.Instance.OnChangeSkill = value;
            }
        }
        #endregion
    }
}
