/*
 * Builds a mission debrief as a list of lines and types it out one character at a time, then goes
 * to headquarters when Select is pressed. The battle constructor fills info through
 * SetInformation, which also applies the battle's results to GameStats, soldier records and the
 * mission's country, so creating the room changes game state. The other constructor takes
 * ready-made lines and touches no game state. Update moves characters from the front of info onto
 * the last entry of onScreen, opening a new entry for each line and dropping old ones, and Draw
 * renders onScreen at double size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.Entities;
using YCOM.Support;
using YCOM.HQ;
using YCOM.HQ.Stats;

namespace YCOM.Rooms
{
    public class ResultsRoom : IRoom
    {
        private BattleRoom battleRoom;
        private Mission mission;
        private bool success;
        /// <summary>
        /// Lines still to be typed. info[0] is used up from its front, one character per tick.
        /// </summary>
        private List<String> info = new List<string>();
        /// <summary>
        /// Lines already shown. The last entry is the one currently being typed.
        /// </summary>
        private List<String> onScreen = new List<string>();
        /// <summary>
        /// Frames left until the next typing tick. Starting at 1 makes the first character appear
        /// on the first Update.
        /// </summary>
        private int counter = 1;

        public ResultsRoom(BattleRoom battleRoom, Mission mission, bool success)
        {
            this.battleRoom = battleRoom;
            this.mission = mission;
            this.success = success;
            SetInformation();
            // onScreen needs an entry before Update runs, because Update appends to
            // onScreen[onScreen.Count - 1].
            onScreen.Add("");

            SoundBin.FadeOutMusic();
        }

        /// <summary>
        /// If the list is empty, Update finds nothing to type and the first Select tap goes to
        /// headquarters.
        /// </summary>
        public ResultsRoom(List<String> info)
        {
            battleRoom = null;
            mission = null;
            success = false;
            this.info = info;
            onScreen.Add("");

            SoundBin.FadeOutMusic();
        }

        private void SetInformation()
        {
            if (success)
            {
                GameStats.Instance.HadBeginnerMission = true;
                // The trailing newline is typed like any other character, so this entry takes up
                // two lines and leaves a blank line beneath it in Draw.
                info.Add("MISSION: Success\n");
            }
            else
            {
                info.Add("MISSION: Failure\n");
            }

            // Fallen soldiers with a soldier record are taken off the roster. Each item they had
            // equipped goes back into the item pool unless the random roll is 0, and each
            // recovered item gets its own line.
            if (battleRoom.YourTeam.DeadMemebers.Count > 0)
            {
                info.Add("LOST SOLDIERS: ");
                foreach (LivingEntity member in battleRoom.YourTeam.DeadMemebers)
                {
                    info.Add(member.Stats.FullName);
                    if (member.Stats.MySoldier != null) {
                        GameStats.Instance.Soldiers.Remove(member.Stats.MySoldier);

                        foreach (var item in member.Stats.MySoldier.EquippedItems) {
                            if (MathExtra.GetRandomInt(0, 4) != 0) {
                                GameStats.Instance.EquippableItems.Add(item);
                                info.Add("(Recovered "+item.Name+")");
                            }
                        }
                    }
                }
                info.Add(" ");
            }

            if (battleRoom.EnemyTeam.DeadMemebers.Count > 0)
            {
                info.Add("KILLED ALIENS: ");
                foreach (LivingEntity member in battleRoom.EnemyTeam.DeadMemebers)
                {
                    info.Add(member.Stats.FullName);
                }
                info.Add(" ");
            }

            // Panic, money and alloy rewards apply only on success. Money and alloys are skipped
            // when they are not positive, so no zero-amount line appears.
            if (success)
            {
                info.Add("REWARDS: ");
                info.Add("Panic in "+mission.country.Name+" has been reduced to 0%");
                mission.country.ReducePanic(100);
                if (mission.moneyReward > 0)
                {
                    info.Add("Recieved " + mission.moneyReward.ToString() + "$");
                    GameStats.Instance.Money += mission.moneyReward;
                }
                if (mission.alloyReward > 0)
                {
                    info.Add("Collected " + mission.alloyReward.ToString() + " Alien Alloys");
                    GameStats.Instance.AlienAlloys += mission.alloyReward;
                }
            }

            // Runs on failure as well as success. Each killer with a soldier record gets +2 Points
            // and +1 Level once per results screen, however many kills they made.
            foreach (LivingEntity member in battleRoom.YourTeam.TeamMembers)
            {
                if (member.Stats.AmIAKiller && member.Stats.MySoldier != null) {
                    member.Stats.MySoldier.Points += 2;
                    member.Stats.MySoldier.Level += 1;
                    info.Add(member.Stats.FullName.ToUpper() + " is eligible for a promotion!");
                }
            }

            // The closing boss text appears only for a successful boss mission. The hardcore hint
            // is added only when Constants.Settings equals Constants.NormalSettings.
            if (mission.bossBattle && success) {
                info.Add(" ");
                info.Add("YOU DEFEATED THE BOSS BATTLE.");
                info.Add("ALIEN FORCES ARE RETREATING.");
                info.Add("THE LEADER ALIEN IS FULL OF SHAME.");
                info.Add("THE LEADER ALIEN IS FULL OF DEAD.");
                info.Add("MANY OF THE ALIENS ARE SAD AND SCARED.");
                info.Add("NOW THEY WILL HAVE TO GO COLLECT ORGANS-");
                info.Add("-FROM SOME OTHER PLANET ;)");
                info.Add("...AT LEAST, PROBABLY");
                info.Add("WE STILL HAVE NO IDEA WHY THEY WERE HERE");
                info.Add(" ");
                info.Add("CONGRATULATIONS - YOU ARE A BAD ENOUGH DUDE.");
                info.Add("LET'S GO GET A BURGER... HA! HA! HA!");
                info.Add("THANKS FOR PLAYING :)");
                info.Add(" ");
                info.Add("...YOU CAN KEEP PLAYING IF YOU WANT");
                if (Constants.Settings == Constants.NormalSettings) {
                    info.Add("For added difficulty, try switching to");
                    info.Add("hardcore mode (F1 for options).");
                }
            }
        }

        public void Update()
        {
            // Typing continues while lines remain. Select leaves the room only once info is empty,
            // so the first tap after typing has finished is the one that exits.
            if (info.Count > 0)
            {
                if (InputWrapper.IsSelectButtonTapped())
                {
                    // Select puts the rest of the current line on screen at once. The emptied line
                    // is then removed on a later tick, which still takes one tick.
                    onScreen[onScreen.Count - 1] += info[0];
                    info[0] = "";
                }
                counter--;
                if (counter <= 0)
                {
                    // Reset to 2, so after the first tick one character is typed on every second
                    // Update.
                    counter = 2;

                    // The sound plays on every tick, including a tick that only finishes a line.
                    SoundBin.PlaySound("type");

                    if (info[0].Length > 0)
                    {
                        onScreen[onScreen.Count - 1] += info[0][0];
                        info[0] = info[0].Substring(1);
                    }
                    else
                    {
                        // A finished line opens a new empty entry only if more lines follow, so
                        // the last line stays on screen. Keeping at most 13 entries drops the
                        // oldest one, which scrolls the text up.
                        info.RemoveAt(0);
                        if (info.Count > 0)
                            onScreen.Add("");
                        if (onScreen.Count > 13)
                            onScreen.RemoveAt(0);
                    }
                }
            }
            else
            {
                if (InputWrapper.IsSelectButtonTapped())
                {
                    Engine.Room = new HeadQuatersRoom();
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            // No transform matrix is used here. The 2x scale is passed to each DrawString call
            // instead.
            spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        DepthStencilState.None,
                        RasterizerState.CullCounterClockwise);

            Vector2 pos = Vector2.One * 32;
            foreach (string line in onScreen)
            {
               // The measured size is scaled by the same 2f as the drawing, so an entry with
               // several lines pushes the next one down by its full height plus 4 pixels.
               Vector2 length = TextureBin.MainFont.MeasureString(line)*2f;
               spriteBatch.DrawString(TextureBin.MainFont, line, pos, Color.White, 0, Vector2.Zero, 2f, SpriteEffects.None, 0);
               pos.Y += 4 + length.Y;
            }

            spriteBatch.End();
        }
    }
}
