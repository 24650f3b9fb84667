/*
 * Drives the chat-bubble customization panel for one character and display role. On each data
 * update it lists the owned chats for that character and role, sorted by category, one page at a
 * time in the item buttons, and shows what each slot holds in the slot buttons. Tapping a slot
 * button picks the slot being edited. Tapping an item button equips that chat into the picked
 * slot, or swaps slots if the chat is already equipped elsewhere. A short cooldown ignores further
 * taps for a moment after each change. New chats shown while the panel is active are collected,
 * and their new flags are released when the object is destroyed.
 */
using ChaseGame.UserData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.Customize
{
	/// <summary>
	/// カスタマイズ吹き出し一覧
	/// </summary>
	public class CustomizeSubUIChat : CustomizeUIFieldBase
	{
		/// <summary>
		/// 吹き出し ScriptableObj
		/// </summary>
		[SerializeField] AccessaryScriptableObjs accessoryScriptableObjs;
		/// <summary>
		/// 吹き出し 選択ボタン
		/// </summary>
		[SerializeField] ChatCustomizeData[] itemDataList;
		/// <summary>
		/// 吹き出し 種類ボタン
		/// </summary>
		[SerializeField] ChatCustomizeData[] customizeDataList;
		/// <summary>
		/// 吹き出し 説明欄アニメーター
		/// </summary>
		[SerializeField] Animator chatInfoAnimator = null;
		/// <summary>
		/// 新着の吹き出し
		/// </summary>
		private IEnumerable<ChatDataParam> requireNewItem;
		/// <summary>
		/// すでに表示された吹き出し一覧
		/// </summary>
		private List<ChatDataParam> alreadyViewedItemList = new List<ChatDataParam>();
		/// <summary>
		/// 表示した吹き出し一覧
		/// </summary>
		private List<ChatDataParam> viewItemList = new List<ChatDataParam>();
		/// <summary>
		/// タッチ操作クールダウンタイマー
		/// </summary>
		private float coolDownTimer = 0f;
		/// <summary>
		/// 吹き出し切り替えクールダウン
		/// </summary>
		private const float COOL_DOWN_TIMER = 0.1f;
		/// <summary>
		/// Customizeの初期値
		/// </summary>
		private const int INITIALIZE_CUSTOMIZE_INDEX = 0;

		/// <summary>
		/// 吹き出し種類の現在位置
		/// </summary>
		private int m_CustomizeGroupIndex = 0;

		private void Awake()
		{
		}

		private void Update()
		{
			// Counts the cooldown down to zero and clamps it there. The tap handlers only add time
			// when the cooldown is zero, so each accepted tap blocks input for COOL_DOWN_TIMER
			// seconds.
			if (coolDownTimer > 0f)
			{
				coolDownTimer -= Time.deltaTime;
				if (coolDownTimer < 0f)
				{
					coolDownTimer = 0f;
				}
			}
		}

		private void OnDestroy()
		{
			// New flags are released only if the panel was ever activated. The list can hold the
			// same chat more than once, so one ID may be released repeatedly.
			if (!IsActivated)
				return;

			foreach (var chatData in alreadyViewedItemList)
			{
				PossessionData.ReleaseChatNew(chatData.chatID);
			}
		}

		protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
		{
			// One page holds as many chats as there are item buttons.
			PageItemCount = itemDataList.Length;
			var chatTotal = GetChatTotal(CharaID, Role, possessionData);
			TotalItemCount = chatTotal.Count();

			viewItemList.Clear();
			alreadyViewedItemList.Clear();
			requireNewItem = GetNewTotal(possessionData, CharaID);
		}

		protected override void OnExit()
		{
			// Leaving the panel resets editing to the first slot.
			m_CustomizeGroupIndex = 0;
		}

		protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
		{
			foreach (var item in itemDataList)
			{
				item.SetOutputEvent((data) =>
				{
					if (coolDownTimer > 0f) return;


					// If the chat is already equipped in the current slot, nothing happens. If it
					// is equipped in another slot, the handler finds that slot's button by ItemID
					// and swaps the two slots. For example, with slot 2 selected and the chat in
					// slot 5, it calls UpdateChatSwitch(chara, role, 2, 5).
					if (data.Equipped)
					{
						if (data.ItemID != customizeDataList[m_CustomizeGroupIndex].ItemID)
						{
							ChatCustomizeData switchChatData = customizeDataList.FirstOrDefault(x => x.ItemID == data.ItemID);
							if (switchChatData != null)
							{
								// すでに装備されている場合はスイッチ
								dataEvent.UpdateChatSwitch.Invoke(CharaID, Role, m_CustomizeGroupIndex, switchChatData.Index);
								coolDownTimer += COOL_DOWN_TIMER;
							}
						}
					}
					else
					{
						// An unequipped chat is equipped into the current slot by its category,
						// not by its ID.
						dataEvent.UpdateChat.Invoke(CharaID, Role, m_CustomizeGroupIndex, data.ItemCategory);
						coolDownTimer += COOL_DOWN_TIMER;
					}
				});
			}

			foreach (var customizeData in customizeDataList)
			{
				customizeData.SetOutputEvent((data) =>
				{
					if (coolDownTimer > 0f) return;
					// The cursor sound plays even when the tapped slot is already selected,
					// because the sound comes before the Selected check.
					UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
					if (!data.Selected)
					{
						data.Selected = true;
						// The old slot is deselected before the index moves. After that, only the
						// new slot shows as selected.
						customizeDataList[m_CustomizeGroupIndex].Selected = false;
						m_CustomizeGroupIndex = data.Index;
						coolDownTimer += COOL_DOWN_TIMER;
					}
				});
			}
		}

		public override void SetActive(bool isActive)
		{
			base.SetActive(isActive);
			foreach (var itemData in itemDataList)
			{
				itemData.IsActive = isActive;
			}
			foreach (var customizeData in customizeDataList)
			{
				customizeData.IsActive = isActive;
			}

			// Chats placed on screen while the panel was hidden count as viewed once it becomes
			// visible.
			if (isActive)
			{
				alreadyViewedItemList.AddRange(viewItemList);
				viewItemList.Clear();
			}
		}

		protected override void OnDataUpdate()
		{
			var chatTotal = GetChatTotal(CharaID, Role, PossessionData);
			TotalItemCount = chatTotal.Count();

			ChatInfoUpdate(Role);
			FieldUpdate(m_CustomizeGroupIndex, CharaID, Role, CharaData, PossessionData);
		}

		protected override bool CheckNewTab()
		{
			// The tab shows a new badge while any new chat has not been viewed.
			return requireNewItem.Except(alreadyViewedItemList).Count() > 0;
		}

		/// <summary>
		/// アニメーション更新処理
		/// </summary>
		/// <param name="role">現在の表示役割</param>
		private void ChatInfoUpdate(CustomizeConstants.DisplayRole role)
		{
			switch (role)
			{
				case CustomizeConstants.DisplayRole.Hito:
					// The opposite trigger is reset so that a trigger still pending from an
					// earlier role change does not fire after this one.
					chatInfoAnimator.ResetTrigger("change_hitooni");
					chatInfoAnimator.SetTrigger("change_onihito");
					break;
				case CustomizeConstants.DisplayRole.Oni:
					chatInfoAnimator.ResetTrigger("change_onihito");
					chatInfoAnimator.SetTrigger("change_hitooni");
					break;
			}
		}


		private void FieldUpdate(int custom, int charaID, CustomizeConstants.DisplayRole role, CharaCustomizeData charaData, UserPossessionData possessionData)
		{
            // Fills the item buttons in order with the current page of owned chats. Each chat is
            // marked as equipped if any slot holds it, and as new if it is in the new list. count
            // must stay below the number of item buttons.
            var chats = this.InPage(CategorySort(GetChatTotal(charaID, role, possessionData)));
            var equipChats = GetEquipChat(charaData, charaID, role);
			int count = 0;
            viewItemList.Clear();
            foreach (var chat in chats)
            {
                // Slots can be empty, and the null check skips them.
                bool IsEquipped = equipChats.Any(chatData => chatData is not null && chatData.chatID == chat.chatID);
                itemDataList[count].SetData(chat, count, IsEquipped, false, requireNewItem.Contains(chat));
                viewItemList.Add(chat);
				count++;
			}

			if (IsActive)
			{
				alreadyViewedItemList.AddRange(viewItemList);
			}

			// Buttons past the last chat on the page are disabled.
			for (int i = count; i < itemDataList.Length; i++)
			{
				itemDataList[i].SetDisable(i);
			}

			for (int i = 0; i < customizeDataList.Length; i++)
			{
				// Slot button i shows the chat in slot i, and the button at index custom is
				// highlighted. equipChats always has eight entries, so there can be at most eight
				// slot buttons.
				customizeDataList[i].SetData(equipChats[i], i, false, i == custom, false);
			}
		}

		/// <summary>
		/// 吹き出しカテゴリで検索し、吹き出しデータを取得
		/// </summary>
		private ChatDataParam GetChat(int charaID, CustomizeConstants.DisplayRole role, GameConstants.ChatCategory category)
		{
			var gameRole = DisplayRoleUtil.ConvertGameRole(role);
            
			return accessoryScriptableObjs.ChatDataTable.Find(charaID, gameRole, category);
		}

		/// <summary>
		/// 指定キャラクターがプレイヤーが装備する吹き出しを取得
		/// </summary>
		/// <param name="data">プレイヤーのカスタマイズデータ</param>
		/// <param name="charaID">キャラクターID</param>
		/// <param name="role">役割</param>
		/// <returns>吹き出しデータ</returns>
		private List<ChatDataParam> GetEquipChat(CharaCustomizeData data, int charaID, CustomizeConstants.DisplayRole role)
		{
			List<ChatDataParam> EquipChats = new List<ChatDataParam>();
			var gameRole = DisplayRoleUtil.ConvertGameRole(role);
			// The eight slots are read by slot index. An empty slot adds whatever GetChatData
			// returns for it.
			for (int i = 0; i < 8; i++)
			{ 
				EquipChats.Add(data.GetChatData(charaID, gameRole, i));
			}
			return EquipChats;
		}
        /// <summary>
        /// プレイヤーが獲得済みの吹き出し
        /// </summary>
        private IEnumerable<ChatDataParam> GetChatTotal(int charaID, UserPossessionData data)
        {
            // Unlike the overload below, this one passes no role to WherePossession.
            return accessoryScriptableObjs.ChatDataTable.WherePossession(data, charaID);
        }
        /// <summary>
        /// プレイヤーが獲得済みの吹き出し
        /// </summary>
        private IEnumerable<ChatDataParam> GetChatTotal(int charaID, CustomizeConstants.DisplayRole role,UserPossessionData data)
		{
			var gameRole = DisplayRoleUtil.ConvertGameRole(role);
			return accessoryScriptableObjs.ChatDataTable.WherePossession(data, charaID, gameRole);
		}

		/// <summary>
		/// プレイヤーの新着吹き出し
		/// </summary>
		private IEnumerable<ChatDataParam> GetNewTotal(UserPossessionData data,int charaID)
		{
			return accessoryScriptableObjs.ChatDataTable.WhereNewPossession(data, charaID);
		}

		/// <summary>
		/// 吹き出し カテゴリ順にソート 
		/// </summary>
		private IEnumerable<ChatDataParam> CategorySort(IEnumerable<ChatDataParam> source)
		{
			// OrderBy is a stable sort, so chats of the same category keep their table order.
			return source.OrderBy(x => x.category);
		}
	}
}
