/*
 * Keeps a global list of simulated touches with at most one per id; SetTouch removes any touch
 * with that id and appends the new one, so the list stays in order of last update.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SubTouchSystem
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
        FunctionEnded,
    }

    public struct Touch
    {
        public int id;
        public TouchPhase phase;
        public Vector2 position;
    }

    static readonly List<Touch> s_Touches = new List<Touch>();

    /// <summary>
    /// Returns a fresh array copy, so callers cannot change the list through it.
    /// </summary>
    public static Touch[] touches => s_Touches.ToArray();

    public static void SetTouch(int id, TouchPhase phase, Vector2 position)
    {
        s_Touches.RemoveAll(t => t.id == id);
        s_Touches.Add(new Touch { id = id, phase = phase, position = position });
    }

    public static void Clear() => s_Touches.Clear();
}
