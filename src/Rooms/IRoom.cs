using Microsoft.Xna.Framework.Graphics;

namespace YCOM.Rooms
{
    /// <summary>
    /// A screen the game can switch to, updated and drawn each frame.
    /// </summary>
    public interface IRoom
    {
        // the room we want to activate via hq on click, and how to draw the room
        void Update();
        void Draw(SpriteBatch spriteBatch);
    }
}
