/*
 * Links a body effect type to its material and particle objects.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	[System.Serializable]
	public class EffectHolder
	{
		public BodyEffectEnum Type;
		public Material EffectMaterial;
		public GameObject[] Particles;
	}
}
