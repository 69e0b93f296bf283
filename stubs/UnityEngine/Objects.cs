/*
 * Stand-in for the game engine's object model (namespace UnityEngine): objects, components, game
 * objects and plain world-space transforms. Only what the scripts call, plus the host's SetParent,
 * activeSelf and SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeSelf) return;
            found.AddRange(t.gameObject.Components.OfType<T>());
            foreach (Transform child in t.Children) Collect(child, includeInactive, found);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public void SetActive(bool value)
        {
            // Deactivating here only clears the flag, whereas Unity also calls OnDisable on the
            // object's enabled scripts when it goes inactive.
            activeSelf = value;
            if (value) foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToList()) Engine.Awaken(b);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            if (component is MonoBehaviour b && activeSelf) Engine.Awaken(b);
            return component;
        }

        public T GetComponent<T>() { return Components.OfType<T>().FirstOrDefault(); }

        // HOST: calls the named method on each script of this object, as the editor does for
        // OnValidate and OnDrawGizmos.
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour b in Components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName);
        }
    }

    // World-space pose only: a parent does not move its children.
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform parent;

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Here localEulerAngles is a separate field that neither reads nor changes rotation; in
        /// Unity it is derived from the local rotation and writes back to it.
        /// </summary>
        public Vector3 localEulerAngles;

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Transform root { get { return parent == null ? this : parent.root; } }

        // HOST: builds the hierarchy.
        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.Children.Remove(this);
            parent = newParent;
            if (parent != null) parent.Children.Add(this);
        }
    }
}
