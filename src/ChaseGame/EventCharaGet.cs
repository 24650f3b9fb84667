using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    internal class EventCharaGet : MonoBehaviour
    {
        [SerializeField] private GetCharacter Popup;
        [SerializeField] private int CharaID;
        public IEnumerator Play(float wait = 8f, float afterWait = 0.8f)
        {
            Popup.Open(CharaID);
            // Waits up to `wait` seconds, or less if the popup has fully appeared and the player
            // skips.
            yield return new WaitWithCondition(wait, ()=> { if (Popup.IsAppeared && Popup.IsSkipped) { return true; } else { return false; } });
            Popup.Close();
            // The character is unlocked only after the popup closes, so skipping still grants it.
            AddCharacter(CharaID);
            yield return new WaitForSeconds(afterWait);
        }
        void AddCharacter(int CharaID)
        {
            var xrpc = UserData.XrpcDataManager.Instance;
            xrpc.CharaCustomize.UnlockChara(CharaID, true);
        }
    }

}
