/*
 * Plays battles frame by frame through the GameHarness helpers, feeding keys and updates and then
 * asserting on positions, heights, health, turn order and campaign results. Maps are written as
 * rows of characters in which P places a soldier, E an alien and a digit raises a tile, as the
 * height and wall checks below rely on. Every test first calls Start or NewCampaign, since the
 * code under test reads shared static state such as Engine.Room, GameStats.Instance and Input.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using YCOM.BattleRoomElements;
using YCOM.BattleRoomElements.BattleEvents;
using YCOM.Entities;
using YCOM.HQ;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using YCOM.Support;
using static YCOM.Tests.GameHarness;

namespace YCOM.Tests
{
    public class BattleTests
    {
        [Fact]
        public void SoldierWalksOnlyInsideItsWalkingSet()
        {
            Start();
            Soldier soldier = NewSoldier();
            // From column 1 with walk distance 2 the farthest reachable column is 3, which the
            // last assertion expects even though D is held far longer than needed.
            soldier.WalkDistance = 2;
            BattleRoom room = Battle(new List<Soldier> { soldier },
                "..........",
                ".P........",
                "..........",
                ".........E");
            Player player = SoldierAt(room, 0);
            StartTurnOf(room, player);

            Hold(room, 10, Keys.D);
            Assert.Equal(2, player.GridPosition.X);
            Hold(room, 80, Keys.D);
            Run(room, 30);
            Assert.Equal(new Vector2Int(3, 1), player.GridPosition);
        }

        [Fact]
        public void SoldierClimbsOneStepJumpsAndSwitches()
        {
            Start();
            // Row 0 has height-1 tiles right of the first soldier and row 2 a height-2 tile right
            // of the second; a jump clears one step but not two, so only the first can climb.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(), NewSoldier() },
                "P111.",
                ".....",
                "P2...",
                "....E");
            Player first = SoldierAt(room, 0), second = SoldierAt(room, 1);
            StartTurnOf(room, first);

            Hold(room, 25, Keys.D);
            Run(room, 20);
            Assert.True(first.GridPosition.X >= 1);
            Assert.Equal(1, first.Height);

            Tap(room, Keys.Space);
            Run(room, 1);
            // One update after Space the soldier is airborne, and 40 more are taken as enough for
            // the jump to land.
            Assert.False(first.Grounded);
            Run(room, 40);
            Assert.True(first.Grounded);

            // Q passes control to the second soldier, who then walks into the two-step tile and
            // stays at (0, 2) on ground level.
            Tap(room, Keys.Q);
            Assert.Same(second, room.battleControl.ActiveEntity);
            Hold(room, 25, Keys.D);
            Run(room, 20);
            Assert.Equal(new Vector2Int(0, 2), second.GridPosition);
            Assert.Equal(0, second.Height);
        }

        [Fact]
        public void TurnClockEndsTheTurnWhenPatienceRunsOut()
        {
            Start();
            Soldier hasty = NewSoldier();
            // Patience 1 gives a turn clock of MILLISECONDS_PER_PATIENCE, a 25th of TURN_TIME, so
            // with no input the turn should pass to the second soldier within the 400 updates
            // allowed.
            hasty.Patience = 1;
            BattleRoom room = Battle(new List<Soldier> { hasty, NewSoldier() },
                "P.P...",
                "......",
                ".....E");
            StartTurnOf(room, SoldierAt(room, 0));
            RunUntil(room, () => room.battleControl.ActiveEntity == SoldierAt(room, 1), 400);
        }

        [Fact]
        public void ShootingHitsAnAlienInSightAndEndsTheTurn()
        {
            Start();
            // Aim 200 is far above the default 65, so the test counts on the shot hitting.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(aim: 200) },
                "..........",
                ".P.....E..",
                "..........",
                "..........");
            Player player = SoldierAt(room, 0);
            LivingEntity alien = AlienAt(room, 0);
            StartTurnOf(room, player);

            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            // Paused after the third Z is taken as the sign that the shot is playing out.
            Assert.True(room.battleControl.Paused);
            RunUntil(room, () => room.battleControl.ActiveEntity != player);
            // The alien must have lost at least the shooter's Attack.
            Assert.True(alien.Stats.Health <= alien.Stats.MaxHealth - player.Stats.Attack);
        }

        [Fact]
        public void ShootingWithNoAlienInSightDoesNothing()
        {
            Start();
            // Column 4 is a wall three steps high between the soldier at (1, 1) and the alien at
            // (7, 1), so the same three taps find no target.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(aim: 200) },
                "....3.....",
                ".P..3..E..",
                "....3.....");
            Player player = SoldierAt(room, 0);
            StartTurnOf(room, player);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Assert.False(room.battleControl.Paused);
            Assert.Equal(AlienAt(room, 0).Stats.MaxHealth, AlienAt(room, 0).Stats.Health);
        }

        [Fact]
        public void DashWalksThreeTilesFurtherThenOnlyEndsTheTurn()
        {
            Start();
            Soldier soldier = NewSoldier();
            // Walk distance 2 from column 1 would stop at column 3; the dash chosen by Right, Z, Z
            // adds three more, giving column 6.
            soldier.WalkDistance = 2;
            BattleRoom room = Battle(new List<Soldier> { soldier },
                "............",
                ".P..........",
                "............",
                "...........E");
            Player player = SoldierAt(room, 0);
            StartTurnOf(room, player);

            Tap(room, Keys.Right);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Hold(room, 120, Keys.D);
            Run(room, 30);
            Assert.Equal(new Vector2Int(6, 1), player.GridPosition);

            // Two more Z taps end the turn with no further action, so control goes to the alien.
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            RunUntil(room, () => room.battleControl.ActiveEntity == AlienAt(room, 0));
        }

        [Fact]
        public void OverwatchTakesAReactionShotAtAnAlienWalkingIntoSight()
        {
            Start();
            // The wall in column 4 covers rows 0 to 2 only, so the alien at (6, 1) is hidden,
            // while from (6, 4) on an open row it has a clear line to the soldier.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(aim: 200) },
                "....3..",
                "P...3.E",
                "....3..",
                ".......",
                ".......");
            Player player = SoldierAt(room, 0);
            LivingEntity alien = AlienAt(room, 0);
            StartTurnOf(room, player);

            Tap(room, Keys.Right);
            Tap(room, Keys.Right);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            // Right, Right, Z, Z is the input that puts the soldier on overwatch.
            Assert.True(player.Overwatch);

            // The alien is moved by assigning GridPosition directly rather than by its own turn;
            // one update then lets the overwatch react, and the shot is over once Overwatch
            // clears.
            alien.GridPosition = new Vector2Int(6, 4);
            Run(room, 1);
            RunUntil(room, () => !player.Overwatch);
            Assert.True(alien.Stats.Health < alien.Stats.MaxHealth);
        }

        /// <summary>
        /// How much of the notice shows: the summed alpha of what it draws on a clear screen.
        /// </summary>
        private static long Shown(GraphicsDevice device, BattleNotice notice)
        {
            using RenderTarget2D target = new RenderTarget2D(device, Engine.SCREEN_WIDTH, Engine.SCREEN_HEIGHT);
            using SpriteBatch spr = new SpriteBatch(device);
            device.SetRenderTarget(target);
            // Clearing to transparent leaves alpha 0 everywhere, so all of the sum comes from the
            // notice.
            device.Clear(Color.Transparent);
            spr.Begin();
            notice.Draw(spr);
            spr.End();
            device.SetRenderTarget(null);
            Color[] pixels = new Color[Engine.SCREEN_WIDTH * Engine.SCREEN_HEIGHT];
            target.GetData(pixels);
            // Each pixel adds 0 to 255, so the total grows with both the area drawn and its
            // opacity.
            return pixels.Sum(p => (long)p.A);
        }

        [Fact]
        public void NoticeShowsAtOnceThenFadesOut()
        {
            GraphicsDevice device = Start().GraphicsDevice;
            BattleRoom room = Battle(new List<Soldier> { NewSoldier() },
                ".....",
                ".P...",
                "....E");
            Player player = SoldierAt(room, 0);
            StartTurnOf(room, player);
            // As the room's drawing does each frame, so the notice sits over the soldier.
            room.Camera.ComputeTranslation();
            BattleNotice notice = new BattleNotice("OVERWATCH", player, 45);
            long fresh = Shown(device, notice);
            Assert.True(fresh > 0);
            for (int i = 0; i < 80; i++)
                notice.Update();
            // After 80 updates the notice must still show, but less than at first, so it fades
            // rather than vanishing at once.
            Assert.InRange(Shown(device, notice), 1, fresh - 1);
        }

        [Fact]
        public void GrenadeDamagesTheBlastAreaAshesAndFlattensIt()
        {
            Start();
            // The soldier is at (2, 1) and the aliens at (6, 2) and (6, 3), next to a height-2
            // tile at (7, 2) that the blast is expected to level.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier() },
                "..........",
                "..P.......",
                "......E2..",
                "......E...",
                "..........");
            Player player = SoldierAt(room, 0);
            StartTurnOf(room, player);
            int soldierHealth = player.Stats.Health;

            Tap(room, Keys.Right);
            Tap(room, Keys.Right);
            Tap(room, Keys.Right);
            // Right three times and Z pick the grenade; the held D and S keys then steer the
            // target, and the last two Z taps throw it.
            Tap(room, Keys.Z);
            Hold(room, 36, Keys.D);
            Hold(room, 11, Keys.S);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            RunUntil(room, () => room.GetTileAtGrid(new Vector2Int(7, 2)).Height == 0, 400);

            // Each alien loses exactly GrenadePower, while the thrower, outside the blast, keeps
            // all its health; an alien's tile turns to ash and the soldier's tile stays ground.
            Assert.All(room.EnemyTeam.TeamMembers, alien => Assert.Equal(alien.Stats.MaxHealth - GameStats.Instance.GrenadePower, alien.Stats.Health));
            Assert.Equal(soldierHealth, player.Stats.Health);
            Assert.StartsWith("ash", room.GetTileAtGrid(new Vector2Int(6, 2)).MyTexture.Name);
            Assert.StartsWith("ground", room.GetTileAtGrid(new Vector2Int(2, 1)).MyTexture.Name);
        }

        [Fact]
        public void AlienTakesItsTurnAndShootsBack()
        {
            Start();
            // Health 30 lets the soldier live through the alien's shot so the test can see the
            // damage.
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(health: 30) },
                "........",
                ".P....E.",
                "........");
            Player player = SoldierAt(room, 0);
            LivingEntity alien = AlienAt(room, 0);
            alien.Stats.Aim = 200;
            StartTurnOf(room, player);

            Tap(room, Keys.Right);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            Tap(room, Keys.Z);
            RunUntil(room, () => room.battleControl.ActiveEntity == alien);
            // The alien's turn, including its shot, is given up to 2000 updates before control
            // returns to the player.
            RunUntil(room, () => room.battleControl.ActiveEntity == player, 2000);
            Assert.True(player.Stats.Health < player.Stats.MaxHealth);
        }

        [Fact]
        public void MissionDifficultySizesTheMapAndPicksTheAliens()
        {
            Start();
            var expected = new Dictionary<Mission.Difficulty, int[]>
            {
                // map size, grunts, angry, hulks
                { Mission.Difficulty.Beginner, new[] { 24, 3, 0, 0 } },
                { Mission.Difficulty.Easy, new[] { 26, 4, 0, 0 } },
                { Mission.Difficulty.Medium, new[] { 35, 4, 1, 0 } },
                { Mission.Difficulty.Challenging, new[] { 38, 4, 2, 1 } },
                { Mission.Difficulty.Extreme, new[] { 45, 4, 3, 1 } },
                { Mission.Difficulty.Boss, new[] { 45, 5, 3, 2 } },
            };
            foreach (var level in expected)
            {
                // Mission(string) skips the random difficulty and country, so both are set by
                // hand; loadMap null makes BattleRoom generate terrain, and the room is built
                // directly because Launch reads country.Name.
                Mission mission = new Mission("") { difficulty = level.Key, bossBattle = level.Key == Mission.Difficulty.Boss, loadMap = null };
                BattleRoom room = new BattleRoom(0, 0, mission, new List<Soldier> { NewSoldier() });
                List<LivingEntity> aliens = room.EnemyTeam.TeamMembers;
                Assert.Equal(level.Value[0], room.Width);
                // Comparing exact types leaves any subclass of Enemy out of the grunt count.
                Assert.Equal(level.Value[1], aliens.Count(a => a.GetType() == typeof(Enemy)));
                Assert.Equal(level.Value[2], aliens.Count(a => a is AngryEnemy));
                Assert.Equal(level.Value[3], aliens.Count(a => a is HulkEnemy));
            }
        }

        [Fact]
        public void AliensCarryTheirKindsStats()
        {
            Start();
            Mission boss = new Mission("") { difficulty = Mission.Difficulty.Boss, bossBattle = true, loadMap = null };
            BattleRoom room = new BattleRoom(0, 0, boss, new List<Soldier> { NewSoldier() });
            Constants settings = Constants.Settings;
            List<LivingEntity> aliens = room.EnemyTeam.TeamMembers;

            // The first alien of a boss mission is the boss, and the next four carry super-grunt
            // stats.
            Assert.Equal(settings.BossHealth, aliens[0].Stats.Health);
            Assert.Equal(settings.BossAim, aliens[0].Stats.Aim);
            Assert.Equal(1.7f, aliens[0].Stats.MoveSpeed);
            Assert.All(aliens.Skip(1).Take(4), a => Assert.Equal(settings.SuperGruntHealth, a.Stats.Health));
            Assert.All(aliens.Skip(1).Take(4), a => Assert.Equal(2f, a.Stats.MoveSpeed));
            LivingEntity angry = aliens.First(a => a is AngryEnemy), hulk = aliens.First(a => a is HulkEnemy);
            Assert.Equal(settings.AngryAttack, angry.Stats.Attack);
            // The default WalkDistance is 6, so the angry alien is expected to walk 6 * 5 / 2 =
            // 15, with integer division.
            Assert.Equal(new EntityStats().WalkDistance * 5 / 2, angry.Stats.WalkDistance);
            Assert.Equal(settings.HulkHealth, hulk.Stats.MaxHealth);
            Assert.Equal(settings.HulkAttack, hulk.Stats.Attack);
            Assert.Equal(settings.HulkWalkDistance, hulk.Stats.WalkDistance);
            Assert.False(string.IsNullOrEmpty(hulk.Stats.FirstName));
        }

        [Fact]
        public void FogHidesWhatNoSoldierHasSeen()
        {
            Start();
            BattleRoom room = Battle(new List<Soldier> { NewSoldier() },
                "P.......................................E");
            // True means seen: tiles near the soldier at column 0 start revealed, while column 40
            // stays hidden until lighting column 33 clears the area around it.
            Assert.True(room.CheckFogMap(new Vector2Int(10, 0)));
            Assert.False(room.CheckFogMap(new Vector2Int(40, 0)));
            room.IlluminateFogMap(new Vector2Int(33, 0));
            Assert.True(room.CheckFogMap(new Vector2Int(40, 0)));
        }

        /// <summary>
        /// Launches a mission from headquarters, as the launch prompt does.
        /// </summary>
        private static BattleRoom Launch(Mission mission)
        {
            mission.Launch();
            // Launch goes through a TransferRoom first, and the battle room takes over within 200
            // updates.
            Assert.IsType<TransferRoom>(Engine.Room);
            RunGameUntil(() => Engine.Room is BattleRoom, 200);
            return (BattleRoom)Engine.Room;
        }

        [Fact]
        public void WonMissionPaysItsRewardsAndPromotesTheKillers()
        {
            GameStats stats = NewCampaign();
            Soldier killer = stats.Soldiers[0], fallen = stats.Soldiers[1];
            fallen.EquippedItems.Add(Equippable.BuildEyePatch());
            // In a new campaign no beginner mission has been played, so this is a Beginner mission
            // worth 50 money and 5 alloys by Mission's reward formula with difficulty 0.
            Mission mission = new Mission();
            mission.soldiers.AddRange(new[] { killer, fallen, stats.Soldiers[2] });
            BattleRoom room = Launch(mission);
            // Panic is pushed to at least 20 so that the win's reset to 0 shows.
            while (mission.country.Panic < 20)
                mission.country.UpdatePanic(new HeadQuatersRoom());

            LivingEntity killerEntity = room.YourTeam.TeamMembers[0];
            room.YourTeam.TeamMembers[1].Damage(100, room.EnemyTeam.TeamMembers[0]);
            // ToList copies the team so the loop does not depend on whether Damage changes
            // TeamMembers.
            foreach (LivingEntity alien in room.EnemyTeam.TeamMembers.ToList())
                alien.Damage(100, killerEntity);
            Assert.Equal(3, room.EnemyTeam.DeadMemebers.Count);
            RunGameUntil(() => Engine.Room is ResultsRoom, 1000);

            // The campaign's starting money of 200 plus the reward of 50 gives 250.
            Assert.Equal(200 + mission.moneyReward, stats.Money);
            Assert.Equal(mission.alloyReward, stats.AlienAlloys);
            Assert.Equal(0, mission.country.Panic);
            Assert.True(stats.HadBeginnerMission);
            Assert.DoesNotContain(fallen, stats.Soldiers);
            Assert.Equal(2, killer.Level);
            Assert.Equal(3, killer.Points);
            // With the fallen soldier removed, index 1 now holds the third soldier, who killed
            // nothing and stays at level 1.
            Assert.Equal(1, stats.Soldiers[1].Level);

            // Z is tapped through the results screens until headquarters shows, for at most 400
            // taps.
            for (int i = 0; i < 400 && !(Engine.Room is HeadQuatersRoom); i++)
                Tap(Engine.Room, Keys.Z);
            Assert.IsType<HeadQuatersRoom>(Engine.Room);
        }

        [Fact]
        public void LostMissionPaysNothing()
        {
            GameStats stats = NewCampaign();
            Mission mission = new Mission();
            mission.soldiers.Add(stats.Soldiers[0]);
            BattleRoom room = Launch(mission);
            room.YourTeam.TeamMembers[0].Damage(100, room.EnemyTeam.TeamMembers[0]);
            RunGameUntil(() => Engine.Room is ResultsRoom, 1000);
            // Money stays at the starting 200, the beginner mission still counts as unplayed, and
            // the roster keeps all three soldiers.
            Assert.Equal(200, stats.Money);
            Assert.False(stats.HadBeginnerMission);
            Assert.Equal(3, stats.Soldiers.Count);
        }

        [Fact]
        public void CheatKeysWinTheMission()
        {
            void Cheat(BattleRoom room)
            {
                Hold(room, 1, Keys.P, Keys.O);
                Support.Input.Update(new KeyboardState(Keys.P, Keys.O, Keys.I), new Microsoft.Xna.Framework.Input.GamePadState(), new MouseState());
                room.Update();
                Release();
                RunGameUntil(() => Engine.Room is ResultsRoom, 1000);
            }

            GameStats stats = NewCampaign();
            Mission mission = new Mission();
            mission.soldiers.AddRange(stats.Soldiers.Take(2));
            Cheat(Launch(mission));
            Assert.True(stats.HadBeginnerMission);
            Assert.All(stats.Soldiers.Take(2), s => Assert.Equal(2, s.Level));

            // The editor's battle fields soldiers with no roster record.
            EditBattleRoom editor = new EditBattleRoom(0, 0, new Mission());
            Engine.Room = editor;
            Cheat(editor);
            // Winning in the editor leaves the roster soldiers at level 2.
            Assert.All(stats.Soldiers.Take(2), s => Assert.Equal(2, s.Level));
        }
    }
}
