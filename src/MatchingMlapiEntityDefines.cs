/*
 * Defines the player record exchanged during MLAPI-based matching, plus two enums used by the
 * matching setup. NetCommandPlayerCustomData writes itself to a PooledNetworkWriter in WriteStream
 * and rebuilds itself from a PooledNetworkReader in ReadStream. The two methods must keep the same
 * field order, types and pad-bit positions, because the stream has no field tags and any mismatch
 * shifts every later value. ReadStream reuses the existing Customize object and trophy array where
 * it can and fills the chat arrays in place, so one instance can be read into repeatedly.
 */
using UnityEngine;

/// <summary>
/// MLAPIを使用したマッチングのenumなどをまとめたもの
/// </summary>
public class MatchingMlapiEntityDefines
{
    /// <summary>
    /// Player data sent between peers during matching. The constructor allocates both chat arrays,
    /// but Customize and tropyId start null and must be set before WriteStream is called.
    /// </summary>
    public class NetCommandPlayerCustomData : IMatchingPlayerDataStore.IMatchingPlayerData
    {
        public string GroupId { get; set; }
        public ChaseGame.GameConstants.MatchingRank MatchingRank { get; set; }
        public int Power { get; set; }
        public int CharaId { get; set; }
        public string Name { get; set; }
        public bool HideName { get; set; }
        public bool IsHuman { get; set; }
        public int TitleId { get; set; }
        public int USkillId { get; set; }
        public int CSkillId { get; set; }
        public int USkillLevel { get; set; }
        public int CSkillLevel { get; set; }
        public int UAbilityId { get; set; }
        public int CAbility1Id { get; set; }
        public int CAbility2Id { get; set; }
        public int UAbilityLevel { get; set; }
        public int CAbility1Level { get; set; }
        public int CAbility2Level { get; set; }
        /// <summary>
        /// Read and written as nine packed strings, the human-side ids first and then the
        /// chaser-side ids.
        /// </summary>
        public CharacterModelCustomize Customize { get; set; }
        public int[] ChaserChatIds { get; set; }
        public int[] GetterChatIds { get; set; }
        public ushort ComId { get; set; }
        public bool IsBurst { get; set; }
        /// <summary>
        /// Sent with a one-byte count in front, so the reader knows how many strings follow.
        /// </summary>
        public string[] tropyId { get; set; }

        /// <summary>
        /// コンストラクタでは、各要素を適切な大きさに初期化する
        /// </summary>
        public NetCommandPlayerCustomData()
        {
            Name = string.Empty;

            // Both arrays hold 8 entries because ReadStream always reads exactly 8 pairs, whatever
            // length is written.
            ChaserChatIds = new int[8];
            GetterChatIds = new int[8];
        }

        /// <summary>
        /// 破棄では、配列の参照をはがす
        /// </summary>
        public void Dispose()
        {
            // After this, WriteStream and ReadStream would fail on the null arrays, so call it
            // only when the instance is no longer serialized.
            ChaserChatIds = null;
            GetterChatIds = null;
        }

        public void WriteStream(MLAPI.Serialization.Pooled.PooledNetworkWriter writer)
        {
            // The order of writes below is the wire format, and ReadStream has to mirror it step
            // for step.
            writer.WriteStringPacked(GroupId);
            writer.WriteByte((byte)MatchingRank);
            writer.WriteInt32(Power);
            // CharaId goes out as a single byte, so only values 0–255 come back unchanged on the
            // reading side.
            writer.WriteByte((byte)CharaId);
            writer.WriteBool(IsHuman);
            // Each WritePadBits here has a matching SkipPadBits in ReadStream at the same point,
            // so the following fields start in the same place for writer and reader.
            writer.WritePadBits();
            writer.WriteInt32Packed(USkillId);
            writer.WriteInt32Packed(CSkillId);
            writer.WriteInt32Packed(USkillLevel);
            writer.WriteInt32Packed(CSkillLevel);
            writer.WritePadBits();
            writer.WriteInt32Packed(UAbilityId);
            writer.WriteInt32Packed(CAbility1Id);
            writer.WriteInt32Packed(CAbility2Id);
            writer.WriteInt32Packed(UAbilityLevel);
            writer.WriteInt32Packed(CAbility1Level);
            writer.WriteInt32Packed(CAbility2Level);
            writer.WritePadBits();
            writer.WriteInt32Packed(TitleId);
            writer.WriteStringPacked(Name);
            writer.WriteBool(HideName);
            writer.WriteStringPacked(Customize.idHitoBody);
            writer.WriteStringPacked(Customize.idHitoHeadAcc);
            writer.WriteStringPacked(Customize.idHitoShoes);
            writer.WriteStringPacked(Customize.idHitoOthers);
            writer.WriteStringPacked(Customize.idOniBody);
            writer.WriteStringPacked(Customize.idOniHeadAcc);
            writer.WriteStringPacked(Customize.idOniShoes);
            writer.WriteStringPacked(Customize.idOniOthers);
            writer.WriteStringPacked(Customize.idOniWeapon);
            writer.WritePadBits();
            // The loop length comes from ChaserChatIds and the same index is used on
            // GetterChatIds, so the two arrays are written as interleaved pairs. For example, with
            // 8 entries this writes 16 packed ints: chaser0, getter0, chaser1, getter1 and so on.
            for (int i = 0; i < ChaserChatIds.Length; i++)
            {
                writer.WriteInt32Packed(ChaserChatIds[i]);
                writer.WriteInt32Packed(GetterChatIds[i]);
            }
            writer.WriteUInt16Packed(ComId);
            writer.WriteBool(IsBurst);
            // A count byte goes first. For example, with two trophies the writer sends the byte 2
            // and then two packed strings.
            writer.WriteByte((byte)tropyId.Length);
            for (int i = 0; i < tropyId.Length; i++)
            {
                writer.WriteStringPacked(tropyId[i]);
            }
            writer.WritePadBits();
        }

