using UnityEngine;

// The character's body: each physics step a dash press of the unit's battle input starts a dash through the unit's dash (while
// the gauge allows it); letting go of the stick ends it. The battle's unit root moves the body.
public class ChaseCharacterBody : MonoBehaviour, IChaseCharaBody
{
    void FixedUpdate()
    {
        var unit = GetComponent<BattlePlayerUnit>();
        var input = unit == null ? null : unit.SyncUseCase?.ChaseBattleInput;
        if (input == null || !(unit.Dash is PlayerDash dash)) return;
        if (input.IsDashButtonPress()) dash.TryActivate();
        if (input.GetHorizontal() * input.GetHorizontal() + input.GetVertical() * input.GetVertical() < 0.01f) dash.Deactivate();
    }
}
