/*
 * Draws a black rectangle over the whole screen whose opacity falls steadily from full to none
 * over FADE_TIME updates; IsFinished turns true once Update has run that many times.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.BattleRoomElements.BattleEvents
{
    /// <summary>
    /// Fades the battle in from black, then finishes.
    /// </summary>
    public class BattleFade : IBattleEvent
    {
        const int FADE_TIME = 40;
        int timer = FADE_TIME;

        public bool IsFinished()
        {
            return timer <= 0;
        }

        public void Update()
        {
            timer--;
        }

        public void Draw(SpriteBatch spr)
        {
            // At 20 of 40 updates left the multiplier is 0.5, so the black is drawn at half
            // strength.
            DrawHelper.DrawRectangle(spr, Vector2.Zero, Engine.Resolution, Color.Black * (timer / (float)FADE_TIME));
        }

        public void OverrideCamera()
        {
        }
    }
}
