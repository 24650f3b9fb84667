/*
 * SetEvent subscribes private handlers to the tutorial UI hub. GameUIEventReceiver builds a
 * GameUIEventMlapi from the scene's UIFrame and passes it to both receivers. From then on, each
 * handler and each public On method invokes the matching action on that object. Until
 * GameUIEventReceiver has run, gameUIEvent is null, and the null-conditional calls drop events
 * without error. Dispose unsubscribes the handlers from the hub and disposes the built object.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace ChaseGame.Tutorial
{
    // The tutorial's view side: forwards the tutorial UI events to the battle HUD events.
    public class TutorialPresenter : MonoBehaviour, IOutputTutorial
    {
        private TutorialEventHub eventHub;
        private NetworkingEventHub networkingEventHub;
        private GameUIEventMlapi gameUIEvent;
        private GameUIEventReceiver gameUIEventReceiver;
        private BattleConditionVoiceEventReceiver battleConditionVoiceEventReceiver;

        /// <summary>
        /// Each call adds the handlers again. Calling it twice on the same hub delivers every event
        /// to the HUD twice.
        /// </summary>
        public void SetEvent(TutorialEventHub eh, NetworkingEventHub neh)
        {
            eventHub = eh;
            networkingEventHub = neh;
            var ui = eventHub.TutorialUIEventHub;
            ui.OnChangeRole += onChangeRole;
            ui.OnChangeRoleFinished += onChangeRoleFinished;
            ui.OnGekihaOwn += onGekihaOwn;
            ui.OnDownPlayer += onDownPlayer;
            ui.OnPlayerGetItem += onPlayerGetItem;
        }

        /// <summary>
        /// The work is done synchronously and an already completed task is returned.
        /// FindObjectOfType returns the first active UIFrame in the scene. A null receiver is
        /// skipped.
        /// </summary>
        public Task GameUIEventReceiver(GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER)
        {
            gameUIEvent = new GameUIEventMlapi(FindObjectOfType<UIFrame>());
            gameUIEventReceiver = guiER;
            gameUIEventReceiver?.SetEvent(gameUIEvent);
            battleConditionVoiceEventReceiver = bcvER;
            battleConditionVoiceEventReceiver?.SetEvent(gameUIEvent);
            // InitializeVoid is fired only after both receivers have been given the event object.
            gameUIEvent.InitializeVoid?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The stage name passed on is the literal "Tutorial".
        /// </summary>
        public void OnPlayTutorialStageName() => gameUIEvent?.PlayStageName?.Invoke("Tutorial");

        /// <summary>
        /// Raises OnChangeRoleStart for the team role and returns a completed task without waiting
        /// for anything.
        /// </summary>
        public Task OnChangeRoleShutterClose(GameConstants.Role teamRole, bool isServer)
        {
            gameUIEvent?.OnChangeRoleStart?.Invoke(teamRole);
            return Task.CompletedTask;
        }

        public void OnChangeRoleShutterOpen(GameConstants.Role teamRole) => gameUIEvent?.OnChangeRoleEnd?.Invoke(teamRole);

        /// <summary>
        /// This path passes 0 as the remaining count, whereas onDownPlayer forwards the hub's own
        /// value.
        /// </summary>
        public void OnDown(int killerEntryNumber, int targetEntryNumber) => gameUIEvent?.OnDownPlayer?.Invoke(killerEntryNumber, targetEntryNumber, 0);

        private void onChangeRole(GameConstants.Role role, int index) => gameUIEvent?.OnChangeRole?.Invoke(role, index);
        private void onChangeRoleFinished(GameConstants.Role role) => gameUIEvent?.OnChangeRoleFinished?.Invoke(role);
        private void onGekihaOwn(int entryNumber, string name, int charaId) => gameUIEvent?.OnGekihaOwn?.Invoke(entryNumber, name, charaId);
        private void onDownPlayer(int killer, int target, int remain) => gameUIEvent?.OnDownPlayer?.Invoke(killer, target, remain);
        private void onPlayerGetItem(int entryNumber, int itemId) => gameUIEvent?.OnPlayerGetItem?.Invoke(entryNumber, itemId);

        /// <summary>
        /// When SetEvent was never called, eventHub is null and unsubscription is skipped. Because
        /// the fields are cleared, a second call does nothing further.
        /// </summary>
        public void Dispose()
        {
            if (eventHub != null)
            {
                var ui = eventHub.TutorialUIEventHub;
                ui.OnChangeRole -= onChangeRole;
                ui.OnChangeRoleFinished -= onChangeRoleFinished;
                ui.OnGekihaOwn -= onGekihaOwn;
                ui.OnDownPlayer -= onDownPlayer;
                ui.OnPlayerGetItem -= onPlayerGetItem;
            }
            gameUIEvent?.Dispose();
            gameUIEvent = null;
            eventHub = null;
            networkingEventHub = null;
        }
    }
}
