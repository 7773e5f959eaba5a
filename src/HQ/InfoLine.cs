/*
 * Holds one line of display text with its color, font and the spacing left after it; the shorter
 * constructors chain into the full one, defaulting to white, the main font and a spacing of 2.
 */
using System;
using YCOM.Support;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.HQ
{
    public class InfoLine
    {
        public String text;
        public Color color;
        public SpriteFont font;
        public float afterSpacing;

        public InfoLine(String text)
            : this(text, Color.White)
        { }

        public InfoLine(String text, Color color)
            : this(text, color, TextureBin.MainFont, 2)
        {}

        public InfoLine(String text, Color color, SpriteFont font, float spacing)
        {
            this.text = text;
            this.color = color;
            this.font = font;
            afterSpacing = spacing;
        }
    }
}
