/*
 * Shows a text box above a living entity for a set number of updates and, through OverrideCamera,
 * points that entity's room camera at the entity's center.
 */
using System;
using System.Linq;

using YCOM.Entities;
using YCOM.Rooms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.BattleRoomElements.BattleEvents
{
    public class BattleNotice : IBattleEvent
    {
        const int DEFAULT_TIME = 45;
        string text;
        LivingEntity entity;

        int maxTime, timer;

        public BattleNotice(string str, LivingEntity entity, int time = DEFAULT_TIME)
        {
            text = str;
            this.entity = entity;

            this.maxTime = time;
            timer = time;
        }

        public bool IsFinished()
        {
            // The timer runs from maxTime down to -maxTime, so a notice lasts twice its time: the
            // default 45 gives 90 updates.
            return timer <= -maxTime;
        }

        public void Update()
        {
            // Back jumps the timer to -maxTime, so after the decrement below IsFinished is already
            // true.
            if (Support.InputWrapper.IsBackButtonTapped()) timer = -maxTime;

            timer--;
        }

        public void Draw(SpriteBatch spr)
        {
            Vector2 size = Support.DrawHelper.GetTextBoxSize(text, Support.TextureBin.MainFont, 8, 8, 2);

            Matrix traslate = entity.room.Camera.GetTranslation();

            // Uses the camera's cached matrix, centres the box horizontally on the entity and
            // lifts it by twice the entity's height plus the box height.
            Vector2 pos = Vector2.Transform(entity.Position, traslate) + new Vector2(entity.Size.X / 2 - size.X / 2, -entity.Size.Y * 2 - size.Y);

            // The last argument stays 1 while the timer is non-negative, then falls linearly: with
            // maxTime 45 and timer -9 it is 0.8.
            Support.DrawHelper.DrawTextBox(spr, text, Support.TextureBin.MainFont, pos, 8, 8, Math.Min(1, 1 + timer / (float)maxTime));
        }
        public void OverrideCamera()
        {
            entity.room.Camera.Target = entity.Center;
        }
    }
}
