// Stand-in for the Unity engine (UnityEngine.ParticleSystem): play state and module settings kept, nothing drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool emitting = true;
        MinMaxCurve sizeX, sizeY, sizeZ;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only set the flag and Clear is empty; a new system reports not playing,
        /// though Unity's play-on-awake would start it.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MinMaxCurve
        {
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSizeX { get => ps.sizeX; set => ps.sizeX = value; }
            public MinMaxCurve startSizeY { get => ps.sizeY; set => ps.sizeY = value; }
            public MinMaxCurve startSizeZ { get => ps.sizeZ; set => ps.sizeZ = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
        }
    }
}
