/*
 * Holds Inspector-assigned references to the dress-up item models (head, body, foot, weapon and
 * others, each with an equip counterpart, plus a body ignore model) and to the skill, ability,
 * chat, shogo and BGM tables, and exposes each one through a get-only property. No logic runs
 * here. Awake is empty, so every value is exactly what was serialized on the component, and other
 * code can read these references but cannot replace them.
 */
using UnityEngine;

using SkillDataItem = MasterTable.SkillItem;

using AbilityDataItem = MasterTable.AbilityItem;

using ChatDataItem = MasterTable.ChatItem;


using TMPro;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 装備システム用各種アイテムの情報集
    /// </summary>
    public class AccessaryScriptableObjs : MonoBehaviour
    {
        /// <summary>
        /// Each pair is a serialized field and a read-only property over it. An unassigned slot
        /// stays at its default, and the property hands that value to callers unchanged.
        /// </summary>
        [SerializeField] CharaHeadAccModel _charaHead = default;
        public CharaHeadAccModel CharaHeadItemList { get { return _charaHead; } }

        [SerializeField] CharaHeadAccEquipModel _charaHeadEquip = default;
        public CharaHeadAccEquipModel CharaHeadItemEquipList { get { return _charaHeadEquip; } }

        [SerializeField] CharaBodyModel _charaBody = default;
        public CharaBodyModel CharaBodyItemList { get { return _charaBody; } }

        [SerializeField] CharaBodyEquipModel _charaBodyEquip = default;
        public CharaBodyEquipModel CharaBodyItemEquipList { get { return _charaBodyEquip; } }

        /// <summary>
        /// Body is the only part with an extra ignore model alongside its list and equip models.
        /// </summary>
        [SerializeField] CharaBodyEquipIgnoreModel _charaBodyEquipIgnore = default;
        public CharaBodyEquipIgnoreModel CharaBodyItemEquipIgnoreList { get { return _charaBodyEquipIgnore; } }

        [SerializeField] CharaFootModel _charaFoot = default;
        public CharaFootModel CharaFootItemList { get { return _charaFoot; } }

        [SerializeField] CharaFootEquipModel _charaFootEquip = default;
        public CharaFootEquipModel CharaFootItemEquipList { get { return _charaFootEquip; } }

        [SerializeField] CharaWeaponModel _charaWeapon = default;
        public CharaWeaponModel CharaWeaponItemList { get { return _charaWeapon; } }

        [SerializeField] CharaWeaponEquipModel _charaWeaponEquip = default;
        public CharaWeaponEquipModel CharaWeaponItemEquipList { get { return _charaWeaponEquip; } }

        [SerializeField] CharaOthersModel _charaOthers = default;
        public CharaOthersModel CharaOthersItemList { get { return _charaOthers; } }

        [SerializeField] CharaOthersEquipModel _charaOthersEquip  = default;
        public CharaOthersEquipModel CharaOthersItemEquipList { get { return _charaOthersEquip; } }

        /// <summary>
        /// From here on the fields are data tables rather than dress-part lists, but they are
        /// exposed in the same way.
        /// </summary>
        [SerializeField] SkillDataModel _skillDataTable = default;
        public SkillDataModel SkillDataTable { get { return _skillDataTable; } }

        [SerializeField] AbilityModel _abilityTable = default;
        public AbilityModel AbilityTable { get { return _abilityTable; } }

        [SerializeField] ChatDataModel _chatDataTable = default;
        public ChatDataModel ChatDataTable { get { return _chatDataTable; } }

        [SerializeField] ShogoModel _shogoTable = default;
        public ShogoModel ShogoDataTable { get {return _shogoTable;} }

        [SerializeField] BGMItemModel _bgmTable = default;
        public BGMItemModel BGMDataTable { get {return _bgmTable;} }

        /// <summary>
        /// Empty, so nothing is built or checked when the component wakes; all state comes from
        /// serialization.
        /// </summary>
        void Awake()
        {
        }
    }
}
