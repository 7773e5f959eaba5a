/*
 * Lists the two tile kinds a battle room uses: ground and wall.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.BattleRoomElements
{
    public enum TileType
    {
        Ground,
        Wall
    }
}
