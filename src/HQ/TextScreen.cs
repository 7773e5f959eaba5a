/*
 * Displays one block of text inside a Screen whose inner size is measured from that text with the
 * main font. The text is drawn in the given color, faded by alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using YCOM.Support;

namespace YCOM.HQ
{
	public class TextScreen : Screen
	{
		public string Text;

		public Color MyColor;

		public TextScreen(string text, Color color, Action onClick = null)
			: base(onClick)
		{
			Text = text;
			Vector2 size = TextureBin.MainFont.MeasureString(text);

			// The inner width and height come from the measured text, so the layout is sized to
			// fit it.
			DesiredInnerHeight = (int)size.Y;
			DesiredInnerWidth = (int)size.X;
			Border = new Vector2(7, 4);
			actualInnerHeight = DesiredInnerHeight;

			MyColor = color;
		}

		public TextScreen(string text, Action onClick = null)
			: this(text, Color.White, onClick)
		{ }

		//How to draw the text
		public override void DrawInnerContent(SpriteBatch spriteBatch, Vector2 position, Vector2 size, float alpha, bool activated)
		{
			spriteBatch.DrawString(TextureBin.MainFont, Text, position, MyColor * alpha);
			base.DrawInnerContent(spriteBatch, position, size, alpha, activated);
		}
	}
}
