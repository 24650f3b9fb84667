/*
 * Mirrors one chat customize item's state onto a chat button, a selection animator and two marks
 * (new and in use). OnEnable subscribes three handlers to the data object's events and OnDisable
 * removes them, so the display only follows the data while enabled. The initialize event refreshes
 * everything in one pass by reusing the select and active handlers, while the select and active
 * events each update only their own part.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;
using System;
using System.Linq;

  namespace ChaseGame.Customize
  {
    public class ChatCustomizeDisplay : MonoBehaviour
    {
        [SerializeField]
        ChatCustomizeData m_data = null;

        [SerializeField]
        ChatButton m_chatButton;

        [SerializeField]
        Animator m_animator;

        [SerializeField]
        Image m_newMark = null;

        [SerializeField]
        Image m_useMark = null;
        void Awake()
        {
        }

        private void OnEnable()
        {
            m_data.InitializeData += UpdateItemData;
            m_data.UpdateItemSelect += UpdateItemSelect;
            m_data.UpdateItemActive += UpdateItemActive;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= UpdateItemData;
            m_data.UpdateItemSelect -= UpdateItemSelect;
            m_data.UpdateItemActive -= UpdateItemActive;
        }

        private void UpdateItemData(ChatCustomizeData data)
        {
            UpdateItemSelect(data.Selected);

            // A teacher-role item passes its ID as the first ID argument with -1 as the second,
            // and any other role swaps them, so only one of the two IDs is ever set.
            if (data.ItemRole.ConvertGameRole() == GameConstants.Role.Teacher)
            {
                m_chatButton.Init(data.ItemID, -1, data.Index, null, true, false);
            }
            else
            {
                m_chatButton.Init(-1, data.ItemID, data.Index, null, true, false);
            }

            m_chatButton.SetIcon(DisplayRoleUtil.ConvertGameRole(data.ItemRole), true);

            UpdateItemActive(data.IsActive);

            // The new mark is hidden once the item is equipped; an item that is both equipped and
            // new shows only the use mark.
            m_newMark.enabled = !data.Equipped && data.IsNew;
            
            m_useMark.enabled = data.Equipped;
        }

        private void UpdateItemSelect(bool isSelect)
        {
            // The if/else below sits inside this null check, so with no animator the selection has
            // no visual change.
            if (m_animator != null)
            if (isSelect)
            {
                    // The opposite trigger is reset first so that a trigger still pending from a
                    // quick toggle cannot fire after the newer one.
                    m_animator.ResetTrigger("no");
                    m_animator.SetTrigger("sel");
            }
            else
            {
                    m_animator.ResetTrigger("sel");
                    m_animator.SetTrigger("no");
                }
        }

        private void UpdateItemActive(bool isEnable)
        {
            m_chatButton.SetActive(isEnable);
        }
    }
  }
