/*
 * Collects the parts of a ragdoll prefab: the body bones, the breakable parts, the loose beef
 * pieces, and the head, body, root, gun-holder and top-point transforms. These are set in the
 * inspector or through Config. Start subscribes to every breakable part, so the first joint break
 * spawns a blood decal and later breaks are ignored through the isBleeding latch. UpdateGuns
 * rebuilds the gun bone list from a newly attached gun. GetAllBones and GetAllRigidbodies merge
 * the body, gun and beef lists for callers that need every physical piece.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DalriVex.FlatArmy2
{
    public class RagdollPrefabInfo : MonoBehaviour
    {
        [SerializeField]
        protected List<BoneInfo> bones;
        [SerializeField]
        protected Transform headBone;
        [SerializeField]
        protected Transform headBoom;
        [SerializeField]
        protected Transform bodyBone;
        [SerializeField]
        protected Transform rootBone;
        [SerializeField]
        protected Transform gunHolder;
        [SerializeField]
        protected Renderer headRenderer;
        [SerializeField]
        private List<BodyRagdoll> boneBreak;
        [SerializeField]
        private List<BoneInfo> gunsBones = new List<BoneInfo>();
        [SerializeField]
        protected List<BoneInfo> beefBucket;
        [SerializeField]
        protected Transform beefParent;
		[SerializeField] private Transform topPoint;

        public List<BoneInfo> BeefBucket { get { return beefBucket; } }
        public Transform BeefParent { get { return beefParent; } }
		public Transform HeadBone{ get {return headBone;}}
		public Transform BodyBone{ get {return bodyBone;}}
		public Transform RootBone{ get {return rootBone;}}
		public Transform GunHolder{ get {return gunHolder;}}
        public Transform TopPoint { get { return topPoint; } }

        /// <summary>
        /// Set only through Config; with no Config call it stays empty and GetAllRigidbodies
        /// returns only gun and beef rigidbodies.
        /// </summary>
        List<Rigidbody> rigidBones = new List<Rigidbody>();

		/// <summary>
		/// Latches on the first joint break, so at most one blood effect is made per ragdoll
		/// instance.
		/// </summary>
		private bool isBleeding;

        private void Start()
        {
            // Subscriptions are made once, so a boneBreak list swapped in by Config after Start is
            // not subscribed.
            foreach (var part in boneBreak)
            {
                part.OnJointBreakEvent += OnJointBreakEvent;
            }
        }

		private void OnJointBreakEvent(Vector3 pos)
		{
			if (!isBleeding)
			{
				isBleeding = true;
				EffectPool.CreateBloodOnWall(pos);
			}
		}

        public void UpdateGuns(Transform newGun)
        {
            // Destroyed Unity objects compare equal to null, so this drops bones of removed guns,
            // while bones of earlier guns that still exist stay listed next to the new gun's
            // bones.
            gunsBones = gunsBones.Where(o => o.Transform != null).ToList();

            var gunRigidbodies = newGun.GetComponentsInChildren<Rigidbody>();

            foreach (var gunRigidbody in gunRigidbodies)
            {
                var bone = new BoneInfo();

                bone.Transform = gunRigidbody.transform;
                bone.Name = gunRigidbody.transform.name;
                bone.Rigidbody = gunRigidbody;
                // A gun piece without a Joint or Collider leaves that field null.
                bone.Joint = gunRigidbody.GetComponent<Joint>();
                bone.Collider = gunRigidbody.GetComponent<Collider>();

                gunsBones.Add(bone);
            }
        }

        public void Config(List<BoneInfo> bones, List<BodyRagdoll> boneBreak, List<BoneInfo> beefBucket, List<Rigidbody> rigidBones, Transform headBone, Transform bodyBone, Transform gunHolder)
        {
            this.bones = bones;
            this.boneBreak = boneBreak;
            this.beefBucket = beefBucket;
            this.rigidBones = rigidBones;
            this.headBone = headBone;
            this.bodyBone = bodyBone;
            this.gunHolder = gunHolder;
			// The first child is taken as the root bone; Transform.GetChild throws if the object
			// has no children.
			rootBone = transform.GetChild(0);
        }

        public void BlowHead()
        {
            headRenderer.enabled = false;
            headBone.gameObject.SetActive(false);
            headBoom.gameObject.SetActive(true);
        }

        public List<BoneInfo> GetAllBones()
        {
            // The order is body bones, then gun bones, then beef pieces; an entry that appears in
            // two lists is kept twice.
            var all = new List<BoneInfo>(bones.Count + gunsBones.Count + beefBucket.Count);
            all.AddRange(bones);
            all.AddRange(gunsBones);
            all.AddRange(beefBucket);
            return all;
        }

        public List<Rigidbody> GetAllRigidbodies()
        {
            var all = new List<Rigidbody>(rigidBones.Count + gunsBones.Count + beefBucket.Count);
            all.AddRange(rigidBones);
            all.AddRange(gunsBones.Select(o => o.Rigidbody));
            all.AddRange(beefBucket.Select(o => o.Rigidbody));
            // Rigidbodies that are destroyed or unassigned are filtered out only here, after all
            // three sources are merged.
            return all.Where(o => o != null).ToList();
        }

        public void SetActive(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
