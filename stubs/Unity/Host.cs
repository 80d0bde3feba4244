// Stand-in for the Unity engine's player loop (UnityEngine): the host side that runs frames,
// the life cycle, Unity's serialization rules (defaults and Instantiate copies) and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050 // Unity reads the [Serializable] and [NonSerialized] flags

namespace UnityEngine;

/// <summary>Stand-in only: the loop the host calls (Unity runs it itself).</summary>
public static class Host
{
    internal sealed class Hooks
    {
        internal MethodInfo awake, start, update, fixedUpdate, trigger, destroy;
    }

    sealed class Routine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal int frame;
    }

    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(MonoBehaviour owner, MethodInfo method, double at)> invokes = new();
    internal static readonly List<(Object obj, double at)> destroys = new();
    internal static readonly List<AsyncOperation> loads = new();
    static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Collider> colliders = new();
    static readonly List<NavMeshAgent> agents = new();
    static readonly List<Routine> routines = new();
    static readonly Dictionary<Type, Hooks> hooks = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    static readonly Dictionary<Type, FieldInfo[]> fields = new();
    internal static double now;
    static double fixedTime;
    static int frame, step, serial;

    /// <summary>Live GameObjects outside prefabs, active or not, in creation order.</summary>
    public static List<GameObject> sceneObjects => objects.Where(o => !o.destroyed && !o.IsAsset).ToList();

    #region Loop
    /// <summary>One frame: scene loads, Starts, fixed steps, Update, coroutines, Invokes, destroys.</summary>
    public static void RunFrame(float seconds)
    {
        frame++;
        AdvanceLoads();
        float scaled = seconds * Time.timeScale;
        Time.deltaTime = scaled;
        now += scaled;
        Pass(null);
        // Every owed fixed step runs, however long the frame was. Unity instead caps the catch-up
        // at Time.maximumDeltaTime.
        for (fixedTime += scaled; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
        {
            Time.deltaTime = Time.fixedDeltaTime;
            Pass(h => h.fixedUpdate);
            foreach (NavMeshAgent agent in agents.ToArray())
                if (agent.enabled && agent.gameObject.Live)
                    agent.Move(agent.speed * Time.fixedDeltaTime);
            Triggers();
        }
        Time.deltaTime = scaled;
        Pass(h => h.update);
        // A coroutine resumes on the next frame whatever it yielded. Unity would honour
        // WaitForSeconds, WaitForFixedUpdate, nested coroutines and other yield instructions.
        foreach (Routine r in routines.ToArray())
            if (!r.owner || !r.owner.gameObject.activeInHierarchy || r.frame != frame && !Step(r))
                routines.Remove(r);
        foreach (var d in invokes.ToArray())
            if (d.at <= now + 1e-9 && invokes.Remove(d) && d.owner)
                Call(d.owner, d.method);
        Predicate<(Object obj, double at)> due = d => d.at <= now + 1e-9;
        List<(Object obj, double at)> dueNow = destroys.FindAll(due);
        destroys.RemoveAll(due);
        foreach ((Object obj, double at) d in dueNow)
            DestroyNow(d.obj);
        if (dueNow.Count > 0)
            Cleanup();
    }

    public static void Reset()
    {
        foreach (GameObject obj in objects)
            Kill(obj);
        objects.Clear();
        Cleanup();
        invokes.Clear();
        routines.Clear();
        destroys.Clear();
        loads.Clear();
        SceneManager.builders.Clear();
        now = fixedTime = frame = 0;
        Time.deltaTime = 0f;
        (Time.timeScale, Time.fixedDeltaTime) = (1f, 0.02f);
        (Application.quitRequested, QualitySettings.level) = (false, 0);
        Mouse.current.delta.value = Mouse.current.scroll.value = Vector2.zero;
        (Cursor.visible, Cursor.lockState) = (true, CursorLockMode.None);
    }

    /// <summary>
    /// Every Start that is due, as Unity runs them before a phase, then the picked method, on the
    /// behaviours that existed before the pass.
    /// </summary>
    static void Pass(Func<Hooks, MethodInfo> pick)
    {
        MonoBehaviour[] all = behaviours.ToArray();
        foreach (MonoBehaviour mb in all)
        {
            if (!mb.started && Ready(mb))
            {
                mb.started = true;
                Call(mb, mb.hooks.start);
            }
        }
        foreach (MonoBehaviour mb in all)
        {
            MethodInfo method = pick?.Invoke(mb.hooks);
            if (method != null && mb.started && Ready(mb))
                Call(mb, method);
        }
    }

    static bool Ready(MonoBehaviour mb) => mb.enabled && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy;

    /// <summary>A collider entering an active trigger sphere calls OnTriggerEnter once per entry.</summary>
    static void Triggers()
    {
        step++;
        List<(Collider col, Vector3 at)> zones = new(), bodies = new();
        foreach (Collider col in colliders)
            if (col.enabled && col.gameObject.Live)
                (col.isTrigger ? zones : bodies).Add((col, col.transform.position));
        (Collider col, Vector3 at)[] others = bodies.ToArray();
        foreach ((Collider trigger, Vector3 c) in zones)
        {
            // Unlike Unity, only sphere triggers detect entries, and another collider counts as
            // inside when its position point is inside. No Rigidbody is needed, and two triggers
            // never meet. OnTriggerEnter runs only on the trigger's scripts, not on the entering
            // collider's. OnTriggerStay and OnTriggerExit are never sent.
            if (trigger is not SphereCollider sphere)
                continue;
            // Both lists follow the colliders' creation order, so one pass tells who was inside.
            List<Collider> was = sphere.step == step - 1 ? sphere.inside : new List<Collider>(), cur = sphere.spare;
            cur.Clear();
            float r2 = sphere.radius * sphere.radius;
            int j = 0;
            for (int i = 0; i < others.Length; i++)
            {
                Vector3 p = others[i].at;
                Collider other = others[i].col;
                if ((p.x - c.x) * (p.x - c.x) + (p.y - c.y) * (p.y - c.y) + (p.z - c.z) * (p.z - c.z) > r2 || ReferenceEquals(other.gameObject, trigger.gameObject))
                    continue;
                cur.Add(other);
                while (j < was.Count && was[j].serial < other.serial)
                    j++;
                if (j == was.Count || !ReferenceEquals(was[j], other))
                    foreach (Component comp in trigger.gameObject.components.ToArray())
                        if (comp is MonoBehaviour mb)
                            Call(mb, mb.hooks.trigger, other);
            }
            sphere.spare = sphere.inside;
            sphere.inside = cur;
            sphere.step = step;
        }
    }

    static void AdvanceLoads()
    {
        foreach (AsyncOperation op in loads.ToArray())
        {
            op.progress = Mathf.Min(0.9f, 0.09f * ++op.frames);
            // A load here always finishes on its eleventh frame: progress rises by 0.09 a frame to
            // 0.9 by frame 10, then the scene loads. Unity's progress instead follows the real
            // loading work.
            if (op.frames <= 10 || !loads.Remove(op))
                continue;
            SceneManager.LoadScene(op.scene);
            (op.progress, op.isDone) = (1f, true);
        }
    }

    internal static void Call(MonoBehaviour target, MethodInfo method, params object[] args)
    {
        if (method == null)
            return;
        // Unity logs a script's exception and goes on with the frame.
        try { method.Invoke(target, args); }
        catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
    }
    #endregion

    #region Life cycle
    internal static void Attach(Component comp, GameObject obj)
    {
        comp.gameObject = obj;
        obj.components.Add(comp);
        if (comp is MonoBehaviour mb)
        {
            Type type = mb.GetType();
            // Only these six messages are ever called. LateUpdate, OnEnable, OnDisable,
            // OnTriggerStay, OnTriggerExit, collision messages and the rest that Unity sends never
            // run here.
            if (!hooks.TryGetValue(type, out mb.hooks))
                hooks[type] = mb.hooks = new Hooks
                {
                    awake = Method(type, "Awake"),
                    start = Method(type, "Start"),
                    update = Method(type, "Update"),
                    fixedUpdate = Method(type, "FixedUpdate"),
                    trigger = Method(type, "OnTriggerEnter", typeof(Collider)),
                    destroy = Method(type, "OnDestroy")
                };
            if (mb.hooks.start != null || mb.hooks.update != null || mb.hooks.fixedUpdate != null)
                behaviours.Add(mb);
        }
        else if (comp is Collider col)
        {
            col.serial = ++serial;
            colliders.Add(col);
        }
        else if (comp is NavMeshAgent agent)
            agents.Add(agent);
    }

    /// <summary>By name, private ones and base scripts' too.</summary>
    internal static MethodInfo Method(Type type, string name, params Type[] args)
    {
        if (methods.TryGetValue((type, name), out MethodInfo found))
            return found;
        for (Type cur = type; found == null && cur != null && cur != typeof(MonoBehaviour); cur = cur.BaseType)
            found = cur.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
        return methods[(type, name)] = found;
    }

    internal static void Awake(MonoBehaviour mb)
    {
        mb.awoken = true;
        Call(mb, mb.hooks.awake);
    }

    /// <summary>Awake, once, on an object now active in the scene, and its children.</summary>
    internal static void Wake(GameObject obj)
    {
        if (!obj.Live)
            return;
        foreach (Component comp in obj.components.ToArray())
            if (comp is MonoBehaviour mb && !mb.awoken && !mb.destroyed)
                Awake(mb);
        foreach (Transform child in obj.transform.children.ToArray())
            Wake(child.gameObject);
    }

    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
    {
        Routine r = new() { owner = owner, body = body };
        if (Step(r))
            routines.Add(r);
        return new Coroutine();
    }

    static bool Step(Routine r)
    {
        r.frame = frame;
        try
        {
            if (!r.body.MoveNext())
                return false;
        }
        catch (Exception e) { Console.WriteLine(e); return false; }
        return true;
    }

    internal static void StopRoutines() => routines.RemoveAll(r => !r.owner || !r.owner.gameObject.activeInHierarchy);

    static void DestroyNow(Object obj)
    {
        if (obj is null || obj.destroyed)
            return;
        if (obj is GameObject g)
        {
            g.transform.Link(null);
            Kill(g);
        }
        else if (obj is Component comp && comp is not Transform)
        {
            comp.destroyed = true;
            comp.gameObject?.components.Remove(comp);
        }
        else
            obj.destroyed = true;
    }

    /// <summary>OnDestroy runs on the scripts that were awoken, as Unity does.</summary>
    static void Kill(GameObject obj)
    {
        if (!obj.destroyed)
            foreach (Component comp in obj.components.ToArray())
                if (comp is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    Call(mb, mb.hooks.destroy);
        obj.destroyed = true;
        foreach (Component comp in obj.components)
            comp.destroyed = true;
        foreach (Transform child in obj.transform.children)
            Kill(child.gameObject);
    }

    static void Cleanup()
    {
        objects.RemoveAll(o => o.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        colliders.RemoveAll(c => c.destroyed);
        agents.RemoveAll(a => a.destroyed);
    }

    internal static void ClearScene()
    {
        foreach (GameObject obj in objects.ToArray())
            if (!obj.destroyed && obj.transform.parentT is null && !obj.asset)
                Kill(obj);
        Cleanup();
    }
    #endregion

    #region Serialization rules
    /// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized] or readonly, of a serializable type.</summary>
    internal static FieldInfo[] Fields(Type type)
    {
        if (fields.TryGetValue(type, out FieldInfo[] found))
            return found;
        List<FieldInfo> list = new();
        for (Type cur = type; cur != null && cur != typeof(object); cur = cur.BaseType)
            foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                    list.Add(f);
        return fields[type] = list.ToArray();
    }

    internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

    static bool Serializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            return true;
        // Nested arrays and lists pass this check, though Unity does not serialize an array or
        // list whose elements are arrays or lists.
        if (Element(t) is Type element)
            return Serializable(element);
        return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
    }

    static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

    /// <summary>Null serialized fields get "", an empty list or array, a new instance.</summary>
    internal static void Defaults(object target, int depth)
    {
        foreach (FieldInfo f in Fields(target.GetType()))
            if (f.GetValue(target) == null && NewValue(f.FieldType, depth) is object value)
                f.SetValue(target, value);
    }

    internal static object NewValue(Type t, int depth)
    {
        if (t == typeof(string))
            return "";
        if (t.IsArray)
            return Array.CreateInstance(t.GetElementType(), 0);
        if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || depth > 7)
            return null;
        object value = New(t);
        if (!IsList(t))
            Defaults(value, depth + 1);
        return value;
    }

    /// <summary>Copies the whole hierarchy; serialized fields are deep copies with references into it remapped.</summary>
    internal static Object Clone(Object original, Transform parent)
    {
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        Dictionary<Object, Object> map = new();
        GameObject copy = CopyTree(source, map);
        copy.name = source.name + "(Clone)";
        foreach (KeyValuePair<Object, Object> pair in map)
            if (pair.Key is Component comp && comp is not Transform)
                foreach (FieldInfo f in Fields(comp.GetType()))
                    f.SetValue(pair.Value, Copy(f.GetValue(comp), map, 0));
        if (parent is null)
        {
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
        }
        else
            copy.transform.Link(parent);
        Wake(copy);
        return map[original];
    }

    static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
    {
        GameObject copy = new(source.name) { layer = source.layer, active = source.active };
        map[source] = copy;
        map[source.transform] = copy.transform;
        copy.transform.localPosition = source.transform.localPosition;
        copy.transform.localRotation = source.transform.localRotation;
        foreach (Component comp in source.components)
        {
            if (comp is Transform)
                continue;
            Component newComp = (Component)Activator.CreateInstance(comp.GetType(), true);
            Attach(newComp, copy);
            map[comp] = newComp;
        }
        foreach (Transform child in source.transform.children)
            CopyTree(child.gameObject, map).transform.Link(copy.transform);
        return copy;
    }

    static object Copy(object value, Dictionary<Object, Object> map, int depth)
    {
        switch (value)
        {
            case null:
            case string _:
                return value;
            case Object obj:
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            case Array array:
                Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                return newArray;
            case IList list:
                IList newList = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list)
                    newList.Add(Copy(item, map, depth));
                return newList;
        }
        Type type = value.GetType();
        if (type.IsValueType || depth > 7)
            return value;
        object copy = New(type);
        foreach (FieldInfo f in Fields(type))
            f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
        return copy;
    }
    #endregion
}
