/*
 * Holds the networking session state: the mode, the local entry number, and per-entry connected
 * and entried flags. It also holds an approval countdown that starts at SetMode. Disconnects clear
 * only the connected flag and report through OnDisconnected.
 */
using UnityEngine;

public class NetworkingModulesDataAccess : MonoBehaviour, IDataAccessNetworkingModules
{
    public enum Mode { None, Single, Host, Server, Client }

    /// <summary>
    /// Entry numbers run from 0 to 5, and both flag arrays use this size.
    /// </summary>
    public const int MaxEntry = 6;

    [SerializeField] private float approvalSeconds = 60f;
    private readonly bool[] connected = new bool[MaxEntry];
    /// <summary>
    /// Stays true after a disconnect, so IsEntry remembers every entry ever connected.
    /// </summary>
    private readonly bool[] entried = new bool[MaxEntry];
    private float approvalStartTime;

    public Mode CurrentMode { get; private set; } = Mode.None;
    /// <summary>
    /// -1 means this side holds no entry.
    /// </summary>
    public int MyEntryNumber { get; private set; } = -1;

    public bool IsHost => CurrentMode == Mode.Host;
    public bool IsServer => CurrentMode == Mode.Server;
    public bool IsClient => CurrentMode == Mode.Client;
    public bool IsSingle => CurrentMode == Mode.Single;

    public int ConnectCount
    {
        get
        {
            int count = 0;
            foreach (var c in connected) if (c) count++;
            return count;
        }
    }

    /// <summary>
    /// Both checks return false for out-of-range numbers instead of throwing.
    /// </summary>
    public bool IsEntry(int entryNumber) => 0 <= entryNumber && entryNumber < MaxEntry && entried[entryNumber];
    public bool IsConnectClient(int entryNumber) => 0 <= entryNumber && entryNumber < MaxEntry && connected[entryNumber];

    public void SetMode(Mode mode, int myEntryNumber)
    {
        CurrentMode = mode;
        MyEntryNumber = myEntryNumber;
        // Each SetMode restarts the approval clock.
        approvalStartTime = Time.time;
    }

    public void Connect(int entryNumber)
    {
        // Indexes directly, so entryNumber must be 0 to 5.
        connected[entryNumber] = true;
        entried[entryNumber] = true;
    }

    /// <summary>An entry that was connected and is no more: the session tells both ends.</summary>
    public System.Action<int> OnDisconnected { get; set; }

    public void DisconnectClient(int entryNumber)
    {
        // A second disconnect of the same entry does nothing and fires nothing.
        if (!IsConnectClient(entryNumber)) return;
        connected[entryNumber] = false;
        OnDisconnected?.Invoke(entryNumber);
    }

    /// <summary>A client leaving its server: the session carries on without it.</summary>
    public System.Action OnLeftServer { get; set; }

    public void DisconnectFromServer()
    {
        if (IsClient) OnLeftServer?.Invoke();
    }

    /// <summary>
    /// Example: 60 seconds with 59.2 elapsed gives ceil(0.8) = 1; after that it reaches 0 and then
    /// goes negative, with no clamp.
    /// </summary>
    public int ApprovalRemainSec() => Mathf.CeilToInt(approvalSeconds - (Time.time - approvalStartTime));
}
