// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, local and world position without rotation or scale, sizeDelta).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        // World position = the parent's world position + the local offset.
        public Vector3 position
        {
            get => mParent == null ? localPosition : mParent.position + localPosition;
            set => localPosition = mParent == null ? value : value - mParent.position;
        }

        // Reparenting keeps localPosition; activeInHierarchy changes enable or disable the subtree.
        public Transform parent { get => mParent; set => SetParent(value); }
        public void SetParent(Transform parent)
        {
            if (parent == mParent || destroyed) return;
            for (Transform t = parent; t != null; t = t.mParent) if (t == this) throw new InvalidOperationException("A transform cannot be parented to its own child.");
            bool was = gameObject.activeInHierarchy;
            Siblings.Remove(Entry);
            mParent = parent;
            Siblings.Add(Entry);
            bool now = gameObject.activeInHierarchy;
            if (was != now) Runtime.ActiveChanged(gameObject, now);
        }

        // A root's siblings are the scene's roots, in creation order.
        IList Siblings => mParent != null ? (IList)mParent.children : Runtime.roots;
        object Entry => mParent != null ? (object)this : gameObject;
        public void SetAsLastSibling() { Siblings.Remove(Entry); Siblings.Add(Entry); }

        public Transform root => mParent == null ? this : mParent.root;

        public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
