// Stand-in for UnityEngine.GameObject: holds components, runs Awake when one is added and passes
// messages such as "Update" to them, as the engine's player loop does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public sealed class GameObject : Object {
        private readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components) {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            transform = (Transform)Attach(rect ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components.Where(type => type != typeof(RectTransform))) Attach(type);
        }

        /// <summary>
        /// This only changes the flag; Unity also runs OnEnable or OnDisable on the components.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)Attach(typeof(T));

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName) {
            foreach (Component component in components.ToArray()) component.Invoke(methodName);
        }

        private Component Attach(Type type) {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            component.Invoke("Awake");
            return component;
        }

        // Children go with their parent, and each component gets its OnDestroy.
        internal override void OnDestroyed() {
            foreach (Transform child in transform.children.ToArray()) Destroy(child.gameObject);
            foreach (Component component in components) Destroy(component);
            transform.SetParent(null, true);
        }
    }
}
