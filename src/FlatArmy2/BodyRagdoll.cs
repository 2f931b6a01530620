/*
 * Breaks apart a ragdoll piece when one of its joints breaks: each listed fracture object is
 * switched on, then subscribers get the body's position.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace DalriVex.FlatArmy2
{
	public class BodyRagdoll : MonoBehaviour
	{
		public event Action<Vector3> OnJointBreakEvent;

		public MeatObject[] fractures;

		/// <summary>Enables the fractures and raises the joint break event.</summary>
		private void OnJointBreak(float breakForce)
		{
			foreach (var fracture in fractures)
			{
				fracture.Enable();
			}

			if (OnJointBreakEvent != null)
			{
				OnJointBreakEvent(transform.position);
			}
		}
	}
}
