/*
 * Keeps the shop's current and total page numbers and shows each as a zero-padded two-digit number
 * in full-width digits.
 */
using UnityEngine;
using TMPro;

public class ShopPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI page_num = default;
    [SerializeField] private TextMeshProUGUI total_num = default;

    public int currentPage { get; private set; } = 1;
    public int totalPage { get; private set; } = 1;

    public void SetTotalNum(int total)
    {
        this.totalPage = total;
        this.total_num.text = this.ConvertFullString(total.ToString("D2"));
    }

    public void SetPageNum(int page)
    {
        this.currentPage = page;
        this.page_num.text = this.ConvertFullString(page.ToString("D2"));

    }
    private string ConvertFullString(string str)
    {
        // Each ASCII digit is shifted by 65248 into the Unicode full-width digit block, so "03"
        // becomes "０３" and "123" stays three digits.
        return System.Text.RegularExpressions.Regex.Replace(str, "[0-9]",
            p => ((char)(p.Value[0] + 65248)).ToString());
    }
}
