/*
 * Shows network connection state and addressing, refreshed every frame while the KAMUNITY instance
 * is active. A coroutine builds keepalive displays for router, center and server, updates them
 * each frame, and derives the overall status from the server one alone. It then flushes the AVS
 * network control data and formats address, mask, gateway, DNS, DHCP, NTP and MAC values into the
 * input fields. Empty or all-zero addresses show as a dash.
 */
using System.Collections;
using System.Collections.Generic;
using TestModeSkeleton.NetworkCheck;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using KAMUNITY;
using static KAMUNITY.AvsTypes;

/// <summary>
/// ネットワーク接続状態を表示
/// </summary>
public class QCNetwork : MonoBehaviour
{
    [SerializeField]
    private QCInputValue m_Status = null;
    [SerializeField]
    private QCInputValue m_GameToRouter = null;
    [SerializeField]
    private QCInputValue m_GameToCenter = null;
    [SerializeField]
    private QCInputValue m_GameToServer = null;
    [SerializeField]
    private QCInputValue m_IpAddress = null;
    [SerializeField]
    private QCInputValue m_SubnetMask = null;
    [SerializeField]
    private QCInputValue m_DefaultRouter = null;
    [SerializeField]
    private QCInputValue m_DomainName = null;
    [SerializeField]
    private QCInputValue m_DnsServer = null;
    [SerializeField]
    private QCInputValue m_DhcpServer = null;
    [SerializeField]
    private QCInputValue m_NtpServer = null;
    [SerializeField]
    private QCInputValue m_MacAddress = null;
    [SerializeField]
    private Text[] m_PingStatus = null;

    private void Start()
    {
        // Without an active instance the coroutine never starts and the fields keep their scene
        // values.
        if (!KamunityInstance.isActive)
            return;
        StartCoroutine(CoUpdate());
    }

    IEnumerator CoUpdate()
    {
        // A disabled Text on this object is passed as the first two Text arguments of every
        // ConnectionDisp, so anything written there stays hidden.
        var textType = gameObject.AddComponent<Text>();
        textType.enabled = false;

        // m_PingStatus needs at least three entries: 0 for router, 1 for center, 2 for server.
        var states = new List<ConnectionDisp>()
        {
            new ConnectionDisp(textType, textType, m_PingStatus[0], AvsEa3.KeepaliveFindByName("router")),
            new ConnectionDisp(textType, textType, m_PingStatus[1], AvsEa3.KeepaliveFindByName("center")),
            new ConnectionDisp(textType, textType, m_PingStatus[2], AvsEa3.KeepaliveFindByName("server")),
        };
        while (true)
        {
            states.ForEach(s => s.Update(""));
            m_Status.SetValue(states[2].IsConnect ? "CONNECTED" : "NOT CONNECTED");

            AvsEa3.NetCtrlFlush();
            m_IpAddress.SetValue(ToString(AvsEa3.NetCtrlAddress()));
            m_SubnetMask.SetValue(ToString(AvsEa3.NetCtrlNetmask()));
            m_DefaultRouter.SetValue(ToString(AvsEa3.NetCtrlGateway()));

            m_DomainName.SetValue(DomainName.Get());
            // Both DNS entries share one field on separate lines, and each falls back to a dash on
            // its own.
            m_DnsServer.SetValue(ToString(AvsEa3.NetCtrlDns0()) + "\n" + ToString(AvsEa3.NetCtrlDns1()));
            m_DhcpServer.SetValue(ToString(AvsEa3.NetCtrlDhcp()));

            m_NtpServer.SetValue(ToString(GetNtpServer()));

            m_MacAddress.SetValue(ToString(AvsEa3.NetCtrlMac()));

            yield return null;
        }
    }

    private avs_net_in4_addr GetNtpServer()
    {
        var addr = new avs_net_in4_addr();
        Avs.SntpGetAddr(ref addr);
        return addr;
    }

    private string ToString(avs_net_in4_addr addr)
    {
        // Joins the addr8 bytes with dots, so bytes 10, 0, 0, 1 give 10.0.0.1. All-zero bytes give
        // "-".
        return addr.addr8.All(v => v == 0) ? "-" : string.Join(".", addr.addr8);
    }

    private string ToString(avs_net_in4_addr[] addrs)
    {
        // Only the first address of the array is shown.
        if (0 < addrs.Length)
            return ToString(addrs[0]);
        return "-";
    }

    private string ToString(avs_net_mac_addr[] addrs)
    {
        // Unlike IPv4 addresses, an all-zero MAC is still printed in full; only an empty array
        // gives this placeholder.
        if (addrs.Length <= 0)
            return "--:--:--:--:--:--";
        var mac = addrs[0].mac_addr;
        // Each byte becomes two uppercase hex digits, so 10 becomes 0A, and the digit pairs are
        // joined with colons.
        return string.Join(":", mac.Select(b => string.Format("{0:X2}", b)));
    }
}
