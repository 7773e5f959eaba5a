/*
 * Collects static drawing helpers that render lines, rectangles, outlines and text boxes by
 * stretching TextureBin.Pixel. Others turn an entity's grid position and height into a screen
 * position. The outline and text-box methods are built from the line and rectangle methods, and
 * DrawTextBox sizes its box with the single-string GetTextBoxSize at the same scale 2 it uses for
 * the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using YCOM.Entities;

namespace YCOM.Support
{
    public class DrawHelper
    {
        public static void DrawLine(SpriteBatch spriteBatch, Vector2 start, Vector2 end, Color color, float width = 1)
        {
            // Adding width - 1 lengthens a thick line so it also covers the end: a width-3 line
            // from (0,0) to (10,0) is drawn 12 pixels long. The origin is zero, so the pixel
            // rotates about start and the thickness lies on one side of the line.
            float distance = Vector2.Distance(start, end) + width - 1;
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);
            spriteBatch.Draw(TextureBin.Pixel, start, null, color, angle, Vector2.Zero, new Vector2(distance, width), SpriteEffects.None, 0);
        }

        public static Vector2 GetDrawPositionForEntity(Entity entity)
        {
            // Raises the tile's pixel position by Height steps of HEIGHT_CHANGE.
            return entity.GridPosition.ToVector2() * entity.room.TILE_SIZE - (new Vector2(0, entity.Height * entity.room.HEIGHT_CHANGE));
        }

        public static void DrawBubbleOverEntity(SpriteBatch spr, LivingEntity entity, Texture2D innerTex, float offset)
        {
            // Places the bubble two height steps above the entity, lifted further by offset and
            // lowered by PictureOffset.
            spr.Draw(innerTex, entity.GridPosition.ToVector2() * entity.room.TILE_SIZE - (new Vector2(0, (entity.Height + 2) * entity.room.HEIGHT_CHANGE + offset - entity.PictureOffset)), Color.White);
        }

        public static Vector2 GetTextBoxSize(string str, SpriteFont font, float xborder = 8, float yborder = 8, float multiply = 2)
        {
            // Example: text measuring 40 by 12 with the defaults gives 80 by 24 plus 16 by 16, so
            // 96 by 40.
            return font.MeasureString(str) * multiply + new Vector2(xborder * 2, yborder * 2);
        }

        /// <summary>
        /// Width is the widest line and height is the sum of the line heights, with spacing added
        /// after each line, including the last. Lines are measured at scale 2, and border defaults
        /// to zero.
        /// </summary>
        public static Vector2 GetTextBoxSize(List<Tuple<string, Color>> list, SpriteFont font, float spacing, Vector2 border = default)
        {
            Vector2 retVal = new Vector2();
            foreach (Tuple<string, Color> tup in list)
            {
                Vector2 tmp = font.MeasureString(tup.Item1) * 2;
                retVal.X = Math.Max(retVal.X, tmp.X);
                retVal.Y += tmp.Y + spacing;
            }
            retVal += border * 2;
            return retVal;
        }

        public static void DrawTextBox(SpriteBatch spr, string str, SpriteFont font, Vector2 position, float xborder = 8, float yborder = 8, float alpha = 1)
        {
            Vector2 size = GetTextBoxSize(str, font, xborder, yborder);
            DrawRectangle(spr, position, size, Color.Black * .35f * alpha, 0);
            DrawRectangleOutline(spr, position, size, new Color(30, 30, 30) * alpha, 0, 2);
            spr.DrawString(font, str, position + new Vector2(xborder, yborder) + Vector2.One * 2, Color.Black * alpha, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
            spr.DrawString(font, str, position + new Vector2(xborder, yborder), Color.White * alpha, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
        }

        public static void DrawVerticleLine(SpriteBatch spriteBatch, Vector2Int start, int length, Color color, float layer = 0, int width = 1)
        {
            spriteBatch.Draw(TextureBin.Pixel, new Rectangle(start.X, start.Y, width, length), null, color, 0, Vector2.Zero, SpriteEffects.None, layer);
        }

        public static void DrawHorizontalLine(SpriteBatch spriteBatch, Vector2Int start, int length, Color color, float layer = 0, int width = 1)
        {
            spriteBatch.Draw(TextureBin.Pixel, new Rectangle(start.X, start.Y, length, width), null, color, 0, Vector2.Zero, SpriteEffects.None, layer);
        }

        public static void DrawRectangle(SpriteBatch spriteBatch, Vector2 position, Vector2 size, Color color, float layer = 0)
        {
            spriteBatch.Draw(TextureBin.Pixel, new Rectangle((int)(position.X), (int)(position.Y), (int)size.X, (int)size.Y), null, color, 0, Vector2.Zero, SpriteEffects.None, layer);
        }

        public static void DrawRectangleOutline(SpriteBatch spriteBatch, Vector2 position, Vector2 size, Color color, float layer = 0, int width = 1)
        {
            DrawHorizontalLine(spriteBatch, Vector2Int.FromVector2(position), (int)size.X, color, layer, width);
            DrawVerticleLine(spriteBatch, Vector2Int.FromVector2(position), (int)size.Y, color, layer, width);
            DrawHorizontalLine(spriteBatch, Vector2Int.FromVector2(position + Vector2.UnitY * (int)size.Y), (int)size.X, color, layer, width);
            // The bottom line starts at the truncated height, and the right line is width pixels
            // longer so it also fills the bottom-right corner.
            DrawVerticleLine(spriteBatch, Vector2Int.FromVector2(position + Vector2.UnitX * (int)size.X), (int)(size.Y + width), color, layer, width);
        }
    }
}
