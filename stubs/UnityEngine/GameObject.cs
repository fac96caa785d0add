// Stands in for the Unity engine: GameObject, Component and Transform/RectTransform (hierarchy, activation,
// component lookup, positions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    #region GameObject
    /// <summary>
    /// An object of the scene: a name, a Transform, components, and an active flag.
    /// </summary>
    public sealed class GameObject : Object
    {
        #region Data Members
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfInternal = true;
        private readonly Transform _transform;
        private string _tag = "Untagged";
        #endregion

        #region Constructors
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, unlike Unity, where only UI objects
            // have one and others get a plain Transform.
            _transform = new RectTransform();
            _transform.gameObjectInternal = this;
            components.Add(_transform);
            EngineLoop.AllObjects.Add(this);
            EngineLoop.AllComponents.Add(_transform);
        }
        #endregion

        #region Properties
        public Transform transform
        {
            get { return _transform; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is taken as a tag in this stub, unlike Unity, which throws when the tag
            // is not defined.
            set { _tag = value; }
        }

        public bool activeSelf
        {
            get { return activeSelfInternal; }
        }

        /// <summary>
        /// Active itself and all its parents.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parentInternal)
                {
                    if (!t.gameObjectInternal.activeSelfInternal)
                    {
                        return false;
                    }
                }
                return !destroyed;
            }
        }
        #endregion

        #region Activation
        /// <summary>
        /// Activates or deactivates the object: Awake/OnEnable or OnDisable for it and its children, as their
        /// activeInHierarchy changes. Deactivation stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelfInternal == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfInternal = value;
            EngineLoop.ActiveChanged(this, was);
        }
        #endregion

        #region Components
        /// <summary>
        /// Adds a component; on an active object its Awake and OnEnable run at once.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return componentType.IsInstanceOfType(_transform) ? _transform : null;
            }
            Component component = AddComponentInternal(componentType);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && activeInHierarchy)
            {
                EngineLoop.AwakeAndEnable(behaviour);
            }
            return component;
        }

        internal Component AddComponentInternal(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObjectInternal = this;
            components.Add(component);
            EngineLoop.AllComponents.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T)
                {
                    found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Depth first: this object, then its children; inactive objects only with includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in _transform.children.ToArray())
            {
                if (!child.destroyed)
                {
                    found = child.gameObjectInternal.GetComponentInChildren<T>(includeInactive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }
        #endregion

        #region Messages
        /// <summary>
        /// The first active object with that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.AllObjects.ToArray())
            {
                // Only the whole name is compared here, unlike Unity, where a name containing '/'
                // is followed as a path through the hierarchy.
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the method of that name (private ones too) on every MonoBehaviour of this active object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component component in components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour == null)
                    {
                        continue;
                    }
                    MethodInfo method = Messages.FindForSend(behaviour.GetType(), methodName, value);
                    if (method != null)
                    {
                        received = true;
                        Messages.Invoke(behaviour, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
        #endregion
    }
    #endregion

    #region Component
    /// <summary>
    /// Something attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObjectInternal;

        public GameObject gameObject
        {
            get { return gameObjectInternal; }
        }

        public Transform transform
        {
            get { return gameObjectInternal == null ? null : gameObjectInternal.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObjectInternal.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectInternal.GetComponentInChildren<T>(includeInactive);
        }
    }
    #endregion

    #region Transform
    /// <summary>
    /// Position, rotation and scale in a hierarchy; enumerates its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        #region Data Members
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        #endregion

        #region Hierarchy
        public Transform parent
        {
            // Read-only in this stub; Unity's Transform.parent also has a setter.
            get { return parentInternal; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Moves this transform under p (null: the scene root), keeping its world position, rotation and scale
        /// when worldPositionStays, its local ones otherwise. Activation follows the new parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, this))
            {
                return;
            }
            for (Transform t = p; !ReferenceEquals(t, null); t = t.parentInternal)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: a transform can't become a child of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool was = gameObjectInternal.activeInHierarchy;
            SetParentInternal(p == null ? null : p);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = ReferenceEquals(parentInternal, null) ? worldScale : Divide(worldScale, parentInternal.lossyScale);
            }
            EngineLoop.ActiveChanged(gameObjectInternal, was);
        }

        internal void SetParentInternal(Transform p)
        {
            if (!ReferenceEquals(parentInternal, null))
            {
                parentInternal.children.Remove(this);
            }
            parentInternal = p;
            if (!ReferenceEquals(p, null))
            {
                p.children.Add(this);
            }
        }

        public void SetAsLastSibling()
        {
            if (!ReferenceEquals(parentInternal, null))
            {
                parentInternal.children.Remove(this);
                parentInternal.children.Add(this);
            }
        }

        /// <summary>
        /// Enumerates the children (a snapshot, so destroying or moving them while enumerating is safe).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
        #endregion

        #region Position Rotation Scale
        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            // Read-only in this stub, unlike Unity, where localEulerAngles can be set.
            get { return _localRotation.eulerAngles; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentInternal, null) ? _localPosition : parentInternal.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(parentInternal, null) ? value : parentInternal.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Internal in this stub, so game code can't reach it, unlike Unity, where rotation is
        /// public.
        /// </summary>
        internal Quaternion rotation
        {
            get { return ReferenceEquals(parentInternal, null) ? _localRotation : parentInternal.rotation * _localRotation; }
            set { _localRotation = ReferenceEquals(parentInternal, null) ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Internal in this stub; Unity's lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return ReferenceEquals(parentInternal, null) ? _localScale : Vector3.Scale(parentInternal.lossyScale, _localScale); }
        }

        /// <summary>
        /// Rotates by Euler angles (degrees) about the local axes.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            _localRotation = _localRotation * Quaternion.Euler(eulers);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localRotation * Vector3.Scale(_localScale, point) + _localPosition;
            return ReferenceEquals(parentInternal, null) ? p : parentInternal.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = ReferenceEquals(parentInternal, null) ? point : parentInternal.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        internal void CopyLocalFrom(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }

        internal void CopyWorldFrom(Transform source)
        {
            _localPosition = source.position;
            _localRotation = source.rotation;
        }
        #endregion
    }

    /// <summary>
    /// The transform of UI objects (every object has one here).
    /// </summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// Nothing is laid out here: every rect is 100 by 100.
        /// </summary>
        public Vector2 sizeDelta
        {
            // No setter in this stub, unlike Unity, where sizeDelta can be set.
            get { return new Vector2(100f, 100f); }
        }
    }
    #endregion
}
