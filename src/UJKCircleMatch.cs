using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using GameServer;
using Newtonsoft.Json;
using UnityEngine;

public class UJKCircleMatch : MonoBehaviour
{
    public enum ClientMatchType
    {
        Burst,
        Sakasama,
    }

    public class MatchData
    {
        public Guid match_code;
        public int power;
        public int matching_rank;
        public int tower_id;
        public int floor_number;
    }

    public class Match
    {
        public MatchData data;
    }

    // Others who may join one player's circle: three cabinets play together at most.
    public const int MaxMatchCount = 2;

    string m_Circle;
    string m_Code;

    // The player's own entry; match_code is the circle's code, the same for every member, so it serves as the group's nonce.
    public MatchData MyData { get; private set; }
    // The other members of the circle, kept as they were when the circle closed.
    public List<Match> MatchList { get; } = new List<Match>();
    public int MatchCount => MatchList.Count;

    public static UJKCircleMatch AddComponent(GameObject go) => go.AddComponent<UJKCircleMatch>();

    void Join(string key, MatchData data)
    {
        Clear();
        (m_Circle, m_Code) = XrpcServer.CircleJoin(key, JsonConvert.SerializeObject(data), MaxMatchCount + 1);
        data.match_code = Guid.Parse(m_Circle);
        MyData = data;
        Refresh();
    }

    public void StartMatching(ClientMatchType type, GameConstants.MatchingRank rank, int power, int towerId, int floorNumber)
    {
        Join($"{type}_{towerId}", new MatchData { power = power, matching_rank = (int)rank, tower_id = towerId, floor_number = floorNumber });
    }

    public void StartSakasamaMatching(int towerId, int floorNumber)
    {
        Join($"{ClientMatchType.Sakasama}_{towerId}", new MatchData { tower_id = towerId, floor_number = floorNumber });
    }

    // Matching is over once the circle is closed, by this player or another member.
    public bool IsMatchingFinish() => m_Circle == null || XrpcServer.CircleIsClosed(m_Circle);

    // Closes the circle: nobody joins any more, and the members stay as they are.
    public void EndMatching()
    {
        if (m_Circle != null && !XrpcServer.CircleIsClosed(m_Circle))
        {
            Refresh();
            XrpcServer.CircleClose(m_Circle);
        }
    }

    // Leaves the circle.
    public void Clear()
    {
        if (m_Code != null)
        {
            XrpcServer.CircleLeave(m_Code);
        }
        m_Circle = m_Code = null;
        MatchList.Clear();
        MyData = null;
    }

    void Refresh()
    {
        MatchList.Clear();
        foreach (var member in XrpcServer.CircleMembers(m_Circle).Where(m => m.code != m_Code).Take(MaxMatchCount))
        {
            var data = JsonConvert.DeserializeObject<MatchData>(member.data);
            data.match_code = MyData.match_code;
            MatchList.Add(new Match { data = data });
        }
    }

    void Update()
    {
        if (m_Circle != null && !XrpcServer.CircleIsClosed(m_Circle))
        {
            Refresh();
        }
    }

    void OnDestroy()
    {
        Clear();
    }
}
