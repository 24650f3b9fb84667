/*
 * Forwards HUD chat and skill-switch presses, and the pad shortcut's skill changes, to the battle
 * UI input; until SetInputUI runs, presses are dropped.
 */
using UnityEngine;

namespace ChaseGame
{
    // Sends the HUD's chat and skill-switch buttons, and the pad's skill shortcut, to the battle input.
    public class GameUIInputSender : MonoBehaviour
    {
        private IInputBattleUI inputUI;
        private IInputBattleShortCut shortCut;

        public void SetInputUI(IInputBattleUI ui, IInputBattleShortCut shortcut)
        {
            inputUI = ui;
            shortCut = shortcut;
            // Assignment, not +=, so this replaces any handler the shortcut already had.
            if (shortCut != null) shortCut.OnChangeSkill = OnSkillChangeButton;
        }

        public void OnChatButton(int index) => inputUI?.ChatButtonPressed(index);
        public void OnSkillChangeButton(GameConstants.Skill skill) => inputUI?.SkillChangeButtonPressed(skill);

        void OnDestroy()
        {
            // Unhooks the shortcut so it stops calling into this destroyed component.
            if (shortCut != null) shortCut.OnChangeSkill = null;
            inputUI = null;
            shortCut = null;
        }
    }
}
