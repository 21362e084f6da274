// Stand-in for UnityEngine.Transform: position, rotation and the hierarchy with sibling order.
// A child's position follows its parent's; the parent's rotation is left out.
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPosition;

        public Transform parent { get; private set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        /// <summary>
        /// A root transform always gives 0 in this stub, unlike Unity, which gives its place among
        /// the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index) {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Mathf.Min(index, parent.children.Count), this);
        }

        public bool IsChildOf(Transform other) {
            for (Transform t = this; t != null; t = t.parent) {
                if (t == other) return true;
            }
            return false;
        }
    }
}
