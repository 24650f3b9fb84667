/*
 * Contract for an event, with coroutine steps for init, opening, mode select, result, ending and
 * finish, and flags for open and first-time state.
 */
using System.Collections;
using System.Collections.Generic;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame
{
  internal interface IEventMain
  {
    /// <summary>
    /// Each step returns an IEnumerator, so its body only runs while a caller iterates it, for
    /// example as a Unity coroutine.
    /// </summary>
    IEnumerator Init(SystemEventDataBase systemEventData);
    IEnumerator Finish();
    IEnumerator PlayOpening();
    IEnumerator PlayResult(IResultInfo resultInfo);
    IEnumerator PlayModeSelect();
    IEnumerator PlayEnding();
    bool IsOpen { get; }
    bool IsFirstEvent { get; }
  }
}
