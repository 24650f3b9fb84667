/// <summary>
/// A jump point reporting through MlapiCanUse whether it can be used.
/// </summary>
public interface IBigJumpPoint
{
    bool MlapiCanUse();
}
