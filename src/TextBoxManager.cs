/*
 * Shows queued messages one at a time over a dimmed screen. ShowText wraps a message and places a
 * new box at the back of the queue. Update lets only the front box react to input and removes it
 * once select is tapped, and Draw dims the screen and draws that front box. Update's return value
 * tells the caller whether any box was pending.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using YCOM.Support;

namespace YCOM
{
	public class TextBoxManager
	{
		//Constants
		private const float BACKGROUND_ALPHA = .3f;
		//Variables
		private Queue<TextBox> textBoxes = new Queue<TextBox>();

		public TextBoxManager()
		{
			textBoxes = new Queue<TextBox>();
		}

		public void ShowText(string text, TextBoxAnchor anchor, Vector2 offset)
		{
			textBoxes.Enqueue(new TextBox(text, TextureBin.SmallFont, 2, offset, anchor, 220, Vector2.One * 16));
		}

		public bool Update()
		{
			if (textBoxes.Count > 0)
			{
				bool popOld = textBoxes.Peek().Update();
				if (popOld)
					textBoxes.Dequeue();
				// Returns true even on the call that dequeues the last box, so the frame in which
				// a message closes still reports activity.
				return true;
			}
			return false;
		}

		public bool IsDrawing()
		{
			return textBoxes.Count > 0;
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			if (textBoxes.Count > 0)
			{
				DrawHelper.DrawRectangle(spriteBatch, Vector2.Zero, Engine.Resolution, Color.Black * BACKGROUND_ALPHA, 0);
				textBoxes.Peek().Draw(spriteBatch);
			}
		}

		private class TextBox
		{
			//Variables
			SpriteFont font;
			Vector2 position;
			Vector2 size;
			Vector2 innerBorder;
			float textScale;
			string text;
			
			public TextBox(string text, SpriteFont font, float textScale, Vector2 offset, TextBoxAnchor anchor, float textBoxWidth, Vector2 innerBorder)
			{
				this.font = font;
				this.textScale = textScale;
				// Wrapping measures at scale 1 against the 220 passed by ShowText, while drawing
				// uses textScale 2, so lines can reach about 440 pixels on screen.
				this.text = ParseText(text, font, textBoxWidth);
				size = font.MeasureString(this.text) * textScale + innerBorder * 2;
				this.innerBorder = innerBorder;
				switch (anchor)
				{
					case TextBoxAnchor.TopLeft:
						position = offset;
						break;
					case TextBoxAnchor.TopRight:
						// Right and bottom anchors subtract offset and size from the screen edge,
						// so offset is the gap between that edge and the box.
						position = new Vector2(Engine.SCREEN_WIDTH - offset.X - size.X, offset.Y);
						break;
					case TextBoxAnchor.Center:
						position = Engine.Resolution / 2 - size / 2 + offset;
						break;
					case TextBoxAnchor.BottomLeft:
						position = new Vector2(offset.X, Engine.SCREEN_HEIGHT - offset.Y - size.Y);
						break;
					case TextBoxAnchor.BottomRight:
						position = new Vector2(Engine.SCREEN_WIDTH - offset.X - size.X, Engine.SCREEN_HEIGHT - offset.Y - size.Y);
						break;
				}
			}

			public virtual bool Update()
			{
				return InputWrapper.IsSelectButtonTapped();
			}

			public virtual void Draw(SpriteBatch spr)
			{
				DrawHelper.DrawRectangle(spr, position, size, Color.Black * .5f, 0);
				DrawHelper.DrawRectangleOutline(spr, position, size, Color.White, 0, 2);
				spr.DrawString(font, text, position + innerBorder, Color.White, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);

			}

			private string ParseText(string text, SpriteFont font, float width)
			{
				String line = String.Empty;
				String returnString = String.Empty;
				String[] wordArray = text.Split(' ');

				foreach (String word in wordArray)
				{
					// Greedy wrap: a word moves to a new line when adding it would pass width. A
					// single word wider than width stays whole, and if it is the first word the
					// result starts with an empty line.
					if (font.MeasureString(line + word).X > width)
					{
						returnString = returnString + line + '\n';
						line = String.Empty;
					}

					line = line + word + ' ';
				}
				return returnString + line;
			}
		}
	}
}
