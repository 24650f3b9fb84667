/*
 * Owns a match snapshot and converts it to and from a WorldSnapshotData, whose Bytes, Ushorts,
 * Ints, Floats, ULongs and Vec3s arrays each hold fields at fixed slot indices. The constructor
 * allocates every nested state object and six default players; both buffer methods dereference
 * these without null checks and depend on that. WorldSnapshotBufferWrite and
 * WorldSnapshotBufferRead must agree slot for slot, but each declares its own local index
 * constants, so moving a field means editing both. The player entity class packs its flags, chat
 * counts and run distance into single integers, which the buffer methods place in per-player
 * slots.
 */
using ChaseGame;
using UnityEngine;
using BattlePlayerUnitDefines;
using static NetworkingGameMasterDefines;
using System;
using GameConstants = ChaseGame.GameConstants;

public class NetworkingGameMasterWorldSnapshotEntity
{
    public NetworkingGameMasterWorldSnapshot WorldSnapshot { get; set; } = new NetworkingGameMasterWorldSnapshot();

    /// <summary>
    /// Every player starts as Oni, Kaneo and Male. When a buffer is read, DeserializeIntBitFields
    /// overwrites these values from the flag bits.
    /// </summary>
    public NetworkingGameMasterWorldSnapshotEntity()
    {
        var players = WorldSnapshot.Players;
        for (int i = 0; i < players.Length; i++)
        {
            var entryTeam = BattleTeamDefs.EntryTeam.Oni;
            var item = new NetworkingGameMasterWorldSnapshotPlayerEntity();
            players[i] = item;

            item.Team = entryTeam;
            item.Role = GameConstants.Role.Kaneo;
            item.ModelType = ModelType.Male;
        }

        WorldSnapshot.Escape = new Escape();
        WorldSnapshot.CheckPointState = new WSCheckPointState();
        WorldSnapshot.BigJumpPointStates = new WSBigJumpPointState();
        // Four is the most the write path can hold, because each entry takes two of the eight
        // bytes packed into ULongs slot 4.
        WorldSnapshot.WarpPointStates = new WSWarpPointState[4];
        for (int i = 0; i < WorldSnapshot.WarpPointStates.Length; i++)
        {
            WorldSnapshot.WarpPointStates[i] = new WSWarpPointState();
        }
        WorldSnapshot.ShutterState = new ShutterState();
        WorldSnapshot.MatchMake = new MatchMake();
        WorldSnapshot.ChainCount = new ChainCount();
        WorldSnapshot.ResultNetInfo = new ResultNetInfo();
        WorldSnapshot.MasterKey = new MasterKey();
        WorldSnapshot.ChargePoint = new NetworkingGameMasterDefines.ChargePoint();
        WorldSnapshot.Item = new HitoItem();
        WorldSnapshot.AbilityEffect = new PlayerAbilityEffect();
        WorldSnapshot.SyncObject = new SyncObject();
        WorldSnapshot.SakasamaStatus = new SakasamaRuleStatus();
        WorldSnapshot.RespawnPointState = new RespawnPointState();
        WorldSnapshot.EnteredAreaState = new EnteredAreaState();
    }

