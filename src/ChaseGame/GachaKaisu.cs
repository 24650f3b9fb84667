/*
 * Runs a gacha count picker with a single pull, a five pull and a cancel choice. SetGachaInfo
 * fills the button art, credit and price texts, and one bonus card per still-obtainable bonus
 * item, all from a schedule entry. Open shows the panel with a starting choice, Select moves the
 * highlight, and Decide, Cancel or a button click end the choice. SelectMenu holds the current
 * choice and PrevSelectMenu the one before it. Start must run before Open or Select, because it
 * caches the animators those methods index by MENU value, and every sprite load handle is kept so
 * OnDestroy can release it.
 */
using ItemTypes = System.String;
using System.Collections.Generic;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class GachaKaisu : MonoBehaviour
    {
        /// <summary>
        /// The values double as indices into m_selectAnimators: SINGLE is 1 and GOREN is 2, and
        /// CANCEL, at 0, maps to an empty slot.
        /// </summary>
        public enum MENU
        {
            CANCEL = 0,
            SINGLE,
            GOREN
        };

        public MENU SelectMenu { get; private set; }
        public MENU PrevSelectMenu { get; private set; }
        /// <summary>
        /// CANCEL is 0, the default enum value, so this is also true before any choice has been
        /// made.
        /// </summary>
        public bool IsCancel { get { return MENU.CANCEL == SelectMenu; } }
        /// <summary>
        /// Open sets this to true, and Decide sets it to false, which also covers Cancel and both
        /// button clicks.
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Instantiated inside the "item" child of each ability bonus card, in place of a loaded
        /// texture.
        /// </summary>
        [SerializeField]
        private GameObject m_AbilityIconPrefab;

        const string GACHA_ASSET_CATEGORY = "Gacha";

        private Animator m_mainAnimator;
        /// <summary>
        /// Indexed by (int)MENU, with a null entry at index 0 for CANCEL, so every user must skip
        /// that slot.
        /// </summary>
        private List<Animator> m_selectAnimators;

        /// <summary>
        /// Load handles for the two button background sprites; they are released before being
        /// reloaded and again in OnDestroy.
        /// </summary>
        private ContentsAssetLoadOperator<Sprite> m_SingleSpriteAsset;
        private ContentsAssetLoadOperator<Sprite> m_GorenSpriteAsset;

        /// <summary>
        /// Stored by Open so that Decide can hide it; Decide therefore needs Open to have run
        /// first.
        /// </summary>
        private Button m_BtnCancel;

        // Start is called before the first frame update
        void Start()
        {
            // This Animator gets the "in" trigger in Open.
            m_mainAnimator = GetComponent<Animator>();
            Animator single = transform.Find("single_select").GetComponent<Animator>();
            Animator gosen = transform.Find("5ren_select").GetComponent<Animator>();

            // The null first entry lines the list up with MENU, so (int)MENU.SINGLE, which is 1,
            // reaches single and (int)MENU.GOREN, which is 2, reaches gosen.
            m_selectAnimators = new List<Animator> { null, single, gosen };

            Button buttonSingle = transform.Find("gacha_single").GetComponent<Button>();
            buttonSingle.onClick.AddListener(OnClickGachaSingle);

            Button buttonGosen = transform.Find("gacha_5ren").GetComponent<Button>();
            buttonGosen.onClick.AddListener(OnClickGacha5Ren);
        }

        /// <summary>
        /// Undoes the listeners added in Start and releases every sprite load this component still
        /// holds.
        /// </summary>
        private void OnDestroy()
        {
            Button buttonSingle = transform.Find("gacha_single").GetComponent<Button>();
            buttonSingle.onClick.RemoveListener(OnClickGachaSingle);

            Button buttonGosen = transform.Find("gacha_5ren").GetComponent<Button>();
            buttonGosen.onClick.RemoveListener(OnClickGacha5Ren);

            if (m_SingleSpriteAsset != null)
            {
                m_SingleSpriteAsset.Release();
                m_SingleSpriteAsset = null;
            }
            if (m_GorenSpriteAsset != null)
            {
                m_GorenSpriteAsset.Release();
                m_GorenSpriteAsset = null;
            }

            // The bonus card loads are released together and the list is emptied, so no handle is
            // released twice.
            foreach (var asset in m_OmakeSpriteAssetList)
            {
                asset.Release();
            }
            m_OmakeSpriteAssetList.Clear();
        }

		/// <summary>
		/// Holds one handle for each bonus card whose icon was requested in SetGachaInfo.
		/// </summary>
		private readonly List<ContentsAssetLoadOperator<Sprite>> m_OmakeSpriteAssetList =
			new List<ContentsAssetLoadOperator<Sprite>>();

		/// <summary>
		/// Button sprites, credit texts and bonus cards come from the session state and the master
		/// and user data. The sprites arrive asynchronously, so they appear only after their loads
		/// complete.
		/// </summary>
		public void SetGachaInfo(UJKNET.GachaScheduleData gachaScheduleData , bool omakeGettable)
        {
            string singleTexturepath = null;
            string gorenTexturepath = null;

            SpriteNumberRenderer single_rate_renderer = transform.Find("gacha_single/base/base/omake_rate").GetComponent<SpriteNumberRenderer>();
            SpriteNumberRenderer goren_rate_renderer = transform.Find("gacha_5ren/base/base/omake_rate").GetComponent<SpriteNumberRenderer>();

            // When the Paseli session is open, the "_3" art is used and the Paseli price texts are
            // filled; otherwise the "_2" art is used and those texts are hidden.
            if (UJKPlaySession.Instance.isPaseliSessionOpen)
            {
                singleTexturepath = "Textures/Main/ui_kaisu_single_3.png";
                gorenTexturepath = "Textures/Main/ui_kaisu_5ren_3.png";
            }
            else
            {
                singleTexturepath = "Textures/Main/ui_kaisu_single_2.png";
                gorenTexturepath = "Textures/Main/ui_kaisu_5ren_2.png";
            }

            // The rate renderers are always hidden here, whatever the schedule data says.
            single_rate_renderer.gameObject.SetActive(false);
            goren_rate_renderer.gameObject.SetActive(false);

            Transform noOmakeObj = transform.Find("no_omake");
            if (noOmakeObj != null) { noOmakeObj.gameObject.SetActive(false); }

			// Only the Image on omake_info is disabled, so its child objects, including the bonus
			// cards built below, are not hidden by this.
			if (!omakeGettable)
			{
				Image omakeInfoImg = transform.Find("omake_info").GetComponent<Image>();
				omakeInfoImg.enabled = false;
			}

			// Any earlier handle is released before it is replaced, so calling SetGachaInfo again
			// does not keep the old load alive.
			if (m_SingleSpriteAsset != null) m_SingleSpriteAsset.Release();
            m_SingleSpriteAsset = ContentsAssetLoader.LoadUIAsset<Sprite>(GACHA_ASSET_CATEGORY, singleTexturepath);
            m_SingleSpriteAsset.completed += delegate (CallbackReceiver<object, Sprite> _obj)
            {
                transform.Find("gacha_single/base/base").GetComponent<Image>().sprite = _obj.result2;
            };

            if (m_GorenSpriteAsset != null) m_GorenSpriteAsset.Release();
            m_GorenSpriteAsset = ContentsAssetLoader.LoadUIAsset<Sprite>(GACHA_ASSET_CATEGORY, gorenTexturepath);
            m_GorenSpriteAsset.completed += delegate (CallbackReceiver<object, Sprite> _obj)
            {
                transform.Find("gacha_5ren/base/base").GetComponent<Image>().sprite = _obj.result2;
            };

            TextMeshProUGUI single_gacha_credit = transform.Find("gacha_single/base/base/credit").GetComponent<TextMeshProUGUI>();
            // The required credit count is converted to a string and passed through
            // ReplaceToWideString before it is shown.
            single_gacha_credit.text = CGPUtility.ReplaceToWideString(UJKPlaySession.GetNeedCredits(UJKConsumeType.GACHA_NORMAL).ToString());
            TextMeshProUGUI goren_gacha_credit = transform.Find("gacha_5ren/base/base/credit").GetComponent<TextMeshProUGUI>();
            goren_gacha_credit.text = CGPUtility.ReplaceToWideString(UJKPlaySession.GetNeedCredits(UJKConsumeType.GACHA_5REN).ToString());

            if (UJKPlaySession.Instance.isPaseliSessionOpen)
            {
                TextMeshProUGUI single_gacha_paseli_credit = transform.Find("gacha_single/base/base/paseli").GetComponent<TextMeshProUGUI>();
                single_gacha_paseli_credit.text = CGPUtility.ReplaceToWideString(UJKPlaySession.Instance.GetPaseliPrice(UJKConsumeType.GACHA_NORMAL).ToString());
                TextMeshProUGUI goren_gacha_paseli_credit = transform.Find("gacha_5ren/base/base/paseli").GetComponent<TextMeshProUGUI>();
                goren_gacha_paseli_credit.text = CGPUtility.ReplaceToWideString(UJKPlaySession.Instance.GetPaseliPrice(UJKConsumeType.GACHA_5REN).ToString());
            }
            else
            {
                transform.Find("gacha_single/base/base/paseli").gameObject.SetActive(false);

                transform.Find("gacha_5ren/base/base/paseli").gameObject.SetActive(false);
            }

            // omake_1 is the template card; each bonus that still has a positive remaining count
            // gets a clone beside it.
            Transform omakePanel = transform.Find("omake_info/omake_base").Find("omake_1");
            CharaCustomizeData chara_customize = XrpcDataManager.Instance.CharaCustomize;
            UserPossessionData possessionData = XrpcDataManager.Instance.PossessionData;

            int omakeCardIdx = 0;
            // The category of each bonus base ID picks the texture and the remaining count; only a
            // remaining count above zero produces a card.
            for (int i = 0; i < gachaScheduleData.omakeBaseIDs.Count; ++i)
            {
                string omakeBaseID = gachaScheduleData.omakeBaseIDs[i];
                int omakeRemainingNum = 0;

                string textureCategoryPath;
                string textureName;

                ItemCategory category = BaseID.GetCategory(omakeBaseID);
                switch (category)
                {
                    case ItemCategory.CHIP:
                        int charaId = BaseID.GetItemIdNo(omakeBaseID);
                        CharaDataParam charaParam = MasterDataManager.GetInstance().CharaData.GetCharaData(charaId);

                        textureCategoryPath = "GetCharacter";
                        // The character ID is padded to three digits, so ID 7 gives
                        // ui_kakera_007.png.
                        textureName = string.Format("Textures/Kakera/ui_kakera_{0:D3}.png", charaId);
                        // The count is the fragments still needed, clamped at 0. For example,
                        // needing 50 and owning 20 gives 30, while owning 60 gives 0, so no card
                        // is made.
                        omakeRemainingNum = Mathf.Max(0, charaParam.needKakeraNum - chara_customize.GetCharaFragment(charaId));
                        break;
                    case ItemCategory.SKILL:
                        ItemTypes skillType = BaseID.GetItemId(omakeBaseID);
                        int skillID = BaseID.GetItemIdNo(omakeBaseID);

                        SkillDataParam skillParam = MasterDataManager.GetInstance().SkillData.GetSkillData(skillID);

                        textureCategoryPath = "GenericIcon";
                        textureName = string.Format("ui_generic_icon_skill_{0}.png", skillID);
                        // The count is the levels left before the maximum. For example, a max of 5
                        // at level 3 gives 2, and level 5 gives 0.
                        omakeRemainingNum = Mathf.Max(0, skillParam.maxLv - possessionData.GetSkillLevel(skillID));
                        break;
                    case ItemCategory.ABILITY:
                        ItemTypes abilityType = BaseID.GetItemId(omakeBaseID);
                        int abilityID = BaseID.GetItemIdNo(omakeBaseID);

                        AbilityParam abilityParam = MasterDataManager.GetInstance().AbilityData.GetAbilityData(abilityID);
                        // An empty category path skips the texture load below; ability cards use
                        // m_AbilityIconPrefab instead.
                        textureCategoryPath = "";
                        textureName = "";
                        omakeRemainingNum = Mathf.Max(0, abilityParam.maxLv - possessionData.GetAbilityLevel(abilityID));
                        break;
                    case ItemCategory.GEAR:
                        ItemTypes gearType = BaseID.GetItemId(omakeBaseID);
                        int gearID = BaseID.GetItemIdNo(omakeBaseID);

                        textureCategoryPath = "GenericIcon";
                        textureName = "ui_generic_icon_gear.png";
                        // Gear gets a fixed count of 99, so a gear bonus always produces a card.
                        omakeRemainingNum = 99;
                        break;
                    // An unsupported category is logged, and its count of 0 means no card is made.
                    default:
                        Debug.LogError("対応していないおまけ " + omakeBaseID);
                        textureCategoryPath = "";
                        textureName = "";
                        omakeRemainingNum = 0;
                        break;
                }

                if (0 < omakeRemainingNum)
                {
                    // The clone is placed under the template's parent, as a sibling of the
                    // template.
                    Transform objOmakeItem = Instantiate(omakePanel, omakePanel.transform.parent);

                    if (category == ItemCategory.ABILITY)
                    {
                        // アビリティ専用表示
                        var obj = Instantiate(m_AbilityIconPrefab, objOmakeItem.transform.Find("item"));
                        // The name text is fitted to the current width of its own rect through
                        // SetTextAdjust.
                        var log = obj.transform.Find("text").GetComponent<TextMeshProUGUI>();

                        float length = log.rectTransform.rect.width;
                        string logText = MasterDataManager.GetInstance().GetItemName(omakeBaseID);
                        TextMeshProUtility.SetTextAdjust(log, logText, length);

                        // The instantiated icon is scaled to one third of its size on every axis.
                        const float eAD_LOG_ICO_SCALE = 1f / 3f;
                        obj.transform.localScale = new Vector3(eAD_LOG_ICO_SCALE, eAD_LOG_ICO_SCALE, eAD_LOG_ICO_SCALE);
                    }

                    // For the categories that have a texture, the callback sets the card's icon
                    // and activates the card once the load completes.
                    if (!string.IsNullOrEmpty(textureCategoryPath))
                    {
                        var asset = ContentsAssetLoader.LoadUIAsset<Sprite>(textureCategoryPath, textureName);
                        asset.completed += delegate (CallbackReceiver<object, Sprite> _obj)
                        {
                            objOmakeItem.Find("item").GetComponent<Image>().sprite = _obj.result2;
                            objOmakeItem.gameObject.SetActive(true);
                            ++omakeCardIdx;
                        };
                        // The handle is kept so that OnDestroy can release it.
                        m_OmakeSpriteAssetList.Add(asset);
                    }
                }
            }
            // The template is hidden only after the loop, so every clone made above copied its
            // active state before it was turned off.
            omakePanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The lamp is lit and the matching select animator turned on only when the starting menu
        /// is not CANCEL. The cancel button is shown, enabled and wired to OnClickGachaNo.
        /// </summary>
        public void Open(MENU menu, Button btnCancel)
        {
            IsOpen = true;
            m_mainAnimator.SetTrigger("in");

            SelectMenu = menu;
            // Both the current and previous choice start equal, so PrevSelectMenu holds no earlier
            // choice yet.
            PrevSelectMenu = menu;

            bool enable_slide = (MENU.CANCEL != SelectMenu);
            if (enable_slide)
            {
                m_selectAnimators[(int)SelectMenu].SetBool("on", true);
            }
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, enable_slide);
            btnCancel.gameObject.SetActive(true);
            btnCancel.interactable = true;
            btnCancel.onClick.AddListener(OnClickGachaNo);
            m_BtnCancel = btnCancel;
        }

        /// <summary>
        /// Choosing the current menu again returns at once, so the cursor sound plays only on a
        /// real change.
        /// </summary>
        public void Select(MENU menu)
        {
            if (SelectMenu == menu)
            {
                return;
            }
            // The old highlight is switched off, except for CANCEL, whose animator slot is null.
            if (SelectMenu != MENU.CANCEL)
            {
                m_selectAnimators[(int)SelectMenu].SetBool("on", false);
            }
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, MENU.CANCEL != menu);
            m_selectAnimators[(int)menu].SetBool("on", true);

            // The previous choice is recorded before the new one is stored, so PrevSelectMenu
            // holds what was selected just before this call.
            PrevSelectMenu = SelectMenu;
            SelectMenu = menu;
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        }

        /// <summary>
        /// Ends the choice and leaves the result in SelectMenu. It hides the cancel button, clears
        /// every highlight and disables both gacha buttons so no further click can change the
        /// result.
        /// </summary>
        public void Decide() {
            m_BtnCancel.gameObject.SetActive(false);
            foreach(var animator in m_selectAnimators)
            {
                if(animator != null)
                {
                    animator.SetBool("on", false);
                }
            }

            transform.Find("gacha_single").GetComponent<Button>().enabled = false;
            transform.Find("gacha_5ren").GetComponent<Button>().enabled = false;

            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, false);

            // A non-cancel choice plays the input sound, and CANCEL plays the cancel sound.
            if (MENU.CANCEL != SelectMenu)
            {
                UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            }
            else
            {
                UJKAudio.PlaySfx("SFX_SYS_CANCEL1");
            }
            IsOpen = false;
        }

        public void Cancel()
        {
            UJKIO.SetBoolean(BooleanOutputType.BT00_LAMP, false);

            PrevSelectMenu = SelectMenu;
            // SelectMenu is set to CANCEL before Decide runs, so Decide plays the cancel sound and
            // IsCancel becomes true.
            SelectMenu = MENU.CANCEL;
            Decide();
        }

        /// <summary>
        /// A click decides at once without going through Select, so no highlight change or cursor
        /// sound happens first.
        /// </summary>
        private void OnClickGachaSingle()
        {
            PrevSelectMenu = SelectMenu;
            SelectMenu = MENU.SINGLE;
            Decide();
        }

        private void OnClickGacha5Ren()
        {
            PrevSelectMenu = SelectMenu;
            SelectMenu = MENU.GOREN;
            Decide();
        }

        /// <summary>
        /// Added as a listener on the cancel button in Open.
        /// </summary>
        private void OnClickGachaNo()
        {
            Cancel();
        }
    }
}
