// Stand-in of the Unity engine: the components the scripts drive. There is no renderer, sound
// device or animation system, so each keeps the state the scripts set (animator parameters,
// playing flags, line points, colours) for the host to read back.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>Blank art placeholder.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>Blank sound placeholder of a given length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Triggers set and not yet consumed by a transition; with no states they stay listed.</summary>
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
        public IEnumerable<KeyValuePair<string, bool>> Bools => bools;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public enum ForceMode { Impulse }

    /// <summary>Keeps its state; there is no physics simulation.</summary>
    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public float mass = 1f;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.FindAll<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * tan * aspect, ny * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    /// <summary>No sound device: a source plays for its clip's length in scaled time, or forever when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool playing;
        double startedAt;

        public bool isPlaying => playing && clip != null && (loop || Engine.time - startedAt < clip.length);

        public void Play()
        {
            playing = clip != null;
            startedAt = Engine.time;
        }

        public void Stop() => playing = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
