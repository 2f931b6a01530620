/*
 * A waypoint in a map graph with a position, ground, respawn and bonus flags, and outgoing links
 * to other nodes.
 */
using System.Collections.Generic;

using UnityEngine;



namespace DalriVex.FlatArmy2.Stuff

{
	public class MapNode

	{

		public MapNode(int id)

		{

			// Edges starts empty, so links can be added without a null check.
			this.Edges = new List<MapNode>();
			this.Id = id;

		}

		public int Id
		{
			get; private set;
		}
		public Vector2 Position { get; set; }

		public bool IsRespawnPoint { get; set; }

		public List<MapNode> Edges { get; set; }

		public bool IsGround { get; set; }

		public bool IsBonus { get; set; }



		public override string ToString()
		{
			return string.Format("[Node: Id={0}, Position={1}]", this.Id, this.Position);
		}

	}

}
