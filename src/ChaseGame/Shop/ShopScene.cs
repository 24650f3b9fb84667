/*
 * Runs a timed shop screen. Start wires the back, buy and role-change buttons, waits for the item
 * manager to load, then builds the first menu and starts Shopping. Shopping runs a 60-second timer
 * and polls every frame while the shop stays open. It pauses the timer during dialogs, rebuilds
 * the menu when the header changes, and previews the selected item on the 3D character, through
 * emotes, or as BGM. Buying is handled by the button callback, which checks gears and sold-out
 * state before spending. When the timer ends, back is pressed, or decide is pressed outside a
 * dialog, the screen wipes out, restores the menu BGM and exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using ChaseGame.Timer;

namespace ChaseGame.Shop
{
	public class ShopScene : SceneStackBase
	{
		const string BGM_SHOP = "BGM_SHOP1";
		const string BGM_MENU = "BGM_MENU1";

		[SerializeField]
		ChaseGame.Timer.TimerSystem m_timer;

		[SerializeField]
		ChaseGame.Timer.TimerObject m_timerObject;

		const int shopingTime = 60;

		[SerializeField]
		Button button_buy;

		[SerializeField]
		Button button_back;

		[SerializeField]
		ShopHeader shopHeader;

		[SerializeField]
		ShopCircleText shopCircleText;

		[SerializeField]
		ShopMenus shopMenus;

		[SerializeField]
		TextMeshProUGUI gearText;

		[SerializeField]
		ShopBuyButton shopBuyButton;

		[SerializeField]
		ShopItemManager shopItemManager;

		[SerializeField]
		Shop3dCharacter shop3DCharacter;

		[SerializeField]
		Animator noPreviewAnimator;

		[SerializeField]
		Button HitoOniChangeButton;

		bool isClose = false;
		bool isTimerStop = false;

		ShopConstants.SelectMenu currentMenu = ShopConstants.SelectMenu.DRESS;

		/// <summary>
		/// Every later step reads shopItemManager, so nothing else runs until it reports isLoaded.
		/// </summary>
		IEnumerator Start()
		{
            UJKAudio.PlayMenuBgm(BGM_SHOP);

			button_back.onClick.AddListener(() => {
				isClose = true;
			});

			button_buy.onClick.AddListener(() => {
				BuyItem();
            });

			HitoOniChangeButton.onClick.AddListener(() => {
                PushHitoOniButton();
			});

			yield return new WaitUntil(() => shopItemManager.isLoaded);

			shopBuyButton.SetBuyImage(false);

			gearText.text = shopItemManager.gearCount.ToString().ConvertFullWidthChar();

			shopMenus.SetShopItemManager(shopItemManager);

			// The header chooses the first menu from the loaded items, and currentMenu then
			// follows its selection.
			currentMenu = shopHeader.SetInteractableHeader(shopItemManager);
			yield return shopMenus.SetMenus(currentMenu);

			StartCoroutine(Shopping());
		}

		IEnumerator Shopping()
		{
			WipeManager.Instance.WipeOut(WipeManager.ScreenFlag.DISPLAY_3_AND_4);
			yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.DISPLAY_3_AND_4);

			// shopingTime is 60 seconds. The timer runs only after the wipe finishes, so the
			// transition does not use up shopping time.
			m_timer.StartTimer(shopingTime);
			m_timerObject.PlayCountSfx();

			UJKIO.SetBoolean(BooleanOutputType.HIDE_SHOP_URL, true);

			// IsShopClose returns true while the shop should stay open.
			while (IsShopClose())
			{

				shopHeader.isDialog = shopMenus.currentShopMenu.isShowDialog;

				// The countdown stops while a dialog is open or isTimerStop is set, and resumes
				// once neither holds.
				if(shopMenus.currentShopMenu.isShowDialog || isTimerStop)
				{
					m_timer.PauseTimer();
				}
				else
				{
					m_timer.ResumeTimer();
				}


				if (currentMenu != shopHeader.selectHeader)
				{
					currentMenu = shopHeader.selectHeader;

					// The old menu's selection is cleared before SetMenus switches menus, and the
					// preview is reset along with it.
					shopMenus.currentShopMenu.ResetcurrentSelectItem(true);

					shopBuyButton.SetBuyImage(false);

					shopCircleText.setCircleTrigger(currentMenu);

					StartCoroutine(shop3DCharacter.Reset3dChara());
					noPreviewAnimator.ResetTrigger("in");
					noPreviewAnimator.SetTrigger("out");

					yield return shopMenus.SetMenus(currentMenu);
					// Switching menus also restores the shop BGM, which a CD preview may have
					// replaced.
					UJKAudio.PlayMenuBgm(BGM_SHOP);
				}

				if (shopMenus.currentShopMenu.GetIsPushed())
				{
					// The buy image updates on every push, before any preview runs.
					ChangeBuyImg();

					if (shopMenus.currentShopMenu.GetcurrentSelectItem().id != null)
					{
						switch (currentMenu)
						{
							case ShopConstants.SelectMenu.DRESS:
								ShopConstants.TargetDressParts targetDressParts =
									DiscernDressParts(shopMenus.currentShopMenu.GetcurrentSelectItem().id);

								// A dress preview needs all three checks to pass: a recognised
								// part in the id, an item that fits the current character and
								// role, and a character that allows dress-up in that role.
								// Otherwise the character is reset and the no-preview animation
								// shows.
								if (targetDressParts != ShopConstants.TargetDressParts.NONE &&
								    CheckWearableItem(shopMenus.currentShopMenu.GetcurrentSelectItem()) &&
								    CheckAbailable(shop3DCharacter.currentCharaID, shop3DCharacter.m_characterRole))
								{
									noPreviewAnimator.ResetTrigger("in");
                                    noPreviewAnimator.SetTrigger("out");
									StartCoroutine(shop3DCharacter.UpdateDressup(shopMenus.currentShopMenu.GetcurrentSelectItem().id, targetDressParts, shopMenus.currentShopMenu.GetcurrentSelectItem().role));
								}
								else
								{
									//無ければノーロードモーション読み込み
									yield return shop3DCharacter.Reset3dChara();
									noPreviewAnimator.ResetTrigger("out");
									noPreviewAnimator.SetTrigger("in");
								}
								break;

							case ShopConstants.SelectMenu.EMOTE:
								if (CheckAbailable(shop3DCharacter.currentCharaID, shop3DCharacter.m_characterRole))
								{
									noPreviewAnimator.ResetTrigger("in");
									noPreviewAnimator.SetTrigger("out");
									shop3DCharacter.PlayEmote(shopMenus.currentShopMenu.ChangeToIntId(shopMenus.currentShopMenu.GetcurrentSelectItem().id));
								}
								else
								{
                                    noPreviewAnimator.ResetTrigger("out");
                                    noPreviewAnimator.SetTrigger("in");
                                }
								break;

							case ShopConstants.SelectMenu.CD:
								// A CD item is previewed by playing its BGM. The numeric part of
								// the item id selects the master-data entry.
								BGMItemParam bGMData = MasterDataManager.GetInstance().Bgm.GetBGMItemData(BaseID.GetItemIdNo(shopMenus.currentShopMenu.GetcurrentSelectItem().id.ToString()));
								UJKAudio.PlayMenuBgm(bGMData.lastoneBGM);
								break;
						}
					}
					else
					{
						// A selection with no id clears the preview.
						noPreviewAnimator.ResetTrigger("in");
						noPreviewAnimator.SetTrigger("out");
						StartCoroutine(shop3DCharacter.Reset3dChara());
					}
				}

				yield return null;
			}

			// The timer is paused, not left running, once the shop has closed.
			m_timer.PauseTimer();

			UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            UJKIO.SetBoolean(BooleanOutputType.HIDE_SHOP_URL, false);

			// Displays 2 and 1 wipe in, but the wait below is on displays 3 and 4, the pair that
			// wiped out at the start.
			WipeManager.Instance.WipeIn(WipeType.BLACK
				, WipeManager.ScreenFlag.DISPLAY_2, false);
			WipeManager.Instance.WipeIn(WipeType.FADE
				, WipeManager.ScreenFlag.DISPLAY_1, false);

			yield return WipeManager.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.DISPLAY_3_AND_4);

            UJKAudio.PlayMenuBgm(BGM_MENU);

			Exit();
		}

		private bool IsShopClose()
		{
			// Stays open while the timer is running, back has not been pressed, and decide was not
			// pressed outside a dialog. Decide inside a dialog does not close the shop.
			return !m_timer.IsFinish && !isClose && !(UJKIO.IsDecideTrigger() && !shopMenus.currentShopMenu.isShowDialog);
		}


		private void ChangeBuyImg()
		{
			// Buying is shown as unavailable when the price is above the gear count, the item is
			// sold out, or it has no name.
			if (shopItemManager.gearCount < shopMenus.currentShopMenu.GetcurrentSelectItem().price ||
			    shopMenus.currentShopMenu.GetcurrentSelectItem().isSoldout ||
			    shopMenus.currentShopMenu.GetcurrentSelectItem().name == null)
			{
				shopBuyButton.SetBuyImage(false);
			}
			else
			{
				shopBuyButton.SetBuyImage(true);
			}
		}

		private void BuyItem()
		{
			// Guards again at press time, and also requires the buy button to be in its buy state.
			if (shopItemManager.gearCount < shopMenus.currentShopMenu.GetcurrentSelectItem().price ||
			    shopMenus.currentShopMenu.GetcurrentSelectItem().isSoldout ||
			    !shopBuyButton.isBuy)
			{
				Debug.LogWarning("購入不可");
				return;
			}

			// Gears are spent only when SetSoldOut reports success.
			if (shopMenus.currentShopMenu.SetSoldOut())
			{
				UJKAudio.PlaySfx("SFX_SYS_INPUT3");
				// If the voice cannot get an instance, the label is stopped and played once more.
				if (UJKAudio.PlayVox("VOX_SYS_W_SHOP2") == USnd.AudioDefine.INSTANCE_ID_ERROR)
				{
					UJKAudio.StopLabel("VOX_SYS_W_SHOP2");
					UJKAudio.PlayVox("VOX_SYS_W_SHOP2");
				}
				shopItemManager.ConsumeGear(shopMenus.currentShopMenu.GetcurrentSelectItem().price);
				gearText.text = shopItemManager.gearCount.ToString().ConvertFullWidthChar();
			}

			// The selection is cleared whether or not the purchase went through. The buy image and
			// BGM are then refreshed.
			shopMenus.currentShopMenu.ResetcurrentSelectItem(false);

			ChangeBuyImg();
            UJKAudio.PlayMenuBgm(BGM_SHOP);
        }

		private void OnDestroy()
		{
			base.OnDestroy();
		}

		private bool CheckWearableItem(ItemInfo itemInfo)
		{
			// A characterIdList entry of 0 matches every character.
			bool checkCharaID = itemInfo.characterIdList.Contains(shop3DCharacter.currentCharaID) ||
			                    itemInfo.characterIdList.Contains(0);

			// UNDIFINED matches either role.
			bool checkRole = itemInfo.role == shop3DCharacter.m_characterRole ||
			                 itemInfo.role == CharaEquipRole.UNDIFINED;

			if (!checkCharaID || !checkRole)
			{
				return false;
			}

			return true;
		}

		private ShopConstants.TargetDressParts DiscernDressParts(string id)
		{
			// The first match wins, so an id containing both HEAD and BODY counts as HEAD. SHOE
			// maps to FOOT, and BGMU falls under OTHERS.
			if (id.Contains("HEAD"))
			{
				return ShopConstants.TargetDressParts.HEAD;
			}
			else if (id.Contains("BODY"))
			{
				return ShopConstants.TargetDressParts.BODY;
			}
			else if (id.Contains("SHOE"))
			{
				return ShopConstants.TargetDressParts.FOOT;
			}
			else if (id.Contains("WEAP"))
			{
				return ShopConstants.TargetDressParts.WEAPON;
			}
			else if (id.Contains("OTHR") ||
			         id.Contains("BGMU"))
			{
				return ShopConstants.TargetDressParts.OTHERS;
			}

			return ShopConstants.TargetDressParts.NONE;
		}

		private void PushHitoOniButton()
		{
			// Presses are ignored until the character has loaded.
			if (!shop3DCharacter.LoadComplete)
			{
				return;
			}

			shop3DCharacter.ChangeCharacterRole();

			shopBuyButton.SetBuyImage(false);

			// Role decides which items can be worn, so the lineup is rebuilt and the buy image is
			// cleared.
			shopMenus.currentShopMenu.ResetLineup();
			UJKAudio.PlayMenuBgm(BGM_SHOP);

			noPreviewAnimator.ResetTrigger("in");
			noPreviewAnimator.SetTrigger("out");

			UJKAudio.PlaySfx("SFX_SYS_INPUT5");
		}


		private bool CheckAbailable(int charaID , CharaEquipRole role)
		{
			return MasterDataManager.GetInstance().CharaData.CheckAvailableCustomizeDressUp(charaID, ConvertRole(role));
		}

		private GameConstants.Role ConvertRole(CharaEquipRole role)
		{
			switch (role)
			{
				case CharaEquipRole.OGR:
					return GameConstants.Role.Oni;

				case CharaEquipRole.TOW:
					return GameConstants.Role.Hito;

				// Any role other than OGR or TOW logs a warning and is treated as Oni.
				default:
					Debug.LogWarning("Set Other Role!!");
					return GameConstants.Role.Oni;
			}
		}
	}
}
