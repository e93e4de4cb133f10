// Stand-in for the Unity player: the scene's roots, play mode, and the player loop that the host
// (example/) calls once a frame. Messages are found by name, public or private, as Unity does.
// Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static int frame;
        internal static float time;
        private static bool playing;
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Empties the scene and the engine's state, and the scripts' static fields, as entering play mode does.</summary>
        public static void Reset(Assembly scripts)
        {
            roots.Clear();
            destroyed.Clear();
            playing = false;
            frame = 0;
            time = 0;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            Physics2D.contacts.Clear();
            PlayerPrefs.Forget();
            foreach (FieldInfo field in scripts.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
        }

        /// <summary>Takes the object out of the scene: it stays a template that only its copies bring to life.</summary>
        public static void MakePrefab(GameObject template)
        {
            roots.Remove(template);
        }

        /// <summary>The scene is loaded: every active object wakes, in hierarchy order.</summary>
        public static void Play()
        {
            playing = true;
            foreach (GameObject root in roots.ToList())
            {
                Wake(root);
            }
        }

        /// <summary>One frame: Start, physics, the host's UI events, Update, coroutines, then the frame's destroys.</summary>
        public static void Step(float frameLength, Action uiEvents = null)
        {
            frame++;
            Time.deltaTime = frameLength * Time.timeScale;
            time += Time.deltaTime;
            foreach (MonoBehaviour b in Running().Where(b => !b.started).ToList())
            {
                if (Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Physics2D.Simulate(Time.deltaTime);
            uiEvents?.Invoke();
            foreach (MonoBehaviour b in Running().Where(b => b.started).ToList())
            {
                if (Live(b))
                {
                    Send(b, "Update");
                }
            }
            foreach (MonoBehaviour b in Running().ToList())
            {
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    if (!c.done && c.lastFrame != frame && time >= c.resumeAt && b.gameObject.activeInHierarchy)
                    {
                        Resume(c);
                    }
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            while (destroyed.Count > 0)
            {
                List<Object> batch = destroyed.Distinct().ToList();
                destroyed.Clear();
                batch.ForEach(Remove);
            }
            Input.keysDown.Clear();
        }

        /// <summary>Quitting disables every object, then saves the prefs, as Unity does.</summary>
        public static void Quit()
        {
            // Quitting here sends behaviours only OnDisable; Unity also sends OnApplicationQuit
            // before it and OnDestroy after it.
            foreach (GameObject root in roots.Where(r => r.activeSelf).ToList())
            {
                Disable(root);
            }
            playing = false;
            PlayerPrefs.Save();
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return roots.ToList().SelectMany(Tree);
        }

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        }

        private static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.Where(c => c.gameObject.activeSelf).ToList().SelectMany(c => ActiveTree(c.gameObject)));
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            return roots.Where(r => r.activeSelf).ToList().SelectMany(ActiveTree).SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => b.awoken && b.enabled);
        }

        private static bool Live(MonoBehaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy && b.gameObject.components.Contains(b);
        }

        private static bool InScene(GameObject go)
        {
            Transform t = go.transform;
            while (t.parent != null)
            {
                t = t.parent;
            }
            return roots.Contains(t.gameObject);
        }

        internal static void Wake(GameObject go)
        {
            if (!playing || !go.activeInHierarchy || !InScene(go))
            {
                return;
            }
            foreach (MonoBehaviour b in ActiveTree(go).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                // This stub sends only Awake; Unity follows each enabled behaviour's Awake with
                // OnEnable.
                Send(b, "Awake");
            }
        }

        /// <summary>The object leaves the active scene: its coroutines stop and its behaviours get OnDisable.</summary>
        internal static void Disable(GameObject go)
        {
            if (!playing || !InScene(go))
            {
                return;
            }
            foreach (MonoBehaviour b in ActiveTree(go).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                b.coroutines.Clear();
                if (b.awoken && b.enabled)
                {
                    Send(b, "OnDisable");
                }
            }
        }

        private static void Remove(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Disable(go);
                }
                if (go.transform.parent == null)
                {
                    roots.Remove(go);
                }
                else
                {
                    go.transform.parent.children.Remove(go.transform);
                }
            }
            else if (obj is Component c && c.gameObject.components.Remove(c) && c is MonoBehaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy)
            {
                // Destroying here gives only OnDisable; Unity also calls OnDestroy on each
                // destroyed behaviour.
                Send(b, "OnDisable");
            }
        }

        internal static void Resume(Coroutine c)
        {
            c.lastFrame = frame;
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? time + wait.seconds : time;
        }

        /// <summary>Calls the method of that name, public or private, if the component has one.</summary>
        internal static object Send(Component target, string name, params object[] args)
        {
            (Type, string, int) key = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = key.Item1; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                methods[key] = method;
            }
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void SendMessage(GameObject go, string name, params object[] args)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, name, args);
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = CopyTree(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in copies.Where(p => p.Value is Component))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every instance field that is neither readonly nor NonSerialized is
                        // copied, private ones included; Unity's Instantiate copies only
                        // serialized fields (public or SerializeField), so private state that
                        // Unity would reset carries over into the copy here.
                        if (!field.IsNotSerialized && !field.IsInitOnly)
                        {
                            field.SetValue(pair.Value, CopyOf(field.GetValue(pair.Key), copies));
                        }
                    }
                }
            }
            if (parent == null)
            {
                roots.Add(copy);
            }
            else
            {
                copy.transform.parent = parent;
                parent.children.Add(copy.transform);
            }
            Wake(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(original.name, false) { tag = original.tag };
            if (!original.activeSelf)
            {
                copy.SetActive(false);
            }
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                copies[c] = cc;
            }
            foreach (Transform child in original.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, copies).transform;
                childCopy.parent = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        /// <summary>References into the copied tree point at the copies; lists are copied.</summary>
        private static object CopyOf(object value, Dictionary<object, object> copies)
        {
            if (value is Object && copies.TryGetValue(value, out object copy))
            {
                return copy;
            }
            if (value is IList list && !(value is Array))
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    listCopy.Add(CopyOf(item, copies));
                }
                return listCopy;
            }
            // Arrays and plain class instances come back shared, not copied; Unity gives a clone
            // its own copies of serialized arrays and serializable classes.
            return value;
        }
    }
}
