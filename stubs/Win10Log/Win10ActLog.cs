// Stand-in for the Windows activation log library (KAM.Win10ActLog): this machine keeps no Windows activation log.
using System;
using System.Text;

namespace KAM
{
    public static class Win10ActLog
    {
        public struct ACTIVATION_INFO
        {
            public int count;
            public long lastGenerateTime;   // Unix seconds, UTC
        }

        public static int GetLastActLog(ref ACTIVATION_INFO info) { info = default; return 0; }

        public static int GetTimestampString(long time, StringBuilder sb, int capacity)
        {
            var s = DateTimeOffset.FromUnixTimeSeconds(time).ToString("yyyy/MM/dd HH:mm:ss");
            sb.Clear().Append(s.Length < capacity ? s : s.Substring(0, capacity - 1));
            return sb.Length;
        }
    }
}
