// Stand-in for Unity's Transform (no engine here): a parent/child hierarchy with real TRS matrix math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_lp;
		internal Quaternion m_lr = Quaternion.identity;
		internal Vector3 m_ls = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		internal Matrix4x4 LocalMatrix => Matrix4x4.TRS(m_lp, m_lr, m_ls);
		/// <summary>
		/// This matrix and worldToLocalMatrix are internal in this stub. Unity exposes both as
		/// public read-only properties.
		/// </summary>
		internal Matrix4x4 localToWorldMatrix => m_parent == null ? LocalMatrix : m_parent.localToWorldMatrix * LocalMatrix;
		internal Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 localPosition { get { return m_lp; } set { m_lp = value; } }
		public Quaternion localRotation { get { return m_lr; } set { m_lr = value.normalized; } }
		public Vector3 localScale { get { return m_ls; } set { m_ls = value; } }
		public Vector3 localEulerAngles { get { return m_lr.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_lp : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_lp); }
			set { localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_lr : (m_parent.rotation * m_lr).normalized; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		[Obsolete] public int GetChildCount() => m_children.Count;
		public Transform GetChild(int i) => m_children[i];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.m_go.m_name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal void Link(Transform p)
		{
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			if (p != null && p.IsChildOf(this)) return;
			Vector3 pos = position, sc = lossyScale;
			Quaternion rot = rotation;
			bool before = m_go.activeInHierarchy;
			Link(p);
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_ls = new Vector3(ps.x != 0 ? sc.x / ps.x : 0, ps.y != 0 ? sc.y / ps.y : 0, ps.z != 0 ? sc.z / ps.z : 0);
			}
			if (p != null && p.m_go.m_asset && !m_go.m_asset) Engine.MakeAsset(m_go);
			else if (before != m_go.activeInHierarchy) Engine.ActivationChanged(m_go, !before);
		}

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));

		public void Translate(Vector3 t, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? t : TransformDirection(t); }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 t, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(t) : t; }
		public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (relativeTo == Space.Self) localRotation = m_lr * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = m_lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 f = worldPosition - position;
			if (f.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(f, worldUp);
		}
	}
}
