// A plain stand-in for the Unity engine: objects, components and transforms.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        public string name;

        public static void Destroy(Object obj, float t = 0f) {
            // The cast makes destroying a component throw here, where Unity removes just that
            // component.
            Engine.destroys.Add(((GameObject)obj, Time.time + t));
        }

        /// <summary>
        /// Copies the object, its components' fields and its children into the running scene and
        /// calls Awake on the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            // MemberwiseClone leaves copied fields pointing at the original's objects, where Unity
            // redirects references inside the copied tree to the copies.
            GameObject copy = original.Copy();
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.objects.AddRange(copy.Tree());
            foreach (GameObject go in copy.Tree()) {
                Engine.Send(go, "Awake");
            }
            return copy;
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        /// <summary>
        /// Made during a scene build, the object belongs to the scene; else it is a prefab.
        /// </summary>
        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            // Unity adds every new GameObject to the active scene. Here an object made outside a
            // build is never found, updated or collided.
            if (Engine.building) {
                Engine.objects.Add(this);
            }
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            // No OnEnable or OnDisable is sent, though Unity would send them.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component) {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => Tree().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);

        internal GameObject Copy() {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.components = components.Select(component => component.CopyTo(copy)).ToList();
            copy.transform = (Transform)transform.CopyTo(copy);
            copy.transform.children = new List<Transform>();
            foreach (Transform child in transform.children) {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal Component CopyTo(GameObject go) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = go;
            return copy;
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
    }

    /// <summary>
    /// Position and z angle relative to the parent; a child follows and turns with it.
    /// </summary>
    public class Transform : Component {
        public Vector3 localPosition;
        float localAngle;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Keeps the world position and rotation, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform p) {
            // The old parent keeps this transform in its children, and a null parent throws. Unity
            // moves the child and accepts null to unparent.
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent = p;
            p.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + Turned(localPosition, parent.rotation.eulerAngles.z);
            set => localPosition = parent == null ? value : Turned(value - parent.position, -parent.rotation.eulerAngles.z);
        }

        public Quaternion rotation {
            get => Quaternion.Euler(0f, 0f, (localAngle + (parent == null ? 0f : parent.rotation.eulerAngles.z)) % 360f);
            set => localAngle = value.eulerAngles.z - (parent == null ? 0f : parent.rotation.eulerAngles.z);
        }

        public Vector3 up {
            get => Turned(new Vector3(0f, 1f), rotation.eulerAngles.z);
            set => rotation = Quaternion.Euler(0f, 0f, System.MathF.Atan2(-value.x, value.y) * 180f / System.MathF.PI);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) {
            localAngle = (localAngle + zAngle) % 360f;
        }

        static Vector3 Turned(Vector3 v, float degrees) {
            float a = degrees * System.MathF.PI / 180f;
            return new Vector3(v.x * System.MathF.Cos(a) - v.y * System.MathF.Sin(a), v.x * System.MathF.Sin(a) + v.y * System.MathF.Cos(a));
        }
    }
}
