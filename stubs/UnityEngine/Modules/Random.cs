// Stand-in for the Unity engine (UnityEngine.Random): a seedable xorshift generator.
namespace UnityEngine
{
    public static class Random
    {
        [System.Serializable]
        public struct State { public uint s0, s1, s2, s3; }
        static State s = Seed(unchecked((int)System.DateTime.Now.Ticks));
        static State Seed(int seed)
        {
            var st = new State { s0 = (uint)seed };
            st.s1 = st.s0 * 1812433253u + 1; st.s2 = st.s1 * 1812433253u + 1; st.s3 = st.s2 * 1812433253u + 1;
            return st;
        }
        public static State state { get => s; set => s = value; }
        public static void InitState(int seed) { s = Seed(seed); }
        static uint Next()
        {
            uint t = s.s0 ^ (s.s0 << 11);
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            return s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
        }
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : (int)(min + (long)(Next() % (ulong)((long)max - min)));
    }
}
