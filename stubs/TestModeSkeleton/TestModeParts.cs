// Stand-in for the TestModeSkeleton operator-settings library: secret command, ID formatting, touch-panel window, analog stick checker and network check parts.
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.UI;
using KAMUNITY;

namespace TestModeSkeleton
{
    // The secret command succeeds when its button, pressed anew, is held for HoldSec; Restart waits for a new press.
    public abstract class TestModeSecretCommand : MonoBehaviour
    {
        public const float HoldSec = 3f;
        bool armed;
        public bool Success { get; private set; }

        protected abstract bool IsTrigger();
        protected abstract bool IsPress();
        protected abstract float GetPressSec();

        protected virtual void Update()
        {
            if (IsTrigger()) armed = true;
            if (armed && !Success && IsPress() && GetPressSec() >= HoldSec) Success = true;
        }

        public void Restart() { Success = false; armed = false; }
    }

    public static class SystemInformation
    {
        public static string HyphenInsertedString(string s, int n) =>
            string.Join("-", Enumerable.Range(0, (s.Length + n - 1) / n).Select(i => s.Substring(i * n, System.Math.Min(n, s.Length - i * n))));
    }

    // The stand-in has no desktop windows: every window covers the screen.
    public static class TouchPanelCheck
    {
        public static Rect GetWindowRect(string windowName) => new Rect(0, 0, Screen.width, Screen.height);
    }

    public class AnalogStickChecker : MonoBehaviour
    {
        public string prompt { get; private set; }
        public Vector2 value { get; private set; }
        public int rawX { get; private set; }
        public int rawY { get; private set; }

        public void SetPrompt(string text) => prompt = text;
        public void Set(Vector2 v, int x, int y) { value = v; rawX = x; rawY = y; }
    }
}

namespace TestModeSkeleton.NetworkCheck
{
    public class ConnectionDisp
    {
        readonly Text address, status, ping;
        readonly int keepalive;
        public bool IsConnect { get; private set; }

        public ConnectionDisp(Text address, Text status, Text ping, int keepalive)
        {
            this.address = address; this.status = status; this.ping = ping; this.keepalive = keepalive;
        }

        public void Update(string addressText)
        {
            IsConnect = AvsEa3.KeepalivePing(keepalive);
            address.text = addressText;
            status.text = IsConnect ? "CONNECTED" : "NOT CONNECTED";
            ping.text = IsConnect ? "OK" : "NG";
        }
    }

    public static class DomainName
    {
        public static string Get()
        {
            var name = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            return string.IsNullOrEmpty(name) ? "-" : name;
        }
    }
}
