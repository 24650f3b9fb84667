using UnityEngine;

// Stage objects that swap with every role change: even turns show the first child set, odd turns the second.
public class TurnedGameObjectRoot : MonoBehaviour, ITurnedGameObjectRoot
{
    [SerializeField] private GameObject[] evenTurnObjects = new GameObject[0];
    [SerializeField] private GameObject[] oddTurnObjects = new GameObject[0];

    public int Turn { get; private set; }

    public void ChangeTurn(int turn)
    {
        Turn = turn;
        bool even = turn % 2 == 0;
        foreach (var go in evenTurnObjects) if (go != null) go.SetActive(even);
        foreach (var go in oddTurnObjects) if (go != null) go.SetActive(!even);
    }
}
