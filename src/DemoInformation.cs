/*
 * Shows or hides an info message panel; ContinueScene uses it for the shop closing notice.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// コンテニュー画面インフォメーション表示
/// </summary>
public class DemoInformation : MonoBehaviour
{
    [SerializeField] private GameObject m_ObjInfo;
    [SerializeField] private TMP_Text m_TextMessage;


	/// <summary>
	/// Starts with empty text and the panel hidden; Hide keeps the text.
	/// </summary>
	private void Start()
	{
        m_TextMessage.text = "";
        Hide();
	}

    public void SetMessage(string message)
    {
        m_TextMessage.text = message;
        m_ObjInfo.SetActive(true);
    }

    public void Hide()
    {
        m_ObjInfo.SetActive(false);
    }
}
