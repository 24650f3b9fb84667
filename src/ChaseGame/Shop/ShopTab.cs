/*
 * Shows one of three right-side images for a tab: normal, unavailable or selected, depending on
 * the state passed in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
	public class ShopTab : MonoBehaviour
	{
		[SerializeField]
		Image right;

		[SerializeField]
		Image right_no;

		[SerializeField]
		Image right_sel;

		public void SetRightImage(ShopConstants.SelectableState state)
		{
			// Each listed state turns on exactly one image and turns off the other two. An
			// unlisted state leaves the images unchanged.
			switch (state)
			{
				case ShopConstants.SelectableState.ABLE:
					right.gameObject.SetActive(true);
					right_no.gameObject.SetActive(false);
					right_sel.gameObject.SetActive(false);
					break;

				case ShopConstants.SelectableState.UNABLE:
					right.gameObject.SetActive(false);
					right_no.gameObject.SetActive(true);
					right_sel.gameObject.SetActive(false);
					break;

				case ShopConstants.SelectableState.SELECT:
					right.gameObject.SetActive(false);
					right_no.gameObject.SetActive(false);
					right_sel.gameObject.SetActive(true);
					break;
			}
		}
	}
}
