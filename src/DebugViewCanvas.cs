/*
 * Shows or hides its whole object and keeps the latest snapshot it was handed.
 */
using UnityEngine;

public class DebugViewCanvas : MonoBehaviour
{
    public EntityRecvedSnapshot LastSnapshot { get; private set; }

    public void SetEnable(bool enable) => gameObject.SetActive(enable);
    public void WorldSanpshotPacketApply(EntityRecvedSnapshot snapshot) => LastSnapshot = snapshot;
}
