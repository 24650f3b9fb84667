/*
 * Stores one quick chat button's chat ids for both roles, its index, click action, flags and role
 * icon. Init sets everything except the icon; OnClick runs the action only while interactable, and
 * before Init both chat ids read -1.
 */
using System;
using ChaseGame;
using UnityEngine;

public class ChatButton : MonoBehaviour
{
    Action m_OnClick;

    public int chaserChatId { get; private set; } = -1;
    public int getterChatId { get; private set; } = -1;
    public int index { get; private set; }
    public bool interactable { get; private set; }
    public bool showLabel { get; private set; }
    public GameConstants.Role iconRole { get; private set; }
    public bool showIcon { get; private set; }

    public void Init(int chaserChatId, int getterChatId, int index, Action onClick, bool interactable, bool showLabel)
    {
        this.chaserChatId = chaserChatId;
        this.getterChatId = getterChatId;
        this.index = index;
        m_OnClick = onClick;
        this.interactable = interactable;
        this.showLabel = showLabel;
    }

    /// <summary>
    /// Shows or hides the button's whole game object.
    /// </summary>
    public void SetActive(bool active) => gameObject.SetActive(active);

    public void SetIcon(GameConstants.Role role, bool show)
    {
        iconRole = role;
        showIcon = show;
    }

    public void OnClick()
    {
        if (interactable)
        {
            m_OnClick?.Invoke();
        }
    }
}
