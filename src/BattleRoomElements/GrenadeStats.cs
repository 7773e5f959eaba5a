using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    // this class describes one grenade. 
    public class GrenadeStats
    {
        /// <summary>
        /// blast radius in tiles; the square scan only needs a half-width of 3, but it uses 10
        /// </summary>
        public const float TILE_RADIUS = 2.5f;
        public const int TILE_RADIUS_INTCHECK = 10;
        // thrower and where we should go is all this needs
        // in addition to references to the room and our attack value
        public Entities.LivingEntity thrower;
        public Vector2Int destGrid;
        private Vector2 destReal;
        public Rooms.BattleRoom room;
        public int GrenadeDamage { get { return HQ.GameStats.Instance.GrenadePower; } }
        // constructor sets all these
        public GrenadeStats(Entities.LivingEntity e, Vector2 destination,
            Rooms.BattleRoom room)
        {
            this.thrower = e;
            // the target pixel is kept as well, so the arc lands exactly where aimed rather than
            // at the tile center
            this.destGrid = room.GetGridFromPixel(destination);
            this.destReal = destination;
            this.room = room;
        }

        // get a position on a grenades path, given a time value
        // we use, p(t) = at*t^2 + bt + c
        // and dp/dt = 2at*a + b
        public Vector2 GetArcPosition(float time)
        {   
            // heights are in tile units and are turned into pixels by HEIGHT_CHANGE at the end
            int startHeight = room.GetTileAtGrid(
                thrower.GridPosition).Height;
            int endHeight = room.GetTileAtGridSafe(
                destGrid).Height;
            int curHeight = -5;
            // gives p(0) = start, p(1) = end, and p(0.5) = curHeight; curHeight is negative and
            // heights are subtracted from Y, so negative values are above the line
            float aT = 4 * curHeight - endHeight - 3 * startHeight;
            float bT = -4 * curHeight + 2 * endHeight + 2 * startHeight;

            return Vector2.Lerp(thrower.Center,
                destReal, time) 
                - Vector2.UnitY * ((aT * time * time + bT * time + startHeight)
                * room.HEIGHT_CHANGE);
        }

        // get a list of all the positions affected by this grenade
        public List<Vector2Int> GetEffectArea()
        {
            List<Vector2Int> area = new List<Vector2Int>();
            // square scan trimmed to a circle; e.g. offset (2,1) gives 5 ≤ 6.25 and is in, (2,2)
            // gives 8 and is out
            for (int i = -TILE_RADIUS_INTCHECK; i <= TILE_RADIUS_INTCHECK; i++)
            {
                for (int j = -TILE_RADIUS_INTCHECK; j <= TILE_RADIUS_INTCHECK; j++)
                {
                    Vector2Int offset = new Vector2Int(i, j);
                    Vector2Int check = offset + destGrid;
                    if (room.IsGridOnMap(check) &&
                        offset.ToVector2().LengthSquared() <= TILE_RADIUS * TILE_RADIUS)
                        area.Add(check); 
                }
            }
            return area;
        }

        // draw a highlight for the effect area
        public void DrawEffectArea(SpriteBatch spr)
        {
            foreach (Vector2Int i in GetEffectArea())
            {
                int height = room.GetTileAtGrid(i).Height;
                DrawHelper.DrawRectangle(spr, i.ToVector2() * room.TILE_SIZE - Vector2.UnitY
                        * height * room.HEIGHT_CHANGE,
                    Vector2.One * room.TILE_SIZE, Color.Red * 0.5f,
                    room.GetGridDrawLayer(i, height, 0.06f));
            }
            // the safe lookup is used because the target may lie off the map
            int destHeight = room.GetTileAtGridSafe(destGrid).Height;
            spr.Draw(TextureBin.GetTexture("selector"),
                    room.GetPixelFromGrid(destGrid) -
                        Vector2.UnitY * room.HEIGHT_CHANGE * destHeight,
                    Color.Red);
            
        }
    }
}
