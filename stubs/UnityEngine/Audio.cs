// Stands in for the engine's AudioClip and AudioSource: no sound, but playing follows simulated time
// (a non-looping source stops after its clip's length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip();
            c.name = name; c.samples = lengthSamples; c.channels = channels; c.frequency = frequency;
            c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        bool playing;
        float started;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Time.time - started >= clip.length)) playing = false;
                return playing;
            }
        }

        public float time { get { return isPlaying ? Time.time - started : 0f; } }

        void Awake() { if (playOnAwake && clip != null) Play(); }

        public void Play() { playing = true; started = Time.time; }
        public void Stop() { playing = false; }
    }
}
