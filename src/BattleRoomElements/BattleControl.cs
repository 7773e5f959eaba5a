using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Entities;
using YCOM.Room;
using YCOM.Rooms;
using YCOM.Support;
using YCOM.BattleRoomElements.BattleEvents;

namespace YCOM.BattleRoomElements
{
    public class BattleControl
    {
        /// <summary>
        /// How long the turn lasts in milliseconds.
        /// </summary>
        public const float TURN_TIME = 6400;
        /// <summary>
        /// How long the title lasts in frames.
        /// </summary>
        public const int TITLE_TIME = 80;
        /// <summary>
        /// How long the player switch lasts in frames.
        /// </summary>
        public const int PLAYER_SWITCH_TIME = 40;
        /// <summary>
        /// How long the ooooop txt last in frames.
        /// </summary>
        public const int TIME_UP_TIME = 60;
        /// <summary>
        /// Spacing between the edge of the screen
        /// and the HUD.
        /// </summary>
        public const int HUD_SPACING = 12;

        /// <summary>
        /// Time counts down while the entity is at the head of the queue; MaxTime is kept for the
        /// bar ratio.
        /// </summary>
        private class EntityBundle
        {
            public LivingEntity Entity;
            public float Time;
            /// <summary>
            /// Ensures StartEntityTurn runs only once per bundle, even when rotation brings it back
            /// to the head.
            /// </summary>
            public bool Activated;
            public float MaxTime;

            public EntityBundle(LivingEntity entity, float time)
            {
                Entity = entity;
                Time = time;
                MaxTime = time;
                Activated = false;
            }
        }

        BattleRoom room;

        private int turn = 0;

        /// <summary>
        /// The list of remaining players who have waited
        /// for their turn.
        /// </summary>
        private List<EntityBundle> remainingPlayers;

        /// <summary>
        /// The list of all the events in the queue.
        /// </summary>
        List<IBattleEvent> eventQueue = new List<IBattleEvent>();

        /// <summary>
        /// Returns the entity whose turn it currently is or null if there is none.
        /// </summary>
        public LivingEntity ActiveEntity { get { return remainingPlayers.Count == 0 ? null : remainingPlayers[0].Entity; } }

        /// <summary>
        /// Returns whether or not there is an event in the queue.
        /// </summary>
        public bool Paused { get { return eventQueue.Count > 0; } }

        private Color ActiveTeamColor { get { return (room.Teams[turn] == room.YourTeam) ? Color.CornflowerBlue : Color.Red; } }
        public int TEAM_START_TIME = 80;

        public BattleControl(BattleRoom room)
        {
            // A negative title time makes the team-start banner wait for a select press, so the
            // controller can be passed.
            if (room is VersusRoom)
                TEAM_START_TIME = -10;
            this.room = room;
            remainingPlayers = new List<EntityBundle>();

            // shows the background transition effect
            ScheduleEvent(new BattleFade());
            
            InitalizeTeamTurn(turn);
        }

        /// <summary>
        /// Updates the necessities
        /// </summary>
        public void Update()
        {
            if (eventQueue.Count > 0)
            {
                // Events run strictly in order and block all turn logic until the head one
                // finishes.
                eventQueue[0].Update();
                if (eventQueue[0].IsFinished())
                    eventQueue.RemoveAt(0);
                else
                    return;
            }

            if (ActiveEntity != null && !Paused)
            {
                if (!remainingPlayers[0].Activated)
                {
                    remainingPlayers[0].Activated = true;
                    StartEntityTurn();
                }
                // The clock only runs while no event is queued, so titles and switch delays cost
                // no turn time.
                remainingPlayers[0].Time -= (float)Engine.GlobalGameTime.ElapsedGameTime.TotalMilliseconds;

                if (remainingPlayers[0].Time <= 0)
                {
                    var timeUp = new List<string>() { "TIME UP" };
                    // The title is queued ahead of the switch delegate from EndEntityTurn, so the
                    // soldier changes only after the banner closes.
                    ScheduleEvent(new BattleTitle(TIME_UP_TIME, timeUp, new List<Color>() { Color.White }, Color.Black * 0.65f, true));
                    EndEntityTurn();
                }
            }
        }

        /// <summary>
        /// IF there currently is an event in the queue,
        /// we want to override the camera.
        /// All events do nothing when this method is run,
        /// except for the screen shake
        /// (which does something).
        /// </summary>
        public void OverrideCameraIfNecessary()
        {
            if (eventQueue.Count > 0)
                eventQueue[0].OverrideCamera();
        }

        /// <summary>
        /// Draws the relevant stuff
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Draws the current event
            if (eventQueue.Count > 0)
                eventQueue[0].Draw(spriteBatch);

