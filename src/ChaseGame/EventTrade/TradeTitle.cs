/*
 * Swaps the title image to the sprite at the trade type's index, so FIRST shows element 0 and
 * SECOND shows element 1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
	public class TradeTitle : MonoBehaviour
	{
		[SerializeField] private Image TitleImg;

		[SerializeField] private List<Sprite> TypeTitleSpr;

		public void SetType(WeddingEvent.TradeType type)
		{
			TitleImg.sprite = TypeTitleSpr[(int)type];
		}
	}
}
