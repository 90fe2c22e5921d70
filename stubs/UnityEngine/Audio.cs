// Stand-in for Unity's API: AudioClip, AudioSource, AudioListener, AudioSettings (play nothing; keep their settings). Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get { return playing && clip != null; } }

        public void Play() { playing = true; }
        public void PlayScheduled(double time) { playing = true; }
        public void Stop() { playing = false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        // The audio clock, in seconds: runs with real time, not with the time scale.
        public static double dspTime { get { return Time.unscaledNow; } }
    }
}
