// Stand-in for the Unity engine's object model (Object, GameObject, components, transforms): Unity can't run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool alive => !destroyed;

        static bool IsNull(Object o) => o is null || !o.alive;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Gives the bare name, unlike Unity, whose ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        /// <summary>The object itself, or the one a component is on.</summary>
        static GameObject GameObjectOf(Object o) => (o as GameObject) ?? (o as Component)?.gameObject;

        /// <summary>
        /// Awake and OnEnable run at the original's pose before position and rotation are set here,
        /// whereas in Unity they already see the given pose.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = GameObjectOf(copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Clones the whole tree; fields that point inside it are pointed at the copies, as Unity does.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, map);
            foreach (Object o in map.Values)
            {
                if (o is Component c)
                    Remap(c, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.Refresh();
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c.Clone();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            copy.transform = (Transform)map[source.transform];
            copy.transform.parentT = parent;
            copy.transform.children = new List<Transform>();
            parent?.children.Add(copy.transform);
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Every field, serialized or not, is copied and remapped, but lists keep pointing into the
        /// original tree; Unity copies only serialized fields and remaps lists too.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object n))
                        f.SetValue(c, n);
                    else if (v is Object[] array)
                    {
                        Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(array[i] is not null && map.TryGetValue(array[i], out Object e) ? e : array[i], i);
                        f.SetValue(c, copy);
                    }
                    else if (v is UnityEventBase ev)
                        f.SetValue(c, ev.Remapped(map));
                }
            }
        }

        /// <summary>
        /// Takes effect at the end of the frame; an asset such as a texture or sprite goes at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A component passed in takes its whole GameObject with it, unlike Unity, which
            // removes only that component.
            GameObject go = GameObjectOf(obj);
            if (go is not null)
                Engine.destroyQueue.Add(go);
            else if (obj is not null)
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObjectOf(obj).transform.root.gameObject.kept = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c));
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public Transform transform { get; internal set; }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy => activeSelf && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            all.Add(this);
        }

        public GameObject(string name = "New Game Object", params Type[] types) : this(name, true)
        {
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            foreach (Type t in types.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            (c as Behaviour)?.Sync(activeInHierarchy);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children.Where(t => t.gameObject.activeInHierarchy))
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Refresh();
        }

        /// <summary>
        /// Runs Awake, OnEnable or OnDisable where the tree's active state has changed.
        /// </summary>
        internal void Refresh()
        {
            bool active = activeInHierarchy && !destroyed;
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
                b.Sync(active);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Refresh();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                // A method that no script has is silently skipped, while Unity's default
                // RequireReceiver option logs an error.
                MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null)
                    Engine.Invoke(m, b, new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool alive => !destroyed && gameObject is not null && gameObject.alive;

        internal virtual Component Clone() => (Component)MemberwiseClone();

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                Sync(gameObject.activeInHierarchy);
            }
        }

        internal bool running => awoken && m_Enabled && alive && gameObject.activeInHierarchy;

        internal override Component Clone()
        {
            var b = (Behaviour)base.Clone();
            b.awoken = b.onEnabled = b.started = false;
            return b;
        }

        internal void Sync(bool active)
        {
            if (active && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
            }
            bool enable = active && m_Enabled && awoken;
            if (enable != onEnabled)
            {
                onEnabled = enable;
                Engine.Call(this, enable ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float waitUntil;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override Component Clone()
        {
            var b = (MonoBehaviour)base.Clone();
            b.coroutines = new List<Coroutine>();
            return b;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Nothing checks for an inactive object here, while Unity logs an error and does not
            // start the coroutine.
            var c = new Coroutine { routine = routine };
            if (Step(c))
                coroutines.Add(c);
            return c;
        }

        internal void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!Step(c))
                    coroutines.Remove(c);
            }
        }

        static bool Step(Coroutine c)
        {
            if (Time.time < c.waitUntil)
                return true;
            try
            {
                if (!c.routine.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            // Only WaitForSeconds delays; any other yielded value, a nested coroutine included,
            // resumes on the next step, while Unity waits for it to finish.
            if (c.routine.Current is WaitForSeconds w)
                c.waitUntil = Time.time + w.seconds;
            return true;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // Parent rotation and scale are ignored, so world position is just the parent's plus
            // the local offset, unlike Unity.
            get => parentT is null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT is null ? value : value - parentT.position;
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        internal Transform root => parentT is null ? this : parentT.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
                position = world;
            gameObject.Refresh();
        }

        public void SetAsFirstSibling()
        {
            // On a root object parentT is null and this throws, while Unity reorders the scene's
            // roots.
            parentT.children.Remove(this);
            parentT.children.Insert(0, this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Size is sizeDelta plus the parent's size times the anchors' spread; a root canvas has the screen's size.
        /// </summary>
        public Rect rect
        {
            get
            {
                // Here x and y stay 0, unlike Unity's pivot-based offset; a root rect gets the
                // screen's size only with anchors spanning 0 to 1, so with the default centred
                // anchors it is just sizeDelta.
                Vector2 parentSize = parentT is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                Vector2 spread = anchorMax - anchorMin;
                return new Rect(0, 0, sizeDelta.x + parentSize.x * spread.x, sizeDelta.y + parentSize.y * spread.y);
            }
        }
    }
}
