/*
 * Holds two settable delegates that listeners combine onto and invokers call.
 */
using System;
public class ClientCommandApplyEvent
{
    public Action<int, NetworkingPlayerInput> OnPlayerInputFixedUpdate { get; set; }
    public Action<bool> OnPlayerFixedUpdate { get; set; }
}
