/*
 * Holds the state of a two-way skill switch. Initialization stores both skill ids, resets the
 * choice to Normal and adds a callback. Pressing the button toggles between Normal and SKILL2 and
 * reports the new skill. Finalize drops all callbacks.
 */
using System;
using UnityEngine;

namespace ChaseGame
{
    public class UISkillSwitch : MonoBehaviour
    {
        public Action<GameConstants.Skill> SkillChangeButtonCallback { get; set; }
        public GameConstants.Skill Current { get; private set; }
        public int SpecialId { get; private set; }
        public int GeneralId { get; private set; }
        public bool SpecialEnable { get; private set; }
        public bool GeneralEnable { get; private set; }
        public GameConstants.Role Role { get; private set; }

        public void SkillSwitchInitialize(int idSp, int idGen, string nameSp, string nameGen, Action<GameConstants.Skill> callback)
        {
            SpecialId = idSp;
            GeneralId = idGen;
            Current = GameConstants.Skill.Normal;
            // The += adds the callback rather than replacing it. Initializing twice without
            // SkillSwitchFinalize makes each press call both callbacks.
            SkillChangeButtonCallback += callback;
        }

        // Pressing the switch flips between the two skills and reports the new one.
        public void OnSwitchButton()
        {
            // Any value other than Normal, including one set through SkillSwitchChange, switches
            // back to Normal.
            var next = Current == GameConstants.Skill.Normal ? GameConstants.Skill.SKILL2 : GameConstants.Skill.Normal;
            SkillSwitchChange(next);
            SkillChangeButtonCallback?.Invoke(next);
        }

        /// <summary>
        /// Sets Current without invoking the callback; only OnSwitchButton reports a change.
        /// </summary>
        public void SkillSwitchChange(GameConstants.Skill skill) => Current = skill;
        public void SkillSwitchEnable(bool sp, bool gen) { SpecialEnable = sp; GeneralEnable = gen; }
        public void SkillSwitchUpdate(GameConstants.Role role) => Role = role;
        public void SkillSwitchFinalize() => SkillChangeButtonCallback = null;
    }
}
