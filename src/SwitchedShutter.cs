/*
 * A Unity component holding a shutter's Id, network state and hit count, with no logic.
 */
using UnityEngine;

public class SwitchedShutter : MonoBehaviour, ISwitchedShutter
{
    public int Id { get; set; }
    public ISwitchedShutter.NetState State { get; set; }
    public int HitCount { get; set; }
}
