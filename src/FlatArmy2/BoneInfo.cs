/*
 * Holds the serialized parts of one ragdoll bone and turns them from kinematic pieces into live
 * physics bodies. The blood option decides whether joints may break.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	[System.Serializable]
	public class BoneInfo
	{
		[SerializeField]
		private string name;

		[SerializeField]
		private Transform transform;

		[SerializeField]
		private Rigidbody rigidbody;

		[SerializeField]
		private Collider collider;

		[SerializeField]
		private Joint joint;

		[SerializeField]
		private MeshFilter mesh;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public Transform Transform
		{
			get { return transform; }
			set { transform = value; }
		}

		public Rigidbody Rigidbody
		{
			get { return rigidbody; }
			set { rigidbody = value; }
		}

		public Collider Collider
		{
			get { return collider; }
			set { collider = value; }
		}

		public Joint Joint
		{
			get { return joint; }
			set { joint = value; }
		}

		public MeshFilter Mesh
		{
			get { return mesh; }
			set { mesh = value; }
		}

		/// <summary>
		/// Gravity and non-kinematic physics are switched on, but the body is put to sleep so it
		/// stays still until something wakes it.
		/// </summary>
		public void StartRagdoll(bool weakBones)
		{
			if (Rigidbody != null)
			{
				Rigidbody.velocity = Vector2.zero;
				Rigidbody.ResetInertiaTensor();
				Rigidbody.useGravity = true;
				Rigidbody.isKinematic = false;
				Rigidbody.Sleep();
			}

			if (Collider != null)
			{
				Collider.enabled = true;
			}

			// The joint's connectedBody must be set, because its transform gives the frame the
			// anchor is measured in.
			if (Joint != null)
			{
				Joint.autoConfigureConnectedAnchor = false;
				Joint.anchor = Vector3.zero;

				var rotation = Joint.connectedBody.transform.rotation;
				var parentPosition = Joint.connectedBody.transform.position;
				var bonePosition = transform.position;
				// The offset is the bone's position in the parent's local frame. The next line
				// scales it by 5 before using it as the connected anchor.
				var offsetFromParent = Quaternion.Inverse(rotation) * (bonePosition - parentPosition);
				Joint.connectedAnchor = offsetFromParent * 5f;

				Joint.enablePreprocessing = false;

				if (Options.IsBloodEnabled)
				{
					// With weak bones, joints whose limit is under 1000 drop to 0.1, so they snap
					// almost at once. Stronger joints keep their own limits.
					if (weakBones)
					{
						if (Joint.breakForce < 1000)
						{
							Joint.breakForce = 0.1f;
						}

						if (Joint.breakTorque < 1000)
						{
							Joint.breakTorque = 0.1f;
						}
					}
				}
				else
				{
					// With blood disabled, joints get infinite limits and can never break,
					// whatever the ragdoll type.
					Joint.breakForce = Mathf.Infinity;
					Joint.breakTorque = Mathf.Infinity;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[BoneInfo] {0}", Name);
		}
	}
}
