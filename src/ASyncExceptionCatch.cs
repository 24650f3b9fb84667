using System;
using System.Threading.Tasks;
using UnityEngine;

// Awaits a task and logs any exception instead of letting it escape into a fire-and-forget caller.
public static class ASyncExceptionCatch
{
    public static async Task Await(Task task)
    {
        try
        {
            if (task != null) await task;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
