/*
 * Holds a respawn callback taking an int, for other code to set and invoke.
 */
using System;

public class RespawnStore : IRespawnStore
{
    public Action<int> ServerOnRespawn { get; set; }
}
