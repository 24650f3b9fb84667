/*
 * Holds a game-state string and a gacha mode set by callers. Clear puts them back to an empty
 * string and CreditSaveGachaMode.NONE.
 */
using UnityEngine;

public class UJKCreditSave : MonoBehaviour
{
    public string gameState { get; private set; } = "";
    public CreditSaveGachaMode gachaMode { get; private set; }

    public void Clear()
    {
        gameState = "";
        gachaMode = CreditSaveGachaMode.NONE;
    }

    public void SetGameState(string state)
    {
        gameState = state;
    }

    public void SetGachaMode(CreditSaveGachaMode mode)
    {
        gachaMode = mode;
    }
}