        public void ReadStream(MLAPI.Serialization.Pooled.PooledNetworkReader reader)
        {
            GroupId = reader.ReadStringPacked();
            MatchingRank = (ChaseGame.GameConstants.MatchingRank)reader.ReadByte();
            Power = reader.ReadInt32();
            // The byte written for CharaId widens back into the int property.
            CharaId = reader.ReadByte();
            IsHuman = reader.ReadBool();
            reader.SkipPadBits();
            USkillId = reader.ReadInt32Packed();
            CSkillId = reader.ReadInt32Packed();
            USkillLevel = reader.ReadInt32Packed();
            CSkillLevel = reader.ReadInt32Packed();
            reader.SkipPadBits();
            UAbilityId = reader.ReadInt32Packed();
            CAbility1Id = reader.ReadInt32Packed();
            CAbility2Id = reader.ReadInt32Packed();
            UAbilityLevel = reader.ReadInt32Packed();
            CAbility1Level = reader.ReadInt32Packed();
            CAbility2Level = reader.ReadInt32Packed();
            reader.SkipPadBits();
            TitleId = reader.ReadInt32Packed();
            Name = reader.ReadStringPacked();
            HideName = reader.ReadBool();

            // Keeps an existing Customize instance so that repeated reads overwrite its fields
            // instead of allocating a new one.
            if (Customize == null)
                Customize = new CharacterModelCustomize();

            Customize.idHitoBody = reader.ReadStringPacked();
            Customize.idHitoHeadAcc = reader.ReadStringPacked(); ;
            Customize.idHitoShoes = reader.ReadStringPacked(); ;
            Customize.idHitoOthers = reader.ReadStringPacked(); ;
            Customize.idOniBody = reader.ReadStringPacked(); ;
            Customize.idOniHeadAcc = reader.ReadStringPacked(); ;
            Customize.idOniShoes = reader.ReadStringPacked(); ;
            Customize.idOniOthers = reader.ReadStringPacked(); ;
            Customize.idOniWeapon = reader.ReadStringPacked(); ;
            reader.SkipPadBits();
            // The count is fixed at 8 here, unlike the writer, and the values go straight into the
            // arrays the constructor allocated.
            for (int i = 0; i < 8; i++)
            {
                ChaserChatIds[i] = reader.ReadInt32Packed();
                GetterChatIds[i] = reader.ReadInt32Packed();
            }
            ComId = reader.ReadUInt16Packed();
            IsBurst = reader.ReadBool();

            var cnt = reader.ReadByte();
            // The array is reallocated only when it is missing or its length differs. For example,
            // if the previous read got 3 and this one gets 3, the old array is overwritten; if
            // this one gets 0, an empty array is used and no strings are read.
            if (tropyId == null || tropyId.Length != cnt)
            {
                tropyId = new string[cnt];
            }

            for (int i = 0; i < tropyId.Length; i++)
            {
                tropyId[i] = reader.ReadStringPacked();
            }
            reader.SkipPadBits();
        }
    }

	/// <summary>
	/// Readyタイプ
	/// 0でNormal、1でHito、2でOni
	/// </summary>
	public enum ReadyType
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// ヒト
        /// </summary>
        Hito = 1,

        /// <summary>
        /// オニ
        /// </summary>
        Oni = 2,
        /// <summary>
        /// Player and Harry are aliases for the same values as Normal (0) and Hito (1), not
        /// separate states.
        /// </summary>
        Player = Normal,
        Harry = Hito,
    }

    /// <summary>
    /// チームORランダム(暫定
    /// </summary>

    public enum E_TeamMake
    {
        /// <summary>
        /// AAABBB
        /// </summary>
        AAABBB = 0,

        /// <summary>
        /// ABABAB
        /// </summary>
        ABABAB = 1,

        /// <summary>
        /// Has no explicit value, so it takes 2, one more than ABABAB.
        /// </summary>
        TestModeMatchingGroup,
    }
}
