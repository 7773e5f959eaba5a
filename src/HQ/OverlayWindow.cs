/*
 * A prompt window that grows out to the size of its text box, plays a sound when it first updates,
 * and fades in a dark backdrop and its text. Update returns true on select, after running the
 * optional confirm action, or on back; otherwise it returns false.
 */
using System;

using YCOM.Support;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.HQ
{
    public class OverlayWindow
    {
        Action confirm;
        string text;

        Vector2 position;
        Vector2 Size;
        Vector2 DesiredSize;
        float linearGrow = 0;

        public OverlayWindow(string text, Action confirmAction = null)
        {
            this.confirm = confirmAction;
            this.text = text;

            // The position is the window's centre, since Draw subtracts half the size.
            position = Engine.Resolution / 4;
            DesiredSize = DrawHelper.GetTextBoxSize(text, TextureBin.MainFont, 8, 8);
            Size = new Vector2(8, 8);
        }
        public bool Update()
        {
            // Width first closes half its gap each update, from 8 to a desired 200 giving 104,
            // then 152, then 176. After that, height closes an eighth of its gap per update, and
            // both snap to their exact values.
            if (Size.X < DesiredSize.X - .1) { Size.X += (DesiredSize.X - Size.X) / 2; }
            else if (Size.Y < DesiredSize.Y - .1) { Size.Y += (DesiredSize.Y - Size.Y) / 8; Size.X = DesiredSize.X; }
            else { Size.Y = DesiredSize.Y; }
            // linearGrow is 0 only before its first increment, so the sound plays once.
            if (linearGrow == 0) SoundBin.PlaySound("prompt");
            // Rising 0.05 per update, the fade completes after about 20 updates.
            if (linearGrow < 1) linearGrow += .05f;

            if (InputWrapper.IsSelectButtonTapped())
            {
                if (confirm != null) confirm();
                return true;
            } else if (InputWrapper.IsBackButtonTapped())
            {
                return true;
            }
            return false;
        }
        public void Draw(SpriteBatch spr)
        {
            DrawHelper.DrawRectangle(spr, Vector2.Zero, Engine.Resolution / 2, Color.Black * .8f * linearGrow);
            DrawHelper.DrawRectangle(spr, position - Size / 2, Size, Color.Black);
            DrawHelper.DrawRectangle(spr, position - Size / 2, Size, Color.CornflowerBlue * .4f);
            DrawHelper.DrawRectangleOutline(spr, position - Size / 2, Size, HeadQuatersRoom.OUTLINE_COLOR, 0, 2);
            // The text is placed from DesiredSize, not the growing Size, so it stays fixed while
            // the box expands.
            spr.DrawString(TextureBin.MainFont, text, position - DesiredSize / 2 + new Vector2(8, 8), Color.White * linearGrow);

        }
    }
}
