// Stand-in for the Unity player's frame loop and scene store, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static string sceneToLoad;
        private static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static HashSet<Component> started = new HashSet<Component>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float resumeTime;

            public void Step()
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(this);
                }
                else if (routine.Current is WaitForSeconds wait)
                {
                    resumeTime = Time.time + wait.seconds;
                }
            }
        }

        /// <summary>
        /// Registers the builder of a scene that SceneManager.LoadScene may load.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            builders[name] = build;
        }

        /// <summary>
        /// Takes a built object out of the scene: it is never updated, found or removed by a scene
        /// load, and serves as the original for Instantiate.
        /// </summary>
        public static void MakePrefab(GameObject prefab)
        {
            scene.RemoveAll(item => IsUnder(item, prefab));
        }

        /// <summary>
        /// Launches the game afresh: nothing is left of an earlier run, and the first scene loads.
        /// </summary>
        public static void Start(string firstScene)
        {
            scene.Clear();
            destroyed.Clear();
            coroutines.Clear();
            Tween.running.Clear();
            NavMeshSurface.baked = false;
            Time.timeScale = 1;
            Input.touches = new Touch[0];
            sceneToLoad = firstScene;
            RunFrame(0);
        }

        /// <summary>
        /// Runs one frame of the given seconds: Start, Update, coroutines, tweens, triggers, then the
        /// scene load and the deferred Destroy.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            List<Component> live = scene.Where(item => item.activeInHierarchy).SelectMany(item => item.components).ToList();
            foreach (Component component in live.Where(component => started.Add(component)))
            {
                Send(component, "Start");
            }
            foreach (Component component in live.Where(component => component.gameObject.activeInHierarchy))
            {
                Send(component, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!scene.Contains(coroutine.owner.gameObject) || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (Time.time >= coroutine.resumeTime)
                {
                    coroutine.Step();
                }
            }
            Tween.Step(Time.deltaTime);
            SendTriggers();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                scene.RemoveAll(item => !Root(item).kept);
                builders[name]();
            }
            foreach (GameObject item in destroyed.ToList())
            {
                scene.RemoveAll(other => IsUnder(other, item));
                item.transform.SetParent(null);
            }
            destroyed.Clear();
        }

        /// <summary>
        /// Calls the component's method of that name, private ones included, if it has one.
        /// </summary>
        internal static void Send(Component component, string message, params object[] arguments)
        {
            (Type, string) key = (component.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = messages[key] = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        /// <summary>
        /// Sends OnTriggerEnter to both sides when two active colliders start to overlap.
        /// </summary>
        private static void SendTriggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.components.ForEach(component => Send(component, "OnTriggerEnter", b));
                        b.gameObject.components.ForEach(component => Send(component, "OnTriggerEnter", a));
                    }
                }
            }
            touching = now;
        }

        private static GameObject Root(GameObject item)
        {
            return item.transform.parent == null ? item : Root(item.transform.parent.gameObject);
        }

        private static bool IsUnder(GameObject item, GameObject ancestor)
        {
            return item == ancestor || (item.transform.parent != null && IsUnder(item.transform.parent.gameObject, ancestor));
        }
    }
}
