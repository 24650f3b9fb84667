// Layer masks of the battle scene; stage colliders sit on layer 9.
public enum GameMainLayerMask
{
    Collider = 1 << 9,
}
