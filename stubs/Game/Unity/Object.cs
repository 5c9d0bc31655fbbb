// Stand-in for Unity's engine core (UnityEngine): objects, game objects, components and the frame loop.
// Only what the plugin uses; Instantiate copies components and their [Serializable] data as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private bool m_destroyed;

        private string m_name = "";

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copy(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Copy(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Copy(original, null);
            Transform t = copy is GameObject go ? go.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        /// <summary>
        /// Destroys at once, so the object tests false and OnDestroy has run before this returns;
        /// Unity waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToList())
                {
                    Destroy(child.gameObject);
                }
                go.transform.SetParent(null);
                foreach (Component c in go.m_components.ToList())
                {
                    Destroy(c);
                }
                Engine.s_objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject?.m_components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    // Called for any MonoBehaviour, even one that was never awoken; Unity calls
                    // OnDestroy only on objects that were once active.
                    Engine.Call(mb, "OnDestroy");
                }
            }
            obj.m_destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        // The active objects' (no prefabs, nothing inactive), as Unity's.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, and the Transform is not among them, so GameObject or
            // Transform as T gives an empty array, unlike Unity.
            return Engine.s_objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_components).OfType<T>().ToArray();
        }

        private static Object Copy(Object original, Transform parent)
        {
            if (original is GameObject go)
            {
                var map = new Dictionary<object, object>();
                GameObject copy = CopyTree(go, map);
                foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component).ToList())
                {
                    CopySerialized(pair.Key, pair.Value, map);
                }
                copy.name = go.name + "(Clone)";
                copy.transform.SetParent(parent, false);
                copy.Awaken();
                return copy;
            }
            if (original is Component comp)
            {
                return ((GameObject)Copy(comp.gameObject, parent)).GetComponent(comp.GetType());
            }
            Object o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopySerialized(original, o, new Dictionary<object, object>());
            o.name = original.name + "(Clone)";
            return o;
        }

        private static GameObject CopyTree(GameObject go, Dictionary<object, object> map)
        {
            var copy = new GameObject(go.name, true);
            copy.m_active = go.m_active;
            copy.layer = go.layer;
            map[go] = copy;
            foreach (Component c in go.m_components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                if (!(c is Transform))
                {
                    copy.m_components.Add(cc);
                }
                map[c] = cc;
            }
            copy.transform.localPosition = go.transform.localPosition;
            copy.transform.localRotation = go.transform.localRotation;
            copy.transform.localScale = go.transform.localScale;
            foreach (Transform child in go.transform.m_children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Unity makes fresh objects, copies their serialized data by value and points references into the
        // copied tree at the copies.
        private static void CopySerialized(object source, object target, Dictionary<object, object> map)
        {
            if (source is Behaviour b)
            {
                ((Behaviour)target).enabled = b.enabled;
            }
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Transform) || t == typeof(GameObject))
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized are copied too; Unity leaves them at the
                    // values the new object's constructor gave.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            // The map keeps two fields that pointed at one serializable object pointing at one
            // copy; Unity serializes such objects inline, so each field gets a copy of its own.
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (!type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                map[value] = copy;
                CopySerialized(copy, copy, map);
                return copy;
            }
            // Any other value comes back as it is: a Dictionary is then shared with the original,
            // where Unity leaves the copy's own initializer value, and lists or tree references
            // inside a struct are neither copied nor remapped.
            return value;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        private readonly bool m_scene;
        private readonly Transform m_transform;

        public int layer;

        public GameObject(string name) : this(name, true)
        {
        }

        // A GameObject that is not live is an asset (a prefab in a bundle): outside the scene, never awake.
        internal GameObject(string name, bool live)
        {
            this.name = name;
            m_scene = live;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            if (live)
            {
                Engine.s_objects.Add(this);
            }
        }

        public Transform transform => m_transform;

        public bool activeSelf => m_active;

        public bool activeInHierarchy => m_active && (m_transform.parent == null ? m_scene : m_transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_active = value;
            // Only Awake runs on activation; this stub never calls OnEnable or OnDisable, which
            // Unity calls on activation, on deactivation and when enabled changes.
            if (!was && activeInHierarchy)
            {
                Awaken();
            }
        }

        internal void Awaken()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in m_components.OfType<MonoBehaviour>().ToList())
            {
                mb.Awaken();
            }
            foreach (Transform child in m_transform.m_children.ToList())
            {
                child.gameObject.Awaken();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.Awaken();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return type.IsInstanceOfType(m_transform) ? m_transform : m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            // The Transform is not in m_components, so asking for Transform finds none here, while
            // Unity returns every transform in the tree.
            var list = new List<T>(m_components.OfType<T>());
            foreach (Transform child in m_transform.m_children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too; Unity's GetComponentInParent skips inactive game
            // objects unless asked to include them.
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject?.transform;

        // As in Unity, a component's name is its game object's.
        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set
            {
                if (m_gameObject != null)
                {
                    m_gameObject.name = value;
                }
                base.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
    }

    public class YieldInstruction
    {
    }

    public class MonoBehaviour : Behaviour
    {
        private bool m_awake;
        internal bool m_started;

        internal void Awaken(bool callAwake = true)
        {
            if (m_awake)
            {
                return;
            }
            m_awake = true;
            Engine.s_behaviours.Add(this);
            if (callAwake)
            {
                Engine.Call(this, "Awake");
            }
        }

        // Runs the routine through at once, as the plugin's routines finish within their frame here.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Run(routine);
            return new Coroutine();
        }

        /// <summary>
        /// Does nothing; Unity stops the behaviour's running coroutines, but here none outlives
        /// StartCoroutine.
        /// </summary>
        public void StopAllCoroutines()
        {
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.s_invokes.Add(new Engine.Invocation { m_target = this, m_method = methodName, m_next = Time.time + time, m_rate = repeatRate });
        }
    }

    // Stand-in only (no Unity type): the engine's player loop, driven by the host.
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();

        internal class Invocation
        {
            public MonoBehaviour m_target;
            public string m_method;
            public float m_next;
            public float m_rate;
        }

        public static int Frame { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!s_methods.TryGetValue((type, method), out MethodInfo mi))
            {
                for (Type t = type; t != null && mi == null; t = t.BaseType)
                {
                    mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                }
                s_methods[(type, method)] = mi;
            }
            try
            {
                mi?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Stand-in only: a prefab as the game's files hold it (outside the scene, never awake), for the host that
        // loads the game's data.
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false);
        }

        // Stand-in only: the behaviour counts as awake without its Awake being called, for a start that
        // begins behind a check that runs there.
        public static void SkipAwake(MonoBehaviour behaviour)
        {
            behaviour.Awaken(false);
        }

        public static void Run(IEnumerator routine)
        {
            try
            {
                while (routine.MoveNext())
                {
                    // A yielded IEnumerator is run through and an AsyncOperation is waited on; any
                    // other value, null included, goes straight on, with no wait for a frame or
                    // for time as in Unity.
                    if (routine.Current is IEnumerator inner)
                    {
                        Run(inner);
                    }
                    else if (routine.Current is AsyncOperation op)
                    {
                        op.Wait();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // One frame: Start for new behaviours, then Update, FixedUpdate and LateUpdate of the enabled ones.
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.fixedDeltaTime = deltaTime;
            Time.time += deltaTime;
            Frame++;
            // FixedUpdate runs once a frame, after Update, with fixedDeltaTime set to the frame's
            // time; Unity runs it before Update, zero or more times a frame, on its own fixed
            // step.
            foreach (string step in new[] { "Start", "Update", "FixedUpdate", "LateUpdate" })
            {
                foreach (MonoBehaviour mb in s_behaviours.ToList())
                {
                    if (!mb || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (step == "Start")
                    {
                        if (!mb.m_started)
                        {
                            mb.m_started = true;
                            Call(mb, "Start");
                        }
                    }
                    else
                    {
                        Call(mb, step);
                    }
                }
            }
            foreach (Invocation i in s_invokes.ToList())
            {
                if (!i.m_target || !i.m_target.gameObject.activeInHierarchy || i.m_next > Time.time)
                {
                    continue;
                }
                if (i.m_rate < 0f)
                {
                    s_invokes.Remove(i);
                }
                i.m_next += i.m_rate;
                Call(i.m_target, i.m_method);
            }
            s_behaviours.RemoveAll(mb => !mb);
            s_invokes.RemoveAll(i => !i.m_target);
        }
    }
}
