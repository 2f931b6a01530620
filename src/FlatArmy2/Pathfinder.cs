/*
 * Moves one agent along a waypoint graph from Map, frame by frame. A queue of (waypoint, pause
 * seconds) pairs drives the movement. Service treats the first two entries as the current edge,
 * interpolates Position along it through Move, removes the start entry once the edge is done, and
 * asks ChooseNextNode to append another waypoint so a lookahead stays queued. ChooseNextNode uses
 * A* (SearchPathNode) toward a desired node when one is set, or picks a random neighbour, and a
 * callback appends its choice. Init or a first Service call must seed the queue before
 * SetDesiredPosition or SetDesiredAttackPosition, which read its last entry.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using System.Linq;

namespace DalriVex.FlatArmy2
{
    public class Pathfinder : TimersManager
    {
        /// <summary>
        /// Search record wrapping a waypoint. G is the path length so far, H is the straight-line
        /// distance to the goal, and parent links back toward the start record, whose parent is
        /// null.
        /// </summary>
        private class PathNode
        {
            public enum NodeState
            {
                Untested,
                Open,
                Closed
            }

            public float G;
            public float H;
            public MapNode node;
            public PathNode parent;

            private int hashCode;

            public float F {
                get { return G + H; }
            }

            /// <summary>
            /// Equality looks only at the wrapped waypoint. So the Contains and FirstOrDefault
            /// lookups in SearchPathNode treat two records for one waypoint as the same entry,
            /// whatever their cost or parent.
            /// </summary>
            public override bool Equals(object obj) {
                return obj is PathNode && node == ((PathNode)obj).node;
            }

            public override int GetHashCode() {
                return hashCode;
            }

            /// <summary>
            /// Needs parent set. SearchPathNode calls it only on records from GetAdjacentPathNodes,
            /// which always have one.
            /// </summary>
            public void CalcHash() {
                hashCode = Mathf.CeilToInt(G) + parent.GetHashCode();
            }
        }

        private readonly System.Random random = new System.Random();

        private Map map;

        /// <summary>
        /// Waypoint queue: index 0 is where the current edge starts, index 1 is where it ends, and
        /// later entries are lookahead. The float is the pause in seconds applied before travelling
        /// toward that waypoint.
        /// </summary>
        private List<KeyValuePair<MapNode, float>> nodes;
        /// <summary>
        /// Fraction, from 0 to 1, of the current edge already covered.
        /// </summary>
        private float progress;
        /// <summary>
        /// Time.time before which Service does not move the agent.
        /// </summary>
        private float waitForControlPause;

        /// <summary>
        /// Set while a ChooseNextNode request is pending, so Service does not start a second one.
        /// </summary>
        private bool chosingNode;
        private MapNode desiredNode;

        public Pathfinder(Map map, float speed) {
            this.map = map;
            Speed = speed;
        }

        public float Speed { get; set; }

        public Vector2 Position { get; private set; }

        public Vector2 LastMovingVector { get; private set; }

        public BasePlayer ShootingTarget { get; set; }

        public bool IsDesiredNodeSet {
            get { return desiredNode != null; }
        }

        /// <summary>
        /// True only when both ends of the current edge are ground waypoints. A single queued node
        /// counts as not grounded.
        /// </summary>
        public bool IsGrounded {
            get {
                if (nodes.Count > 0) {
                    KeyValuePair<MapNode, float> node = nodes[0];

                    if (node.Key.IsGround) {
                        return nodes.Count > 1 ? nodes[1].Key.IsGround : false;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Snaps to the nearest ground waypoint rather than the exact position. The capacity of 3
        /// fits start, end and one lookahead.
        /// </summary>
        public void Init(Vector2 position) {
            MapNode node = GetNearestNode(position);

            Position = node.Position;
            nodes = new List<KeyValuePair<MapNode, float>>(3);
            nodes.Add(new KeyValuePair<MapNode, float>(node, 0));
        }

        /// <summary>
        /// Linear scan that keeps the first of equally near waypoints, since the test is strict.
        /// Returns null when no waypoint passes the filter.
        /// </summary>
        private MapNode GetNearestNode(Vector2 position, bool isGroundOnly = true) {
            float distance = float.MaxValue;
            MapNode node = null;

            foreach (MapNode wayPoint in map.WayPoints.Where(o => !isGroundOnly || o.IsGround)) {
                float d = Vector2.Distance(wayPoint.Position, position);

                if (d < distance) {
                    node = wayPoint;
                    distance = d;
                }
            }

            return node;
        }

        /// <summary>
        /// Picks the waypoint nearest a point 3 units past the target, on the line from this agent
        /// through it. For example, agent at (0,0) and target at (4,0) give attack point (7,0).
        /// </summary>
        private MapNode GetOptimalAttackNode(BasePlayer target) {
            Vector2 attackVector = (target.Position - Position).normalized * 3f;
            Vector2 attackPosition = target.Position + attackVector;

            return GetNearestNode(attackPosition);
        }

        /// <summary>
        /// Each neighbour gets a fresh record with zero costs, which the caller fills in.
        /// </summary>
        private IEnumerable<PathNode> GetAdjacentPathNodes(PathNode node) {
            List<PathNode> nodes = new List<PathNode>();

            foreach (MapNode neighbour in node.node.Edges) {
                PathNode subNode = new PathNode();

                subNode.node = neighbour;
                subNode.parent = node;

                nodes.Add(subNode);
            }

            return nodes;
        }


        /// <summary>
        /// A* over waypoint edges; returns the node that reached end, whose parent chain leads back
        /// to start (start itself when it is end), or null when end is unreachable.
        /// </summary>
        private PathNode SearchPathNode(MapNode start, MapNode end) {
            // When start and goal are the same, returns a parentless record, which
            // GetLastNodeFromPath maps back to that node.
            if (start == end) {
                return new PathNode() { node = end };
            }

            List<PathNode> closedList = new List<PathNode>();
            List<PathNode> openList = new List<PathNode>();

            openList.Add(new PathNode() { node = start });

            while (openList.Count > 0) {
                PathNode currentNode = openList[0];
                openList.RemoveAt(0);

                closedList.Add(currentNode);

                IEnumerable<PathNode> adjacentNodes = GetAdjacentPathNodes(currentNode);

                foreach (PathNode adjacentNode in adjacentNodes) {
                    // The search stops as soon as the goal appears as a neighbour, before it is
                    // ever expanded.
                    if (adjacentNode.node == end) {
                        return adjacentNode;
                    }

                    adjacentNode.G = currentNode.G + Vector2.Distance(adjacentNode.node.Position, currentNode.node.Position);
                    adjacentNode.H = Vector2.Distance(adjacentNode.node.Position, end.Position);
                    adjacentNode.CalcHash();

                    // Already expanded waypoints are skipped, because equality is by waypoint
                    // only.
                    if (closedList.Contains(adjacentNode)) {
                        continue;
                    }

                    PathNode existingOpenNode = openList.FirstOrDefault(n => n.Equals(adjacentNode));

                    if (existingOpenNode != null) {
                        // A cheaper route to a waypoint already open replaces the old record, so
                        // its parent chain follows the shorter path.
                        if (existingOpenNode.G > adjacentNode.G) {
                            openList.Remove(existingOpenNode);
                            openList.Add(adjacentNode);
                        }
                    } else {
                        openList.Add(adjacentNode);
                    }
                }

                // Sorting by F after every expansion keeps the cheapest estimate at index 0 for
                // the next pop.
                openList.Sort((node1, node2) => node1.F.CompareTo(node2.F));
            }

            return null;
        }

        /// <summary>
        /// Walks the parent chain to the record whose parent is the start, which gives the first
        /// hop. For start A, then B, then goal C: C's parent B still has a parent, so the loop
        /// steps to B, whose parent A has none, and returns B. A parentless record returns its own
        /// waypoint.
        /// </summary>
        private MapNode GetLastNodeFromPath(PathNode path) {
            PathNode currentNode = path;

            while (currentNode.parent != null) {
                if (currentNode.parent.parent == null) {
                    return currentNode.node;
                }

                currentNode = currentNode.parent;
            }

            return currentNode.node;
        }

        /// <summary>
        /// Extends the queue by one waypoint, measured from the last queued entry and the one
        /// before it. The lambda computes the choice and the callback appends it.
        /// </summary>
        private void ChooseNextNode() {
            if (chosingNode) {
                throw new InvalidOperationException("Previous operation not finished");
            }

            MapNode current = nodes.Last().Key;
            MapNode previous = (nodes.Count < 2) ? null : nodes[nodes.Count - 2].Key;

            chosingNode = true;
            AsyncOperations.Invoke<MapNode>(() => {
                if (desiredNode != null && desiredNode != current) {
                    PathNode path = SearchPathNode(current, desiredNode);

                    // An unreachable goal yields null, which the callback turns into a step back.
                    if (path == null) {
                        return null;
                    }

                    return GetLastNodeFromPath(path);
                }

                // Random neighbour (also once the queue reaches the goal, where Service holds),
                // excluding the node just left so wandering does not turn straight back unless no
                // other edge exists.
                MapNode node = current
                    .Edges
                    .Where(n => n != previous)
                    .OrderBy((r) => random.NextDouble())
                    .FirstOrDefault();

                return node;
            }, (node) => {
                // With no choice available, the agent falls back to the previous waypoint and
                // turns back. If there is no previous waypoint either, nothing is appended.
                if (node == null) {
                    node = previous;

                    if (node == null) {
                        Debug.LogErrorFormat("Node not found (search from {0})", current.Id);

                        return;
                    }
                }

                float delay = 0;

                if (previous != null) {
                    Vector2 currentVector = (current.Position - previous.Position).normalized;
                    Vector2 nextVector = (node.Position - current.Position).normalized;

                    // On ground, a turn sharper than 90 degrees (a reversal) gets a random pause
                    // of up to 0.3 s. The pause is stored with the new waypoint and applied in
                    // Service when that waypoint becomes the edge end.
                    if (current.IsGround && Vector3.Angle(currentVector, nextVector) > 90) {
                        delay = UnityEngine.Random.Range(0f, 0.3f);
                    }
                }

                nodes.Add(new KeyValuePair<MapNode, float>(node, delay));

                chosingNode = false;
            });
        }

        /// <summary>
        /// Returns false and clears the goal when the waypoint nearest position cannot be reached
        /// from the last queued waypoint. The path found here is only a check; ChooseNextNode
        /// searches again for each step.
        /// </summary>
        public bool SetDesiredPosition(Vector2 position, bool isGroundOnly = true) {
            desiredNode = GetNearestNode(position, isGroundOnly);

            {
                PathNode path = SearchPathNode(nodes.Last().Key, desiredNode);

                if (path == null) {
                    ClearDesiredPosition();

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same reachability check as SetDesiredPosition, with the goal taken from
        /// GetOptimalAttackNode.
        /// </summary>
        public bool SetDesiredAttackPosition(BasePlayer target) {
            desiredNode = this.GetOptimalAttackNode(target);

            {
                PathNode path = SearchPathNode(nodes.Last().Key, desiredNode);

                if (path == null) {
                    ClearDesiredPosition();

                    return false;
                }
            }

            return true;
        }

        public void ClearDesiredPosition() {
            desiredNode = null;
        }

        /// <summary>
        /// Per-frame step. It requests another waypoint when the queue holds one entry (the agent
        /// stands on it) or two (no lookahead yet). With one entry it returns before moving.
        /// </summary>
        public override void Service() {
            base.Service();

            if (nodes == null) {
                nodes = new List<KeyValuePair<MapNode, float>>();
            }

            // Restores the queue at the ground waypoint nearest the current position.
            if (nodes.Count == 0) {
                nodes.Add(new KeyValuePair<MapNode, float>(GetNearestNode(Position), 0));
            }

            switch (nodes.Count) {
                case 1:
                    Position = nodes[0].Key.Position;

                    if (!chosingNode) {
                        ChooseNextNode();
                    }

                    return;
                case 2:
                    if (!chosingNode) {
                        ChooseNextNode();
                    }

                    break;
            }

            if (Time.time < waitForControlPause) {
                return;
            }

            if (desiredNode != null) {
                // Holds still once the edge start is the goal.
                if (desiredNode.Id == nodes[0].Key.Id) {
                    return;
                }
            }

            Move(nodes[0].Key, nodes[1].Key);

            if (progress >= 1) {
                progress = 0;
                nodes.RemoveAt(0);

                // Exactly two entries left means the new edge end was just appended, so its stored
                // delay starts a pause before moving on.
                if (nodes.Count == 2) {
                    waitForControlPause = Time.time + nodes[1].Value;
                }

                if (!chosingNode) {
                    ChooseNextNode();
                }
            }
        }

        /// <summary>
        /// Horizontal speed comes from Speed and vertical speed from a fixed 7 units per second, so
        /// edge progress depends on slope. With deltaTime 0.05, a horizontal edge 2 long at Speed 4
        /// gains 0.2/2 = 0.1, and a vertical edge 1 long gains 0.35. Clamping keeps Position from
        /// passing the edge end.
        /// </summary>
        private void Move(MapNode startNode, MapNode endNode) {
            Vector2 edge = endNode.Position - startNode.Position;
            Vector2 edgeDirection = edge.normalized;

            LastMovingVector = edgeDirection;

            float gravity = 7f * Time.deltaTime;
            float shift = Speed * Time.deltaTime;

            Vector2 direction = new Vector2() {
                x = edgeDirection.x * shift,
                y = edgeDirection.y * gravity
            };

            progress = Mathf.Clamp01(progress + direction.magnitude / edge.magnitude);
            Position = Vector3.Lerp(startNode.Position, endNode.Position, progress);
        }
    }
}
