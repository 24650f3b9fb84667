/*
 * A server callback raised with an entry number on respawn.
 */
using System;

public interface IRespawnStore
{
    Action<int> ServerOnRespawn { get; set; }
}
