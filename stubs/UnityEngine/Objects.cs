// Stand-in for Unity's object model: Object, GameObject, Component, MonoBehaviour, Transform and
// RectTransform, with the members the game calls. The life cycle itself runs in Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>A destroyed object counts as null, as in Unity.</summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a == !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b && this == b;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies the object with its children and components; references inside the copy point into it.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = Engine.Build(() => Copy(original, null, map));
            foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform))
            {
                // Only public instance fields are carried over. Unity also copies private fields
                // marked for serialization, but here these keep whatever the new instance's
                // constructor gave them.
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object v = f.GetValue(pair.Key);
                    f.SetValue(pair.Value, v != null && map.TryGetValue(v, out object mapped) ? mapped : v);
                }
            }
            Engine.Activate(made);
            return made[0];
        }

        static void Copy(GameObject o, Transform parent, Dictionary<object, object> map)
        {
            // The copy keeps the original's name, unlike Unity, which appends "(Clone)" to an
            // instantiated object's name.
            var c = new GameObject(o.name, o.transform.GetType()) { active = o.active };
            map[o] = c;
            map[o.transform] = c.transform;
            c.transform.Attach(parent);
            c.transform.localPosition = o.transform.localPosition;
            c.transform.localRotation = o.transform.localRotation;
            c.transform.localScale = o.transform.localScale;
            foreach (Component k in o.components.Skip(1))
            {
                map[k] = c.Attach((Component)Activator.CreateInstance(k.GetType()));
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                Copy(child.gameObject, c.transform, map);
            }
        }

        public static void Destroy(Object o)
        {
            // Destruction takes effect at once by setting flags, with no OnDestroy call and no
            // detaching from the parent, unlike Unity, which defers it to the end of the current
            // frame.
            if (o is GameObject g)
            {
                g.transform.children.ForEach(t => Destroy(t.gameObject));
                g.components.ForEach(k => k.destroyed = true);
            }
            o.destroyed = true;
        }

        /// <summary>Keeps the object's root through scene loads.</summary>
        public static void DontDestroyOnLoad(Object o) => Engine.Root(o as GameObject ?? ((Component)o).gameObject).keep = true;
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true, keep;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Only RectTransform is looked for among the given types, and any other type is
            // ignored, unlike Unity, which adds a component of each listed type.
            Attach(transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.Created(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>Awake runs at once when the object is active and not part of a scene being built.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            if (!Engine.building && activeInHierarchy)
            {
                Engine.Wake(this);
            }
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            // Deactivating only clears the flag here, whereas Unity also calls OnDisable on the
            // object's active scripts.
            active = value;
            if (value && !Engine.building && activeInHierarchy)
            {
                Engine.Wake(this);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>What the screen print shows of this component, if anything.</summary>
        internal virtual string Describe() => null;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();

        public void Invoke(string method, float time) => InvokeRepeating(method, time, 0);

        public void InvokeRepeating(string method, float time, float repeatRate) =>
            StartCoroutine(Repeat(method, time, repeatRate));

        IEnumerator Repeat(string method, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Engine.Call(this, method);
                yield return new WaitForSeconds(repeatRate);
            }
            while (repeatRate > 0);
        }

        /// <summary>Runs the routine to its first yield now; Engine resumes it each frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine(routine);
            if (r.Step())
            {
                routines.Add(r);
            }
        }

        public void StopCoroutine(IEnumerator routine) => routines.RemoveAll(r => r.root == routine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>Keeps the world pose.</summary>
        public void SetParent(Transform p)
        {
            // Only world position and rotation are kept. Unity's SetParent also keeps the world
            // scale, but here localScale stays unchanged, so a scaled new parent changes the
            // child's size.
            Vector3 pos = position;
            Quaternion rot = rotation;
            Attach(p);
            position = pos;
            rotation = rot;
        }

        internal void Attach(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition) : localPosition;
            set
            {
                if (parent)
                {
                    Vector3 v = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
                    value = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
                }
                localPosition = value;
            }
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    }

    public class RectTransform : Transform
    {
    }
}
