// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, sibling order) and local/world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected Transform() {}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>Local point to world point through every parent's position, rotation and scale.</summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			var q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? q : m_Parent.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			var r = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
			return new Vector3(Div(r.x, m_LocalScale.x), Div(r.y, m_LocalScale.y), Div(r.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(xAngle, yAngle, zAngle, Space.Self); }

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			var e = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * e;
			else rotation = e * rotation;
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			var v = new Vector3(x, y, z);
			position += relativeTo == Space.Self ? rotation * v : v;
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>Moves this object under parent (last child); with worldPositionStays the world pose is kept.
		/// Activation changes that result send Awake/OnEnable/OnDisable as SetActive does.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == m_Parent) return;
			for (var t = parent; (object)t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
			bool was = m_GameObject.activeInHierarchy;
			var pos = position; var rot = rotation; var scale = lossyScale;
			if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if ((object)parent != null) parent.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				if ((object)parent != null)
				{
					var ps = parent.lossyScale;
					scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				m_LocalScale = scale;
			}
			bool now = m_GameObject.activeInHierarchy;
			if (!was && now) Engine.Activate(m_GameObject);
			else if (was && !now) Engine.Deactivate(m_GameObject);
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		List<Transform> Siblings { get { return (object)m_Parent != null ? m_Parent.m_Children : Engine.Roots(m_GameObject.m_IsAsset); } }

		public int GetSiblingIndex() { return Siblings.IndexOf(this); }

		public void SetAsFirstSibling()
		{
			// In this stub a root object stays where it is; Unity also moves a root object to the
			// top of its scene.
			if ((object)m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(0, this);
		}
	}
}