    /// <summary>
    /// Fills the caller's arrays in place and allocates none of them, so each array must already
    /// reach its highest slot: at least Bytes 57, Ushorts 35, Ints 43, ULongs 20, and Floats and
    /// Vec3s 11. Slots this method skips keep whatever they held before.
    /// </summary>
    public void WorldSnapshotBufferWrite(WorldSnapshotData wsData)
    {
        var byteData = wsData.Bytes;
        var uShortData = wsData.Ushorts;
        var intData = wsData.Ints;
        var floatData = wsData.Floats;
        var ulongsData = wsData.ULongs;
        var vector3Data = wsData.Vec3s;

        //0 ゲームフェーズ(1)
        int startByteIndex = 0;
        byteData[startByteIndex] = (byte)WorldSnapshot.Phase;

        //1 会長の条件達成、脱出ID(1)
        startByteIndex = 1;
        byteData[startByteIndex] = WorldSnapshot.Escape.Serialize();

        //2 延長回数(1)
        startByteIndex = 2;
        byteData[startByteIndex] = (byte)WorldSnapshot.DownRemain;

        //3 セカンドアタック
        startByteIndex = 3;
        byteData[startByteIndex] = (byte)WorldSnapshot.SecondAttackTeam;

        //4 体当たり(2)
        startByteIndex = 4;
        // Takes bytes 4 and 5, so the next field can start at 6.
        for (int i = 0; i < 2; i++)
        {
            byteData[startByteIndex + i] = WorldSnapshot.BigJumpPointStates.ToByte(i);
        }

        //6 バッチリ
        startByteIndex = 6;
        // Only one byte of the result info goes here. Its per-player values go into the Ushorts,
        // ULongs and Ints slots inside the player loop.
        byteData[startByteIndex] = WorldSnapshot.ResultNetInfo.Serialize();

        //13 マッチメイキング
        startByteIndex = 13;
        // Bytes 7 to 12, between the result byte and this one, hold the per-player EnkiCursedRate
        // values written in the player loop.
        byteData[startByteIndex] = WorldSnapshot.MatchMake.Serialize();

        //14 プレイヤーアイテム
        startByteIndex = 14;
        // Player item bytes start at 14 and ability effects start at 20, so this loop has room for
        // six entries.
        for(int i = 0; i < WorldSnapshot.Item.isPlayerUseItems.Length; i++)
        {
            byteData[startByteIndex + i] = WorldSnapshot.Item.SerializePlayerData(i);
        }

        //50 誘惑エリア
        startByteIndex = 50;
        // Written here, before lower slots, but it occupies bytes 50 to 55; the switch byte at 56
        // bounds it to six entries.
        for(int i = 0; i < WorldSnapshot.EnteredAreaState.enteredAreas.Length; i++)
        {
            byteData[startByteIndex + i] = WorldSnapshot.EnteredAreaState.Serialize(i);
        }

        //20 アビリティ効果(18)
        startByteIndex = 20;
        for (int playerIndex = 0; playerIndex < WorldSnapshot.Players.Length; playerIndex++)
        {
            for (int effectIndex = 0; effectIndex < 3; effectIndex++)
            {
                // Uses three bytes per player. For example, player 2's effect 1 lands at 20 + 2*3
                // + 1 = 27, and six players fill bytes 20 to 37.
                int dataIndex = startByteIndex + playerIndex * 3 + effectIndex;
                byteData[dataIndex] = WorldSnapshot.AbilityEffect.Serialize(playerIndex, effectIndex);
            }
        }

        //38 アビリティポイント(6)
        startByteIndex = 38;
        for(int i = 0; i < 6; i++)
        {
            byteData[startByteIndex + i] = WorldSnapshot.AbilityEffect.SerializeAbilityPoint(i);
        }
        //44 相対的ABエフェクト効果(6)
        startByteIndex = 44;
        for(int i = 0; i < 6; i++)
        {
            byteData[startByteIndex + i] = WorldSnapshot.AbilityEffect.SerializeRelativeAbilityEffectivies(i);
        }

        //56 共有状態
        startByteIndex = 56;
        byteData[startByteIndex] = WorldSnapshot.SyncObject.SerializeSwitchEnables();

        //ここからushortのデータ
        //0-1 チームごとのマスターキー
        int ushortStartIndex = 0;
        // Each team's enum value is used directly as its Ushorts offset. Charged key power begins
        // at slot 2, so team values must stay between 0 and 1.
        foreach (var team in Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)))
        {
            uShortData[ushortStartIndex + (int)(BattleTeamDefs.EntryTeam)team] = (ushort)WorldSnapshot.MasterKey.GetNetValue((BattleTeamDefs.EntryTeam)team);
        }

        //20 チャージポイント
        ushortStartIndex = 20;
        // Slot 20 sits between max steal power (14 to 19) and run distance (21 to 26).
        uShortData[ushortStartIndex] = WorldSnapshot.ChargePoint.Serialize();

        //ここからintのデータ
        // 0 ゲームフェーズのハッシュ値
        int startIndex = 0;
        intData[startIndex] = WorldSnapshot.PhaseHash;

        // 1 制限時間残
        startIndex = 1;
        intData[startIndex] = WorldSnapshot.TimeRemain;

        // 2 チェインの数
        // ゲーム状態
        const int bigJumpPointStateUlongDataIndex = 4;
        const int playerDashGaugeUlongDataIndex = 5;
        const int shutterStateUlongDataIndex = 18;
        const int hitoItemStateUlongDataIndex = 20;

        /// プレイヤー情報
        // 3 以降 プレイヤー情報のフラグ状態

        const int playerPositionVector3DataIndex = 0;
        const int playerVelocityVector3DataIndex = 6;
        const int hitoItemBoxIsOpenIntDataIndex = 39;
        const int syncObjectSyncTimeIntDataIndex = 40;

        const int respawnPointStateByteDataIndex = 57;
        // Per-player Ints are laid out as flags 3–8, chat counts 9–14, key power 15–20, state
        // numbers 21–26, state sequence numbers 27–32 and battle achievements 33–38. The
        // whole-match ints at 39 to 43 follow.
        int playerDataIntIndex = 3;

        int posIntDataIndex = 21;
        int chatIntDataIndex = 9;
        int ushortNetKeyPowerIntDataIndex = 15;
        // Charged key power goes in Ushorts 2 to 7, directly after the per-team master keys.
        int ushortKeyPower = 2;
        int ushortContributeUlongsDataIndex = 6;
        int maxStealPowerUshortDataIndex = 14;
        int maxSurviveTimeUshortDataIndex = 8;
        int battleAchivementIntDataIndex = 33;
        int startActiveSkillBytesDataIndex = 7;
        int activeSkillUlongsDataIndex = 12;
        int runDistanceUshortDataIndex = 21;
        int emoteUshortDataIndex = 27;
        int yAxisAngleFloatDataIndex = 0;
        int heightFloatDataIndex = 6;
        int runUshortDataIndex = 30;

        for (int i = 0; i < WorldSnapshot.Players.Length; i++)
        {
            var player = WorldSnapshot.Players[i];

            intData[playerDataIntIndex + i] = player.SerializeIntBitFields();
            intData[posIntDataIndex + i] = player.StateNumber;
            intData[posIntDataIndex + 6 + i] = player.StateSequenceNumber;

            // Two emote IDs share one ushort. The even player assigns the low byte, which clears
            // the high byte, and the following odd player ORs its ID into the high byte. For
            // example, players 2 and 3 with IDs 5 and 9 give Ushorts[28] = 5 | 9<<8 = 2309. The
            // even player must be written first, and IDs above 255 lose their upper bits.
            if (i % 2 == 0)
            {
                int unitIndex = i / 2;
                uShortData[emoteUshortDataIndex + unitIndex] = (byte)(player.EmoteId & 0x00ff);
            }
            else
            {
                int unitIndex = i / 2;
                uShortData[emoteUshortDataIndex + unitIndex] |= (ushort)((player.EmoteId & 0x00ff) << 8);
            }

            intData[ushortNetKeyPowerIntDataIndex + i] = player.NetKeyPower;
            intData[chatIntDataIndex + i] = player.SerializeChatCount();
            byteData[startActiveSkillBytesDataIndex + i] = player.SkillSyncParameters.SerializeEnkiCursedRate();
            vector3Data[playerPositionVector3DataIndex + i] = player.Position;
            vector3Data[playerVelocityVector3DataIndex + i] = player.Velocity;
            // run is converted to a 16-bit value by HalfUtil; the read path restores it with
            // UHalfToSingle.
            uShortData[runUshortDataIndex + i] = HalfUtil.SingleToUHalf(player.run);
            floatData[yAxisAngleFloatDataIndex + i] = player.RotationY;
            floatData[heightFloatDataIndex + i] = player.Height;

            var skillData = player.SkillSyncActives.Serialize();
            ulongsData[activeSkillUlongsDataIndex + i] = skillData;
            uShortData[runDistanceUshortDataIndex + i] = player.SerializeRunDistance();


            //バッチリ
            ResultPlayerNetInfo netInfo = WorldSnapshot.ResultNetInfo.PlayerNetInfos[i];
            uShortData[ushortKeyPower + i] = (ushort)netInfo.NetChargedKeyPower;
            uShortData[maxStealPowerUshortDataIndex + i] = (ushort)netInfo.NetMaxStealKeyPower;
            uShortData[maxSurviveTimeUshortDataIndex + i] = (ushort)netInfo.NetMaxSurviveTime;
            ulongsData[ushortContributeUlongsDataIndex + i] = netInfo.SerializeContributeData();
            intData[battleAchivementIntDataIndex + i] = netInfo.SerializeBattleAchivementData();
        }

        // Written after the loop, but slot 2 does not overlap any per-player slot, so this order
        // has no effect.
        startIndex = 2;
        intData[startIndex] = WorldSnapshot.ChainCount.Serialize();

        startIndex = hitoItemBoxIsOpenIntDataIndex;
        intData[startIndex] = WorldSnapshot.Item.SerializeIsOpenBoxes();

        startIndex = syncObjectSyncTimeIntDataIndex;
        intData[startIndex] = WorldSnapshot.SyncObject.SerializeSyncObjectTime();
        
        startIndex = syncObjectSyncTimeIntDataIndex + 1;
        intData[startIndex] = WorldSnapshot.SyncObject.SerializeSyncObjectStartTime();

        startIndex = syncObjectSyncTimeIntDataIndex + 2;
        intData[startIndex] = WorldSnapshot.SyncObject.SerializeAnimationHash();

        startIndex = syncObjectSyncTimeIntDataIndex + 3;
        intData[startIndex] = WorldSnapshot.SakasamaStatus.Serialize();

        startIndex = respawnPointStateByteDataIndex;
        byteData[startIndex] = WorldSnapshot.RespawnPointState.Serialize();

        int ulDataIndex = 0;

        // The callback receives the check point's own index, so its ulongs land in slots 0 and up.
        // The read side expects four of them.
        WorldSnapshot.CheckPointState.ToULong((index, val) => { ulongsData[ulDataIndex + index] = val; });
        ulong idx = 0;

        // Starts from eight zero bytes. Warp entry i fills bytes 2i and 2i+1, and the same
        // BitConverter calls on the read side undo the packing.
        byte[] warpPointStates = BitConverter.GetBytes(idx);
        for (int i = 0; i < WorldSnapshot.WarpPointStates.Length; i++)
        {
            WorldSnapshot.WarpPointStates[i].ToBytes(out warpPointStates[i * 2], out warpPointStates[i * 2 + 1]);
        }
        idx = BitConverter.ToUInt64(warpPointStates, 0);
        int bigJumpPointsIndex = bigJumpPointStateUlongDataIndex;
        ulongsData[bigJumpPointsIndex] = idx;

        ulong idxxx = 0;

        // One byte per player: each DashGaugeRate is truncated to 0–255, so 300 is sent as 44.
        // Bytes 6 and 7 stay zero.
        byte[] warpPointStatesxxx = BitConverter.GetBytes(idxxx);
        for (int i = 0; i < WorldSnapshot.Players.Length; i++)
        {
            warpPointStatesxxx[i] = (byte)WorldSnapshot.Players[i].DashGaugeRate;
        }
        idxxx = BitConverter.ToUInt64(warpPointStatesxxx, 0);

        ulongsData[playerDashGaugeUlongDataIndex] = idxxx;

        ulDataIndex = shutterStateUlongDataIndex;
        {
            // Only the first two ulongs of the shutter state are sent, in slots 18 and 19.
            ulong[] data = WorldSnapshot.ShutterState.Serialize();
            ulongsData[ulDataIndex] = data[0];
            ulongsData[ulDataIndex + 1] = data[1];
        }

        ulDataIndex = hitoItemStateUlongDataIndex;
        ulongsData[ulDataIndex] = WorldSnapshot.Item.SerializeItemList();
    }

    /// <summary>
    /// Overwrites the snapshot's fields from a buffer laid out exactly as WorldSnapshotBufferWrite
    /// lays it out. Every slot index below must match the writer's.
    /// </summary>
    public void WorldSnapshotBufferRead(WorldSnapshotData wsData   // ワールドスナップショットサイズが変わったらここ変える
    )
    {
        //0
        int byteDataIndex = 0;
        WorldSnapshot.Phase = (GameMainPhaseDefine.Phase)wsData.Bytes[byteDataIndex];

        //1
        byteDataIndex = 1;
        WorldSnapshot.Escape.Deserialize(wsData.Bytes[byteDataIndex]);

        byteDataIndex = 2;
        WorldSnapshot.DownRemain = wsData.Bytes[byteDataIndex];

        byteDataIndex = 3;
        WorldSnapshot.SecondAttackTeam = (BattleTeamDefs.EntryTeam)wsData.Bytes[byteDataIndex];

        //4
        byteDataIndex = 4;
        for (int i = 0; i < 2; i++)
        {
            WorldSnapshot.BigJumpPointStates.FromByte(i, wsData.Bytes[byteDataIndex + i]);
        }
        //6
        byteDataIndex = 6;
        WorldSnapshot.ResultNetInfo.Deserialize(wsData.Bytes[byteDataIndex]);

        //13
        byteDataIndex = 13;
        WorldSnapshot.MatchMake.Deserialize(wsData.Bytes[byteDataIndex]);

        //14
        byteDataIndex = 14;
        // This bound comes from playerPossessItemIds, while the writer's bound comes from
        // isPlayerUseItems. Both index the bytes from 14 onward.
        for (int i = 0; i < WorldSnapshot.Item.playerPossessItemIds.Length; i++)
        {
            WorldSnapshot.Item.DeserializePlayerdata(i, wsData.Bytes[byteDataIndex + i]);
        }

        //50 誘惑エリア
        byteDataIndex = 50;
        for (int i = 0; i < WorldSnapshot.EnteredAreaState.enteredAreas.Length; i++)
        {
            WorldSnapshot.EnteredAreaState.Deserialize(i, wsData.Bytes[byteDataIndex + i]);
        }

        //20
        byteDataIndex = 20;
        for (int playerIndex = 0; playerIndex < WorldSnapshot.Players.Length; playerIndex++)
        {
            for (int effectIndex = 0; effectIndex < 3; effectIndex++)
            {
                // Same three-bytes-per-player layout as the writer: player 5's effect 2 reads byte
                // 20 + 15 + 2 = 37.
                int effectDataIndex = byteDataIndex + playerIndex * 3 + effectIndex;
                WorldSnapshot.AbilityEffect.Deserialize(wsData.Bytes[effectDataIndex], playerIndex, effectIndex);
            }
        }

        byteDataIndex = 38;
        for(int i = 0; i < 6; i++)
        {
            WorldSnapshot.AbilityEffect.DeserializeAbilityPoint(i, wsData.Bytes[byteDataIndex + i]);
        }
        byteDataIndex = 44;
        for(int i = 0; i < 6; i++)
        {
            WorldSnapshot.AbilityEffect.DeserializeRelativeAbilityEffectivies(i, wsData.Bytes[byteDataIndex + i]);
        }

        //56
        byteDataIndex = 56;
        WorldSnapshot.SyncObject.DeserializeSwitchEnables(wsData.Bytes[byteDataIndex]);

        //ここからushortのデータ
        //0-1 チームごとのマスターキー
        int ushortStartDataIndex = 0;
        // Team enum values double as Ushorts offsets, mirroring the writer.
        foreach (var team in Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)))
        {
            WorldSnapshot.MasterKey.SetNetValue((BattleTeamDefs.EntryTeam)team, wsData.Ushorts[ushortStartDataIndex + (int)(BattleTeamDefs.EntryTeam)team]);
        }
        ushortStartDataIndex = 20;
        WorldSnapshot.ChargePoint.Deserialize(wsData.Ushorts[ushortStartDataIndex]);

        //0
        var intDataIndex = 0;
        WorldSnapshot.PhaseHash = wsData.Ints[intDataIndex];

        //1
        intDataIndex = 1;
        int intValue;
        intValue = wsData.Ints[intDataIndex];
        WorldSnapshot.TimeRemain = intValue;

        //2 くっつけてる数

        // ゲーム状態
        const int checkPointStateUlongDataIndex = 0;
        const int bigJumpPointStateUlongDataIndex = 4;
        const int playerDashGaugeUlongDataIndex = 5;
        const int shutterStateUlongDataIndex = 18;
        const int hitoItemStateUlongDataIndex = 20;
        const int syncObjectStartTimeIntDataIndex = 41;
        const int chargeKeyPowerUshortDataIndex = 2;


        /// プレイヤー情報
        // 3 以降
        intDataIndex = 3;
        // プレイヤー情報のフラグ状態

        const int runUshortDataIndex = 30;
        const int chatUshortDataIndex = 9;
        const int netKeyPowerUshortDataIndex = 15;
        const int emoteUshorttDataIndex = 27;
        const int maxStealPowerUshortDataIndex = 14;
        const int maxSurviveTimeUshortDataIndex = 8;
        const int runDistanceUshortDataIndex = 21;

        const int ushortContributeUlongsDataIndex = 6;
        const int activeSkillUlongsDataIndex = 12;
        const int skillDetailsBytesDataIndex = 7;
        const int playerPositionVector3DataIndex = 0;
        const int playerVelocityVector3DataIndex = 6;
        const int yAxisAngleFloatDataIndex = 0;
        const int heightFloatDataIndex = 6;
        const int battleAchivementIntDataIndex = 33;
        const int hitoItemBoxIsOpenIntDataIndex = 39;
        const int syncObjectSyncTimeIntDataIndex = 40;
        const int syncObjectAnimationHashIntDataIndex = 42;
        const int sakasamaStatusIntDataIndex = 43;
        const int respawnPointStateByteDataIndex = 57;
        int playerDataIntIndex;

        for (int i = 0; i < WorldSnapshot.Players.Length; i++)
        {
            var player = WorldSnapshot.Players[i];


            // Player i's flag int sits at 3 + i, covering slots 3 to 8.
            intValue = wsData.Ints[intDataIndex + i]; // x 3 : 3 ~ 8
            player.DeserializeIntBitFields(intValue);

            // The literals 21 and 27 match the writer's posIntDataIndex and posIntDataIndex + 6.
            playerDataIntIndex = 21;
            player.StateNumber = wsData.Ints[playerDataIntIndex + i];

            playerDataIntIndex = 27;
            player.StateSequenceNumber = wsData.Ints[playerDataIntIndex + i];

            if (i % 2 == 0)
            {
                int unitIndex = i / 2;
                // The literal 27 equals emoteUshorttDataIndex. Even players take the low byte and
                // odd players shift down the high byte, so 2309 yields 5 for player 2 and 9 for
                // player 3.
                player.EmoteId = wsData.Ushorts[27 + unitIndex] & 0x00ff;
            }
            else
            {
                int unitIndex = i / 2;
                player.EmoteId = ((wsData.Ushorts[emoteUshorttDataIndex + unitIndex] & 0xff00) >> 8);
            }

            playerDataIntIndex = netKeyPowerUshortDataIndex;
            player.NetKeyPower = wsData.Ints[playerDataIntIndex + i];

            player.DeserializeChatCount(wsData.Ints[chatUshortDataIndex + i]);

            player.Position = wsData.Vec3s[playerPositionVector3DataIndex + i];
            player.Velocity = wsData.Vec3s[playerVelocityVector3DataIndex + i];

            player.run = HalfUtil.UHalfToSingle(wsData.Ushorts[runUshortDataIndex + i]);

            player.RotationY = wsData.Floats[yAxisAngleFloatDataIndex + i];

            // 足のとこ
            player.Height = wsData.Floats[heightFloatDataIndex + i];

            player.SkillSyncActives.Deserialize(wsData.ULongs[activeSkillUlongsDataIndex + i]);
            player.SkillSyncParameters.DeserializeEnkiCursedRate(wsData.Bytes[skillDetailsBytesDataIndex + i]);

            player.DeserializeRunDistance(wsData.Ushorts[runDistanceUshortDataIndex + i]);
            ResultPlayerNetInfo netInfo = WorldSnapshot.ResultNetInfo.PlayerNetInfos[i];
            // The slot values widen from ushort back to whatever the net info fields hold. Any
            // wrap the writer caused is not undone.
            netInfo.NetChargedKeyPower = wsData.Ushorts[chargeKeyPowerUshortDataIndex + i];
            netInfo.NetMaxStealKeyPower = wsData.Ushorts[maxStealPowerUshortDataIndex + i];
            netInfo.NetMaxSurviveTime = wsData.Ushorts[maxSurviveTimeUshortDataIndex + i];

            netInfo.DeserializeContributeData(wsData.ULongs[ushortContributeUlongsDataIndex + i]);

            netInfo.DeserializeBattleAchivementData(wsData.Ints[battleAchivementIntDataIndex + i]);
        }

        //2
        intDataIndex = 2;
        WorldSnapshot.ChainCount.Deserialize(wsData.Ints[intDataIndex]);

        intDataIndex = hitoItemBoxIsOpenIntDataIndex;
        WorldSnapshot.Item.DeserializeIsOpenBoxes(wsData.Ints[intDataIndex]);

        intDataIndex = syncObjectSyncTimeIntDataIndex;
        WorldSnapshot.SyncObject.DeserializeSyncObjectTime(wsData.Ints[intDataIndex]);

        intDataIndex = syncObjectStartTimeIntDataIndex;
        WorldSnapshot.SyncObject.DeserializeSyncObjectStartTime(wsData.Ints[intDataIndex]);
        
        intDataIndex = syncObjectAnimationHashIntDataIndex;
        WorldSnapshot.SyncObject.DeserializeAnimationHash(wsData.Ints[intDataIndex]);

        intDataIndex = sakasamaStatusIntDataIndex;
        WorldSnapshot.SakasamaStatus.Deserialize(wsData.Ints[intDataIndex]);

        int dataIndex = respawnPointStateByteDataIndex;
        WorldSnapshot.RespawnPointState.Deserialize(wsData.Bytes[dataIndex]);

        dataIndex = checkPointStateUlongDataIndex;
        // Reads four ulongs, the count given by CheckPointsULongCount.
        for (int i = 0; i < 4; i++)
        {
            WorldSnapshot.CheckPointState.FromULong(i, wsData.ULongs[dataIndex + i]);
        }

        dataIndex = bigJumpPointStateUlongDataIndex;

        // Unpacks slot 4 into eight bytes and hands two bytes to each of the four warp states.
        ulong idx = wsData.ULongs[dataIndex];
        byte[] warpPointStates = BitConverter.GetBytes(idx);
        for (int i = 0; i < WorldSnapshot.WarpPointStates.Length; i++)
        {
            WorldSnapshot.WarpPointStates[i].FromBytes(warpPointStates[i * 2 + 0], warpPointStates[i * 2 + 1]);
        }

        dataIndex = playerDashGaugeUlongDataIndex;
        idx = wsData.ULongs[dataIndex];
        // Reuses the byte array for the dash gauges, so each player gets back a value between 0
        // and 255.
        warpPointStates = BitConverter.GetBytes(idx);
        for (int i = 0; i < WorldSnapshot.Players.Length; i++)
        {
            WorldSnapshot.Players[i].DashGaugeRate = warpPointStates[i];
        }

        dataIndex = shutterStateUlongDataIndex;
        // Passes slots 18 and 19 as the two-element array that ShutterState.Serialize produced.
        WorldSnapshot.ShutterState.Desialize(new[]{ wsData.ULongs[dataIndex], wsData.ULongs[dataIndex + 1] });

        dataIndex = hitoItemStateUlongDataIndex;
        WorldSnapshot.Item.DeserializeItemList(wsData.ULongs[dataIndex]);
    }
}

