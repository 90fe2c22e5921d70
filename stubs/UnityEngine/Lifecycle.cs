// Stand-in for Unity's API: the engine's script lifecycle (Awake/OnEnable/OnDisable, messages by name, Instantiate copies).
// Not the engine; lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Activation
    {
        internal static int deferDepth;
        static readonly List<Component> deferred = new List<Component>();

        // Runs a change (activate, deactivate, re-parent) and sends the messages for every object whose active state it changed.
        internal static void Change(GameObject root, Action change)
        {
            var before = root.Subtree().Select(go => (go, go.activeInHierarchy)).ToList();
            change();
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (now) Wake(c);
                    else Sleep(c);
                }
            }
        }

        internal static void Wake(Component c)
        {
            if (deferDepth > 0) { if (!deferred.Contains(c)) deferred.Add(c); return; }
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b.enabled) Messages.Call(c, "OnEnable");
            if (c is MonoBehaviour && !c.started && !Host.pendingStart.Contains(c)) Host.pendingStart.Add(c);
        }

        internal static void Sleep(Component c)
        {
            if (!c.awoken) return;
            if (c is Behaviour b && b.enabled) Messages.Call(c, "OnDisable");
            if (c is MonoBehaviour m) m.StopAllCoroutines();
        }

        // Awake and OnEnable wait until a whole scene or copy is built, so they see the fields set on it, as in Unity.
        internal static void Deferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                deferDepth--;
                if (deferDepth == 0)
                {
                    var queue = deferred.ToArray();
                    deferred.Clear();
                    foreach (Component c in queue) Wake(c);
                }
            }
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static bool Has(Component c, string name) { return c is MonoBehaviour && Find(c.GetType(), name) != null; }

        // Calls a message method on one script: private methods too, with the argument when the method takes one.
        internal static bool Call(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return false;
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? new object[0]
                : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                if (m.Invoke(c, args) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray()) received |= Call(c, name, arg);
            return received;
        }
    }

    static class Instantiation
    {
        internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CopyAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Activation.Deferred(() =>
            {
                copy = CopyTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map, 0);
                Transform st = source.transform, ct = copy.transform;
                ct.position = position ?? st.position;
                ct.rotation = rotation ?? st.rotation;
                if (st.parent != null) ct.localScale = st.lossyScale;
            });
            return map[original];
        }

        static Object CopyAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, transform) { layer = source.layer, tag = source.tag, isStatic = source.isStatic };
            go.ownerScene = Host.loadingScene;
            if (!source.activeSelf) go.SetActive(false);
            transform.Link(parent);
            map[source] = go;
            map[source.transform] = transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)cc).enabledState = b.enabled;
                map[c] = cc;
                go.Attach(cc);
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, transform, map);
            return go;
        }

        static bool IsSerialized(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (engine) return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, engine)) continue;
                    object value = f.GetValue(from);
                    if (CopyValue(value, map, depth, out object copied)) f.SetValue(to, copied);
                }
            }
        }

        // Unity copies what it serializes: values, Object references (remapped inside the copied tree), arrays, lists and
        // [Serializable] classes. Anything else keeps the value the new instance was created with.
        static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o) { copied = map.TryGetValue(o, out Object m) ? m : o; return true; }
            if (depth > 10) return false;
            // Arrays and lists are copied at any nesting depth here; Unity does not serialize an
            // array or list of arrays or lists, so its copy keeps what the new instance was
            // created with.
            if (value is Array array)
            {
                Array a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++)
                    if (CopyValue(array.GetValue(i), map, depth + 1, out object e)) a.SetValue(e, i);
                copied = a;
                return true;
            }
            // The new instance takes the value's runtime type, so a derived object in a base-typed
            // field stays derived; Unity, without [SerializeReference], copies by the field's
            // declared type.
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map, depth + 1, out object e) ? e : item);
                copied = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object instance = Activator.CreateInstance(type, true);
                CopyFields(value, instance, type, map, depth + 1);
                copied = instance;
                return true;
            }
            return false;
        }
    }
}
