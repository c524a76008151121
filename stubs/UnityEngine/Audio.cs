// Stands in for the engine's AudioClip and AudioSource: no sound, but playing follows simulated time
// (a non-looping source stops after its clip's length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            var c = new AudioClip();
            c.name = name;
            c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        bool playing;
        float startedAt;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Time.time - startedAt >= clip.length)) playing = false;
                return playing;
            }
        }

        void Awake() { if (playOnAwake && clip != null) Play(); }

        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }
}
