/*
 * Plays the gacha result presentation: a shutter transition, a step-by-step sequence for each
 * drawn result, and a five-slot summary for multi-draws. StartMainResult runs CoMainResult, which
 * starts LoadGachaItemSprites to fill m_gachaItemDic and preloads ItemIconPool icons. It then
 * waits for the sprite state to reach FINISH, or for a time limit, before walking each result
 * through the main reveal, duplicate exchange, additional item, bonus item and a count wait.
 * Skipping goes through the two CoWait overloads and the next button the caller passes in. Loaded
 * sprite handles collect in m_Assets and, with the icon pool, are released in OnDestroy.
 */
using ChaseGame.System;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// Callers poll IsShutterCloseEnd, IsShutterOpenEnd and IsMainResultEnd to order their own
    /// steps around this component, because every public start method returns at once while the
    /// animators and coroutines run on later frames.
    /// </summary>
    public class GachaResult : MonoBehaviour
    {
        /// <summary>
        /// フォーカス選択音
        /// </summary>
        private const string SKIP_SE_LABEL = "SFX_SYS_INPUT1";

        /// <summary>
        ///  アセット格納カテゴリ名
        /// </summary>
        private const string GACHA_ASSET_CATEGORY = "Gacha";
        /// <summary>
        /// Passed to ContentsAssetLoader.LoadUIAsset with the paths built in GetItemTexturePath;
        /// the character-fragment paths use this one.
        /// </summary>
        private const string GETCHARACTER_ASSET_CATEGORY = "GetCharacter";
        /// <summary>
        /// Holds most item icons: dress-up parts, weapons, CDs, ability cards and consumable cards.
        /// </summary>
        private const string GACHAITEM_ASSET_CATEGORY = "GachaItem";
        /// <summary>
        /// Only the skill icon path uses this category.
        /// </summary>
        private const string GENERICICON_ASSET_CATEGORY = "GenericIcon";

        /// <summary>
        /// Passed as the skipInterval of the end-of-result CoWait: skip input and the next button
        /// are ignored for this long after the wait starts.
        /// </summary>
        private const float SKIP_INTERVAL = 0.5f;
        /// <summary>
        /// End-of-result wait in seconds. Because it is greater than 3, CoWait enables the next
        /// button for it. The 0.5 s SKIP_INTERVAL counts toward these 6 s, so skipping is possible
        /// for the last 5.5 s.
        /// </summary>
        private const float GACHA_RESULT_TIME = 6;

        /// <summary>
        /// Root of the result UI. Start hides it, and only OpenShutter shows it again.
        /// </summary>
        [SerializeField] private GameObject m_BaseObj = default;
        /// <summary>
        /// Its "in" and "out" triggers close and open the shutter. The shutter-end checks compare
        /// its current layer-0 state by full path hash.
        /// </summary>
        [SerializeField] private Animator m_shutterAnimator = default;
        /// <summary>
        /// Main reveal animator. CoMainResult waits for its "Base Layer.gacha_get_loop" state, or
        /// jumps straight to it on skip, and MainGacha sets the images under it.
        /// </summary>
        [SerializeField] private Animator m_gachaGetAnimator = default;
        /// <summary>
        /// Bonus (omake) animator, driven by the "on" bool. CoMainResult waits for its "Base
        /// Layer.gacha_omake_loop" state.
        /// </summary>
        [SerializeField] private Animator m_gachaOmakeAnimator = default;
        /// <summary>
        /// Duplicate (kaburi) animator. CoMainResult fires "in", waits, then fires "out" for each
        /// result whose isExchanged is set.
        /// </summary>
        [SerializeField] private Animator m_gachaKaburiAnimator = default;
        /// <summary>
        /// Summary animator for the multi-draw result. StartGorenResult fills at most five child
        /// slots under it before triggering "in".
        /// </summary>
        [SerializeField] private Animator m_gacha5RenResultAnimator = default;
        // アクセサリ支給SPR
        [SerializeField] private Sprite m_SprOmakeIconGear = default;
        // スキル支給SPR
        [SerializeField] private Sprite m_SprOmakeIconSkill = default;
        // アビリティ支給SPR
        [SerializeField] private Sprite m_SprOmakeIconAbility = default;
        // スキル・アビリティレベルアップダイアログ
        [SerializeField] private SkillAbilityLevelupDialog m_SkillAbilityLevelupDialog = default;
        // かけら獲得ダイアログ
        [SerializeField] private GetKakera m_GetKakera;
        // キャラクター獲得ダイアログ
        [SerializeField] private GetCharacter m_GetCharacter;
        // 入力トリガー（キャラクター獲得ダイアログ）
        [SerializeField] private ButtonTrigger m_CharacterTrigger;
        // アイテム獲得時のポップアップ演出
        [SerializeField] private ItemAcquisitionPopup m_ItemGetPopup;

        /// <summary>
        /// キャラ獲得時の音声再生終了後の表示時間 [sec]
        /// </summary>
        [Header("キャラ獲得時の音声再生終了後の表示時間 [sec]")]
        [SerializeField] private float m_acquiredCharacterDuration = 50.0f;

        /// <summary>
        /// Progress of LoadGachaItemSprites. It moves from NONE to ROADING to FINISH and never goes
        /// back to NONE, so sprites load at most once per component instance.
        /// </summary>
        public enum ItemDicState
        {
            NONE,
            ROADING,
            FINISH,
        }
        /// <summary>
        /// CoMainResult reads this to decide whether to start loading and how long to wait. Only
        /// LoadGachaItemSprites changes it.
        /// </summary>
        public ItemDicState m_GachaItemDicState { get; private set; }

        /// <summary>
        /// Load handles for every sprite that LoadGachaItemSprites fetched. They stay held for the
        /// component's lifetime and are released together in OnDestroy.
        /// </summary>
        private List<IAssetRelease> m_Assets = new List<IAssetRelease>();

        /// <summary>
        /// Sprite Dic
        /// </summary>
        private Dictionary<string, Sprite> m_gachaItemDic = new Dictionary<string, Sprite>();

        /// <summary>
        /// アイテムアイコン画像を格納・参照するための初期化済みItemIconPool
        /// </summary>
        ItemIconPool itemPool;

        /// <summary>
        /// Reads the ability-name text width once from the prefab layout so StandbyOmake can pass
        /// the same width every time. StartGorenResult may overwrite it later with the width of a
        /// summary slot's text.
        /// </summary>
        private void Start()
        {
            m_BaseObj.SetActive(false);
            abilityIconNameWidth = m_gachaOmakeAnimator.transform.Find("omake_item/icon_omake_ability/text").GetComponent<RectTransform>().rect.width;
        }

        /// <summary>
        /// Non-null while CoMainResult runs. StartMainResult uses it to refuse a second start, and
        /// IsMainResultEnd reports completion when CoMainResult sets it back to null.
        /// </summary>
        private Coroutine m_resultMainCoroutine = null;
        /// <summary>
        /// Seconds CoMainResult waits for LoadGachaItemSprites to reach FINISH. After this, it goes
        /// on with whatever sprites are already in the dictionary.
        /// </summary>
        private float m_StoppingLoadLimit = 10; // 過負荷発生時に画像読み込みを止める時間

        /// <summary>
        /// 取得アイテムのカテゴリからパスを取得
        /// </summary>
        /// <param name="pathCategory">アイコンパスの格納カテゴリ</param>
        /// <param name="path">アイコンパス</param>
        /// <param name="idCategory">取得アイテムのカテゴリ</param>
        /// <param name="itemID">取得アイテムのID</param>
        private void GetItemTexturePath(out string pathCategory, out string path, ItemCategory idCategory, string itemID)
        {
            // Maps an item category and ID to an asset category and a relative path. For example,
            // CHARACTOR_KAKERA with itemID "7" gives GetCharacter and
            // "Textures/Kakera/ui_kakera_007.png".
            switch (idCategory)
            {
                case ItemCategory.BODY:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //アクセサリ
                    path = string.Format("DressUpItem/Body/ui_dress_body_{0}.png", itemID);
                    break;
                case ItemCategory.HEAD_ACC:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //アクセサリ
                    path = string.Format("DressUpItem/HeadAcc/ui_dress_headacc_{0}.png", itemID);
                    break;
                case ItemCategory.FOOT:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //アクセサリ
                    path = string.Format("DressUpItem/Shoes/ui_dress_shoes_{0}.png", itemID);
                    break;
                case ItemCategory.OTHER:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //アクセサリ
                    path = string.Format("DressUpItem/Other/ui_dress_other_{0}.png", itemID);
                    break;
                case ItemCategory.WEAPON:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //武器
                    path = string.Format("DressUpItem/Weapon/ui_dress_weapon_{0}.png", itemID);
                    break;
                case ItemCategory.CD:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    //CD
                    path = string.Format("DressUpItem/Cd/ui_dress_cd_{0}.png", itemID);
                    break;
                // The braces scope iNo to this case. int.Parse plus the D3 format pads the number
                // to three digits, so "7" and "007" give the same path, and a non-numeric ID
                // throws FormatException.
                case ItemCategory.CHARACTOR_KAKERA:
                    {
                        int iNo = int.Parse(itemID);
                        pathCategory = GETCHARACTER_ASSET_CATEGORY;
                        path = string.Format("Textures/Kakera/ui_kakera_{0:D3}.png", iNo);
                    }
                    break;
                // Parsing to int drops leading zeros: itemID "012" gives
                // "ui_generic_icon_skill_12.png".
                case ItemCategory.SKILL:
                    pathCategory = GENERICICON_ASSET_CATEGORY;
                    path = string.Format("ui_generic_icon_skill_{0}.png", int.Parse(itemID));
                    break;
                case ItemCategory.ABILITY:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    path = string.Format("OmakeAbility/ui_ability_card_{0}.png", itemID);
                    break;
                case ItemCategory.CONSUMABLE_ITEM:
                    pathCategory = GACHAITEM_ASSET_CATEGORY;
                    path = string.Format("ConsumeItem/ui_consume_card_{0}.png", itemID);
                    break;
                // This is the gacha presentation icon for gear, taken from the Gacha category
                // rather than the dress-up folders.
                case ItemCategory.GEAR://ガチャ用の演出バージョン
                    pathCategory = GACHA_ASSET_CATEGORY;
                    path = string.Format("Textures/Icon/ui_gacha_icon_GEAR{0}.png", itemID);
                    break;
                // Unsupported categories are logged, and both outputs are set to empty strings
                // because out parameters must be assigned on every path.
                default:
                    Debug.LogError(string.Format("対応していないカテゴリ {0} {1}", idCategory, itemID));
                    pathCategory = "";
                    path = "";
                    break;
            }
        }

        /// <summary>
        /// シャッターを閉じる
        /// </summary>
        public void CloseShutter(bool isOmakeGet)
        {
            // Sets the "omake" bool before the "in" trigger, so the animator can choose the normal
            // or bonus variant; the two loop states checked in IsShutterCloseEnd match these
            // variants.
            m_shutterAnimator.SetBool("omake", isOmakeGet);
            m_shutterAnimator.SetTrigger("in");
        }

        /// <summary>
        /// シャッターを開く
        /// </summary>
        public void OpenShutter()
        {
            // The base UI becomes visible in the same call that starts the open animation, so the
            // results are ready as the shutter moves away.
            m_shutterAnimator.SetTrigger("out");
            m_BaseObj.SetActive(true);
        }

        /// <summary>
        /// シャッターを閉じる処理が終了しているか
        /// </summary>
        /// <returns> シャッターを閉じる処理が終了しているならtrue、処理中もしくはシャッターを閉じていないならfalse </returns>
        public bool IsShutterCloseEnd()
        {
            // Reports true only while layer 0 sits in one of the two shutter loop states. During
            // the "in" transition, or after "out" has started, it reports false.
            int hash = m_shutterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            return hash == Animator.StringToHash("Base Layer.shutter_loop_normal") || hash == Animator.StringToHash("Base Layer.shutter_loop_omake");
        }
        /// <summary>
        /// シャッターを開く処理が終了しているか
        /// </summary>
        /// <returns>シャッターを開く処理が終了しているならtrue、開いていないならfalse</returns>
        public bool IsShutterOpenEnd()
        {
            // Requires the "out" state to have played past one full cycle, because normalizedTime
            // exceeds 1 only once the clip has finished. Any other state, including one reached
            // after "out", gives false.
            AnimatorStateInfo info = m_shutterAnimator.GetCurrentAnimatorStateInfo(0);
            int hash = info.fullPathHash;
            if ((hash == Animator.StringToHash("Base Layer.shutter_out_normal") || hash == Animator.StringToHash("Base Layer.shutter_out_omake")) && info.normalizedTime > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set by StartMainResult and used by the three-argument CoWait to offer a clickable skip.
        /// Its parent object must carry an Animator with a "play" bool.
        /// </summary>
        Button m_BtnNext;

        /// <summary>
        /// メインガチャ結果演出を開始
        /// </summary>
        /// <param name="resultData">UIの表示に必要なデータ</param>
        public void StartMainResult(List<GachaScene.GachaResultData> resultData, Button btnNext)
        {
            // A call made while a result sequence is running is ignored, including its resultData
            // and btnNext.
            if (m_resultMainCoroutine != null)
            {
                return;
            }
            m_BtnNext = btnNext;
            // The coroutine runs on this MonoBehaviour, so it stops if the object is disabled or
            // destroyed before it finishes.
            m_resultMainCoroutine = StartCoroutine(CoMainResult(resultData));
        }

        /// <summary>
        /// メインガチャの結果演出コルーチン
        /// </summary>
        /// <param name="resultData">UIの表示に必要なデータ</param>
        private IEnumerator CoMainResult(List<GachaScene.GachaResultData> resultData)
        {
            // ItemIconPoolを用意
            itemPool = new ItemIconPool();
            // The popup shares this pool, so the icons preloaded below are the ones
            // ItemAcquisitionPopup can show for additional and bonus items.
            m_ItemGetPopup.ItemIconPool = itemPool;

            // Starts sprite loading in parallel only if nobody has started it yet. If loading is
            // already ROADING or FINISH, the wait below just checks the state.
            if (m_GachaItemDicState == ItemDicState.NONE)
            {
                StartCoroutine(LoadGachaItemSprites(resultData));
            }

            {     // アイコンの事前ロード開始
                // Collects each distinct additional-item base ID, so duplicates across results are
                // reloaded only once. The two Reload calls run one after the other, not in
                // parallel.
                var baseIdListForIcon = resultData.Where(_item=> _item.isGetAdditionalyItem).Select(_item => _item.additionalyItemBaseId).Distinct().ToArray();
                yield return itemPool.Reload(baseIdListForIcon);
            }
            {   // おまけアイコンの事前ロード開始(アイコンロード)
                // Same preload for bonus-item base IDs, skipping results without a bonus.
                var baseIdListForOmake = resultData.Where(_item => _item.isOmakeGet).Select(_item => _item.omakeBaseID).Distinct().ToArray();
                yield return itemPool.Reload(baseIdListForOmake);

            }

            // ガチャアイコンの情報取得を終わるまで待機。最大m_StoppingLoadLimit秒。
            yield return new WaitWithCondition(m_StoppingLoadLimit, () => m_GachaItemDicState == ItemDicState.FINISH);

            // Results run strictly in order, each finishing all its steps before the next begins.
            for (int i = 0; i < resultData.Count; ++i)
            {
                bool bHalfSkip = false;

                string baseID = resultData[i].baseID;
                string additionalBaseID = resultData[i].additionalyItemBaseId;
                string omakeBaseID = resultData[i].omakeBaseID;

                // Uses the same filter as LoadGachaItemSprites, so only results that had sprites
                // queued are shown. Entries that fail it, including those with a null omakeBaseID,
                // produce no presentation at all.
                if (BaseID.IsItemIdentifier(baseID) && omakeBaseID != null && BaseID.IsItemIdentifier(omakeBaseID))
                {
                    // MainGacha fires the "in" trigger; the one-frame yield lets the animator
                    // leave its old state before the loop below reads it.
                    MainGacha(resultData[i]);
                    yield return null;

                    UJKAudio.PlaySfx("SFX_SYS_GACYA1");

                    // ギミック発動
                    GimmickManager.Instance.PlayGimmick(resultData[i].isOmakeGet ? GimmickPattern.GACHA_OMAKE_GET : GimmickPattern.GACHA_GET);

                    // Polls every frame until the reveal reaches its loop state. A decide input
                    // sets bHalfSkip, the loop exits on the next check, and the Play call below
                    // jumps straight to the loop state.
                    while (!bHalfSkip)
                    {
                        AnimatorStateInfo info = m_gachaGetAnimator.GetCurrentAnimatorStateInfo(0);
                        if (info.fullPathHash == Animator.StringToHash("Base Layer.gacha_get_loop"))
                        {
                            break;
                        }
                        if (UJKIO.IsDecideTrigger())
                        {
                            UJKAudio.PlaySfx(SKIP_SE_LABEL);
                            bHalfSkip = true;
                        }
                        yield return null;
                    }
                    if (bHalfSkip)
                    {
                        //ダイレクトで飛ばします
                        m_gachaGetAnimator.Play("Base Layer.gacha_get_loop");
                    }

                    //かぶり
                    bool isKaburi = resultData[i].isExchanged;
                    // Duplicate stage. With waitTime 3, CoWait's canSkip test (waitTime > 3) is
                    // false, so the next button stays off, and the decide key is the only way to
                    // shorten the three seconds.
                    if (isKaburi)
                    {
                        // かぶり状態
                        m_gachaKaburiAnimator.SetTrigger("in");
                        yield return CoWait(3, -1, (bool ret) => bHalfSkip |= ret);
                        m_gachaKaburiAnimator.SetTrigger("out");
                    }

                    // Cleared here so the bonus stage below waits for its own skip input instead
                    // of inheriting one.
                    bHalfSkip = false;
                    // Additional items are shown only for non-duplicates. The one-argument CoWait
                    // gives a one-second pause that the decide key can cut short.
                    if (!isKaburi && resultData[i].isGetAdditionalyItem)
                    {
                        // 追加アイテム獲得
                        ItemCategory category = BaseID.GetCategory(additionalBaseID);
                        yield return CoWait(1);
                        yield return CoPlayStagingGetItem(resultData[i], category, additionalBaseID);
                    }

                    if (resultData[i].isOmakeGet)
                    {
                        // おまけアイテム
                        OmakeGacha(omakeBaseID);

                        // The omake loop is only polled when no skip is set. With bHalfSkip
                        // cleared above, this check always passes here.
                        if (!bHalfSkip)
                        {
                            int hash = Animator.StringToHash("Base Layer.gacha_omake_loop");

                            while (!bHalfSkip)
                            {
                                AnimatorStateInfo info = m_gachaOmakeAnimator.GetCurrentAnimatorStateInfo(0);
                                if (info.fullPathHash == hash)
                                {
                                    break;
                                }
                                if (UJKIO.IsDecideTrigger())
                                {
                                    UJKAudio.PlaySfx(SKIP_SE_LABEL);
                                    bHalfSkip = true;
                                }
                                yield return null;
                            }
                        }
                        // Jumping to the loop state also stops the bonus sound that StandbyOmake
                        // started, so it does not keep playing over the shortened animation.
                        if (bHalfSkip)
                        {
                            //ダイレクトで飛ばします
                            m_gachaOmakeAnimator.Play("Base Layer.gacha_omake_loop");
                            UJKAudio.StopLabel("SFX_SYS_GACYA5");
                        }

                        Debug.Log(string.Format("omake {0} => {1}", resultData[i].beforeVal, resultData[i].afterVal));

                        // The bonus item is staged only after the omake animation reaches its
                        // loop, so its popup or dialog appears over the settled bonus display.
                        ItemCategory category = BaseID.GetCategory(omakeBaseID);
                        yield return CoPlayStagingGetItem(resultData[i], category, omakeBaseID);
                    }

                    // 所持数演出を待たざるをえない
                    yield return CoWait(GACHA_RESULT_TIME, SKIP_INTERVAL, null);
                    // Turned off after each result so the next result's MainGacha starts without
                    // the bonus display.
                    m_gachaOmakeAnimator.SetBool("on", false);

                    yield return null;
                }
            }

            // Runs once after every result has been shown. The one-second wait lets the exit
            // animations and gimmick play before IsMainResultEnd turns true.
            m_gachaGetAnimator.SetTrigger("out");
            m_gachaOmakeAnimator.SetBool("on", false);

            // ギミック停止
            GimmickManager.Instance.PlayGimmick(GimmickPattern.GACHA_RESULT_FINISH);
            yield return new WaitForSeconds(1);
            m_resultMainCoroutine = null;
        }


        /// <summary>
        /// スキップ入力も受け付けて、指定した時間待機する処理
        /// </summary>
        /// <param name="time">待機する時間(干渉されなかったら)</param>
        private IEnumerator CoWait(float time)
        {
            // Time.time is scaled game time, so a changed timeScale lengthens or shortens the
            // wait.
            float timestamp = Time.time;

            while (Time.time - timestamp < time)
            {
                // Input is checked only after the first yield, so a decide input in the frame that
                // started the wait (for example the one that skipped the previous step) does not
                // end it at once.
                yield return null;

                //入力があったら処理を終了
                if (UJKIO.IsDecideTrigger())
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// 演出と所持数ダイアログを表示し、指定した時間が経つかキー入力が来るまで待機する処理
        /// </summary>
        private IEnumerator CoPlayStagingGetItem(GachaScene.GachaResultData result, ItemCategory category, string baseId)
        {
            // Character fragments may unlock a character. Every other category goes to the inner
            // switch, which picks a popup or a dialog.
            switch (category)
            {
                case ItemCategory.CHARACTOR_KAKERA:
                    {
                        int charaId = BaseID.GetItemIdNo(baseId);
                        // かけらの時のガチャ結果は獲得枚数、所持総数
                        CharaDataParam param = MasterDataManager.GetInstance().CharaData.param.Find(_item => _item.charaID == charaId);
                        ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize.GetCharaFragment(charaId);
                        // Shows the fragment dialog with the new total and the number needed, for
                        // three seconds unless the decide key cuts it short.
                        m_GetKakera.Open(charaId, result.afterVal, param.needKakeraNum);
                        yield return CoWait(3);
                        m_GetKakera.Close();
                        // Unlock is shown only when the new total equals the required count
                        // exactly. With needKakeraNum 50, afterVal 50 opens the character dialog,
                        // while 49 or 51 does not.
                        if (result.afterVal == param.needKakeraNum)
                        {
                            //キャラクター解放
                            m_GetCharacter.Open(charaId);
                            // Waits for the character dialog's opening to end before reading
                            // whether it was skipped.
                            yield return new WaitWhile(() => m_GetCharacter.IsOpening);
                            if (!m_GetCharacter.IsSkipped)
                            {
                                UJKIO.SetBoolean(BooleanOutputType.GACHA_AWAKINING_CHARACTER, true);
                                // Keeps the awakening output on until one of three things happens:
                                // the dialog's own trigger (with the skip sound), the dialog's
                                // close time, or a decide input. m_acquiredCharacterDuration is
                                // passed as the limit.
                                yield return new WaitWithCondition(a_limit: m_acquiredCharacterDuration,
                                () => {
                                    if (m_CharacterTrigger.IsTriggered) {
                                        UJKAudio.PlaySfx(SKIP_SE_LABEL);
                                        return true;
                                    }

                                    if (m_GetCharacter.IsCloseTime) {
                                        return true;
                                    }

                                    if (UJKIO.IsDecideTrigger()) {
                                        return true;
                                    }

                                    return false;
                                });
                                // Switched off right after the wait, so the output stays on only
                                // while the unskipped character display is waiting.
                                UJKIO.SetBoolean(BooleanOutputType.GACHA_AWAKINING_CHARACTER, false);
                            }

                            m_GetCharacter.Close();
                        }
                    }
                    break;
                default:
                    {
                        switch (category)
                        {
                            case ItemCategory.SKILL:
                                // A beforeVal of 0 means the skill was not owned, so it gets the
                                // acquisition popup. Otherwise the level-up dialog shows the
                                // change from beforeVal to afterVal.
                                if (result.beforeVal == 0)
                                {
                                    m_ItemGetPopup.Rebuild(baseId, 1, "");
                                    m_ItemGetPopup.Open();
                                    yield return CoWait(3);
                                    m_ItemGetPopup.Close();
                                    // Close starts the exit animation. Waiting for IsDisappeared
                                    // keeps the next step from overlapping it.
                                    yield return new WaitWhile(() => !m_ItemGetPopup.IsDisappeared);
                                }
                                else
                                {
                                    var dialogFinish = false;
                                    m_SkillAbilityLevelupDialog.OpenSkill(
                                        skillId: BaseID.GetItemIdNo(baseId),
                                        beforeValue: result.beforeVal,
                                        afterValue: result.afterVal,
                                        finished: () => dialogFinish = true
                                    );
                                    // The dialog's finished callback sets the captured local, so
                                    // the coroutine resumes only after the dialog reports
                                    // completion, with no time limit.
                                    yield return new WaitWhile(() => !dialogFinish);
                                }
                                break;
                            case ItemCategory.ABILITY:
                                // Same branching as for skills: the popup for a first acquisition,
                                // the ability level-up dialog otherwise.
                                if (result.beforeVal == 0)
                                {                                   
                                    m_ItemGetPopup.Rebuild(baseId, 1, "");
                                    m_ItemGetPopup.Open();
                                    yield return CoWait(3);
                                    m_ItemGetPopup.Close();
                                    yield return new WaitWhile(() => !m_ItemGetPopup.IsDisappeared);
                                }
                                else
                                {
                                    var dialogFinish = false;
                                    m_SkillAbilityLevelupDialog.OpenAbility(
                                        abilityId: BaseID.GetItemIdNo(baseId),
                                        beforeValue: result.beforeVal,
                                        afterValue: result.afterVal,
                                        finished: () => dialogFinish = true
                                    );
                                    yield return new WaitWhile(() => !dialogFinish);
                                }
                                break;
                            // Plain items always use the acquisition popup with count 1, whatever
                            // beforeVal and afterVal are.
                            case ItemCategory.ITEM:
                                m_ItemGetPopup.Rebuild(baseId, 1, "");
                                m_ItemGetPopup.Open();
                                yield return CoWait(3);
                                m_ItemGetPopup.Close();
                                yield return new WaitWhile(() => !m_ItemGetPopup.IsDisappeared);
                                break;
                            // Gear has no acquisition staging; only its bonus icon is shown.
                            case ItemCategory.GEAR:
                                break;
                            default:
                                Debug.LogError(string.Format("unsupport category {0}", category));
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// メイン演出
        /// </summary>
        /// <param name="gachaData">UIの表示に必要なデータ</param>
        private void MainGacha(GachaScene.GachaResultData gachaData)
        {
            // Finds the images by child name under the animator, so renaming "get_item",
            // "get_item_effect" or "main/kaburi_item" in the prefab makes Find return null and
            // GetComponent throw.
            string baseID = gachaData.baseID;
            Image getItemImage = m_gachaGetAnimator.transform.Find("get_item").GetComponent<Image>();
            Image getItemImageEffect = m_gachaGetAnimator.transform.Find("get_item_effect").GetComponent<Image>();
            // Uses no sprite if the sprite for this ID is not in the dictionary when this runs.
            getItemImage.sprite = GetLoadedSprite(baseID);
            getItemImageEffect.sprite = GetLoadedSprite(baseID);

            // For duplicates, the kaburi image shows the exchanged item, while the main image
            // still shows the drawn item from baseID.
            if (gachaData.isExchanged)
            {
                string afterBaseID = gachaData.exchagedBaseID;
                Image kaburiItemImageEffect = m_gachaKaburiAnimator.transform.Find("main/kaburi_item").GetComponent<Image>();
                kaburiItemImageEffect.sprite = GetLoadedSprite(afterBaseID);
            }

            // Hides the "new" marker for every result, then starts the reveal and clears any bonus
            // display left from the previous result.
            m_gachaGetAnimator.transform.Find("new").gameObject.SetActive(false);
            m_gachaGetAnimator.SetTrigger("in");
            m_gachaOmakeAnimator.SetBool("on", false);
        }

        /// <summary>
        /// おまけ演出
        /// </summary>
        /// <param name="omakeBaseID">おまけアイテムのID</param>
        private void OmakeGacha(string omakeBaseID)
        {
            ItemCategory omakeIdCategory = BaseID.GetCategory(omakeBaseID);
            string omakeId = BaseID.GetItemId(omakeBaseID);
            int omakeItemIDNo = BaseID.GetItemIdNo(omakeBaseID);

            // Fragments and skills use their loaded icon sprite. Ability and gear use the fixed
            // serialized sprites, which is why LoadGachaItemSprites never loads sprites for them.
            if (omakeIdCategory == ItemCategory.CHARACTOR_KAKERA|| omakeIdCategory == ItemCategory.SKILL)
            {
                StandbyOmake(GetLoadedSprite(omakeBaseID), omakeIdCategory, omakeItemIDNo);
                return;
            }

            Sprite omakeSprite = null;
            if (omakeIdCategory == ItemCategory.ABILITY)
            {
                omakeSprite = m_SprOmakeIconAbility;
            }
            else if (omakeIdCategory == ItemCategory.GEAR)
            {
                omakeSprite = m_SprOmakeIconGear;
            }
            else
            {
                // ここにはスキルは来ない、演出画像は一つしか無いから
                Debug.LogError("対応していない " + omakeBaseID);
            }

            StandbyOmake(omakeSprite, omakeIdCategory, omakeItemIDNo);
        }

        /// <summary>
        /// Returns the loaded sprite for the ID, or null if it has not been loaded yet.
        /// </summary>
        private Sprite GetLoadedSprite(string baseID)
        {
            Sprite sprite;
            // TryGetValue leaves sprite null when the key is missing, so a still-loading or failed
            // sprite shows as an empty image instead of throwing.
            m_gachaItemDic.TryGetValue(baseID, out sprite);
            return sprite;
        }

        // おまけアビリティ名の表示幅
        private float abilityIconNameWidth = 0;

        /// <summary>
        /// Sets up the bonus display, turns on the "on" bool and plays the bonus sounds.
        /// SFX_SYS_GACYA5 is the sound that skipping stops in CoMainResult and CoWait.
        /// </summary>
        private void StandbyOmake(Sprite omakeSprite, ItemCategory omakeIdCategory, int omakeItemIDNo)
        {
            Image omakeItemImage = m_gachaOmakeAnimator.transform.Find("omake_item").GetComponent<Image>();
            Image omakeItemImageEffect = m_gachaOmakeAnimator.transform.Find("omake_item_effect2").GetComponent<Image>();
            Transform abilityContainer = m_gachaOmakeAnimator.transform.Find("omake_item/icon_omake_ability");
            Transform abilityEffectContainer = m_gachaOmakeAnimator.transform.Find("omake_item_effect2/icon_omake_ability");

            bool isAbility = omakeIdCategory == ItemCategory.ABILITY;

            // Non-ability bonuses show the sprite in both the main and effect images and hide the
            // ability name containers, which could still be active from an earlier ability bonus.
            if (!isAbility)
            {       // アビリティ以外はここで設定を終了
                omakeItemImage.enabled = true;
                omakeItemImageEffect.enabled = true;
                omakeItemImage.sprite = omakeSprite;
                omakeItemImageEffect.sprite = omakeSprite;
                abilityContainer.gameObject.SetActive(false);
                abilityEffectContainer.gameObject.SetActive(false);

                m_gachaOmakeAnimator.SetBool("on", true);

                UJKAudio.PlaySfx("SFX_SYS_GACYA2");
                UJKAudio.PlaySfx("SFX_SYS_GACYA5");
                return;
            }

            // Ability bonuses hide both images and show the name containers instead. The ability
            // name comes from master data by ID number, and the text objects are hidden when no
            // entry matches.
            omakeItemImage.enabled = false;
            omakeItemImageEffect.enabled = false;

            abilityContainer.gameObject.SetActive(true);
            abilityEffectContainer.gameObject.SetActive(true);

            var abilityParam = MasterDataManager.GetInstance().AbilityData.param.Find(_item => _item.abilityID == omakeItemIDNo);
            TMPro.TextMeshProUGUI nameTextUI = abilityContainer.Find("text").GetComponent<TMPro.TextMeshProUGUI>();
            nameTextUI.gameObject.SetActive(abilityParam != null);
            if (abilityParam != null)
            {
                // The name text is set with the width recorded in Start, or the width
                // StartGorenResult last stored.
                TextMeshProUtility.SetTextAdjust(nameTextUI, abilityParam.name, abilityIconNameWidth);
            }

            TMPro.TextMeshProUGUI EffectTextUI = abilityEffectContainer.Find("text").GetComponent<TMPro.TextMeshProUGUI>();
            EffectTextUI.gameObject.SetActive(abilityParam != null);
            if (abilityParam != null)
            {
                TextMeshProUtility.SetTextAdjust(EffectTextUI, abilityParam.name, abilityIconNameWidth);
            }

            m_gachaOmakeAnimator.SetBool("on", true);

            UJKAudio.PlaySfx("SFX_SYS_GACYA2");
            UJKAudio.PlaySfx("SFX_SYS_GACYA5");
        }


        /// <summary>
        /// メインガチャ結果演出が終了しているか
        /// </summary>
        /// <returns>メインガチャ結果演出が終了しているならtrue、終了していないならfalse</returns>
        public bool IsMainResultEnd()
        {
            // Becomes true only after CoMainResult's final one-second wait. It is also true before
            // any result has started.
            return m_resultMainCoroutine == null;
        }

        /// <summary>
        /// 連回ガチャ演出を開始
        /// </summary>
        /// <param name="gachaDataList">UIの表示に必要なガチャデータのリスト</param>
        public void StartGorenResult(List<GachaScene.GachaResultData> gachaDataList)
        {
            // The summary has five slots, get_item_1 to get_item_5 ({0:D} on i + 1). Extra results
            // are ignored, and fewer results leave the later slots as they were.
            int resultDataNum = Math.Min(gachaDataList.Count, 5);
            for (int i = 0; i < resultDataNum; ++i)
            {
                string getItemName = string.Format("get_item_{0:D}", i + 1);
                Transform getItemObj = m_gacha5RenResultAnimator.transform.Find(getItemName);
                // Each slot is wrapped in its own try block, so a failure such as a missing child
                // or a sprite not yet in m_gachaItemDic (the indexer throws KeyNotFoundException)
                // logs a warning and leaves that slot partly set, while the other slots continue.
                try
                {
                    // Unlike MainGacha, the summary shows the exchanged item for duplicates. It
                    // also does not wait for LoadGachaItemSprites, so sprites must already be in
                    // the dictionary.
                    string baseID = gachaDataList[i].isExchanged ? gachaDataList[i].exchagedBaseID : gachaDataList[i].baseID;
                    Image getItemImage = getItemObj.Find("get_item").GetComponent<Image>();
                    getItemImage.sprite = m_gachaItemDic[baseID];
                    Image omakeItemImage = getItemObj.Find("omake").GetComponent<Image>();
                    Transform omakeAbilityObj = getItemObj.Find("omake/icon_omake_ability");

                    if (gachaDataList[i].isOmakeGet)
                    {
                        string omakeBaseID = gachaDataList[i].omakeBaseID;
                        ItemCategory category = BaseID.GetCategory(omakeBaseID);
                        // Ability bonuses show their name text. The omake image's sprite is left
                        // as it is, and the text width is re-read from this slot's layout.
                        if (category == ItemCategory.ABILITY)
                        {
                            omakeAbilityObj.gameObject.SetActive(true);
                            var abilitydParam = MasterDataManager.GetInstance().AbilityData.GetAbilityData(BaseID.GetItemIdNo(omakeBaseID));
                            TMPro.TextMeshProUGUI nameTextUI = omakeAbilityObj.Find("text").GetComponent<TMPro.TextMeshProUGUI>();

                            nameTextUI.gameObject.SetActive(abilitydParam != null);
                            if (abilitydParam != null)
                            {
                                // This overwrites the shared field that StandbyOmake also uses, so
                                // later main results use this slot's width.
                                abilityIconNameWidth = nameTextUI.rectTransform.rect.width;
                                TextMeshProUtility.SetTextAdjust(nameTextUI, abilitydParam.name, abilityIconNameWidth);
                            }
                        }
                        else
                        {
                            switch (category)
                            {

                                case ItemCategory.CHARACTOR_KAKERA:
                                case ItemCategory.SKILL:
                                    omakeItemImage.sprite = m_gachaItemDic[omakeBaseID];
                                    break;
                                case ItemCategory.GEAR:
                                    omakeItemImage.sprite = m_SprOmakeIconGear;
                                    break;
                                default:
                                    Debug.LogError("対応していないカテゴリ " + omakeBaseID);
                                    break;
                            }
                            omakeAbilityObj.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Hides the whole bonus object, including its ability child, for results
                        // without a bonus.
                        omakeItemImage.gameObject.SetActive(false);
                    }

                    getItemObj.Find("new").gameObject.SetActive(false);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }

            // The trigger fires after all slots are filled, including when some slots failed.
            m_gacha5RenResultAnimator.SetTrigger("in");
            UJKAudio.PlaySfx("SFX_SYS_GACYA7");
        }

        /// <summary>
        /// 指定した時間待機する 入力があればスキップする
        /// </summary>
        /// <param name="waitTime">待機する時間</param>
        /// <param name="skipInterval">スキップまでの待機時間 (0以上で有効)</param>
        /// <param name="callback">スキップされたかの可否</param>
        private IEnumerator CoWait(float waitTime, float skipInterval, Action<bool> callback)
        {
            // The timestamp is taken before the skipInterval delay, so the delay counts toward
            // waitTime. With 6 and 0.5, skip input is accepted only for the last 5.5 s.
            float timestamp = Time.time;

            // 演出スキップフラグ
            bool bSkip = false;
            // Only waits longer than 3 seconds offer the next button. A wait of exactly 3 can be
            // skipped only with the decide key.
            bool canSkip = waitTime > 3;

            // A button click only sets the captured bSkip flag, disables the button and stops the
            // draw sounds. The wait loop sees the flag on its next check and ends.
            UnityAction onNext = () =>
            {
                m_BtnNext.interactable = false;
                m_BtnNext.transform.parent.GetComponent<Animator>().SetBool("play", false);
                bSkip = true;
                UJKAudio.StopLabel("SFX_SYS_GACYA1");
                UJKAudio.StopLabel("SFX_SYS_GACYA5");
            };

            // Zero or negative values, such as the -1 used for the duplicate wait, skip the delay,
            // so input is accepted from the first frame.
            if (0 < skipInterval)
            {
                // スキップ受付までの待機
                yield return new WaitForSeconds(skipInterval);
            }

            if (canSkip)
            {
                // The listener is added only when canSkip is true, and it is removed under the
                // same condition below, so each call removes just its own delegate.
                m_BtnNext.transform.parent.GetComponent<Animator>().SetBool("play", true);
                m_BtnNext.interactable = true;
                m_BtnNext.onClick.AddListener(onNext);
            }

            while (Time.time - timestamp < waitTime)
            {
                // Checked before the yield, so a click or decide input already present in the
                // first checked frame ends the wait at once. The skip sound plays for a click or a
                // key alike.
                if (bSkip || UJKIO.IsDecideTrigger())
                {
                    bSkip = true;
                    // 入力があったらキャンセル
                    UJKAudio.PlaySfx(SKIP_SE_LABEL);
                    UJKAudio.StopLabel("SFX_SYS_GACYA1");
                    UJKAudio.StopLabel("SFX_SYS_GACYA5");
                    break;
                }

                yield return null;
            }

            // The callback runs on both outcomes, with true only when a skip ended the wait early.
            if (null != callback)
            {
                callback(bSkip);
            }

            // Cleanup runs whether the loop ended by timeout or by skip. It does not run if the
            // coroutine is stopped from outside, which would leave the listener attached.
            if (canSkip)
            {
                m_BtnNext.onClick.RemoveListener(onNext);
                m_BtnNext.transform.parent.GetComponent<Animator>().SetBool("play", false);
            }
        }

        /// <summary>
        /// Public so a caller can start loading before StartMainResult. It loads one sprite at a
        /// time, yielding on each handle, and sets FINISH only after the whole list is processed.
        /// </summary>
        public IEnumerator LoadGachaItemSprites(List<GachaScene.GachaResultData> gachaDataList)
        {
            // A second call after loading has started ends at once, even if it is given a
            // different list.
            if (m_GachaItemDicState != ItemDicState.NONE)
            {
                yield break;
            }

            m_GachaItemDicState = ItemDicState.ROADING;

            foreach (var gachaData in gachaDataList)
            {
                string baseID = gachaData.baseID;
                string omakeBaseID = gachaData.omakeBaseID;

                // Uses the same filter as CoMainResult, so sprites load only for results that will
                // be shown.
                if (BaseID.IsItemIdentifier(baseID) && omakeBaseID != null && BaseID.IsItemIdentifier(omakeBaseID))
                {
                    // スプライト
                    ContentsAssetLoadOperator<Sprite> aop = null;

                    // ContainsKey prevents a second load and a duplicate-key exception from
                    // Dictionary.Add when several results share an ID.
                    if (!m_gachaItemDic.ContainsKey(baseID))
                    {
                        // メインガチャ
                        string pathCategory;
                        string path;

                        ItemCategory category = BaseID.GetCategory(baseID);
                        string itemID = BaseID.GetItemId(baseID);
                        GetItemTexturePath(out pathCategory, out path, category, itemID);

                        aop = ContentsAssetLoader.LoadUIAsset<Sprite>(pathCategory, path);

                        // A null handle adds nothing to the dictionary, so GetLoadedSprite later
                        // returns null for that ID.
                        if (aop != null)
                        {
                            m_Assets.Add(aop);
                            yield return aop;
                            // The handle stays in m_Assets after its resource is stored, so the
                            // sprite keeps its loaded asset until OnDestroy releases it.
                            m_gachaItemDic.Add(baseID, aop.resource);
                        }
                    }
                    // Duplicate results also need the exchanged item's sprite for the kaburi image
                    // in MainGacha and the summary slot.
                    if (gachaData.isExchanged)
                    {
                        // かぶり
                        string pathCategory;
                        string path;

                        string baseIDBefore = gachaData.exchagedBaseID;

                        if (!m_gachaItemDic.ContainsKey(baseIDBefore))
                        {
                            ItemCategory category = BaseID.GetCategory(baseIDBefore);
                            string itemID = BaseID.GetItemId(baseIDBefore);
                            GetItemTexturePath(out pathCategory, out path, category, itemID);

                            aop = ContentsAssetLoader.LoadUIAsset<Sprite>(pathCategory, path);

                            if (aop != null)
                            {
                                m_Assets.Add(aop);
                                yield return aop;
                                m_gachaItemDic.Add(baseIDBefore, aop.resource);
                            }
                        }
                    }
                    if (gachaData.isOmakeGet)
                    {
                        // おまけ
                        string pathCategory;
                        string path;

                        {
                            if (!m_gachaItemDic.ContainsKey(omakeBaseID))
                            {
                                ItemCategory omakeIdCategory = BaseID.GetCategory(omakeBaseID);
                                string omakeId = BaseID.GetItemId(omakeBaseID);
                                int omakeItemIDNo = BaseID.GetItemIdNo(omakeBaseID);

                                // continue moves on to the next result entry. The bonus is the
                                // last step of the loop body, so only this bonus sprite load is
                                // skipped.
                                switch (omakeIdCategory)
                                {
                                    // アビリティと装備は固定の演出画像を使う
                                    case ItemCategory.ABILITY:
                                        continue;
                                    case ItemCategory.GEAR:
                                        continue;
                                    default:
                                        break;
                                }

                                // Fragments and skills reach this point. Any other category still
                                // goes through GetItemTexturePath, which logs an error and returns
                                // empty paths.
                                GetItemTexturePath(out pathCategory, out path, omakeIdCategory, omakeId);
                                aop = ContentsAssetLoader.LoadUIAsset<Sprite>(pathCategory, path);
                                if (aop != null)
                                {
                                    m_Assets.Add(aop);
                                    yield return aop;
                                    m_gachaItemDic.Add(omakeBaseID, aop.resource);
                                }
                            }

                        }
                    }
                }
            }

            // This is set only after every entry is processed, so CoMainResult's wait ends early
            // only if all loads finish within the limit.
            m_GachaItemDicState = ItemDicState.FINISH;
        }

        void OnDestroy()
        {
            // Releases every handle loaded during this instance's lifetime, then clears the list
            // so no handle is released twice.
            foreach (var asset in m_Assets)
            {
                asset.Release();
            }
            m_Assets.Clear();

            // itemPool is null if CoMainResult never ran, which is why it is checked before
            // Dispose.
            if (itemPool != null)
            {
                itemPool.Dispose();
            }
        }
    }   // class GachaResult
}
