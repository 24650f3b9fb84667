using UnityEngine;

// Shows a quick chat balloon for one lobby member when that member's chat arrives.
public class ChatUIEventReceiver : MonoBehaviour
{
    [SerializeField] private int entryNumber = -1;

    public int LastChatId { get; private set; } = -1;

    public void SetEvent(IMatchingUIEvent uiEvent) => uiEvent.OnChatReceived += onChatReceived;
    public void ResetEvent(IMatchingUIEvent uiEvent) => uiEvent.OnChatReceived -= onChatReceived;

    private void onChatReceived(int senderEntryNumber, int chatId)
    {
        if (entryNumber < 0 || senderEntryNumber == entryNumber) LastChatId = chatId;
    }
}
