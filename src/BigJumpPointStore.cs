// Big jump points can be used again only after a cool-down.
public class BigJumpPointStore : IBigJumpPointStore
{
    public const float CoolDown = 5f;
    /// <summary>
    /// One cool-down counter per point, indexed like BigJumpPoints; zero or below means the point
    /// is idle.
    /// </summary>
    private readonly float[] coolDowns;

    public IBigJumpPoint[] BigJumpPoints { get; }

    public BigJumpPointStore(IBigJumpPoint[] points)
    {
        // A null array gives an empty store, so the update loop does nothing and any index throws.
        BigJumpPoints = points ?? new IBigJumpPoint[0];
        coolDowns = new float[BigJumpPoints.Length];
    }

    public void ServerUse(int index)
    {
        // A second use during cool-down restarts the full CoolDown; only points of type
        // BigJumpPoint are toggled, and others keep their state.
        coolDowns[index] = CoolDown;
        (BigJumpPoints[index] as BigJumpPoint)?.SetCanUse(false);
    }

    public void OnServerFixedUpdate()
    {
        for (int i = 0; i < coolDowns.Length; i++)
        {
            if (coolDowns[i] <= 0f) continue;
            coolDowns[i] -= UnityEngine.Time.fixedDeltaTime;
            // Re-enables on the step that crosses zero, about CoolDown / fixedDeltaTime steps
            // after use.
            if (coolDowns[i] <= 0f) (BigJumpPoints[i] as BigJumpPoint)?.SetCanUse(true);
        }
    }

    public void ClientApply(int index, bool canUse) => (BigJumpPoints[index] as BigJumpPoint)?.SetCanUse(canUse);
}
