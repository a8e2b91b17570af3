// Stand-in for the Unity engine: Component (anything attached to a GameObject) and Behaviour (a
// component that can be enabled and disabled). Lookups go through the owning GameObject.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Component, this stub has no SendMessage, BroadcastMessage, TryGetComponent or
    /// GetComponentsInParent. Each lookup here only forwards to the owning GameObject.
    /// </summary>
    public class Component : Object
    {
        // Set by the engine just before it constructs a component, so the component knows its owner
        // from its constructor on (components are only created through AddComponent).
        [ThreadStatic] internal static GameObject constructingOwner;

        internal GameObject owner;

        public Component()
        {
            owner = constructingOwner;
            constructingOwner = null;
        }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner != null ? owner.transformComponent : null; } }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        internal override string GetName()
        {
            return owner != null ? owner.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (owner != null) owner.name = value;
            else base.SetName(value);
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return owner.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return !isDestroyed && m_Enabled && owner != null && owner.activeInHierarchy; }
        }
    }
}