            if (!Paused && remainingPlayers.Count > 0)
            {
                var bar = TextureBin.GetTexture("bar");
                spriteBatch.Draw(bar, Vector2.One * HUD_SPACING, null, Color.Black * 0.4f, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);
                // Fill width is the fraction of time left: 3200 of 6400 ms on a 100 px bar gives
                // 50 px, drawn at scale 2.
                spriteBatch.Draw(bar, Vector2.One * HUD_SPACING, new Rectangle(0, 0, (int)(bar.Width * (remainingPlayers[0].Time / remainingPlayers[0].MaxTime)), bar.Height), ActiveTeamColor, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(TextureBin.GetTexture("barEmpty"), Vector2.One * HUD_SPACING, null, Color.White, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);

                // Shown value is milliseconds divided by 60, so 6400 reads "107".
                string text = (remainingPlayers[0].Time / 60.0f).ToString("F0");
                spriteBatch.DrawString(TextureBin.TitleFont, text, Vector2.One * HUD_SPACING + new Vector2(18.0f, 4.0f), Color.White, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);

                remainingPlayers[0].Entity.DrawHUDInfo(spriteBatch);
            }
        }

        /// <summary>
        /// Setups up the entities to take their
        /// turn, and also starts the team's turn.
        /// </summary>
        /// <param name="teamIndex"></param>
        private void InitalizeTeamTurn(int teamIndex)
        {
            remainingPlayers.Clear();
            // Each member gets a fresh clock from its own patience stat.
            foreach (var e in room.Teams[teamIndex].TeamMembers)
                remainingPlayers.Add(new EntityBundle(e, e.Stats.PatienceInMilliseconds));

            eventQueue.Add(new BattleTitle(TEAM_START_TIME, new List<string>() { "Team", room.Teams[turn].Name, "Start" }, new List<Color>() { Color.White, ActiveTeamColor, Color.White }));
        }

        private void StartEntityTurn()
        {
            // The start banner appears only when CheckFogMap passes for the entity's position;
            // TurnStart runs either way.
            if (room.CheckFogMap(remainingPlayers[0].Entity.GridPosition))
            {
                string[] lines = {"Player", remainingPlayers[0].Entity.Stats.FullName, "Start"};
                ShowTitle(lines, new [] { Color.White, ActiveTeamColor, Color.White });
            }
            remainingPlayers[0].Entity.TurnStart();
        }

        /// <summary>
        /// The highest level of change of turns variety.
        /// Takes into account which team's turn it is and
        /// switches to the next team in line.
        /// </summary>
        public void StartNextTeamTurn()
        {
            turn++;
            // Wraps to the first team after the last.
            if (turn >= room.Teams.Count)
                turn = 0;

            InitalizeTeamTurn(turn);
        }

        /// <summary>
        /// The mid-level change turn function.
        /// Handles changing players.
        /// </summary>
        public void EndEntityTurn()
        {
            // Removal is deferred until the switch delay runs, so ActiveEntity stays the same
            // until then.
            ScheduleEvent(new BattleDelegate(PLAYER_SWITCH_TIME, () =>
                {
                    Tutorial.Show("ChangeSoldier");
                    // Guards against the list having been emptied before the delegate runs.
                    if (remainingPlayers.Count > 0)
                    {
                        remainingPlayers.RemoveAt(0);
                        if (remainingPlayers.Count == 0)
                            StartNextTeamTurn();
                        else
                            remainingPlayers[0].Entity.ResumeTurn();
                    }
                }));
        }

        /// <summary>
        /// The function for next players button that changes players.
        /// </summary>
        public void ChangeToNextEntity()
        {
            if (remainingPlayers.Count > 0)
            {
                var bundle = remainingPlayers[0];
                remainingPlayers.RemoveAt(0);
                // Rotates the head to the back; bundles keep their remaining Time, so skipping a
                // soldier does not refill its clock.
                remainingPlayers.Insert(remainingPlayers.Count, bundle);
                remainingPlayers[0].Entity.ResumeTurn();
            }
        }

        /// <summary>
        /// The function for the undo button that changes back players.
        /// </summary>
        public void ChangeToPreviousEntity()
        {
            if (remainingPlayers.Count > 0)
            {
                var bundle = remainingPlayers[remainingPlayers.Count - 1];
                remainingPlayers.RemoveAt(remainingPlayers.Count - 1);
                // Inverse of ChangeToNextEntity: the last bundle becomes the head.
                remainingPlayers.Insert(0, bundle);
                remainingPlayers[0].Entity.ResumeTurn();
            }
        }

        /// <summary>
        /// The function that actually displays text to the screen.
        /// </summary>
        /// <param name="titles"></param>
        /// <param name="colors"></param>
        public void ShowTitle(string[] titles, Color[] colors = null)
        {
            // Null colors are allowed; BattleTitle then draws every line white.
            eventQueue.Add(new BattleTitle(TITLE_TIME, titles.ToList(), colors == null ? null : colors.ToList()));
        }

        public void UnscheduleEntityTurn(LivingEntity entity)
        {
            // The active entity's bundle is left to be removed by EndEntityTurn; any other
            // matching bundles are all removed.
            if (ActiveEntity != entity)
                remainingPlayers.RemoveAll(eb => eb.Entity == entity);
        }

        public void ScheduleEvent(IBattleEvent e)
        {
            eventQueue.Add(e);
        }
    }
}
