// Stand-in for the Unity player itself (UnityEngine): Host runs the frames that Unity would run,
// calls the scripts' own methods, keeps their coroutines and timers, loads scenes and turns taps
// into input. Time, Input, coroutine yields and SceneManager are the parts of it that the scripts
// see. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Unity's frames vary in length; here every frame lasts exactly this long, so
        /// Time.deltaTime is always this times timeScale and Run(1) makes 30 frames.
        /// </summary>
        const float FrameLength = 1f / 30;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly List<(Object obj, float at)> _doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string sceneToLoad;
        internal static int frame;
        internal static float unscaledTime;
        static bool _press, _release;
        static GameObject _mouseTarget;

        /// <summary>What a scene file is to Unity: build creates the scene's objects.</summary>
        public static void AddScene(string name, Action build) => _scenes[name] = build;

        /// <summary>Frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            for (float end = unscaledTime + seconds - FrameLength / 2; unscaledTime < end;) Frame();
        }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Frame()
        {
            frame++;
            unscaledTime += FrameLength;
            Time.deltaTime = FrameLength * Time.timeScale;
            Time.time += Time.deltaTime;
            Mouse();
            StartPending();
            foreach (MonoBehaviour s in scripts.ToArray())
                if (s.started && s.isActiveAndEnabled) Call(s, "Update");
            if (_mouseTarget != null && Input.held && !Input.down) Send(_mouseTarget, "OnMouseDrag");
            foreach (AsyncOperation load in loads.ToArray()) load.Step();
            foreach (Coroutine c in coroutines.ToArray()) c.Resume();
            foreach (Timer t in timers.ToArray()) t.Tick();
            DG.Tweening.DOTween.Update(Time.deltaTime);
            DragonBones.UnityArmatureComponent.Advance(Time.deltaTime);
            StartPending(); // what was switched on in this frame starts before its first physics message
            // Unity steps physics before Update, at a fixed rate that may run zero or several
            // times in a frame; here physics steps once a frame, after the scripts, coroutines and
            // tweens, by the frame's deltaTime.
            Physics2D.Step(Time.deltaTime);
            DestroyDue();
            LoadScene();
        }

        static void StartPending()
        {
            foreach (MonoBehaviour s in scripts.ToArray())
                if (!s.started && s.isActiveAndEnabled)
                {
                    s.started = true;
                    Call(s, "Start");
                }
        }

        static void Mouse()
        {
            Input.down = Input.up = false;
            if (_press)
            {
                _press = false;
                Input.down = Input.held = true;
                Collider2D hit = Physics2D.ColliderAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                _mouseTarget = hit == null ? null : hit.gameObject;
                if (_mouseTarget != null) Send(_mouseTarget, "OnMouseDown");
            }
            else if (_release)
            {
                _release = false;
                Input.held = false;
                Input.up = true;
                if (_mouseTarget != null) Send(_mouseTarget, "OnMouseUp");
                _mouseTarget = null;
            }
        }

        /// <summary>Mouse button 0 goes down at this screen point in the next frame.</summary>
        public static void Press(Vector2 screen)
        {
            Input.mousePosition = screen;
            _press = true;
        }

        public static void Move(Vector2 screen) => Input.mousePosition = screen;

        /// <summary>Mouse button 0 goes up in the next frame (or the one after a press not yet seen).</summary>
        public static void Release() => _release = true;

        /// <summary>The EventSystem's pointer down, up and click on a UI or world object; a Graphic that
        /// is disabled or no raycast target gets none.</summary>
        public static void Click(GameObject target)
        {
            UI.Graphic graphic = target.GetComponent<UI.Graphic>();
            if (!target.activeInHierarchy || (graphic != null && (!graphic.enabled || !graphic.raycastTarget))) return;
            Camera camera = Camera.main;
            PointerEventData data = Pointer(target, camera == null ? Vector3.zero : camera.WorldToScreenPoint(target.transform.position));
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>The EventSystem's drag on an object, the pointer at this screen point.</summary>
        public static void Drag(GameObject target, Vector2 screen)
        {
            if (!target.activeInHierarchy) return;
            Input.mousePosition = screen;
            PointerEventData data = Pointer(target, screen);
            Execute<IDragHandler>(target, h => h.OnDrag(data));
        }

        static PointerEventData Pointer(GameObject target, Vector2 screen) =>
            new PointerEventData(EventSystem.current)
            {
                position = screen,
                pressPosition = screen,
                pointerCurrentRaycast = new RaycastResult { gameObject = target }
            };

        /// <summary>Every handler on the nearest object up the hierarchy that has one.</summary>
        static void Execute<T>(GameObject target, Action<T> call)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.components.OfType<T>()
                    .Where(h => h is Behaviour b && b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers) Guard(() => call(h));
                return;
            }
        }

        /// <summary>Everything gone, so that the next test starts clean.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            scripts.Clear();
            coroutines.Clear();
            timers.Clear();
            loads.Clear();
            _doomed.Clear();
            _scenes.Clear();
            DG.Tweening.DOTween.Clear();
            DragonBones.UnityArmatureComponent.all.Clear();
            Physics2D.Clear();
            PlayerPrefs.DeleteAll();
            sceneToLoad = null;
            frame = 0;
            unscaledTime = Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            _press = _release = Input.down = Input.up = Input.held = false;
            _mouseTarget = null;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            foreach (Component c in go.components.ToArray()) c.Added();
            foreach (Transform child in go.transform.children) Register(child.gameObject);
        }

        // ---- calling the scripts' own methods ----

        static MethodInfo Method(Type type, string name, int args)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return _methods[(type, name)] = found;
        }

        internal static void Call(Behaviour b, string name, object arg = null)
        {
            MethodInfo m = Method(b.GetType(), name, arg == null ? 0 : 1);
            if (m != null) Guard(() => m.Invoke(b, arg == null ? null : new[] { arg }));
        }

        /// <summary>A message to every script on the object, as SendMessage does.</summary>
        internal static void Send(GameObject go, string name, object arg = null)
        {
            foreach (MonoBehaviour s in go.components.OfType<MonoBehaviour>().ToArray())
                if (s.isActiveAndEnabled) Call(s, name, arg);
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Console.Error.WriteLine("[exception] " + inner);
            }
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == owner && (routine == null || c.routine == routine)) c.Stop();
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) =>
            timers.Add(new Timer { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        internal sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float at, repeat;

            internal void Tick()
            {
                if (owner == null) { timers.Remove(this); return; }
                if (Time.time < at - 1e-4f) return;
                if (repeat < 0) timers.Remove(this);
                else at += repeat;
                Call(owner, method);
            }
        }

        // ---- destroying and scenes ----

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) _doomed.Add((obj, Time.time + delay));
        }

        static void DestroyDue()
        {
            var due = _doomed.Where(d => Time.time >= d.at - 1e-4f).ToList();
            _doomed.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.Reparent(null);
                objects.Remove(go);
                if (_mouseTarget == go) _mouseTarget = null;
                return;
            }
            if (!(obj is Component component))
            {
                obj.destroyed = true; // an asset made at run time, such as a Sprite
                return;
            }
            if (component is Behaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
            if (component is MonoBehaviour m)
            {
                scripts.Remove(m);
                StopCoroutines(m, null);
                timers.RemoveAll(t => t.owner == m);
            }
        }

        internal static void RequestScene(string name)
        {
            if (_scenes.ContainsKey(name)) sceneToLoad = name;
            else Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
        }

        internal static bool HasScene(string name) => _scenes.ContainsKey(name);

        static void LoadScene()
        {
            if (sceneToLoad == null) return;
            string name = sceneToLoad;
            sceneToLoad = null;
            Console.WriteLine("[scene] " + name);
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            _scenes[name]();
            DestroyDue(); // what the new scene's Awake destroyed never starts
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static bool down, held, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 is ever pressed here, so buttons 1 and 2 always read false, unlike Unity,
        /// which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _until;
        int _yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            Host.coroutines.Remove(this);
        }

        internal void Resume()
        {
            if (done) return;
            if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (Host.frame <= _yieldFrame) return;
            bool ready = _wait switch
            {
                WaitForSeconds _ => Time.time >= _until - 1e-4f,
                AsyncOperation op => op.isDone,
                Coroutine c => c.done,
                _ => true
            };
            if (ready) Step();
        }

        /// <summary>Runs the routine to its next yield.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool more = false;
                Host.Guard(() => more = top.MoveNext());
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) Stop();
                    continue;
                }
                if (top.Current is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = top.Current;
                if (_wait is WaitForSeconds w) _until = Time.time + w.seconds;
                _yieldFrame = Host.frame;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        readonly string _scene;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(string scene) { _scene = scene; }

        /// <summary>Climbs to 0.9 over a few frames, then loads once activation is allowed.</summary>
        internal void Step()
        {
            // Progress rises by 0.3 a frame, reaching 0.9 on the third Step whatever the scene,
            // and the scene is requested on the next Step; in Unity the time depends on the scene
            // being loaded.
            if (progress < 0.9f) progress = Math.Min(0.9f, progress + 0.3f);
            else if (allowSceneActivation)
            {
                Host.loads.Remove(this);
                Host.RequestScene(_scene);
                progress = 1;
                isDone = true;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            // Unity returns null for a scene not in the build; here the error is logged and an
            // operation comes back that is never stepped, so its isDone stays false.
            if (Host.HasScene(sceneName)) Host.loads.Add(op);
            else Host.RequestScene(sceneName);
            return op;
        }
    }
}
