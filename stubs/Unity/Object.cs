// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// ScriptableObject and the serialization attributes. A plain engine, not Unity: see Engine.cs for the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Copy(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Copy(original, t => { t.position = position; t.rotation = rotation; });
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.s_toDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity honours this only for a root object or a component on one, and only warns for
            // a child. Here a child, or a component on it, marks its whole root hierarchy as kept.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_kept = true;
        }

        /// <summary>
        /// Only components are searched, so typeof(GameObject) always gives null here. Unity's
        /// FindObjectOfType can return an active GameObject for that type.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            return Engine.Live().Where(go => go.activeInHierarchy).SelectMany(go => go.m_components).FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_prefab;
        internal bool m_kept;
        internal bool m_awake;

        /// <summary>
        /// A plain field that takes any string. Unity's tag property throws when set to a tag not
        /// defined in the project, and Unity's FindWithTag throws for an undefined tag, where this
        /// stub just returns null.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            foreach (Type type in components.Where(c => c != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool IsLive { get { return !m_destroyed && !transform.root.gameObject.m_prefab; } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.Live().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            if (m_awake)
            {
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            if (m_awake)
            {
                Engine.Refresh(this);
            }
            return c;
        }

        public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.Hierarchy().Where(t => t.gameObject.activeInHierarchy || t == transform)
                .SelectMany(t => t.gameObject.m_components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
            {
                received |= Engine.Call(b, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                m_enabled = value;
                if (gameObject.m_awake)
                {
                    Engine.Refresh(gameObject);
                }
            }
        }

        /// <summary>The engine's own per-frame work of a built-in component, after Update.</summary>
        internal virtual void Tick(float deltaTime)
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awakeCalled;
        internal bool m_startCalled;
        internal bool m_on;
        internal List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield at once, then after each frame's Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(routine);
            m_coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_done = true;
                m_coroutines.Remove(routine);
            }
        }
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_parent; } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Private here, while Unity exposes lossyScale and TransformPoint publicly.
        /// </summary>
        Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_parent == null ? Vector3.one : m_parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
            }
            // Only position and rotation are restored. Unity's SetParent with worldPositionStays
            // also changes localScale to keep the world scale, which this stub leaves unchanged.
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
            if (gameObject.m_awake)
            {
                Engine.Refresh(gameObject);
            }
        }

        public void SetAsFirstSibling()
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(0, this);
            }
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }

        /// <summary>This transform, then its descendants depth first.</summary>
        internal IEnumerable<Transform> Hierarchy()
        {
            yield return this;
            foreach (Transform child in m_children.ToList())
            {
                foreach (Transform t in child.Hierarchy())
                {
                    yield return t;
                }
            }
        }
    }

    public class RectTransform : Transform
    {
    }

    public sealed class Coroutine
    {
        readonly IEnumerator m_routine;
        internal bool m_done;
        object m_wait;

        internal Coroutine(IEnumerator routine)
        {
            m_routine = routine;
        }

        /// <summary>Advances the routine when what it waits for has come; false once it has ended.</summary>
        internal bool Step()
        {
            // Only WaitForSeconds and WaitUntil hold a routine back. Any other yielded value,
            // including a Coroutine from StartCoroutine, lets it resume on the next step, whereas
            // Unity waits for a yielded Coroutine to finish.
            if (m_done || m_wait is WaitForSeconds w && Time.time < w.m_until || m_wait is WaitUntil u && !u.m_predicate())
            {
                return !m_done;
            }
            m_done = !m_routine.MoveNext();
            m_wait = m_done ? null : m_routine.Current;
            if (m_wait is WaitForSeconds seconds)
            {
                seconds.m_until = Time.time + seconds.m_seconds;
            }
            return !m_done;
        }
    }

    public class WaitForSeconds
    {
        internal float m_seconds;
        internal float m_until;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The tooltip text is dropped here; Unity's TooltipAttribute keeps it in a public tooltip
        /// field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here; Unity keeps it in a public header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
