using UnityEngine;

public class UIFrame : MonoBehaviour
{
    [SerializeField] private int[] sortIds = { 0, 1, 2, 3, 4, 5 };

    // The frame slot a player's UI is drawn in; players past the table keep their own number.
    public int GetsortID(int playerId) => playerId >= 0 && playerId < sortIds.Length ? sortIds[playerId] : playerId;
}
