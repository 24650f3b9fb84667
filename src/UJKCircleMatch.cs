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

    public const int MaxMatchCount = 2;
    public const float MatchingTime = 10f;

    string m_Group;
    string m_Code;
    float m_EndTime;

    public MatchData MyData { get; private set; }
    public List<Match> MatchList { get; } = new List<Match>();
    public int MatchCount => MatchList.Count;

    public static UJKCircleMatch AddComponent(GameObject go) => go.AddComponent<UJKCircleMatch>();

    void Join(string group, MatchData data)
    {
        EndMatching();
        Clear();
        m_Group = group;
        m_Code = XrpcServer.CircleJoin(group, JsonConvert.SerializeObject(data));
        data.match_code = Guid.Parse(m_Code);
        MyData = data;
        m_EndTime = Time.time + MatchingTime;
    }

    public void StartMatching(ClientMatchType type, GameConstants.MatchingRank rank, int power, int towerId, int floorNumber)
    {
        Join($"{type}_{towerId}", new MatchData { power = power, matching_rank = (int)rank, tower_id = towerId, floor_number = floorNumber });
    }

    public void StartSakasamaMatching(int towerId, int floorNumber)
    {
        Join($"{ClientMatchType.Sakasama}_{towerId}", new MatchData { tower_id = towerId, floor_number = floorNumber });
    }

    public bool IsMatchingFinish() => m_Group == null || MatchCount >= MaxMatchCount || Time.time >= m_EndTime;

    public void EndMatching()
    {
        if (m_Group != null)
        {
            XrpcServer.CircleLeave(m_Group, m_Code);
            m_Group = null;
        }
    }

    public void Clear()
    {
        MatchList.Clear();
        MyData = null;
    }

    void Update()
    {
        if (m_Group == null)
        {
            return;
        }
        MatchList.Clear();
        foreach (var member in XrpcServer.CircleMembers(m_Group).Where(m => m.code != m_Code).Take(MaxMatchCount))
        {
            var data = JsonConvert.DeserializeObject<MatchData>(member.data);
            data.match_code = Guid.Parse(member.code);
            MatchList.Add(new Match { data = data });
        }
    }

    void OnDestroy()
    {
        EndMatching();
    }
}