/// <summary>
/// One player's synchronized state. The buffer methods copy its position, rotation, height and
/// skill data directly, and pack its flags, chat counts and run distance through the methods below.
/// </summary>
public class NetworkingGameMasterWorldSnapshotPlayerEntity : IWarpPointPlayer
{
    private BattleTeamDefs.EntryTeam entryTeam;
    private ModelType charaType;
    private GameConstants.Role teamRole = GameConstants.Role.Kaneo;

    public SkillSyncActives SkillSyncActives = new SkillSyncActives();
    public SkillSyncParameters SkillSyncParameters = new SkillSyncParameters();

    public bool Enabled { get; set; }
    public BattleTeamDefs.EntryTeam Team
    {
        get
        {
            return entryTeam;
        }
        set
        {
            if (entryTeam != value)
            {
                entryTeam = value;
            }
        }
    }
    public GameConstants.Role Role
    {
        get { return teamRole; }
        set 
        { 
            teamRole = value; 
        }
    }
    public ModelType ModelType { 
        get
        {
            return charaType;
        }
        set
        {
            charaType = value;
        }
    }
    public bool IsPhysicsInvalid { get; set; }
    public bool IsDashActivate { get; set; }
    public int DashGaugeRate { get; set; }
    public bool Downed { get; set; }
    public int KillerEntryNumber { get; set; }
    public bool Invincible { get; set; }
    public IWarpPointPlayer.State WarpState { get; set; }
    //アニメーションのステート

