/*
 * Waypoint component for a graph edited in the scene: an Id, outgoing Edges, and ground, bonus and
 * respawn flags with a side. OnDrawGizmos draws it in the Scene view as a small post, blue for
 * ground and white otherwise. Respawn points get a sphere tinted by Side and an icon, and bonus
 * points get an icon. A point with no edges gets a green ring, and each edge gets a yellow line
 * with an arrowhead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2.WaypointEngine
{
    public class Point : MonoBehaviour
    {
        public int Id;
        public List<Point> Edges = new List<Point>();
        /// <summary>
        /// Hidden in the Inspector, which leaves Edges as the list edited there.
        /// </summary>
        [HideInInspector]
        public List<int> EdgesIndexes = new List<int>();

        public bool isGround;
        public bool isBonus;
        public bool isRespawn;

        public SideEnum Side { get; set; }

        private void OnDrawGizmos() {
            if (isGround) {
                Gizmos.color = Color.blue;
            } else {
                Gizmos.color = Color.white;
            }

            Gizmos.DrawCube(transform.position + Vector3.up * 0.3f, new Vector3(0.1f, 0.3f, 0.1f));

            if (isRespawn)
            { // рисуем респаун
                switch (Side) {
                    case SideEnum.Ally: {
                        Gizmos.color = Color.blue;
                        break;
                    }

                    case SideEnum.Enemy: {
                        Gizmos.color = Color.red;
                        break;
                    }

                    default: {
                        Gizmos.color = Color.white;
                        break;
                    }
                }

                Gizmos.DrawSphere(transform.position, 1);
                Gizmos.color = Color.white;
                Gizmos.DrawIcon(transform.position + Vector3.up * 0.3f, "respawn");
            }

            if (isBonus)
            { // рисуем бонус
                Gizmos.DrawIcon(transform.position + Vector3.up * 0.6f, "bonus");
            }

            if (Edges.Count == 0) {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(transform.position, 0.2f);
            }

            // Iterates a copy of Edges, skipping null entries such as destroyed points.
            foreach (Point point in Edges.ToArray()) {
                Gizmos.color = Color.yellow;

                if (point != null) {
                    Gizmos.DrawLine(transform.position, point.transform.position);

                    // The arrowhead is two short rays of length 0.2 from the target back toward
                    // this point, turned 10 degrees either way about the z axis.
                    Vector3 direction = (transform.position - point.transform.position).normalized;
                    Gizmos.DrawRay(point.transform.position, Quaternion.AngleAxis(-10, Vector3.forward) * direction * 0.2f);
                    Gizmos.DrawRay(point.transform.position, Quaternion.AngleAxis(10, Vector3.forward) * direction * 0.2f);

                    // A red sphere flags an edge whose two ends lie closer than 0.2.
                    if (Vector3.Distance(point.transform.position, transform.position) < 0.2f) {
                        Gizmos.color = Color.red;
                        Gizmos.DrawSphere(transform.position, 0.22f);
                    }
                }
            }
        }
    }
}
