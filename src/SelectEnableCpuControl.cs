/*
 * Button that toggles whether CPU control is enabled for one entry number, showing 有効 in red or 無効
 * in blue. Initailze and ChangeEnable set the flag without calling the callbacks. Only a click
 * flips the flag and passes the entry number and the new state to them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectEnableCpuControl : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI comIdText;

    [SerializeField]
    private Button changeEnableButton;

    /// <summary>
    /// Callbacks are stored here and invoked when the button toggles the flag.
    /// </summary>
    public Action<int, bool> OnChangeCpuControlEnable { get; set; }
    private int entryNumber;
    private bool enableComInput;

    public bool EnableComInput 
    {
        get => enableComInput;
        private set
        {
            enableComInput = value;
            RenewText();
        }
    }

    private void Awake()
    {
    }

    private void Start()
    {
        changeEnableButton.onClick.AddListener(delegate
        {
            EnableComInput = !EnableComInput;
            // Invoked after the flag flips, so receivers get the new value; nothing happens when
            // no callback is set.
            OnChangeCpuControlEnable?.Invoke(entryNumber, EnableComInput);
        });
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initailze(int en, bool enable)
    {
        entryNumber = en;
        ChangeEnable(enable);
    }

    /// <summary>
    /// ネットワークオブジェクトの状態によって変更
    /// </summary>
    public void ChangeEnable(bool enable)
    {
        EnableComInput = enable;
    }

    public void OnChangeCpuControlEnableAddListener(Action<int, bool> action)
    {
        // += combines actions, so repeated calls add handlers instead of replacing them.
        OnChangeCpuControlEnable += action;
    }

    public void OnClickEventRemoveListener()
    {
        // After this, clicks no longer toggle the flag; callbacks stored in the property remain.
        changeEnableButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// テキスト部分を再設定
    /// </summary>
    private void RenewText()
    {
        comIdText.text = enableComInput ? "有効" : "無効";
        comIdText.color = enableComInput ? Color.red : Color.blue;
    }
}
