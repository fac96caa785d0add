// Stands in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Base of the events. Listeners stand for the ones a scene author sets in the editor: on Instantiate they are
    /// copied to the clone, and a listener on an object of the cloned tree (or a lambda that captured one) calls
    /// the clone's object instead.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal abstract UnityEventBase CloneFor(Dictionary<Object, Object> map);

        internal static Delegate Remap(Delegate listener, Dictionary<Object, Object> map)
        {
            object target = listener.Target;
            object mapped = target == null ? null : RemapTarget(target, map, 0);
            return ReferenceEquals(mapped, target) ? listener : Delegate.CreateDelegate(listener.GetType(), mapped, listener.Method);
        }

        /// <summary>
        /// The object itself, its clone, or for a lambda's captured variables a copy of them with cloned objects
        /// in place of the originals.
        /// </summary>
        private static object RemapTarget(object target, Dictionary<Object, Object> map, int depth)
        {
            Object unityObject = target as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object clone;
                return map.TryGetValue(unityObject, out clone) ? clone : target;
            }
            Delegate nested = target as Delegate;
            if (nested != null)
            {
                return nested.Target == null || depth > 4 ? nested : Remap(nested, map);
            }
            Type type = target.GetType();
            if (depth > 4 || !type.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return target;
            }
            object copy = null;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(target);
                object remapped = value == null ? null : RemapTarget(value, map, depth + 1);
                if (!ReferenceEquals(remapped, value))
                {
                    if (copy == null)
                    {
                        copy = memberwiseClone.Invoke(target, null);
                    }
                    field.SetValue(copy, remapped);
                }
            }
            return copy ?? target;
        }
    }

    /// <summary>
    /// An event without arguments; listeners run in the order they were added.
    /// </summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            foreach (Delegate single in call.GetInvocationList())
            {
                listeners.Add((UnityAction)single);
            }
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }

        internal override UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction listener in listeners)
            {
                copy.listeners.Add((UnityAction)Remap(listener, map));
            }
            return copy;
        }
    }

    /// <summary>
    /// An event with one argument; listeners run in the order they were added.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            foreach (Delegate single in call.GetInvocationList())
            {
                listeners.Add((UnityAction<T0>)single);
            }
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }

        internal override UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction<T0> listener in listeners)
            {
                copy.listeners.Add((UnityAction<T0>)Remap(listener, map));
            }
            return copy;
        }
    }
}
