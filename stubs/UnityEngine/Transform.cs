// Stand-in for the engine's Transform: a real position, rotation and scale hierarchy, run headless.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a parent and child tree in which world position, rotation and scale are worked out on
	/// each read by walking up the parents, and setting parent recomputes the local values so that
	/// the world ones stay as they were.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
		[NonSerialized] internal Transform m_Parent;
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal Transform()
		{
		}

		internal Transform Root
		{
			get { return m_Parent == null ? this : m_Parent.Root; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 vPos = position;
				Quaternion qRot = rotation;
				Vector3 vScale = lossyScale;
				if (m_Parent != null)
					m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null)
					value.m_Children.Add(this);
				rotation = qRot;
				position = vPos;
				Vector3 vParentScale = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				localScale = new Vector3(Div(vScale.x, vParentScale.x), Div(vScale.y, vParentScale.y), Div(vScale.z, vParentScale.z));
			}
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		internal Vector3 TransformPoint(Vector3 v)
		{
			return position + rotation * Vector3.Scale(lossyScale, v);
		}

		internal Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 vLocal = Quaternion.Inverse(rotation) * (v - position);
			Vector3 vScale = lossyScale;
			return new Vector3(Div(vLocal.x, vScale.x), Div(vLocal.y, vScale.y), Div(vLocal.z, vScale.z));
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		/// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.name == part && !child.m_bDestroyed)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			// The children are copied when the loop starts, so reparenting inside a foreach leaves
			// the loop as it began; Unity's own enumerator reads the live child list by index.
			return m_Children.ToArray().GetEnumerator();
		}
	}
}
