// Stand-in for Unity's Transform (UnityEngine): the parent and child hierarchy with local and
// world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		// Kept as Euler angles so that what is written is what is read back.
		internal Vector3 localPos;
		internal Vector3 localEuler;
		internal Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localEuler; } set { localEuler = value; } }
		public Quaternion localRotation { get { return Quaternion.Euler(localEuler); } set { localEuler = value.eulerAngles; } }

		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return parentT == null ? localEuler : rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0f ? 0f : local.x / s.x, s.y == 0f ? 0f : local.y / s.y, s.z == 0f ? 0f : local.z / s.z);
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				// Column i holds the local coordinates of the world axis i; the last column moves the origin.
				Vector3 o = InverseTransformPoint(Vector3.zero);
				Vector3 cx = InverseTransformPoint(new Vector3(1f, 0f, 0f)) - o;
				Vector3 cy = InverseTransformPoint(new Vector3(0f, 1f, 0f)) - o;
				Vector3 cz = InverseTransformPoint(new Vector3(0f, 0f, 1f)) - o;
				return new Matrix4x4 { columnX = cx, columnY = cy, columnZ = cz, translation = o };
			}
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if(parentT != null)
				parentT.children.Remove(this);
			bool was = gameObject.activeInHierarchy;
			parentT = newParent;
			if(newParent != null)
				newParent.children.Add(this);
			if(worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(ps.x == 0f ? scale.x : scale.x / ps.x, ps.y == 0f ? scale.y : scale.y / ps.y, ps.z == 0f ? scale.z : scale.z / ps.z);
			}
			if(!gameObject.isAsset && was != gameObject.activeInHierarchy)
				Engine.ActivationChanged(gameObject, !was);
		}

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }

		// A name, or a path of names separated by '/', among the children.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach(string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if(t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Vector3 move = new Vector3(x, y, z);
			position = position + (relativeTo == Space.World ? move : rotation * move);
		}

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}
}
