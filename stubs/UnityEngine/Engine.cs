// Stand-in for the Unity engine (not Unity's code): the player loop (Engine), Time, Debug, Application, Screen, Cursor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Plays the Unity player's part for a host or a test.
    public static class Engine
    {
        public static float frameTime = 1f / 60f;
        public static bool quitRequested;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static string s_activeScene = "";
        internal static bool s_building;
        internal static int s_cloning;
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), (MethodInfo, bool)> s_messages = new Dictionary<(Type, string), (MethodInfo, bool)>();
        private static string s_pendingScene;

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        internal static void RequestScene(string name) { s_pendingScene = name; }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_isPrefab = true;
            return go;
        }

        public static List<GameObject> SceneObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in s_objects)
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_isPrefab)
                {
                    result.Add(go);
                }
            }
            return result;
        }

        public static void Run(float seconds)
        {
            // The small margin keeps float rounding (1f / (1f / 60f)) from adding a frame.
            int frames = Math.Max(1, Mathf.CeilToInt(seconds / frameTime - 1e-4f));
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            Time.BeginFrame(frameTime);
            Input.BeginFrame();
            RunStarts();
            foreach (MonoBehaviour mb in Running())
            {
                if (!IsRunning(mb))
                {
                    continue;
                }
                if (!mb.m_started)
                {
                    mb.m_started = true;
                    Send(mb, "Start");
                    if (!IsRunning(mb))
                    {
                        continue;
                    }
                }
                Send(mb, "Update");
            }
            RunCoroutines();
            // Unity steps physics at a fixed rate before Update. This frame instead hands
            // Physics2D.Simulate the whole frame time once, after Update and the coroutines have
            // run.
            Physics2D.Simulate(Time.deltaTime);
            AdvanceAnimators(Time.deltaTime);
            foreach (MonoBehaviour mb in Running())
            {
                if (IsRunning(mb) && mb.m_started)
                {
                    Send(mb, "LateUpdate");
                }
            }
            ProcessDestroys();
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene);
                ProcessDestroys();
            }
        }

        public static void Reset()
        {
            Physics2D.ClearContacts();
            for (int guard = 0; guard < 10 && s_objects.Count > 0; guard++)
            {
                DestroyNow(new List<Object>(s_objects));
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_pendingScene = null;
            s_activeScene = "";
            s_building = false;
            s_cloning = 0;
            Input.ResetState();
            Time.ResetTime();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.width = 1280;
            Screen.height = 720;
            quitRequested = false;
        }

        private static void AdvanceAnimators(float dt)
        {
            foreach (GameObject go in s_objects)
            {
                if (go.isLive)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is Animator animator && animator.enabled)
                        {
                            animator.Advance(dt);
                        }
                    }
                }
            }
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return mb.m_enableCalled && !mb.m_destroyed && mb.m_gameObject.isLive;
        }

        // Snapshot of the behaviours that had OnEnable, in object creation order.
        private static List<MonoBehaviour> Running()
        {
            // Behaviours run in object creation order, then component order. Unity promises no
            // such order, and its Script Execution Order settings have no counterpart here.
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            for (int i = 0; i < s_objects.Count; i++)
            {
                GameObject go = s_objects[i];
                if (!go.isLive)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    if (c is MonoBehaviour mb && mb.m_enableCalled)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Running())
                {
                    if (!mb.m_started && IsRunning(mb))
                    {
                        any = true;
                        mb.m_started = true;
                        Send(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable in line with its object's state.
        internal static void Refresh(MonoBehaviour mb, bool force)
        {
            GameObject go = mb.m_gameObject;
            if (mb.m_destroyed || mb.m_dying || go is null)
            {
                return;
            }
            bool live = go.isLive;
            if (live && !mb.m_awoken)
            {
                if (s_cloning > 0 || (s_building && !force))
                {
                    return;
                }
                mb.m_awoken = true;
                Send(mb, "Awake");
                live = !mb.m_destroyed && !mb.m_dying && go.isLive;
            }
            bool on = live && mb.m_awoken && mb.enabled;
            if (on && !mb.m_enableCalled)
            {
                mb.m_enableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.m_enableCalled)
            {
                mb.m_enableCalled = false;
                Send(mb, "OnDisable");
            }
            if (!live)
            {
                StopCoroutines(mb);
            }
        }

        internal static void RefreshHierarchy(GameObject go, bool force)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb, force);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                RefreshHierarchy(child.m_gameObject, force);
            }
        }

        /// <summary>
        /// Scenes here are only builders registered with RegisterScene, and no scene file is read.
        /// An unknown name logs an error and returns before anything is destroyed, so the current
        /// scene stays in place.
        /// </summary>
        private static void LoadScene(string sceneName)
        {
            Action build;
            if (!s_scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder registered with Engine.RegisterScene");
                return;
            }
            List<Object> doomed = new List<Object>();
            foreach (GameObject go in s_objects)
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_isPrefab && !go.m_dontDestroyOnLoad)
                {
                    doomed.Add(go);
                }
            }
            DestroyNow(doomed);
            s_activeScene = sceneName;
            s_building = true;
            try
            {
                build?.Invoke();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                s_building = false;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Refresh(mb, false);
                    }
                }
            }
            try
            {
                SceneManager.RaiseSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsAlive(obj))
            {
                s_destroyQueue.Add(obj);
            }
        }

        // Destroys queued during OnDestroy are done in the same end of frame.
        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_destroyQueue.Count > 0; guard++)
            {
                List<Object> due = new List<Object>(s_destroyQueue);
                s_destroyQueue.Clear();
                DestroyNow(due);
            }
        }

        // Destroys at once: OnDisable then OnDestroy on awoken behaviours, then everything is marked destroyed.
        private static void DestroyNow(List<Object> objects)
        {
            HashSet<GameObject> gos = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            List<GameObject> goOrder = new List<GameObject>();
            List<Component> comps = new List<Component>();
            foreach (Object o in objects)
            {
                if (!Object.IsAlive(o) || o.m_dying)
                {
                    continue;
                }
                if (o is GameObject go)
                {
                    CollectTree(go, gos, goOrder);
                }
                else if (o is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the game object instead.");
                }
                else if (o is Component c)
                {
                    if (!comps.Contains(c))
                    {
                        comps.Add(c);
                    }
                }
                else
                {
                    o.m_destroyed = true;
                }
            }
            comps.RemoveAll(c => gos.Contains(c.m_gameObject));
            List<Component> all = new List<Component>();
            foreach (GameObject go in goOrder)
            {
                go.m_dying = true;
                all.AddRange(go.m_components);
            }
            all.AddRange(comps);
            foreach (Component c in all)
            {
                c.m_dying = true;
            }
            Physics2D.ReleaseDyingContacts();
            foreach (Component c in all)
            {
                if (c is MonoBehaviour mb && mb.m_enableCalled)
                {
                    mb.m_enableCalled = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (Component c in all)
            {
                if (c is MonoBehaviour mb && mb.m_awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            foreach (Component c in comps)
            {
                c.m_gameObject.m_components.Remove(c);
            }
            foreach (Component c in all)
            {
                c.m_destroyed = true;
            }
            foreach (GameObject go in goOrder)
            {
                go.m_destroyed = true;
                Transform t = go.transform;
                if (t.m_parent != null && !gos.Contains(t.m_parent.m_gameObject))
                {
                    t.m_parent.m_children.Remove(t);
                }
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner.m_destroyed)
                {
                    co.m_done = true;
                }
            }
        }

        private static void CollectTree(GameObject go, HashSet<GameObject> set, List<GameObject> order)
        {
            if (go.m_destroyed || !set.Add(go))
            {
                return;
            }
            order.Add(go);
            foreach (Transform child in go.transform.m_children)
            {
                CollectTree(child.m_gameObject, set, order);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (ReferenceEquals(co.m_owner, mb))
                {
                    co.m_done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done)
                {
                    continue;
                }
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.isLive)
                {
                    co.m_done = true;
                    continue;
                }
                if (co.m_lastFrame == frame || (co.m_waitFor != null && !co.m_waitFor.m_done)
                    || (co.m_resumeAt >= 0 && Time.s_time + 1e-6 < co.m_resumeAt))
                {
                    continue;
                }
                co.m_lastFrame = frame;
                AdvanceCoroutine(co);
            }
            s_coroutines.RemoveAll(co => co.m_done);
        }

        // Runs the coroutine up to its next yield; nested enumerators run at once.
        internal static void AdvanceCoroutine(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0)
                {
                    co.m_done = true;
                    return;
                }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_done = true;
                    LogException(e);
                    return;
                }
                if (co.m_done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                co.m_resumeAt = -1;
                co.m_waitFor = null;
                if (yielded is WaitForSeconds wait)
                {
                    co.m_resumeAt = Time.s_time + wait.m_seconds;
                }
                else if (yielded is Coroutine other)
                {
                    if (other.m_done)
                    {
                        continue;
                    }
                    co.m_waitFor = other;
                }
                else if (yielded is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                return;
            }
        }

        // Calls a lifecycle message found by name on the runtime type (most derived declaration first).
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            (MethodInfo method, bool takesArg) = FindMessage(mb.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(mb, takesArg ? new[] { arg } : null);
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // Update included, whereas Unity reports an error when Update is written as a
                // coroutine.
                if (result is IEnumerator routine && !mb.m_dying && mb.m_gameObject.isLive)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        private static (MethodInfo, bool) FindMessage(Type type, string message)
        {
            (MethodInfo, bool) cached;
            if (s_messages.TryGetValue((type, message), out cached))
            {
                return cached;
            }
            MethodInfo found = null;
            Type argType = message.StartsWith("OnTrigger") ? typeof(Collider2D) : message.StartsWith("OnCollision") ? typeof(Collision2D) : null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo noArg = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != message || m.IsGenericMethodDefinition || m.IsAbstract)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        noArg = m;
                    }
                    else if (ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        found = m;
                    }
                }
                found = found ?? noArg;
            }
            cached = (found, found != null && found.GetParameters().Length == 1);
            s_messages[(type, message)] = cached;
            return cached;
        }

        internal static void LogException(Exception e)
        {
            string trace = e.StackTrace;
            // Only the exception's type, its message and the first stack-trace line are written,
            // as one error line, where Unity's console keeps the whole trace.
            string first = string.IsNullOrEmpty(trace) ? "" : " " + trace.Split('\n')[0].Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + first);
        }
    }

    public static class Time
    {
        internal static double s_time;
        /// <summary>
        /// deltaTime is the value Step passes, Engine.frameTime, the same for every frame, and time
        /// and frameCount advance only when Step runs. Unity measures each frame's real duration.
        /// </summary>
        private static float s_deltaTime = 1f / 60f;
        private static int s_frameCount;

        public static float deltaTime { get { return s_deltaTime; } }
        public static float time { get { return (float)s_time; } }
        public static int frameCount { get { return s_frameCount; } }

        internal static void BeginFrame(float dt)
        {
            s_deltaTime = dt;
            s_time += dt;
            s_frameCount++;
        }

        internal static void ResetTime()
        {
            s_time = 0;
            s_frameCount = 0;
            s_deltaTime = Engine.frameTime;
        }
    }

    public static class Debug
    {
        private static TextWriter s_writer;
        /// <summary>
        /// Unlike Unity's console, messages here are plain lines on writer, marked only by a
        /// Warning: or Error: prefix. errorCount counts LogError calls, which include LogException,
        /// so a host or test can check it.
        /// </summary>
        public static int errorCount;

        // Defaults to the current Console.Out.
        public static TextWriter writer { get { return s_writer ?? Console.Out; } set { s_writer = value; } }

        public static void Log(object message) { writer.WriteLine(message); }
        public static void LogWarning(object message) { writer.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            errorCount++;
            writer.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) { Engine.LogException(exception); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public static class Application
    {
        private static RuntimePlatform s_platform = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Settable here, and Reset puts it back to LinuxPlayer. Unity's Application.platform is
        /// read-only and reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return s_platform; } set { s_platform = value; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only these six UI cultures are mapped, and any other, Chinese included, gives
                // Unknown. Unity reports the system language for every value the enum lists.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "fr": return SystemLanguage.French;
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// This only sets a flag for the host to read. Unity closes the player instead, and ignores
        /// Quit in the editor.
        /// </summary>
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;

        /// <summary>
        /// Settable here, with 1280 by 720 both as the start values and after Reset. In Unity these
        /// are read-only, follow the actual window and change through Screen.SetResolution.
        /// </summary>
        public static int width { get { return s_width; } set { s_width = value; } }
        public static int height { get { return s_height; } set { s_height = value; } }
    }

    public static class Cursor
    {
        private static bool s_visible = true;

        public static bool visible { get { return s_visible; } set { s_visible = value; } }
    }
}
