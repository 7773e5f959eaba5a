/*
 * Contract for a battle event: finish check, camera override, per-frame update and drawing.
 */
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.BattleRoomElements.BattleEvents
{
    public interface IBattleEvent
    {
        bool IsFinished();

        void OverrideCamera();

        void Update();

        void Draw(SpriteBatch spr);
    }
}
