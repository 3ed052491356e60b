// Stand-in for Unity's engine: the player loop that a host drives frame by frame, scene loading, time, input,
// preferences, screen, log and the scene manager, as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // The host's side of the stand-in: registers and loads scenes, marks prefabs and runs frames
    public static class Engine
    {
        internal static List<GameObject> sceneObjects = new List<GameObject>();
        internal static bool loading;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static string pendingScene;
        internal static int frame;

        public static IReadOnlyList<GameObject> Objects => sceneObjects;

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        internal static bool Exists(string sceneName) => scenes.ContainsKey(sceneName);

        // A new run of the game: nothing kept from an earlier one
        public static void Boot(string sceneName)
        {
            PlayerPrefs.values.Clear();
            AudioListener.volume = 1f;
            Time.time = 0f;
            Input.Reset();
            Load(sceneName);
        }

        // Destroys the scene and builds the registered one; Awake runs once all its objects exist
        public static void Load(string sceneName)
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                go.destroyedSelf = true;
            }
            sceneObjects.Clear();
            routines.Clear();
            Physics.Clear();
            loading = true;
            try
            {
                scenes[sceneName]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in sceneObjects.ToArray())
            {
                go.WakeUp();
            }
        }

        // Takes an object built by the host out of the scene: an asset to instantiate, never found nor sent messages
        public static void Prefab(GameObject go)
        {
            go.isAsset = true;
            sceneObjects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                Prefab(child.gameObject);
            }
        }

        internal static List<GameObject> Active() => sceneObjects.FindAll(g => g.activeInHierarchy);

        internal static void RequestLoad(string sceneName) => pendingScene = sceneName;

        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Running(b))
                {
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        b.Call("Awake");
                    }
                    b.started = true;
                    b.Call("Start");
                }
            }
            Physics.Step(Time.fixedDeltaTime);
            if (Input.GetMouseButtonDown(0))
            {
                Physics.MouseDown();
            }
            Send("Update");
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.frame < frame && Time.time >= c.resumeAt - 1e-4f)
                {
                    Advance(c);
                }
            }
            Send("LateUpdate");
            Input.EndFrame();
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                Load(next);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Active())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        static bool Running(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Running(b))
                {
                    b.Call(message);
                }
            }
        }

        internal static Coroutine StartRoutine(Behaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        // Runs a coroutine to its next yield; it ends with its object
        static void Advance(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext())
            {
                routines.Remove(c);
                return;
            }
            c.frame = frame;
            c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0f);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 for every frame, unlike Unity, where deltaTime is the measured length of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[2], down = new bool[2], up = new bool[2];
        static float scroll;

        public static Vector3 mousePosition => mouse;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        /// <summary>
        /// Only the scroll wheel axis is read; any other axis gives 0 in this stub, unlike Unity,
        /// which reads every axis set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;

        // The host's side: what the player does before the next frame
        public static void MoveMouse(float x, float y) => mouse = new Vector3(x, y, 0f);

        public static void Press(int button)
        {
            held[button] = down[button] = true;
        }

        public static void Release(int button)
        {
            held[button] = false;
            up[button] = true;
        }

        public static void Scroll(float amount) => scroll = amount;

        internal static void Reset()
        {
            mouse = Vector3.zero;
            Array.Clear(held);
            EndFrame();
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
            scroll = 0f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);

        // Lines drawn for the editor's scene view only
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key) => values.TryGetValue(key, out int v) ? v : 0;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 800 by 600, unlike Unity, where the size follows the actual window or display.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is replaced at the end of the frame; an unknown name changes nothing
        public static void LoadScene(string sceneName)
        {
            if (!Engine.Exists(sceneName))
            {
                Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Engine.RequestLoad(sceneName);
        }
    }
}
