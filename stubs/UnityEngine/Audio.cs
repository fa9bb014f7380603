// Stand-in of the Unity engine: audio (AudioSource, AudioListener). No sound is made; sources hold their values and isPlaying follows Play and Stop. Plain replacement so the game's code runs here.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool isPlaying { get { return playing && clip != null; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
