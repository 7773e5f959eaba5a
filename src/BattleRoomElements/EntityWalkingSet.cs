/*
 * Finds every grid tile an entity can reach within a step budget, using a breadth-first flood fill
 * from its current tile, and keeps a back-linked path to each one. The constructor runs the whole
 * search once; afterwards the set is read-only and answers membership, path and drawing queries. A
 * tile is entered only if it is on the map and at most one height unit above the tile it is
 * entered from. Occupied tiles are kept in the set but never expanded past.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using YCOM.Entities;
using YCOM.Rooms;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    public class EntityWalkingSet
    {
        /// <summary>
        /// Queue entry for the flood fill: how many steps it took to reach this tile, the height
        /// used to test the next climb, and the path node to link onward tiles to.
        /// </summary>
        private class SearchNode
        {
            public Vector2Int position;
            public int distance;
            public int height;
            public PathNode pathNode;
            public SearchNode(Vector2Int position, int distance, int height, PathNode pathNode)
            {
                this.position = position;
                this.distance = distance;
                this.height = height;
                this.pathNode = pathNode;
            }
        }
        /// <summary>
        /// Result record for one reached tile; following previousNode from any node ends at the
        /// start node, whose previousNode is null.
        /// </summary>
        private class PathNode
        {
            public Vector2Int position;
            public int height;
            public PathNode previousNode;
            public Entities.Entity entity;
            /// <summary>
            /// The start node holds the moving entity itself, so the start tile is never Free.
            /// </summary>
            public bool Free
            {
                get { return entity == null;}
            }

            public PathNode(Vector2Int position, int height, PathNode prev, Entities.Entity entity = null)
            {
                this.position = position;
                this.height = height;
                this.previousNode = prev;
                this.entity = entity;
            }
        }

        /// <summary>
        /// Every tile reached, keyed by position; the first tile to reach a position wins, which
        /// under FIFO order means one with the fewest steps.
        /// </summary>
        private Dictionary<Vector2Int, PathNode> accepted = new Dictionary<Vector2Int, PathNode>();
        /// <summary>
        /// Holds only off-map tiles; tiles that are too high are not stored here, so a lower
        /// neighbour can still reach them later.
        /// </summary>
        private HashSet<Vector2Int> rejected = new HashSet<Vector2Int>();

        private Queue<SearchNode> considering = new Queue<SearchNode>();

        private int steps;
        private Entities.Entity entity;
        private BattleRoom room;

        public Vector2Int Start;
        public int StartHeight;

        public EntityWalkingSet(BattleRoom room, Entities.Entity entity, int steps)
        {
            this.room = room;
            this.steps = steps;
            this.entity = entity;

            StartHeight = entity.GetTileHeightBelowMe();
            Start = entity.GridPosition;
      
            BuildSet();
        }

        private void BuildSet()
        {
            // The start node is put in accepted first so that no neighbour can add a node for it
            // again.
            PathNode node = new PathNode(entity.GridPosition, room.GetTileAtGrid(entity.GridPosition).Height, null, entity);

            accepted.Add(entity.GridPosition, node);
            // The start is expanded without the steps check, so even with steps = 0 the four
            // adjacent tiles are tested.
            ConsiderAdjacentTiles(new SearchNode(entity.GridPosition, 0, entity.Height, node));

            while(considering.Count > 0)
            {
                SearchNode newPos = considering.Dequeue();

                // With steps = 2: tiles at distance 1 (1 < 2) are expanded to reach distance 2,
                // and tiles at distance 2 stop there, so no accepted tile is more than steps away.
                if(newPos.distance < steps)
                    ConsiderAdjacentTiles(newPos);
            }

            CleanUp();
        }
        private void ConsiderAdjacentTiles(SearchNode pos)
        {
            ConsiderTile(pos.position + Vector2Int.UnitX, pos);
            ConsiderTile(pos.position + Vector2Int.UnitY, pos);
            ConsiderTile(pos.position - Vector2Int.UnitX, pos);
            ConsiderTile(pos.position - Vector2Int.UnitY, pos);
        }
        private void ConsiderTile(Vector2Int pos, SearchNode lastNode)
        {
            if (rejected.Contains(pos) || accepted.ContainsKey(pos))
                return;

            Entity entity = null;

            if (!room.IsGridOnMap(pos))
                rejected.Add(pos);
            else
            {
                PathNode node;
                if((entity = room.FindEntityAtGrid(pos)) != null)
                {
                    // Climbing is limited to one height unit per step; dropping down by any amount
                    // is allowed.
                    if(room.GetTileAtGrid(pos).Height <= lastNode.height + 1)
                    {
                        node = new PathNode(pos, room.GetTileAtGrid(pos).Height, lastNode.pathNode, entity);
                        accepted.Add(pos, node);
                    }
                }
                else
                {
                    if(room.GetTileAtGrid(pos).Height <= lastNode.height + 1)
                    {
                        node = new PathNode(pos, room.GetTileAtGrid(pos).Height, lastNode.pathNode);
                        accepted.Add(pos, node);

                        // Only unoccupied tiles go back into the queue, so the fill cannot pass
                        // through another entity.
                        considering.Enqueue(new SearchNode(pos, lastNode.distance + 1, room.GetTileAtGrid(pos).Height, node));
                    }
                }
            }

        }

        /// <summary>
        /// Drops the working collections once the search is done; ConsiderTile would fail after
        /// this, so BuildSet can run only once.
        /// </summary>
        private void CleanUp()
        {
            considering.Clear();
            rejected.Clear();

            considering = null;
            rejected = null;
        }


        public void DrawSet(SpriteBatch spr, Color color)
        {
            foreach(PathNode node in accepted.Values)
            {
                Vector2Int pos = node.position;
                 int height = room.GetTileAtGrid(pos).Height;

                // The rectangle is lifted by the tile height times HEIGHT_CHANGE to sit on the
                // raised tile, and occupied tiles are drawn stronger (0.8) than free ones (0.5).
                DrawHelper.DrawRectangle(spr, pos.ToVector2() * room.TILE_SIZE - Vector2.UnitY * height * room.HEIGHT_CHANGE,
                    Vector2.One * room.TILE_SIZE, 
                    node.Free ? color * 0.5f : color * 0.8f, room.GetGridDrawLayer(pos, height, 0.05f));
            }
        }
        public List<Vector2Int> GetPathToPosition(Vector2Int position)
        {
            if (!accepted.ContainsKey(position))
                return null;

            List<Vector2Int> path = new List<Vector2Int>();

            for(PathNode node = accepted[position]; node != null; node = node.previousNode)
            {
                path.Add(node.position);
            }
            // Walking the links gives target-to-start order; after reversing, the list starts at
            // Start and ends at position, and both are included.
            path.Reverse();

            return path;
        }
        public bool IsPositionInSet(Vector2Int position)
        {
            return accepted.ContainsKey(position);
        }
        public List<Vector2Int> GetEntireSet()
        {
            return accepted.Keys.ToList();
        }
        public bool CanWalkToPosition(Vector2Int position)
        {
            // Excludes both occupied tiles and the start tile, even though paths to them exist.
            return accepted.ContainsKey(position) && accepted[position].Free;
        }
    }
}
