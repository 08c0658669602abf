// Stand-in for Unity's built-in components (UnityEngine): the camera, sound, particles, the legacy
// Animation and the renderers. Nothing is drawn or heard: they keep the state that the scripts
// read, and a sound that starts is a line on the console. Not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Size = 5, Width = 1920, Height = 1080;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Host.objects
            .Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        static float PixelsPerUnit => Height / (2 * Size);

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (screen.x - Width / 2) / PixelsPerUnit, eye.y + (screen.y - Height / 2) / PixelsPerUnit, eye.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 eye = transform.position;
            return new Vector3((world.x - eye.x) * PixelsPerUnit + Width / 2, (world.y - eye.y) * PixelsPerUnit + Height / 2, world.z - eye.z);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        float _until = -1;

        /// <summary>Plays for the clip's length (for ever when looping), and says so on the console.</summary>
        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("[audio] " + clip.name + (mute ? " (muted)" : ""));
            _until = loop ? float.MaxValue : Host.unscaledTime + clip.length;
        }

        public void Stop() => _until = -1;

        public bool isPlaying => Host.unscaledTime < _until;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1;
    }

    /// <summary>The legacy Animation: plays its clip by name.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; } = new AnimationClip();

        public bool Play(string animation) => clip != null;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material _material;
        public Material material => _material ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer { }
}
