// Stand-in for the Unity engine's scene and message machinery (Unity engine): object lists, Awake/OnEnable/OnDisable/OnDestroy, Instantiate, Destroy, coroutines, Invoke, and the filling of empty serialized references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineScene
    {
        private const int WaitRunning = 0;
        private const int WaitNextFrame = 1;
        private const int WaitSeconds = 2;
        private const int WaitEndOfFrame = 3;
        private const int WaitFixed = 4;
        private const int WaitOther = 5;

        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<Component> s_Pending = new List<Component>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> s_FillFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_AllFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_DeepCopy = new Dictionary<Type, bool>();
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static bool s_Loading;
        private static int s_FillDepth;

        // ---- scene building ----

        internal static void AddObject(GameObject go)
        {
            go.m_InScene = true;
            Objects.Add(go);
        }

        internal static void BeginLoad()
        {
            s_Loading = true;
        }

        internal static void EndLoad()
        {
            for (int i = 0; i < s_Pending.Count; i++)
            {
                Fill(s_Pending[i]);
            }
            s_Loading = false;
            List<Component> pending = new List<Component>(s_Pending);
            s_Pending.Clear();
            foreach (Component c in pending)
            {
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
                {
                    Wake(c);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("componentType");
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    UseRectTransform(go);
                }
                return go.transform;
            }
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' to '" + go.name + "': it is abstract or not a Component.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAssignableFrom(type) && go.GetComponent(needed) is null)
                    {
                        AddComponent(go, needed);
                    }
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.gameObject = go;
            go.m_Components.Add(c);
            if (!go.m_InScene)
            {
                return c;
            }
            if (c is Behaviour b)
            {
                s_Behaviours.Add(b);
            }
            if (s_Loading)
            {
                s_Pending.Add(c);
                return c;
            }
            Fill(c);
            if (!c.m_Destroyed && go.activeInHierarchy)
            {
                Wake(c);
            }
            return c;
        }

        // Replaces the plain Transform of a GameObject by a RectTransform, keeping parent, children, sibling place and pose.
        internal static RectTransform UseRectTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = old as RectTransform;
            if (!(rt is null))
            {
                return rt;
            }
            rt = new RectTransform();
            rt.gameObject = go;
            rt.CopyPoseFrom(old);
            rt.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null))
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        // ---- lifecycle ----

        internal static void Wake(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed)
            {
                return;
            }
            c.m_Awoken = true;
            Call(c, "Awake");
            SendOnEnable(c);
        }

        private static void SendOnEnable(Component c)
        {
            if (c.m_OnEnableSent || c.m_Destroyed || !c.m_Awoken || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (c is Behaviour b && !b.m_Enabled)
            {
                return;
            }
            c.m_OnEnableSent = true;
            Call(c, "OnEnable");
        }

        private static void SendOnDisable(Component c)
        {
            if (c.m_OnEnableSent)
            {
                c.m_OnEnableSent = false;
                Call(c, "OnDisable");
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_Awoken || b.gameObject is null || !b.gameObject.m_InScene)
            {
                return;
            }
            if (b.m_Enabled)
            {
                SendOnEnable(b);
            }
            else
            {
                SendOnDisable(b);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || !go.m_InScene)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed || c is Transform)
                    {
                        continue;
                    }
                    if (now)
                    {
                        if (!c.gameObject.activeInHierarchy || (s_Loading && !c.m_Awoken))
                        {
                            continue;
                        }
                        if (c.m_Awoken)
                        {
                            SendOnEnable(c);
                        }
                        else
                        {
                            Wake(c);
                        }
                    }
                    else
                    {
                        SendOnDisable(c);
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb, co => true);
                        }
                    }
                }
            }
        }

        internal static void CollectTree(GameObject go, List<GameObject> into)
        {
            CollectTree(go, into, false);
        }

        private static void CollectTree(GameObject go, List<GameObject> into, bool onlyActiveSelf)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                if (!onlyActiveSelf || child.gameObject.m_ActiveSelf)
                {
                    CollectTree(child.gameObject, into, onlyActiveSelf);
                }
            }
        }

        internal static int RootIndex(Transform t)
        {
            int index = 0;
            foreach (GameObject go in Objects)
            {
                if (ReferenceEquals(go.transform, t))
                {
                    return index;
                }
                if (go.transform.m_Parent is null)
                {
                    index++;
                }
            }
            return 0;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_Destroys.Count - 1; i >= 0; i--)
                {
                    if (s_Destroys[i].Value <= Time.s_Time + 1e-6)
                    {
                        due.Add(s_Destroys[i].Key);
                        s_Destroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                due.Reverse();
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (!(go is null))
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (!(c is null))
            {
                SendOnDisable(c);
                if (c.m_Awoken)
                {
                    Call(c, "OnDestroy");
                }
                // No dependency check is made: Unity refuses to destroy a component that a
                // RequireComponent on another component of the same GameObject depends on, and
                // logs an error, while this removes it anyway.
                c.gameObject.m_Components.Remove(c);
                Forget(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    SendOnDisable(c);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed)
                    {
                        Call(c, "OnDestroy");
                    }
                }
            }
            go.transform.SetParentRaw(null);
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                Objects.Remove(g);
                foreach (Component c in g.m_Components)
                {
                    Forget(c);
                }
            }
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is Behaviour b)
            {
                s_Behaviours.Remove(b);
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        // ---- finding ----

        internal static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (GameObject go in Objects)
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool fromRoot = name[0] == '/';
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject go in Objects)
            {
                if (go.m_Destroyed || go.name != first || (fromRoot && !(go.transform.m_Parent is null)) || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                if (!(t is null) && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // ---- messages ----

        // argMode 0: a method without parameters; 1: one parameter preferred, none accepted; -1: none
        // preferred, one accepted.
        internal static MethodInfo FindMethod(Type type, string name, int argMode)
        {
            var key = (type, name, argMode);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
            }
            MethodInfo withNone = null;
            MethodInfo withOne = null;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == 0 && withNone == null)
                    {
                        withNone = m;
                    }
                    else if (count == 1 && withOne == null)
                    {
                        withOne = m;
                    }
                }
            }
            MethodInfo found = argMode == 0 ? withNone : (argMode == 1 ? (withOne ?? withNone) : (withNone ?? withOne));
            lock (s_Methods)
            {
                s_Methods[key] = found;
            }
            return found;
        }

        internal static object Call(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            return m == null ? null : Run(target, m, null);
        }

        private static object Run(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || c is Transform)
                {
                    continue;
                }
                MethodInfo m = FindMethod(c.GetType(), name, 1);
                if (m != null)
                {
                    received = true;
                    Run(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
                }
            }
            return received;
        }

        // ---- per-frame phases ----

        private static bool IsLive(Behaviour b)
        {
            return !b.m_Destroyed && b.m_Awoken && b.m_Enabled && b.gameObject.activeInHierarchy;
        }

        private static void EnsureStarted(Behaviour b)
        {
            if (b.m_Started)
            {
                return;
            }
            b.m_Started = true;
            object result = Call(b, "Start");
            if (result is IEnumerator routine && b is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        internal static void RunStarts()
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (IsLive(b))
                {
                    EnsureStarted(b);
                }
            }
        }

        internal static void RunPhase(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (!IsLive(b))
                {
                    continue;
                }
                EnsureStarted(b);
                MethodInfo m = FindMethod(b.GetType(), message, 0);
                if (m != null && IsLive(b))
                {
                    Run(b, m, null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.gameObject is null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            if (co.m_Done)
            {
                return;
            }
            co.m_WaitKind = WaitRunning;
            object current;
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    Finish(co);
                    return;
                }
                current = co.m_Routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(co);
                return;
            }
            if (co.m_Done)
            {
                return;
            }
            co.m_WaitFrame = Time.frameCount;
            if (current is WaitForSeconds seconds)
            {
                co.m_WaitKind = WaitSeconds;
                co.m_WaitUntil = Time.s_Time + seconds.m_Seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                co.m_WaitKind = WaitEndOfFrame;
            }
            else if (current is WaitForFixedUpdate)
            {
                co.m_WaitKind = WaitFixed;
            }
            else if (current is Coroutine other && !other.m_Done)
            {
                co.m_WaitKind = WaitOther;
                co.m_WaitingOn = other;
                other.m_Waiter = co;
            }
            else if (current is IEnumerator nested)
            {
                Coroutine child = new Coroutine();
                child.m_Owner = co.m_Owner;
                child.m_Routine = nested;
                child.m_Nested = true;
                child.m_Waiter = co;
                co.m_WaitKind = WaitOther;
                co.m_WaitingOn = child;
                s_Coroutines.Add(child);
                Step(child);
            }
            else
            {
                co.m_WaitKind = WaitNextFrame;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            Coroutine waiter = co.m_Waiter;
            if (waiter != null && !waiter.m_Done && ReferenceEquals(waiter.m_WaitingOn, co))
            {
                waiter.m_WaitingOn = null;
                Step(waiter);
            }
        }

        private static void Stop(Coroutine co)
        {
            if (co.m_Done)
            {
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
            if (co.m_WaitingOn != null && co.m_WaitingOn.m_Nested)
            {
                Stop(co.m_WaitingOn);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    Stop(co);
                }
            }
        }

        internal static void ResumeCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_WaitFrame >= Time.frameCount)
                {
                    continue;
                }
                if (co.m_WaitKind == WaitNextFrame || (co.m_WaitKind == WaitSeconds && Time.s_Time + 1e-6 >= co.m_WaitUntil))
                {
                    Step(co);
                }
            }
        }

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            int kind = endOfFrame ? WaitEndOfFrame : WaitFixed;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && co.m_WaitKind == kind)
                {
                    Step(co);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            InvokeEntry entry = new InvokeEntry();
            entry.Owner = owner;
            entry.Method = method;
            entry.Due = Time.s_Time + time;
            entry.Rate = rate;
            s_Invokes.Add(entry);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(entry) || Time.s_Time + 1e-6 < entry.Due)
                {
                    continue;
                }
                if (entry.Rate > 0f)
                {
                    entry.Due = Math.Max(entry.Due + entry.Rate, Time.s_Time + 1e-4);
                }
                else
                {
                    s_Invokes.Remove(entry);
                }
                if (entry.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(entry);
                    continue;
                }
                MethodInfo m = FindMethod(entry.Owner.GetType(), entry.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.");
                    continue;
                }
                Run(entry.Owner, m, null);
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool usePose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source is null && original is Component sourceComponent)
            {
                source = sourceComponent.gameObject;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source is null)
            {
                Object asset = (Object)s_MemberwiseClone.Invoke(original, null);
                // Every instance field of the asset is copied, serialized or not; Unity's
                // Instantiate of an asset carries over only its serialized fields.
                foreach (FieldInfo f in AllFields(original.GetType()))
                {
                    f.SetValue(asset, CopyValue(f.GetValue(original), map, 0));
                }
                asset.NewIdentity();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneGameObject(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyComponent(pair.Key, pair.Value, map);
            }
            Transform rt = root.transform;
            if (usePose)
            {
                rt.SetParentRaw(parent);
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (parent is null)
            {
                rt.m_LocalPosition = source.transform.position;
                rt.m_LocalRotation = source.transform.rotation;
            }
            else
            {
                rt.SetParentRaw(parent);
                if (worldPositionStays)
                {
                    rt.position = source.transform.position;
                    rt.rotation = source.transform.rotation;
                }
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                if (pair.Value is Behaviour b)
                {
                    s_Behaviours.Add(b);
                }
            }
            if (s_Loading)
            {
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    s_Pending.Add(pair.Value);
                }
            }
            else
            {
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    if (!pair.Value.m_Destroyed && pair.Value.gameObject.activeInHierarchy)
                    {
                        Wake(pair.Value);
                    }
                }
            }
            return (Object)map[original];
        }

        private static GameObject CloneGameObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name, true, source.transform is RectTransform);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            go.transform.CopyPoseFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneGameObject(child.gameObject, map, pairs);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static void CopyComponent(Component source, Component copy, Dictionary<object, object> map)
        {
            copy.hideFlags = source.hideFlags;
            if (source is Behaviour sb)
            {
                ((Behaviour)copy).m_Enabled = sb.m_Enabled;
            }
            foreach (FieldInfo f in CopyFields(source.GetType()))
            {
                f.SetValue(copy, CopyValue(f.GetValue(source), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is Type)
            {
                return value;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object || depth > 6)
            {
                return value;
            }
            if (value is Array array)
            {
                Array arrayCopy = (Array)array.Clone();
                map[value] = arrayCopy;
                Type element = t.GetElementType();
                if (array.Rank == 1 && !element.IsPrimitive && !element.IsEnum && element != typeof(string))
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    }
                }
                return arrayCopy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(t);
                map[value] = listCopy;
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map, depth + 1));
                }
                return listCopy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // The copy is a new dictionary holding the same keys and values; Unity does not
                // serialize dictionaries, so its Instantiate copies none of their content.
                object dictionaryCopy = Activator.CreateInstance(t, value);
                map[value] = dictionaryCopy;
                return dictionaryCopy;
            }
            if (!NeedsDeepCopy(t))
            {
                return value;
            }
            object copy = s_MemberwiseClone.Invoke(value, null);
            if (!t.IsValueType)
            {
                map[value] = copy;
            }
            // Every field of a nested plain object is copied, serialized or not, and an object
            // reached twice stays shared through the map; Unity's Instantiate copies only
            // serialized fields and gives each field that held a plain serializable object its own
            // separate copy.
            foreach (FieldInfo f in AllFields(t))
            {
                f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
            }
            return copy;
        }

        private static bool NeedsDeepCopy(Type t)
        {
            lock (s_DeepCopy)
            {
                if (s_DeepCopy.TryGetValue(t, out bool known))
                {
                    return known;
                }
            }
            bool result = false;
            bool candidate = IsUserSerializable(t) || (IsStubType(t) && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t));
            if (candidate)
            {
                if (!t.IsValueType)
                {
                    result = true;
                }
                else
                {
                    foreach (FieldInfo f in AllFields(t))
                    {
                        Type ft = f.FieldType;
                        if (!ft.IsPrimitive && !ft.IsEnum && (!ft.IsValueType || (ft != t && NeedsDeepCopy(ft))))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            lock (s_DeepCopy)
            {
                s_DeepCopy[t] = result;
            }
            return result;
        }

        // ---- the scene stand-in: filling empty serialized references ----

        internal static void Fill(Component c)
        {
            if (c.m_Destroyed || c is Transform || c.gameObject is null || !c.gameObject.m_InScene || s_FillDepth > 32)
            {
                return;
            }
            s_FillDepth++;
            try
            {
                FieldInfo[] fields = FillFields(c.GetType());
                // One component never gets the same object in two of its fields: two fields of one type mean two objects.
                HashSet<object> taken = new HashSet<object>(ReferenceEqualityComparer.Instance);
                foreach (FieldInfo f in fields)
                {
                    if (f.GetValue(c) is Component held)
                    {
                        taken.Add(held);
                    }
                }
                foreach (FieldInfo f in fields)
                {
                    object value = f.GetValue(c);
                    if (value == null)
                    {
                        // Unity leaves an unassigned GameObject, Transform, component or asset
                        // reference null after loading, but here one is found or created; a null
                        // string, array or List field becoming empty and a null plain serializable
                        // class field getting a new instance match what Unity's deserializer gives
                        // a component's own fields.
                        object made = MakeFor(f.FieldType, f.Name, c.gameObject, true, taken);
                        if (made != null)
                        {
                            f.SetValue(c, made);
                            taken.Add(made);
                        }
                    }
                    else if (!(value is Object) && IsUserSerializable(f.FieldType))
                    {
                        FillPlain(value, c.gameObject, taken);
                        if (f.FieldType.IsValueType)
                        {
                            f.SetValue(c, value);
                        }
                    }
                }
            }
            finally
            {
                s_FillDepth--;
            }
        }

        private static void FillPlain(object instance, GameObject owner, HashSet<object> taken)
        {
            foreach (FieldInfo f in AllFields(instance.GetType()))
            {
                if (IsSerializedField(f) && f.GetValue(instance) == null)
                {
                    object made = MakeFor(f.FieldType, f.Name, owner, false, taken);
                    if (made != null)
                    {
                        f.SetValue(instance, made);
                        taken.Add(made);
                    }
                }
            }
        }

        private static object MakeFor(Type type, string name, GameObject owner, bool allowPlainClass, HashSet<object> taken)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject))
            {
                return NewChild(name, owner, false);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return NewChild(name, owner, type == typeof(RectTransform)).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return MakeComponent(type, name, owner, taken);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return MakeAsset(type, name);
            }
            if (allowPlainClass && !type.IsValueType && IsUserSerializable(type))
            {
                object instance = CreateOrNull(type);
                if (instance != null)
                {
                    FillPlain(instance, owner, taken);
                }
                return instance;
            }
            return null;
        }

        // The game's own component types get the scene's existing object of that type (active first); the stand-in's
        // engine types (Text, Button, Image, SpriteRenderer...) always get a new one, as a scene holds many of them.
        private static Object MakeComponent(Type type, string name, GameObject owner, HashSet<object> taken)
        {
            if (!IsStubType(type) || type.IsAbstract)
            {
                Component existing = FindExisting(type, taken, false) ?? FindExisting(type, taken, true);
                if (!(existing is null))
                {
                    return existing;
                }
            }
            if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
            {
                return null;
            }
            return AddComponent(NewChild(name, owner, false), type);
        }

        private static Component FindExisting(Type type, HashSet<object> taken, bool inactive)
        {
            foreach (GameObject go in Objects)
            {
                if (go.m_Destroyed || go.activeInHierarchy == inactive)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && !taken.Contains(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        internal static Object MakeAsset(Type type, string name)
        {
            if (type == typeof(TextAsset) || type == typeof(Object) || type.IsAbstract)
            {
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : CreateOrNull(type) as Object;
            if (!(asset is null))
            {
                asset.name = name;
            }
            return asset;
        }

        private static GameObject NewChild(string name, GameObject owner, bool rectTransform)
        {
            GameObject go = new GameObject(name, true, rectTransform || owner.transform is RectTransform);
            go.transform.SetParentRaw(owner.transform);
            return go;
        }

        private static object CreateOrNull(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (Exception e) when (e is MissingMethodException || e is TargetInvocationException || e is MemberAccessException)
            {
                return null;
            }
        }

        // ---- field tables ----

        private static bool IsStubType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
        }

        private static bool IsUserSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || t.IsArray)
            {
                return false;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
            {
                return false;
            }
            string ns = t.Namespace ?? "";
            return t.Assembly != typeof(object).Assembly && !ns.StartsWith("System", StringComparison.Ordinal);
        }

        private static bool IsSerializableType(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            }
            return (IsStubType(t) && t.IsValueType) || IsUserSerializable(t);
        }

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, false);
        }

        private static FieldInfo[] AllFields(Type type)
        {
            lock (s_AllFields)
            {
                if (s_AllFields.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (!f.IsLiteral)
                    {
                        fields.Add(f);
                    }
                }
            }
            FieldInfo[] result = fields.ToArray();
            lock (s_AllFields)
            {
                s_AllFields[type] = result;
            }
            return result;
        }

        // Fields that Instantiate copies: every field the stand-in's own types declare, and the serialized fields of the game's types.
        private static FieldInfo[] CopyFields(Type type)
        {
            if (!s_CopyFields.TryGetValue(type, out FieldInfo[] result))
            {
                result = Array.FindAll(AllFields(type), f => IsStubType(f.DeclaringType) || IsSerializedField(f));
                s_CopyFields[type] = result;
            }
            return result;
        }

        // Fields that the scene stand-in fills: the serialized fields that the game's types declare.
        private static FieldInfo[] FillFields(Type type)
        {
            if (!s_FillFields.TryGetValue(type, out FieldInfo[] result))
            {
                result = Array.FindAll(AllFields(type), f => !IsStubType(f.DeclaringType) && IsSerializedField(f));
                s_FillFields[type] = result;
            }
            return result;
        }

        // ---- reset ----

        internal static void Reset()
        {
            // As a scene unload: every live component hears OnDisable, then OnDestroy.
            List<Component> live = Objects.Where(go => !go.m_Destroyed).SelectMany(go => go.m_Components).ToList();
            live.ForEach(SendOnDisable);
            live.Where(c => c.m_Awoken && !c.m_Destroyed).ToList().ForEach(c => Call(c, "OnDestroy"));
            foreach (GameObject go in Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            Objects.Clear();
            s_Behaviours.Clear();
            s_Pending.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Loading = false;
            s_FillDepth = 0;
        }
    }
}
