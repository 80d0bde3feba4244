// Stand-in for the Unity engine (UnityEngine): objects, GameObjects, components, the hierarchy
// and colliders. The life cycle itself is run by Host (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661 // == follows Unity's rules; Equals stays by reference

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string objectName;

    public virtual string name { get => objectName; set => objectName = value; }

    /// <summary>False once destroyed; a component is also dead while not on a GameObject.</summary>
    internal virtual bool Alive => !destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool aliveA = a is not null && a.Alive, aliveB = b is not null && b.Alive;
        return aliveA && aliveB ? ReferenceEquals(a, b) : aliveA == aliveB;
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object obj) => obj is not null && obj.Alive;

    public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent);

    /// <summary>At the end of the frame, after t seconds of scaled time.</summary>
    public static void Destroy(Object obj, float t = 0f) => Host.destroys.Add((obj, Host.now + t));
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool active = true, asset;
    public int layer;
    public Transform transform { get; }

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = new Transform();
        Host.Attach(transform, this);
        Host.objects.Add(this);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);
    internal bool IsAsset => transform.root.gameObject.asset;
    /// <summary>Takes part in the life cycle: alive, active in the hierarchy, not a prefab.</summary>
    internal bool Live => !destroyed && activeInHierarchy && !IsAsset;

    public void SetActive(bool value)
    {
        if (active == value)
            return;
        active = value;
        // Unlike Unity, neither activating nor deactivating calls OnEnable or OnDisable on the
        // object's scripts.
        if (value)
            Host.Wake(this);
        else
            Host.StopRoutines();
    }

    /// <summary>Stand-in only: marks this root as a prefab asset (no life cycle, not in the scene).</summary>
    public GameObject AsPrefab()
    {
        asset = true;
        return this;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        Component comp = (Component)Activator.CreateInstance(componentType, true);
        Host.Attach(comp, this);
        Host.Defaults(comp, 0);
        if (comp is MonoBehaviour mb && Live)
            Host.Awake(mb);
        return comp;
    }

    public T GetComponent<T>()
    {
        foreach (Component comp in components)
            if (comp is T found)
                return found;
        return default;
    }

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        if (!includeInactive && !activeInHierarchy)
            return default;
        T found = GetComponent<T>();
        foreach (Transform child in transform.children)
            if (found == null)
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
        return found;
    }

    /// <summary>
    /// Inactive objects on the way up are searched too, unlike Unity, where this form skips
    /// components on inactive GameObjects.
    /// </summary>
    public T GetComponentInParent<T>()
    {
        for (Transform cur = transform; cur is not null; cur = cur.parentT)
        {
            T found = cur.gameObject.GetComponent<T>();
            if (found != null)
                return found;
        }
        return default;
    }

    public static GameObject Find(string name)
    {
        foreach (GameObject obj in Host.objects)
            if (obj.name == name && obj.Live)
                return obj;
        return null;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    internal override bool Alive => !destroyed && gameObject is not null;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

/// <summary>Scripts: Awake, Start, Update, FixedUpdate, OnTriggerEnter and OnDestroy are found by reflection.</summary>
public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    internal Host.Hooks hooks;

    public void Invoke(string methodName, float time)
    {
        MethodInfo method = Host.Method(GetType(), methodName);
        if (method == null)
            Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
        else
            Host.invokes.Add((this, method, Host.now + time));
    }

    public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
}

/// <summary>No scale: world = parent.position + parent.rotation * local.</summary>
public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    internal Transform() { }

    public Transform parent => parentT;
    public Transform root => parentT is null ? this : parentT.root;
    public Transform GetChild(int index) => children[index];

    /// <summary>
    /// Only a direct child's exact name matches here. A path such as a/b, which Unity's
    /// Transform.Find walks down the hierarchy, finds nothing.
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 curPosition = position;
        Quaternion curRotation = rotation;
        Link(p);
        if (worldPositionStays)
        {
            position = curPosition;
            rotation = curRotation;
        }
        Host.Wake(gameObject);
    }

    internal void Link(Transform p)
    {
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
    }

    public Vector3 position
    {
        get => parentT is null ? localPosition : parentT.position + parentT.rotation * localPosition;
        set => localPosition = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
    }

    public Quaternion rotation
    {
        get => parentT is null ? localRotation : parentT.rotation * localRotation;
        set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public void LookAt(Transform target) => LookAt(target.position);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 direction = worldPosition - position;
        if (direction.sqrMagnitude > 1e-10f)
            rotation = Quaternion.LookRotation(direction);
    }
}

public class Camera : Behaviour { }
public class Light : Behaviour { }

public class RenderTexture : Object
{
    /// <summary>
    /// Width, height and depth are ignored and nothing is allocated, so Release has nothing to
    /// free, unlike Unity's render textures.
    /// </summary>
    public RenderTexture(int width, int height, int depth) { }
    public void Release() { }
}

public abstract class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;
    internal int serial;
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;
    internal List<Collider> inside = new(), spare = new();
    internal int step;
}
