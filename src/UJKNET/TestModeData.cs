/*
 * Groups the operator settings into nested plain classes. Every group field is created up front,
 * so a fresh instance serializes with each section present and zero-filled rather than null.
 * NetGameData.CoSendTestModeValue sends it under the testmode kind.
 */
using System.Collections.Generic;

namespace UJKNET
{
    // The operator settings report sent to the server.
    public class TestModeData
    {
        public class Sound { public int volume; public int volumeInAttractMode; }
        public class Game { public int shopClose; public int shopCloseTime; public int privateMatch; public int matchCode; public int Team; }
        public class Coin { public int freePlay; public int coinSlot; public int start; public int continuation; public int dressGacha; public int dressGacha5; }
        public class Lang { public int gameModeLanguage; public int testModeLanguage; }
        public class Book { public int bookKeeping; }
        public class Clock { public int offsetTime; }
        /// <summary>
        /// Holds local, NTP and server time both as numbers and as strings, alongside two offsets.
        /// </summary>
        public class ClockValue { public long timeLocal; public long timeNtp; public long timeServer; public int localOffset; public int gmtOffset; public string timeLocalStr; public string timeNtpStr; public string timeServerStr; }
        /// <summary>
        /// Both lists start empty, so a missing pattern shows up as an empty array.
        /// </summary>
        public class VirtualCoin { public List<TestModeDataVirtualCoinPattern> pattern = new List<TestModeDataVirtualCoinPattern>(); public List<int> schedules = new List<int>(); }
        /// <summary>
        /// The four StrageInfo fields stay null unless assigned.
        /// </summary>
        public class Strages { public StrageInfo c; public StrageInfo d; public StrageInfo e; public StrageInfo f; }

        public uint sendCount;
        public Sound sound = new Sound();
        public Game game = new Game();
        public Coin coin = new Coin();
        public Lang lang = new Lang();
        public Book book = new Book();
        public Clock clock = new Clock();
        public ClockValue clockValue = new ClockValue();
        public VirtualCoin virtualCoin = new VirtualCoin();
        public Strages stragesValue = new Strages();
        /// <summary>
        /// zzzRomText and icccInfo stay null until set.
        /// </summary>
        public string zzzRomText;
        public string icccInfo;
    }
}
