/*
 * Debug panel that edits the user's matching rank, match experience and per-character level in
 * memory through XrpcDataManager. Start wires the buttons and builds a character dropdown, keeping
 * m_CharaDdToCharaId parallel to its options so a dropdown index maps to a character id. Rank
 * handlers clamp the rank to RANK_0001..RANK_0014 and, below RANK_0013, cap experience at 99
 * before writing both through SetMatchingRank and refreshing the texts. Level handlers change the
 * level, derive experience from the EXP table, and redraw through UpdateCharaLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;
using ChaseGame.UserData;
public class DebugMenuData : MonoBehaviour
{
    [SerializeField] Button m_BtnMatchingRankDown = null;
    [SerializeField] Button m_BtnMatchingRankUp = null;
    [SerializeField] Text m_TextMatchingRank = null;
    [SerializeField] Button m_BtnMatchingRankExpDown = null;
    [SerializeField] Button m_BtnMatchingRankExpUp = null;
    [SerializeField] Text m_TextMatchingRankExp = null;

    [SerializeField] Dropdown m_DropdownChara = null;
    [SerializeField] Text m_TextCharaLevelCharaName = null;
    [SerializeField] Text m_TextCharaLevelCharaLevel = null;
    [SerializeField] Text m_TextCharaLevelCharaExp = null;
    [SerializeField] Button m_BtnCharaLevelLevelDown = null;
    [SerializeField] Button m_BtnCharaLevelLevelUp = null;

    /// <summary>
    /// Index i holds the character id of dropdown option i; the list is filled only in Start.
    /// </summary>
    private List<int> m_CharaDdToCharaId = new List<int>();
    void Awake()
    {
        // Rank texts are filled in Awake, before Start attaches the buttons that later refresh
        // them.
        m_TextMatchingRank.text = XrpcDataManager.Instance.UserPlay.MatchingRank.ToString();
        m_TextMatchingRankExp.text = XrpcDataManager.Instance.UserPlay.MatchExp.ToString();
    }

    void Start()
    {
        var charaData = MasterDataManager.GetInstance().CharaData;
        m_BtnMatchingRankDown.onClick.AddListener(OnMatchingRankDown);
        m_BtnMatchingRankUp.onClick.AddListener(OnMatchingRankUp);
        m_BtnMatchingRankExpDown.onClick.AddListener(OnMatchingRankExpDown);
        m_BtnMatchingRankExpUp.onClick.AddListener(OnMatchingRankExpUp);

        var dropdownCharaOption = new List<Dropdown.OptionData>();
        m_DropdownChara.options = dropdownCharaOption;
        foreach (var param in charaData.param)
        {
            if (param.isEnable)
            {
                // A character is listed when it is enabled in master data and either unlocked by
                // the user or named in the system's enabled-character list.
                if (XrpcDataManager.Instance.CharaCustomize.GetUnlock(param.charaID) || SystemDataManager.Instance.EnableCharacter.enable_chara_list.Contains(param.charaID))
                {
                    dropdownCharaOption.Add(new Dropdown.OptionData(param.name));
                    m_CharaDdToCharaId.Add(param.charaID);
                }
            }
        }
        m_DropdownChara.onValueChanged.AddListener(OnCharaLevelDropdownChanged);
        // Setting the value to one it already holds raises no change event, so UpdateCharaLevel is
        // called directly to show the first character.
        m_DropdownChara.value = 0;
        m_DropdownChara.RefreshShownValue();
        UpdateCharaLevel();
        m_BtnCharaLevelLevelDown.onClick.AddListener(OnCharaLevelLevelDown);
        m_BtnCharaLevelLevelUp.onClick.AddListener(OnCharaLevelLevelUp);
    }

    void OnDestroy()
    {
        m_BtnMatchingRankDown.onClick.RemoveListener(OnMatchingRankDown);
        m_BtnMatchingRankUp.onClick.RemoveListener(OnMatchingRankUp);
        m_BtnMatchingRankExpDown.onClick.RemoveListener(OnMatchingRankExpDown);
        m_BtnMatchingRankExpUp.onClick.RemoveListener(OnMatchingRankExpUp);
        m_DropdownChara.onValueChanged.RemoveListener(OnCharaLevelDropdownChanged);
        m_BtnCharaLevelLevelDown.onClick.RemoveListener(OnCharaLevelLevelDown);
        m_BtnCharaLevelLevelUp.onClick.RemoveListener(OnCharaLevelLevelUp);
    }
    void OnMatchingRankDown()
    {
        var data = XrpcDataManager.Instance.UserPlay;

        // Example: at RANK_0013 with 150 experience, one step down gives a rank below RANK_0013,
        // so experience is cut to 99; at RANK_0001 the rank stays where it is.
        GameConstants.MatchingRank afterRank = data.MatchingRank - 1;
        if ((int)afterRank < (int)GameConstants.MatchingRank.RANK_0001)
        {
            afterRank = GameConstants.MatchingRank.RANK_0001;
        }
        int afterExp = data.MatchExp;
        if (((int)afterRank < (int)GameConstants.MatchingRank.RANK_0013) && (afterExp > 99))
        {
            afterExp = 99;
        }
        data.SetMatchingRank(afterRank, afterExp);

        m_TextMatchingRank.text = data.MatchingRank.ToString();
        m_TextMatchingRankExp.text = data.MatchExp.ToString();
    }

    void OnMatchingRankUp()
    {
        var data = XrpcDataManager.Instance.UserPlay;
        GameConstants.MatchingRank afterRank = data.MatchingRank + 1;
        if ((int)afterRank > (int)GameConstants.MatchingRank.RANK_0014)
        {
            afterRank = GameConstants.MatchingRank.RANK_0014;
        }
        data.SetMatchingRank(afterRank, data.MatchExp);
        m_TextMatchingRank.text = data.MatchingRank.ToString();
        m_TextMatchingRankExp.text = data.MatchExp.ToString();
    }

    void OnMatchingRankExpDown()
    {
        var data = XrpcDataManager.Instance.UserPlay;
        // Experience falls by 10 and never below 1, so 7 becomes 1.
        int afterExp = data.MatchExp - 10;
        if (afterExp < 1)
        {
            afterExp = 1;
        }
        data.SetMatchingRank(data.MatchingRank, afterExp);
        m_TextMatchingRank.text = data.MatchingRank.ToString();
        m_TextMatchingRankExp.text = data.MatchExp.ToString();
    }

    void OnMatchingRankExpUp()
    {
        var data = XrpcDataManager.Instance.UserPlay;
        GameConstants.MatchingRank afterRank = data.MatchingRank;
        // Experience rises by 10; below RANK_0013 it stops at 99, so 95 becomes 99, while from
        // RANK_0013 upward no cap is applied here.
        int afterExp = data.MatchExp + 10;
        if ((int)afterRank < (int)GameConstants.MatchingRank.RANK_0013 && afterExp > 99)
        {
            afterExp = 99;
        }
        data.SetMatchingRank(afterRank, afterExp);
        m_TextMatchingRankExp.text = data.MatchExp.ToString();
    }

    void OnCharaLevelDropdownChanged(int idx)
    {
        UpdateCharaLevel();
    }
    void UpdateCharaLevel()
    {
        // The dropdown index picks the character id from the parallel list; level and experience
        // come from user data, the name from master data.
        var charaId = m_CharaDdToCharaId[m_DropdownChara.value];
        var data = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaId);
        var param = MasterDataManager.GetInstance().CharaData.GetCharaData(charaId);
        m_TextCharaLevelCharaName.text = param.name;
        m_TextCharaLevelCharaLevel.text = string.Format("レベル:{0}", data.level);
        m_TextCharaLevelCharaExp.text = string.Format("経験値:{0}", data.experiencePoint);
    }

    void OnCharaLevelLevelUp()
    {
        var charaId = m_CharaDdToCharaId[m_DropdownChara.value];
        var data = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaId);
        var masterData = MasterDataManager.GetInstance();
        // The highest level is the number of rows in the EXP table.
        var maxLevel = masterData.EXPTable.param.Count;

        data.level++;
        // Example with 50 rows: level 49 becomes 50, the next-level index 51 is cut to 50, and
        // experience becomes the row-50 value minus one; at level 50 the level stays 50.
        if (data.level > maxLevel)
        {
            data.level = maxLevel;
        }
        // Experience is set to one below the threshold of the next level; at max level, of the last row.
        var exp = data.level + 1;
        if (exp > maxLevel)
        {
            exp = maxLevel;
        }
        data.experiencePoint = masterData.EXPTable.GetExperiencePoint(exp) - 1;
        UpdateCharaLevel();
    }

    void OnCharaLevelLevelDown()
    {
        var charaId = m_CharaDdToCharaId[m_DropdownChara.value];
        var data = XrpcDataManager.Instance.CharaCustomize.GetCharaData(charaId);
        var masterData = MasterDataManager.GetInstance();
        var maxLevel = masterData.EXPTable.param.Count;

        data.level--;
        // Going below level 1 wraps to the configured limit level instead of stopping at 1.
        if (data.level < 1)
        {
            data.level = SystemDataManager.Instance.GameConfigCharacter.limitLevel;
        }
        // Experience is derived as in the level-up handler, from the row after the new level,
        // capped at the table size.
        var exp = data.level + 1;
        if (exp > maxLevel)
        {
            exp = maxLevel;
        }
        data.experiencePoint = masterData.EXPTable.GetExperiencePoint(exp) - 1;
        UpdateCharaLevel();
    }
}
