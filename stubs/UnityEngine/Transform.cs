// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 lossyScale
        {
            // lossyScale here is the product of the scales up the parent chain, taken component by
            // component, with rotations ignored. Unity derives lossyScale from the world matrix,
            // so the two differ once a rotated parent has non-uniform scale. For example, a parent
            // scaled (2, 1, 1) and turned 90° about z gives a child of unit scale about (1, 2, 1)
            // in Unity but (2, 1, 1) here.
            get { return parentT == null ? localScl : Mul(parentT.lossyScale, localScl); }
        }

        public Vector3 position
        {
            get
            {
                if (parentT == null) return localPos;
                // The parent's world position here uses that same per-level lossyScale, so in deep
                // hierarchies with rotated, non-uniformly scaled parents, children land in other
                // places than Unity's matrix product puts them.
                return Add(parentT.position, Rot(parentT.rotation, Mul(parentT.lossyScale, localPos)));
            }
            set
            {
                if (parentT == null) { localPos = value; return; }
                Vector3 d = Rot(Inverse(parentT.rotation), Sub(value, parentT.position));
                Vector3 s = parentT.lossyScale;
                localPos = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : QMul(parentT.rotation, localRot); }
            set { localRot = parentT == null ? value : QMul(Inverse(parentT.rotation), value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
            List<GameObject> tree = gameObject.Tree();
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.ActiveChanged(tree, before);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        // Child by name, or a path "a/b" below this transform.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void Translate(Vector3 translation) { position = Add(position, Rot(rotation, translation)); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers) { localRot = QMul(localRot, Quaternion.Euler(eulers)); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        internal Transform Root()
        {
            Transform t = this;
            while (t.parentT != null) t = t.parentT;
            return t;
        }

        // AddComponent<RectTransform>: the new transform takes this one's place, values, parent and children.
        internal Transform ReplaceWith(Transform t)
        {
            GameObject go = gameObject;
            t.gameObject = go;
            t.localPos = localPos;
            t.localRot = localRot;
            t.localScl = localScl;
            t.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            t.children = children;
            foreach (Transform c in children) c.parentT = t;
            children = new List<Transform>();
            parentT = null;
            go.components[go.components.IndexOf(this)] = t;
            go.transform = t;
            destroyed = true;
            return t;
        }

        // Plain vector and rotation math kept here so the transform needs only the value types' fields.
        static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static Quaternion QMul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Vector3 Rot(Quaternion q, Vector3 v)
        {
            if (q.x == 0f && q.y == 0f && q.z == 0f) return v;
            // v' = v + 2w(u x v) + 2 u x (u x v), u = (x, y, z)
            float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
            float dx = q.y * cz - q.z * cy, dy = q.z * cx - q.x * cz, dz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + dx), v.y + 2f * (q.w * cy + dy), v.z + 2f * (q.w * cz + dz));
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }

        // With centred anchors and pivot, as the app's UI uses, this is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// sizeDelta is only stored here, and setting it resizes nothing, whereas in Unity it
        /// changes the size of the rect.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
    }
}
