// Stands in for the Unity engine: Behaviour, MonoBehaviour (coroutines), the yield instructions, and the calling
// of script messages (Awake, Start, Update...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    #region Behaviour
    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledInternal = true;

        /// <summary>
        /// Enabling calls OnEnable and disabling OnDisable, when the object is active. Coroutines keep running.
        /// </summary>
        public bool enabled
        {
            get { return enabledInternal; }
            set
            {
                if (enabledInternal == value)
                {
                    return;
                }
                enabledInternal = value;
                MonoBehaviour behaviour = this as MonoBehaviour;
                if (behaviour == null || destroyed || !gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    EngineLoop.AwakeAndEnable(behaviour);
                }
                else
                {
                    EngineLoop.Disable(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledInternal && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Base of the game's scripts. The engine calls their messages (private ones too) and runs their coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        #region Data Members
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;
        #endregion

        /// <summary>
        /// Logs the message (Debug.Log).
        /// </summary>
        public static void print(object message)
        {
            Debug.Log(message);
        }

        #region Coroutines
        /// <summary>
        /// Runs the routine at once up to its first yield, then once a frame as its yields allow. Only on an
        /// active object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineNamed(routine, null);
        }

        /// <summary>
        /// Starts the coroutine method of that name (private ones too), with an optional argument.
        /// StopCoroutine(methodName) stops it.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Messages.FindForSend(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new object[] { value } : null);
            return StartCoroutineNamed(routine, methodName);
        }

        private Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>
        /// Stops the coroutines of this behaviour started by that method name.
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in EngineLoop.Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, this) && coroutine.methodName == methodName)
                {
                    coroutine.done = true;
                }
            }
        }

        /// <summary>
        /// Stops every coroutine of this behaviour.
        /// </summary>
        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineLoop.Coroutines)
            {
                if (ReferenceEquals(coroutine.owner, this))
                {
                    coroutine.done = true;
                }
            }
        }
        #endregion
    }
    #endregion

    #region Yield Instructions
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Resumes the coroutine once that many (scaled) seconds have passed, at the earliest on the next frame.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Resumes the coroutine at the end of the frame, after the other coroutines.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Something a coroutine can wait for until it is done (WWW, AsyncOperation).
    /// </summary>
    internal interface IAsyncWait
    {
        bool Finished { get; }
    }

    /// <summary>
    /// An operation that finishes later (a scene load, a web request); a coroutine can yield it.
    /// </summary>
    public class AsyncOperation : YieldInstruction, IAsyncWait
    {
        internal float progressInternal;
        internal bool doneInternal;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        /// <summary>
        /// For a scene load, activation waits (at progress 0.9) while this is false.
        /// </summary>
        public bool allowSceneActivation { get; set; }

        public float progress
        {
            get { return IsDoneNow() ? 1f : progressInternal; }
        }

        public bool isDone
        {
            get { return IsDoneNow(); }
        }

        internal virtual bool IsDoneNow()
        {
            return doneInternal;
        }

        bool IAsyncWait.Finished
        {
            get { return IsDoneNow(); }
        }
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// A running coroutine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        #region Data Members
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal bool done;
        internal bool waitEndOfFrame;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int resumeFrame;
        private double resumeTime;
        private IAsyncWait waitOn;
        #endregion

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        /// <summary>
        /// Whether the coroutine may go on in this frame's coroutine step.
        /// </summary>
        internal bool Ready
        {
            get
            {
                if (done || waitEndOfFrame || Time.frameCountInternal < resumeFrame || Time.timeInternal + 1e-5 < resumeTime)
                {
                    return false;
                }
                return waitOn == null || waitOn.Finished;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield.
        /// </summary>
        internal void Step()
        {
            waitEndOfFrame = false;
            waitOn = null;
            resumeTime = 0;
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(current);
                return;
            }
        }

        private void Wait(object instruction)
        {
            resumeFrame = Time.frameCountInternal + 1;
            WaitForSeconds seconds = instruction as WaitForSeconds;
            if (seconds != null)
            {
                resumeTime = Time.timeInternal + seconds.seconds;
            }
            else if (instruction is WaitForEndOfFrame)
            {
                waitEndOfFrame = true;
            }
            else
            {
                waitOn = instruction as IAsyncWait;
            }
        }
    }
    #endregion

    #region Messages
    /// <summary>
    /// Finds and calls script messages by name, private ones too, as the engine does.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// The method of that name with that many parameters, on the type or its bases below MonoBehaviour.
        /// </summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            MethodInfo found;
            lock (cache)
            {
                if (cache.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters)
                    {
                        found = method;
                        break;
                    }
                }
            }
            lock (cache)
            {
                cache[key] = found;
            }
            return found;
        }

        /// <summary>
        /// A one-parameter method that takes the value, else a method without parameters.
        /// </summary>
        internal static MethodInfo FindForSend(Type type, string name, object value)
        {
            MethodInfo method = Find(type, name, 1);
            if (method != null)
            {
                Type parameterType = method.GetParameters()[0].ParameterType;
                bool fits = value == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(value);
                if (fits)
                {
                    return method;
                }
            }
            return Find(type, name, 0);
        }

        /// <summary>
        /// Calls the method; an exception is logged (the caller goes on), as in the engine.
        /// </summary>
        internal static object Invoke(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>
        /// Calls the message of that name that takes these arguments, when the behaviour has one.
        /// </summary>
        internal static object Call(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            return method == null ? null : Invoke(target, method, args);
        }
    }
    #endregion
}
