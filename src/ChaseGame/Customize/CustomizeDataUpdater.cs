/*
 * Applies customization edits to the stored player data. SetEvent attaches handlers to a
 * UserDataUpdateEvent hub and keeps a UiUpdateEvent. Each handler changes
 * XrpcDataManager.Instance's CharaCustomize or PossessionData, then fires DataStoredLocal with
 * both objects and a SettingMode so listeners can refresh. Accessory requests are checked against
 * master data first, and any failed check logs a warning and returns before anything is written or
 * announced. OnDisable detaches the handlers and clears both fields, so after that no request is
 * handled until SetEvent runs again.
 */
using System.Linq;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{

    /// <summary>
    /// カスタマイズで行われたユーザーデータの更新を実行する
    /// </summary>
    /// <remarks>
    /// このクラスのインスタンスはシーン上にはおかず、プレファブから生成を行う
    /// 各メソッド内で引数の不備のケアを行うこと
    /// </remarks>
    public class CustomizeDataUpdater : MonoBehaviour
    {
        /// <summary>
        /// Hub the handlers are attached to. It is kept so OnDisable can remove the same handlers
        /// it added.
        /// </summary>
        private UserDataUpdateEvent m_event = null;
        /// <summary>
        /// Target for the completion notice. Every handler calls its DataStoredLocal through
        /// CallbackUtil.InvokeSafety after writing.
        /// </summary>
        private UiUpdateEvent m_updateCompleteEvent = null;

        /// <summary>
        /// ユーザ情報更新リクエストのイベント
        /// </summary>
        /// <param name="e">ユーザー情報更新イベントのイベントハブ</param>
        public void SetEvent(UserDataUpdateEvent e, UiUpdateEvent uie)
        {
            m_event = e;
            m_updateCompleteEvent = uie;

            // Each handler added here has a matching removal in OnDisable. A handler added here
            // but not removed there would stay attached to the hub after this component is
            // disabled.
            m_event.UpdateAccessary += OnUpdateAccessary;
            m_event.UpdateSkill += OnUpdateSkill;
            m_event.UpdateAbility += OnUpdateAbility;
            m_event.UpdateChat += OnUpdateChat;
            m_event.UpdateChatSwitch += OnUpdateChatSwitch;
            m_event.UpdateSkillLvup += OnUpdateSkillLvup;
            m_event.UpdateAbilityLvup += OnUpdateAbilityLvup;
            m_event.UpdateAbilityMaster += OnUpdateAbilityMaster;
            m_event.UpdateShogo += OnUpdateShogo;
        }

        //==========================================================

        protected void OnDisable()
        {
            // Unity calls OnDisable even when SetEvent never ran, for example when the manager's
            // Start returned early. In that case m_event is null and there is nothing to detach.
            if (m_event != null)
            {
                m_event.UpdateAccessary -= OnUpdateAccessary;
                m_event.UpdateSkill -= OnUpdateSkill;
                m_event.UpdateAbility -= OnUpdateAbility;
                m_event.UpdateChat -= OnUpdateChat;
                m_event.UpdateChatSwitch -= OnUpdateChatSwitch;
                m_event.UpdateSkillLvup -= OnUpdateSkillLvup;
                m_event.UpdateAbilityLvup -= OnUpdateAbilityLvup;
                m_event.UpdateAbilityMaster -= OnUpdateAbilityMaster;
                m_event.UpdateShogo -= OnUpdateShogo;
            }
            // Clearing the references drops this component's hold on the hubs. Re-enabling does
            // not reattach anything; only SetEvent does that.
            m_event = null;

            m_updateCompleteEvent = null;
        }

        /// <summary>
        /// 現在表示中キャラクターの装備アクセサリを変更するリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateAccessary(int charaID, CustomizeConstants.DisplayRole role, CustomizeConstants.TargetDressParts partsType, string accessaryID)
        {

            //アクセサリをアンロードすることはない
            //キャラに対して外すことはない。
            //指定したアクセサリとIDが違えば変更か付与
            //仕立てをアイテムから削除することはない

            if (string.IsNullOrEmpty(accessaryID))
            {
                //アクセサリID が空の場合、外すのではなく、デフォルト値に修正
                //デフォルトアクセサリは親衛隊は持ってないかもなので考慮しない。
                var charaData = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.charaID == charaID);
                // No master row for this charaID means no default can be chosen. The request is
                // dropped with no write and no notice.
                if (charaData == null)
                {
                    Debug.LogWarning("アクセサリのデフォルトデータが見つかりませんでした");
                    return;
                }
                // The default is picked by part and role. For example, HEAD with role Hito takes
                // defaultHitoHeadAccID, while any other role takes the Oni column. A part not
                // listed leaves the ID empty, and the lookup below then fails.
                switch (partsType)
                {
                    case CustomizeConstants.TargetDressParts.HEAD:
                        accessaryID = role == CustomizeConstants.DisplayRole.Hito
                            ? charaData.defaultHitoHeadAccID
                            : charaData.defaultOniHeadAccID;
                        break;

                    case CustomizeConstants.TargetDressParts.BODY:
                        accessaryID = role == CustomizeConstants.DisplayRole.Hito
                            ? charaData.defaultHitoBodyAccID
                            : charaData.defaultOniBodyAccID;
                        break;

                    case CustomizeConstants.TargetDressParts.FOOT:
                        accessaryID = role == CustomizeConstants.DisplayRole.Hito
                            ? charaData.defaultHitoFootAccID
                            : charaData.defaultOniFootAccID;
                        break;

                    case CustomizeConstants.TargetDressParts.WEAPON:
                        // WEAPON ignores the role and always uses the Oni weapon default.
                        accessaryID = charaData.defaultOniWeaponAccID;
                        break;


                    case CustomizeConstants.TargetDressParts.OTHER:
                        accessaryID = role == CustomizeConstants.DisplayRole.Hito
                            ? charaData.defaultHitoOthersAccID
                            : charaData.defaultOniOthersAccID;
                        break;
                }
            }


            // The target record is fetched here but only written after the part's checks below
            // pass.
            var targetCharacter = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaID);

            //アクセサリ装備データがマッチするかを確認する。
            const int isHitoOni = 3; //あんとき。ひとのみ,おにのみ でも全部 3番のひとおに
            // For each part, the ID is resolved to an item row with FindById, and the item's
            // seriesId is resolved to an equip row with Find. The equip row must then accept both
            // the role and the character. A missing row at either step ends the request.
            switch (partsType)
            {
                case CustomizeConstants.TargetDressParts.HEAD:
                    var headAccParam = MasterDataManager.GetInstance().CharaHeadAcc.FindById(accessaryID);
                    if (headAccParam == null)
                    {
                        Debug.LogWarning("アクセサリのデータが見つかりませんでした");
                        return;
                    }

                    var hedEquip = MasterDataManager.GetInstance().CharaHeadAccEquip.Find(headAccParam.seriesId);
                    if (hedEquip == null)
                    {
                        Debug.LogWarning("アクセサリの装備データが見つかりませんでした");
                        return;
                    }

                    // Hito maps to HITO, Oni maps to ONI, and any other display role maps to ALL.
                    // Because && binds tighter than ||, the check below rejects when the row's
                    // hitoOni is neither this role nor 3, or when isEquipChara(charaID) is false.
                    // Example: a HITO row requested for Oni is rejected. A row with value 3 passes
                    // the role test for any role but still needs the character to match.
                    var headEquipCharaRole =
                        role == CustomizeConstants.DisplayRole.Hito
                            ? CharaEquipRole.HITO
                            : role == CustomizeConstants.DisplayRole.Oni
                                ? CharaEquipRole.ONI
                                : CharaEquipRole.ALL;

                    //master data の キャラ装備のrow の項目が 値が 違うか 3 いがいで IDが 一致していない
                    if (hedEquip.hitoOni != headEquipCharaRole && hedEquip.hitoOni != (CharaEquipRole)isHitoOni || !hedEquip.isEquipChara(charaID))
                    {
                        Debug.LogWarning("アクセサリの装備データの情報と合致しませんでした");
                        return; //データを更新しない
                    }
                    break;

                case CustomizeConstants.TargetDressParts.BODY:
                    var bodyParam = MasterDataManager.GetInstance().CharaBody.FindById(accessaryID);
                    if (bodyParam == null)
                    {
                        Debug.LogWarning("アクセサリのデータが見つかりませんでした");
                        return;
                    }

                    var bodyEquip = MasterDataManager.GetInstance().CharaBodyEquip.Find(bodyParam.seriesId);
                    if (bodyEquip == null)
                    {
                        Debug.LogWarning("アクセサリの装備データが見つかりませんでした");
                        return;
                    }

                    // Same role mapping and the same two-part rejection as the HEAD case, applied
                    // to the body equip row.
                    var bodyEquipCharaRole =
                        role == CustomizeConstants.DisplayRole.Hito
                            ? CharaEquipRole.HITO
                            : role == CustomizeConstants.DisplayRole.Oni
                                ? CharaEquipRole.ONI
                                : CharaEquipRole.ALL;

                    //master data の キャラ装備のrow の項目が 値が 違うか 3 いがいで IDが 一致していない
                    if (bodyEquip.hitoOni != bodyEquipCharaRole && bodyEquip.hitoOni != (CharaEquipRole)isHitoOni || !bodyEquip.isEquipChara(charaID))
                    {
                        Debug.LogWarning("アクセサリの装備データの情報と合致しませんでした");
                        return; //データを更新しない
                    }
                    break;

                case CustomizeConstants.TargetDressParts.FOOT:
                    var footParam = MasterDataManager.GetInstance().CharaFoot.FindById(accessaryID);
                    if (footParam == null)
                    {
                        Debug.LogWarning("アクセサリのデータが見つかりませんでした");
                        return;
                    }

                    var footEquip = MasterDataManager.GetInstance().CharaFootEquip.Find(footParam.seriesId);
                    if (footEquip == null)
                    {
                        Debug.LogWarning("アクセサリの装備データが見つかりませんでした");
                        return;
                    }

                    // Same role mapping and rejection test as HEAD, using the foot equip row.
                    var footEquipCharaRole =
                        role == CustomizeConstants.DisplayRole.Hito
                            ? CharaEquipRole.HITO
                            : role == CustomizeConstants.DisplayRole.Oni
                                ? CharaEquipRole.ONI
                                : CharaEquipRole.ALL;

                    //master data の キャラ装備のrow の項目が 値が 違うか 3 いがいで IDが 一致していない
                    if (footEquip.hitoOni != footEquipCharaRole && footEquip.hitoOni != (CharaEquipRole)isHitoOni || !footEquip.isEquipChara(charaID))
                    {
                        Debug.LogWarning("アクセサリの装備データの情報と合致しませんでした");
                        return; //データを更新しない
                    }

                    break;

                case CustomizeConstants.TargetDressParts.WEAPON:
                    var wpnParam = MasterDataManager.GetInstance().CharaWeapon.FindById(accessaryID);
                    if (wpnParam == null)
                    {
                        Debug.LogWarning("アクセサリのデータが見つかりませんでした");
                        return;
                    }

                    var wpnEquip = MasterDataManager.GetInstance().CharaWeaponEquip.Find(wpnParam.seriesId);
                    if (wpnEquip == null)
                    {
                        Debug.LogWarning("アクセサリの装備データが見つかりませんでした");
                        return;
                    }

                    // Unlike the other parts, the weapon check never reads the equip row's
                    // hitoOni. It passes only when the display role maps to ONI and the row lists
                    // the character. A Hito or ALL request for a weapon is therefore always
                    // rejected.
                    var wpnEquipCharaRole =
                        role == CustomizeConstants.DisplayRole.Hito
                            ? CharaEquipRole.HITO
                            : role == CustomizeConstants.DisplayRole.Oni
                                ? CharaEquipRole.ONI
                                : CharaEquipRole.ALL;

                    //武器は鬼のみ装備でき、キャラIDも一致している必要がある
                    if (CharaEquipRole.ONI != wpnEquipCharaRole || !wpnEquip.isEquipChara(charaID))
                    {
                        Debug.LogWarning("アクセサリの装備データの情報と合致しませんでした");
                        return; //データを更新しない
                    }
                    break;

                case CustomizeConstants.TargetDressParts.OTHER:
                    var otherParam = MasterDataManager.GetInstance().CharaOthers.FindById(accessaryID);
                    if (otherParam == null)
                    {
                        Debug.LogWarning("アクセサリのデータが見つかりませんでした");
                        return;
                    }

                    var otherEquip = MasterDataManager.GetInstance().CharaOthersEquip.Find(otherParam.seriesId);
                    if (otherEquip == null)
                    {
                        Debug.LogWarning("アクセサリの装備データが見つかりませんでした");
                        return;
                    }

                    // Same role mapping and rejection test as HEAD, using the "other" equip row.
                    var otherEquipCharaRole =
                        role == CustomizeConstants.DisplayRole.Hito
                            ? CharaEquipRole.HITO
                            : role == CustomizeConstants.DisplayRole.Oni
                                ? CharaEquipRole.ONI
                                : CharaEquipRole.ALL;

                    //master data の キャラ装備のrow の項目が 値が 違うか 3 いがいで IDが 一致していない
                    if (otherEquip.hitoOni != otherEquipCharaRole && otherEquip.hitoOni != (CharaEquipRole)isHitoOni || !otherEquip.isEquipChara(charaID))
                    {
                        Debug.LogWarning("アクセサリの装備データの情報と合致しませんでした");
                        return; //データを更新しない
                    }
                    break;
            }

            //装備対象とアクセサリの種類を元に、装備状態の変更を行う
            switch (partsType)
            {
                // The write goes to the Hito field only for role Hito. Every other role, including
                // one that mapped to ALL above, writes the Oni field. Reaching this point means
                // the checks passed, and the SettingMode.DRESS notice follows.
                case CustomizeConstants.TargetDressParts.HEAD:
                    if (role == CustomizeConstants.DisplayRole.Hito)
                    {
                        targetCharacter.HitoHeadAccessaryId = accessaryID;
                    }
                    else
                    {
                        targetCharacter.OniHeadAccessaryId = accessaryID;
                    }
                    break;

                case CustomizeConstants.TargetDressParts.BODY:
                    if (role == CustomizeConstants.DisplayRole.Hito)
                    {
                        targetCharacter.HitoBodyAccessaryId = accessaryID;
                    }
                    else
                    {
                        targetCharacter.OniBodyAccessaryId = accessaryID;
                    }
                    break;

                case CustomizeConstants.TargetDressParts.FOOT:
                    if (role == CustomizeConstants.DisplayRole.Hito)
                    {
                        targetCharacter.HitoFootAccessaryId = accessaryID;
                    }
                    else
                    {
                        targetCharacter.OniFootAccessaryId = accessaryID;
                    }
                    break;

                case CustomizeConstants.TargetDressParts.WEAPON:
                    // The weapon has one field with no role split, which matches the weapon check
                    // accepting only Oni.
                    targetCharacter.weaponAccessaryId = accessaryID;
                    break;

                case CustomizeConstants.TargetDressParts.OTHER:
                    if (role == CustomizeConstants.DisplayRole.Hito)
                    {
                        targetCharacter.HitoOthersAccessaryId = accessaryID;
                    }
                    else
                    {
                        targetCharacter.OniOthersAccessaryId = accessaryID;
                    }
                    break;
            }

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.DRESS);
        }

        /// <summary>
        /// 現在表示中キャラクターのスキルを変更するリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateSkill(int charaID, int skillID)
        {
            // The skill ID is written as given, with no master-data check. The SKILL notice fires
            // even when the value did not change.
            var charaCustomizeData = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaID);

            //指定したスキルとIDが違えば変更。
            charaCustomizeData.skillID = skillID;

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.SKILL);
        }

        /// <summary>
        /// 現在表示中キャラクターの特性を変更するリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateAbility(int charaID, int abilityNum, int abilityID)
        {
            // The slot number and ability ID are passed straight to SetAbilityID. Any range
            // handling is left to that method.
            XrpcDataManager.Instance.CharaCustomize.SetAbilityID(charaID, abilityNum, abilityID);

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.ABILITY);
        }

        /// <summary>
        /// 現在表示のキャラクターのセリフを変更するリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateChat(int charaID, CustomizeConstants.DisplayRole role, int index, GameConstants.ChatCategory category)
        {
            //ロールはゲーム側と同じ表現に変更
            var calcRole = DisplayRoleUtil.ConvertGameRole(role);

            // The converted game role selects which chat set is written, and index selects the
            // slot within it.
            XrpcDataManager.Instance.CharaCustomize.SetChatCategory(charaID, calcRole, index, category);

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.CHAT);
        }


        /// <summary>
        /// 現在表示のキャラクターのセリフスロットを差し替えるリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateChatSwitch(int charaID, CustomizeConstants.DisplayRole role, int s_index, int d_index)
        {
            //ロールはゲーム側と同じ表現に変更
            var calcRole = DisplayRoleUtil.ConvertGameRole(role);

            var userData = XrpcDataManager.Instance.CharaCustomize;

            // Both categories are read before either write, so the first write cannot overwrite
            // the source value. Example: slot 0 holds A and slot 2 holds B; after the swap slot 0
            // holds B and slot 2 holds A. Equal indices leave the data unchanged.
            var srcChatCategory = userData.GetChatCategory(charaID, calcRole, s_index);
            var dstChatCategory = userData.GetChatCategory(charaID, calcRole, d_index);
            userData.SetChatCategory(charaID, calcRole, s_index, dstChatCategory);
            userData.SetChatCategory(charaID, calcRole, d_index, srcChatCategory);

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.CHAT);
        }

        /// <summary>
        /// 現在表示中キャラクターのスキルレベルのアップ要求を受けたときのイベント
        /// </summary>
        private void OnUpdateSkillLvup(int charaID, int skillID, int lvupCount, int bonus)
        {
            // ConsumeLevelBonus decides whether the level-up happens. On false, neither the level
            // nor the mission count changes, but the LEVELUP notice still fires so listeners can
            // refresh.
            var userCharaCustomize = XrpcDataManager.Instance.CharaCustomize;
            var userPossessionData = XrpcDataManager.Instance.PossessionData;
            if (userCharaCustomize.ConsumeLevelBonus(charaID, bonus))
            {
                userPossessionData.IncreaseSkillLevel(skillID, lvupCount);
                // The mission count grows by 1 per successful request, however large lvupCount is.
                XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.EQUIP_SKILL_ABILITY, 1);
            }
            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.LEVELUP);
        }

        /// <summary>
        /// 現在表示中キャラクターの特性レベルのアップ要求を受けたときのイベント
        /// </summary>
        private void OnUpdateAbilityLvup(int charaID, int abilityID, int lvupCount, int bonus)
        {
            var userCharaCustomize = XrpcDataManager.Instance.CharaCustomize;
            var userPossessionData = XrpcDataManager.Instance.PossessionData;
            // This follows the same bonus gate as the skill level-up. Two notices then fire in
            // order, LEVELUP followed by ABILITY, so listeners of both modes see the new ability
            // level.
            if (userCharaCustomize.ConsumeLevelBonus(charaID, bonus))
            {
                userPossessionData.IncreaseAbilityLevel(abilityID, lvupCount);
                XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.EQUIP_SKILL_ABILITY, 1);
            }

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.LEVELUP);

            //キャラクターカエルモードの特性数も更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.ABILITY);
        }

        /// <summary>
        /// 現在表示中キャラクターの特性レベルをmax にする要求を受けたときのイベント
        /// </summary>
        private void OnUpdateAbilityMaster(int charaID, int abilityID, int lvupCount, int bonus)
        {
            var userCharaCustomize = XrpcDataManager.Instance.CharaCustomize;
            var userPossessionData = XrpcDataManager.Instance.PossessionData;

            //UI側で max にする前一つ前のレベルに設定する仕様になっているため -1 する
            var localLvupCount = lvupCount - 1;
            // The level is raised by one less than requested, and SetAbilityMaster then marks the
            // ability as mastered. Example: lvupCount 5 raises the level by 4 and then sets the
            // master flag. For lvupCount 1 or less, no raise happens and only the flag is set.
            if (userCharaCustomize.ConsumeLevelBonus(charaID, bonus))
            {
                //効率化のためにマスタにしか設定しない
                if (localLvupCount > 0)
                {
                    userPossessionData.IncreaseAbilityLevel(abilityID, localLvupCount);
                }

                // The master flag is set after any level raise, and only when the bonus was
                // consumed.
                userPossessionData.SetAbilityMaster(abilityID);
                XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.EQUIP_SKILL_ABILITY, 1);
            }

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.LEVELUP);

            //特性マスタデータだけ更新があるので再セット
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize,
                XrpcDataManager.Instance.PossessionData, CustomizeConstants.SettingMode.ABILITY);
        }

        /// <summary>
        /// 現在表示中キャラクターの称号を変更するリクエストを受けたときのイベント
        /// </summary>
        private void OnUpdateShogo(int charaID, int shogoID)
        {
            // The title ID is stored as given, and listeners are told with SettingMode.SHOGO.
            XrpcDataManager.Instance.CharaCustomize.SetShogoID(charaID, shogoID);

            //ユーザーデータを更新する
            CallbackUtil.InvokeSafety(m_updateCompleteEvent.DataStoredLocal, XrpcDataManager.Instance.CharaCustomize, XrpcDataManager.Instance.PossessionData,
                CustomizeConstants.SettingMode.SHOGO);
        }
    }
}
