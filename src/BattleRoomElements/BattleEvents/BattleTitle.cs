/*
 * Shows large title lines as one queued battle event, either over a full-screen backdrop or each
 * in its own box. The timer counts down once per Update, and the event is finished when the timer
 * has run out and closing is allowed. A negative time makes the title wait for a select tap, while
 * it draws a prompt to pass the controls on. The back button cuts the timer to zero.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.BattleRoomElements.BattleEvents
{
	public class BattleTitle : IBattleEvent
	{
		const float titleHeight = 120.0f;
		const float edgeThreshold = 30.0f;
		const float boxExtra = 10.0f;

		int titleTimer = 0;
		List<string> titleStrings = null;
		List<Color> titleColors = null;
		bool allowedToClose = true;
		Color background;

		bool box;

		public BattleTitle(int time, List<string> strings, List<Color> colors)
            : this(time, strings, colors, Color.Black*0.65f, false)
		{
		}

		public BattleTitle(int time, List<string> strings, List<Color> colors, Color background, bool box)
		{
			titleTimer = time;
			titleStrings = strings;
			titleColors = colors;
			this.background = background;
			this.box = box;
			// A negative time never counts down, so only a select tap can finish such a title.
			if (time < 0)
				allowedToClose = false;
		}

		public bool IsFinished()
		{
			return titleTimer <= 0 && allowedToClose;
		}

		public void Update()
		{
			if (InputWrapper.IsSelectButtonTapped())
				allowedToClose = true;
			if (InputWrapper.IsBackButtonTapped())
				titleTimer = 0;

			if (titleTimer > 0)
				titleTimer--;
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			if (titleTimer > 0 || !allowedToClose)
			{
				// Lines are spaced evenly down the screen: with three lines and a resolution 720
				// high, spacing is 180 and the lines sit at 180, 360 and 540.
				var spacing = Engine.Resolution.Y / (titleStrings.Count + 1.0f);
				if (!box)
					DrawHelper.DrawRectangle(spriteBatch, Vector2.Zero, Engine.Resolution, background, 0.0f);
				for (int i = 0; i < titleStrings.Count; i++)
				{
					var textSize = TextureBin.TitleFont.MeasureString(titleStrings[i]);
					float scale = titleHeight / textSize.Y;
					// The horizontal scale shrinks so the line stays 30 pixels from each edge.
					// Text measuring 500 by 40 gets scale 3, which would make it 1500 wide, so on
					// a screen 1280 wide it drops to 1220 / 500 = 2.44.
					float scaleMod = (textSize.X * scale) > (Engine.Resolution.X - 2.0f * edgeThreshold) ? ((Engine.Resolution.X - 2.0f * edgeThreshold) / textSize.X) : (scale);
					var textScale = new Vector2(scaleMod, scale);
					var pos = new Vector2((Engine.Resolution.X) / 2.0f, (i + 1) * spacing);
					
					if (box)
					{
						DrawHelper.DrawRectangle(spriteBatch, (pos - ((textSize * textScale) / 2.0f) - Vector2.One * boxExtra), (textSize * textScale) + boxExtra * Vector2.One * 2.0f, background, 0.0f);
						DrawHelper.DrawRectangleOutline(spriteBatch, (pos - ((textSize * textScale) / 2.0f) - Vector2.One * boxExtra), (textSize * textScale) + boxExtra * Vector2.One * 2.0f - Vector2.UnitX, new Color(30, 30, 30), 0.0f, 2);
					}

					// A black copy offset by 4 pixels is drawn first as a shadow. Colors, when
					// given, are indexed per line and must cover every line.
					spriteBatch.DrawString(TextureBin.TitleFont, titleStrings[i], pos + Vector2.One * 4.0f, Color.Black, 0.0f, textSize / 2.0f, textScale, SpriteEffects.None, 0.0f);
					spriteBatch.DrawString(TextureBin.TitleFont, titleStrings[i], pos, (titleColors != null) ? titleColors[i] : Color.White, 0.0f, textSize / 2.0f, new Vector2(scaleMod, scale), SpriteEffects.None, 0.0f);

				}
				
			}
			if (!allowedToClose)
			{
				string prompt = "Pass the " + (Engine.UsingController ? "controller" : "keyboard") + " to next player.";
				var textSize = TextureBin.MainFont.MeasureString(prompt) / 2.0f;
				textSize.X = (int)(textSize.X);
				textSize.Y = (int)(textSize.Y);
				var pos = new Vector2((int)(Engine.SCREEN_WIDTH / 2.0f), 48);
				spriteBatch.DrawString(TextureBin.MainFont, prompt, pos + Vector2.One * 4.0f, Color.Black, 0.0f, textSize, 3.0f, SpriteEffects.None, 0.0f);
				spriteBatch.DrawString(TextureBin.MainFont, prompt, pos, Color.White, 0.0f, textSize, 3.0f, SpriteEffects.None, 0.0f);
			}
			
		}

		public void OverrideCamera()
		{

		}
	}
}
