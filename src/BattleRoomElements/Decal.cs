/*
 * Stores a texture, a pixel position and a depth for a mark drawn on the battle grid, fixed once
 * in the constructor so Draw only replays them.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using YCOM.Support;
using YCOM.Rooms;
using YCOM.Entities;

namespace YCOM.BattleRoomElements
{
    public class Decal
    {
		Texture2D tex;
		Vector2 pos;
		float layer;

        public static Texture2D GetBloodTexture()
        {
            return TextureBin.GetTexture("blood" + MathExtra.GetRandomInt(0, 4));
        }
		
		public Decal (Texture2D tex, Vector2 pos, int height, BattleRoom room, bool topDecal = false)
		{
			this.tex = tex;
            // The grid cell comes from the unraised position; top decals add .01 to the .025 bias.
            layer = room.GetGridDrawLayer(room.GetGridFromPixel(pos), height, .025f + (topDecal ? .01f : 0));
            this.pos = pos - Vector2.UnitY * height * room.HEIGHT_CHANGE;
		}

		public void Draw(SpriteBatch spr)
		{
			spr.Draw(tex, pos, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, layer);
		}
    }
}
