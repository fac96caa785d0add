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
    /// copied to the clone, and a listener on an object of the cloned tree (or a lambda that captured one, also
    /// through another delegate it captured) calls the clone's object instead.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal abstract UnityEventBase CloneFor(Dictionary<Object, Object> map);

        internal static Delegate Remap(Delegate listener, Dictionary<Object, Object> map)
        {
            HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            if (!Reaches(listener, map, visited, 0))
            {
                return listener;
            }
            return (Delegate)Copy(listener, map, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        /// <summary>
        /// Whether an object of the cloned tree is the listener's target or among a lambda's captured variables.
        /// </summary>
        private static bool Reaches(object value, Dictionary<Object, Object> map, HashSet<object> visited, int depth)
        {
            if (value == null || depth > 6 || !visited.Add(value))
            {
                return false;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                return map.ContainsKey(unityObject);
            }
            Delegate listener = value as Delegate;
            if (listener != null)
            {
                foreach (Delegate single in listener.GetInvocationList())
                {
                    if (Reaches(single.Target, map, visited, depth + 1))
                    {
                        return true;
                    }
                }
                return false;
            }
            if (!IsClosure(value.GetType()))
            {
                return false;
            }
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (Reaches(field.GetValue(value), map, visited, depth + 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The value with cloned objects in place of the originals: delegates and lambdas' captured variables are
        /// copied, engine objects of the cloned tree replaced by their clones.
        /// </summary>
        private static object Copy(object value, Dictionary<Object, Object> map, Dictionary<object, object> copies)
        {
            if (value == null)
            {
                return null;
            }
            object done;
            if (copies.TryGetValue(value, out done))
            {
                return done;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                return Cloner.CloneOf(unityObject, map);
            }
            Delegate listener = value as Delegate;
            if (listener != null)
            {
                Delegate result = null;
                foreach (Delegate single in listener.GetInvocationList())
                {
                    object target = Copy(single.Target, map, copies);
                    Delegate copy = ReferenceEquals(target, single.Target) ? single : Delegate.CreateDelegate(single.GetType(), target, single.Method);
                    result = Delegate.Combine(result, copy);
                }
                copies[value] = result;
                return result;
            }
            if (!IsClosure(value.GetType()))
            {
                return value;
            }
            object closure = memberwiseClone.Invoke(value, null);
            copies[value] = closure;
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                field.SetValue(closure, Copy(field.GetValue(value), map, copies));
            }
            return closure;
        }

        private static bool IsClosure(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(CompilerGeneratedAttribute), false);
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
