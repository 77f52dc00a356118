// Stand-in for the Unity engine (not Unity's code): AudioClip, AudioSource, TextAsset and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float m_length;

        public float length { get { return m_length; } }

        // Stand-in overload: a silent clip of the given length.
        public static AudioClip Create(string name, float lengthSeconds)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_length = lengthSeconds;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_volume = 1f;
        private bool m_loop;
        private bool m_playOnAwake = true;
        [NonSerialized] private bool m_playing;
        [NonSerialized] private double m_startTime;

        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                if (!ReferenceEquals(m_clip, value))
                {
                    m_playing = false;
                }
                m_clip = value;
            }
        }

        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        /// <summary>
        /// This flag is only stored here: nothing starts the clip when the source wakes or is
        /// enabled, whereas Unity plays the clip then when the flag is set.
        /// </summary>
        public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }

        // True after Play until Stop or, when not looping, until the clip's length has passed.
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_clip == null || !isActiveAndEnabled)
                {
                    return false;
                }
                return m_loop || Time.s_time - m_startTime < m_clip.length - 1e-6;
            }
        }

        public void Play()
        {
            m_playing = m_clip != null;
            m_startTime = Time.s_time;
        }

        public void Stop() { m_playing = false; }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) { m_text = text ?? ""; }

        public string text { get { return m_text; } }
        public override string ToString() { return m_text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        // Looks for path + any extension under <program folder>/Resources: .wav gives an AudioClip, anything else a TextAsset.
        public static Object Load(string path)
        {
            Object asset;
            if (s_loaded.TryGetValue(path, out asset) && asset)
            {
                return asset;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (stem.Length == 0 || !Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir, stem + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            string file = Array.Find(files, f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"));
            if (file == null)
            {
                return null;
            }
            // Unlike Unity, which imports formats such as .ogg or .mp3 as clips too, only .wav
            // becomes an AudioClip here. That clip is silent and has its header's length, and any
            // other file becomes a TextAsset.
            if (Path.GetExtension(file).ToLowerInvariant() == ".wav")
            {
                asset = AudioClip.Create(stem, WavLength(file));
            }
            else
            {
                asset = new TextAsset(File.ReadAllText(file));
                asset.name = stem;
            }
            s_loaded[path] = asset;
            return asset;
        }

        /// <summary>
        /// Unity returns only an asset of type T at the path. Here the ordinal-first file is loaded
        /// and then cast, so with both x.txt and x.wav present, Load&lt;AudioClip&gt;("x") gives
        /// null.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        // Seconds of sound in a RIFF/WAVE file (data size / byte rate), 0 if unreadable.
        private static float WavLength(string file)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
                {
                    r.ReadBytes(12);
                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string id = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        long next = r.BaseStream.Position + size + (size & 1);
                        if (id == "fmt ")
                        {
                            r.ReadBytes(4);
                            r.ReadInt32();
                            byteRate = r.ReadInt32();
                        }
                        else if (id == "data")
                        {
                            return byteRate > 0 ? (float)size / byteRate : 0f;
                        }
                        r.BaseStream.Position = next;
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0f;
        }
    }
}
