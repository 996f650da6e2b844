// Stand-in for UnityEngine.Transform: the hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;

		internal Transform()
		{
		}

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.ToWorld(localPosition); }
			set { localPosition = parent == null ? value : parent.ToLocal(value); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales down the hierarchy and ignores rotation, while Unity takes lossy scale
		/// from the world matrix, so under a rotated parent with uneven scale the two differ.
		/// </summary>
		public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }
		public Matrix4x4 worldToLocalMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale).inverse; } }

		Vector3 ToWorld(Vector3 p)
		{
			p = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parent == null ? p : parent.ToWorld(p);
		}

		Vector3 ToLocal(Vector3 p)
		{
			if (parent != null)
				p = parent.ToLocal(p);
			return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		// Rotation by an angle in degrees about an axis in local space.
		public void Rotate(Vector3 axis, float angle)
		{
			Vector3 a = axis.normalized * (float)Math.Sin(angle * Math.PI / 360);
			localRotation = localRotation * new Quaternion(a.x, a.y, a.z, (float)Math.Cos(angle * Math.PI / 360));
		}

		// The world position, rotation and scale stay.
		public Transform parent
		{
			get { return parentField; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				Attach(value);
				position = p;
				rotation = r;
				localScale = value == null ? s : Divide(s, value.lossyScale);
				if (was != gameObject.activeInHierarchy)
					gameObject.ActiveChanged(!was);
			}
		}

		internal void Attach(Transform parent)
		{
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = parent;
			if (parent != null)
				parent.children.Add(this);
		}

		internal Transform Root { get { return parent == null ? this : parent.Root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// A path of child names separated by '/'; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}
	}
}
