// Stand-in for Unity's engine: sound, animation, lights, rendering and particles. No sound is heard and nothing is
// drawn: each part keeps what is set on it, so that the host can show it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        public float pitch = 1f;

        // Another clip stops what is playing
        public AudioClip clip
        {
            get => current;
            set
            {
                isPlaying = isPlaying && value == current;
                current = value;
            }
        }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void PlayDelayed(float delay) => isPlaying = true;
    }

    // Plays no clips: a trigger runs the animation events that the scene gives it, each after its time
    public class Animator : Behaviour
    {
        readonly List<(string trigger, float time, string function)> events = new List<(string, float, string)>();
        public string lastTrigger { get; private set; }

        public void AddEvent(string trigger, float time, string function) => events.Add((trigger, time, function));

        public void SetTrigger(string name)
        {
            if (!enabled)
            {
                return;
            }
            lastTrigger = name;
            foreach (var e in events)
            {
                if (e.trigger == name)
                {
                    Engine.StartRoutine(this, Play(e.time, e.function));
                }
            }
        }

        IEnumerator Play(float time, string function)
        {
            yield return new WaitForSeconds(time);
            gameObject.SendMessage(function);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public Material material;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])points.Clone();
            set => points = (Vector3[])value.Clone();
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        bool own;

        public Mesh sharedMesh
        {
            get => shared;
            set { shared = value; own = false; }
        }

        // Each filter works on its own copy of the mesh, as in Unity
        public Mesh mesh
        {
            get
            {
                if (!own && shared != null)
                {
                    shared = new Mesh { name = shared.name, vertices = shared.vertices };
                    own = true;
                }
                return shared;
            }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f);
        public float fillAmount = 1f;
    }

    public class Slider : Behaviour
    {
        float current;
        public System.Action<float> onValueChanged;

        public float value
        {
            get => current;
            set
            {
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // No UI element ever sits under the pointer here: the host presses buttons by name
        public bool IsPointerOverGameObject() => false;
    }
}
