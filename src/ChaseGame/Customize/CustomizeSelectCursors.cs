/*
 * Shows at most one of two cursor objects: the customize cursor for Customize mode, the enter
 * cursor for Decide mode, and neither for any other mode. It remembers the last mode and ignores a
 * repeat call with that same mode.
 */
using UnityEngine;

namespace ChaseGame.Customize
{
    public class CustomizeSelectCursors : MonoBehaviour
    {
        [SerializeField] private GameObject SelectCursorCustomize;
        [SerializeField] private GameObject SelectCursorEnter;

        private CharacterSelect.SelectCustomizeMode selectCustomizeMode;

        private void Start()
        {
            // Starts at Non, so the first call with any other mode switches the cursors, while a
            // call with Non changes nothing.
            selectCustomizeMode = CharacterSelect.SelectCustomizeMode.Non;
        }

        public void SetCursorPos(CharacterSelect.SelectCustomizeMode mode)
        {
            if (selectCustomizeMode != mode)
            {
                // Both are hidden first, so a mode with no case leaves neither cursor visible.
                SelectCursorCustomize.SetActive(false);
                SelectCursorEnter.SetActive(false);

                switch (mode)
                {
                    case CharacterSelect.SelectCustomizeMode.Customize:
                        SelectCursorCustomize.SetActive(true);
                        break;
                    case CharacterSelect.SelectCustomizeMode.Decide:
                        SelectCursorEnter.SetActive(true);
                        break;
                }

                selectCustomizeMode = mode;
            }
        }
    }
}
