/*
 * Keeps a list of drifting smog sprites over the battle map. Each Update ages and moves every
 * puff, drops dead ones, and may spawn new puffs over visible fog cells whose fogMap entry is
 * false. AddPoof adds one shorter-lived puff at a grid point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using YCOM.Support;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace YCOM.Rooms
{
	public class SmogBox
	{
		//--- SMOG CLASS ---
		private class Smog
		{
			public const int FLOAT_IN_TIME = 80;
			public const int MAX_TIME = 300;
			public const int SMOG_X = 48;
			public const int SMOG_Y = 32;

			Vector2 position;
			public Texture2D tex;
			Color color;
			public int life = MAX_TIME;

			public Smog(Vector2 position)
			{
				tex = TextureBin.GetTexture("smog" + MathExtra.GetRandomInt(1, 5));
				this.position = position;
				color = Color.Lerp(Color.White, Color.LightGray, MathExtra.GetRandomFloat());
			}

			public void Update()
			{
				// Drifts half a pixel right per update, about 150 pixels over a full 300-update
				// life.
				position.X += .5f;
				life--;
			}

			public void Draw(SpriteBatch spr)
			{
				float alpha = 1f;
				// Example: life 260 means an age of 40, so alpha is 40/80 = .5; a life of 40 also
				// gives .5 on the way out.
				if (Smog.MAX_TIME - life < Smog.FLOAT_IN_TIME) //FadeIn
					alpha = (Smog.MAX_TIME - life) / (float)Smog.FLOAT_IN_TIME;
				else if (life < Smog.FLOAT_IN_TIME)
					alpha = (life) / (float)Smog.FLOAT_IN_TIME;

				spr.Draw(tex, position, null, color * alpha, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
			}
		}

		//--- SMOG BOX ---
		List<Smog> smog;

		public SmogBox()
		{
			smog = new List<Smog>();
		}

		public void AddPoof(Vector2Int p, BattleRoom room)
		{
			Vector2 size = new Vector2(Smog.SMOG_X, Smog.SMOG_Y);

			for (int i = 0; i < 1; i++)
			{
				// The grid point is scaled to pixels, then shifted up and left by 48 and 32
				// pixels.
				Smog s = new Smog(p.ToVector2() * room.TILE_SIZE - size);
				// With life 220 the age starts at 80, which is not below FLOAT_IN_TIME, so a poof
				// skips the fade-in and appears fully opaque.
				s.life = 220;
				s.tex = TextureBin.GetTexture("smog5");
				smog.Add(s);
			}
		}

		public void Update(bool[,] fogMap, BattleRoom room)
		{
			//Update All
			foreach (Smog s in smog)
				s.Update();

			//Remove Dead
			smog.RemoveAll(s => s.life <= 0);

			//Create New
			Vector2Int topLeftCam = room.GetGridFromPixel(room.Camera.TopLeftCorner);
			Vector2Int bottomRightCam = room.GetGridFromPixel(room.Camera.Position + room.Camera.CameraViewportSize / 2);
			int max_x = Math.Min(fogMap.GetLength(0), bottomRightCam.X / BattleRoom.FOG_CELL_SIZE + 1);
			int max_y = Math.Min(fogMap.GetLength(1), bottomRightCam.Y / BattleRoom.FOG_CELL_SIZE + 1);
			for (int i = Math.Max(0, topLeftCam.X / BattleRoom.FOG_CELL_SIZE); i < max_x; i++)
			{
				for (int j = Math.Max(0, topLeftCam.Y / BattleRoom.FOG_CELL_SIZE); j < max_y; j++)
				{
					// Each visible clear fog cell gets a one-in-40 roll per update to spawn a
					// puff, jittered around that cell's pixel corner.
					if (!fogMap[i, j] && MathExtra.GetRandomInt(0, 40) == 0)
						smog.Add(new Smog(new Vector2(i + MathExtra.GetRandomFloat() - .5f, j + MathExtra.GetRandomFloat() - .1f) * BattleRoom.FOG_CELL_SIZE * room.TILE_SIZE));
				}
			}
		}

		public void Draw(SpriteBatch spr)
		{
			//Draw all
			foreach (Smog s in smog)
				s.Draw(spr);
		}
	}
}
