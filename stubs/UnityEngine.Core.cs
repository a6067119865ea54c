// Stand-in for the Unity engine: the object model. Object (life and death, Instantiate, Destroy),
// GameObject, Component, Behaviour, MonoBehaviour (coroutines, Invoke), Transform/RectTransform
// (the parent chain and its maths), the yield instructions and the inspector attributes.
// The frame loop that drives all of this is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        /// <summary>Removed at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Host.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        /// <summary>Clones a GameObject (or a component's whole GameObject) with its hierarchy; references
        /// inside the copied hierarchy point at the clones. The clone is a root at the original's world pose.</summary>
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.liveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] internal bool isAsset;
        bool _activeSelf = true;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity's tag setter throws for a tag that is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            AttachTransform(rect ? new RectTransform() : new Transform());
            Host.RegisterGameObject(this);
            if (components != null)
                foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        void AttachTransform(Transform t) { t.gameObject = this; transform = t; components.Add(t); }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        /// <summary>Active itself and all its parents, and part of the world (not a prefab asset).</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentRaw)
                {
                    if (!t.gameObject._activeSelf) return false;
                    if (t.parentRaw == null && t.gameObject.isAsset) return false;
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = Host.ActiveSnapshot(this);
            _activeSelf = value;
            Host.ActivationChanged(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) { ToRectTransform(); return transform; }
                return type.IsInstanceOfType(transform) ? transform : null;
            }
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type)
                || typeof(Canvas).IsAssignableFrom(type) || typeof(UI.LayoutGroup).IsAssignableFrom(type)) ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.FillDefaults(c);
            components.Add(c);
            Host.ComponentAdded(c);
            return c;
        }

        /// <summary>UI objects carry a RectTransform in place of the Transform; keeps the place in the tree.</summary>
        internal void ToRectTransform()
        {
            if (transform is RectTransform) return;
            Transform old = transform;
            var rt = new RectTransform { gameObject = this };
            rt.CopyFrom(old);
            components[components.IndexOf(old)] = rt;
            transform = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        /// <summary>This object and its descendants, depth first; inactive ones only if asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) return;
                list.AddRange(t.gameObject.GetComponents<T>());
                foreach (Transform c in t.children.ToArray()) Walk(c);
            }
            Walk(transform);
            return list.ToArray();
        }

        /// <summary>An active object by name, or by path "a/b" ("/a/b" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.liveObjects.ToArray())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentRaw; ok = t != null && t.gameObject.name == parts[i]; }
                if (ok && fromRoot && t.parentRaw != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Host.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal long order;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartCoroutine(this, routine, methodName);
        }

        /// <summary>Calls the method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.AddInvoke(this, methodName, time, repeatRate);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentRaw;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        internal virtual void CopyFrom(Transform o)
        {
            _localPosition = o._localPosition; _localRotation = o._localRotation; _localScale = o._localScale;
            parentRaw = o.parentRaw;
            if (parentRaw != null) parentRaw.children[parentRaw.children.IndexOf(o)] = this;
            foreach (Transform c in o.children) { children.Add(c); c.parentRaw = this; }
            o.children.Clear(); o.parentRaw = null;
        }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentRaw == null ? _localPosition : parentRaw.TransformPoint(_localPosition);
            set => _localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentRaw == null ? _localRotation : parentRaw.rotation * _localRotation;
            set => localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>Product of the scales up the chain (exact without rotated, non-uniform parents).</summary>
        public Vector3 lossyScale => parentRaw == null ? _localScale : Vector3.Scale(parentRaw.lossyScale, _localScale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return parentRaw == null ? q : parentRaw.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
            q = Quaternion.Inverse(_localRotation) * (q - _localPosition);
            return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Transform parent { get => parentRaw; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentRaw != null) t = t.parentRaw; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>Reparents; with worldPositionStays the world pose is kept, else the local values.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) || p.destroyed) p = null;
            if (p == parentRaw) return;
            for (Transform t = p; t != null; t = t.parentRaw) if (t == this) return; // no cycles
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            var before = go != null ? Host.ActiveSnapshot(go) : null;
            parentRaw?.children.Remove(this);
            parentRaw = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (p != null) { Vector3 ps = p.lossyScale; _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
                else _localScale = ws;
            }
            if (before != null) Host.ActivationChanged(before);
        }

        /// <summary>A direct child by name, or a path "a/b" below this one (inactive children too).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 v) => Translate(v, Space.Self);
        public void Translate(Vector3 v, Space relativeTo) => position += relativeTo == Space.World ? v : TransformDirection(v);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    /// <summary>A Transform with a UI rectangle. Anchors and pivot are at the parent's centre, so
    /// anchoredPosition is the local x/y; rect is the size around the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public enum Space { World, Self }

    // ---- yield instructions ----
    public class YieldInstruction { }

    /// <summary>A running coroutine; also a yield value that waits for it to end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int yieldFrame;
        internal Func<bool> ready; // null: next frame
        internal Coroutine() { }
    }

    /// <summary>Waits this many seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    /// <summary>AddComponent adds the named components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        /// <summary>
        /// Only the one-type constructor exists in this stub, so m_Type1 and m_Type2 stay null;
        /// Unity also offers constructors that take two or three required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>What the engine's serializer does to components: inspector fields are never null,
    /// and Instantiate copies the serialized fields.</summary>
    internal static class Serializer
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        /// <summary>Fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized],
        /// of a serializable type. For the engine's own classes every non-[NonSerialized] field (their state).</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == engine) { yield return f; continue; }
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (IsSerializableType(f.FieldType)) yield return f;
                }
        }

        /// <summary>Primitives, enums, strings, engine objects and values, [Serializable] classes and
        /// structs, and one-dimensional arrays and List&lt;T&gt; of those.</summary>
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays, and lists or arrays of lists, pass this check because only the
            // element type is tested, while Unity's serializer does not serialize such nested
            // collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == engine) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return t.IsValueType ? t.IsDefined(typeof(SerializableAttribute), false) : IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>Null inspector fields of a user component get what the inspector would hold:
        /// "" strings, empty arrays and lists, new AnimationCurves and [Serializable] objects.</summary>
        internal static void FillDefaults(object c)
        {
            if (c.GetType().Assembly == engine) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == engine || f.GetValue(c) != null) continue;
                object v = DefaultFor(f.FieldType, 0);
                if (v != null) f.SetValue(c, v);
            }
        }
        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Nested [Serializable] defaults are built only five levels deep here, and deeper
            // fields stay null; Unity's serializer goes to a depth of ten.
            if (depth < 5 && IsSerializableClass(t))
            {
                object o = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SerializedFields(t))
                    if (f.DeclaringType.Assembly != engine && f.GetValue(o) == null) { var v = DefaultFor(f.FieldType, depth + 1); if (v != null) f.SetValue(o, v); }
                return o;
            }
            return null;
        }

        /// <summary>A copy of a serialized value; engine objects are mapped through map (clones) or kept.</summary>
        internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object c) ? c : o;
                case string _: return v;
                case Array a when a.Rank == 1:
                    {
                        var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                        return n;
                    }
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v; var n = (IList)Activator.CreateInstance(t);
                foreach (object e in src) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            // Nested [Serializable] objects are copied only to depth eight here; deeper ones are
            // shared with the source rather than copied, while Unity's serializer copies to a
            // depth of ten.
            if (depth < 8 && IsSerializableClass(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in SerializedFields(t)) if (!f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }

    /// <summary>Instantiate: copies a hierarchy, then points references inside it at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object with no GameObject is copied with MemberwiseClone here, so its lists,
                // arrays and other reference fields are shared with the original; Unity's
                // Instantiate copies the serialized data of such an object, so the clone gets its
                // own copies of them.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            Host.BeginBatch();
            GameObject rootClone;
            try
            {
                rootClone = CopyTree(srcGo.transform, null, map, pairs).gameObject;
                rootClone.name = srcGo.name + "(Clone)";
                foreach (var (s, d) in pairs)
                    foreach (FieldInfo f in Serializer.SerializedFields(s.GetType()))
                        f.SetValue(d, Serializer.CopyValue(f.GetValue(s), map, 0));
                Transform rt = rootClone.transform, st = srcGo.transform;
                if (parent != null && !worldSpace && pos == null)
                {
                    rt.SetParent(parent, false);
                    rt.localPosition = st.localPosition; rt.localRotation = st.localRotation; rt.localScale = st.localScale;
                }
                else
                {
                    rt.localPosition = pos ?? st.position; rt.localRotation = rot ?? st.rotation; rt.localScale = st.localScale;
                    if (parent != null) rt.SetParent(parent, true);
                }
            }
            finally { Host.EndBatch(); }
            if (original is Component oc) return map[oc];
            return rootClone;
        }

        static Transform CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject s = src.gameObject;
            var g = new GameObject(s.name, src is RectTransform ? new[] { typeof(RectTransform) } : null) { tag = s.tag, layer = s.layer };
            if (!s.activeSelf) g.SetActive(false);
            map[s] = g; map[src] = g.transform;
            if (parent != null) { g.transform.parentRaw = parent; parent.children.Add(g.transform); }
            g.transform.localPosition = src.localPosition; g.transform.localRotation = src.localRotation; g.transform.localScale = src.localScale;
            pairs.Add((src, g.transform));
            foreach (Component c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n; pairs.Add((c, n));
            }
            foreach (Transform ch in src.children) if (!ch.destroyed) CopyTree(ch, g.transform, map, pairs);
            foreach (Component n in g.components) if (!(n is Transform)) Host.ComponentAdded(n);
            return g.transform;
        }
    }
}
