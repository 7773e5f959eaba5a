/*
 * An entity covering one tile square, sized from the room's TILE_SIZE, that stores a tile type and
 * ground height.
 */
using Microsoft.Xna.Framework;
using YCOM.Rooms;
using YCOM.BattleRoomElements;

namespace YCOM.Entities
{
    public class TileEntity : Entity
    {
       public  TileType myTileType;
       public int groundHeight;

       public TileEntity(Vector2 pos, TileType type, BattleRoom room,int height) : base(pos, Vector2.One * room.TILE_SIZE, room)
        {
            groundHeight = height;
            myTileType = type;
        }
    }
}
