/*
 * Writes the software ID code to a Text once at start, or a fixed placeholder when KAMUNITY is
 * inactive.
 */
using KAMUNITY;
using UnityEngine;
using UnityEngine.UI;

public class QCSoftVersion : MonoBehaviour
{
    [SerializeField]
    private Text m_Text = null;

    private void Start()
    {
        string softCode;
        if (KamunityInstance.isActive)
        {
            softCode = Avs.GetSoftIdCode();
        }
        else
        {
            softCode = "UJK:**kamunity disable**";
        }
        m_Text.text = softCode;
    }
}
