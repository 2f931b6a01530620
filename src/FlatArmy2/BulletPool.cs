/*
 * Pools reusable charges by bullet id under one "BulletPool" object, and Init must run once before
 * Instance is used. GetFreeBullet returns a charge of that id that is not Visible, or else loads
 * Bullets/{id}/prefab, adds a T component and registers it. A charge counts as in use only while
 * Visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	public class BulletPool : MonoBehaviour
	{
		private Dictionary<int, List<Charge>> pool;

		public static BulletPool Instance {
			get;
			private set;
		}
		
		public BulletPool()
		{
		}

		public static void Init()
		{
			var bulletsGo = new GameObject("BulletPool");
			Instance = bulletsGo.AddComponent<BulletPool>();
		}
		
		private void Awake()
		{
			pool = new Dictionary<int, List<Charge>>();
		}

		public T GetFreeBullet<T> (int bulletId) where T : Charge
		{
			if (!pool.ContainsKey (bulletId)) {
				pool.Add (bulletId, new List<Charge> ());
			}
			
			var bullets = pool [bulletId];
			
			var free = bullets.Where(b => !b.Visible);
			if (free.Count () == 0) {
				var chargeGameObject = Instantiate (Resources.Load (string.Format ("Bullets/{0}/prefab", bulletId)) as GameObject);
				chargeGameObject.transform.parent = this.transform;
				var charge = chargeGameObject.AddComponent<T>();
				bullets.Add (charge);
				return charge;
			}
			// Charges are pooled by id alone, so a given id must always be requested with the same
			// T, since `as T` yields null otherwise.
			return free.First () as T;
		}
	}
}
