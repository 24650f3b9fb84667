/*
 * Holds the chat button setup for a match and turns button presses into callbacks. ChatInitialize
 * copies both roles' id lists and the callback, and ChatUpdate sets which list is used.
 * ChatFinalize drops them, so later presses do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public class UIChat : MonoBehaviour
{
    private readonly List<int> chatIdsGetter = new List<int>();
    private readonly List<int> chatIdsChaser = new List<int>();
    private Action<int, GameConstants.Role, int> onChat;
    /// <summary>
    /// Starts as Hito, so presses before ChatUpdate use the getter list.
    /// </summary>
    private GameConstants.Role role = GameConstants.Role.Hito;

    public bool IsSakasamaSolo { get; private set; }
    public bool IsEntried { get; private set; }

    public void ChatInitialize(List<int> chatIdListGetter, List<int> chatIdListChaser, Action<int, GameConstants.Role, int> callback, bool isSakasamaSolo)
    {
        chatIdsGetter.Clear();
        chatIdsGetter.AddRange(chatIdListGetter);
        chatIdsChaser.Clear();
        chatIdsChaser.AddRange(chatIdListChaser);
        onChat = callback;
        IsSakasamaSolo = isSakasamaSolo;
    }

    public void ChatActive(bool active) => gameObject.SetActive(active);

    public void ChatEntry()
    {
        IsEntried = true;
        gameObject.SetActive(true);
    }

    public void ChatUpdate(GameConstants.Role newRole) => role = newRole;

    // A chat button press reports the button, the current role and the chat id in that role's list.
    public void OnChatButton(int buttonIndex)
    {
        // Oni reads the chaser list, and every other role reads the getter list.
        var ids = role == GameConstants.Role.Oni ? chatIdsChaser : chatIdsGetter;
        // Out-of-range indexes are ignored without calling back.
        if (buttonIndex < 0 || buttonIndex >= ids.Count) return;
        onChat?.Invoke(buttonIndex, role, ids[buttonIndex]);
    }

    public void ChatFinalize()
    {
        onChat = null;
        IsEntried = false;
        chatIdsGetter.Clear();
        chatIdsChaser.Clear();
    }
}
