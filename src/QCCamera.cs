/*
 * Shows one webcam on a RawImage, chosen by using m_Index as an index into WebCamTexture.devices.
 * If no device exists at that index, a disconnect status is shown instead. The title shows the
 * index plus one. OnDestroy clears the image and stops the camera.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>カメラ映像をテクスチャ表示するクラス</summary>
public class QCCamera : MonoBehaviour {
    #region SerializeField
    /// <summary>カメラ番号（配列インデックス）</summary>
    [SerializeField] int m_Index;
    /// <summary>タイトル表示用テキスト</summary>
    [SerializeField] Text m_TextTitle;
    /// <summary>ステータス表示用テキスト</summary>
    [SerializeField] Text m_TextStatus;
    /// <summary>テクスチャ表示用イメージ</summary>
    [SerializeField] RawImage m_ImageCamera;
    #endregion

    #region non-SerializeField
    /// <summary>カメラテクスチャ</summary>
    WebCamTexture m_CamTex;
    #endregion

    #region MonoBehaviour
    /// <summary>開始処理</summary>
    void Start() {
        m_TextTitle.text = string.Format("カメラ {0}", m_Index + 1);
        // For example, with two devices, m_Index 2 fails this check and the NG status is shown.
        if (m_Index < WebCamTexture.devices.Length)
        {
            m_CamTex = new WebCamTexture(WebCamTexture.devices[m_Index].name);
            m_CamTex.Play();
            m_ImageCamera.texture = m_CamTex;
        }
        else
        {
            m_TextStatus.text = "NG (disconnect)";
        }
    }
    
    /// <summary>終了処理</summary>
    void OnDestroy() {
        // カメラテクスチャをクリアする
        if (m_ImageCamera != null)
        {
            m_ImageCamera.texture = null;
        }
        if (m_CamTex != null)
        {
            m_CamTex.Stop();
            m_CamTex = null;
        }
    }

    /// <summary>更新処理</summary>
    void Update() {
	}
    #endregion
}
