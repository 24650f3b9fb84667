// Stand-in for the TestModeSkeleton operator-settings library: the cabinet's test-mode settings, with private match and free play off; a test may change any value.
using System;

namespace TestModeSkeleton
{
    // Static classes, so that CabinetDef.X and GameSettings.X resolve under `using TestModeSkeleton;` (files name them as qualifiers).
    public static class CabinetDef
    {
        public static class GameOptionsDef
        {
            public enum PrivateMatch { OFF, ON, On = ON, MATCH_ON = ON }
            public enum Team { A, B }
            public enum ShopClose { OFF, ON }
        }

        public static class SoundOptionsDef
        {
            public static class HeadPhoneVolumeSetting { public const int Min = 0, Default = 10, Max = 20; }
        }

        public static class CoinOptionsDef
        {
            public enum FreePlay { OFF, ON }
        }
    }

    public static class GameSettings
    {
        // ClosingSoon/ClosedPhase: closing is near, play goes on (DemoRoot and ContinueScene show the same notice).
        // PreClose/ClosingTime: no more play. Closed/ClosingEnd: the shop is closed.
        public enum ShopClosePhase { Opened, ClosingSoon, ClosedPhase = ClosingSoon, PreClose, ClosingTime = PreClose, Closed, ClosingEnd = Closed }
    }

    public static class CabinetManager
    {
        public const int ClosingSoonMinutes = 30, PreCloseMinutes = 10, ClosedHours = 6;

        public class GameData
        {
            public CabinetDef.GameOptionsDef.ShopClose ShopClose = CabinetDef.GameOptionsDef.ShopClose.OFF;
            public int ShopCloseTime = 23 * 60;   // minutes after midnight
        }

        public class GameUnSaveData
        {
            public CabinetDef.GameOptionsDef.PrivateMatch PrivateMatch = CabinetDef.GameOptionsDef.PrivateMatch.OFF;
            public int MatchCode;
            public CabinetDef.GameOptionsDef.Team Team = CabinetDef.GameOptionsDef.Team.A;
        }

        public class GameSetting
        {
            public GameData Data = new GameData();
            public GameUnSaveData unSaveData = new GameUnSaveData();

            // With shop close on: ClosingSoon 30 min before the closing time, PreClose 10 min before, Closed from it for 6 hours.
            public GameSettings.ShopClosePhase GetShopClosePhase(DateTime now)
            {
                if (Data.ShopClose == CabinetDef.GameOptionsDef.ShopClose.OFF) return GameSettings.ShopClosePhase.Opened;
                int left = ((Data.ShopCloseTime - (now.Hour * 60 + now.Minute)) % 1440 + 1440) % 1440;
                if (left == 0 || left > 1440 - ClosedHours * 60) return GameSettings.ShopClosePhase.Closed;
                if (left <= PreCloseMinutes) return GameSettings.ShopClosePhase.PreClose;
                if (left <= ClosingSoonMinutes) return GameSettings.ShopClosePhase.ClosingSoon;
                return GameSettings.ShopClosePhase.Opened;
            }
        }

        public class SoundData { public int SoundVolume = 80, SoundVolumeInAttractMode = 50; }
        public class SoundSetting { public SoundData Data = new SoundData(); }

        // CoinSlot: coins per credit. Start, Continuation, DressGacha, DressGacha5: credits each costs.
        public class CoinData
        {
            public CabinetDef.CoinOptionsDef.FreePlay FreePlay = CabinetDef.CoinOptionsDef.FreePlay.OFF;
            public int CoinSlot = 1, Start = 1, Continuation = 1, DressGacha = 1, DressGacha5 = 5;
        }
        public class CoinSetting { public CoinData Data = new CoinData(); }

        public class LangData { public int GameModeLanguage, TestModeLanguage; }
        public class LangSetting { public LangData Data = new LangData(); }

        public class BookData
        {
            static readonly DateTime boot = DateTime.Now;
            public int BookKeeping;
            public TimeSpan TotalActiveTime;
            public void SetTotalActiveTime() => TotalActiveTime = DateTime.Now - boot;
        }
        public class BookSetting { public BookData Data = new BookData(); }

        public class ClockData { public int OffsetTime; }   // seconds added to the machine clock
        public class ClockSetting
        {
            public ClockData Data = new ClockData();
            public DateTime GetTime() => DateTime.Now.AddSeconds(Data.OffsetTime);
        }

        public class VirtualCoinPattern { public int BasicRate, BalanceOfCredit, TimeService, ServiceValue, ServiceLimit, ServiceTimeStart, ServiceTimeEnd; }
        public class VirtualCoinData { public VirtualCoinPattern[] Patterns = new VirtualCoinPattern[0]; public int[] Schedules = new int[0]; }
        public class VirtualCoinSetting { public VirtualCoinData Data = new VirtualCoinData(); }

        public static GameSetting Game = new GameSetting();
        public static SoundSetting Sound = new SoundSetting();
        public static CoinSetting Coin = new CoinSetting();
        public static LangSetting Lang = new LangSetting();
        public static BookSetting Book = new BookSetting();
        public static ClockSetting Clock = new ClockSetting();
        public static VirtualCoinSetting VirtualCoin = new VirtualCoinSetting();
    }
}
