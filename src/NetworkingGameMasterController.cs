/*
 * Debug entry points. Each one logs its action and forwards to the IInputNetworkingGameMaster set
 * through UseCase. Nothing is checked here, so UseCase must be assigned before any of these
 * methods is called, or the forwarding call throws a null reference.
 */
using UnityEngine;

public class NetworkingGameMasterController : MonoBehaviour
{
    IInputNetworkingGameMaster useCase;
    /// <summary>
    /// Plain get and set over useCase; a null value is stored as given.
    /// </summary>
    public IInputNetworkingGameMaster UseCase
    {
        get => useCase;
        set => useCase = value;
    }
    public void DebugDownMe()
    {
        Debug.Log($"{GetType()} Down Me");
        useCase.OnServerDebugDownMe();
    }
    public void DebugDownOther()
    {
        Debug.Log($"{GetType()} Down Other");
        useCase.OnServerDebugDownOther();
    }
    public void DebugAllDownIgnoreMe()
    {
        Debug.Log($"{GetType()} All Down ignore Me");
        useCase.OnServerDebugAllDown(true);
    }
    public void DebugRoleChange()
    {
        Debug.Log($"{GetType()} Role Change");
        // Makes the same call as DebugAllDownIgnoreMe, but passes false where that method passes
        // true.
        useCase.OnServerDebugAllDown(false);
    }
    public void DebugInfinitTimeLeft(bool enabled)
    {
        Debug.Log($"{GetType()} Infinit TimeLeft");
        // enabled is passed through unchanged, so this one method both turns the option on and
        // turns it off.
        useCase.OnServerDebugInfinitTimeLeft(enabled);
    }
    public void DebugSkillGaugeSpeedUpButton()
    {
        Debug.Log($"{GetType()} SkillGaugeSpeedUp");
        useCase.OnServerDebugSkillGaugeSpeedUp();
    }
    public void DebugSkillGaugeFullCharge()
    {
        Debug.Log($"{GetType()} SkillGaugeFullCharge");
        useCase.OnServerDebugSkillGaugeFullCharge();
    }
    public void DebugScore(int sA, int sB)
    {
        Debug.Log($"{GetType()} Score {sA} vs {sB}");
        // The two scores are forwarded in the order they were given.
        useCase.OnServerDebugScore(sA, sB);
    }
    public void DebugCheckPointOneLeft()
    {
        Debug.Log($"{GetType()} CheckPoint OneLeft");
        useCase.OnServerDebugCheckPointOneLeft();
    }
    public void DebugClearCheckPoint()
    {
        Debug.Log($"{GetType()} All CheckPoint Clea");
        useCase.OnServerDebugClearCheckPoint();
    }
    public void DebugSadakoCurseMe()
    {
        Debug.Log($"{GetType()} Sadako Curse Me");
        useCase.OnServerDebugSadakoCurseMe();
    }
    public void DebugBattleIsOver()
    {
        Debug.Log($"{GetType()} Battle is over.");
        useCase.OnServerDebugBattleIsOver();
    }
    public void DebugEscapeToRoleChange()
    {
        Debug.Log($"{GetType()} Escape to RoleChange.");
        useCase.OnServerDebugEscapeToRoleChange();
    }
}
