/*
 * Packs world-snapshot battle state into small fixed-width values for sending between peers. Each
 * nested class holds one piece of state and converts it to and from a byte, ushort, int or ulong
 * by shifting and masking bit fields. The layout enums give each piece its slot index in the
 * per-type value arrays of a snapshot. Encoder and decoder pairs must agree on bit order: many
 * packers put element 0 in the highest bit, and their decoders read from the lowest bit into the
 * last element. Field widths are fixed, so any value wider than its mask loses its high bits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static ChaseGame.GameConstants;

public class NetworkingGameMasterDefines
{
    /// <summary>エスケープ状態およびスコア</summary>
    public class Escape : IEscapeButtonStore.INetEscape
    {
        /// <summary>エスケープが可能なフェーズにいるフラグ</summary>
        public bool PhaseIsOk { get; set; }
        /// <summary>エスケープが可能なスコア状況であるかのフラグ</summary>
        public bool ScoreIsOk { get; set; }
        /// <summary>エスケープ済みフラグ</summary>
        public bool Escaped { get; set; }
        /// <summary>最初に検知した人のエントリー番号</summary>
        public int FirstEntryNumber { get; set; }
        /// <summary>
        /// Layout is bit 0 PhaseIsOk, bit 1 ScoreIsOk, bit 2 Escaped, bits 3–5 FirstEntryNumber.
        /// Example: true, false, true, 5 gives 1 | 4 | 40 = 45. Only entry numbers 0–7 round-trip;
        /// -1 comes back as 7.
        /// </summary>
        public byte Serialize() 
            => (byte)((PhaseIsOk ? 1 : 0) 
                    | (ScoreIsOk ? 1 : 0) << 1
                    | (Escaped ? 1 : 0) << 2
                    | (FirstEntryNumber & 0b_111) << 3
                    );
        public void Deserialize(byte val)
        {
            // Reads back each bit in the same positions Serialize wrote them.
            PhaseIsOk        = (val      & 0b_1)  != 0;
            ScoreIsOk        = (val >> 1 & 0b_1)  != 0;
            Escaped          = (val >> 2 & 0b_1)  != 0;
            FirstEntryNumber = (val >> 3 & 0b_111);
        }
    }
    /// <summary>チェックポイント状態</summary>
    public class WSCheckPointState
    {
        /// <summary>bool型[64]</summary>
        public bool[] Checkes;
        /// <summary>int型[64]</summary>
        public int[] EntryNumbers;
        /// <summary/>
        public WSCheckPointState()
        {
            // 64 slots match ToULong's output: 4 ulongs × 8 bytes × 2 checkpoints per byte.
            int maxLength = 64;
            Checkes      = new bool[maxLength];
            EntryNumbers = new int[maxLength];
        }
        /// <param name="valueCallback">シリアライズした値、生成タイミングで呼び出す（int:ulongの配列のインデックス[0,3], ulong val）</param>
        public void ToULong(Action<int, ulong> valueCallback) 
        {
            // Each checkpoint becomes one nibble: bit 3 is its check flag and bits 0–2 its entry
            // number (0–7). The even index goes in the low nibble and the odd index in the high
            // nibble. Example: Checkes[0]=true, EntryNumbers[0]=2, Checkes[1]=false,
            // EntryNumbers[1]=5 gives byte 0x5A.
            ulong ul = 0;
            // One buffer serves all four ulongs. The inner loop overwrites all 8 bytes each pass,
            // so nothing carries over between them.
            byte[] bytes = BitConverter.GetBytes(ul);
            var highNibble = 0;
            var lowNibble = 0;
            var index = 0;
            // index keeps counting across the outer loop and reaches 64 after 4 passes of 8 bytes.
            // The callback receives each ulong with its index 0–3.
            for(int i = 0; i < 4; ++i)
            {
                for(int j = 0; j < bytes.Length; ++j)
                {
                    highNibble = Checkes[index + 1] ? 0b_1000 : 0;
                    lowNibble = Checkes[index] ? 0b_1000 : 0;
                    highNibble |= EntryNumbers[index + 1] & 0b_111;
                    lowNibble |= EntryNumbers[index] & 0b_111;
                    bytes[j] = (byte)((highNibble << 4) | lowNibble);
                    index += 2;
                }
                // BitConverter uses the machine's byte order, and FromULong uses it too, so both
                // sides must share that order.
                ul = BitConverter.ToUInt64(bytes, 0);
                valueCallback?.Invoke(i, ul);
            }
        }
        /// <param name="iVals">ulongの配列のインデックス（0～3）</param>
        /// <param name="ulVal">デシリアライズした値</param>
        public void FromULong(int iVals, ulong ulVal)
        {
            byte[] bytes = BitConverter.GetBytes(ulVal);
            // Each ulong covers 16 checkpoints, so iVals 2 starts at checkpoint 32. iVals must be
            // 0–3.
            var index = iVals * sizeof(ulong) * 2;
            var highNibble = 0;
            var lowNibble = 0;
            for(int i = 0; i < bytes.Length; ++i)
            {
                highNibble = (bytes[i] >> 4) & 0b_1111;
                lowNibble = bytes[i] & 0b_1111;
                Checkes[index + 1] = (highNibble & 0b_1000) != 0;
                Checkes[index] = (lowNibble & 0b_1000) != 0;
                EntryNumbers[index + 1] = highNibble & 0b_111;
                EntryNumbers[index] = lowNibble & 0b_111;
                index += 2;
            }
        }
    }
    /// <summary>大ジャンプポイント状態</summary>
    public class WSBigJumpPointState
    {
        /// <summary>
        /// 16 flags, sent as two bytes through byteIndex 0 and 1.
        /// </summary>
        bool[] canUse = new bool[16];
        public void CanUse(int index, bool cu) => canUse[index] = cu;
        public bool CanUse(int index) => canUse[index];
        /// <param name="byteIndex">bool型[16]を1バイトのbyte列に変換した際の検索開始bool配列インデックスのためのインデックス</param>
        public byte ToByte(int byteIndex)
        {
            // byteIndex 0 covers flags 0–7 and 1 covers 8–15; other values go outside the array.
            // The first flag of the group ends up in the most significant bit. Example: only
            // canUse[8] true with byteIndex 1 gives 128.
            int iValsBegin = byteIndex * sizeof(byte) * 8;
            int val = 0;
            for(int j = 0; j < 8; ++j)
            {
                val <<= 1;
                val |= canUse[iValsBegin + j] ? 1 : 0;
            }
            return (byte)val;
        }
        /// <param name="byteIndex">bool型[16]を1バイトのbyte列に変換した際の検索開始bool配列インデックスのためのインデックス</param>
        public void FromByte(int byteIndex, byte bVal)
        {
            // Starts at the group's last flag and reads bits from the least significant upward.
            // This reverses ToByte's order, so a round trip restores each flag.
            int indexForCanUse = byteIndex * 8 + 7;
            for(int j = 0; j < 8; ++j)
            {
                canUse[indexForCanUse - j] = ((bVal >> j) & 0b_1) == 0 ? false : true;
            }
        }
        public int Length => canUse.Length;
    }
    /// <summary>ワープポイント状態</summary>
    public class WSWarpPointState
    {
        /// <summary>ロック中の確保配列</summary>
        public bool[] Locks = new bool[6];
        /// <summary>誰かがそこに停滞しているかどうか</summary>
        public bool Stay;
        /// <summary>作動中間数</summary>
        public int SuccessCount;
        /// <summary>
        /// bH holds the six locks, with Locks[0] at bit 5 and Locks[5] at bit 0. bL holds Stay at
        /// bit 7 and SuccessCount in bits 0–3, and bits 4–6 stay 0. A SuccessCount of 16 comes back
        /// as 0.
        /// </summary>
        public void ToBytes(out byte bH, out byte bL)
        {
            int tVal = 0;
            for(int i = 0; i < Locks.Length; ++i)
            {
                tVal <<= 1;
                tVal |= Locks[i] ? 1 : 0;
            }
            bH = (byte)tVal;
            tVal = 0;
            tVal |= Stay ? 0b_1_000_0000 : 0;
            tVal |= SuccessCount & 0b_1111;
            bL = (byte)tVal;
        }
        public void FromBytes(byte bH, byte bL)
        {
            int tVal = bH;
            for(int i = 0; i < Locks.Length; ++i)
            {
                // Bit i belongs to the lock counted from the end, matching the order ToBytes
                // shifted them in.
                Locks[Locks.Length - 1 - i] = ((tVal >> i) & 0b_1) != 0;
            }
            tVal = bL;
            Stay = (tVal & 0b_1_000_0000) != 0;
            SuccessCount = tVal & 0b_1111;
        }
    }
    /// <summary>シャッター状態</summary>
    public class ShutterState
    {
        /// <summary>ISwitchedShutter.NetStateは4bit以下というプロパティがないので別で宣言しておく</summary>
        private const int ShutterBits = 6;           // (NetState 4bit) + (HitCounts 2bit)
        /// <summary>
        /// 10 shutters × 6 bits = 60 bits per ulong, so the 20 shutters fill two ulongs.
        /// </summary>
        private const int PerUlong = 10;
        private const int ShuttersMax = 20;
        /// <summary>NetState(4bit) + HitCounts(2bit) = 6bit × shutterMax(20) = 120bit</summary>
        /// <returns>ulong[2]で出力されます</returns>
        public ulong[] Serialize()
        {
            // Shutters 0–9 go into uls[0] and 10–19 into uls[1]. Each step shifts left by 6 bits,
            // then appends 4 state bits and 2 hit bits. The first shutter of each group ends at
            // bits 54–59 and the last at bits 0–5. Hit counts above 3 keep only their low two
            // bits.
            var uls = new ulong[] { 0, 0 };
            for(int i = 0; i < States.Length; ++i)
            {
                var iuls = i / PerUlong;
                uls[iuls] <<= 4;
                uls[iuls] |= (ulong)States[i] & 0b_1111;
                uls[iuls] <<= 2;
                uls[iuls] |= (ulong)HitCounts[i] & 0b_11;
            }
            return uls;
        }
        public void Desialize(ulong[] val)
        {
            // Walks from shutter 19 down to 0 and peels the lowest 6 bits each time: hit count
            // first, then state. The caller's array elements are shifted in place, and val needs
            // at least two elements.
            for(int i = 0; i < States.Length; ++i)
            {
                var reversedIndex = HitCounts.Length - 1 - i;
                var iVals = reversedIndex / PerUlong;
                HitCounts[reversedIndex] = (int)(val[iVals] & 0b_11);
                val[iVals] >>= 2;
                States[reversedIndex] = (ISwitchedShutter.NetState)(int)(val[iVals] & 0b_1111);
                val[iVals] >>= 4;
            }
        }

        /// <summary>シャッター状態配列</summary>
        public ISwitchedShutter.NetState[] States = new ISwitchedShutter.NetState[ShuttersMax];
        /// <summary>シャッター動作回数配列</summary>
        public int[] HitCounts = new int[ShuttersMax];
    }
    /// <summary>連鎖数</summary>
    public class ChainCount
    {
        /// <summary>Enumの数の確保の配列</summary>
        private int[] _counts = new int[Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)).Length];
        public void SetCount(int countA, int countB)
        {
            _counts[0] = countA;
            _counts[1] = countB;
        }
        public int GetCount(BattleTeamDefs.EntryTeam team) => _counts[(int)team];
        /// <summary>
        /// Team 0 goes in the upper 16 bits and team 1 in the lower 16. Example: 3 and 7 give
        /// 196615. Counts come back as 0–65535, so negative or larger counts do not round-trip.
        /// </summary>
        public int Serialize() => (_counts[0] << 16) | (_counts[1] & 0xffff);
        public void Deserialize(int val)
        {
            _counts[0] = (val >> 16) & 0xffff;
            _counts[1] = val & 0xffff;
        }
    }
    /// <summary>マッチメイク情報</summary>
    public class MatchMake
    {
        /// <summary>デモスキップフラグ</summary>
        public bool IsSkipDemo;
        /// <summary>ゲーム開始時の各陣営の役割</summary>
        public ChaseGame.GameConstants.Role[] FirstRoles;
        /// <summary/>
        public MatchMake()
        {
            FirstRoles = new ChaseGame.GameConstants.Role[2];
        }
        /// <summary>
        /// Layout is bit 0 skip demo, bit 1 the role of side 0, bit 2 the role of side 1. Only each
        /// role's lowest bit is kept, so only Role values 0 and 1 round-trip.
        /// </summary>
        public byte Serialize() 
            => (byte)((IsSkipDemo              ? 0b_1 : 0)
                    | ((int)FirstRoles[0] & 0b_1) << 1
                    | ((int)FirstRoles[1] & 0b_1) << 2);
        public void Deserialize(byte val)
        {
            IsSkipDemo = (val       & 0b_1) != 0;
            FirstRoles[0] = (ChaseGame.GameConstants.Role)(val >> 1 & 0b_1);
            FirstRoles[1] = (ChaseGame.GameConstants.Role)(val >> 2 & 0b_1);
        }
    }
    /// <summary>EntryTeam別の真髄値</summary>
    public class MasterKey
    {
        /// <summary/>
        public int[] TeamPowers;
        /// <summary/>
        public MasterKey()
        {
            // One slot per team, indexed by EntryTeam's integer value. WorldSnapshotUShortsLayout
            // reserves two slots marked as this class.
            TeamPowers = new int[2];
        }
        /// <summary>真髄値の設定</summary>
        /// <param name="team">チーム指定</param>
        /// <param name="val">値のセット</param>
        public void SetNetValue(BattleTeamDefs.EntryTeam team, int val) => TeamPowers[(int)team] = val;
        /// <param name="team">チーム指定</param>
        /// <returns>値の取得</returns>
        public int GetNetValue(BattleTeamDefs.EntryTeam team) => TeamPowers[(int)team];
    }
    /// <summary>チャージポイント</summary>
    public class ChargePoint
    {
        /// <summary>充電中フラグの個数</summary>
        public bool[] Chargings = new bool[16];
        /// <summary>
        /// 16 flags fill the ushort, with Chargings[0] at bit 15. Example: only Chargings[15] true
        /// gives 1.
        /// </summary>
        public ushort Serialize()
        {
            int iVal = 0;
            for(int i = 0; i < Chargings.Length; ++i)
            {
                iVal <<= 1;
                iVal |= Chargings[i] ? 1 : 0;
            }
            return (ushort)iVal;
        }
        public void Deserialize(ushort val)
        {
            for(int i = 0; i < Chargings.Length; ++i)
            {
                // Reads from the lowest bit into the last element, which reverses Serialize's
                // order.
                Chargings[Chargings.Length - 1 - i] = (val & 0b_1) != 0;
                val >>= 1;
            }
        }
    }
    /// <summary>アイテム</summary>
    public class HitoItem
    {
        /// <summary>アイテムID 0b_11_1111 アイテム数63</summary>
        private const int ITEM_ID_MASK = 0x3f;
        /// <summary/>
        public bool[] isOpenBoxes;
        /// <summary/>
        public byte[] itemIds;
        /// <summary/>
        public bool[] isPlayerUseItems;
        /// <summary/>
        public bool[] isItemEffectActive;
        /// <summary/>
        public byte[] playerPossessItemIds;
        /// <summary/>
        public HitoItem()
        {
            // 8 item ids match the 8 bytes of the ulong in SerializeItemList. The six-element
            // arrays are indexed by entry number.
            isOpenBoxes = new bool[32];
            itemIds = new byte[8];
            isPlayerUseItems = new bool[6];
            isItemEffectActive = new bool[6];
            playerPossessItemIds = new byte[6];
        }
        public ulong SerializeItemList()
        {
            // Copies itemIds byte by byte into a ulong in the machine's byte order;
            // DeserializeItemList reverses the copy the same way.
            var b = BitConverter.GetBytes(0UL);
            for(int i = 0; i < b.Length; ++i)
            {
                b[i] = itemIds[i];
            }
            return BitConverter.ToUInt64(b, 0);
        }
        public void DeserializeItemList(ulong ulVal)
        {
            var b = BitConverter.GetBytes(ulVal);
            for(int i = 0; i < b.Length; ++i)
            {
                itemIds[i] = b[i];
            }
        }
        public int SerializeIsOpenBoxes()
        {
            // 32 flags fill the whole int, with isOpenBoxes[0] as the sign bit, so the value is
            // negative whenever box 0 is open.
            int sv = 0;
            for(int i=0; i<isOpenBoxes.Length; ++i)
            {
                sv <<= 1;
                sv |= isOpenBoxes[i] ? 1 : 0;
            }
            return sv;
        }
        public void DeserializeIsOpenBoxes(int val)
        {
            // The loop runs exactly 32 times and masks one bit each time, so the sign bits brought
            // in by the arithmetic shift do not affect the result.
            int i = isOpenBoxes.Length - 1;
            for(int j = 0; j < isOpenBoxes.Length; ++j)
            {
                isOpenBoxes[i - j] = ((val & 0b_1) == 1) ? true : false;
                val >>= 1;
            }
        }
        /// <summary>
        /// Layout is bits 0–5 the item id (masked to 0–63), bit 6 effect active, bit 7 item used.
        /// Example: id 5, active, not used gives 69.
        /// </summary>
        public byte SerializePlayerData(int entryNum)
            => (byte)(playerPossessItemIds[entryNum] & ITEM_ID_MASK
                | (isItemEffectActive[entryNum] ? 0b_1 : 0) << 6
                | (isPlayerUseItems[entryNum] ? 0b_1 : 0) << 7);
        public void DeserializePlayerdata(int entryNum, byte val)
        {
            playerPossessItemIds[entryNum] = (byte)(val & ITEM_ID_MASK);
            isItemEffectActive[entryNum] = (((val >> 6) & 0b_1) == 1) ? true : false;
            isPlayerUseItems[entryNum] = (((val >> 7) & 0b_1) == 1) ? true : false;
        }
    }
    /// <summary>ユニークアビリティの効果量、個別のアビリティ発動対象</summary>
    public class PlayerAbilityEffect
    {
        /// <summary>ユニークアビリティの効果発動対象dictionary・鍵（ValueTuple{int,int}）[6][3]、要素は配列{bool}[6]</summary>
        public Dictionary<(int entryNum, int abilityNum), bool[]> abilityEffectives;
        /// <summary/>
        public bool[][] relativeAbilityEffectives;
        /// <summary/>
        public float[] uniqueAbilityPointRates;
        /// <summary/>
        public PlayerAbilityEffect()
        {
            uniqueAbilityPointRates = new float[6];
            relativeAbilityEffectives = new bool[6][];
            for(int i = 0; i < relativeAbilityEffectives.Length; ++i)
            {
                relativeAbilityEffectives[i] = new bool[8];
            }
            abilityEffectives = new Dictionary<(int entryNum, int abilityNum), bool[]>();
            // Every (entry 0–5, ability 0–2) key is filled in here, so lookups need no checks.
            // Those 18 keys match the Ability slot range. A key outside those ranges makes the
            // dictionary indexer throw KeyNotFoundException.
            for(var entryNum = 0; entryNum < 6; ++entryNum)
            {
                for(var abilityNum = 0; abilityNum < 3; ++abilityNum)
                {
                    abilityEffectives.Add((entryNum, abilityNum), new bool[6]);
                }
            }
        }
        public byte Serialize(int entryNum, int abilityNum)
        {
            // The six target flags are packed with target[0] at bit 5. Deserialize writes them
            // back into the same array from the dictionary.
            var target = GetAbilityEffectTarget(entryNum, abilityNum);
            int dVal = 0;
            for(int i = 0; i < target.Length; ++i)
            {
                dVal <<= 1;
                dVal |= target[i] ? 1 : 0;
            }
            return (byte)dVal;
        }
        public void Deserialize(byte val, int entryNum, int abilityNum)
        {
            var target = GetAbilityEffectTarget(entryNum, abilityNum);
            for(int i = 0; i < target.Length; ++i)
            {
                target[target.Length - 1 - i] = (val & 0b_1) != 0;
                val >>= 1;
            }
        }
        public bool[] GetAbilityEffectTarget(int entryNum, int abilityNum) => abilityEffectives[(entryNum, abilityNum)];
        /// <summary>
        /// Expects a rate in 0–1 and scales it to 0–255, truncating. Example: 0.5 becomes 127,
        /// which decodes to about 0.498.
        /// </summary>
        public byte SerializeAbilityPoint(int entryNum) => (byte)(255 * uniqueAbilityPointRates[entryNum]);
        public void DeserializeAbilityPoint(int entryNum, byte val) => uniqueAbilityPointRates[entryNum] = (val / 255f);
        /// <summary>
        /// Here element i maps to bit i (least significant first). The matching decoder reads in
        /// that same order.
        /// </summary>
        public byte SerializeRelativeAbilityEffectivies(int entryNum)
        {
            int dVal = 0;
            for(int i = 0; i < 8; ++i)
            {
                dVal |= relativeAbilityEffectives[entryNum][i] ? 1 << i : 0;
            }
            return (byte)dVal;
        }
        public void DeserializeRelativeAbilityEffectivies(int entryNum, byte val)
        {
            for(int i = 0; i < 8; ++i)
            {
                relativeAbilityEffectives[entryNum][i] = (val & (1 << i)) > 0 ? true : false;
            }
        }
    }
    /// <summary/>
    public class EnteredAreaState
    {
        public byte[] enteredAreas;
        /// <summary/>
        public EnteredAreaState()
        {
            // One raw byte per entry, stored and sent unchanged.
            enteredAreas = new byte[6];
        }
        public byte Serialize(int entryNumber) 
            => enteredAreas[entryNumber];
        public void Deserialize(int entryNumber, byte val) 
            => enteredAreas[entryNumber] = val;
    }
    /// <summary>オブジェクト同期</summary>
    public class SyncObject
    {
        /// <summary>
        /// Times are sent as ints in units of 1/10000, truncated. Example: 1.23456 becomes 12345
        /// and decodes to 1.2345.
        /// </summary>
        private const int TenThousand = 10000;
        /// <summary>アニメーションを動かすaimatorのIndex</summary>
        public byte syncTargetAnimatorIndex;
        /// <summary>アニメーション動作時間</summary>
        public float syncObjectTime;
        /// <summary/>
        public float syncObjectStartTime;
        /// <summary/>
        public byte syncSwitchUpdateTargetIndex;
        /// <summary/>
        public int animationHash;
        public SyncObject()
        {
            syncObjectTime = 0;
        }
        public int SerializeSyncObjectTime() => (int)(syncObjectTime * TenThousand);
        public void DeserializeSyncObjectTime(int time) => syncObjectTime = (float)time / TenThousand;
        public int SerializeSyncObjectStartTime() => (int)(syncObjectStartTime * TenThousand);
        public void DeserializeSyncObjectStartTime(int time) => syncObjectStartTime = (float)time / TenThousand;
        public int SerializeAnimationHash() => animationHash;
        public void DeserializeAnimationHash(int hash) => animationHash = hash;
        /// <summary>
        /// The animator index goes in the low nibble and the switch target in the high nibble. Both
        /// must be 0–15; an animator index is not masked, so a larger one would overlap the switch
        /// bits. Example: 3 and 2 give 35.
        /// </summary>
        public byte SerializeSwitchEnables() => (byte)((byte)(0 | (syncTargetAnimatorIndex)) | (byte)(syncSwitchUpdateTargetIndex << 4));
        public void DeserializeSwitchEnables(byte val)
        {
            syncTargetAnimatorIndex = (byte)(val & 0b_1111);
            syncSwitchUpdateTargetIndex = (byte)((val >> 4) & 0b_1111);
        }
    }
    /// <summary>さかさまのステータス</summary>
    public class SakasamaRuleStatus
    {
        /// <summary/>
        private byte[] _status = new byte[4];
        public void SetStatus(int index, byte status)
        {
            // An index outside 0–3 is ignored here, and GetStatus returns 0 for it.
            if(0 <= index && index <= 3)
            {
                _status[index] = status;
            }
        }
        public byte GetStatus(int index)
        {
            if(0 <= index && index <= 3)
            {
                return _status[index];
            }
            return 0;
        }
        /// <summary>
        /// The four status bytes become one int in the machine's byte order. Deserialize replaces
        /// the array with val's four bytes, so a round trip on the same byte order restores them.
        /// </summary>
        public int Serialize() => BitConverter.ToInt32(_status, 0);
        public void Deserialize(int val)
        {
            _status = BitConverter.GetBytes(val);
        }
    }
    /// <summary>リスポーンポイントの状態</summary>
    public class RespawnPointState 
    {
        /// <summary>リスポーンポイントのパターン</summary>
        public int patternIndex;
        /// <summary>狩人の選択したポイント</summary>
        public int chaserIndex;
        /// <summary>獲得者の選択したポイント</summary>
        public int getterIndex;
        public byte Serialize()
        {
            int iVal = 0;
            // Layout is patternIndex in bits 4–7 (0–15), chaserIndex in bits 2–3 (0–3),
            // getterIndex in bits 0–1 (0–3). Example: 5, 2, 1 gives 80 | 8 | 1 = 89.
            iVal = (patternIndex & 0b_1111) << 4;
            iVal |= (chaserIndex  & 0b_11) << 2;
            iVal |= (getterIndex  & 0b_11);
            return (byte)iVal;
        }
        public void Deserialize(byte val)
        {
            getterIndex  = val  & 0b_11;
            chaserIndex  = (val >> 2) & 0b_11;
            patternIndex = (val >> 4) & 0b_1111;
        }
    }

#region HostTransfer関連のenum

    /// <summary>layoutでインデックス番号の交換を取る</summary>
    public enum WorldSnapshotBytesLayout
    {
        /// <summary>
        /// Each member is a slot index in the snapshot's byte array. An item that takes several
        /// slots defines an End member equal to its start plus count minus one, so the next member
        /// follows it. EndOfField therefore equals the total number of slots.
        /// </summary>
        Phase,                          // enum GameMainPhaseDefine.Phase Phase (byte)
        Escape,                         // Escape
        DownRemain,                     // int DownRemain
        SecondAttackTeam,               // enum BattleTeamDefs.EntryTeam SecondAttackTeam (byte)
        /// <summary>
        /// Two slots, one for each byte of WSBigJumpPointState (byteIndex 0 and 1).
        /// </summary>
        BigJumpPoint,                   // WSBigJumpPointState
        BigJumpPointEnd = BigJumpPoint + 1,
        Result,
        SkillCursedEnkiRate,
        SkillCursedEnkiRateEnd = SkillCursedEnkiRate + 5,
        MatchMake,                      // MatchMake
        PlayerItem,                     // HitoItem
        PlayerItemEnd = PlayerItem + 5,
        /// <summary>
        /// 18 slots, one per (entry, ability) key of PlayerAbilityEffect.
        /// </summary>
        Ability,                        // abilityEffectives
        AbilityEnd = Ability + 17,
        UniqueAbilityAp,                // uniqueAbilityPointRates
        UniqueAbilityApEnd = UniqueAbilityAp + 5,
        UniqueAbilityContainAbility,    // relativeAbilityEffectives
        UniqueAbilityContainAbilityEnd = UniqueAbilityContainAbility + 5,
        EnteredArea,
        EnteredAreaEnd = EnteredArea + 5,
        SyncSwitchEnables,
        RespawnPointState,
        EndOfField
    }
    public enum WorldSnapshotFloatsLayout
    {
        /// <summary>
        /// Six slots per field, following the same start-plus-End pattern as the byte layout.
        /// </summary>
        Rotation,
        RotationEnd = Rotation + 5,
        Height,
        HeightEnd = Height + 5,
        EndOfField
    }
    public enum WorldSnapshotIntsLayout
    {
        PhaseHash,
        ScenarioRemainTime,
        ChainCount,
        /// <summary>
        /// PlayerFlags through ResultBattleArchivement each reserve six consecutive int slots.
        /// </summary>
        PlayerFlags,
        PlayerFlagsEnd = PlayerFlags + 5,
        ChatCount,
        ChatCountEnd = ChatCount + 5,
        PlayerKeyPower,
        PlayerKeyPowerEnd = PlayerKeyPower + 5,
        PlayerStateNumber,
        PlayerStateNumberEnd = PlayerStateNumber + 5,
        PlayerStateSequcenceNumber,
        PlayerStateSequcenceNumberEnd = PlayerStateSequcenceNumber + 5,
        ResultBattleArchivement,
        ResultBattleArchivementEnd = ResultBattleArchivement + 5,
        ItemBoxOpen,
        SyncObjectTime,
        SyncObjectStartTime,                        // アニメーターの再生秒位置指定
        SyncObjectAnimationHash,                    // アニメーターの再生アニメ変更ハッシュ
        SakasamaRuleStatus,
        EndOfField                          //シリアライズされるレイアウトの終わり
    }
    public enum WorldSnapshotULongsLayout
    {
        /// <summary>
        /// Four slots for the four ulongs from WSCheckPointState.ToULong. ShutterState1 and
        /// ShutterState2 take the two ulongs from ShutterState.Serialize.
        /// </summary>
        CheckPoints,
        CheckPointsEnd = CheckPoints + 3,
        WarpPoints,
        DashGaugeRate,
        ResultContribute,
        ResultContributeEnd = ResultContribute + 5,
        ActiveSkill,
        ActiveSkillEnd = ActiveSkill + 5,
        ShutterState1,
        ShutterState2,
        ItemBoxItemList,             // HitoItem.itemIds
        EndOfField
    }
    public enum WorldSnapshotUShortsLayout
    {
        /// <summary>
        /// Two slots, one for each TeamPowers entry.
        /// </summary>
        MasterKey,            // NetworkingGameMasterDefines.MasterKey masterKey
        MasterKeyEnd = MasterKey + 1,
        ResultChargedKeyPower,
        ResultChargedKeyPowerEnd = ResultChargedKeyPower + 5,
        ResultMaxSurviveTime,
        ResultMaxSurviveTimeEnd = ResultMaxSurviveTime + 5,
        ResultMaxStealKeyPower,
        MaxStealKeyPowerEnd = ResultMaxStealKeyPower + 5,
        ChargePointCharging,
        RunDistance,
        RunDistanceEnd = RunDistance + 5,
        PlayerEmote,
        MaxPlayerEmoteEnd = PlayerEmote + 2,
        Run,
        RunEnd = Run + 5,
        EndOfField                      //シリアライズされるレイアウトの終わり
    }
    public enum WorldSnapshotVectorsLayout
    {
        /// <summary>
        /// Position and Rotation each reserve six vector slots.
        /// </summary>
        Position,
        PositionEnd = Position + 5,
        Rotation,
        RotationEnd = Rotation + 5,
        EndOfField
    }

#endregion
}
