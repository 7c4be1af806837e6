// Stand-in for the Unity engine (not Unity itself): the player loop that the host (example/) drives.
// A frame runs Start, triggers, Update, due Invoke calls and coroutines, then pending Destroy and
// scene loads. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameStep = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<GameObject> doomed = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        static List<Routine> invokes = new List<Routine>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static float time;
        static int frame, holding;
        static bool tapPending;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string method;
            public float due;
            public int frame;
        }

        // Host side: a tap for the next frame, one frame, the end of the program, and a clean slate.
        public static void Tap() { tapPending = true; }

        public static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            Input.tapped = tapPending;
            tapPending = false;

            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && Alive(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            Triggers();

            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Alive(b)) Send(b, "Update");

            foreach (Routine call in invokes.ToArray())
                if (call.due <= time + 1e-4f)
                {
                    invokes.Remove(call);
                    if (!call.owner.destroyed) Send(call.owner, call.method);
                }

            foreach (Routine routine in routines.ToArray())
            {
                if (!Alive(routine.owner)) routines.Remove(routine);
                else if (routine.frame < frame && routine.due <= time + 1e-4f) Step(routine);
            }

            foreach (GameObject go in doomed.ToArray()) Remove(go);
            doomed.Clear();
            if (SceneManager.loadPending) Load();
            Input.tapped = false;
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Alive(b)) Send(b, "OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Remove(go);
            doomed.Clear();
            routines.Clear();
            invokes.Clear();
            touching.Clear();
            time = 0f;
            Time.timeScale = 1f;
            tapPending = SceneManager.loadPending = false;
        }

        static bool Alive(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

        // Calls a method found by name, private or not, as Unity sends its messages.
        internal static object Send(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) return null;
            try { return info.Invoke(target, info.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new Routine { owner = owner, method = method, due = time + delay });
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            routine.frame = frame;
            bool more;
            try { more = routine.body.MoveNext(); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            // Only WaitForSeconds sets a wait here; any other yielded value, such as a nested
            // IEnumerator, resumes on the next frame, where Unity would wait for a nested
            // coroutine to finish first.
            if (!more) routines.Remove(routine);
            else routine.due = routine.body.Current is WaitForSeconds wait ? time + wait.seconds : 0f;
        }

        // Awake (once) and OnEnable for those now active; held back while a scene or copy is being made.
        internal static void Wake(List<MonoBehaviour> list)
        {
            if (holding > 0) return;
            foreach (MonoBehaviour b in list)
            {
                if (!Alive(b)) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                Send(b, "OnEnable");
            }
        }

        internal static List<MonoBehaviour> BehavioursIn(GameObject go)
        {
            List<MonoBehaviour> list = go.components.OfType<MonoBehaviour>().ToList();
            foreach (Transform child in go.transform.children) list.AddRange(BehavioursIn(child.gameObject));
            return list;
        }

        internal static IEnumerable<BoxCollider> Colliders()
        {
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is BoxCollider box && box.enabled) yield return box;
        }

        // Sends OnTriggerEnter to both sides of each pair that starts to overlap, where one is a
        // trigger and one has a Rigidbody. There is no other physics.
        static void Triggers()
        {
            List<BoxCollider> boxes = Colliders().ToList();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            List<(BoxCollider, BoxCollider)> entering = new List<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (!a.isTrigger && !b.isTrigger || a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entering.Add((a, b));
                }
            // Pairs that stop overlapping are dropped without a message, and pairs still
            // overlapping get none, where Unity sends OnTriggerExit and OnTriggerStay.
            touching = now;
            foreach ((BoxCollider a, BoxCollider b) in entering)
            {
                SendAll(a.gameObject, "OnTriggerEnter", b);
                SendAll(b.gameObject, "OnTriggerEnter", a);
            }
        }

        static void SendAll(GameObject go, string method, object arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (Alive(b)) Send(b, method, arg);
        }

        internal static void Destroy(GameObject go)
        {
            if (go != null) doomed.Add(go);
        }

        static void Remove(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) Remove(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            objects.Remove(go);
            if (!(go.transform.parent is null)) go.transform.parent.children.Remove(go.transform);
        }

        // Removes all but the objects kept by DontDestroyOnLoad and builds the registered scene again.
        static void Load()
        {
            SceneManager.loadPending = false;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null && !go.kept) Remove(go);
            holding++;
            SceneManager.build();
            holding--;
            Wake(behaviours.Where(b => !b.awoken).ToList());
        }

        // A deep copy of the hierarchy, with references inside it pointed at the copies.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> made = new List<Component>();
            holding++;
            GameObject copy = Copy(original, null, map, made);
            holding--;
            copy.name = original.name + "(Clone)";
            // The copy is made active even when the original is inactive, unlike Unity, whose
            // clone keeps the original's active state.
            copy.active = true;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component c in made)
                for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) field.SetValue(c, mapped);
            Wake(made.OfType<MonoBehaviour>().ToList());
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent, false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component component = c.Copy();
                copy.Attach(component);
                made.Add(component);
                map[c] = component;
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform, map, made);
            return copy;
        }
    }
}
