/*
 * Remembers which player entry this balloon belongs to; the value is -1 until SetPlayerID is
 * called.
 */
using UnityEngine;

public class UIChatBalloon : MonoBehaviour
{
    public int PlayerID { get; private set; } = -1;

    public void SetPlayerID(int entryNumber) => PlayerID = entryNumber;
}
