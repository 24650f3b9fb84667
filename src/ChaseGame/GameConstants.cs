/*
 * Game-wide constants and enums, many with alias names that share a value, plus small helpers for
 * character ids and rival teams.
 */
namespace ChaseGame
{
    public static class GameConstants
    {
        /// <summary>
        /// Upper bound on players in one battle; Define repeats it as the battle entry limit.
        /// </summary>
        public const int MaxPlayerNum = 6;

        public static class Define
        {
            public const int BATTLE_MAX_ENTRY_NUMBER = MaxPlayerNum;
        }

        /// <summary>
        /// A member without an explicit value takes the previous member's value plus one, even when
        /// that member is an alias: Zenkoku is 0, Local 1, Sakasama 2, Practice 3, Tutorial 4, Shop
        /// 5 and ARCHIVES 6.
        /// </summary>
        public enum Mode
        {
            Zenkoku,
            VERSUS_ZENKOKU = Zenkoku,
            CasualMatch = Zenkoku,
            SOLO_MODE = Zenkoku,
            Battle = Zenkoku,
            Local,
            VERSUS_LOCAL = Local,
            Sakasama,
            SAKASAMA = Sakasama,
            SAKASAMA_TOWER = Sakasama,
            TowerMode = Sakasama,
            Floor = Sakasama,
            Practice,
            PRACTICE = Practice,
            Tutorial,
            TUTORIAL = Tutorial,
            Shop,
            CUSTOMIZE = Shop,
            PRESENT_CLOSET = Shop,
            ARCHIVES,
            /// <summary>
            /// These later names alias existing modes and add no new values.
            /// </summary>
            LEAGUE = Local,
            SECURITY = Zenkoku,
            SERVICE_TOWER = Sakasama,
            SHOGOIN_RAID = Sakasama,
            /// <summary>
            /// ServerDemo is 7, and mode_3on3_aaaaaabbbbbb follows it as 8.
            /// </summary>
            ServerDemo = ARCHIVES + 1,
            mode_3on3_aaaaaabbbbbb,
        }

        public enum MatchingRank
        {
            NONE = 0,
            /// <summary>
            /// RANK_0001 to RANK_0014 are 1 to 14 in order.
            /// </summary>
            RANK_0001 = 1, RANK_0002, RANK_0003, RANK_0004, RANK_0005, RANK_0006, RANK_0007,
            RANK_0008, RANK_0009, RANK_0010, RANK_0011, RANK_0012, RANK_0013, RANK_0014,
            /// <summary>
            /// RANKING is set to 15 explicitly.
            /// </summary>
            RANKING = 15,
        }

        /// <summary>
        /// TeamA and Yours are 0; TeamB and Enemys are 1.
        /// </summary>
        public enum MatchingGroup
        {
            TeamA,
            Yours = TeamA,
            TeamB,
            Enemys = TeamB,
        }

        public enum Team
        {
            A,
            B,
            /// <summary>
            /// BLUE aliases B, so it is 1.
            /// </summary>
            BLUE = B,
        }

        /// <summary>
        /// Only two values exist, Hito 0 and Oni 1; every other name aliases one of them, with
        /// Player1 equal to Oni and Player2 equal to Hito.
        /// </summary>
        public enum Role
        {
            Hito = 0,
            HITO = Hito,
            Human = Hito,
            HUMAN = Hito,
            HUNTER = Hito,
            GETTER = Hito,
            Getter = Hito,
            getter = Hito,
            Caught = Hito,
            Player = Hito,
            Player1 = Oni,
            Warrior = Hito,
            LEADER = Hito,
            Kaneo = Hito,
            Oni = 1,
            ONI = Oni,
            CHASER = Oni,
            Chaser = Oni,
            chaser = Oni,
            HUNTED = Oni,
            killer = Oni,
            IT = Oni,
            Player2 = Hito,
            Teacher = Oni,
        }

        /// <summary>
        /// Values 0 to 2 number the unique slot and the two common ability slots.
        /// </summary>
        public enum AbilitySetPosition
        {
            UniqueAbility = 0,
            CommonAbility1 = 1,
            CommonAbility2 = 2,
        }

        public enum AbilityCategory
        {
            ABILITY,
            BOOST,
            hito,
        }

        /// <summary>
        /// Starts at 1, so Deppa and PLAYER1 are 1, marquise is 2 and NOEL is 3; GetCharacterID
        /// returns these numbers.
        /// </summary>
        public enum Character
        {
            Deppa = 1,
            PLAYER1 = Deppa,
            marquise,
            NOEL,
        }

        public static int GetCharacterID(Character chara) => (int)chara;

        /// <summary>
        /// Only A maps to B; B and any other value map to A.
        /// </summary>
        public static Team GetRivalTeam(this Team team) => team == Team.A ? Team.B : Team.A;

        public enum Skill
        {
            /// <summary>
            /// Normal is 0 and is the skill ChaseBattleInputGamePad starts with.
            /// </summary>
            Normal,
            SKILL2,
        }

        public enum SkillType
        {
            None,
            PlayerManual,
            INVIDE,
            TsubakiInvite,
            Kageko,
            Lemon_Skill_3,
            Mei_Skill_2,
            MiyomiChokurei,
            PineBomb,
            QIN_MIROKULIGHTNING,
        }

        public enum AreaEffectType
        {
            Attack,
            Lightning,
            Mingdi,
            Skill_Player4,
            float1,
        }

        /// <summary>
        /// Values run from 0; SMOKE_BALL is 7 and ITEM_WALL is 8, and SmokeItem and WallItem alias
        /// them.
        /// </summary>
        public enum ItemType
        {
            KEY_POWER,
            METAMORPHIC_KEY_POWER,
            DASH_DRINK,
            JUMP_UP_FEATHER,
            SPEED_UP_SHOES,
            STEALTH_PONCHO,
            POISON_BOTTLE,
            SMOKE_BALL,
            SmokeItem = SMOKE_BALL,
            ITEM_WALL,
            WallItem = ITEM_WALL,
        }

        /// <summary>
        /// GachaDataApplier casts an item number directly to this enum, so the values here match
        /// item numbers from 0.
        /// </summary>
        public enum Gear
        {
            normalGear,
            ExchangeToken,
            ITEM_BALL,
            TITLE,
        }

        /// <summary>
        /// ConsumeItemSupport adds 1 to these values when it builds an identifier.
        /// </summary>
        public enum ConsumeItemID
        {
            CONSUME_BALL_STANDARD,
            YOCHANTAMA,
        }

        public enum GimmickMotionType
        {
            None,
            BigJump,
        }

        public enum ChatCategory
        {
            /// <summary>
            /// The only declared member is Invalid, -1.
            /// </summary>
            Invalid = -1,
        }

        /// <summary>
        /// WIN, USER_WIN and HITO are 1; LOSE, ONI and BOSS_WIN are 2; DRAW is 3.
        /// </summary>
        public enum WINTYPE
        {
            INVALID,
            WIN,
            USER_WIN = WIN,
            HITO = WIN,
            LOSE,
            ONI = LOSE,
            DRAW,
            BOSS_WIN = LOSE,
        }

        public enum SETTLETYPE
        {
            NORMAL,
            TIMEUP,
            SUDDEN_DEATH,
        }

        /// <summary>
        /// Notfound is 0, OPEN and CANCHALLENGE are 1, then Single 2, Multi 3 and SingleMulti 4.
        /// </summary>
        public enum SakasamaFloorStatus
        {
            Notfound,
            OPEN,
            CANCHALLENGE = OPEN,
            Single,
            Multi,
            SingleMulti,
        }
    }
}
