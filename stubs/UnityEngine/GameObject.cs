// Stand-in for UnityEngine's GameObject (Unity engine): components, active state, tags, Find; plain, in-process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool inScene, bool rectTransform)
        {
            this.name = name;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.gameObject = this;
            transform = t;
            m_Components.Add(t);
            if (inScene)
            {
                EngineScene.AddObject(this);
            }
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, and null or empty becomes "Untagged". Unity rejects a
            // tag that is not defined in the project.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity only allows layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores the call here, whereas Unity throws
            // MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            EngineScene.OnActiveChanged(this, wasActive);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineScene.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found && !c.m_Destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.GetType().Name == type && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T found && !c.m_Destroyed)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (Component c in CollectInChildren(typeof(T), includeInactive))
            {
                result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return CollectInChildren(type, includeInactive).ToArray();
        }

        private List<Component> CollectInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(this, type, includeInactive, result);
            }
            return result;
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            foreach (Component c in go.m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    result.Add(c);
                }
            }
            foreach (Transform child in go.transform.m_Children)
            {
                if (includeInactive || child.gameObject.m_ActiveSelf)
                {
                    CollectInChildren(child.gameObject, type, includeInactive, result);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; !(t is null); t = t.m_Parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (!(c is null))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            for (Transform t = transform; !(t is null); t = t.m_Parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && EngineScene.SendMessageTo(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                List<GameObject> targets = new List<GameObject>();
                EngineScene.CollectTree(this, targets);
                foreach (GameObject go in targets)
                {
                    if (go.activeInHierarchy && EngineScene.SendMessageTo(go, methodName, parameter))
                    {
                        received = true;
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            return EngineScene.FindGameObject(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined simply gives an empty array in this stub, whereas Unity throws
        /// an exception.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in EngineScene.Objects)
            {
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
