/*
 * Tracks the lobby state of one networked battle match and decides when the caller's send and
 * update callbacks should run. It keeps the ready and connected counts, the remaining time, a
 * snapshot of each entry's player data, and what each client has reported receiving. The server
 * feeds client reports into ServerRecvHeartbeat and calls ServerHeartbeat every frame.
 * ServerHeartbeat throttles its resend callbacks to about once per second but reports lagging
 * clients on every call. Teams come from TeamMake, which either uses a fixed layout or lets
 * MatchingMlapiMatchingGroup split entries by the group tag and power stored earlier through
 * SetMatchingGroup.
 */
using System;
using static MatchingMlapiEntityDefines;
using static ChaseGame.GameConstants;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ChaseGame.UI;
using Inventory;

/// <summary>
/// The class never sends anything itself. Every network or UI effect goes through an Action the
/// caller passes in, and this class only decides whether and when to invoke it.
/// </summary>
public class MatchingMlapiEntity : IDisposable
{
    /// <summary>
    /// Holds the Time.time of the last throttled server beat. Because it starts at 0, the first
    /// beat fires once Time.time passes one second.
    /// </summary>
    private float _lastServerBeatTime = 0.0f;
    private float _lastClientBeatTime = 0.0f;
    /// <summary>
    /// The interval is in seconds, and the check is strict, so a beat fires only when more than 1.0
    /// s has elapsed.
    /// </summary>
    private const float s_serverBeatTime = 1.0f;
    private const float s_clientBeatTime = 1.0f;



    public int MatchId { get; set; }
    private int _connectedCount = 0;
    private int _readyCount = 0;
    /// <summary>
    /// Starts at int.MaxValue so that the first real value passed to TimeRemain always counts as a
    /// change and fires onChange.
    /// </summary>
    private int _timeRemain = int.MaxValue;
    private MatchingMlapiMatchingGroup _matchingGroup = null;
    /// <summary>
    /// Indexed by entry number. Each slot holds what that client last reported: fix state, stage
    /// arrival, and the customize revision it holds for every entry.
    /// </summary>
    private ClientDataReached[] _playerDataReacheds = null;
    /// <summary>
    /// Holds the last applied player data per entry. A slot that was never applied keeps CharaId 0,
    /// which NonPlayerCharacters and the rank methods treat as a non-player entry.
    /// </summary>
    private CheckData[] _pData = null;
    private IDataAccessNetworkingModules _netModule = null;

