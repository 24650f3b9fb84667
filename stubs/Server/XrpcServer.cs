// Stand-in for the game's XRPC server, in-process: cards, check-in/out, user data, system data, rankings, gacha draws and circle matching.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class CardRecord
    {
        public string refid;
        public string dataid;
        public string pin;
        public bool binded;
        public bool expired;
    }

    public class CircleMember
    {
        public string circle;
        public string code;
        public string data;
    }

    public static class XrpcServer
    {
        public const int StatusNotRegistered = 110;
        public static string SystemDataPath = Path.Combine(AppContext.BaseDirectory, "Data", "Server", "SystemData.json");
        public static Random Rng = new Random();
        public static string LocationId = "LOCAL0001";
        public static readonly List<(string kind, string json)> Logs = new List<(string kind, string json)>();

        static readonly Dictionary<string, CardRecord> cards = new Dictionary<string, CardRecord>();
        static readonly Dictionary<string, string> userData = new Dictionary<string, string>();
        static readonly Dictionary<string, List<JObject>> receipts = new Dictionary<string, List<JObject>>();
        static readonly Dictionary<string, string> checkedIn = new Dictionary<string, string>();
        static readonly Dictionary<string, (DateTime day, int count)> loginBonus = new Dictionary<string, (DateTime day, int count)>();
        static readonly Dictionary<string, List<CircleMember>> circles = new Dictionary<string, List<CircleMember>>();
        static readonly HashSet<string> closedCircles = new HashSet<string>();
        static JObject systemData;
        static int serial;

        public static void Reset()
        {
            cards.Clear(); userData.Clear(); Logs.Clear(); receipts.Clear(); loginBonus.Clear(); checkedIn.Clear(); circles.Clear(); closedCircles.Clear(); systemData = null;
        }

        // The server's clock; only a test's own call moves it (Skew), to reach the next day of a daily cycle or an event's period.
        public static TimeSpan Skew;
        public static DateTimeOffset Now => DateTimeOffset.UtcNow + Skew;

        // Card management: 0 and the record when known, 110 when the card has no registration yet.
        public static int Inquire(string cardKey, out CardRecord record)
        {
            return cards.TryGetValue(cardKey, out record) ? 0 : StatusNotRegistered;
        }

        public static CardRecord Register(string cardKey, string pin)
        {
            if (!cards.TryGetValue(cardKey, out var record))
            {
                serial++;
                record = cards[cardKey] = new CardRecord { refid = "REF" + serial.ToString("D8"), dataid = "DAT" + serial.ToString("D8") };
            }
            record.pin = pin ?? record.pin;
            record.binded = true;
            record.expired = false;
            return record;
        }

        public static bool Bind(string refid)
        {
            var record = cards.Values.FirstOrDefault(r => r.refid == refid);
            if (record == null) return false;
            record.binded = true;
            record.expired = false;
            return true;
        }

        public static bool CheckPin(string cardKey, string pin) => cards.TryGetValue(cardKey, out var r) && r.pin == pin;

        // A player is in one place at a time: check-in fails while another location holds the refid.
        public static bool CheckIn(string refid, string location)
        {
            if (refid == null || checkedIn.TryGetValue(refid, out var at) && at != location) return false;
            checkedIn[refid] = location;
            return true;
        }

        public static void CheckOut(string refid, string location)
        {
            if (refid != null && checkedIn.TryGetValue(refid, out var at) && at == location) checkedIn.Remove(refid);
        }

        public static string Load(string refid) => refid != null && userData.TryGetValue(refid, out var json) ? json : null;

        // Saves the player's data; the ghids listed in receivedGhids are taken off the player's pending receipts.
        public static bool Save(string refid, string json, IEnumerable<string> receivedGhids)
        {
            if (string.IsNullOrEmpty(refid)) return false;
            userData[refid] = json;
            if (receivedGhids != null && receipts.TryGetValue(refid, out var list))
            {
                var done = new HashSet<string>(receivedGhids);
                list.RemoveAll(r => done.Contains((string)r["ghid"]));
            }
            return true;
        }

        // Pending receipts (presents, login bonuses, gacha draws) as a JSON array. The file's presents are given once to each
        // player; the first call of each UTC day adds the next day of the file's login bonus cycle.
        public static string Receipts(string refid)
        {
            var list = PendingReceipts(refid);
            var days = (Sys()["loginBonus"] as JArray)?.OfType<JObject>().ToList();
            loginBonus.TryGetValue(refid, out var lb);
            if (days != null && days.Count > 0 && lb.day != Now.UtcDateTime.Date)
            {
                list.Add(Issue(days[lb.count % days.Count], "LOGINBONUS"));
                loginBonus[refid] = (Now.UtcDateTime.Date, lb.count + 1);
            }
            return new JArray(list).ToString();
        }

        static JObject Issue(JObject from, string type)
        {
            var r = (JObject)from.DeepClone();
            r["gachatype"] = type;
            r["ghid"] = NewGhid();
            return r;
        }

        static List<JObject> PendingReceipts(string refid)
        {
            if (!receipts.TryGetValue(refid, out var list))
            {
                list = receipts[refid] = new List<JObject>();
                list.AddRange((Sys()["presents"] as JArray ?? new JArray()).OfType<JObject>().Select(p => Issue(p, "PRESENT")));
            }
            return list;
        }

        static string NewGhid() => "GH" + (++serial).ToString("D10");

        static JObject Sys()
        {
            if (systemData == null)
            {
                systemData = File.Exists(SystemDataPath) ? JObject.Parse(File.ReadAllText(SystemDataPath)) : new JObject();
            }
            return systemData;
        }

        // The system data (schedules, shop lineup, events, information, configs) as one JSON object; of the events, only
        // those running at the server's clock (from starttime up to stoptime, UTC).
        public static string SystemData()
        {
            var data = (JObject)Sys().DeepClone();
            foreach (var e in (data["events"] as JObject)?.Properties().ToList() ?? new List<JProperty>())
            {
                if (!(Time(e.Value["starttime"]) <= Now && Now < Time(e.Value["stoptime"]))) e.Remove();
            }
            return data.ToString();
        }

        static DateTimeOffset Time(JToken t) => DateTimeOffset.Parse((string)t, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

        public static string Ranking(string rankingId)
        {
            var rankings = Sys()["rankings"] as JObject;
            return (rankings?[rankingId ?? ""] as JObject)?.ToString();
        }

        // Draws count items from the schedule's weighted table; each draw also brings one bonus from the schedule's bonus list.
        // An item the player holds (in the saved dresses, or drawn earlier in this draw) comes EXCHANGED,
        // followed by an EXCHANGE receipt for the schedule's exchangeBaseID.
        public static string DrawGacha(string refid, string gachaId, int count)
        {
            var schedule = (Sys()["gachaSchedules"] as JArray)?.OfType<JObject>().FirstOrDefault(s => (string)s["gachaID"] == gachaId);
            if (schedule == null || refid == null) return null;
            var table = (schedule["table"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var omake = (schedule["omakeBaseIDs"] as JArray)?.Select(x => (string)x).ToList() ?? new List<string>();
            var drawn = new JArray();
            var saved = Load(refid) is string json ? JObject.Parse(json) : null;
            int total = table.Sum(t => (int?)t["weight"] ?? 1);
            for (int i = 0; i < count && total > 0; i++)
            {
                int pick = Rng.Next(total);
                var row = table.First(t => (pick -= (int?)t["weight"] ?? 1) < 0);
                string baseid = (string)row["baseid"];
                bool held = saved?.SelectToken("PossessionData.Accessaries")?[baseid] != null
                    || drawn.OfType<JObject>().Any(r => (string)r["baseid"] == baseid);
                drawn.Add(Receipt(held ? "EXCHANGED" : (string)schedule["gachaType"], baseid, gachaId));
                if (held) drawn.Add(Receipt("EXCHANGE", (string)schedule["exchangeBaseID"], gachaId));
                if (omake.Count > 0)
                {
                    drawn.Add(Receipt(count > 1 ? "OMAKE5" : "OMAKE", omake[Rng.Next(omake.Count)], gachaId));
                }
            }
            PendingReceipts(refid).AddRange(drawn.OfType<JObject>());
            return drawn.ToString();
        }

        static JObject Receipt(string type, string baseid, string gachaid)
        {
            return Issue(new JObject { ["baseid"] = baseid, ["gachaid"] = gachaid, ["quantity"] = 1 }, type);
        }

        // Telemetry (test-mode values, play and income logs, IO counts, memory status) is kept in arrival order.
        public static void Log(string kind, string json) => Logs.Add((kind, json));

        // Circle matching: callers of this process that join under the same key meet in one open circle, up to its
        // capacity; the circle's code is shared by its members. A closed circle takes no one new and keeps its members.
        public static (string circle, string member) CircleJoin(string key, string data, int capacity)
        {
            if (!circles.TryGetValue(key, out var list)) list = circles[key] = new List<CircleMember>();
            var open = list.Where(m => !closedCircles.Contains(m.circle)).GroupBy(m => m.circle).FirstOrDefault(g => g.Count() < capacity);
            var member = new CircleMember { circle = open?.Key ?? Guid.NewGuid().ToString(), code = Guid.NewGuid().ToString(), data = data };
            list.Add(member);
            return (member.circle, member.code);
        }

        public static List<CircleMember> CircleMembers(string circle)
        {
            return circles.Values.SelectMany(l => l).Where(m => m.circle == circle).ToList();
        }

        public static void CircleClose(string circle) => closedCircles.Add(circle);

        public static bool CircleIsClosed(string circle) => closedCircles.Contains(circle);

        public static void CircleLeave(string member)
        {
            foreach (var list in circles.Values) list.RemoveAll(m => m.code == member);
        }
    }
}
