// Stand-in for the Unity engine (which can't run here): the object model. GameObjects with
// components, the Transform hierarchy, Unity's null rule, and MonoBehaviour coroutines. The
// lifecycle itself (Awake, OnEnable, Start, Update, ...) is driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Object {
        private string objName = "";
        internal bool destroyed;

        // A component's name is its GameObject's name, as in Unity.
        internal virtual Object NameHolder { get { return this; } }

        public string name {
            get { return NameHolder.objName; }
            set { NameHolder.objName = value ?? ""; }
        }

        public override bool Equals(object other) {
            // This stub uses reference identity only, unlike Unity, whose Equals goes through its
            // null rule, so there a destroyed object equals null but here it does not.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        internal Object ShallowCopy() {
            return (Object)MemberwiseClone();
        }

        // Unity's "fake null": a destroyed object equals null and is false.
        static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)EngineHost.Clone(original);
        }

        // Takes effect at the end of the frame (children too).
        public static void Destroy(Object obj) {
            EngineHost.DestroyLater(obj);
        }

        /// <summary>
        /// This stub has an empty body, unlike Unity, which keeps the object alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Live objects on active GameObjects, in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> result = new List<T>();
            foreach (GameObject go in EngineHost.objects.ToArray()) {
                if (!go.activeInHierarchy) continue;
                if (go is T) result.Add(go as T);
                foreach (Component c in go.components) {
                    if (c is T) result.Add(c as T);
                }
            }
            return result.ToArray();
        }
    }

    public class Component : Object {
        internal GameObject go;
        internal bool awoken, awaking, enabledCalled, started;

        internal override Object NameHolder { get { return go != null ? go : (Object)this; } }
        internal virtual bool IsEnabled { get { return true; } }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }

        public T GetComponent<T>() {
            return go.GetComponent<T>();
        }

        public T GetComponentInParent<T>() {
            return go.GetComponentInParent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return go.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component {
        [SerializeField] private bool m_Enabled = true;

        internal override bool IsEnabled { get { return m_Enabled; } }

        // Off: no Update/LateUpdate, and OnDisable; on again: OnEnable.
        public bool enabled {
            get { return m_Enabled; }
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        // Runs to the first yield at once.
        public Coroutine StartCoroutine(IEnumerator routine) {
            return EngineHost.StartCoroutine(this, routine);
        }

        // Harmless on a finished or null coroutine.
        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() {
            EngineHost.StopCoroutines(this);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        private readonly RectTransform rectTransform;

        // Every GameObject has a RectTransform; a new one is active and has no parent.
        public GameObject(string name) {
            this.name = name;
            // In Unity a plain new GameObject gets a Transform, not a RectTransform; here every
            // object's transform is a RectTransform.
            rectTransform = new RectTransform();
            rectTransform.go = this;
            components.Add(rectTransform);
            EngineHost.objects.Add(this);
            EngineHost.roots.Add(rectTransform);
        }

        public Transform transform { get { return rectTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy {
            get {
                if (destroyed || !selfActive) return false;
                Transform parent = rectTransform.parentT;
                return parent == null || parent.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            if (selfActive == value) return;
            selfActive = value;
            EngineHost.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        // Adds [RequireComponent] types first when missing. Awake/OnEnable run at once when the
        // object is active in the hierarchy, else at its first activation.
        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (req.m_Type0 != null && FindComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            EngineHost.InitSerializedFields(c, 0);
            components.Add(c);
            EngineHost.comps.Add(c);
            EngineHost.Sync(c);
            return c;
        }

        Component FindComponent(Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        // Self first, then up the parents.
        public T GetComponentInParent<T>() {
            // This walk doesn't skip inactive objects, unlike Unity's GetComponentInParent, which
            // by default only returns components on active GameObjects.
            for (Transform t = rectTransform; t != null; t = t.parentT) {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // Self first, then depth-first; only active objects unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false) {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> result = new List<T>();
            Collect(this, result, includeInactive);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> result, bool includeInactive) {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) {
                if (c is T) result.Add((T)(object)c);
            }
            foreach (Transform child in go.rectTransform.children) {
                Collect(child.go, result, includeInactive);
            }
        }
    }

    // Positions: position = parent's position + localPosition (no rotation, no scale).
    public class Transform : Component {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position {
            get { return parentT == null ? m_LocalPosition : parentT.position + m_LocalPosition; }
            set { m_LocalPosition = parentT == null ? value : value - parentT.position; }
        }

        public Transform parent {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform parent) {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays) {
            if (ReferenceEquals(parent, null) || parent.destroyed) parent = null;
            for (Transform t = parent; t != null; t = t.parentT) {
                if (t == this) {
                    Debug.LogError("SetParent: " + name + " can't be its own ancestor");
                    return;
                }
            }
            if (parent == parentT) return;
            Vector3 world = position;
            bool wasActive = go.activeInHierarchy;
            Siblings.Remove(this);
            parentT = parent;
            Siblings.Add(this);
            if (worldPositionStays) position = world;
            if (wasActive != go.activeInHierarchy) EngineHost.SyncTree(go);
        }

        List<Transform> Siblings { get { return parentT == null ? EngineHost.roots : parentT.children; } }

        public int GetSiblingIndex() {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index) {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling() {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling() {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            return point - position;
        }

        public Vector3 TransformPoint(Vector3 point) {
            return point + position;
        }
    }

    // anchoredPosition is localPosition's x/y; the screen rect is position ± sizeDelta/2.
    public sealed class RectTransform : Transform {
        [SerializeField] private Vector2 m_SizeDelta;

        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>
        /// This stub always centres the rect on the pivot; Unity's rect starts at minus pivot times
        /// size, so the two agree only for a 0.5, 0.5 pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y); } }
    }
}
