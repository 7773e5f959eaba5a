/*
 * Shows a centered message for 170 updates while the background fades from black toward cornflower
 * blue, then sets Engine.Room to the target room. A fixed hint about the F1 menu is drawn in the
 * corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.Rooms
{
    /// <summary>
    /// Simple room that shows a transfer message and then transfers the room after a short delay
    /// </summary>
    public class TransferRoom : IRoom
    {
        private IRoom gotoRoom;
        private string text;
        private Vector2 center;

        /// <summary>
        /// Counted in Update calls, not seconds.
        /// </summary>
        private const int TIME = 170;
        private int counter;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="gotoRoom">Room to transfer to after finishing</param>
        /// <param name="text">The message to display</param>
        public TransferRoom(IRoom gotoRoom, string text)
        {
            this.gotoRoom = gotoRoom;
            this.text = text;
            // Computed once at construction from Engine.Resolution.
            center = Engine.Resolution / 2;
            counter = TIME;
        }

        public void Update()
        {
            counter--;
            if (counter <= 0)
                Engine.Room = gotoRoom;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The lerp amount counter / TIME goes from 1 (black) at the start to 0 (cornflower
            // blue) at the switch; for example counter 85 gives a half blend.
            spriteBatch.GraphicsDevice.Clear(Color.Lerp(Color.CornflowerBlue, Color.Black, counter / (float)TIME));

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);

            // Scaled by 3 to match the draw scale so the text is centered; positions are cast to
            // int to land on whole pixels with PointClamp.
            var size = TextureBin.MainFont.MeasureString(text) * 3f;
            var pos = center - size / 2;

            // The black copy, offset by 2 pixels and drawn first, acts as a shadow under the white
            // text.
            spriteBatch.DrawString(TextureBin.MainFont, text, new Vector2((int)pos.X, (int)pos.Y) + Vector2.One * 2, Color.Black, 0, Vector2.Zero, 3, SpriteEffects.None, 0);
            spriteBatch.DrawString(TextureBin.MainFont, text, new Vector2((int)pos.X, (int)pos.Y), Color.White, 0, Vector2.Zero, 3, SpriteEffects.None, 0);

            var menuHint = "Press F1 to open the menu...";

            spriteBatch.DrawString(TextureBin.MainFont, menuHint, Vector2.One * 8 + Vector2.One * 2, Color.Black, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
            spriteBatch.DrawString(TextureBin.MainFont, menuHint, Vector2.One * 8, Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
            
            spriteBatch.End();
        }
    }
}
