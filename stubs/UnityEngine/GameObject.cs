// Stands in for the Unity engine: GameObject (components, activation, Find by path, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;          // made by a prefab builder: a template, outside the scene
        readonly Transform trans;

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.assetMode > 0;
            trans = new Transform();
            trans.go = this;
            this.components.Add(trans);
            Engine.Register(this);
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return trans; } }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeFlag) return false;
                Transform p = trans.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // Calling SetActive on a destroyed object does nothing here, whereas Unity throws a
            // MissingReferenceException for any use of a destroyed GameObject.
            if (destroyed || activeFlag == value) return;
            activeFlag = value;
            Engine.SyncHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: not a component type: " + type);
            if (type == typeof(Transform)) return trans;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T) list.Add((T)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in trans.ChildList())
            {
                Component c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (!c.destroyed && c is T) list.Add((T)c);
            foreach (Transform child in trans.ChildList())
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            // A destroyed object returns quietly here, whereas Unity throws a
            // MissingReferenceException.
            if (destroyed) return;
            bool found = false;
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c is MonoBehaviour && Engine.CallMessage(c, methodName, value, true)) found = true;
            // Unity's default RequireReceiver option reports a missing receiver as an error, not
            // as a warning as this stub does.
            if (!found) Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>"/a/b" starts at a root named a; "a/b" at any object named a. Active objects only.</summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool fromRoot = path[0] == '/';
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[0]) continue;
                if (fromRoot && go.transform.parent != null) continue;
                GameObject hit = Descend(go, parts, 1);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject Descend(GameObject go, string[] parts, int index)
        {
            if (!go.activeInHierarchy) return null;
            if (index == parts.Length) return go;
            foreach (Transform child in go.transform.ChildList())
            {
                if (child.gameObject.name != parts[index]) continue;
                GameObject hit = Descend(child.gameObject, parts, index + 1);
                if (hit != null) return hit;
            }
            return null;
        }
    }
}
