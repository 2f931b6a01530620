/*
 * Describes one map as a selector entry and loads its waypoint graph from an XML text asset named
 * after the map key. Load creates MapNode objects in one pass over the root's children and links
 * their edges in a second pass. IsValidGameType maps each game mode to the team or solo flag.
 */
using System.Linq;

using System.Collections.Generic;

using System.Xml;

using System.Globalization;



using UnityEngine;





using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{

	public class Map : BaseStuffItem, ISelectorItem

	{

		public Map()

		{

			// All three flags start true and stay true unless something sets them false later.
			this.Enabled = true;

			this.SoloEligible = true;

			this.TeamEligible = true;

		}



		[DataName("ENABLED")]

		public bool Enabled { get; set; }

		[DataName("ID")]

		public int Id { get; set; }

		[DataName("KEY")]

		public string Key { get; set; }

		[DataName("MIN LEVEL")]

		public int MinLevel { get; set; }

		[DataName("MAX LEVEL")]

		public int MaxLevel { get; set; }

		[DataName("TEAM ELIGIBLE")]

		public bool TeamEligible { get; set; }

		[DataName("SOLO ELIGIBLE")]

		public bool SoloEligible { get; set; }



		public string SelectorKey
		{
			get
			{
				return Key;
			}
		}



		public Sprite SelectorIcon
		{
			get
			{
				// Loaded again on every read.
				return Resources.Load<Sprite>("Textures/Maps/" + Key);
			}
		}



		public string DisplayText
		{
			get
			{
				return L._("map_" + Key);
			}
		}



		/// <summary>
		/// Все истинные точки передвижения.
		/// </summary>
		public List<MapNode> WayPoints { get; private set; }



		public void Load()
		{
			XmlDocument doc = new XmlDocument();
			var asset = Resources.Load("Waypoints/" + Key, typeof(TextAsset)) as TextAsset;
			// With no asset the method returns early, and WayPoints keeps its earlier value, which
			// is null if it was never loaded.
			if (asset == null)
				return;
			doc.LoadXml(asset.text);
			this.WayPoints = new List<MapNode>();
			// The first pass creates every node so the second pass can link to nodes listed later
			// in the file.
			foreach (XmlNode node in doc["root"])
			{
				var wp = new MapNode(int.Parse(node.Attributes["id"].Value));
				// Invariant culture makes "1.5" parse the same way whatever the device locale is.
				wp.Position = new Vector2(
					float.Parse(node.Attributes["x"].Value, CultureInfo.InvariantCulture),
					float.Parse(node.Attributes["y"].Value, CultureInfo.InvariantCulture));
				wp.IsGround = node.GetAttrBool("ground");
				// Respawn and bonus default to false when the attribute is absent; ground is read
				// without a default.
				wp.IsRespawnPoint = node.GetAttrBool("respawn", false);
				wp.IsBonus = node.GetAttrBool("bonus", false);
                this.WayPoints.Add(wp);
            }
			foreach (XmlNode node in doc["root"])
            {
              	// If ids repeat, the first node with that id is used.
              	var point = WayPoints.FirstOrDefault(n => n.Id == int.Parse(node.Attributes["id"].Value));
				foreach (XmlNode edge in node.ChildNodes)
				{
					// Each child element's text is a target id. Ids with no matching node are
					// skipped, and links are one-way unless the target lists this node too.
					var edgeId = int.Parse(edge.InnerText);
					var edgePoint = WayPoints.FirstOrDefault(n => n.Id == edgeId);
					if (edgePoint != null)
					{
						point.Edges.Add(edgePoint);
					}
				}
            }
		}

		

		/// <summary>
		/// Team modes (TeamDeathmatch, Conquest) need TeamEligible and solo modes (Deathmatch,
		/// Collect) need SoloEligible. Any other type is allowed on every map, and Enabled is not
		/// checked here.
		/// </summary>
		public bool IsValidGameType(GameTypeEnum type)
		{

			switch(type)
			{
				case GameTypeEnum.TeamDeathmatch:
					{
                        return this.TeamEligible;
					}

				case GameTypeEnum.Deathmatch:
					{
                        return this.SoloEligible;
					}

				case GameTypeEnum.Conquest:
					{
						return this.TeamEligible;
					}

                case GameTypeEnum.Collect:
					{
						return this.SoloEligible;
					}

				default:
					{
						return true;
					}

			}

		}

	}

}
