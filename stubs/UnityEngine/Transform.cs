// Stand-in for the game engine's Transform: a hierarchy with positions through the parent chain.
// Scale applies to children's positions; rotations are kept but not applied to positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] Vector3 mLocalPosition;
		[SerializeField] Vector3 mLocalScale = Vector3.one;
		[SerializeField] Quaternion mLocalRotation = Quaternion.identity;
		Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();

		internal IEnumerable<Transform> Children()
		{
			foreach (Transform aChild in mChildren.ToArray())
				if (!aChild.gameObject.mDestroyed) yield return aChild;
		}

		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }

		public Transform parent
		{
			get { return mParent; }
			// Only the world position survives reparenting here: localScale and localRotation are
			// left as they were, so world scale follows the new parent. Unity's parent setter also
			// keeps world rotation and scale.
			set
			{
				Vector3 aPosition = position;
				SetParent(value);
				position = aPosition;
			}
		}

		internal void SetParent(Transform value)
		{
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = value;
			if (mParent != null) mParent.mChildren.Add(this);
		}

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }

		public Transform Find(string name)
		{
			Transform aCurrent = this;
			foreach (string aPart in name.Split('/'))
			{
				Transform aFound = null;
				foreach (Transform aChild in aCurrent.Children())
					if (aChild.name == aPart) { aFound = aChild; break; }
				if (aFound == null) return null;
				aCurrent = aFound;
			}
			return aCurrent;
		}
		public Transform FindChild(string name) { return Find(name); }

		public bool IsChildOf(Transform iParent)
		{
			for (Transform aTransform = this; aTransform != null; aTransform = aTransform.mParent)
				if (aTransform == iParent) return true;
			return false;
		}

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }

		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.position + Vector3.Scale(mParent.lossyScale, mLocalPosition); }
			set
			{
				if (mParent == null) { mLocalPosition = value; return; }
				Vector3 aScale = mParent.lossyScale;
				Vector3 aDelta = value - mParent.position;
				mLocalPosition = new Vector3(
					aScale.x == 0 ? mLocalPosition.x : aDelta.x / aScale.x,
					aScale.y == 0 ? mLocalPosition.y : aDelta.y / aScale.y,
					aScale.z == 0 ? mLocalPosition.z : aDelta.z / aScale.z);
			}
		}

		public void Translate(Vector3 translation) { position += translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(lossyScale, point); }
	}
}
