// Stand-in for the Unity engine: Transform (parent/children, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform is not null)
					t = t.parentTransform;
				return t;
			}
		}

		/// <summary>
		/// lossyScale here multiplies local scales axis by axis and ignores rotation, and it is
		/// internal. Unity's public lossyScale comes from the whole world matrix, so the two differ
		/// under a rotated parent with non-uniform scale; position and SetParent inherit this.
		/// </summary>
		internal Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Vector3 position
		{
			get
			{
				if (parentTransform is null)
					return localPosition;
				return parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) + parentTransform.position;
			}
			set
			{
				if (parentTransform is null)
					localPosition = value;
				else
					localPosition = Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward => rotation * Vector3.forward;

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// Keeps the world position, rotation and scale, as Unity's parent setter does.
		internal void SetParent(Transform newParent)
		{
			if (ReferenceEquals(newParent, parentTransform))
				return;
			if (gameObject.template || (newParent is not null && newParent.gameObject.template))
			{
				Debug.LogError("Setting the parent of a transform which resides in a prefab is disabled (" + name + ").");
				return;
			}
			for (Transform t = newParent; t is not null; t = t.parentTransform)
				if (ReferenceEquals(t, this))
					return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			Attach(newParent);
			position = worldPosition;
			rotation = worldRotation;
			localScale = newParent is null ? worldScale : Divide(worldScale, newParent.lossyScale);
			World.Refresh(gameObject);
		}

		internal void Attach(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		private static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
