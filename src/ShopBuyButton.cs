/*
 * Switches a shop buy button between its normal image and a grayed one; isBuy records true when
 * the normal image is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyButton : MonoBehaviour
{
    [SerializeField] private Button button_buy = default;
    [SerializeField] private Image baseImage = default;
    [SerializeField] private Image grayImage = default;

    public bool isBuy { get; private set; } = default;

    public void SetBuyImage(bool isActive)
    {
        this.baseImage.gameObject.gameObject.SetActive(isActive);
        this.grayImage.gameObject.gameObject.SetActive(!isActive);
        this.isBuy = isActive;
    }

}
