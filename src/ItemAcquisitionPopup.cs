/*
 * A popup for an acquired item. Rebuild stores the item id, count, note and title; Open shows the
 * object and Close starts hiding it. Both stamp Time.time, so IsAppeared or IsDisappeared turns
 * true AnimationTime seconds after the last state change.
 */
using ChaseGame;
using UnityEngine;

public class ItemAcquisitionPopup : MonoBehaviour
{
    public const float AnimationTime = 0.3f;

    /// <summary>
    /// Time.time of the last Open, or of the last Close that took effect.
    /// </summary>
    float m_StateTime;
    bool m_Opened;

    public ItemIconPool ItemIconPool { get; set; }
    public string ItemId { get; private set; }
    public int Count { get; private set; }
    public string Note { get; private set; }
    public string Title { get; private set; }
    /// <summary>
    /// Rents from the pool on every read; null when no pool is set.
    /// </summary>
    public Sprite Icon => ItemIconPool?.Rent(ItemId);
    /// <summary>
    /// Example: Open at 10.0 makes this true from 10.3 on.
    /// </summary>
    public bool IsAppeared => m_Opened && Time.time >= m_StateTime + AnimationTime;
    public bool IsDisappeared => !m_Opened && Time.time >= m_StateTime + AnimationTime;

    public void Rebuild(string itemId, int count, string note = "", string title = null)
    {
        ItemId = itemId;
        Count = count;
        Note = note;
        Title = title;
    }

    public void Open()
    {
        m_Opened = true;
        m_StateTime = Time.time;
        // Open always restamps, even on a popup that is already open.
        gameObject.SetActive(true);
    }

    public void Close()
    {
        // A Close while already closed keeps the earlier stamp, so the disappear timing is not
        // restarted.
        if (!m_Opened)
        {
            return;
        }
        m_Opened = false;
        m_StateTime = Time.time;
    }
}
