// Stand-in for the Unity engine: the player loop and scene registry (UnityEngine.Runtime, the hooks for the player and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Plays Unity's part: scenes built by registered builders, prefab templates, the frame loop
    /// (Start, mouse messages, Update, coroutines, end of frame, Invoke, destruction, time), input
    /// and screen geometry. Everything is deterministic: time advances only with frames.
    /// </summary>
    public static class Runtime
    {
        internal enum Phase
        {
            Idle,
            Start,
            Mouse,
            Update,
            Coroutines,
            EndOfFrame,
            Timers,
            Destroy
        }

        /// <summary>The fixed frame time (1/30 s).</summary>
        public const float DeltaTime = 1f / 30f;

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<GameObject> s_Templates = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();

        /// <summary>The frame being run, or the next one when idle.</summary>
        internal static int s_FrameIndex;

        /// <summary>Game time of the current (or next) frame: frames × DeltaTime.</summary>
        internal static double s_Time;

        internal static bool s_InFrame;
        internal static Phase s_Phase = Phase.Idle;

        /// <summary>The first frame that work queued now runs in: the next one inside a frame, else the coming one.</summary>
        internal static int NextFrame
        {
            get { return s_InFrame ? s_FrameIndex + 1 : s_FrameIndex; }
        }

        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<(string name, AsyncOperation op, int frame)> s_PendingLoads = new List<(string, AsyncOperation, int)>();
        private static int s_DeferDepth;
        private static GameObject s_MouseTarget;
        private static string s_DataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        private static string s_ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static string s_ActiveScene = string.Empty;

        // ===== public hooks =====

        /// <summary>
        /// Destroys everything (scene, DontDestroyOnLoad objects, templates), forgets the registered
        /// scenes, and resets time, input and Screen (1080x1920). The data paths stay.
        /// </summary>
        public static void Reset()
        {
            s_DeferDepth = 0;
            foreach (GameObject go in s_Roots.ToArray()) DestroyGameObject(go);
            foreach (GameObject go in s_Templates.ToArray()) DestroyGameObject(go);
            s_Roots.Clear();
            s_Templates.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_PendingLoads.Clear();
            s_Builders.Clear();
            Scheduler.Clear();
            s_ActiveScene = string.Empty;
            s_FrameIndex = 0;
            s_Time = 0;
            s_InFrame = false;
            s_Phase = Phase.Idle;
            s_MouseTarget = null;
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
        }

        /// <summary>Registers the code that builds a scene (what the scene file holds).</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Builders[name] = build;
        }

        /// <summary>Loads a scene at once: destroys the scene objects that are not DontDestroyOnLoad, then builds it.</summary>
        public static void LoadScene(string name)
        {
            if (!s_Builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            UnloadScene();
            BuildScene(name);
        }

        /// <summary>Runs one frame, then advances time by DeltaTime.</summary>
        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Runtime.Frame called from inside a frame.");
            s_InFrame = true;
            try
            {
                SceneLoads();
                Input.BeginFrame();
                s_Phase = Phase.Start;
                Starts();
                s_Phase = Phase.Mouse;
                MouseMessages();
                s_Phase = Phase.Update;
                Updates();
                s_Phase = Phase.Coroutines;
                Scheduler.Step();
                s_Phase = Phase.EndOfFrame;
                Scheduler.EndOfFrame();
                s_Phase = Phase.Timers;
                Scheduler.Timers();
                s_Phase = Phase.Destroy;
                Destructions();
            }
            finally
            {
                s_InFrame = false;
                s_Phase = Phase.Idle;
                s_FrameIndex++;
                s_Time = s_FrameIndex * (double)DeltaTime;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until <paramref name="cond"/> holds (checked before each frame), at most <paramref name="maxFrames"/>.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Frame();
            }
            return cond();
        }

        /// <summary>
        /// Sets the pointer: Input.mousePosition, mouse button 0 and one touch. A change of
        /// <paramref name="down"/> gives GetMouseButtonDown/Up (and the mouse messages) in the next frame.
        /// </summary>
        public static void SetPointer(Vector2 screenPos, bool down)
        {
            Input.SetPointer(screenPos, down);
        }

        /// <summary>Application.persistentDataPath (created when read if missing).</summary>
        public static string DataPath
        {
            get
            {
                Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            set { s_DataPath = value; }
        }

        /// <summary>The folder Resources.Load reads.</summary>
        public static string ResourcesPath
        {
            get { return s_ResourcesPath; }
            set { s_ResourcesPath = value; }
        }

        /// <summary>
        /// Moves a GameObject tree out of the scene: a prefab template that gets no messages,
        /// survives scene loads and is neither found nor drawn. Returns it.
        /// </summary>
        public static GameObject MakeTemplate(GameObject go)
        {
            Detach(go);
            s_Templates.Add(go);
            go.m_Kind = GameObject.Kind.Template;
            foreach (GameObject g in Tree(go))
            {
                foreach (Component c in g.m_Components)
                {
                    if (c is MonoBehaviour mb) Scheduler.Forget(mb);
                }
            }
            return go;
        }

        /// <summary>The root objects of the loaded scene and of DontDestroyOnLoad, in creation order.</summary>
        public static IEnumerable<GameObject> SceneRoots()
        {
            foreach (GameObject go in s_Roots.ToArray())
            {
                if (!go.m_Destroyed) yield return go;
            }
        }

        /// <summary>The first (or the index-th, from 0) active scene object with exactly that name, depth first.</summary>
        public static GameObject Find(string name, int index = 0)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy && index-- == 0) return go;
            }
            return null;
        }

        /// <summary>
        /// The rect in screen pixels (origin bottom-left): the pivot sits at the parent's screen
        /// centre (the screen centre for a root) plus anchoredPosition × the parent's screen scale;
        /// the size is sizeDelta × ScreenScale.
        /// </summary>
        public static Rect ScreenRect(RectTransform rt)
        {
            Vector2 p = PivotScreenPoint(rt);
            float s = ScreenScale(rt);
            Vector2 size = rt.sizeDelta * s;
            return new Rect(p.x - rt.pivot.x * size.x, p.y - rt.pivot.y * size.y, size.x, size.y);
        }

        /// <summary>The product of localScale.x up the chain × the root canvas's scaleFactor.</summary>
        public static float ScreenScale(Transform t)
        {
            float s = 1f;
            for (Transform x = t; x != null; x = x.m_Parent) s *= x.localScale.x;
            return s * CanvasScale(t);
        }

        /// <summary>
        /// Active, enabled components of type T in the loaded scene (DontDestroyOnLoad included,
        /// templates excluded), topmost first: the reverse of depth-first pre-order.
        /// </summary>
        public static IEnumerable<T> ActiveTopmostFirst<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject root in SceneRoots()) CollectActive(root, list);
            list.Reverse();
            return list;
        }

        // ===== scenes =====

        internal static void RequestSceneLoad(string name, AsyncOperation op)
        {
            s_PendingLoads.Add((name, op, NextFrame));
        }

        private static void SceneLoads()
        {
            foreach (var load in s_PendingLoads.ToArray())
            {
                if (load.frame > s_FrameIndex) continue;
                s_PendingLoads.Remove(load);
                if (!s_Builders.ContainsKey(load.name))
                {
                    Debug.LogError("Scene '" + load.name + "' couldn't be loaded because it has not been added to the build settings.");
                }
                else
                {
                    UnloadScene();
                    BuildScene(load.name);
                }
                load.op.m_IsDone = true;
            }
        }

        private static void UnloadScene()
        {
            foreach (GameObject go in s_Roots.ToArray())
            {
                if (go.m_Kind == GameObject.Kind.Scene) DestroyGameObject(go);
            }
        }

        /// <summary>Runs the builder; Awake/OnEnable of what it creates come after it, as at a scene load.</summary>
        private static void BuildScene(string name)
        {
            s_ActiveScene = name;
            s_DeferDepth++;
            try
            {
                s_Builders[name]();
            }
            finally
            {
                s_DeferDepth--;
            }
            foreach (GameObject go in SceneRoots()) Wake(go);
        }

        // ===== frame phases =====

        private static void Starts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_EnableSent || mb.m_Destroyed || IsTemplate(mb.m_GameObject)) continue;
                    mb.m_Started = true;
                    any = true;
                    object result = Messages.Send(mb, "Start");
                    if (result is IEnumerator routine && mb.m_GameObject.activeInHierarchy) Scheduler.Start(mb, routine, null, false);
                }
                if (!any) break;
            }
        }

        private static void Updates()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.m_EnableSent || mb.m_Destroyed || !Messages.Has(mb, "Update")) continue;
                if (IsTemplate(mb.m_GameObject)) continue;
                Messages.Send(mb, "Update");
            }
        }

        /// <summary>
        /// A press goes as OnMouseDown to the topmost active object with an enabled BoxCollider2D
        /// under the pointer; while held it gets OnMouseDrag every frame, and OnMouseUp on release.
        /// </summary>
        private static void MouseMessages()
        {
            if (Input.s_FrameDown)
            {
                s_MouseTarget = null;
                foreach (BoxCollider2D col in ActiveTopmostFirst<BoxCollider2D>())
                {
                    if (ScreenRect((RectTransform)col.transform).Contains((Vector2)Input.mousePosition))
                    {
                        s_MouseTarget = col.gameObject;
                        break;
                    }
                }
                if (s_MouseTarget != null) SendToAll(s_MouseTarget, "OnMouseDown");
            }
            if (Input.s_FrameUp)
            {
                if (s_MouseTarget != null) SendToAll(s_MouseTarget, "OnMouseUp");
                s_MouseTarget = null;
            }
            else if (!Input.s_FrameDown && Input.GetMouseButton(0) && s_MouseTarget != null)
            {
                SendToAll(s_MouseTarget, "OnMouseDrag");
            }
        }

        private static void SendToAll(GameObject go, string message)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Messages.Send(mb, message);
            }
        }

        private static void Destructions()
        {
            for (int pass = 0; pass < 16 && s_PendingDestroy.Count > 0; pass++)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) Object.DestroyImmediate(o);
            }
        }

        // ===== object life =====

        /// <summary>Sends Awake (once) and OnEnable to the behaviours of the active part of the tree.</summary>
        internal static void Wake(GameObject go)
        {
            if (s_DeferDepth > 0 || go.m_Destroyed || !go.activeInHierarchy || IsTemplate(go)) return;
            WakeTree(go);
        }

        private static void WakeTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Send(mb, "Awake");
                }
                if (!mb.m_Destroyed && mb.enabled && !mb.m_EnableSent && go.activeInHierarchy)
                {
                    mb.m_EnableSent = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) WakeTree(child.gameObject);
        }

        /// <summary>The tree is about to become inactive: OnDisable to the enabled behaviours, coroutines stopped.</summary>
        internal static void Deactivating(GameObject go)
        {
            if (!go.m_ActiveSelf) return;
            bool quiet = IsTemplate(go);
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    if (!quiet) Messages.Send(mb, "OnDisable");
                }
                Scheduler.Stop(mb, co => true);
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) Deactivating(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled)
            {
                if (s_DeferDepth > 0 || !mb.m_Awoken || mb.m_EnableSent || !mb.m_GameObject.activeInHierarchy || IsTemplate(mb.m_GameObject)) return;
                mb.m_EnableSent = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        /// <summary>Destroys a GameObject tree at once: OnDisable, OnDestroy, then gone.</summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool quiet = IsTemplate(go);
            if (go.activeInHierarchy) Deactivating(go);
            List<GameObject> tree = Tree(go);
            if (!quiet)
            {
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            if (go.m_Destroyed) return;
            Detach(go);
            foreach (GameObject g in Tree(go))
            {
                foreach (Component c in g.m_Components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        Scheduler.Forget(mb);
                        s_Behaviours.Remove(mb);
                    }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
                if (ReferenceEquals(g, s_MouseTarget)) s_MouseTarget = null;
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            GameObject go = c.m_GameObject;
            if (c is MonoBehaviour mb)
            {
                bool quiet = IsTemplate(go);
                if (mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    if (!quiet) Messages.Send(mb, "OnDisable");
                }
                if (mb.m_Awoken && !quiet && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
                Scheduler.Forget(mb);
                s_Behaviours.Remove(mb);
            }
            go.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            c.m_Destroyed = true;
        }

        /// <summary>Takes the object out of its parent's children, else out of the templates or the roots.</summary>
        private static void Detach(GameObject go)
        {
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else if (go.m_Kind == GameObject.Kind.Template) s_Templates.Remove(go);
            else s_Roots.Remove(go);
            t.m_Parent = null;
        }

        /// <summary>Moves <paramref name="t"/> under <paramref name="parent"/> (null: a root) as the last child.</summary>
        internal static void Reparent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(t.m_Parent, parent)) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
            {
                if (ReferenceEquals(p, t))
                {
                    Debug.LogError("Cannot make a GameObject a child of itself or of its children.");
                    return;
                }
            }
            GameObject go = t.gameObject;
            RectTransform rt = (RectTransform)t;
            Vector2 oldPivot = worldPositionStays ? PivotScreenPoint(rt) : Vector2.zero;
            float oldScale = worldPositionStays ? ScreenScale(rt) : 1f;
            bool wasActive = go.activeInHierarchy;
            GameObject oldRoot = RootOf(go);
            bool willBeActive = go.m_ActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
            if (wasActive && !willBeActive) Deactivating(go);

            Detach(go);
            t.m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(t);
            }
            else
            {
                go.m_Kind = oldRoot.m_Kind;
                if (go.m_Kind == GameObject.Kind.Template) s_Templates.Add(go);
                else s_Roots.Add(go);
            }

            if (worldPositionStays)
            {
                float parentScale = parent == null ? CanvasScale(t) : ScreenScale(parent);
                float newScale = ScreenScale(rt);
                if (newScale != 0f && oldScale != 0f) t.localScale = t.localScale * (oldScale / newScale);
                Vector2 centre = parent == null ? ScreenCentre() : ScreenRect((RectTransform)parent).center;
                if (parentScale != 0f)
                {
                    Vector2 a = (oldPivot - centre) / parentScale;
                    rt.anchoredPosition3D = new Vector3(a.x, a.y, rt.anchoredPosition3D.z);
                }
            }
            if (!wasActive && go.activeInHierarchy) Wake(go);
        }

        // ===== queries =====

        internal static bool IsTemplate(GameObject go)
        {
            return RootOf(go).m_Kind == GameObject.Kind.Template;
        }

        internal static GameObject RootOf(GameObject go)
        {
            Transform t = go.transform;
            while (t.m_Parent != null) t = t.m_Parent;
            return t.gameObject;
        }

        /// <summary>The tree below and including <paramref name="go"/>, depth-first pre-order.</summary>
        internal static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            AddTree(go, list);
            return list;
        }

        private static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children) AddTree(child.gameObject, list);
        }

        /// <summary>Every scene and DontDestroyOnLoad object (active or not), depth-first pre-order.</summary>
        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in SceneRoots()) AddTree(root, list);
            return list;
        }

        private static void CollectActive<T>(GameObject go, List<T> list) where T : Component
        {
            if (!go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components)
            {
                if (c.m_Destroyed || !(c is T t)) continue;
                if (c is Behaviour b && !b.enabled) continue;
                list.Add(t);
            }
            foreach (Transform child in go.transform.m_Children) CollectActive(child.gameObject, list);
        }

        internal static Vector2 ScreenCentre()
        {
            return new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        /// <summary>The scaleFactor of the outermost Canvas above (or on) the object; 1 without one.</summary>
        internal static float CanvasScale(Transform t)
        {
            Canvas found = null;
            for (Transform x = t; x != null; x = x.m_Parent)
            {
                Canvas c = x.gameObject.GetComponent<Canvas>();
                if (c != null) found = c;
            }
            return found != null ? found.scaleFactor : 1f;
        }

        /// <summary>Where the pivot of the rect is on the screen.</summary>
        internal static Vector2 PivotScreenPoint(RectTransform rt)
        {
            Transform parent = rt.m_Parent;
            Vector2 centre = parent == null ? ScreenCentre() : ScreenRect((RectTransform)parent).center;
            float scale = parent == null ? CanvasScale(rt) : ScreenScale(parent);
            return centre + rt.anchoredPosition * scale;
        }
    }
}
