using System;
using System.Collections.Generic;
using YCOM.Entities;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    /// <summary>
    /// Cover on the four sides of a tile: a neighbour one step higher than the tile gives half
    /// cover (0.5), two or more steps full cover (1). Kept until the next UpdateCover.
    /// </summary>
    public class EntityCover
    {
        private static readonly Vector2Int[] Directions = { Vector2Int.UnitX, Vector2Int.UnitY, Vector2Int.UnitX * -1, Vector2Int.UnitY * -1 };

        private LivingEntity entity;
        private Vector2Int position;
        private float[] cover = new float[Directions.Length];

        public EntityCover(LivingEntity entity)
        {
            this.entity = entity;
            UpdateCover();
        }

        public void UpdateCover()
        {
            UpdateCover(entity.GridPosition);
        }

        public void UpdateCover(Vector2Int pos)
        {
            position = pos;
            int myHeight = entity.room.GetTileAtGridSafe(pos).Height;
            for (int i = 0; i < Directions.Length; i++)
            {
                Vector2Int neighbour = pos + Directions[i];
                int rise = entity.room.IsGridOnMap(neighbour) ? entity.room.GetTileAtGrid(neighbour).Height - myHeight : 0;
                cover[i] = rise >= 2 ? 1f : rise == 1 ? 0.5f : 0f;
            }
        }

        public List<Tuple<Vector2Int, float>> GetAllCoverDirections()
        {
            List<Tuple<Vector2Int, float>> all = new List<Tuple<Vector2Int, float>>();
            for (int i = 0; i < Directions.Length; i++)
                all.Add(new Tuple<Vector2Int, float>(Directions[i], cover[i]));
            return all;
        }

        /// <summary>
        /// The covered directions that point towards a shooter at pos.
        /// </summary>
        public List<Vector2Int> GetCoverDirectionsFromOtherPos(Vector2Int pos)
        {
            List<Vector2Int> facing = new List<Vector2Int>();
            Vector2Int toOther = pos - position;
            for (int i = 0; i < Directions.Length; i++)
                if (cover[i] > 0 && Directions[i].X * toOther.X + Directions[i].Y * toOther.Y > 0)
                    facing.Add(Directions[i]);
            return facing;
        }

        public float GetMaximumCoverFromOtherPos(Vector2Int pos)
        {
            float max = 0;
            foreach (Vector2Int dir in GetCoverDirectionsFromOtherPos(pos))
                max = Math.Max(max, cover[Array.IndexOf(Directions, dir)]);
            return max;
        }

        /// <summary>
        /// The tiles to either side of each cover facing pos, from which the entity can lean out:
        /// on the map and no higher than its own tile.
        /// </summary>
        public List<Vector2Int> GetCoverPeekPositionsFromOtherPos(Vector2Int pos)
        {
            List<Vector2Int> peeks = new List<Vector2Int>();
            int myHeight = entity.room.GetTileAtGridSafe(position).Height;
            foreach (Vector2Int dir in GetCoverDirectionsFromOtherPos(pos))
            {
                Vector2Int side = new Vector2Int(dir.Y, dir.X);
                foreach (Vector2Int peek in new[] { position + side, position - side })
                    if (entity.room.IsGridOnMap(peek) && entity.room.GetTileAtGrid(peek).Height <= myHeight && !peeks.Contains(peek))
                        peeks.Add(peek);
            }
            return peeks;
        }
    }
}
