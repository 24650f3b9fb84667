/*
 * Fills the character select profile panel for one character: name, reading, profile, level,
 * experience gauge, two skills with icons and three ability slots, choosing the hito or oni text
 * variants by display state. SetCharacterInfo reads master data plus the player's customize and
 * possession data, writes the texts at once, and starts asynchronous icon loads. When a load
 * completes, its callback swaps the shown sprite and moves asset ownership from a loading slot to
 * a current slot. Ability description popups are toggled through Animator triggers, with at most
 * one open at a time. Awake must run first because it caches the ability text components and the
 * widths used to fit names, and OnDestroy releases every held asset reference.
 */
using ChaseGame.System;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace ChaseGame.Customize
{
    /// <summary>
	/// キャラクター選択画面のプロフィール表示
	/// </summary>
	public class CharaSelectProfile : MonoBehaviour
    {
        /// <summary>経験値ゲージ更新用のスライダー</summary>
		[SerializeField] private Slider expSlider = null;
        /// <summary>
        /// Maximum widths for fitting text, read in Awake from the laid-out skill name, first
        /// ability name and character name fields, then passed to SetTextAdjust.
        /// </summary>
        private float SkillNameSize;
        private float AbilityNameSize;
        private float NameStringSize;

        // キャラクター基本情報
        [SerializeField] private TextMeshProUGUI m_nameText = null;
        [SerializeField] private TextMeshProUGUI m_levelText = null;
        [SerializeField] private TextMeshProUGUI m_profileText = null;
        [SerializeField] private TextMeshProUGUI m_furiganaText = null;

        // スキルテキスト
        [SerializeField] private TextMeshProUGUI m_skillNameText1 = null;
        [SerializeField] private TextMeshProUGUI m_skillInfoText1 = null;
        [SerializeField] private TextMeshProUGUI m_skillNameText2 = null;
        [SerializeField] private TextMeshProUGUI m_skillInfoText2 = null;

        // アビリティテキスト
        [SerializeField] private GameObject[] m_abilities = null;
        [SerializeField] private TextMeshProUGUI[] m_abilityInfoText = null;
        [SerializeField] private Animator[] m_abilityInfoAnim = null;
        /// <summary>
        /// Built in Awake from the m_abilities objects in the same order, so index i lines up with
        /// m_abilityInfoText[i] and m_abilityInfoAnim[i].
        /// </summary>
        private TextMeshProUGUI[] m_abilityNameTexts = null;
        private RectTransform[] m_abilityNameTransforms = null;

        // スキルアイコン画像
        [SerializeField] private Image m_skillIconSp = null;
        [SerializeField] private Image m_skillIconGeneral = null;

        /// <summary>スキルアイコンのアセットの読み込み</summary>
        private ContentsAssetLoadOperator<Sprite> m_MainSkillIconAssetCur = null;
        /// <summary>
        /// Each icon has a current operator, whose sprite is on screen and whose reference is held
        /// until it is replaced, and a loading operator for the request in flight.
        /// </summary>
        private ContentsAssetLoadOperator<Sprite> m_SubSkillIconAssetCur = null;
        private ContentsAssetLoadOperator<Sprite> m_MainSkillIconAssetLoading = null;
        private ContentsAssetLoadOperator<Sprite> m_SubSkillIconAssetLoading = null;

        /// <summary>
        /// Last character shown; starting at -1 means the first call with any other ID closes every
        /// ability popup.
        /// </summary>
        private int beforeCharaID = -1;
        /// <summary>
        /// Open flag per ability popup; the fixed size of 3 matches the index checks and loops
        /// below.
        /// </summary>
        private bool[] m_IsInfoVisible = new bool[3];

        /// <summary>
        /// キャラクターの情報をセット
        /// </summary>
        public void SetCharacterInfo(int characterID, CharaDispState state, bool onAnimation = false)
        {
            int dataIndex = 0;

            MasterDataManager masterData = MasterDataManager.GetInstance();
            List<CharaDataParam> completeData = masterData.CharaData.param;
            SkillDataModel skillModel = masterData.SkillData;
            AbilityModel ablityModel = masterData.AbilityData;

            var customData = XrpcDataManager.Instance.CharaCustomize.GetCharaData(characterID);

            // Scans the whole list, so with duplicate IDs the last match wins; if nothing matches,
            // dataIndex stays 0 and the first entry is used.
            for (int i = 0; i < completeData.Count; ++i)
            {
                if (characterID == completeData[i].charaID)
                {
                    dataIndex = i;
                }
            }
            CharaDataParam param = completeData[dataIndex];
            SkillDataParam mainSkill = skillModel.GetSkillData(param.skillIDs[0]);
            // A customize skill ID of 0 or less falls back to the character's default second
            // skill: skillID 0 gives param.skillIDs[1], while skillID 12 gives 12.
            int subSkillId = customData.skillID <= 0
                ? param.skillIDs[1]
                : customData.skillID;
            SkillDataParam subSkill = skillModel.GetSkillData(subSkillId);
            string[] abilityNames = new string[3];
            string[] abilityDescriptions = new string[3];
            for (int i = 0; i < abilityNames.Length; ++i)
            {
                // Ability slots are numbered from 1 in the customize data, so array index 0 asks
                // for slot 1.
                var ablityData = ablityModel.GetAbilityData(customData.GetAbilityID(i + 1));
                var abilityLevel = XrpcDataManager.Instance.PossessionData.GetAbilityLevel(ablityData.abilityID);
                // The name shown includes the player's owned level for that ability.
                abilityNames[i] = ablityData.GetAbilityNameWithLevel(abilityLevel);
                abilityDescriptions[i] = ablityData.infoText;
            }

            // Name, profile and reading all switch on the same test: hito picks the plain fields,
            // and every other state picks the oni ones.
            if(state == CharaDispState.hito)
            {
                TextMeshProUtility.SetTextAdjust(m_nameText, param.name, NameStringSize);
            }
            else
            {
                TextMeshProUtility.SetTextAdjust(m_nameText, param.oniName, NameStringSize);
            }

            // The numeric level is converted to full-width characters before display.
            m_levelText.text = TextMeshProUtility.ConvertFullWidthChar(XrpcDataManager.Instance.CharaCustomize.GetLevel(characterID).ToString());

            if(state == CharaDispState.hito)
            {
                m_profileText.text = param.hitoProfile;
            }
            else
            {
                m_profileText.text = param.oniProfile;
            }
            if (state == CharaDispState.hito)
            {
                m_furiganaText.text = param.nameFurigana;
            }
            else
            {
                m_furiganaText.text = param.oniNameFurigana;
            }

            // Levels are looked up by skill ID, so the sub skill shows the level of whichever ID
            // was picked above.
            var mainSkillLevel = XrpcDataManager.Instance.PossessionData.GetSkillLevel(param.skillIDs[0]);
            TextMeshProUtility.SetTextAdjust(m_skillNameText1, mainSkill.GetSkillNameWithLevel(mainSkillLevel), SkillNameSize);
            m_skillInfoText1.text = mainSkill.infoText;
            var subSkillLevel = XrpcDataManager.Instance.PossessionData.GetSkillLevel(subSkillId);
            TextMeshProUtility.SetTextAdjust(m_skillNameText2, subSkill.GetSkillNameWithLevel(subSkillLevel), SkillNameSize);
            m_skillInfoText2.text = subSkill.infoText;

            // ロード中のスキルアイコンがあったら、そのアセット参照を解放する
            if (m_MainSkillIconAssetLoading != null)
            {
                // Dropping the previous pending request before starting a new one keeps at most
                // one loading operator per icon.
                m_MainSkillIconAssetLoading.Release();
                m_MainSkillIconAssetLoading = null;
            }
            if (m_SubSkillIconAssetLoading != null)
            {
                m_SubSkillIconAssetLoading.Release();
                m_SubSkillIconAssetLoading = null;
            }

            // アニメーションする場合はロード前にスキルアイコン画像を非表示にしておく
            if (onAnimation)
            {
                m_skillIconSp.gameObject.SetActive(false);
            }

            // アセットを適切なスキルアイコンに更新
            m_MainSkillIconAssetLoading = ContentsAssetLoader.LoadSkillIcon(mainSkill.skillID);
            // On completion the new sprite is assigned and the image is revealed if it was hidden.
            // The old current reference is then released and the finished request becomes current,
            // so the old asset is released only after the image has switched away from it.
            m_MainSkillIconAssetLoading.completed += (_req) =>
            {
                // スキルアイコン表示更新
                m_skillIconSp.sprite = _req.result2;
                if (!m_skillIconSp.gameObject.activeSelf)
                {
                    m_skillIconSp.gameObject.SetActive(true);
                }

                // 現在のスキルアイコン表示のアセット参照を解放予約
                if (m_MainSkillIconAssetCur != null)
                {
                    m_MainSkillIconAssetCur.Release();
                    m_MainSkillIconAssetCur = null;
                }

                // アセットの参照をとっておく
                m_MainSkillIconAssetCur = m_MainSkillIconAssetLoading;

                // 最新のロード中スキルは無いフラグ
                m_MainSkillIconAssetLoading = null;
            };

            // アニメーションする場合はロード前にスキルアイコン画像を非表示にしておく
            if (onAnimation)
            {
                m_skillIconGeneral.gameObject.SetActive(false);
            }

            // アセットを適切なスキルアイコンに更新
            m_SubSkillIconAssetLoading = ContentsAssetLoader.LoadSkillIcon(subSkill.skillID);
            // Same hand-over as the main icon, applied to the general skill image.
            m_SubSkillIconAssetLoading.completed += (_req) =>
            {
                // スキルアイコン表示更新
                m_skillIconGeneral.sprite = _req.result2;
                if (!m_skillIconGeneral.gameObject.activeSelf)
                {
                    m_skillIconGeneral.gameObject.SetActive(true);
                }

                // 現在のスキルアイコン表示のアセット参照を解放予約
                if (m_SubSkillIconAssetCur != null)
                {
                    m_SubSkillIconAssetCur.Release();
                    m_SubSkillIconAssetCur = null;
                }

                // アセットの参照をとっておく
                m_SubSkillIconAssetCur = m_SubSkillIconAssetLoading;

                // 最新のロード中スキルは無いフラグ
                m_SubSkillIconAssetLoading = null;
            };

            // Iterates over m_abilities, so it must have no more than three entries to stay within
            // the name and description arrays.
            var len = m_abilities.Length;
            for (int i = 0; i < len; ++i)
            {
                TextMeshProUtility.SetTextAdjust(m_abilityNameTexts[i], abilityNames[i], AbilityNameSize);
                m_abilityInfoText[i].text = abilityDescriptions[i];
            }

            // 経験値ゲージ更新
            expSlider.value = XrpcDataManager.Instance.CharaCustomize.GetExpProgress(characterID);


            // Popups are closed only when the character changes, so redrawing the same character
            // keeps an open description visible.
            if (beforeCharaID != characterID)
            {
                ResetAllAbilityInfo();
            }
            beforeCharaID = characterID;
        }

        /// <summary>
        /// Toggles the popup for ability index 0 to 2; any other index is ignored.
        /// </summary>
        public void OnPressAbilityInfo(int index)
        {
            if (0 > index || index >= 3)
            {
                return;
            }

            if (m_IsInfoVisible[index])
            {
                OnReleaseAbilityInfo(index);
            }
            else
            {
                // Before opening a popup, all three are sent out and their flags cleared, so at
                // most one stays open.
                ResetAllAbilityInfo();

                // Clears the out trigger the reset just set on this index, so the Animator acts
                // only on in.
                m_abilityInfoAnim[index].ResetTrigger("out");
                m_abilityInfoAnim[index].SetTrigger("in");
                OBLAZAAudio.PlaySfx("SFX_SYS_WINDOW1");

                m_IsInfoVisible[index] = true;
            }
        }

        public void OnReleaseAbilityInfo(int index)
        {
            if (0 > index || index >= 3)
            {
                return;
            }

            // Sends out and plays the close sound even when this popup is already closed.
            m_abilityInfoAnim[index].SetTrigger("out");
            OBLAZAAudio.PlaySfx("SFX_SYS_WINDOW2");

            m_IsInfoVisible[index] = false;
        }

        /// <summary>
        /// Closes all popups without sound; m_abilityInfoAnim needs at least three entries.
        /// </summary>
        private void ResetAllAbilityInfo()
        {
            // 全アビの情報を初期化
            for (int i = 0; i < 3; ++i)
            {
                m_abilityInfoAnim[i].SetTrigger("out");
                m_IsInfoVisible[i] = false;
            }
        }

        /// <summary>
        /// Needs at least one entry in m_abilities, each with a TextMeshProUGUI and a
        /// RectTransform; widths are read once, so later layout changes do not update them.
        /// </summary>
        private void Awake()
        {
            int len = m_abilities.Length;
            m_abilityNameTexts = new TextMeshProUGUI[len];
            m_abilityNameTransforms = new RectTransform[len];
            for (int i = 0; i < len; ++i)
            {
                m_abilityNameTexts[i] = m_abilities[i].GetComponent<TextMeshProUGUI>();
                m_abilityNameTransforms[i] = m_abilities[i].GetComponent<RectTransform>();
            }
            SkillNameSize = m_skillNameText1.rectTransform.sizeDelta.x;
            AbilityNameSize = m_abilityNameTransforms[0].sizeDelta.x;
            NameStringSize = m_nameText.rectTransform.sizeDelta.x;
        }

        /// <summary>
        /// Releases both current and both pending icon operators, so the panel holds no asset
        /// reference after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (m_MainSkillIconAssetCur != null)
            {
                m_MainSkillIconAssetCur.Release();
                m_MainSkillIconAssetCur = null;
            }
            if (m_SubSkillIconAssetCur != null)
            {
                m_SubSkillIconAssetCur.Release();
                m_SubSkillIconAssetCur = null;
            }
            if (m_MainSkillIconAssetLoading != null)
            {
                m_MainSkillIconAssetLoading.Release();
                m_MainSkillIconAssetLoading = null;
            }
            if (m_SubSkillIconAssetLoading != null)
            {
                m_SubSkillIconAssetLoading.Release();
                m_SubSkillIconAssetLoading = null;
            }
        }
    }
}
