// Stand-in for Unity's rendering, audio and small engine types: they keep their values and draw nothing; audio sources keep what they play.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Russian = 30
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Color GetColor(string name) { Color v; colors.TryGetValue(name, out v); return v; }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        public static float GetGlobalFloat(string name) { float v; globals.TryGetValue(name, out v); return v; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];

        // A renderer without a material gets a blank one, as a scene would have given it.
        public Material material
        {
            // The getter returns the stored material itself. Unity's getter instead gives this
            // renderer its own copy of the shared material on first access, and its materials
            // property does the same for each entry.
            get
            {
                if (shared.Length == 0)
                    shared = new[] { new Material() };
                return shared[0];
            }
            set { shared = new[] { value }; }
        }

        public Material[] materials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); }
        }

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
        public Sprite sprite { get; set; }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }

        // Stand-in: every clip played here, in order, with the volume it plays at.
        public readonly List<(AudioClip clip, float volume)> Played = new List<(AudioClip clip, float volume)>();

        public void Play() { Played.Add((clip, volume)); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Played.Add((clip, volume * volumeScale)); }
    }
}
