/*
 * Moves a fired charge under gravity and drag and resolves what it hits, nearest first. Set must
 * run before Update, because it seeds the position history, clears the list of damaged players and
 * fixes how many players the shot may pierce. Each frame Update sweeps a ray from a stored earlier
 * position to the next one. The bullet stops at level geometry that does not ricochet or after the
 * pierce limit; otherwise it advances and records its new position.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class Bullet : Charge
	{
		public Bullet ()
		{
		}

		public override void Set (ShootInfo info, BasePlayer shooter, PlayerWeaponInstance instance)
		{
			base.Set (info, shooter, instance);

			// Seeds the history with the shot origin at z 0, so GetPrewPosition has a point on the
			// first frame.
			this.positions = new List<Vector3>(new [] { new Vector3(info.Position.x, info.Position.y) });
			
			hittedPlayers = new List<DamageBody>();
			pierceCountMax = 0;
			if (shooter is GamePlayer) {
				// The limit is one player plus the Piercing skill's Value1, truncated: a Value1 of
				// 2 lets the shot damage 3 different players. A shooter that is not a GamePlayer
				// keeps 0, so its first player hit already stops it.
				pierceCountMax = 1 + (int)((shooter as GamePlayer).GetSpecialSkillData(SpecialSkillEnum.Piercing, info.DamageType)).Value1;
			}
		}

		private List<Vector3> positions;
		private List<DamageBody> hittedPlayers;
		private int pierceCountMax;

		public override void Update()
		{
			base.Update();
			
			if (!Visible) {
				return;
			}
			
			if (stopped) {
				return;
			}
			if (Owner == null) {
				return;
			}
			
			if (Main.Instance.PhotonClient == null || Main.Instance.PhotonClient.CurrentRoom == null || Main.Instance.PhotonClient.CurrentRoom.GameStatus != GameRoom.GameStatusEnum.Started) {
				return;
			}
			
			// Apply gravitation and drag
			this.Velocity+= Vector3.down*instance.Props.BulletMass * Time.deltaTime;
			// For drag, lerping toward zero by deltaTime*0.25 keeps about 99.6% of the speed per
			// frame at 60 fps.
			this.Velocity = Vector3.Lerp(this.Velocity,Vector3.zero,Time.deltaTime*0.25f);
			transform.rotation = Quaternion.LookRotation(Velocity.normalized, Vector3.up);

			Vector3 move = Velocity * Time.deltaTime;

			// Sweeping from a position up to three frames back overlaps earlier sweeps, which is
			// why damaged players are remembered.
			Vector3 prewPos = GetPrewPosition();
			Vector3 nextPos = transform.position + move;

			Vector3 bulletVelocity = nextPos - prewPos;

			Debug.DrawLine(prewPos, nextPos, Color.red);

			bool stopBullet = false;
			Vector3 stopPoint = Vector3.zero;
			RaycastHit[] hits = Physics.RaycastAll(prewPos, bulletVelocity.normalized, bulletVelocity.magnitude, Helper.GetLayerMask (LayerEnum.Level, LayerEnum.Player, LayerEnum.Ragdoll, LayerEnum.Trash));
			// Nearest first; the bullet goes no further than where it stops.
			foreach (var hit in hits.OrderBy(o => o.distance)) {
				if (stopBullet) {
					break;
				}
				// Level
				if (Helper.IsOnLayer(hit.transform.gameObject, LayerEnum.Level)) {
					if (!this.IsRicochet(hit, move)) {
						EffectPool.CreateWallHit(hit.point, hit.normal, instance.Info.WallEffectPrefab);
						
						stopBullet = true;
						stopPoint = hit.point;
					}
					// A charge that bounces turns back here, short of what lies beyond.
					break;
				}
				// Player
				else if (Helper.IsOnLayer(hit.transform.gameObject, LayerEnum.Player)) {
					bool isOwnerCollider = Owner != null && Owner.GameObject != null && Owner.GameObject == hit.transform.gameObject;

					if (!isOwnerCollider) {
						var hittedPlayer = hit.transform.GetComponent<DamageBody>();
						// A body already in hittedPlayers is skipped, so overlapping sweeps cannot
						// damage it twice.
						if (hittedPlayer != null && !hittedPlayers.Contains(hittedPlayer) && hittedPlayer.Player.CanHitBy(this.Owner, false)) {
							hittedPlayer.Player.TakeDamage(
								this.Owner, 
								Velocity.normalized, 
								this.Damage, 
								instance.Item.StuffWeapon.DamageType, 
								instance.Item.StuffId, 
								new DamageHitInfo() { LocalPoint = hit.point - hittedPlayer.transform.position, Velocity = Velocity, PlayerEffectPrefab = instance.Info.PlayerEffectPrefab });
							
							// Add player to hitted list
							hittedPlayers.Add(hittedPlayer);
							if (hittedPlayers.Count >= pierceCountMax) {
								stopBullet = true;
								stopPoint = hit.point;
								// A local shooter releases this shot's charge index once the shot
								// stops in a player.
								if (this.Owner is LocalPlayer) {
									(this.Owner as LocalPlayer).RemoveChargeIndex(this.chargeIndex, this.shootInfo.WeaponSlot);
								}
							}
						}
					}
				}
				else {
					// Ragdoll and trash hits only get an effect, and the bullet flies on.
					SpawnHitEffect(hit);
				}
			}
			
			if (stopBullet) {
				Stop(stopPoint);
			}
			else {
				transform.position += move;
				positions.Add(transform.position);
			}

			if (positions.Count > 10) {
				positions.RemoveAt(0);
			}
		}

		/// <summary>
		/// With five stored positions this returns index 2, and with one or two it returns the
		/// newest.
		/// </summary>
		private Vector3 GetPrewPosition () {
			if (positions.Count > 2) {
				return positions [positions.Count - 3];
			}
			else {
				return positions.Last ();
			}
		}
	}
}
