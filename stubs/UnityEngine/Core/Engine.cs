// Stand-in for UnityEngine (Unity engine core): the object lifecycle of the player loop (messages, activation, deferred Awake, placeholders, cloning, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The engine messages a component type declares (any visibility), looked up once per type.</summary>
    internal sealed class MessageSet
    {
        private static readonly Dictionary<Type, MessageSet> s_Cache = new Dictionary<Type, MessageSet>();

        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnGUI;
        public bool Ticks;

        public static MessageSet For(Type type)
        {
            MessageSet s;
            if (!s_Cache.TryGetValue(type, out s))
            {
                s = new MessageSet
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                    Update = Find(type, "Update"), FixedUpdate = Find(type, "FixedUpdate"), LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"), OnGUI = Find(type, "OnGUI"),
                };
                s.Ticks = s.Update != null || s.FixedUpdate != null || s.LateUpdate != null || s.OnGUI != null;
                s_Cache[type] = s;
            }
            return s;
        }

        /// <summary>The most derived method of that name and parameter types, below the engine's base classes.</summary>
        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (Type t = type; t != null && !Engine.IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null && !method.IsAbstract)
                {
                    return method;
                }
            }
            return null;
        }
    }

    /// <summary>The engine's object lifecycle; the frame loop is EngineHost.Step.</summary>
    internal static partial class Engine
    {
        internal static readonly List<Component> s_Tickers = new List<Component>();
        internal static readonly List<Component> s_StartQueue = new List<Component>();
        internal static readonly List<Component> s_Deferred = new List<Component>();
        internal static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        internal static int s_DeferDepth;
        private const int MaxBlankDepth = 4;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        /// <summary>A new instance through the parameterless constructor (any visibility), else uninitialised.</summary>
        internal static object New(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(AnyInstance, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static string DecodeText(byte[] bytes)
        {
            string text = Encoding.UTF8.GetString(bytes ?? new byte[0]);
            return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
        }

        /// <summary>Invokes a game method; an exception is reported (Unity logs it and keeps running).</summary>
        internal static object Call(object target, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
                return null;
            }
        }

        private static void ForHierarchy(GameObject go, Action<GameObject> action)
        {
            action(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                ForHierarchy(child.m_GameObject, action);
            }
        }

        // ---- Activation ----

        internal static void BeginDefer()
        {
            s_DeferDepth++;
        }

        /// <summary>Ends a deferral; the outermost one runs the held Awake/OnEnable in creation order.</summary>
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0)
            {
                return;
            }
            while (s_Deferred.Count > 0)
            {
                Component[] batch = s_Deferred.ToArray();
                s_Deferred.Clear();
                Array.ForEach(batch, c => c.m_PendingAwake = false);
                foreach (Component c in batch)
                {
                    if (c.IsAlive && c.m_GameObject.activeInHierarchy)
                    {
                        Wake(c);
                    }
                }
            }
        }

        /// <summary>Puts a new component on the object; Awake/OnEnable run now or when the deferral ends.</summary>
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            c.m_Messages = MessageSet.For(c.GetType());
            go.m_Components.Add(c);
            if (c.m_Messages.Ticks)
            {
                s_Tickers.Add(c);
            }
            if (s_DeferDepth > 0)
            {
                c.m_PendingAwake = true;
                s_Deferred.Add(c);
            }
            else if (go.activeInHierarchy)
            {
                Wake(c);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled on an active object (Start is queued for its first frame).</summary>
        internal static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, c.m_Messages.Awake);
            }
            if (!c.m_Enabled && c.EnabledFlag && c.IsAlive && c.m_GameObject.activeInHierarchy)
            {
                c.m_Enabled = true;
                if (!c.m_Started && !c.m_StartQueued)
                {
                    c.m_StartQueued = true;
                    s_StartQueue.Add(c);
                }
                Call(c, c.m_Messages.OnEnable);
            }
        }

        internal static void Disable(Component c)
        {
            c.m_Enabled = false;
            Call(c, c.m_Messages.OnDisable);
        }

        /// <summary>The object just became active in the hierarchy: wake its components, then its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.m_PendingAwake && !c.m_Destroyed)
                {
                    Wake(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.activeInHierarchy)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        /// <summary>The object just stopped being active: OnDisable and its coroutines stopped, down the hierarchy.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Enabled)
                {
                    Disable(c);
                }
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        /// <summary>Start for components enabled since the last call (Start may be a coroutine).</summary>
        internal static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                Component[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.IsAlive && c.m_Enabled && !c.m_Started)
                    {
                        c.m_Started = true;
                        if (Call(c, c.m_Messages.Start) is IEnumerator routine && c is MonoBehaviour mb)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
            }
        }

        /// <summary>One Update-type message to every active and enabled component that has it (started ones unless OnGUI).</summary>
        internal static void Tick(Func<MessageSet, MethodInfo> message, bool needsStart = true)
        {
            foreach (Component c in s_Tickers.ToArray())
            {
                if (c.m_Enabled && (c.m_Started || !needsStart) && !c.m_Destroyed)
                {
                    Call(c, message(c.m_Messages));
                }
            }
        }

        /// <summary>Calls the method (no parameter, or one taking the value) on every MonoBehaviour of the active object.</summary>
        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.activeInHierarchy ? go.m_Components.ToArray() : new Component[0])
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                foreach (MethodInfo method in c.GetType().GetMethods(AnyInstance))
                {
                    ParameterInfo[] p = method.GetParameters();
                    if (method.Name == methodName && (p.Length == 0 || (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))))
                    {
                        received = true;
                        Call(c, method, p.Length == 1 ? new[] { value } : null);
                        break;
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- Destruction ----

        /// <summary>Destroys what is due (Destroy with a delay waits for game time).</summary>
        internal static void ProcessDestroys()
        {
            var due = new List<Object>();
            s_DestroyQueue.RemoveAll(entry => entry.Value <= Time.s_Time + 1e-6 && Add(due, entry.Key));
            foreach (Object obj in due)
            {
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static bool Add<T>(List<T> list, T item)
        {
            list.Add(item);
            return true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                if (c.m_Enabled)
                {
                    Disable(c);
                }
                (c as MonoBehaviour)?.StopAllCoroutines();
                if (c.m_Awoken)
                {
                    Call(c, c.m_Messages.OnDestroy);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                // A ScriptableObject or other object that is neither a GameObject nor a component
                // is only marked destroyed here, with no OnDisable or OnDestroy call; Unity calls
                // both when such an object is destroyed.
                obj.m_Destroyed = true;
            }
        }

        /// <summary>OnDisable (if active) and OnDestroy down the hierarchy, then the objects are gone.</summary>
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying)
            {
                return;
            }
            ForHierarchy(go, g => g.m_Destroying = true);
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            ForHierarchy(go, g => Array.ForEach(g.m_Components.ToArray(), c => Call(c, c.m_Awoken ? c.m_Messages.OnDestroy : null)));
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else
            {
                go.m_Scene?.Roots.Remove(go);
            }
            ForHierarchy(go, g => g.m_Components.ForEach(c => c.m_Destroyed = g.m_Destroyed = true));
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- Serialized fields ----

        /// <summary>Unity's rule: an instance field that is public or [SerializeField], not [NonSerialized] or readonly, of a serializable type.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType, true);
        }

        /// <summary>Primitives, strings, enums, engine objects and value types, [Serializable] types, and arrays and lists of those.</summary>
        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || IsList(t))
            {
                return allowCollection && (!t.IsArray || t.GetArrayRank() == 1) && IsSerializableType(ElementType(t), false);
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                && (serializable || (t.IsValueType && t.Namespace == "UnityEngine"));
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        /// <summary>Serialized fields of the type and its bases, base first, below the engine's base classes.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            return GatherFields(s_SerializedFields, type, IsSerialized);
        }

        /// <summary>
        /// Fields Instantiate copies: serialized ones, and for the engine's and libraries' own classes
        /// (this assembly) every data field, since their state stands for what Unity serializes natively.
        /// </summary>
        private static FieldInfo[] CopyFieldsOf(Type type)
        {
            return GatherFields(s_CopyFields, type, f => IsSerialized(f)
                || (f.DeclaringType.Assembly == typeof(Object).Assembly && !f.IsStatic && !f.IsInitOnly && !f.IsLiteral
                    && (IsSerializableType(f.FieldType, true) || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)))));
        }

        private static FieldInfo[] GatherFields(Dictionary<Type, FieldInfo[]> cache, Type type, Func<FieldInfo, bool> keep)
        {
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result))
            {
                return result;
            }
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
            {
                fields.InsertRange(0, Array.FindAll(t.GetFields(AnyInstance | BindingFlags.DeclaredOnly), f => keep(f)));
            }
            return cache[type] = fields.ToArray();
        }

        // ---- Placeholders ----

        /// <summary>A component type a placeholder can make blank: concrete, not a Transform.</summary>
        internal static bool CanBlank(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && !typeof(Transform).IsAssignableFrom(type) && type != typeof(Component);
        }

        /// <summary>Adds a blank component to a placeholder, its serialized references filled first, then Awake/OnEnable.</summary>
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            BeginDefer();
            Component c = go.AddComponent(type);
            FillPlaceholders(new List<Component> { c });
            EndDefer();
            return c;
        }

        /// <summary>
        /// Gives placeholder components what a deserialised scene or prefab would: first their
        /// editor-time Reset (whose Find/GetComponent calls make the parts it wires), then blanks
        /// for null serialized fields — engine objects a blank of their type (components and
        /// GameObjects as placeholder children named after the field), arrays and lists empty,
        /// strings "", [Serializable] classes a new instance. A component type already on the owner
        /// or the chain of blanks above it stays null, so blanks do not recurse.
        /// </summary>
        internal static void FillPlaceholders(List<Component> components)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (!c.m_Destroyed && c.m_GameObject.m_IsPlaceholder && c.m_GameObject.m_BlankDepth < MaxBlankDepth)
                {
                    RunReset(c);
                    FillObject(c, c.GetType(), c.m_GameObject, components, 0);
                }
            }
        }

        /// <summary>Calls Reset (never run by a Unity player, so a failure is only skipped); fields set before keep their values.</summary>
        private static void RunReset(Component c)
        {
            MethodInfo reset = MessageSet.Find(c.GetType(), "Reset");
            if (reset == null)
            {
                return;
            }
            FieldInfo[] fields = SerializedFields(c.GetType());
            object[] before = Array.ConvertAll(fields, f => f.GetValue(c));
            try
            {
                reset.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception)
            {
                // What Reset could not wire is left to the blanks.
            }
            for (int i = 0; i < fields.Length; i++)
            {
                Type t = fields[i].FieldType;
                if (before[i] != null && (!t.IsValueType || !before[i].Equals(Activator.CreateInstance(t))))
                {
                    fields[i].SetValue(c, before[i]);
                }
            }
        }

        private static void FillObject(object target, Type type, GameObject owner, List<Component> components, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object value = f.GetValue(target) ?? Blank(f.FieldType, f.Name, owner, components, depth);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static object Blank(Type t, string name, GameObject owner, List<Component> components, int depth)
        {
            if (t == typeof(string))
            {
                return string.Empty;
            }
            if (t.IsArray || IsList(t))
            {
                return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
            }
            bool isTransform = typeof(Transform).IsAssignableFrom(t);
            if (t == typeof(GameObject) || isTransform || (CanBlank(t) && !InBlankChain(owner, t)))
            {
                GameObject child = GameObject.CreatePlaceholderChild(name, owner.m_Transform);
                child.m_BlankDepth = owner.m_BlankDepth + 1;
                if (t == typeof(GameObject) || isTransform)
                {
                    return t == typeof(GameObject) ? (object)child : child.m_Transform;
                }
                Component c = child.AddComponent(t);
                components.Add(c);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return t.IsAbstract || t == typeof(Object) || typeof(Component).IsAssignableFrom(t) ? null : Resources.MakeBlank(t, name);
            }
            if (depth < 8 && !t.IsValueType && IsSerializableType(t, false))
            {
                object instance = New(t);
                FillObject(instance, t, owner, components, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>Whether the owner, or the placeholder it is a blank of, already has such a component.</summary>
        private static bool InBlankChain(GameObject owner, Type t)
        {
            for (Transform tr = owner.m_Transform; tr != null; tr = tr.m_Parent)
            {
                if (tr.m_GameObject.GetComponentRaw(t) != null)
                {
                    return true;
                }
                if (tr.m_GameObject.m_BlankDepth == 0)
                {
                    break;
                }
            }
            return false;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null)
            {
                Object asset = (Object)New(original.GetType());
                CopyFields(original, asset, original.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Vector3 worldPosition = source.m_Transform.position;
            Quaternion worldRotation = source.m_Transform.rotation;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            BeginDefer();
            GameObject clone = CloneHierarchy(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, true);
            }
            clone.m_Name = source.m_Name + "(Clone)";
            Transform t = clone.m_Transform;
            if (parent)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else
            {
                SceneManager.AddRoot(clone, SceneManager.ActiveData);
                t.position = worldPosition;
                t.rotation = worldRotation;
            }
            EndDefer();
            return (Object)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = source.m_Transform;
            var clone = new GameObject(source.m_Name, st is RectTransform, source.m_IsPlaceholder);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.m_BlankDepth = source.m_BlankDepth;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.m_Transform.CopyPlace(st);
            map[source] = clone;
            map[st] = clone.m_Transform;
            foreach (Component c in source.m_Components.ToArray())
            {
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    var copy = (Component)New(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).enabled = b.enabled;
                    }
                    map[c] = copy;
                    pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                    Attach(clone, copy);
                }
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                Transform childClone = CloneHierarchy(child.m_GameObject, map, pairs).m_Transform;
                childClone.m_Parent = clone.m_Transform;
                clone.m_Transform.m_Children.Add(childClone);
            }
            return clone;
        }

        /// <summary>Copies the fields Instantiate keeps, deep for arrays, lists and [Serializable] data, references remapped into the clone.</summary>
        internal static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, bool topLevel)
        {
            foreach (FieldInfo f in topLevel ? CopyFieldsOf(type) : SerializedFields(type))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map));
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            object mapped;
            // A null [Serializable] class field stays null in the clone here; Unity's serializer
            // has no null for custom classes, so its clone gets a new default instance instead.
            if (value == null || value is string)
            {
                return value;
            }
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            Type t = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                return Activator.CreateInstance(t, value);
            }
            if (!(value is Object) && !t.IsValueType && IsSerializableType(t, false))
            {
                // Registering the copy in the map means a plain [Serializable] instance reached
                // from several fields is copied once and stays shared in the clone; Unity
                // serializes such classes by value, so each field of its clone gets its own copy.
                object copy = map[value] = New(t);
                CopyFields(value, copy, t, map, false);
                return copy;
            }
            return value;
        }
    }
}
