// Stands in for the Unity engine: the player loop (EngineLoop, driven by the host or a test), Time, Input and
// Debug.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    #region EngineLoop
    /// <summary>
    /// The frame loop and the object registry. Not Unity API: the host and the tests drive it.
    /// </summary>
    public static class EngineLoop
    {
        #region Data Members
        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        internal static readonly List<Component> AllComponents = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly List<KeyValuePair<int, Action>> nextFrameActions = new List<KeyValuePair<int, Action>>();
        internal static bool InTick;
        #endregion

        #region Host API
        /// <summary>
        /// One frame: Start for behaviours not yet started, the socket dispatch, Update, coroutines, due destroys,
        /// then a scene load asked for during the frame.
        /// </summary>
        public static void Tick(float deltaTime)
        {
            InTick = true;
            try
            {
                Time.frameCountInternal++;
                // The host's step is only multiplied by timeScale, never clamped, unlike Unity,
                // which caps deltaTime at Time.maximumDeltaTime.
                Time.deltaTime = deltaTime * Time.timeScale;
                Time.timeInternal += Time.deltaTime;
                Input.BeginFrame();
                RunNextFrameActions();
                StartPhase();
                try
                {
                    BestHTTP.SocketIO.SocketManager.DispatchAll(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                UpdatePhase();
                CoroutinePhase();
                DestroyPhase();
                SceneManager.ProcessPending();
                AllObjects.RemoveAll(go => go.destroyed);
                AllComponents.RemoveAll(c => c.destroyed);
                Coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                Input.EndFrame();
                InTick = false;
            }
        }

        /// <summary>
        /// Destroys every object, clears coroutines, pending work and keys, and sets Time, Application and the
        /// input focus back. Registered scenes and PlayerPrefs stay.
        /// </summary>
        public static void Reset()
        {
            DestroyAll();
            AllObjects.Clear();
            AllComponents.Clear();
            Coroutines.Clear();
            destroyQueue.Clear();
            nextFrameActions.Clear();
            SceneManager.ResetInternal();
            Input.ResetInternal();
            InputField.focused = null;
            Time.ResetInternal();
            Application.ResetInternal();
        }

        /// <summary>
        /// Calls OnApplicationPause(paused) on every active and enabled behaviour that has it.
        /// </summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (Component component in AllComponents.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.isActiveAndEnabled)
                {
                    Messages.Call(behaviour, "OnApplicationPause", paused);
                }
            }
        }
        #endregion

        #region Phases
        private static void RunNextFrameActions()
        {
            List<KeyValuePair<int, Action>> due = nextFrameActions.FindAll(a => a.Key < Time.frameCountInternal);
            nextFrameActions.RemoveAll(a => a.Key < Time.frameCountInternal);
            foreach (KeyValuePair<int, Action> action in due)
            {
                try
                {
                    action.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void StartPhase()
        {
            foreach (Component component in AllComponents.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null || behaviour.started || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                behaviour.started = true;
                System.Collections.IEnumerator routine = Messages.Call(behaviour, "Start") as System.Collections.IEnumerator;
                if (routine != null && behaviour.isActiveAndEnabled)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
        }

        private static void UpdatePhase()
        {
            foreach (Component component in AllComponents.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Messages.Call(behaviour, "Update");
                }
            }
        }

        private static void CoroutinePhase()
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.Ready)
                {
                    coroutine.Step();
                }
            }
            List<Coroutine> endOfFrame = Coroutines.FindAll(c => c.waitEndOfFrame && !c.done);
            foreach (Coroutine coroutine in endOfFrame)
            {
                if (!coroutine.done)
                {
                    coroutine.Step();
                }
            }
        }

        private static void DestroyPhase()
        {
            double now = Time.timeInternal + 1e-5;
            List<KeyValuePair<Object, double>> due = destroyQueue.FindAll(d => d.Value <= now);
            destroyQueue.RemoveAll(d => d.Value <= now);
            foreach (KeyValuePair<Object, double> item in due)
            {
                DestroyNow(item.Key);
            }
        }
        #endregion

        #region Lifecycle
        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeInternal + delay));
        }

        internal static void RunNextFrame(Action action)
        {
            nextFrameActions.Add(new KeyValuePair<int, Action>(Time.frameCountInternal, action));
        }

        /// <summary>
        /// The object's activeInHierarchy may have changed (was: its value before): Activate or Deactivate when it did.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        /// <summary>
        /// The object has become active in the hierarchy: Awake (once) and OnEnable for its behaviours, then its
        /// active children.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null || behaviour.destroyed)
                {
                    continue;
                }
                if (!go.activeInHierarchy)
                {
                    return;
                }
                AwakeAndEnable(behaviour);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (!child.destroyed && child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.enabledInternal && !behaviour.onEnableCalled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.onEnableCalled = true;
                Messages.Call(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Messages.Call(behaviour, "OnDisable");
            }
        }

        /// <summary>
        /// The object is no longer active in the hierarchy: its coroutines stop, OnDisable for it and its children.
        /// </summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour == null)
                {
                    continue;
                }
                StopCoroutines(behaviour);
                Disable(behaviour);
            }
            // Every child, even one that the OnDisable above has just hidden: each enabled behaviour
            // below gets its OnDisable (Disable skips those that never had OnEnable).
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void StopCoroutines(MonoBehaviour behaviour)
        {
            foreach (Coroutine coroutine in Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, behaviour))
                {
                    coroutine.done = true;
                }
            }
        }

        /// <summary>
        /// Destroys at once: OnDisable (when enabled) and OnDestroy (when awoken), then the object compares equal
        /// to null.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                Transform parent = go.transform.parentInternal;
                if (!ReferenceEquals(parent, null))
                {
                    parent.children.Remove(go.transform);
                }
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    StopCoroutines(behaviour);
                    Disable(behaviour);
                    if (behaviour.awoken)
                    {
                        Messages.Call(behaviour, "OnDestroy");
                    }
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Destroys every root object, and so every object, at once.
        /// </summary>
        internal static void DestroyAll()
        {
            foreach (GameObject go in AllObjects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentInternal, null))
                {
                    DestroyNow(go);
                }
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.awoken && !behaviour.destroyed)
                {
                    Messages.Call(behaviour, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
        }
        #endregion
    }
    #endregion

    #region Time
    public static class Time
    {
        internal static double timeInternal;
        /// <summary>
        /// The frame count stays internal in this stub, unlike Unity, where Time.frameCount is
        /// public.
        /// </summary>
        internal static int frameCountInternal;

        static Time()
        {
            timeScale = 1f;
        }

        /// <summary>
        /// The (scaled) seconds of this frame.
        /// </summary>
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// The (scaled) seconds since the start.
        /// </summary>
        public static float time
        {
            get { return (float)timeInternal; }
        }

        public static float timeScale { get; set; }

        internal static void ResetInternal()
        {
            timeInternal = 0;
            frameCountInternal = 0;
            deltaTime = 0f;
            timeScale = 1f;
        }
    }
    #endregion

    #region Input
    public enum KeyCode
    {
        /// <summary>
        /// Only these six of Unity's key codes exist in this stub, with the same numbers Unity
        /// gives them.
        /// </summary>
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        S = 115,
        KeypadEnter = 271
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Whether the key went down in this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            // Keys reach this stub only through PressKey, not from a keyboard, and there is no
            // GetKey or GetKeyUp as in Unity.
            return down.Contains(key);
        }

        /// <summary>
        /// Not Unity API: presses a key; it is down during the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void ResetInternal()
        {
            pressed.Clear();
            down.Clear();
        }
    }
    #endregion

    #region Debug
    /// <summary>
    /// Writes the game's log to stderr.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        private static void Write(string kind, object message)
        {
            Console.Error.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString()));
        }
    }
    #endregion
}
