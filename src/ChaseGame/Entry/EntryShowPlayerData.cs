/*
 * Entry screen that shows the player's name, shogo, gear and standard-ball counts, character icon
 * and matching rank, and lets the player switch three name-hiding settings. Start fills the
 * display, loads the rank icon and wires the toggles, then hands over to the base Start. CoMain
 * waits for a decide input, the result-next trigger or a timeout. CoOut plays the out animations
 * and then releases the loaded assets. The toggles write straight to
 * XrpcDataManager.Instance.UserCustomize, and m_Assets carries the loaded icon handles from Start
 * to CoOut.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using MasterTable;
using AutoADXProtocol;

using ChaseGame.Entry;
using ChaseGame.DisplayFilter;
using ChaseGame.System;
using ChaseGame.UserData;

namespace ChaseGame.Entry
{
    public class EntryShowPlayerData : AEntryPartsBase
    {
        [SerializeField]
        TextMeshProUGUI m_PlayerNameText;
        [SerializeField]
        TextMeshProUGUI m_ShogoText;
        [SerializeField]
        Image m_Rank;
        [SerializeField]
        Image m_SelectCharacter;
        [SerializeField]
        TextMeshProUGUI m_BallNum;
        [SerializeField]
        TextMeshProUGUI m_GearNum;
        [SerializeField]
        Animator m_NextButtonAnimator;
        [SerializeField]
        Animator m_TitleText;
        [SerializeField]
        ResultNextTrigger m_ResultNextTrigger;
        [SerializeField]
        Button m_NameSetButton;
        [SerializeField]
        Animator m_CheckBoxAnimator;
        /// <summary>
        /// Tracks whether the name-setting check box is shown. It starts closed and is flipped only
        /// by PushNameSet.
        /// </summary>
        bool m_IsOpenCheckBox = false;

        [SerializeField]
        Toggle m_DisplayRankingName;
        [SerializeField]
        Animator m_DisplayRankingNameAnim;

        [SerializeField]
        Toggle m_DisplayOthersName;
        [SerializeField]
        Animator m_DisplayOthersNameAnim;

        [SerializeField]
        Toggle m_DisplayName;
        [SerializeField]
        Animator m_DisplayNameAnim;

        /// <summary>
        /// Asset handles loaded in Start, kept so that CoOut can release them and clear the list.
        /// </summary>
        List<IAssetRelease> m_Assets = new List<IAssetRelease>();

        protected override IEnumerator Start()
        {
            var customize = XrpcDataManager.Instance.UserCustomize;
            // Blanks the texts and hides both images first, so nothing from an earlier state shows
            // while the coroutine waits for sprites.
            m_PlayerNameText.text = null;
            m_ShogoText.text = null;
            m_SelectCharacter.enabled = false;
            m_Rank.enabled = false;

            var spriteManager = CharaSpriteDataManager.Instance;
            m_PlayerNameText.text = customize.Name;
            // The shogo shown belongs to the currently selected character, looked up by ID in the
            // master Shogo table.
            var param = MasterDataManager.GetInstance().Shogo.GetShogoData(XrpcDataManager.Instance.CharaCustomize.GetShogoID(customize.SelectCharacterID));
            m_ShogoText.text = param.name;
            // The gear count comes from GetGear(ITEM_BALL), while the ball count comes from the
            // standard consumable ball's item identifier. Both numbers are converted with
            // ConvertFullWidthChar before display.
            m_GearNum.text = XrpcDataManager.Instance.PossessionData.GetGear(GameConstants.Gear.ITEM_BALL).ToString().ConvertFullWidthChar();
            var identifier = ConsumeItemSupport.ToIdentifier(GameConstants.ConsumeItemID.CONSUME_BALL_STANDARD);
            m_BallNum.text = XrpcDataManager.Instance.PossessionData.GetItemNum(identifier).ToString().ConvertFullWidthChar();
            // The character icon can only be fetched once the sprite manager has finished loading,
            // so the image stays hidden until then.
            yield return new WaitUntil(() => spriteManager.IsLoadComplete);
            m_SelectCharacter.sprite = spriteManager.GetCharacterIconSprite(customize.SelectCharacterID, CharaDispState.Normal);
            m_SelectCharacter.enabled = true;
            // The whole rank block is skipped when the game config hides matching rank, which
            // leaves m_Rank disabled.
            if (!SystemDataManager.Instance.GameConfig.hideMatchingRank)
            {
                int RankSpriteType = (int)XrpcDataManager.Instance.UserPlay.MatchingRank;
                // The stored MatchingRank is used unless a league with a non-zero season_id is set
                // in SystemDataManager.
                if (SystemDataManager.Instance.League != null && SystemDataManager.Instance.League.season_id != 0)
                {
                    if (SystemDataManager.Instance.League.season_id == XrpcDataManager.Instance.LeagueData.SeasonId)
                    {
                        // The league season matches the user's league data, so the rank is
                        // recomputed from the season border.
                        RankSpriteType = (int)XrpcDataManager.Instance.UserPlay.UpdateSRank(SystemDataManager.Instance.RankUpData.season_border);
                    }
                    else
                    {
                        // The user's league data is from another season, so the fixed RANK_0012
                        // icon is shown instead.
                        RankSpriteType = (int)GameConstants.MatchingRank.RANK_0012;
                    }
                }
                // The handle is added to m_Assets before yielding, so it is still released in
                // CoOut if the load yields no sprite.
                var opBeforeRankSprite = ContentsAssetLoader.LoadMatchingRankIcon(RankSpriteType);
                m_Assets.Add(opBeforeRankSprite);
                yield return opBeforeRankSprite;
                // A failed load leaves the rank image hidden rather than showing an empty sprite.
                if (opBeforeRankSprite.resource != null)
                {
                    m_Rank.sprite = opBeforeRankSprite.resource;
                    m_Rank.enabled = true;
                }
            }
            m_NextButtonAnimator.SetBool("play", true);

            // The listener is added on every run of Start and is never removed here.
            m_NameSetButton.onClick.AddListener(() =>
            {
                PushNameSet();
            });

            //Toggle初期化
            if (customize.GetHideNameRanking())
            {
                // SetIsOnWithoutNotify keeps the handlers (which save the setting and play a
                // sound) from firing during setup. The listeners are only registered further down,
                // after all three toggles are set.
                m_DisplayRankingName.SetIsOnWithoutNotify(true);
                m_DisplayRankingNameAnim.SetTrigger("Selected");
            }
            else
            {
                m_DisplayRankingName.SetIsOnWithoutNotify(false);
                m_DisplayRankingNameAnim.SetTrigger("Normal");
            }

            if (XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember())
            {
                m_DisplayOthersName.SetIsOnWithoutNotify(true);
                m_DisplayOthersNameAnim.SetTrigger("Selected");
            }
            else
            {
                m_DisplayOthersName.SetIsOnWithoutNotify(false);
                m_DisplayOthersNameAnim.SetTrigger("Normal");
            }


            if (XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMyself())
            {
                m_DisplayName.SetIsOnWithoutNotify(true);
                m_DisplayNameAnim.SetTrigger("Selected");
            }
            else
            {
                m_DisplayName.SetIsOnWithoutNotify(false);
                m_DisplayNameAnim.SetTrigger("Normal");
            }

            //Toggleに入力値が変わった際の処理を登録
            m_DisplayRankingName.onValueChanged.AddListener(DisplayRankingName);
            m_DisplayOthersName.onValueChanged.AddListener(DisplayothersName);
            m_DisplayName.onValueChanged.AddListener(DisplayName);

            // The base Start runs last, after every field and listener above is ready.
            yield return base.Start();
        }

        protected override IEnumerator CoMain()
        {
            // Turns the screen output on for the whole wait. CoOut turns it off again.
            UJKIO.SetBoolean(BooleanOutputType.Screen, true);
            // Polls every frame and ends on whichever comes first: timer end, decide input or the
            // result screen's next trigger.
            while (EntrySceneData.TimerSystem.IsFinish == false && UJKIO.IsDecideTrigger() == false && m_ResultNextTrigger.IsTriggerNext == false)
            {
                yield return null;
            }
            // Plays after the loop on every exit path, including a timeout.
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        protected override IEnumerator CoOut()
        {
            // Hides the title and stops the next-button animation before the shared out animations
            // start.
            m_TitleText.SetTrigger("out");
            m_NextButtonAnimator.SetBool("play", false);
            UJKIO.SetBoolean(BooleanOutputType.Screen, false);
            if (m_allInOutAnimatior != null)
            {
                for (int i = 0; i < m_allInOutAnimatior.Length; i++)
                {
                    m_allInOutAnimatior[i].SetTrigger("out");
                }
                // The fixed 0.5 s gives the animators time to enter their out state before
                // normalizedTime is read.
                yield return new WaitForSeconds(0.5f);
                for (int i = 0; i < m_allInOutAnimatior.Length; i++)
                {
                    // Waits for each animator in turn until its base layer reaches
                    // FADE_ANIMATION_TIME, so the total wait follows the slowest one.
                    int layerIndex = m_allInOutAnimatior[i].GetLayerIndex(ANIMATOR_BASE_LAYER);
                    var info = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                    while (info.normalizedTime < FADE_ANIMATION_TIME)
                    {
                        yield return null;
                        info = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(layerIndex);
                    }
                }
                // Assets are released only after the out animations finish, and only inside this
                // branch, so that the sprites stay visible while fading.
                foreach (IAssetRelease asset in m_Assets)
                {
                    asset.Release();
                }
                m_Assets.Clear();
            }
            yield break;
        }

        private void DisplayRankingName(bool state)
        {
            // The new value is saved to the user's customize data at once. Then on plays the
            // Selected animation and INPUT2 sound, and off plays Normal and CANCEL2. The other two
            // toggle handlers follow the same pattern for their own settings.
            XrpcDataManager.Instance.UserCustomize.SetHideNameRanking(state);
            if (state)
            {
                m_DisplayRankingNameAnim.SetTrigger("Selected");
                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            }
            else
            {
                m_DisplayRankingNameAnim.SetTrigger("Normal");
                UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
            }
        }

        private void DisplayothersName(bool state)
        {
            // Saves the hide-name setting for other battle members.
            XrpcDataManager.Instance.UserCustomize.SetHideNameBattleMember(state);
            if (state)
            {
                m_DisplayOthersNameAnim.SetTrigger("Selected");
                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            }
            else
            {
                m_DisplayOthersNameAnim.SetTrigger("Normal");
                UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
            }
        }

        private void DisplayName(bool state)
        {
            // Saves the hide-name setting for the player's own name in battle.
            XrpcDataManager.Instance.UserCustomize.SetHideNameBattleMyself(state);
            if (state)
            {
                m_DisplayNameAnim.SetTrigger("Selected");
                UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            }
            else
            {
                m_DisplayNameAnim.SetTrigger("Normal");
                UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
            }
        }

        /// <summary>
        /// Each press toggles the check box between open and closed, with a different window sound
        /// for each direction.
        /// </summary>
        private void PushNameSet()
        {
            if (m_IsOpenCheckBox)
            {
                // The opposite trigger is reset first, so a trigger still pending from a quick
                // earlier press cannot fire after this one.
                m_CheckBoxAnimator.ResetTrigger("in");
                m_CheckBoxAnimator.SetTrigger("out");
                m_IsOpenCheckBox = false;
                UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
            }
            else {
                m_CheckBoxAnimator.ResetTrigger("out");
                m_CheckBoxAnimator.SetTrigger("in");
                m_IsOpenCheckBox = true;
                UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
            }
        }
    }
}