    public int StateNumber { get; set; }
    public int StateSequenceNumber { get; set; }

    // 絵文字
    public int EmoteId { get; set; }

    public int NetKeyPower { get; set; } = 0;
    /// <summary>
    /// Reads and writes the same storage as NetKeyPower, which is the value sent at Ints 15 + i.
    /// </summary>
    public int KeyPower
    {
        get { return NetKeyPower; }
        set { NetKeyPower = value; }
    }
    public bool EnableCharge { get; set; }
    public bool IsCharging { get; set; }
    public bool KeyPowerGetTrigger { get; set; }
    //位置
    public Vector3 Position { get; set; } = Vector3.zero;
    //速度
    public Vector3 Velocity { get; set; } = Vector3.zero;
    public float RotationY { get; set; }
    public float run { get; set; }
    public ChatPlayer ChatPlayer { get; set; }
    public int RunDistance { get; set; }
    public int WarpCount { get; set; }
    public AbilitySyncData AbilitySyncData = new AbilitySyncData();

    //足の長さとして使う
    public float Height { get; set; } = 1f;

    public NetworkingGameMasterWorldSnapshotPlayerEntity()
    {
        ChatPlayer = new ChatPlayer();
    }

    /// <summary>
    /// Gives the bit positions of the packed flag int: Killer spans bits 7 to 9 and WarpState spans
    /// bits 11 to 12, and everything fits below bit 16. The serialize and deserialize methods write
    /// these shifts as literals, so changing a position means editing all three.
    /// </summary>
    public enum BitFields
    {
        Enabled = 0,
        EntryTeam = 1,
        Role = 2,
        ModelType = 3,
        IsPhysicsInvalid = 4,
        IsDashActivate = 5,
        Downed = 6,
        Killer = 7,
        KillerSize = 3,
        KillerEnd = 9,
        Invincible = 10,
        WarpState = 11,
        WarpStateEnd = 12,
        EnableCharge = 13,
        IsCharging = 14,
        IsGetKeyPower = 15,
        EndOfField = 16,
    }

