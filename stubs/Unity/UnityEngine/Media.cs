// Stand-ins for the engine's media components. Nothing is rendered or heard: textures and clips
// are blank placeholders, and what is played is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture() { name = "texture"; }
        public Texture(string name) { this.name = name; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(string name) : base(name) { }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    // Plays a clip for its length in seconds; every sound played is recorded.
    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        float until;
        public bool isPlaying { get { return until > 0 && Time.time < until; } }
        public void Play() { if (clip != null) { until = Time.time + clip.length; played.Add(clip.name); } }
        public void Stop() { until = 0; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) played.Add(c.name); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) played.Add(c.name); }
    }

    // Remembers the clip last played or cross-faded.
    public class Animation : Behaviour
    {
        public string current;
        public void Play(string name) { current = name; }
        public void CrossFade(string name) { current = name; }
        public bool IsPlaying(string name) { return current == name; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}
