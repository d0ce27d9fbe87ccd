// Stand-in for the Unity engine (not Unity's code): parent/child hierarchy with local and world transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal List<Transform> Children = new List<Transform>();
		[NonSerialized] Transform mParent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return mParent; }
			set
			{
				// As in Unity, the world position, rotation and scale stay where they were.
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				bool wasActive = gameObject.activeInHierarchy;
				if (mParent != null) mParent.Children.Remove(this);
				mParent = value;
				if (value != null) value.Children.Add(this);
				Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				rotation = rot;
				position = pos;
				if (value != null && value.gameObject.mIsAsset) Engine.MakeAsset(gameObject);
				if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !wasActive);
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public int childCount { get { return Children.Count; } }

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		/// <summary>Moves the object along its own axes, as Unity's Space.Self.</summary>
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		/// <summary>Finds a child by name, or a descendant by a path such as "a/b".</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.Children)
					if (child.gameObject.name == part) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		/// <summary>
		/// The enumerator walks a copy of the child list taken when it is created, so moving
		/// children to another parent inside a foreach still visits every one. Unity's enumerator
		/// walks the live children by index, so it skips some of them when they leave during the
		/// loop.
		/// </summary>
		public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }
	}
}
