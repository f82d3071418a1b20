// Stand-in for the Unity engine's core, written for this project: objects, components, the life
// cycle and frame loop, coroutines, scenes, time and the camera's projection. No pixels are drawn.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.destroyQueue.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object takes its whole root hierarchy into the persistent scene in this
            // stub, while Unity applies DontDestroyOnLoad only to root objects and logs a warning
            // for others.
            go = go.transform.root.gameObject;
            if (go.scene == Engine.persistent) return;
            go.MoveToScene(Engine.persistent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneInto(null, map, Engine.ActiveData);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component c) c.RemapFields(map);
            copy.Awaken();
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData scene;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            scene = Engine.building ?? Engine.ActiveData;
            scene.objects.Add(this);
            foreach (var t in componentTypes)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        GameObject(string name, Transform tr, SceneData sceneData)
        {
            this.name = name;
            transform = tr;
            tr.gameObject = this;
            components.Add(tr);
            scene = sceneData;
            scene?.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (Engine.IsLive(this)) c.Awaken();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.CollectInChildren(result, includeInactive);
        }

        /// <summary>
        /// Inactive parents are searched too in this stub, while Unity's GetComponentInParent skips
        /// inactive objects unless told to include them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Subtree().Select(g => (g, g.activeInHierarchy)).ToList();
            active = value;
            bool live = scene != null && scene.loaded;
            foreach (var (g, was) in before)
            {
                if (!live || was == g.activeInHierarchy) continue;
                if (g.activeInHierarchy) g.AwakenSelf();
                else g.Deactivate();
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Subtree()) yield return g;
        }

        // Awake (first time) and OnEnable for every active object of this subtree.
        internal void Awaken()
        {
            if (!Engine.IsLive(this)) return;
            foreach (var g in Subtree().ToList())
                if (g.activeInHierarchy) g.AwakenSelf();
        }

        void AwakenSelf()
        {
            foreach (var c in components.ToList())
            {
                if (destroyed || !activeInHierarchy) return;
                c.Awaken();
            }
        }

        void Deactivate()
        {
            foreach (var c in components.ToList())
            {
                if (c is Behaviour b && b.awoken && b.enabled) Engine.Send(b, "OnDisable");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
            }
        }

        /// <summary>
        /// A method name that no behaviour has is skipped silently in this stub, while Unity's
        /// SendMessage by default logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToList())
            {
                var method = Engine.FindMethod(m.GetType(), methodName);
                if (method == null) continue;
                method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal void MoveToScene(SceneData target)
        {
            foreach (var g in Subtree())
            {
                g.scene?.objects.Remove(g);
                g.scene = target;
                target?.objects.Add(g);
            }
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = Engine.IsLive(this);
            foreach (var c in components.ToList())
            {
                if (c is Behaviour b && b.awoken)
                {
                    if (wasActive && b.enabled) Engine.Send(b, "OnDisable");
                    Engine.Send(b, "OnDestroy");
                }
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c.destroyed = true;
            }
            destroyed = true;
            transform.SetParent(null, false);
            scene?.objects.Remove(this);
        }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map, SceneData target)
        {
            var tr = (Transform)Activator.CreateInstance(transform.GetType());
            var copy = new GameObject(name, tr, target) { active = active, tag = tag, layer = layer };
            tr.CopyPose(transform);
            if (parent != null) tr.SetParent(parent, false);
            map[this] = copy;
            map[transform] = tr;
            foreach (var c in components)
            {
                if (c is Transform) continue;
                var cc = c.Clone();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children) child.gameObject.CloneInto(tr, map, target);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

        internal virtual void Awaken() { }
        internal virtual void OnCloned() { }

        internal Component Clone()
        {
            var c = (Component)MemberwiseClone();
            if (c is Behaviour b) b.awoken = b.started = false;
            if (c is MonoBehaviour m) m.ResetRuntime();
            c.OnCloned();
            return c;
        }

        // Points the copy's references to objects of the copied hierarchy at their copies, as Unity does.
        internal void RemapFields(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(this) is Object o && map.TryGetValue(o, out var copy))
                        f.SetValue(this, copy);
        }

        internal void DestroyComponent()
        {
            if (destroyed || this is Transform) return;
            if (this is Behaviour b && b.awoken)
            {
                if (Engine.IsLive(gameObject) && b.enabled) Engine.Send(b, "OnDisable");
                Engine.Send(b, "OnDestroy");
            }
            if (this is MonoBehaviour m) m.StopAllCoroutines();
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !Engine.IsLive(gameObject)) return;
                Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && Engine.IsLive(gameObject); } }

        internal override void Awaken()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
                if (destroyed || !Engine.IsLive(gameObject)) return;
            }
            if (isEnabled) Engine.Send(this, "OnEnable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<(string method, float at)> invokes = new List<(string, float)>();

        internal void ResetRuntime()
        {
            coroutines = new List<Coroutine>();
            invokes = new List<(string, float)>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!Engine.IsLive(gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add((methodName, Time.time + time));
        }

        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.method == methodName);
        }

        public void CancelInvoke() { invokes.Clear(); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal void CopyPose(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
            if (this is RectTransform rt && other is RectTransform ot) rt.sizeDelta = ot.sizeDelta;
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (newParent != null && newParent.gameObject.scene != gameObject.scene && gameObject.scene != null)
                gameObject.MoveToScene(newParent.gameObject.scene);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (!wasActive && gameObject.activeInHierarchy) gameObject.Awaken();
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Here anchoredPosition is just the x and y of localPosition, with no anchors involved,
        /// while Unity measures it from the anchor reference point, so the two differ once anchors
        /// are not centred on the parent.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // The rect comes from sizeDelta and pivot alone in this stub, while in Unity stretched
            // anchors also add the parent's size.
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// Aspect is read-only here and always follows the fixed screen size, while Unity's
        /// Camera.aspect can also be set by code.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam && cam.enabled) return cam;
                }
                return null;
            }
        }

        float HalfHeight(float depth) { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

        // Screen pixels and a depth in front of the camera to a world point, through a perspective projection.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            var local = new Vector3((2f * p.x / Screen.width - 1f) * h * aspect, (2f * p.y / Screen.height - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0) return new Vector3(0, 0, local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        float resumeAt;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool AtEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }

        internal bool Ready()
        {
            if (done || Engine.frameCount <= yieldFrame && !(waitingOn is WaitForEndOfFrame)) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                more = false;
            }
            if (!more || done)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            waitingOn = routine.Current;
            yieldFrame = Engine.frameCount;
            if (waitingOn is WaitForSeconds w) resumeAt = Time.time + w.seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal string sceneName;
        internal float readyAt;
        public bool allowSceneActivation = true;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress is 0.9 from the first frame until activation in this stub, and then 1, while
        /// Unity's progress rises from 0 towards 0.9 as loading goes on.
        /// </summary>
        public float progress { get { return done ? 1f : 0.9f; } }
        internal void SetDone() { done = true; }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
        public static void LogError(object message) { Engine.Print("Error: " + message); }
    }

    internal class SceneData
    {
        internal string name;
        internal bool loaded;
        internal readonly List<GameObject> objects = new List<GameObject>();
    }

    // The host side: the player registers and loads the scenes and runs the frames through it.
    public static class Engine
    {
        internal static readonly SceneData persistent = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData active = new SceneData { name = "", loaded = true };
        internal static SceneData building;
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly object printLock = new object();

        public static int frameCount;
        public static float time { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static bool QuitRequested { get; private set; }
        public static event Action Animate;
        public static event Action BeforeGUI;
        public static event Action FrameEnded;

        internal static SceneData ActiveData { get { return active; } }

        public static void Post(Action a) { posted.Enqueue(a); }

        public static void Print(string line)
        {
            lock (printLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public static void RequestQuit() { QuitRequested = true; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static IEnumerable<GameObject> LiveObjects()
        {
            return active.objects.Concat(persistent.objects).Where(g => !g.destroyed).ToList();
        }

        internal static bool IsLive(GameObject go)
        {
            return go != null && go.scene != null && go.scene.loaded && go.activeInHierarchy;
        }

        // Makes a prefab: a GameObject in no scene, which Instantiate copies into the active scene.
        public static T MakePrefab<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.SetParent(null, false);
            go.MoveToScene(null);
            return obj;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                return methods[(type, name)] = found;
            }
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            if (!(target is MonoBehaviour)) return;
            var m = FindMethod(target.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length) return;
            try { m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static AsyncOperation QueueLoad(string name)
        {
            // A scene takes a moment to load before it can be activated, as on the phone.
            var op = new AsyncOperation { sceneName = name, readyAt = Time.time + 0.5f };
            loads.Add(op);
            return op;
        }

        // Builds and opens the first scene.
        public static void Start(string firstScene)
        {
            Activate(firstScene);
        }

        static void Activate(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered");
            var old = active;
            foreach (var go in old.objects.ToList())
                if (go.transform.parent == null) go.DestroyNow();
            old.loaded = false;
            var next = new SceneData { name = name };
            building = next;
            active = next;
            try { build(); }
            finally { building = null; }
            next.loaded = true;
            foreach (var go in next.objects.ToList())
                if (go.transform.parent == null) go.Awaken();
            SceneManager.RaiseActiveSceneChanged(new Scene(old), new Scene(next));
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour m && m.awoken && m.enabled && !m.destroyed) yield return m;
            }
        }

        static float lastFrame;

        // Runs one frame, as Unity's player loop does.
        public static void Frame()
        {
            float now = time;
            // Each frame's delta is the raw wall-clock gap, so a long stall gives one large step,
            // while Unity caps deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = frameCount == 0 ? 1f / 30f : now - lastFrame;
            Time.time += Time.deltaTime;
            lastFrame = now;
            frameCount++;

            while (posted.TryDequeue(out var a)) a();

            if (loads.Count > 0 && loads[0].allowSceneActivation && Time.time >= loads[0].readyAt)
            {
                var op = loads[0];
                loads.RemoveAt(0);
                Activate(op.sceneName);
                op.SetDone();
            }

            foreach (var m in Behaviours().ToList())
            {
                if (m.started || !m.isActiveAndEnabled) continue;
                m.started = true;
                Send(m, "Start");
            }
            // Update is the only per-frame update message this loop sends, while Unity's player
            // loop also sends FixedUpdate on its fixed timestep and LateUpdate after every Update.
            foreach (var m in Behaviours().ToList())
                if (m.started && m.isActiveAndEnabled) Send(m, "Update");

            foreach (var m in Behaviours().ToList())
                foreach (var inv in m.invokes.Where(i => i.at <= Time.time).ToList())
                {
                    m.invokes.Remove(inv);
                    var method = FindMethod(m.GetType(), inv.method);
                    if (method != null && !m.destroyed) Send(m, inv.method);
                }

            foreach (var m in Behaviours().ToList())
                foreach (var co in m.coroutines.ToList())
                    if (!co.AtEndOfFrame && co.Ready()) co.Step();

            Animate?.Invoke();
            BeforeGUI?.Invoke();
            // OnGUI runs once per frame here, while Unity may call it several times a frame, once
            // for each GUI event such as layout and repaint.
            foreach (var m in Behaviours().ToList()) Send(m, "OnGUI");

            foreach (var m in Behaviours().ToList())
                foreach (var co in m.coroutines.ToList())
                    if (co.AtEndOfFrame && co.Ready()) co.Step();

            FrameEnded?.Invoke();

            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyImmediateNow(d.obj);
            }

            if (QuitRequested)
            {
                foreach (var go in LiveObjects())
                    foreach (var c in go.components.ToList())
                        if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, "OnApplicationQuit");
            }
        }

        static void DestroyImmediateNow(Object o) { Object.DestroyImmediate(o); }

        // Tells every live behaviour that the app gained or lost focus.
        public static void Focus(bool focus)
        {
            foreach (var go in LiveObjects())
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour m && m.awoken && !m.destroyed) Send(m, "OnApplicationFocus", focus);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void RaiseActiveSceneChanged(Scene from, Scene to) { activeSceneChanged?.Invoke(from, to); }

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveData); }

        /// <summary>
        /// LoadScene waits the same half second as LoadSceneAsync in this stub, while Unity's
        /// LoadScene finishes loading in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.QueueLoad(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.QueueLoad(sceneName); }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
