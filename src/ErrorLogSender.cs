/*
 * Passes at most MaxSendCount error messages to the server log; later ones return false until
 * ClearSendCount.
 */
using UnityEngine;

public class ErrorLogSender : MonoBehaviour
{
    public const int MaxSendCount = 10;

    public int sendCount { get; private set; }

    public bool Send(string message)
    {
        if (sendCount >= MaxSendCount)
        {
            return false;
        }
        sendCount++;
        GameServer.XrpcServer.Log("error", message);
        return true;
    }

    public void ClearSendCount() => sendCount = 0;
}
