/*
 * Checks combat and campaign rules on small battles built from text rows, where P is a soldier, E
 * an alien, a dot open floor and a digit a raised tile, as the height, cover and walking tests
 * read it. Scene builds a battle with one soldier of a given aim and runs one frame. Shot wraps
 * ShootStats around the sight line from the first soldier to the first alien. Lines keeps only
 * each modifier's text, so tests match exact labels such as + 10% Clear Shot. Later tests cover
 * EntityCover, EntityWalkingSet, country panic, BufferedList and mission generation, the last two
 * parts using the static campaign state from NewCampaign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using YCOM.BattleRoomElements;
using YCOM.Entities;
using YCOM.HQ;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using YCOM.Support;
using static YCOM.Tests.GameHarness;

namespace YCOM.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// A battle with one soldier of the given aim, settled on its tiles.
        /// </summary>
        private static BattleRoom Scene(int aim, params string[] rows)
        {
            Start();
            BattleRoom room = Battle(new List<Soldier> { NewSoldier(aim: aim) }, rows);
            // One frame runs before any sight or cover is measured.
            Run(room, 1);
            return room;
        }

        private static ShootStats Shot(BattleRoom room)
        {
            return new ShootStats(new LineOfSight(SoldierAt(room, 0), AlienAt(room, 0)));
        }

        private static List<string> Lines(ShootStats stats)
        {
            // Item1 of each result tuple is its display text; the other items are dropped.
            return stats.GetResults().Select(t => t.Item1).ToList();
        }

        [Fact]
        public void ClearShotAddsToBaseAimAndCrit()
        {
            BattleRoom room = Scene(50,
                "........",
                ".P....E.",
                "........");
            ShootStats stats = Shot(room);
            // Base aim 50 plus the 10 clear-shot bonus gives 60, and the total is always the last
            // line.
            Assert.Equal(60, stats.AimPercentage);
            Assert.Contains("+ 10% Clear Shot", Lines(stats));
            Assert.Equal("Total Aim: 60%", Lines(stats).Last());
            // Crit must equal the soldier's own CriticalHitLuck plus a fixed net 22 (6 + 25 - 9)
            // for this open shot.
            Assert.Equal(SoldierAt(room, 0).Stats.CriticalHitLuck + 6 + 25 - 9, stats.CritPercentage);
        }

        /// <summary>
        /// The shot after raising the tile at x under the soldier or the alien.
        /// </summary>
        private static List<string> ShotFromHeights(int soldierHeight, int alienHeight)
        {
            BattleRoom room = Scene(50, ".P....E.");
            // Only the two occupied tiles change, at x 1 and x 6, and one more frame runs before
            // the shot is measured.
            room.GetTileAtGrid(new Vector2Int(1, 0)).Height = soldierHeight;
            room.GetTileAtGrid(new Vector2Int(6, 0)).Height = alienHeight;
            Run(room, 1);
            return Lines(Shot(room));
        }

        [Fact]
        public void HeightDifferenceChangesAim()
        {
            // The bonus follows the difference, not the absolute height: 1 gives +5, 2 gives +20,
            // 4 over 1 (3) still gives +20. One step below costs 5, and equal heights add no
            // height line.
            Assert.Contains("+ 5% Height Advantage", ShotFromHeights(1, 0));
            Assert.Contains("+ 20% Height Advantage", ShotFromHeights(2, 0));
            Assert.Contains("+ 20% Height Advantage", ShotFromHeights(4, 1));
            Assert.Contains("- 5% Height Disadvantage", ShotFromHeights(0, 1));
            Assert.DoesNotContain(ShotFromHeights(1, 1), line => line.Contains("Height"));
        }

        [Fact]
        public void CoverLowersAimAndCritAndFullCoverMakesTheAlienPeek()
        {
            ShootStats half = Shot(Scene(50,
                "........",
                ".P...1E.",
                "........"));
            // A 1 beside the alien is half cover: it costs 20 and removes the clear-shot bonus, so
            // 50 - 20 = 30.
            Assert.Contains("- 20% Enemy Half Cover", Lines(half));
            Assert.DoesNotContain("+ 10% Clear Shot", Lines(half));
            Assert.Equal(30, half.AimPercentage);

            BattleRoom room = Scene(90,
                "........",
                ".P...2E.",
                "........");
            // Behind a 2 the alien is in full cover, yet still counts as seen because it is the
            // one peeking (YouPeeking).
            LineOfSight line = new LineOfSight(SoldierAt(room, 0), AlienAt(room, 0));
            Assert.True(line.CanSeeOther);
            Assert.True(line.YouPeeking);
            ShootStats full = new ShootStats(line);
            Assert.Contains("- 40% Enemy High Cover", Lines(full));
            Assert.Contains("- 12% Requires Enemy To Peek", Lines(full));
            // Full cover brings crit to 0, even at aim 90.
            Assert.Equal(0, full.CritPercentage);
        }

        [Fact]
        public void PeekingFromCoverLetsTheSoldierSeeButCostsAim()
        {
            BattleRoom room = Scene(50,
                "........",
                ".P2...E.",
                "........");
            // Here the 2 stands in front of the soldier, so the soldier is the one who peeks.
            LineOfSight line = new LineOfSight(SoldierAt(room, 0), AlienAt(room, 0));
            Assert.True(line.CanSeeOther);
            Assert.True(line.MePeeking);
            Assert.False(line.YouPeeking);
            Assert.Contains("- 3% Requires Player To Peek", Lines(new ShootStats(line)));

            // With 2s also above and below the soldier, no side tile is left to peek from, and
            // sight is lost.
            BattleRoom walled = Scene(50,
                ".2......",
                ".P2...E.",
                ".2......");
            Assert.False(new LineOfSight(SoldierAt(walled, 0), AlienAt(walled, 0)).CanSeeOther);
        }

        /// <summary>
        /// The soldier's sight of an alien raised onto a tile seven high.
        /// </summary>
        private static LineOfSight SightOfRaisedAlien(params string[] rows)
        {
            BattleRoom room = Scene(50, rows);
            // The alien's tile is raised to 7 after the scene is built, and one frame runs before
            // sight is measured.
            room.GetTileAtGrid(AlienAt(room, 0).GridPosition).Height = 7;
            Run(room, 1);
            return new LineOfSight(SoldierAt(room, 0), AlienAt(room, 0));
        }

        [Fact]
        public void SoldierSeesUpOverALowerStepAlongEitherAxis()
        {
            // A 3 between them does not block sight of an alien at height 7 along a row; the
            // second case checks the same along a column.
            Assert.True(SightOfRaisedAlien(
                "......",
                ".P3.E.",
                "......").CanSeeOther);
            Assert.True(SightOfRaisedAlien(
                "...",
                ".P.",
                ".3.",
                "...",
                ".E.",
                "...").CanSeeOther);
        }

        [Fact]
        public void DistanceAndMistChangeAim()
        {
            // Adjacent gives +40, two tiles gives +10, and a longer gap costs 5.
            Assert.Contains("+ 40% Ultra Close Quaters", Lines(Shot(Scene(50, ".PE."))));
            Assert.Contains("+ 10% Close Quaters", Lines(Shot(Scene(50, ".P.E."))));
            Assert.Contains("- 5% Distance", Lines(Shot(Scene(50, ".P........E."))));

            ShootStats far = Shot(Scene(100, ".P................E......................."));
            Assert.Contains("- 36% Far Distance", Lines(far));
            Assert.Contains("- 50% Beyond The Mist", Lines(far));
            // Aim 100 plus the 10 clear-shot bonus, minus 36 for far distance and 50 for the mist,
            // ends at 24.
            Assert.Equal(100 + 10 - 36 - 50, far.AimPercentage);

            BattleRoom tooFar = Scene(50, ".P....................E.");
            // Beyond a certain range the alien cannot be seen at all.
            Assert.False(new LineOfSight(SoldierAt(tooFar, 0), AlienAt(tooFar, 0)).CanSeeOther);
        }

        [Fact]
        public void CoverComesFromHigherNeighbours()
        {
            BattleRoom room = Scene(50,
                "..2...",
                ".1P1..",
                "......",
                "....E.");
            EntityCover cover = SoldierAt(room, 0).coverSet;
            // Cover is measured at the soldier's tile (2,1); neighbours higher than it give cover
            // toward them, 0.5 for a 1 and 1 for a 2.
            cover.UpdateCover(new Vector2Int(2, 1));
            Dictionary<Vector2Int, float> all = cover.GetAllCoverDirections().ToDictionary(t => t.Item1, t => t.Item2);
            // Keys are directions from the soldier: a 1 on each side gives 0.5, the 2 in the row
            // above (negative Y) gives 1, and open floor below gives 0.
            Assert.Equal(0.5f, all[Vector2Int.UnitX]);
            Assert.Equal(0.5f, all[Vector2Int.UnitX * -1]);
            Assert.Equal(1f, all[Vector2Int.UnitY * -1]);
            Assert.Equal(0f, all[Vector2Int.UnitY]);

            // From (5,1), straight along +X, only the east half cover faces the shooter.
            Assert.Equal(new[] { Vector2Int.UnitX }, cover.GetCoverDirectionsFromOtherPos(new Vector2Int(5, 1)));
            // From (5,-4), above and to the right, the full cover above counts; from (2,3),
            // straight below, nothing covers.
            Assert.Equal(1f, cover.GetMaximumCoverFromOtherPos(new Vector2Int(5, -4)));
            Assert.Equal(0f, cover.GetMaximumCoverFromOtherPos(new Vector2Int(2, 3)));
            // Against a shooter at (5,1) the soldier peeks from one tile down, (2,2).
            Assert.Equal(new[] { new Vector2Int(2, 2) }, cover.GetCoverPeekPositionsFromOtherPos(new Vector2Int(5, 1)));

            // At (3,1), itself a 1, the west neighbour (2,1) is floor and so lower, so a shooter
            // at (0,1) finds no cover.
            cover.UpdateCover(new Vector2Int(3, 1));
            Assert.Equal(0f, cover.GetMaximumCoverFromOtherPos(new Vector2Int(0, 1)));
        }

        [Fact]
        public void WalkingSetClimbsOneStepAndStopsAtItsSteps()
        {
            BattleRoom room = Scene(50,
                "P12.....",
                ".3......",
                "......E.");
            Player soldier = SoldierAt(room, 0);
            // With a range of 3, (4,0), four steps away, falls outside the set.
            EntityWalkingSet set = new EntityWalkingSet(room, soldier, 3);
            Assert.True(set.CanWalkToPosition(new Vector2Int(2, 0)));
            // The path climbs the 1 and then the 2, one height step at a time, and the list starts
            // with the soldier's own tile.
            Assert.Equal(new[] { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, 0) }, set.GetPathToPosition(new Vector2Int(2, 0)));
            // The 3 at (1,1) is left out, since each way onto it climbs at least two.
            Assert.False(set.IsPositionInSet(new Vector2Int(1, 1)));
            Assert.True(set.CanWalkToPosition(new Vector2Int(0, 2)));
            Assert.False(set.IsPositionInSet(new Vector2Int(4, 0)));
            Assert.Null(set.GetPathToPosition(new Vector2Int(4, 0)));
            // The start tile belongs to the set but is not a walk target.
            Assert.True(set.IsPositionInSet(new Vector2Int(0, 0)));
            Assert.False(set.CanWalkToPosition(new Vector2Int(0, 0)));

            BattleRoom cliff = Scene(50,
                "P2......",
                "2.......",
                "......E.");
            // Both neighbours of the corner tile are 2s, so the soldier cannot move and the set
            // holds only its own tile.
            EntityWalkingSet stuck = new EntityWalkingSet(cliff, SoldierAt(cliff, 0), 5);
            Assert.Single(stuck.GetEntireSet());
        }

        [Fact]
        public void CountryPanicWarnsAtThresholdsAndCollapses()
        {
            NewCampaign();
            HeadQuatersRoom hq = new HeadQuatersRoom();
            Country country = new Country("Testland", true) { PanicGrow = 10 };
            GameStats.Instance.Countries.Add(country);
            List<bool> warned = new List<bool>();
            // Each pass updates panic and then applies the buffered list, since the collapsed
            // country's removal from Countries takes effect only on ApplyBuffers.
            while (GameStats.Instance.Countries.Contains(country))
            {
                warned.Add(country.UpdatePanic(hq));
                GameStats.Instance.Countries.ApplyBuffers();
            }
            // Warnings come on updates 4, 7, 8 and 10 (counting from 0), and the country is gone
            // after the eleventh update.
            Assert.Equal(new[] { 4, 7, 8, 10 }, warned.Select((w, i) => w ? i : -1).Where(i => i >= 0));

            Country outsider = new Country("Elsewhere", false) { PanicGrow = 10 };
            // A country built with false gains nothing on its first update and 10 on its second.
            outsider.UpdatePanic(hq);
            Assert.Equal(0, outsider.Panic);
            outsider.UpdatePanic(hq);
            Assert.Equal(10, outsider.Panic);
            // Reducing by more than the current panic leaves 0, not a negative value.
            outsider.ReducePanic(100);
            Assert.Equal(0, outsider.Panic);
        }

        [Fact]
        public void BufferedListHoldsChangesUntilApplied()
        {
            BufferedList<int> list = new BufferedList<int> { 1, 2, 3 };
            foreach (int i in list)
            {
                // Changes made during enumeration are only buffered, so the visible contents stay
                // 1, 2, 3 until applied.
                list.BufferRemove(i);
                list.BufferAdd(i * 10);
            }
            Assert.Equal(new[] { 1, 2, 3 }, list);
            // TotalCount includes pending changes: three removes and three adds net to 3, and
            // buffering a remove of the pending 10 brings it to 2.
            Assert.Equal(3, list.TotalCount());
            list.BufferRemove(10);
            Assert.Equal(2, list.TotalCount());
            list.ApplyBuffers();
            Assert.Equal(new[] { 20, 30 }, list);
            // Pending removes already lower TotalCount before any apply.
            list.BufferRemove(20);
            list.BufferRemove(30);
            Assert.Equal(0, list.TotalCount());
        }

        [Fact]
        public void MissionsGetHarderWithSoldierLevelsUpToTheBoss()
        {
            GameStats stats = NewCampaign();
            // A fresh campaign offers a beginner mission first.
            Assert.Equal(Mission.Difficulty.Beginner, new Mission().difficulty);

            stats.HadBeginnerMission = true;
            // Once HadBeginnerMission is set, missions start at Easy.
            Assert.Equal(Mission.Difficulty.Easy, new Mission().difficulty);

            // With a soldier at level 5, boss missions become possible; 200 random missions are
            // drawn so at least one is expected to be a boss.
            stats.Soldiers[0].Level = 5;
            List<Mission> missions = Enumerable.Range(0, 200).Select(i => new Mission()).ToList();
            Assert.Contains(missions, m => m.difficulty == Mission.Difficulty.Boss);
            // bossBattle is set exactly when the difficulty is Boss.
            Assert.All(missions, m => Assert.Equal(m.difficulty == Mission.Difficulty.Boss, m.bossBattle));
            Assert.All(missions, m => Assert.Contains(m.country, stats.Countries));
            Mission easy = missions.First(m => m.difficulty == Mission.Difficulty.Easy);
            Mission boss = missions.First(m => m.bossBattle);
            Assert.True(boss.moneyReward > easy.moneyReward && boss.alloyReward > easy.alloyReward);

            stats.Soldiers.Clear();
            // With no soldiers in the campaign, a new mission's soldier list is empty.
            Assert.Empty(new Mission().soldiers);
        }
    }
}
