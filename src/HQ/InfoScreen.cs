/*
 * Lays out a list of text lines inside an animated Screen box. ResizeScreen sets the desired inner
 * size from each line's measured text and spacing, and Screen animates toward it. DrawInnerContent
 * then stacks the lines top to bottom using the same measurements, so the drawn text fills the box
 * it was sized for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.Support;

namespace YCOM.HQ
{
    public class InfoScreen : Screen
    {
        public const float SPACING = 2;
        protected float MAX_WIDTH = 400;
        protected List<InfoLine> info;

        public InfoScreen(Action onClick = null) : base (onClick)
        {
            // ResizeScreen is not called here, so the box keeps the random desired size chosen by
            // the base constructor.
            info = new List<InfoLine>();
        }

        public InfoScreen(List<InfoLine> info, Action onClick = null) : base(onClick)
        {
            this.info = info;
            ResizeScreen();
        }

        /// <summary>
        /// Resizes the screent to contain the exact dimensions of the contained infolines.
        /// </summary>
        protected void ResizeScreen()
        {
            Vector2 totalSize = Vector2.Zero;
            foreach (InfoLine line in info)
            {
                Vector2 textSize = line.font.MeasureString(line.text);
                // Width is capped because wider lines are squeezed when drawn; a 500-wide line
                // counts as 400.
                totalSize.X = Math.Max(totalSize.X, Math.Min(MAX_WIDTH, textSize.X));
                totalSize.Y += textSize.Y + line.afterSpacing;

            }
            DesiredInnerHeight = (int)totalSize.Y;
            DesiredInnerWidth = (int)totalSize.X;
        }

        public override void DrawInnerContent(SpriteBatch spriteBatch, Vector2 position, Vector2 size, float alpha, bool activated)
        {
            Vector2 currentPosition = position;
            foreach (InfoLine line in info)
            {
                Vector2 textSize = line.font.MeasureString(line.text);

                //This is used to make really long texts fit the screen size.
                float xScale = 1f;
                // Only X is scaled, so an 800-wide line gets 0.5 while its height and the vertical
                // layout still match ResizeScreen.
                if (textSize.X > MAX_WIDTH)
                    xScale = MAX_WIDTH / textSize.X;
                
                spriteBatch.DrawString(line.font, line.text, currentPosition, line.color * alpha, 0, Vector2.Zero, new Vector2(xScale, 1), SpriteEffects.None, 0);

                currentPosition.Y += line.afterSpacing + textSize.Y;
            }
            base.DrawInnerContent(spriteBatch, position, size, alpha, activated);
        }
    }
}
