/// <summary>
/// The kinds a StageObjectAttribute can mark a stage object as; None is the zero default.
/// </summary>
public enum StageObjectType
{
    None,
    Road,
    Floor,
    Building,
    StaticCollider,
    ReverseSide,
    HIT_ALWAYS,
}
