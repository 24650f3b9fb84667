/*
 * Holds one Text label whose content callers replace through SetValue. QC passes rich-text
 * strings, such as a coloured ON.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>入力値表示用クラス</summary>
public class QCInputValue : MonoBehaviour {
    [SerializeField]
    Text m_TextValue;

    /// <summary>
    /// 入力値設定
    /// </summary>
    /// <param name="val">入力値</param>
    public void SetValue(string val)
    {
        m_TextValue.text = val;
    }
}
