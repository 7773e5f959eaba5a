/*
 * Ends a versus match by queuing a win title for whichever team did not lose, followed by a
 * delegate that returns to the title room.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.BattleRoomElements;
using YCOM.Entities;
using YCOM.Rooms;
using YCOM.Support;
using YCOM.BattleRoomElements.BattleEvents;
using YCOM.HQ;

namespace YCOM.Room
{
	public class VersusRoom : BattleRoom
	{
		public VersusRoom(string loadMap)
			: base(20,20, new Mission(loadMap), null)
		{
		}

		public override void EndGame(Team losingTeam)
		{
			if (losingTeam == YourTeam) {
				battleControl.ScheduleEvent(new BattleTitle(250, new List<string> { "ALIENS", "WIN" }, new List<Color> { Color.Red, Color.White }));
			} else {
				battleControl.ScheduleEvent(new BattleTitle(150, new List<string> { "YCOM", "WINS" }, new List<Color> { Color.CornflowerBlue, Color.White }));
			}
            // Queued after the title, this delegate is reached only once the title has finished,
            // because battle events run one at a time in order.
            battleControl.ScheduleEvent(new BattleDelegate(30, () =>
            {
                Engine.Room = new TitleRoom(false);
            }));
		}
	}
}
