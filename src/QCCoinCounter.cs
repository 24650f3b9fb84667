/*
 * Each frame, shows the coin counter input clamped to 0..99,999,999, formatted with the current
 * culture's group separator; for example, 1234567 becomes "1,234,567".
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>コインカウンターを扱うクラス</summary>
public class QCCoinCounter : MonoBehaviour {
    #region SerializeField
    /// <summary>カウンター</summary>
    [Tooltip("カウンター")]
    [SerializeField] Text counterText;
    #endregion
    
    #region MonoBehavior
    /// <summary>更新処理</summary>
    void Update() {
        var count = Mathf.Clamp(UJKIO.GetInt(IntInputType.CoinCounter), 0, 99999999);
        counterText.text = string.Format("{0:#,0}", count);
	}
	#endregion
}
