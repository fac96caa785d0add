// Stands in for the Unity engine: UnityEngine.Object (destroyed objects compare equal to null, Destroy, Instantiate,
// FindObjectOfType) and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    #region Attributes
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }
    #endregion

    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        #region Data Members
        private string _name = string.Empty;
        internal bool destroyed;
        #endregion

        #region Properties
        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && component.gameObjectInternal != null)
                {
                    return component.gameObjectInternal.name;
                }
                return _name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && component.gameObjectInternal != null)
                {
                    component.gameObjectInternal.name = value;
                    return;
                }
                _name = value;
            }
        }
        #endregion

        #region Null Semantics
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
        #endregion

        #region Destroy
        /// <summary>
        /// Destroys the object at the end of the frame (or t seconds later).
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        /// <summary>
        /// The components of that type (subtypes too) on active objects, in creation order.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            // Only components are searched, so typeof(GameObject) gives an empty array here, while
            // Unity returns the active GameObjects.
            foreach (Component component in EngineLoop.AllComponents)
            {
                if (!component.destroyed && type.IsInstanceOfType(component) && component.gameObject.activeInHierarchy)
                {
                    result.Add(component);
                }
            }
            return result.ToArray();
        }
        #endregion

        #region Instantiate
        /// <summary>
        /// Clones a GameObject (with its children and components) or a component's GameObject. References
        /// inside the clone to objects of the cloned tree point to their clones.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            // An original that is neither a GameObject nor a Component leaves component null and
            // throws NullReferenceException here. Unity's Instantiate also clones other Objects,
            // such as ScriptableObject assets.
            GameObject source = go != null ? go : component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<GameObject, bool>> activeStates = new List<KeyValuePair<GameObject, bool>>();
            GameObject clone = CloneTree(source, map, activeStates);
            clone.name = source.name + "(Clone)";
            clone.transform.CopyWorldFrom(source.transform);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Cloner.CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            foreach (KeyValuePair<GameObject, bool> state in activeStates)
            {
                state.Key.activeSelfInternal = state.Value;
            }
            if (clone.activeInHierarchy)
            {
                EngineLoop.Activate(clone);
            }
            return go != null ? clone : map[component];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map,
            List<KeyValuePair<GameObject, bool>> activeStates)
        {
            GameObject clone = new GameObject(source.name);
            clone.activeSelfInternal = false;
            activeStates.Add(new KeyValuePair<GameObject, bool>(clone, source.activeSelf));
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyLocalFrom(source.transform);
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component copy = clone.AddComponentInternal(component.GetType());
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.gameObject, map, activeStates);
                childClone.transform.SetParentInternal(clone.transform);
            }
            return clone;
        }
        #endregion
    }

    /// <summary>
    /// Copies serialized fields (Unity's rules) from one object to another, mapping references into the cloned tree.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>
        /// Public or [SerializeField] instance fields that are not readonly or [NonSerialized], of the type and its
        /// bases below the engine's own base classes.
        /// </summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out fields))
                {
                    return fields;
                }
            }
            fields = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (!IsSerializableType(field.FieldType))
                    {
                        continue;
                    }
                    fields.Add(field);
                }
            }
            lock (fieldCache)
            {
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableType(element);
            }
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.GetCustomAttribute<SerializableAttribute>(false) != null && t.Namespace != "System"
                && !t.FullName.StartsWith("System.", StringComparison.Ordinal);
        }

        /// <summary>
        /// The element type of a T[] or List&lt;T&gt;; null for other types.
        /// </summary>
        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        internal static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
            }
            Behaviour behaviour = from as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)to).enabledInternal = behaviour.enabledInternal;
            }
        }

        /// <summary>
        /// The clone of an object of the cloned tree; any other object itself.
        /// </summary>
        internal static Object CloneOf(Object original, Dictionary<Object, Object> map)
        {
            Object clone;
            return map.TryGetValue(original, out clone) ? clone : original;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the clone here. Unity's serializer gives a cloned null
            // field of a [Serializable] class a new instance, and gives a null array or list field
            // an empty one.
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                return CloneOf(unityObject, map);
            }
            UnityEventBase unityEvent = value as UnityEventBase;
            if (unityEvent != null)
            {
                return unityEvent.CloneFor(map);
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || depth > 10)
            {
                return value;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            object result = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in SerializedFields(type))
            {
                field.SetValue(result, CopyValue(field.GetValue(value), map, depth + 1));
            }
            return result;
        }
    }
}
