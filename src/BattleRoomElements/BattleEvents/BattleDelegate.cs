/*
 * Counts down a given number of Update calls, runs the supplied action once when the count reaches
 * zero, and draws nothing.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace YCOM.BattleRoomElements.BattleEvents
{
    public class BattleDelegate : IBattleEvent
    {
        int time;
        Action action;

        public BattleDelegate(int time, Action timeUpAction)
        {
            this.time = time;
            this.action = timeUpAction;
        }
        public bool IsFinished()
        {
            return time < 0;
        }

        public void Update()
        {
            // With time 3 the action runs on the third Update, and IsFinished becomes true one
            // Update later, when time reaches -1.
            time--;
            if (time == 0) action();
        }

        public void Draw(SpriteBatch spr)
        {

        }

        public void OverrideCamera()
        {
        }
    }
}
