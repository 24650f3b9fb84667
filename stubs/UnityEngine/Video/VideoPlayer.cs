// Stand-in for the Unity engine (UnityEngine.Video): a player that shows nothing and ends after its clip's length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        // A blank clip lasts a short fixed time of stand-in time.
        internal const double BlankLength = 1.0;
        public double length { get; set; } = BlankLength;
    }

    public class VideoPlayer : Behaviour
    {
        float startTime;
        static VideoPlayer()
        {
            StandIn.Engine.AfterUpdate += () =>
            {
                foreach (var v in FindObjectsOfType<VideoPlayer>())
                    if (v.isPlaying && Time.time - v.startTime >= (v.clip ? v.clip.length : VideoClip.BlankLength)) v.isPlaying = false;
            };
        }
        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public void Prepare() { isPrepared = true; }
        public void Play() { isPrepared = true; if (!isPlaying) startTime = Time.time; isPlaying = true; }
        public void Stop() { isPlaying = false; isPrepared = false; }
    }
}
