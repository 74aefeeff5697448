// Stand-in for the Unity engine's object model: objects, game objects, components and behaviours.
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

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, (Transform)null);
        }

        /// <summary>
        /// Copies the hierarchy with its components, pointing references inside it at the copy's
        /// own objects and copying lists, arrays and materials; the copy is then awoken.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject[] objects = original.transform.GetComponentsInChildren<Transform>(true).Select(item => item.gameObject).ToArray();
            foreach (Object item in objects.Concat<Object>(objects.SelectMany(item => item.components)))
            {
                // The copy keeps the original's name as it is, unlike Unity, which appends
                // "(Clone)" to the root copy's name.
                copies[item] = item.MemberwiseClone();
            }
            foreach (object copy in copies.Values)
            {
                for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(copy), copies));
                    }
                }
            }
            GameObject[] created = objects.Select(item => (GameObject)copies[item]).ToArray();
            created[0].transform.SetParent(parent);
            EngineLoop.scene.AddRange(created);
            foreach (Component component in created.SelectMany(item => item.components).ToList())
            {
                EngineLoop.Send(component, "Awake");
            }
            return created[0];
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value is Object item)
            {
                return copies.TryGetValue(item, out object copy) ? copy : item is Material ? item.MemberwiseClone() : item;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(list.GetType());
                foreach (object element in list)
                {
                    copy.Add(CopyValue(element, copies));
                }
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Removes the object with its children at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            // Only game objects can be destroyed in this stub, while Unity's Destroy also takes
            // components and other objects.
            EngineLoop.destroyed.Add(gameObject);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components of the active scene objects, oldest first.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return EngineLoop.scene.Where(item => item.activeInHierarchy).SelectMany(item => item.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool kept;
        private bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineLoop.scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes, with no OnEnable or OnDisable sent as Unity sends them.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // Awake is sent at once even on an inactive object, unlike Unity, which holds it until
            // the object first becomes active.
            EngineLoop.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.components.OfType<T>()
                .Concat(transform.children.Where(child => includeInactive || child.gameObject.activeInHierarchy).SelectMany(child => child.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine up to its first yield now, then on from frame to frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.Coroutine coroutine = new EngineLoop.Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public void StopAllCoroutines()
        {
            EngineLoop.coroutines.RemoveAll(coroutine => coroutine.owner == this);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
