// The host's side of the engine stand-in (not engine API): a fresh world, the frame loop that runs
// Awake/Start/Update, coroutines and tweens in game time, prefabs and resources, and the pause, quit,
// key and pointer events that the device would send.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount { get; private set; }

        /// <summary>The pointer in world units, as Input.mousePosition reports it.</summary>
        public static Vector3 pointer;

        /// <summary>Empties the world and keeps PlayerPrefs in the named file.</summary>
        public static void Reset(string prefsFile)
        {
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            resources.Clear();
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            pointer = Vector3.zero;
            Input.keysDown.Clear();
            PlayerPrefs.open(prefsFile);
            LeanTween.reset();
            Random.InitState(Environment.TickCount);
            Heyzap.HeyzapAds.reset();
            Social.reportedScores.Clear();
            Social.reportedProgress.Clear();
            Prime31.StoreKitManager.reset();
            RemoteSettings.values.Clear();
            CloudKeyValueStore.values.Clear();
            ShareSheet.lastCaption = null;
        }

        /// <summary>One frame of the given length: Start, Update, coroutines, tweens.</summary>
        public static void Step(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds;
            Time.time += seconds;
            List<MonoBehaviour> live = behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    // A Start that returns IEnumerator only has its iterator made and dropped, so
                    // its body never runs, where Unity runs such a Start as a coroutine.
                    call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (!coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
                else if (frameCount > coroutine.waitFrame && Time.time >= coroutine.waitUntil - 0.0001f)
                {
                    advance(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
            LeanTween.update(seconds);
            Input.keysDown.Clear();
        }

        /// <summary>Runs frames of frameLength until the given game time has passed.</summary>
        public static void Run(float seconds, float frameLength = 1f / 30f)
        {
            for (float passed = 0; passed < seconds - 0.0001f; passed += frameLength)
            {
                Step(Math.Min(frameLength, seconds - passed));
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void SendPause(bool pause)
        {
            broadcast("OnApplicationPause", pause);
            if (pause)
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>The app quits: OnApplicationQuit everywhere, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        /// <summary>Takes the object out of the scene: it is never updated, only copied.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.isPrefab = true;
        }

        public static void RegisterResource(string path, Object resource)
        {
            resources[path] = resource;
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(o => !o.destroyed); }
        }

        internal static Object loadResource(string path)
        {
            Object resource;
            return resources.TryGetValue(path, out resource) ? resource : null;
        }

        static void broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    MethodInfo method = findMethod(behaviour.GetType(), methodName);
                    if (method != null)
                    {
                        invoke(behaviour, method, args);
                    }
                }
            }
        }

        static void call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = findMethod(behaviour.GetType(), methodName);
            if (method != null && method.GetParameters().Length == 0)
            {
                invoke(behaviour, method, null);
            }
        }

        internal static void invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static MethodInfo findMethod(Type type, string methodName)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, methodName), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName);
            }
            methods[(type, methodName)] = found;
            return found;
        }

        internal static void awake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.awoken)
            {
                behaviour.awoken = true;
                call(behaviour, "Awake");
            }
        }

        internal static void awaken(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToList())
            {
                awake(component);
            }
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    awaken(child.gameObject);
                }
            }
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            advance(coroutine);
            return coroutine;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == owner)
                {
                    coroutine.done = true;
                }
            }
        }

        static void advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutine.done = true;
                return;
            }
            coroutine.waitFrame = frameCount;
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            // Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
            // coroutine or IEnumerator included, resumes on the next frame, whereas Unity waits
            // for a yielded coroutine to finish.
            coroutine.waitUntil = wait != null ? Time.time + wait.seconds : 0;
        }

        /// <summary>
        /// Removal happens at once and no OnDestroy is called, whereas Unity defers destruction to
        /// the end of the frame and calls OnDestroy first.
        /// </summary>
        internal static void destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject == null)
            {
                Component component = (Component)obj;
                component.gameObject.components.Remove(component);
                behaviours.Remove(component as MonoBehaviour);
                return;
            }
            gameObject.destroyed = true;
            gameObject.transform.setParent(null);
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                destroy(child.gameObject);
            }
            objects.Remove(gameObject);
            behaviours.RemoveAll(b => b.gameObject == gameObject);
        }

        // Copies the object and its children with every component. References that point inside
        // the copied tree are pointed at the copies, lists are copied, as the engine's serializer does.
        internal static GameObject clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = copyTree(source, map);
            foreach (Object copied in map.Values.ToList())
            {
                if (copied is MonoBehaviour)
                {
                    remapFields(copied, map);
                }
            }
            copy.transform.setParent(parent);
            if (copy.activeInHierarchy)
            {
                awaken(copy);
            }
            return copy;
        }

        static GameObject copyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                // MemberwiseClone copies every field, private and unserialized ones too, and
                // afterwards only object references and generic lists are remapped, so an array,
                // dictionary or other reference field stays shared with the source; Unity copies
                // only serialized fields and copies serialized arrays as well.
                Component componentCopy = (Component)component.shallowCopy();
                MonoBehaviour behaviour = componentCopy as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.awoken = false;
                    behaviour.started = false;
                }
                copy.attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform.children)
            {
                copyTree(child.gameObject, map).transform.setParent(copy.transform);
            }
            return copy;
        }

        // A null public list field starts empty, as the engine's serializer leaves it.
        internal static void fillLists(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        static void remapFields(Object copied, Dictionary<Object, Object> map)
        {
            for (Type t = copied.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copied);
                    Object reference = value as Object;
                    Object mapped;
                    if (reference != null && map.TryGetValue(reference, out mapped))
                    {
                        field.SetValue(copied, mapped);
                    }
                    else if (value is IList && field.FieldType.IsGenericType)
                    {
                        IList list = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (object item in (IList)value)
                        {
                            Object itemReference = item as Object;
                            list.Add(itemReference != null && map.TryGetValue(itemReference, out mapped) ? mapped : item);
                        }
                        field.SetValue(copied, list);
                    }
                }
            }
        }
    }
}
