/*
 * Builds one shared instance that holds every master table and loads it on first request. Loading
 * uses reflection: each public instance field is filled by deserializing the JSON file that has
 * the same name as the field into that field's type. GetInstance and LoadMasterData both return
 * the cached instance once it exists, so the files are read only once. GetItemName resolves a
 * display name by sending an id to the table that matches its four-character prefix.
 */
using System;
using System.IO;
using System.Linq;
using ChaseGame;
using Newtonsoft.Json;

// The master tables, read once from Data/Master/<field name>.json ({"param": [rows]}).
public class MasterDataManager
{
    /// <summary>
    /// Set only at the end of LoadMasterData; while it is null, every GetInstance call starts a
    /// load.
    /// </summary>
    static MasterDataManager s_instance;

    public CharaDataModel CharaData;
    public CharaHeadAccModel CharaHeadAcc;
    public CharaBodyModel CharaBody;
    public CharaFootModel CharaFoot;
    public CharaWeaponModel CharaWeapon;
    public CharaOthersModel CharaOthers;
    public CharaHeadAccEquipModel CharaHeadAccEquip;
    public CharaBodyEquipModel CharaBodyEquip;
    public CharaFootEquipModel CharaFootEquip;
    public CharaWeaponEquipModel CharaWeaponEquip;
    public CharaOthersEquipModel CharaOthersEquip;
    public SkillDataModel SkillData;
    public AbilityModel AbilityData;
    public ChatDataModel ChatData;
    public ShogoModel Shogo;
    public BGMItemModel Bgm;
    public EmoteModel Emote;
    public TrophyModel Trophy;
    public MedalDataModel MedalData;
    public MissionModel Mission;
    public MissionRewardModel MissionReward;
    public BirthdayDataModel BirthdayData;
    public ComParameterModel ComParameter;
    public SakasamaTowerModel SakasamaTowerData;
    public StageDataModel StageData;
    public EXPTableModel EXPTable;
    public LevelBonusModel LevelBonus;
    public AdditionalGachaItemDataModel AdditionalGachaItem;

    public static MasterDataManager GetInstance() { return s_instance ?? LoadMasterData(); }

    public static MasterDataManager LoadMasterData()
    {
        if (s_instance != null) return s_instance;
        var manager = new MasterDataManager();
        string dir = Path.Combine(AppContext.BaseDirectory, "Data", "Master");
        // GetFields returns public fields only, and the filter drops static ones, so every table
        // field above is filled, and a new table needs a field named after its JSON file.
        foreach (var field in typeof(MasterDataManager).GetFields().Where(f => !f.IsStatic))
        {
            string path = Path.Combine(dir, field.Name + ".json");
            // A missing file gives a new instance from the type's parameterless constructor
            // instead of leaving the field null.
            field.SetValue(manager, File.Exists(path) ? JsonConvert.DeserializeObject(File.ReadAllText(path), field.FieldType) : Activator.CreateInstance(field.FieldType));
        }
        // The instance is cached only after every field has been assigned.
        return s_instance = manager;
    }

    // Display name of an item from its base id (four-letter kind and an eight-digit number).
    public string GetItemName(string baseId)
    {
        // An id shorter than five characters has no number part, so it gives an empty name.
        if (string.IsNullOrEmpty(baseId) || baseId.Length < 5) return "";
        // A tail that is not a number leaves no at 0. Example: "SKIL00000012" gives 12. The
        // equipment kinds look up by the full id and do not use it.
        int.TryParse(baseId.Substring(4), out int no);
        switch (baseId.Substring(0, 4))
        {
            case "HEAD": return CharaHeadAcc.FindById(baseId)?.name ?? "";
            case "BODY": return CharaBody.FindById(baseId)?.name ?? "";
            case "SHOE": return CharaFoot.FindById(baseId)?.name ?? "";
            case "OTHR": return CharaOthers.FindById(baseId)?.name ?? "";
            // Both prefixes map to the weapon table.
            case "WEPN":
            case "WEAP": return CharaWeapon.FindById(baseId)?.name ?? "";
            case "SKIL": return SkillData.GetSkillData(no)?.name ?? "";
            case "ABIL": return AbilityData.GetAbilityData(no)?.name ?? "";
            case "SHOG": return Shogo.GetShogoData(no)?.name ?? "";
            case "BGMU": return Bgm.GetBGMItemData(no)?.title ?? "";
            // The chat table is searched on its param list by chatID, not through a lookup method.
            case "CHAT": return ChatData.param.Find(x => x.chatID == no)?.name ?? "";
            case "EMOT": return Emote.GetEmoteData(no)?.name ?? "";
            case "FRAG": return CharaData.GetCharaData(no)?.kakeraName ?? "";
        }
        // An unknown prefix gives an empty string.
        return "";
    }
}