    /// <summary>
    /// ORs each flag into its bit. For example, Enabled true, Team 1, Downed true and killer 5 give
    /// 1 + 2 + 64 + (5&lt;&lt;7 = 640) = 707.
    /// </summary>
    public int SerializeIntBitFields()
    {
        int intFlags = 0;

        intFlags |= Enabled ? 1 : 0;
        // Only the lowest bit of Team, Role and ModelType is kept, so an enum value of 2 is read
        // back as 0.
        intFlags |= ((int)Team & 1) << 1;    // 1bit
        intFlags |= ((int)Role & 1) << 2;    // 1bit
        intFlags |= ((int)ModelType & 1) << 3;  // 1bit
        intFlags |= (IsPhysicsInvalid ? 1 : 0) << 4;
        intFlags |= (IsDashActivate ? 1 : 0) << 5;
        intFlags |= (Downed ? 1 : 0) << 6;
        // Three bits, so killer numbers 0 to 7 round-trip.
        intFlags |= (KillerEntryNumber & 7) << 7;  // 3bit
        intFlags |= (Invincible ? 1 : 0) << 10;
        // Two bits, so warp states 0 to 3 round-trip.
        intFlags |= ((int)WarpState & 3) << 11;  // 2bit
        intFlags |= (EnableCharge ? 1 : 0) << 13;
        intFlags |= (IsCharging ? 1 : 0) << 14;
        intFlags |= (KeyPowerGetTrigger ? 1 : 0) << 15;

        return intFlags;
    }
    /// <summary>
    /// Masks each field back out at the same shift SerializeIntBitFields used; 707 gives back
    /// Enabled, Team 1, Downed and killer 5. Every field is overwritten, including the constructor
    /// defaults.
    /// </summary>
    public void DeserializeIntBitFields(int intFlags)
    {
        int val = intFlags;
        val = intFlags & 1;
        Enabled = val != 0;
        val = (intFlags >> 1) & 1;
        Team = (BattleTeamDefs.EntryTeam)val;
        val = (intFlags >> 2) & 1;
        Role = (GameConstants.Role)val;
        val = (intFlags >> 3) & 1;
        ModelType = (ModelType)val;
        val = (intFlags >> 4) & 1;
        IsPhysicsInvalid = (val != 0);
        val = (intFlags >> 5) & 1;
        IsDashActivate = (val != 0);
        val = (intFlags >> 6) & 1;
        Downed = (val != 0);
        val = (intFlags >> 7) & ((1 << 3) - 1);
        KillerEntryNumber = val;
        val = (intFlags >> 10) & 1;
        Invincible = (val != 0);
        val = (intFlags >> 11) & ((1 << 2) - 1);
        WarpState = (IWarpPointPlayer.State)val;
        val = (intFlags >> 13) & 1;
        EnableCharge = (val != 0);
        val = (intFlags >> 14) & 1;
        IsCharging = (val != 0);
        val = (intFlags >> 15) & 1;
        KeyPowerGetTrigger = (val != 0);

    }

