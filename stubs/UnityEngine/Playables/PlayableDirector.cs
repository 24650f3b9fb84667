// Stand-in for the Unity engine (UnityEngine.Playables): a director whose timeline runs for its duration, holds at the end and shows nothing.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableDirector : Behaviour
    {
        double startTime, pausedTime;
        // A blank timeline lasts a short fixed time of stand-in time and then holds its last frame until Stop.
        public double duration { get; set; } = 1.0;
        public PlayState state { get; private set; }
        public double time
        {
            get => state == PlayState.Playing ? Math.Min(Time.time - startTime, duration) : pausedTime;
            set { pausedTime = value; startTime = Time.time - value; }
        }
        public void Play() { startTime = Time.time - pausedTime; state = PlayState.Playing; }
        public void Stop() { state = PlayState.Paused; pausedTime = 0; }
    }
}
