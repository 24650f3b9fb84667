/*
 * Per-entry danger values that the server updates from positions and clients apply per entry or
 * all at once. Raw arrays can be read or written whole. Two bool callbacks report danger and
 * nearness.
 */
using System;
using UnityEngine;

public interface IClientDanger
{
    Action<bool> OnClientDanger { get; set; }
    Action<bool> OnTargetNear { get; set; }
    float GetDangerPoint(int entryNumber);
    float[] GetRawDangerPoint();
    void SetRawDangerPoint(float[] rawDanger);
    void ServerCollectedUpdate(int entryNumber, Vector3 position);
    void ServerCollectedUpdate();
    void ClientApply(int entryNumber, Vector3 position);
    void ClientApply();
}
