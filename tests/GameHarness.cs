using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using YCOM.BattleRoomElements;
using YCOM.Entities;
using YCOM.HQ;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using YCOM.Support;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YCOM.Tests
{
    /// <summary>
    /// The one real Engine of the run, with its content loaded; key presses are fed to Input and
    /// rooms are updated the way Engine.Update does it.
    /// </summary>
    public static class GameHarness
    {
        private static Engine engine;

        /// <summary>
        /// The room the game opened on.
        /// </summary>
        public static IRoom FirstRoom { get; private set; }

        public static Engine Start()
        {
            if (engine == null)
            {
                Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                engine = new Engine();
                engine.RunOneFrame();
                FirstRoom = Engine.Room;
            }
            // One frame at 60 frames a second, as the game runs.
            Engine.GlobalGameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000 / 60.0));
            Tutorial.SetUpTutorials();
            Tutorial.TutorialsActivated = false;
            Constants.Settings = Constants.NormalSettings;
            Release();
            return engine;
        }

        /// <summary>
        /// A new campaign, as Engine.LoadContent starts it.
        /// </summary>
        public static GameStats NewCampaign()
        {
            Start();
            GameStats stats = GameStats.Instance;
            stats.Countries.ApplyBuffers();
            stats.Events.ApplyBuffers();
            stats.Countries.Clear();
            stats.Events.Clear();
            stats.Soldiers.Clear();
            stats.EquippableItems.Clear();
            stats.ResearchProjects.Clear();
            stats.BuildProjects.Clear();
            stats.HadBeginnerMission = false;
            stats.MaxSoldiersPerMission = 5;
            stats.GrenadePower = 3;
            stats.InitalizeNewGame();
            return stats;
        }

        public static void Release()
        {
            Input.Update(new KeyboardState(), new GamePadState(), new MouseState());
            Input.Update(new KeyboardState(), new GamePadState(), new MouseState());
        }

        /// <summary>
        /// Presses the keys for one update of the room, then lets them go.
        /// </summary>
        public static void Tap(IRoom room, params Keys[] keys)
        {
            NextFrame();
            Release();
            Input.Update(new KeyboardState(keys), new GamePadState(), new MouseState());
            room.Update();
            Release();
        }

        public static void Hold(IRoom room, int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                Input.Update(new KeyboardState(keys), new GamePadState(), new MouseState());
                Run(room, 1);
            }
            Release();
        }

        public static void Run(IRoom room, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                NextFrame();
                room.Update();
            }
        }

        /// <summary>
        /// Lets the sound effects that have finished go, as the game loop does each frame, and
        /// gives them a moment to finish: the tests run frames much faster than the game.
        /// </summary>
        private static void NextFrame()
        {
            FrameworkDispatcher.Update();
            Thread.Sleep(1);
        }

        public static void RunUntil(IRoom room, Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Run(room, 1);
            Assert.True(done(), "the room did not get there in " + maxFrames + " frames");
        }

        /// <summary>
        /// Updates whichever room the game is in, as Engine.Update does, until done.
        /// </summary>
        public static void RunGameUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Run(Engine.Room, 1);
            Assert.True(done(), "the game did not get there in " + maxFrames + " frames");
        }

        /// <summary>
        /// Updates the battle until the entity's own turn runs with no event in the way.
        /// </summary>
        public static void StartTurnOf(BattleRoom room, LivingEntity entity)
        {
            RunUntil(room, () => room.battleControl.ActiveEntity == entity && !room.battleControl.Paused);
            room.Update();
            RunUntil(room, () => !room.battleControl.Paused);
        }

        /// <summary>
        /// A battle on a map drawn in rows: '.' ground, '1'-'9' a raised tile, 'P' a soldier, 'E'
        /// an alien, 'A' a human-played alien. Soldiers take the given soldiers in marker order.
        /// </summary>
        public static BattleRoom Battle(List<Soldier> soldiers, params string[] rows)
        {
            List<string> lines = new List<string> { rows[0].Length.ToString(), rows.Length.ToString() };
            List<string> markers = new List<string>();
            for (int x = 0; x < rows[0].Length; x++)
                for (int y = 0; y < rows.Length; y++)
                {
                    char c = rows[y][x];
                    lines.Add(char.IsDigit(c) ? c.ToString() : "0");
                    lines.Add("ground0");
                    lines.Add("dirt");
                    if (c == 'P' || c == 'E' || c == 'A')
                        markers.AddRange(new[] { x.ToString(), y.ToString(), c == 'A' ? "EP" : c.ToString() });
                }
            lines.Insert(2, (markers.Count / 3).ToString());
            lines.AddRange(markers);
            File.WriteAllLines("Content/Levels/test.map", lines);
            return new BattleRoom(0, 0, new Mission("test.map") { country = GameStats.Instance.Countries[0] }, soldiers);
        }

        public static Soldier NewSoldier(int aim = 65, int health = 10)
        {
            Soldier soldier = Soldier.CreateNewRecruit();
            soldier.Aim = aim;
            soldier.Health = health;
            soldier.Evasiveness = 0;
            soldier.WalkDistance = 6;
            return soldier;
        }

        public static Player SoldierAt(BattleRoom room, int index)
        {
            return (Player)room.YourTeam.TeamMembers[index];
        }

        public static LivingEntity AlienAt(BattleRoom room, int index)
        {
            return room.EnemyTeam.TeamMembers[index];
        }
    }
}
