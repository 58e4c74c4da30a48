// A plain stand-in for the Unity engine: the host's scene, frame loop and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// The host's side: scenes registered by name, the objects of the active scene and one frame.
    /// </summary>
    public static class Engine {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();

        internal static bool building;
        internal static string sceneName, pendingScene;
        internal static readonly List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs one frame and tells whether it ended by loading a scene.
        /// </summary>
        public static bool Frame() {
            // Each frame runs exactly one FixedUpdate and one physics step, where Unity runs as
            // many fixed steps as real time calls for.
            Time.time += Time.fixedDeltaTime;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started)) {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            SendAll("FixedUpdate");
            Physics2D.Step();
            SendAll("Update");
            SendAll("LateUpdate");
            foreach (var destroy in destroys.Where(d => d.time <= Time.time).ToList()) {
                destroys.Remove(destroy);
                foreach (GameObject go in destroy.obj.Tree().ToList()) {
                    go.destroyed = true;
                    objects.Remove(go);
                }
                destroy.obj.transform.parent?.children.Remove(destroy.obj.transform);
            }
            if (pendingScene == null) {
                return false;
            }
            objects.ForEach(go => go.destroyed = true);
            objects.Clear();
            destroys.Clear();
            sceneName = pendingScene;
            pendingScene = null;
            building = true;
            scenes[sceneName]();
            building = false;
            objects.ToList().ForEach(go => Send(go, "Awake"));
            return true;
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        static void SendAll(string message) {
            foreach (MonoBehaviour behaviour in Behaviours()) {
                if (behaviour.gameObject.activeInHierarchy) {
                    Call(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Sends a message to every script of an active object, private methods too.
        /// </summary>
        internal static void Send(GameObject go, string message, object argument = null) {
            if (go.activeInHierarchy) {
                go.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Call(behaviour, message, argument));
            }
        }

        static void Call(MonoBehaviour behaviour, string message, object argument = null) {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method)) {
                methods[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // DoNotWrapExceptions lets a script's exception end the whole frame, where Unity logs
            // it and carries on with the other scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public float angularVelocity;
        internal Vector2 force;

        /// <summary>
        /// The mass is 1: an impulse changes the velocity at once, a force over the next step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
            if (mode == ForceMode2D.Impulse) {
                velocity += force;
            } else {
                this.force += force;
            }
        }
    }

    /// <summary>
    /// Every collider is a circle around its object's position.
    /// </summary>
    public class Collider2D : Behaviour {
        public bool isTrigger;

        internal virtual float circleRadius => 0f;
        internal Vector2 center => transform.position;

        public Vector2 ClosestPoint(Vector2 position) {
            Vector2 offset = position - center;
            return offset.magnitude <= circleRadius ? position : center + offset.normalized * circleRadius;
        }

        /// <summary>
        /// The contact filter is ignored here, where Unity applies it.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results) {
            results.Clear();
            results.AddRange(Physics2D.Colliders().Where(other => other != this && Physics2D.Overlap(this, other)));
            return results.Count;
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;

        internal override float circleRadius => radius;
    }

    /// <summary>
    /// Taken as the circle around its paths.
    /// </summary>
    public class PolygonCollider2D : Collider2D {
        List<Vector2[]> paths = new List<Vector2[]>();

        internal override float circleRadius => paths.SelectMany(path => path).Select(point => point.magnitude).DefaultIfEmpty(0f).Max();

        public int pathCount {
            get => paths.Count;
            set => paths = Enumerable.Range(0, value).Select(i => i < paths.Count ? paths[i] : new Vector2[0]).ToList();
        }

        public void SetPath(int index, Vector2[] points) {
            paths[index] = points;
        }
    }

    public class Collision2D {
        public GameObject gameObject;
    }

    public struct ContactFilter2D {
        public ContactFilter2D NoFilter() => this;
    }

    public struct ContactPoint2D {
    }

    public static class Physics2D {
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Colliders().Where(c => (c.center - point).magnitude < radius + c.circleRadius).ToArray();

        public static Vector2 ClosestPoint(Vector2 position, Collider2D collider) => collider.ClosestPoint(position);

        internal static List<Collider2D> Colliders() => Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider2D>()).ToList();

        internal static bool Overlap(Collider2D a, Collider2D b) => (a.center - b.center).magnitude < a.circleRadius + b.circleRadius;

        /// <summary>
        /// Sends Enter for pairs that began to overlap and, for trigger pairs, Exit for those that
        /// stopped, then moves the bodies. A pair needs a body on at least one side.
        /// </summary>
        internal static void Step() {
            List<Collider2D> colliders = Colliders();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>(), bodyB = b.GetComponent<Rigidbody2D>();
                    // Overlapping colliders never push each other apart here, unlike Unity, and no
                    // Stay messages are sent.
                    if (bodyA != bodyB && Overlap(a, b)) {
                        bool known = contacts.TryGetValue((a, b), out bool trigger);
                        now[(a, b)] = known ? trigger : a.isTrigger || b.isTrigger;
                        if (!known) {
                            Enter(a, b, now[(a, b)]);
                        }
                    }
                }
            }
            // Only trigger pairs get an Exit message; OnCollisionExit2D is never sent, unlike
            // Unity.
            foreach (var ((a, b), trigger) in contacts.Where(contact => contact.Value && !now.ContainsKey(contact.Key))) {
                Engine.Send(a.gameObject, "OnTriggerExit2D", b);
                Engine.Send(b.gameObject, "OnTriggerExit2D", a);
            }
            contacts = now;
            foreach (Rigidbody2D body in Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>())) {
                body.velocity += body.force * Time.fixedDeltaTime;
                body.force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                body.transform.Rotate(0f, 0f, body.angularVelocity * Time.fixedDeltaTime);
            }
        }

        static void Enter(Collider2D a, Collider2D b, bool trigger) {
            if (trigger) {
                Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
            } else {
                Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
            }
        }
    }

    public static class LayerMask {
        /// <summary>
        /// Only Default is known here, while Unity also knows its other built-in layers, such as
        /// UI.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : -1;
    }
}