    /// <summary>
    /// Packs each count into 4 bits, with the first entry in the highest nibble used. For example,
    /// counts {1, 2, 3} give 0x123 = 291. Counts above 15 lose their upper bits, and eight entries
    /// fill all 32 bits.
    /// </summary>
    public int SerializeChatCount()
    {
        int val = 0;

        for(int i = 0; i < ChatPlayer.InputCount.Length; i++)
        {
            val = val << 4;
            int add = ChatPlayer.InputCount[i] & 0b00001111;
            val = val | add;
        }

        return val;
    }

    /// <summary>
    /// Works from the lowest nibble upward and fills the array from its last slot back, which
    /// reverses the order the serializer used. 291 restores {1, 2, 3}.
    /// </summary>
    public void DeserializeChatCount(int val)
    {
        for(int i = 0; i < ChatPlayer.InputCount.Length; i++)
        {
            int dat = val & 0b00001111;
            ChatPlayer.InputCount[ChatPlayer.InputCount.Length - 1 - i] = dat;
            val = val >> 4;
        }
    }

    /// <summary>
    /// RunDistance takes the low 14 bits (0 to 16383) and WarpCount takes the top 2 bits (0 to 3).
    /// For example, distance 100 with count 2 gives 32768 + 100 = 32868, while a distance of 16384
    /// is sent as 0.
    /// </summary>
    public ushort SerializeRunDistance()
    {
        return (ushort)((ushort)(RunDistance & 0b0011111111111111) | (ushort)((ushort)(WarpCount << 14) & 0b1100000000000000));
    }

    /// <summary>
    /// Splits the value back into its parts, so 32868 gives RunDistance 100 and WarpCount 2.
    /// </summary>
    public void DeserializeRunDistance(ushort val)
    {
        RunDistance = val & 0b0011111111111111;
        WarpCount = (val & 0b1100000000000000) >> 14;
    }
}
