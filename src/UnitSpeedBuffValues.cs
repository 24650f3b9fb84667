// The parts of a unit's speed: (dash + ability dash bonus) x item x near-team x character model.
public class UnitSpeedBuffValues
{
    public float DashValue = 1f;
    public float AbilityAddDashSpeed;
    public float AbilityBuffSpeedRate = 1f;
    public float ItemBuffValue = 1f;
    public float CharaModelValue = 1f;
    public float NearBuffValue = 1f;

    public float Value => (DashValue + AbilityAddDashSpeed) * ItemBuffValue * NearBuffValue * CharaModelValue;
}