    /// <summary>
    /// Allocates one object per entry slot, so later indexed lookups never find a null element
    /// while the entity is alive.
    /// </summary>
    public MatchingMlapiEntity(IDataAccessNetworkingModules nm)
    {
        _netModule = nm;
        _matchingGroup = new MatchingMlapiMatchingGroup();
        _playerDataReacheds = new ClientDataReached[Define.BATTLE_MAX_ENTRY_NUMBER];
        for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            _playerDataReacheds[i] = new ClientDataReached();
        }
        _pData = new CheckData[Define.BATTLE_MAX_ENTRY_NUMBER];
        for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            _pData[i] = new CheckData();
        }
    }
    /// <summary>
    /// Drops every reference. Methods that index the arrays or use the network module will throw
    /// after this, so callers must not use the entity once it has been disposed.
    /// </summary>
    public void Dispose()
    {
        Debug.Log($"{GetType()} Dispose");
        _netModule = null;
        _pData = null;
        _playerDataReacheds = null;
        if(null != _matchingGroup)
        {
            _matchingGroup.Dispose();
            _matchingGroup = null;
        }
    }
    /// <summary>
    /// Any readyType other than Oni, including values reached only through default, gives a =
    /// Chaser and b = Getter. Oni swaps the two roles.
    /// </summary>
    public void ReadyRoles(ReadyType readyType, out Role aRole, out Role bRole)
    {
        switch (readyType)
        {
            case ReadyType.Player:
            case ReadyType.Harry:
            default:
                aRole = Role.Chaser;
                bRole = Role.Getter;
                break;

            case ReadyType.Oni:
                aRole = Role.Getter;
                bRole = Role.Chaser;
                break;
        }
    }
    /// <summary>
    /// onChange fires only when the ready or connected count differs from the stored value.
    /// Repeating the same pair is silent.
    /// </summary>
    public void ReadyCount(int readyCount, int connectedCount, int memberCount, Action onChange)
    {
        if (!_readyCount.Equals(readyCount) ||
            !_connectedCount.Equals(connectedCount)
            )
        {
            _readyCount = readyCount;
            _connectedCount = connectedCount;
            onChange?.Invoke();
        }
    }
    /// <summary>
    /// onHarry fires on every change that lands at 30 or below. For example, 31→30 fires it, 30→29
    /// fires it again, and a repeated 29 fires nothing because the outer check fails.
    /// </summary>
    public void TimeRemain(int timeRemain, Action onChange, Action onHarry)
    {
        if (!_timeRemain.Equals(timeRemain))
        {
            _timeRemain = timeRemain;
            onChange?.Invoke();
            if (_timeRemain <= 30)
            { 
                onHarry?.Invoke();
            }
        }
    }
    /// <summary>
    /// Only stores the tag and power. Nothing is computed until TeamMake runs with
    /// TestModeMatchingGroup. entryNumber must lie within the entry range.
    /// </summary>
    public void SetMatchingGroup(int entryNumber, string mg, int power)
    {
        _matchingGroup.SetSetting(entryNumber, mg, power);
    }
    /// <summary>
    /// serverSetTeam is called once for each entry index in the chosen layout. Any value of tm not
    /// listed below falls into default and assigns nothing.
    /// </summary>
    public void TeamMake(E_TeamMake tm, Action<int, BattleTeamDefs.EntryTeam> serverSetTeam)
    {
        Debug.Log($"{GetType()} TeamMake tm:{tm}");
        switch(tm)
        {
            default:
                break;

            // Runs the grouping algorithm first, then reports the team it wrote for each entry.
            case E_TeamMake.TestModeMatchingGroup:
                _matchingGroup.MakeUp();
                for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
                {
                    var team = _matchingGroup.Teams[i];
                    serverSetTeam?.Invoke(i, team);
                }
                break;

            // Entries 0–2 go to Team A and every later index goes to Team B.
            case E_TeamMake.AAABBB:
                for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
                {
                    var team = (i < 3) ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB;
                    serverSetTeam?.Invoke(i, team);
                }
                break;

            // Even indices go to Team A and odd indices to Team B. For example, 0, 2 and 4 are A,
            // while 1, 3 and 5 are B.
            case E_TeamMake.ABABAB:
                for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
                {
                    var team = (i % 2 == 0) ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB;
                    serverSetTeam?.Invoke(i, team);
                }
                break;
        }
    }
    /// <summary>
    /// An out-of-range entry number is logged and ignored, so one bad report cannot touch another
    /// slot.
    /// </summary>
    public void ServerRecvHeartbeat(int entryNumber, bool isFix, bool isStageReached, ushort[] customizeRevision)
    {
        if (entryNumber < 0 || entryNumber >= _playerDataReacheds.Length)
        {
            Debug.LogWarning($"{GetType()} ServerRecvHeartbeat invalid en:{entryNumber}");
            return;
        }
        ClientDataReached oDateReached = _playerDataReacheds[entryNumber];
        oDateReached.isFix = isFix;
        oDateReached.isStageReached = isStageReached;
        string log = "";
        // Copies only the shorter of the two lengths. A null array copies nothing and leaves the
        // old revisions in place, and a 4-element array updates only the first 4 slots.
        int revCount = (null == customizeRevision) ? 0 : Math.Min(customizeRevision.Length, oDateReached.customizeRevision.Length);
        for(var i=0;i< revCount;i++)
        {
            oDateReached.customizeRevision[i] = customizeRevision[i];
            log += $"{customizeRevision[i]} ";
        }
        Debug.Log($"{GetType()} ServerRecvHeartbeat en:{entryNumber} fix:{isFix} stage:{isStageReached} customize:{log}");
    }
    /// <summary>
    /// Returns a bit mask with bit i set for each connected client that has not reported reaching
    /// the stage. On the host, slot 0 is skipped. For example, if clients 1 and 3 are lagging, the
    /// result is 0xA.
    /// </summary>
    private int isServerNeedSendStage()
    {
        int flag = 0;
        for(var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            if((_netModule.IsHost) && i==0) { continue; }
            if(_netModule.IsConnectClient(i) && !_playerDataReacheds[i].isStageReached)
            {
                flag |= 1 << i;
            }
        }
        return flag;
    }
    /// <summary>
    /// Builds the same kind of mask, but a bit is set when a connected client's stored revision for
    /// entryNumber's customize differs from rev. That tells the caller that entry's customize must
    /// be sent again.
    /// </summary>
    private int isServerNeedSendCustomize(int entryNumber, ushort rev)
    {
        int flag = 0;

        for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            if ((_netModule.IsHost) && i == 0) { continue; }
            if (_netModule.IsConnectClient(i) && !_playerDataReacheds[i].customizeRevision[entryNumber].Equals(rev))
            {
                flag |= 1 << i;
            }
        }
        return flag;
    }
    /// <summary>
    /// Marks each connected client that is not fully caught up: either it has not reached the
    /// stage, or for some connected entry e its revision differs from customizeRevision[e]. Unlike
    /// the two send checks, slot 0 is not skipped here.
    /// </summary>
    private int ClientNotReachedFlag(ushort[] customizeRevision)
    {
        int flag = 0;
        for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            if (_netModule.IsConnectClient(i))
            {
                if (!_playerDataReacheds[i].isStageReached)
                {
                    flag |= 1 << i;
                }
                else
                {
                    bool isDif = false;
                    for (var e = 0; e < _playerDataReacheds[i].customizeRevision.Length; e++)
                    {
                        if (_netModule.IsConnectClient(e) && !_playerDataReacheds[i].customizeRevision[e].Equals(customizeRevision[e]))
                        {
                            isDif = true;
                            break;
                        }
                    }
                    if (isDif)
                    {
                        flag |= 1 << i;
                    }
                }
            }
        }
        return flag;
    }
    /// <summary>
    /// Returns true when every connected client has reported fix, and also when no client is
    /// connected at all.
    /// </summary>
    private bool serverIsAllFix()
    {
        for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            if(_netModule.IsConnectClient(i) && !_playerDataReacheds[i].isFix)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// customizeRevision is indexed by entry number and must have at least BATTLE_MAX_ENTRY_NUMBER
    /// elements. Stage resend, then per-entry customize resends, then the heartbeat itself run only
    /// inside the one-second window, in that order.
    /// </summary>
    public void ServerHeartbeat(
        ushort[] customizeRevision,
        Action sendStage,
        Action<int> sendPlayerCustom,
        Action sendHeartbeat,
        Action<bool, int> notReachedPlayerCount)
    {
        // For example, with a last beat at 10.0 and Time.time at 11.2, the gap of 1.2 exceeds 1.0,
        // so the block runs and the timestamp moves to 11.2.
        if (s_serverBeatTime < (Time.time - _lastServerBeatTime))
        {
            _lastServerBeatTime = Time.time;
            var nStage = isServerNeedSendStage();
            if ( nStage!= 0)
            {
                Debug.Log($"{GetType()} ServerHeartbeat send stage. nreached:{nStage.ToString("X")}");
                sendStage?.Invoke();
            }
            for (var i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
            {
                var nCustomize = isServerNeedSendCustomize(i, customizeRevision[i]);
                if (nCustomize!=0)
                {
                    Debug.Log($"{GetType()} ServerHeartbeat send customize. en:{i} nreached:{nCustomize.ToString("X")}");
                    sendPlayerCustom?.Invoke(i);
                }
            }
            sendHeartbeat?.Invoke();
        }

        // This runs on every call, outside the throttle, so the caller's lagging-client display
        // updates each frame even between resends.
        int flgReacheClient = ClientNotReachedFlag(customizeRevision);
        bool isAllFix = serverIsAllFix();
        notReachedPlayerCount?.Invoke(isAllFix, flgReacheClient);
    }
    /// <summary>
    /// Has the same strict one-second throttle as the server side, but uses its own timestamp, so
    /// client and server beats never block each other.
    /// </summary>
    public void ClientHeartbeat(Action beat)
    {
        if (s_clientBeatTime < (Time.time - _lastClientBeatTime))
        {
            _lastClientBeatTime = Time.time;
            beat?.Invoke();
        }
    }
    /// <summary>
    /// Compares against the stored snapshot first and copies only on a difference. Repeated
    /// identical data therefore never fires onChange. entryNumber is not range-checked here.
    /// </summary>
    public void ApplyPlayerCustomize(int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData pData, Action onChange)
    {
        if (!_pData[entryNumber].Equals(pData))
        {
            _pData[entryNumber].Copy(pData);
            onChange?.Invoke();
        }
    }
    /// <summary>
    /// Calls back for every slot whose CharaId is zero or negative, including slots that never
    /// received player data.
    /// </summary>
    public void NonPlayerCharacters(Action<int> callbackNPC)
    {
        for (int iLoop = 0; iLoop < Define.BATTLE_MAX_ENTRY_NUMBER; iLoop++)
        {
            int iCharaID = _pData[iLoop].CharaId;
            if (0 >= iCharaID)
            {
                callbackNPC(iLoop);
            }
        }
    }
    /// <summary>
    /// Averages the ranks of entries with a positive CharaId, using integer division that
    /// truncates. For example, ranks 3 and 4 give 7 / 2 = 3. With no such entries it returns
    /// RANK_0001, which avoids dividing by zero.
    /// </summary>
    public MatchingRank GetAverageMatchingRank()
    {
        int nSum = 0;
        int nCount = 0;
        for (int iLoop = 0; iLoop < Define.BATTLE_MAX_ENTRY_NUMBER; iLoop++)
        {
            if (_pData[iLoop].CharaId > 0)
            {
                nSum += (int)_pData[iLoop].MatchingRank;
                ++nCount;
            }
        }
        if (0 == nCount)
        {
            return MatchingRank.RANK_0001;
        }
        return (MatchingRank)(nSum / nCount);
    }
    /// <summary>
    /// Starts at RANK_0014 and lowers it for each entry with a positive CharaId. If no entry
    /// qualifies, RANK_0014 itself is returned.
    /// </summary>
    public MatchingRank GetMinMatchingRank()
    {
        MatchingRank mrMin = MatchingRank.RANK_0014;
        for (uint i = 0; i < Define.BATTLE_MAX_ENTRY_NUMBER; i++)
        {
            if (_pData[i].CharaId > 0)
            {
                MatchingRank mr = _pData[i].MatchingRank;
                if ((int)mrMin > (int)mr)
                {
                    mrMin = mr;
                }
            }
        }
        return mrMin;
    }

    /// <summary>
    /// Per-client acknowledgement state. customizeRevision[e] is the revision of entry e's
    /// customize that this client reported holding.
    /// </summary>
    private class ClientDataReached 
    {
        public bool isFix;
        public bool isStageReached;
        public ushort[] customizeRevision;

        public ClientDataReached()
        {
            isFix = false;
            isStageReached = false;
            customizeRevision = new ushort[Define.BATTLE_MAX_ENTRY_NUMBER];
            for (var i = 0; i < customizeRevision.Length; i++)
            {
                customizeRevision[i] = 0;
            }
        }
        /// <summary>
        /// Compares only the first cr.Length elements, so cr must not be longer than the stored
        /// array.
        /// </summary>
        public bool IsEqualCustomizeRevision(ushort[] cr)
        {
            for(var i=0; i<cr.Length;i++)
            {
                if (!cr[i].Equals(customizeRevision[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// A private snapshot of one entry's player data, kept so ApplyPlayerCustomize can detect
    /// changes by value.
    /// </summary>
    private class CheckData : IMatchingPlayerDataStore.IMatchingPlayerData
    {
        private string _groupId;
        private MatchingRank _matchingRank;
        private int _power = 0;
        private int _charaID = 0;
        private string _name = null;
        private bool _hideName = false;
        private bool _isHuman = false;
        private int _titleID = 0;
        private CharacterModelCustomize _customize = null;
        private int _uSkillID;
        private int _cSkillID;
        private int _uSkillLevel = 0;
        private int _cSkillLevel = 0;
        private int _uAbilityID;
        private int _cAbility1ID;
        private int _cAbility2ID;
        private int _uAbilityLevel = 0;
        private int _cAbility1Level = 0;
        private int _cAbility2Level = 0;
        /// <summary>
        /// Both chat arrays are fixed at 8 entries. Copy and Equals loop over exactly 8, so the
        /// source arrays must have at least 8 elements.
        /// </summary>
        private int[] _chaserChatIDs = new int[8];
        private int[] _getterChatIDs = new int[8];
        private ushort _comId = 0;
        private bool _isBurst = false;

        #region method

        public string GroupId => _groupId;
        public MatchingRank MatchingRank => _matchingRank;
        public int Power => _power;
        public int CharaId => _charaID;
        public string Name => _name;
        public bool HideName => _hideName;
        public bool IsHuman => _isHuman;
        public int TitleId => _titleID;
        public CharacterModelCustomize Customize => _customize;
        public int USkillId => _uSkillID;
        public int CSkillId => _cSkillID;
        public int USkillLevel => _uSkillLevel;
        public int CSkillLevel => _cSkillLevel;
        public int UAbilityId => _uAbilityID;
        public int CAbility1Id => _cAbility1ID;
        public int CAbility2Id => _cAbility2ID;
        public int UAbilityLevel => _uAbilityLevel;
        public int CAbility1Level => _cAbility1Level;
        public int CAbility2Level => _cAbility2Level;
        public int[] ChaserChatIds => _chaserChatIDs;
        public int[] GetterChatIds => _getterChatIDs;
        public ushort ComId => _comId;
        public bool IsBurst => _isBurst;

        /// <summary>
        ///   <para>Copy data.</para>
        /// </summary>
        public void Copy(IMatchingPlayerDataStore.IMatchingPlayerData data)
        {
            // Fills every field from data. data.Name must be non-null because string.Copy throws
            // on null, and data.Customize must be non-null because it is cloned.
            this._groupId = data.GroupId;
            this._matchingRank = data.MatchingRank;
            this._power = data.Power;
            this._charaID = data.CharaId;
            this._name = string.Copy(data.Name);
            this._hideName = data.HideName;
            this._isHuman = data.IsHuman;
            this._titleID = data.TitleId;
            // Cloning gives the snapshot its own customize object, so later edits to the source
            // cannot silently make the two compare equal.
            this._customize = data.Customize.Clone();
            this._uSkillID = data.USkillId;
            this._cSkillID = data.CSkillId;
            this._uSkillLevel = data.USkillLevel;
            this._cSkillLevel = data.CSkillLevel;
            this._uAbilityID = data.UAbilityId;
            this._cAbility1ID = data.CAbility1Id;
            this._cAbility2ID = data.CAbility2Id;
            this._uAbilityLevel = data.UAbilityLevel;
            this._cAbility1Level = data.CAbility1Level;
            this._cAbility2Level = data.CAbility2Level;
            // Element-wise copy into this object's own arrays, so the snapshot never shares array
            // instances with the source.
            for (int iLoop = 0; iLoop < 8; iLoop++)
            {
                this.ChaserChatIds[iLoop] = data.ChaserChatIds[iLoop];
                this.GetterChatIds[iLoop] = data.GetterChatIds[iLoop];
            }
            this._comId = data.ComId;
            this._isBurst = data.IsBurst;
        }

        /// <summary>
        ///   <para>Equals data.</para>
        /// </summary>
        public bool Equals(IMatchingPlayerDataStore.IMatchingPlayerData data)
        {
            // Checks the scalar fields first, then Customize through its own Equals, then both
            // chat arrays. The first difference found returns false.
            if (!string.Equals(this.GroupId, data.GroupId) ||
                !this.MatchingRank.Equals(data.MatchingRank) ||
                !this.Power.Equals(data.Power) ||
                !this.CharaId.Equals(data.CharaId) ||
                !string.Equals(this.Name, data.Name) ||
                !this.HideName.Equals(data.HideName) ||
                !this.IsHuman.Equals(data.IsHuman) ||
                !this.TitleId.Equals(data.TitleId) ||
                !this.USkillId.Equals(data.USkillId) ||
                !this.CSkillId.Equals(data.CSkillId) ||
                !this.USkillLevel.Equals(data.USkillLevel) ||
                !this.CSkillLevel.Equals(data.CSkillLevel) ||
                !this.UAbilityId.Equals(data.UAbilityId) ||
                !this.CAbility1Id.Equals(data.CAbility1Id) ||
                !this.CAbility2Id.Equals(data.CAbility2Id) ||
                !this.UAbilityLevel.Equals(data.UAbilityLevel) ||
                !this.CAbility1Level.Equals(data.CAbility1Level) ||
                !this.CAbility2Level.Equals(data.CAbility2Level) ||
                !this.ComId.Equals(data.ComId) ||
                !this.IsBurst.Equals(data.IsBurst)
                )
            {
                return false;
            }
            if (!this.Customize.Equals(data.Customize))
            {
                return false;
            }
            for (int iLoop = 0; iLoop < 8; iLoop++)
            {
                if (!this.ChaserChatIds[iLoop].Equals(data.ChaserChatIds[iLoop]) || !this.GetterChatIds[iLoop].Equals(data.GetterChatIds[iLoop]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion /method
    }
}
/// <summary>
/// Stores a group tag and a power value per entry, and MakeUp splits the entries into Team A and
/// Team B from them. Teams exposes the internal array, which holds the enum default for each entry
/// until MakeUp has run.
/// </summary>
public class MatchingMlapiMatchingGroup : IDisposable
{
    private BattleTeamDefs.EntryTeam[] _teams = null;
    /// <summary>
    /// Every tag defaults to "none", which MakeUp treats as an entry without a group.
    /// </summary>
    private string[] _settings = null;
    private int[] _power = null;
    public BattleTeamDefs.EntryTeam[] Teams => _teams;

    public MatchingMlapiMatchingGroup()
    {
        _teams = new BattleTeamDefs.EntryTeam[Define.BATTLE_MAX_ENTRY_NUMBER];
        _settings = new string[Define.BATTLE_MAX_ENTRY_NUMBER];
        _power = new int[Define.BATTLE_MAX_ENTRY_NUMBER];
        for (var i = 0; i < _settings.Length; i++)
        {
            _settings[i] = "none";
        }
    }
    public void Dispose()
    {
        _teams = null;
        _settings = null;
        _power = null;
    }
    /// <summary>
    /// entryNumber must be within 0..BATTLE_MAX_ENTRY_NUMBER-1, since it indexes both arrays
    /// directly.
    /// </summary>
    public void SetSetting(int entryNumber, string mg, int power)
    {
        _settings[entryNumber] = mg;
        _power[entryNumber] = power;
    }
    /// <summary>
    /// Cuts the tag at the last "_nogathered" and drops everything from there on, returning true
    /// when it was found. For example, "X_nogathered" gives ("X", true) and "X" gives ("X", false).
    /// </summary>
    private (string, bool) trimGather(string tag)
    {
        var index = tag.LastIndexOf("_nogathered");
        bool b = false;
        if (0 <= index)
        {
            tag = tag.Substring(0, index);
            b = true;
        }
        return (tag,b);
    }
    /// <summary>
    /// Places entries in three phases: real groups, then "none" entries, then whatever is left.
    /// Each phase skips entries already marked in addData, and each works against a cap of three
    /// per side.
    /// </summary>
    public void MakeUp()
    {
        bool[] addData = new bool[_settings.Length];

        Dictionary<string, int> mm = new Dictionary<string, int>();
        int commonCount = 0;
        bool isStrongCommonBalance = false;
        // Counts how many entries share each trimmed tag. Any "_nogathered" suffix switches on
        // strong balancing. commonCount counts every tag that is not exactly "COM", and that
        // includes "none".
        foreach (string s in _settings)
        {
            var mg = trimGather(s);
            var tag = mg.Item1;
            if (mg.Item2)
            {
                isStrongCommonBalance = true;
            }
            if (mm.ContainsKey(tag))
            {
                mm[tag]+=1;
            }
            else
            {
                mm.Add(tag, 1);
            }
            if (tag.CompareTo("COM") != 0)
            {
                commonCount++;
            }
        }
        // More than three non-"COM" tags also switches on strong balancing.
        if(3 < commonCount)
        {
            isStrongCommonBalance = true;
        }
        // Orders group tags by member count, largest first. OrderByDescending is stable, so tied
        // tags keep the order in which they first appeared. Tags starting with "none" and the
        // exact tag "COM" are excluded.
        var groups = mm.OrderByDescending(_item => _item.Value).Select(_item => _item.Key).Where(_item => !_item.StartsWith("none") && (_item.CompareTo("COM") != 0));
        int scoreA = 0;
        int scoreB = 0;
        List<int> entryA = new List<int>();
        List<int> entryB = new List<int>();

        // Each group starts on the side with fewer entries, A on a tie, and switches side when the
        // current one already has three. For example, a 4-member group on empty sides puts three
        // on A and the fourth on B.
        foreach (var k in groups)
        {
            bool isTeamA = false;
            if (entryA.Count <= entryB.Count) {
                isTeamA = true;
            }
            for (int i = 0; i < _settings.Length; i++)
            {
                var trimmed = trimGather(_settings[i]);
                var t = trimmed.Item1;
                if (t.CompareTo(k) == 0)
                {
                    if (isTeamA && (3 <= entryA.Count))
                    {
                        isTeamA = false;
                        Debug.Log($"{GetType()} TeamA member over");
                    }
                    else
                    if (!isTeamA && (3 <= entryB.Count))
                    {
                        isTeamA = true;
                        Debug.Log($"{GetType()} TeamB member over");
                    }
                    if (isTeamA)
                    {
                        entryA.Add(i);
                        scoreA += _power[i];
                        addData[i] = true;
                        Debug.Log($"{GetType()} Add TeamA {i} {k} {_power[i]} {scoreA}");

                    }
                    else
                    {
                        entryB.Add(i);
                        scoreB += _power[i];
                        addData[i] = true;
                        Debug.Log($"{GetType()} Add TeamB {i} {k} {_power[i]} {scoreB}");
                    }
                }
            }
        }

        // Selects unplaced entries whose raw setting starts with "none", so "none_nogathered" is
        // included, strongest power first.
        var dataNotFixEntryNumbers = addData.Select((_item, _index) => new { isFix = _item, power = _power[_index], index = _index }).Where(_item => !_item.isFix && _settings[_item.index].StartsWith("none")).OrderByDescending(_item => _item.power);
        if (dataNotFixEntryNumbers.Any())
        {
            // In strong balancing, a full side forces the other side. Otherwise the entry goes to
            // the lower-score side, then shifts if the count gap disagrees. For example, with A
            // holding 2 entries and score 10 and B holding 1 and score 20, score picks A, but the
            // gap of 1 moves the entry to B.
            if (isStrongCommonBalance)
            {
                foreach (var k in dataNotFixEntryNumbers)
                {
                    bool isTeamA;
                    if (3 <= entryA.Count) {
                        isTeamA = false;
                    }else
                    if (3 <= entryB.Count)
                    {
                        isTeamA = true;
                    }      
                    else
                    if (scoreA <= scoreB)
                    {
                        isTeamA = true;
                    }
                    else
                    {
                        isTeamA = false;
                    }
                    var ed = entryA.Count - entryB.Count;
                    if (isTeamA && (1 <= ed) && (entryA.Count < 3))
                    {
                        isTeamA = false;
                    }
                    else
                    if (!isTeamA && (ed <= -1) && (entryB.Count < 3))
                    {
                        isTeamA = true;
                    }

                    if (isTeamA)
                    {
                        entryA.Add(k.index);
                        scoreA += k.power;
                        addData[k.index] = true;
                        Debug.Log($"{GetType()} Add TeamA {k.index} {_settings[k.index]} {k.power} {scoreA}");
                        
                    }
                    else
                    {
                        entryB.Add(k.index);
                        scoreB += k.power;
                        addData[k.index] = true;
                        Debug.Log($"{GetType()} Add TeamB {k.index} {_settings[k.index]} {k.power} {scoreB}");
                    }
                }
            }
            else
            {
                // Without strong balancing, Team A is filled up to three and every later entry
                // goes to B.
                foreach (var k in dataNotFixEntryNumbers)
                {
                    bool isTeamA;
                    if (entryA.Count < 3) {
                        isTeamA = true;
                    }
                    else
                    {
                        isTeamA = false;
                    }
                    if (isTeamA)
                    {
                        entryA.Add(k.index);
                        scoreA += k.power;
                        addData[k.index] = true;
                        Debug.Log($"{GetType()} Add TeamA {k.index} {_settings[k.index]} {k.power} {scoreA}");

                    }
                    else
                    {
                        entryB.Add(k.index);
                        scoreB += k.power;
                        addData[k.index] = true;
                        Debug.Log($"{GetType()} Add TeamB {k.index} {_settings[k.index]} {k.power} {scoreB}");
                    }
                }
            }
        }

        // Takes every entry still unplaced, such as "COM" entries, strongest first. The chosen
        // side is the non-full one, or the lower-score side when neither is full.
        foreach (var k in addData.Select((_item, _index) => new { isFix = _item, power = _power[_index], index = _index }).Where(_item => !_item.isFix).OrderByDescending(_item => _item.power))
        {
            bool isTeamA;
            if (3 <= entryA.Count) {
                isTeamA = false;
            }
            else
            if (3 <= entryB.Count)
            {
                isTeamA = true;
            }
            else if (scoreA <= scoreB)
            {
                isTeamA = true;
            }
            else
            {
                isTeamA = false;
            }

            if (isTeamA)
            {
                entryA.Add(k.index);
                scoreA += k.power;
                addData[k.index] = true;
                Debug.Log($"{GetType()} Add TeamA {k.index} {_settings[k.index]} {k.power} {scoreA}");

            }
            else
            {
                entryB.Add(k.index);
                scoreB += k.power;
                addData[k.index] = true;
                Debug.Log($"{GetType()} Add TeamB {k.index} {_settings[k.index]} {k.power} {scoreB}");
            }
        }

        string sl = $"{GetType()} A:";
        foreach (var a in entryA)
        {
            sl += $"{a} ";
        }
        Debug.Log(sl);

        sl = $"{GetType()} B:";
        foreach (var b in entryB)
        {
            sl += $"{b} ";
        }
        Debug.Log(sl);


        // By this point each entry sits in exactly one list, because the last phase takes every
        // unplaced index. So every slot of _teams is overwritten.
        foreach (var a in entryA)
        {
            _teams[a] = BattleTeamDefs.EntryTeam.TeamA;
        }
        foreach(var b in entryB)
        {
            _teams[b] = BattleTeamDefs.EntryTeam.TeamB;
        }
    }


}
