// Stand-in for Unity (audio): nothing is heard. AudioClip is a named placeholder (extra: the bytes of a loaded file);
// AudioSource keeps playback state; its time follows scaled game time (Time.time) while playing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Extra: the raw bytes when the clip was read from a file (not decoded).</summary>
        public byte[] data;

        /// <summary>Seconds; set by the host (0: endless).</summary>
        public float length;

        /// <summary>Extra: a placeholder clip with a name.</summary>
        public AudioClip(string name)
        {
            objectName = name;
        }
    }

    public enum AudioType
    {
        OGGVORBIS = 14
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public float volume = 1;
        public bool mute;
        public bool playOnAwake;

        private float timeField;
        private double playedAt;
        private bool paused;

        private bool playing;

        /// <summary>A clip that does not loop stops at its length.</summary>
        public bool isPlaying => playing && (loop || clip.length <= 0 || time < clip.length);

        /// <summary>Playback position: grows with scaled time (the sum of Time.deltaTime) while playing.</summary>
        public float time
        {
            get => playing ? timeField + (float)(Time.timeD - playedAt) : timeField;
            set
            {
                timeField = value;
                playedAt = Time.timeD;
            }
        }

        /// <summary>Starts the clip from the beginning; without a clip nothing plays.</summary>
        public void Play()
        {
            time = 0;
            paused = false;
            playing = clip != null;
        }

        private void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        public void Pause()
        {
            timeField = time;
            paused = isPlaying;
            playing = false;
        }

        public void UnPause()
        {
            if (paused)
            {
                playedAt = Time.timeD;
                playing = true;
            }
            paused = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> parameters = new();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>Reads back a value stored by SetFloat (Unity has this too).</summary>
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
