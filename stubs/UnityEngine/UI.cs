// Stand-in for Unity's UI, events, event system and scene manager (UnityEngine.UI, .Events, .EventSystems, .SceneManagement): Unity can't run here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        /// <summary>The stand-in's own: a call without arguments, as the Inspector can wire to any event.</summary>
        public void AddPersistentListener(UnityAction call) => calls.Add(call);

        protected void Call(object[] args)
        {
            foreach (Delegate d in calls.ToArray())
                Engine.Invoke(d.Method, d.Target, d.Method.GetParameters().Length == 0 ? null : args);
        }

        /// <summary>A copy whose calls on objects of a cloned tree go to their copies.</summary>
        internal UnityEventBase Remapped(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            // Listeners added with AddListener are carried into the copy too, while Unity's
            // Instantiate keeps only persistent listeners.
            copy.calls = calls.Select(d => d.Target is Object o && map.TryGetValue(o, out Object n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke() => Call(null);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0) => Call(new object[] { arg0 });
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f) };
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Constraint constraint;
        /// <summary>
        /// Nothing here arranges the children, unlike Unity's grid, which places them by these
        /// settings.
        /// </summary>
        public int constraintCount = 1;
        public Vector2 spacing;
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// Gives the rect's own width rather than asking layout elements such as Text for their
        /// preferred size, as Unity does.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) => rect.rect.width;

        public static float GetPreferredHeight(RectTransform rect) => rect.rect.height;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// Always set here, while in Unity it stays null until an EventSystem is enabled.
        /// </summary>
        public static EventSystem current = new EventSystem();

        /// <summary>No UI is drawn over the board here.</summary>
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;
        internal float doneAt;

        public bool isDone { get; internal set; }
    }

}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        /// <summary>The stand-in's own: the host registers what a scene holds.</summary>
        public static void Register(string name, Action build) => scenes[name] = build;

        /// <summary>Drops what is not kept by DontDestroyOnLoad and builds the scene.</summary>
        public static void LoadScene(string name)
        {
            // Teardown and building happen at once here, while Unity finishes a LoadScene on the
            // next frame; an unregistered name throws KeyNotFoundException.
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parentT is null && !g.kept).ToArray())
                Engine.DestroyNow(go);
            scenes[name]();
        }

        /// <summary>The load takes a simulated second, as a scene's assets would.</summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation { scene = name, doneAt = Time.time + 1f };
            loading.Add(op);
            return op;
        }

        internal static void Tick()
        {
            foreach (AsyncOperation op in loading.Where(o => Time.time >= o.doneAt).ToArray())
            {
                loading.Remove(op);
                LoadScene(op.scene);
                op.isDone = true;
            }
        }
    }
}
