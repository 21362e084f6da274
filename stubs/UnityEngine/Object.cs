// Stand-in for UnityEngine.Object: a destroyed object compares equal to null, as in Unity.
namespace UnityEngine {
    public class Object {
        private bool destroyed;

        public virtual string name { get; set; }

        // Unity destroys at the end of the frame; here it happens at once.
        public static void Destroy(Object obj) {
            if (obj == null) return;
            obj.destroyed = true;
            obj.OnDestroyed();
        }

        // There are no scene loads here, so every object already survives them.
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void OnDestroyed() { }

        private static bool Alive(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj && this == obj;
        public override int GetHashCode() => base.GetHashCode();
    }
}
