/*
 * Builds and dresses a character. It pairs an animated skeleton with a ragdoll copy and swaps
 * between them on death. CreateSkin clones the skeleton, adds this component and keeps a ragdoll
 * template as a child. Equipping armor or a gun updates both the skeleton and that template.
 * RagdollSwap(false) makes a fresh ragdoll from the template and pairs its bones with the
 * skeleton's. RagdollSwap(true) poses that ragdoll like the skeleton, sets it loose in the world
 * and hides the skeleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2
{
	public class Customizator : MonoBehaviour
	{
		public class GunContainer
		{
			public GunContainer()
			{
				Instances = new List<GameObject>();
			}

			public List<GameObject> Instances { get; set; }

			public WeaponItem Weapon { get; set; }
		}

		private Dictionary<ArmorSlotEnum, ArmorItem> armors;
		private Dictionary<WeaponSlotEnum, GunContainer> weapons;
		/// <summary>
		/// Maps a ragdoll bone name to its index in the skeleton's GetAllBones list. LoadBones uses
		/// it to pair bones, and names not listed get no pair.
		/// </summary>
		private Dictionary<string, int> boneIndexes = new Dictionary<string, int>() {
			{ "bedro", 6 },
			{ "spline", 8},
			{ "L_hand", 9},
			{ "l_hand_break", 10},
			{ "R_hand2_2", 11 },
			{ "head", 14},
			{ "head_break", 15},
			{ "R_hand_1", 22 },
			{ "r_hand_break", 23 },
			{ "R_hand2", 24 },
			{ "L_foot", 34 },
			{ "l_foot_break", 35 },
			{ "L_foot2", 36 },
			{ "R_foot_1", 49 },
			{ "r_foot_break", 50 },
			{ "R_foot2", 51 },
			{ "gun_Melee" , 64},
			{ "gun_Primary", 65}
		};

		protected List<Bone> bones;

		private RagdollPrefabInfo ragdollInstance;

		protected RagdollPrefabInfo ragdollPrefab;
		protected RagdollPrefabInfo skeletInstance;

		public Animation Animator { get; set; }
		public WeaponSlotEnum CurrentWeaponType { get; set; }
		protected WeaponSlotEnum currentWeaponSlot;

		/// <summary>
		/// Each path leads to a meat mesh inside an armor prefab. Its second-to-last segment names
		/// the ragdoll bone that receives the mesh.
		/// </summary>
		protected List<string> armorMeat;
		protected List<string> legsMeat;

		public IEnumerable<ArmorItem> Armors
		{
			// Slots start as null in Awake, so empty ones are filtered out.
			get { return (from a in armors.Values where a != null select a); }
		}

		public IEnumerable<WeaponItem> Weapons
		{
			get { return (from a in weapons.Values where a != null select a).Select(w => w.Weapon); }
		}

		public Transform RagdollHead { get { return ragdollInstance.HeadBone; } }
		public Transform Body { get { return ragdollInstance.BodyBone; } }
		public Transform TopPoint { get { return skeletInstance.TopPoint; } }

		public RagdollPrefabInfo RagdollInstance { get { return ragdollInstance; } set { ragdollInstance = value; } }

		private void Awake()
		{
			armors = new Dictionary<ArmorSlotEnum, ArmorItem>();
			weapons = new Dictionary<WeaponSlotEnum, GunContainer>();

			foreach (var armorSlot in Helper.GetEnumValues<ArmorSlotEnum>())
			{
				armors.Add(armorSlot, null);
			}

			foreach (var weaponSlot in Helper.GetActualWeaponSlots())
			{
				weapons.Add(weaponSlot, null);
			}

			armorMeat = new List<string>();
			armorMeat.Add("zero/bedro/flat/spline/L_hand/r_cut_meat_hand_u_2");
			armorMeat.Add("zero/bedro/flat/spline/L_hand/l_hand_break/r_cut_meat_hand_d_2");
			armorMeat.Add("zero/bedro/flat/spline/R_hand_1/r_cut_meat_hand_u");
			armorMeat.Add("zero/bedro/flat/spline/R_hand_1/r_hand_break/r_cut_meat_hand_d");

			legsMeat = new List<string>();
			legsMeat.Add("zero/bedro/L_foot/r_cut_meat_u_2");
			legsMeat.Add("zero/bedro/L_foot/l_foot_break/r_cut_meat_d_2");
			legsMeat.Add("zero/bedro/R_foot_1/r_cut_meat_u");
			legsMeat.Add("zero/bedro/R_foot_1/r_foot_break/r_cut_meat_d");
		}

		public List<Rigidbody> GetRagdollRigidbodies()
		{
			return ragdollInstance.GetAllRigidbodies();
		}

		public WeaponItem GetEquippedWeapon(WeaponSlotEnum slot)
		{
            return weapons[slot] != null ? weapons[slot].Weapon : null;
		}

		public ArmorItem GetEquippedArmor(ArmorSlotEnum slot)
		{
			return armors[slot];
		}

		public void EquipNewArmor(ArmorItem item)
		{
			// The item is recorded even when its prefab is missing, so GetEquippedArmor still
			// reports it.
			armors[item.StuffArmor.Slot] = item;

			if (item.Prefab == null)
			{
				Debug.LogError("Can't load prefab for " + item.StuffArmor.Key);
				return;
			}

			// The skeleton and the ragdoll template both change, so later ragdoll clones wear the
			// same armor.
			FitArmor(item, transform);
			FitArmor(item, ragdollPrefab.transform);
			FitMeat(item, ragdollPrefab);
		}

		private void FitArmor(ArmorItem item, Transform target)
		{
			// The lowercase slot name must match a child of the target's first child and a child
			// of the armor prefab.
			var slotName = item.StuffArmor.Slot.ToString().ToLower();

			var skinnedMeshRenderer = target.GetChild(0).Find(slotName).GetComponent<SkinnedMeshRenderer>();
			var prefabSkinnedMeshRenderer = item.Prefab.transform.Find(slotName).GetComponent<SkinnedMeshRenderer>();

			skinnedMeshRenderer.sharedMesh = prefabSkinnedMeshRenderer.sharedMesh;
			skinnedMeshRenderer.sharedMaterial = prefabSkinnedMeshRenderer.sharedMaterial;
		}

		private void FitMeat(ArmorItem item, RagdollPrefabInfo target)
		{
			var meatPaths = new List<string>();

			// Only Body and Legs have meat meshes. Any other slot leaves the list empty and
			// changes nothing.
			if (item.StuffArmor.Slot == ArmorSlotEnum.Body)
			{
				meatPaths = armorMeat;
			}
			else if (item.StuffArmor.Slot == ArmorSlotEnum.Legs)
			{
				meatPaths = legsMeat;
			}

			var targetBones = target.GetAllBones();

			foreach (var meatPath in meatPaths)
			{
				var splittedPath = meatPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
				// For example, "zero/bedro/L_foot/l_foot_break/r_cut_meat_d_2" gives
				// "l_foot_break", the bone whose mesh is replaced.
				var meatName = splittedPath[splittedPath.Length - 2];

				var targetBone = targetBones.FirstOrDefault(o => o.Name == meatName);

				if (targetBone != null)
				{
					var prefabMeshFilter = item.Prefab.transform.Find(meatPath).GetComponent<MeshFilter>();
					targetBone.Mesh.sharedMesh = prefabMeshFilter.sharedMesh;
				}
			}
		}

		public WeaponPrefabInfo EquipGun(WeaponItem weapon)
		{
			// Old gun objects in this slot are destroyed at once, so the new gun never sits beside
			// the old one.
			if (weapons[weapon.StuffWeapon.Slot] != null)
			{
				weapons[weapon.StuffWeapon.Slot].Instances.ForEach(o => DestroyImmediate(o));
				weapons[weapon.StuffWeapon.Slot].Instances.Clear();
			}
			else
			{
				weapons[weapon.StuffWeapon.Slot] = new GunContainer();
			}

			// The weapon is recorded before the prefab check, so a missing prefab still counts as
			// equipped but has no instance.
			weapons[weapon.StuffWeapon.Slot].Weapon = weapon;

			if (weapon.Prefab == null)
			{
				Debug.Log("Can't load prefab for " + weapon.StuffWeapon.Key);
				return null;
			}

			// The gun is added to the ragdoll template and to the skeleton. Only the skeleton's
			// WeaponPrefabInfo is returned.
			FitWeapon(weapon, ragdollPrefab);
			return FitWeapon(weapon, skeletInstance);
		}

		private WeaponPrefabInfo FitWeapon(WeaponItem weapon, RagdollPrefabInfo prefabInfo)
		{
			var instance = Instantiate(weapon.Prefab, prefabInfo.GunHolder);

			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = new Vector3(1.001f, 1, 1);
			// Names such as "gun_Melee" match keys in boneIndexes, so a gun can be paired as a
			// bone.
			instance.name = "gun_" + weapon.StuffWeapon.Slot;

			prefabInfo.UpdateGuns(instance.transform);

			var result = instance.GetComponent<WeaponPrefabInfo>();
			// Instances from both targets go in the slot's container, so the next EquipGun or
			// SwapGun handles them together.
			weapons[weapon.StuffWeapon.Slot].Instances.Add(instance);

			return result;
		}

		public void SwapGun(WeaponSlotEnum slot)
		{
			// This records the slot; the loop below decides which guns stay visible.
			currentWeaponSlot = slot;

			foreach (var w in weapons.Where(o => o.Value != null))
			{
				// Only the chosen slot's gun is shown, and grenades never are; a slot not yet
				// equipped has no container and is passed over.
				w.Value.Instances.ForEach(o => o.SetActive(w.Key == slot && w.Key != WeaponSlotEnum.Grenade));
			}
		}

		protected void LoadBones()
		{
			if (ragdollInstance != null)
			{
				// The old ragdoll stays for 3 seconds before it is destroyed, so a body already in
				// the world does not vanish at once.
				Destroy(ragdollInstance.gameObject, 3f);
				ragdollInstance = null;
			}

			ragdollInstance = ragdollPrefab.CloneChild(transform, false);
			ragdollInstance.name = "ragdoll";
			
			bones = new List<Bone>();
			
			var bonesInfo = ragdollInstance.GetAllBones();
			var bonesOrigin = skeletInstance.GetAllBones();
			foreach (var bone in bonesInfo)
			{
				if (boneIndexes.ContainsKey(bone.Name))
				{
                    var originBone = bonesOrigin[boneIndexes[bone.Name]];
					var model = new Bone(originBone, bone);

					bones.Add(model);
				}
			}
		}

		/// <summary>
		/// Passing true needs an earlier call with false, since that call creates the ragdoll
		/// instance and the bone pairs.
		/// </summary>
		public void RagdollSwap(bool state, RagdollTypeEnum type)
		{
			if (state == false)
			{
				LoadBones();
				skeletInstance.gameObject.SetActive(!state);
				return;
			}

			// Every ragdoll bone starts at its skeleton bone's pose, so the body picks up from the
			// last animated frame.
			ragdollInstance.RootBone.localScale = skeletInstance.RootBone.localScale;

			foreach (var bone in bones)
			{
				bone.Ragdoll.Transform.position = bone.Origin.Transform.position;
				bone.Ragdoll.Transform.rotation = bone.Origin.Transform.rotation;
				bone.Ragdoll.StartRagdoll(type == RagdollTypeEnum.WeakBones);
			}

			// The gun holder moves under the root bone so guns fall with the body.
			ragdollInstance.GunHolder.transform.parent = ragdollInstance.RootBone.transform;

			if (type != RagdollTypeEnum.Beef)
			{
				EffectPool.CreateBloodOnWall(ragdollInstance.RootBone.transform.position);
			}

			//shutdown unactive
			foreach (var bone in bones)
			{
				if (!bone.Origin.Transform.gameObject.activeSelf)
				{
					bone.Ragdoll.Transform.gameObject.SetActive(false);
				}
			}

			if(type == RagdollTypeEnum.Decapitation)
			{
				ragdollInstance.BlowHead();
			}

			// Beef shows the BeefParent object in place of the normal bone tree.
			var isBeef = type == RagdollTypeEnum.Beef;
			ragdollInstance.RootBone.gameObject.SetActive(!isBeef);
			ragdollInstance.BeefParent.gameObject.SetActive(isBeef);
			ragdollInstance.SetActive(true);
			// Unparenting leaves the ragdoll in the world, independent of the character's
			// transform.
			ragdollInstance.transform.parent = null;

			skeletInstance.gameObject.SetActive(!state);
		}

		public static Customizator CreateSkin()
		{
			var skelet = ResourceHolder.Instance.SkeletPrefab.Clone(true);
			skelet.name = "skelet";

			var customize = skelet.gameObject.AddComponent<Customizator>();

			var skeletData = skelet.gameObject.GetComponent<PrefabInfo>();

			customize.Animator = skeletData.Animator;

			// This clone is a template under the skeleton and is never used for physics. LoadBones
			// copies it for each ragdoll.
			customize.ragdollPrefab = ResourceHolder.Instance.RagdollPrefab.CloneChild(skelet.transform, false);
            customize.ragdollPrefab.name = "ragdoll_local_prefab";
            customize.skeletInstance = skelet;

            return customize;
		}
	}
}
