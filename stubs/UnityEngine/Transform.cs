// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and plain local/world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return lp; }
            set { lp = value; }
        }

        public Quaternion localRotation
        {
            get { return lr; }
            set { lr = value; }
        }

        public Vector3 localScale
        {
            get { return ls; }
            set { ls = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return lr.eulerAngles; }
            set { lr = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return IsIdentity(this) ? lr : Q.ToQuaternion(WorldQ()); }
            set { lr = IsIdentity(parentT) ? value : Q.ToQuaternion(Q.Mul(Q.Inv(parentT.WorldQ()), Q.Of(value))); }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // Every root transform gives 0. Unity gives a root its index among the root objects of
            // its scene.
            return parentT == null ? 0 : parentT.children.IndexOf(this);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == (object)parentT)
                return;
            GameObject go = gameObj;
            bool was = go.activeInHierarchy, keepRot = IsIdentity(parentT) && IsIdentity(parent);
            Vector3 wp = position, wl = Lossy();
            Q wr = WorldQ();
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = wp;
                if (!keepRot)
                    lr = Q.ToQuaternion(parent == null ? wr : Q.Mul(Q.Inv(parent.WorldQ()), wr));
                Vector3 pl = parent == null ? Vector3.one : parent.Lossy();
                ls = new Vector3(Div(wl.x, pl.x), Div(wl.y, pl.y), Div(wl.z, pl.z));
            }
            if (go.asset || was == go.activeInHierarchy)
                return;
            if (was)
                Engine.Deactivate(go, true);
            else
                Engine.Activate(go, false);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = new Vector3(position.x * ls.x, position.y * ls.y, position.z * ls.z);
            if (!IsIdentityLocal())
                v = Q.Rotate(Q.Of(lr), v);
            v = v + lp;
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = (parentT == null ? position : parentT.InverseTransformPoint(position)) - lp;
            if (!IsIdentityLocal())
                v = Q.Rotate(Q.Inv(Q.Of(lr)), v);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        internal void SetParentRaw(Transform parent)
        {
            parentT?.children.Remove(this);
            parentT = parent;
            if (parent == null)
                return;
            parent.children.Add(this);
            Engine.SetTree(gameObj, parent.gameObj.sceneData, parent.gameObj.asset);
        }

        internal static void Upgrade(GameObject go)
        {
            Transform o = go.tr;
            var r = new RectTransform { gameObj = go, lp = o.lp, lr = o.lr, ls = o.ls, parentT = o.parentT };
            if (o.parentT != null)
                o.parentT.children[o.parentT.children.IndexOf(o)] = r;
            r.children.AddRange(o.children);
            foreach (Transform c in r.children)
                c.parentT = r;
            go.components[go.components.IndexOf(o)] = r;
            go.tr = r;
            o.destroyed = true;
        }

        internal virtual void CopyFrom(Transform src)
        {
            lp = src.lp;
            lr = src.lr;
            ls = src.ls;
        }

        Vector3 Lossy()
        {
            if (parentT == null)
                return ls;
            Vector3 p = parentT.Lossy();
            return new Vector3(p.x * ls.x, p.y * ls.y, p.z * ls.z);
        }

        Q WorldQ()
        {
            Q q = Q.Of(lr);
            return parentT == null ? q : Q.Mul(parentT.WorldQ(), q);
        }

        bool IsIdentityLocal()
        {
            Vector3 e = lr.eulerAngles;
            return e.x == 0f && e.y == 0f && e.z == 0f;
        }

        static bool IsIdentity(Transform t)
        {
            for (; t != null; t = t.parentT)
                if (!t.IsIdentityLocal())
                    return false;
            return true;
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        struct Q
        {
            double w, x, y, z;

            Q(double w, double x, double y, double z)
            {
                this.w = w;
                this.x = x;
                this.y = y;
                this.z = z;
            }

            internal static Q Of(Quaternion q)
            {
                Vector3 e = q.eulerAngles;
                double r = Math.PI / 360.0;
                var qx = new Q(Math.Cos(e.x * r), Math.Sin(e.x * r), 0, 0);
                var qy = new Q(Math.Cos(e.y * r), 0, Math.Sin(e.y * r), 0);
                var qz = new Q(Math.Cos(e.z * r), 0, 0, Math.Sin(e.z * r));
                return Mul(Mul(qy, qx), qz);
            }

            internal static Q Mul(Q a, Q b)
            {
                return new Q(a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
                    a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                    a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                    a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w);
            }

            internal static Q Inv(Q a)
            {
                return new Q(a.w, -a.x, -a.y, -a.z);
            }

            internal static Vector3 Rotate(Q q, Vector3 v)
            {
                double tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
                return new Vector3((float)(v.x + q.w * tx + q.y * tz - q.z * ty),
                    (float)(v.y + q.w * ty + q.z * tx - q.x * tz),
                    (float)(v.z + q.w * tz + q.x * ty - q.y * tx));
            }

            internal static Quaternion ToQuaternion(Q q)
            {
                double m12 = 2 * (q.y * q.z - q.w * q.x), d = 180.0 / Math.PI, ex, ey, ez;
                if (Math.Abs(m12) > 0.99999)
                {
                    ex = m12 > 0 ? -90 : 90;
                    ey = Math.Atan2(-2 * (q.x * q.z - q.w * q.y), 1 - 2 * (q.y * q.y + q.z * q.z)) * d;
                    ez = 0;
                }
                else
                {
                    ex = Math.Asin(-m12) * d;
                    ey = Math.Atan2(2 * (q.x * q.z + q.w * q.y), 1 - 2 * (q.x * q.x + q.y * q.y)) * d;
                    ez = Math.Atan2(2 * (q.x * q.y + q.w * q.z), 1 - 2 * (q.x * q.x + q.z * q.z)) * d;
                }
                return Quaternion.Euler((float)Norm(ex), (float)Norm(ey), (float)Norm(ez));
            }

            static double Norm(double a)
            {
                a %= 360;
                return a < 0 ? a + 360 : a;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // With no anchors here, anchoredPosition is just the x and y of localPosition. In
            // Unity this holds only when the anchors meet at the parent's pivot.
            get { return new Vector2(lp.x, lp.y); }
            set { lp = new Vector3(value.x, value.y, lp.z); }
        }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
