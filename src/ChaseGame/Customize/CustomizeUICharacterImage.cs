/*
 * Shows the 2D picture for the current character and role on the customize screen. It listens on
 * the shared UiUpdateEvent. Initialisation always loads, a character or role change loads only
 * when either differs, and a saved customize change loads only when the character's special effect
 * differs. Each load releases the previous asset operation and loads a Hito or Oni dataset. The
 * dataset is applied at once when no picture is shown yet; otherwise the animator is triggered and
 * the dataset is left for UpdateDataSet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.UserData;


namespace ChaseGame.Customize
{
    public class CustomizeUICharacterImage : CustomizeUIBase
    {
        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private CharacterImage m_characterImage;

        /// <summary>
        /// The load operation currently held; it is released before each new load and on destroy,
        /// so at most one is owned at a time.
        /// </summary>
        private ContentsAssetLoadOperator<CharacterImageDataset> m_DataSetAop;

        /// <summary>
        /// Last known effect (kind, string) for this character and role, which OnChangeCustomize
        /// compares against.
        /// </summary>
        private (SpecialEffect, string) m_effect = (SpecialEffect.None, "") ;
        private CharacterImageDataset m_currentDataSet;

        private int m_charaID;
        private CustomizeConstants.DisplayRole m_role;

        /// <summary>
        /// Read by CustomizeMainUIManager.CheckCompleteInit before it raises InitComplete.
        /// </summary>
        public bool LoadComplete { get; private set; }

        private void Awake()
        {
            LoadComplete = false;
        }

        void OnDestroy()
        {
            if (m_DataSetAop != null)
            {
                m_DataSetAop.Release();
                m_DataSetAop = null;
            }
        }

        public override void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;

            m_uiUpdateEvent.Initialize += OnInitialize;
            m_uiUpdateEvent.ChangeCharacter += OnChangeCharacter;
            m_uiUpdateEvent.DataStoredLocal += OnChangeCustomize;
        }

        protected override void OnDisable()
        {
            m_uiUpdateEvent.Initialize -= OnInitialize;
            m_uiUpdateEvent.ChangeCharacter -= OnChangeCharacter;
            m_uiUpdateEvent.DataStoredLocal -= OnChangeCustomize;

            // Cleared after unsubscribing, so SetEvent must run again before events reach this
            // panel.
            m_uiUpdateEvent = null;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void OnInitialize(
            int playerID,
            int charaID,
            CustomizeConstants.DisplayRole role,
            CharaCustomizeData charaData,
            UserCustomizeData UserCustomize,
            UserPossessionData possessionData
        )
        {
            m_role = role;
            m_charaID = charaID;
            // The effect is recorded before loading, so a later DataStoredLocal carrying the same
            // effect does not reload.
            m_effect = charaData.GetCharaEffect(charaID, role.ConvertGameRole());

            StartCoroutine(CoChangeCharacter(charaID, role));
        }

        private void OnChangeCharacter(int characterID, CustomizeConstants.DisplayRole role, CharaCustomizeData customize)
        {
            if (m_charaID != characterID || m_role != role)
            {
                m_charaID = characterID;
                m_role = role;
                m_effect = customize.GetCharaEffect(m_charaID, m_role.ConvertGameRole());

                StartCoroutine(CoChangeCharacter(characterID, role));
            }
        }
        
        private void OnChangeCustomize(CharaCustomizeData customize, UserPossessionData possession, CustomizeConstants.SettingMode mode)
        {
            var effect = customize.GetCharaEffect(m_charaID, m_role.ConvertGameRole());

            // Example: the effect changes from (None, "") to another kind, so the same character
            // and role are reloaded; m_effect is updated whether or not a reload starts.
            if (effect.Item2 != m_effect.Item2 ||
                effect.Item1 != m_effect.Item1)
            {
                StartCoroutine(CoChangeCharacter(m_charaID, m_role));
            }

            m_effect = effect;
        }
        private IEnumerator CoChangeCharacter(int characterID, CustomizeConstants.DisplayRole role)
        {
            if (m_DataSetAop != null)
            {
                m_DataSetAop.Release();
                m_DataSetAop = null;
            }

            if (role == CustomizeConstants.DisplayRole.Hito)
            {
                m_DataSetAop = ContentsAssetLoader.LoadCharaImageDataset(characterID, ContentsAssetLoader.CharaSpriteVariation.Hito);

            }
            else
            {
                m_DataSetAop = ContentsAssetLoader.LoadCharaImageDataset(characterID, ContentsAssetLoader.CharaSpriteVariation.Oni);

            }

            var aop = m_DataSetAop;
            yield return aop;

            // If another CoChangeCharacter started while this one waited, m_DataSetAop now holds
            // the newer operation, and this stale one exits without touching the picture.
            if (aop != m_DataSetAop)
            {
                yield break;
            }

            m_currentDataSet = aop.resource;

            // LoadComplete becomes true only on the empty-picture path; the "change" branch leaves
            // it as it was.
            if (!m_characterImage.IsEmpty)
            {
                m_animator.SetTrigger("change");
            }
            else
            {
                m_characterImage.SetDataset(m_currentDataSet);
                LoadComplete = true;
            }

        }
        /// <summary>
        /// Applies the latest loaded dataset. When a picture was already shown, CoChangeCharacter
        /// never calls SetDataset itself, so the new picture appears only through this method.
        /// </summary>
        public void UpdateDataSet()
        {
            m_characterImage.SetDataset(m_currentDataSet);
        }
    }
}
