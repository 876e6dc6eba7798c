// Stand-in for the Unity player loop and the host's part: scenes and prefabs registered by the
// host, a fresh play, frames of 1/60 s, pointer and key input, and a text print of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<Type, object> state = new Dictionary<Type, object>();
        static List<GameObject> objects = new List<GameObject>(), built;
        static HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static double time;
        internal static int frame;
        internal static string activeScene, pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static bool building => built != null;
        /// <summary>The host's touch on the screen.</summary>
        public static Touch touch;
        /// <summary>Set by Application.Quit; the host stops.</summary>
        public static bool quit;
        /// <summary>Every Debug.Log line of this play.</summary>
        public static readonly List<string> log = new List<string>();

        public static void Scene(string name, Action build) => scenes[name] = build;
        public static void Prefab(string name, Func<GameObject> build) => prefabs[name] = build;

        /// <summary>A stand-in's state for this play, made fresh by Play.</summary>
        public static T State<T>() where T : new()
        {
            if (!state.TryGetValue(typeof(T), out object s))
            {
                state[typeof(T)] = s = new T();
            }
            return (T)s;
        }

        /// <summary>Starts a fresh play of a scene: engine and stand-in state cleared, PlayerPrefs read again.</summary>
        public static void Play(string scene)
        {
            objects.ForEach(Object.Destroy);
            objects.Clear();
            templates.Clear();
            state.Clear();
            log.Clear();
            pressedKeys.Clear();
            SceneManager.activeSceneChanged = null;
            PlayerPrefs.Load();
            Time.timeScale = 1;
            time = frame = 0;
            quit = false;
            touch = default;
            pendingScene = activeScene = null;
            Load(scene);
        }

        static void Load(string name)
        {
            objects.Where(g => !Root(g).keep).ToList().ForEach(Object.Destroy);
            Purge();
            string old = activeScene;
            activeScene = name;
            Activate(Build(scenes[name]));
            SceneManager.activeSceneChanged?.Invoke(new Scene { name = old }, new Scene { name = name });
        }

        internal static GameObject Root(GameObject g) => g.transform.parent ? Root(g.transform.parent.gameObject) : g;

        internal static GameObject Template(string name)
        {
            if (!templates.TryGetValue(name, out GameObject t) && prefabs.TryGetValue(name, out var make))
            {
                templates[name] = t = Build(() => make())[0];
            }
            return t;
        }

        internal static void Created(GameObject g) => (built ?? objects).Add(g);

        /// <summary>Objects made in build are kept out of the scene and not woken until Activate.</summary>
        internal static List<GameObject> Build(Action build)
        {
            List<GameObject> outer = built;
            built = new List<GameObject>();
            try
            {
                build();
                return built;
            }
            finally
            {
                built = outer;
            }
        }

        internal static void Activate(List<GameObject> made)
        {
            objects.AddRange(made);
            made.Where(g => g.activeInHierarchy).ToList().ForEach(Wake);
        }

        /// <summary>
        /// Waking sends only Awake. Unity also sends OnEnable to each enabled behaviour right after
        /// its Awake, which this stub never does.
        /// </summary>
        internal static void Wake(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken && !b.destroyed).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            g.transform.children.Where(t => t.gameObject.activeInHierarchy).ToList().ForEach(t => Wake(t.gameObject));
        }

        /// <summary>Calls a message method by name, private ones too, as Unity does.</summary>
        internal static void Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);

        /// <summary>Sends a message to every live MonoBehaviour of the loaded scenes.</summary>
        public static void Broadcast(string method) => Live().ForEach(b => Call(b, method));

        static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && !b.destroyed).ToList();

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            keys = pressedKeys;
            pressedKeys = new HashSet<KeyCode>();
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live.Where(b => !b.started).ToList())
            {
                b.started = true;
                // A Start that returns IEnumerator is only called here and its enumerator is
                // dropped, so none of its body runs. Unity runs such a Start as a coroutine.
                Call(b, "Start");
            }
            // Update and LateUpdate are sent without checking a behaviour's own enabled flag.
            // Unity skips disabled behaviours.
            live.Where(Alive).ToList().ForEach(b => Call(b, "Update"));
            foreach (MonoBehaviour b in live)
            {
                foreach (Routine r in b.routines.ToList())
                {
                    if (Alive(b) && b.routines.Contains(r) && r.Ready && !r.Step())
                    {
                        b.routines.Remove(r);
                    }
                }
            }
            live.Where(Alive).ToList().ForEach(b => Call(b, "LateUpdate"));
            foreach (Camera c in objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c).ToList())
            {
                c.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnPreRender"));
                c.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnPostRender"));
            }
            Purge();
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                Load(next);
                pendingLoad.isDone = true;
            }
        }

        static void Purge()
        {
            objects.Where(g => g.destroyed).ToList().ForEach(g => g.transform.Attach(null));
            objects.RemoveAll(g => g.destroyed);
            objects.ForEach(g => g.components.RemoveAll(c => c.destroyed));
        }

        /// <summary>Runs frames for the given seconds of unscaled time, or until quit.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0 && !quit; i--)
            {
                Frame();
            }
        }

        public static void Key(KeyCode key) => pressedKeys.Add(key);

        public static GameObject Find(string name) => objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static void Press(GameObject g, int pointerId = 0)
        {
            if (!Blocked(g))
            {
                g.components.OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(new PointerEventData { pointerId = pointerId }));
            }
        }

        /// <summary>Pointer up, then the Button's click, as a release over the button gives.</summary>
        public static void Release(GameObject g, int pointerId = 0)
        {
            if (!Blocked(g))
            {
                g.components.OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(new PointerEventData { pointerId = pointerId }));
                // The click fires on any release that is not blocked, with or without an earlier
                // press on this object. Unity clicks only when the same pointer went down and up
                // over the button.
                g.GetComponent<Button>()?.onClick.Invoke();
            }
        }

        static IEnumerable<GameObject> Tree(GameObject g) => g.activeInHierarchy
            ? g.transform.children.SelectMany(t => Tree(t.gameObject)).Prepend(g) : Enumerable.Empty<GameObject>();

        /// <summary>The active objects in draw order: each root's tree, parents before children.</summary>
        static IEnumerable<GameObject> Drawn() => objects.Where(o => !o.transform.parent).SelectMany(Tree);

        /// <summary>
        /// A raycast-target Image that is not a button, drawn later (over g) and not inside g, takes
        /// the pointer.
        /// </summary>
        static bool Blocked(GameObject g)
        {
            List<GameObject> drawn = Drawn().ToList();
            HashSet<GameObject> inside = Tree(g).ToHashSet();
            // Blocking goes by draw order alone, not by screen position: any later raycast-target
            // Image blocks, even one that does not overlap g, and an object with a Button never
            // blocks. Unity raycasts at the pointer's position, and a button's own Image blocks
            // too.
            return drawn.Skip(drawn.IndexOf(g) + 1).Any(o => !inside.Contains(o) && !o.GetComponent<Button>()
                && o.GetComponent<Image>() is Image i && i.raycastTarget);
        }

        /// <summary>The active objects as a tree, with what their components show.</summary>
        public static string Show()
        {
            var text = new StringBuilder();
            foreach (GameObject g in Drawn())
            {
                int depth = 0;
                for (Transform t = g.transform.parent; t; t = t.parent)
                {
                    depth++;
                }
                text.Append(' ', depth * 2).Append(g.name);
                g.components.Select(c => c.Describe()).Where(d => d != null).ToList().ForEach(d => text.Append(' ').Append(d));
                if ((depth == 0 && g.transform is not RectTransform) || g.GetComponent<Camera>())
                {
                    text.Append($" pos {g.transform.position} rot {g.transform.eulerAngles}");
                }
                text.AppendLine();
            }
            return text.ToString();
        }
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    class Routine
    {
        public readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        double until;
        int frame;
        AsyncOperation waitOn;

        public Routine(IEnumerator root)
        {
            this.root = root;
            stack.Push(root);
        }

        public bool Ready => Engine.frame > frame && Engine.time >= until - 1e-6 && (waitOn == null || waitOn.isDone);

        /// <summary>Runs to the next yield; false once finished.</summary>
        public bool Step()
        {
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                object y = stack.Peek().Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                frame = Engine.frame;
                until = y is WaitForSeconds w ? Engine.time + w.seconds : 0;
                waitOn = y as AsyncOperation;
                return true;
            }
            return false;
        }
    }
}
