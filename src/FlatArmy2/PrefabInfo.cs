/*
 * Keeps links from a character prefab to its animation, renderers, jetpacks, respawn effect and
 * team visuals.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class PrefabInfo : MonoBehaviour
	{
		public Animation Animator;
		public SkinnedMeshRenderer[] BodySkinRenderers;
		public Jetpack[] Jetpacks;

		public GameObject RespawnEffect;

		public EffectHolder[] Effects;

		public Material EnemyTeamMaterial;
		public GameObject EnemyTeamMarker;
	}
}
