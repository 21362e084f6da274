// Stand-in for UnityEngine.Component: a part of a GameObject.
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

        // Calls the component's own method of that name, private ones too, as Unity's messages do.
        internal void Invoke(string methodName) {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(this, null);
        }

        internal override void OnDestroyed() => Invoke("OnDestroy");
    }
}
