// Stand-in for the KAMUNITY e-amusement library: card management XRPC calls (answered by the in-process server) and the banned-word check.
using System.Globalization;
using System.Linq;
using UnityEngine;
using GameServer;

namespace KAMUNITY
{
    public class XrpcStatus
    {
        public int status_code;
        public bool HasError() => status_code != 0;
    }

    public class Xrpc
    {
        public const int NoConnection = -1;
        public XrpcStatus Status = new XrpcStatus();

        // A call made while the e-amusement network is not up fails with NoConnection.
        internal bool Offline()
        {
            if (AvsEa3.Status == AvsTypes.EA3_STATUS.OPEN) return false;
            Status.status_code = NoConnection;
            return true;
        }
    }

    public delegate void XrpcCallback<T>(Xrpc xrpc, T res, object cb_param);

    // A static class, so that XrpcModuleCardmng.X resolves under `using KAMUNITY;` (EntryCardScan, EntryConnectionWait).
    // Cards are keyed on the server by their uid. Replies come back at once, inside Request.
    public static class XrpcModuleCardmng
    {
        public static class XrpcMethodInquire
        {
            public class Response { public bool ecflag, binded, expired; public string refid, dataid; }

            public static void Request(string url, CardUid.CardType type, string uid, bool retry, XrpcCallback<Response> cb, object cb_param)
            {
                var xrpc = new Xrpc();
                var res = new Response();
                GameServer.CardRecord card = null;
                if (!xrpc.Offline()) xrpc.Status.status_code = XrpcServer.Inquire(uid, out card);
                if (card != null)
                {
                    res.binded = card.binded; res.expired = card.expired; res.refid = card.refid; res.dataid = card.dataid;
                    res.ecflag = card.binded && !card.expired;
                }
                cb?.Invoke(xrpc, res, cb_param);
            }
        }

        public static class XrpcMethdoGetrefid
        {
            public class Response { public string refid, dataid; }

            public static void Request(string url, CardUid.CardType type, string uid, bool retry, string pin, XrpcCallback<Response> cb, object cb_param)
            {
                var xrpc = new Xrpc();
                var card = xrpc.Offline() ? null : XrpcServer.Register(uid, pin);
                cb?.Invoke(xrpc, new Response { refid = card?.refid, dataid = card?.dataid }, cb_param);
            }
        }

        // The PIN check of a registered card: 0 when the pass is the card's, StatusWrongPass when not.
        public static class XrpcMethodAuthpass
        {
            public const int StatusWrongPass = 116;
            public class Response { }

            public static void Request(string url, CardUid.CardType type, string uid, string pass, bool retry, XrpcCallback<Response> cb, object cb_param)
            {
                var xrpc = new Xrpc();
                if (!xrpc.Offline() && !XrpcServer.CheckPin(uid, pass)) xrpc.Status.status_code = StatusWrongPass;
                cb?.Invoke(xrpc, new Response(), cb_param);
            }
        }

        public static class XrpcMethodBindmodel
        {
            public class Response { }

            public static void Request(string url, string refid, bool retry, XrpcCallback<Response> cb, object cb_param)
            {
                var xrpc = new Xrpc();
                if (!xrpc.Offline() && !XrpcServer.Bind(refid)) xrpc.Status.status_code = XrpcServer.StatusNotRegistered;
                cb?.Invoke(xrpc, new Response(), cb_param);
            }
        }
    }
}

namespace KAMUNITY.UserDataStorage
{
    public class TaboowordListAsset : ScriptableObject
    {
        public string[] words = new string[0];
    }
}

namespace KAMUNITY.Text
{
    public static class Tabooword
    {
        public enum CheckStatus { OK, NG }

        public struct Result
        {
            public CheckStatus status;
            public string word;
        }

        // The library's own list, used with the words of the given asset.
        static readonly string[] builtIn = { "ばか", "あほ", "しね", "ころす", "うんこ", "fuck", "shit" };

        public static Result Check(string text, UserDataStorage.TaboowordListAsset list, CompareOptions options)
        {
            var ci = CultureInfo.GetCultureInfo("ja-JP").CompareInfo;
            var hit = builtIn.Concat(list?.words ?? new string[0])
                .FirstOrDefault(w => !string.IsNullOrEmpty(w) && ci.IndexOf(text ?? "", w, options) >= 0);
            return new Result { status = hit == null ? CheckStatus.OK : CheckStatus.NG, word = hit };
        }
    }
}
