// Stand-in for the engine's Transform and RectTransform: a plain hierarchy with positions that add
// up along it (no rotation or scale applied to children).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> _children = new List<Transform>();
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localEuler;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; _localEuler = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            // The world rotation is stored as the local rotation without removing the parent's,
            // unlike Unity, which converts it into a local one; the getter still multiplies the
            // parent's in.
            set { localRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localEuler; }
            set { _localEuler = value; _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>A child by name, or by a "child/grandchild" path.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current._children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Transform FindChild(string path) { return Find(path); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
