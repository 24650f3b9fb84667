using UnityEngine;

// The character's body: each physics step it runs its unit along the stick of the unit's battle input, faster while a dash runs.
// A dash press starts a dash through the unit's dash (while the gauge allows it); letting go of the stick ends it.
public class ChaseCharacterBody : MonoBehaviour, IChaseCharaBody
{
    public const float RunSpeed = 5f;
    public const float DashSpeedRate = 1.5f;

    void FixedUpdate()
    {
        var unit = GetComponent<BattlePlayerUnit>();
        if (unit == null || unit.SyncUseCase == null || unit.Rigidbody == null) return;
        unit.SyncUseCase.GetInput(out var input, out _);
        if (input == null) return;
        var move = new Vector3(input.GetHorizontal(), 0f, input.GetVertical());
        if (move.sqrMagnitude > 1f) move.Normalize();
        var dash = unit.Dash as PlayerDash;
        if (input.IsDashButtonPress()) dash?.TryActivate();
        if (move.sqrMagnitude < 0.01f) dash?.Deactivate();
        bool dashing = unit.GameMainDataStores?.RuleJudgements?.DashGauge?.IsActivating(unit.EntryNumber) ?? false;
        unit.Rigidbody.velocity = move * RunSpeed * (dashing ? DashSpeedRate : 1f);
    }
}
