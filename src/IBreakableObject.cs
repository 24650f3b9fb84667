/// <summary>
/// Exposes remaining LifePoint and takes damage as an int.
/// </summary>
public interface IBreakableObject
{
    int LifePoint { get; }
    void Damage(int damagePoint);
}
