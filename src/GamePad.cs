using UnityEngine;
using UnityEngine.Events;
using ChaseGame;

// The cabinet's stick, and the shortcut that switches skills from the pad.
public class GamePad : MonoBehaviour
{
    public static GamePad Instance { get; private set; }

    public UnityAction<GameConstants.Skill> OnChangeSkill { get; set; }

    void Awake() => Instance = this;

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public float GetLeftHorizontal() => UJKIO.GetVector2(Vector2InputType.Move).x;
    public float GetLeftVertical() => UJKIO.GetVector2(Vector2InputType.Move).y;
}
