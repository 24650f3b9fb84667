/*
 * Declares a disposable entity type and an empty companion class.
 */
using System;
using UnityEngine;

public class BattleEntity : IDisposable
{
    /// <summary>
    /// The body is empty, so calling it repeatedly has no effect.
    /// </summary>
    public void Dispose()
    {
    }
}

public class BattleEntityDefines
{
}
