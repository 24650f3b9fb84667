/*
 * While KAMUNITY is active, polls Bootstrap's key status every three seconds and shows OK or NG
 * for license and account availability.
 */
using System.Collections;
using KAMUNITY;
using UnityEngine;
using UnityEngine.UI;
using IEnumerator = System.Collections.IEnumerator;

public class QCUsbKey : MonoBehaviour
{
    [SerializeField]
    private Text m_TextLicense = null;
    [SerializeField]
    private Text m_TextAccount = null;

    private void Start()
    {
        if (!KamunityInstance.isActive)
            return;
        StartCoroutine(CoUpdate());
    }

    private IEnumerator CoUpdate()
    {
        // One WaitForSeconds instance is reused on every pass of the loop.
        var wait = new WaitForSeconds(3f);
        while (true)
        {
            Bootstrap.IKeyStatus deviceStatus = default;
            Bootstrap.GetIkeyStatus(ref deviceStatus);
            m_TextLicense.text = deviceStatus.license.available ? "OK" : "NG";
            m_TextAccount.text = deviceStatus.account.available ? "OK" : "NG";
            yield return wait;
        }
    }
}
