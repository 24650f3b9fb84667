/// <summary>
/// A shutter with a settable id and five network states, from Open to Broken.
/// </summary>
public interface ISwitchedShutter
{
    enum NetState
    {
        Open,
        Closing,
        Closed,
        Opening,
        Broken,
    }

    int Id { get; set; }
}
