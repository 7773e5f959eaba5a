/*
 * Shows a short text that fades in while rising into place, then reports its own end. Each Update
 * advances a timer, Draw derives opacity and height from it, and once the timer passes TIME the
 * owner's callback receives this float.
 */
using System;
using Microsoft.Xna.Framework;
using YCOM.Support;
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.BattleRoomElements.BattleEvents
{
	public class TextFloat
	{
		const float TIME = 2;
		public Vector2 pos;
		public string text;
        public Color c;

		Action<TextFloat> deadAction;

		public float timer = 0;
        

        public TextFloat(Vector2 pos, string text, Action<TextFloat> deadAction)
		{
			this.pos = pos;
			this.text = text;
            c = Color.Red;
			this.deadAction = deadAction;
		}

		public void Update()
		{
			// At .025 per call the timer passes 2 after about 80 updates; from then on the
			// callback fires again on every further Update.
			if (timer > TIME)
				deadAction.Invoke(this);
			else
				timer += .025f;
		}

		public void Draw(SpriteBatch spr, float alpha)
		{
			float a = MathHelper.Clamp(timer, 0, 1);
			Vector2 size = TextureBin.MainFont.MeasureString(text);
			float yOffset = MathHelper.SmoothStep(64, 0, a);
			spr.DrawString(TextureBin.MainFont, text, pos + Vector2.One * 4 + Vector2.UnitY * yOffset, Color.Black * a * alpha, 0, size / 2, 3, SpriteEffects.None, 0);
			spr.DrawString(TextureBin.MainFont, text, pos + Vector2.UnitY * yOffset, c * a * alpha, 0, size / 2, 3, SpriteEffects.None, 0);
		}
	}
}
