/*
 * Drives the headquarters room through GameHarness the way a player would: every test first calls
 * NewCampaign, directly or through NewHeadquarters, then clicks entries on the topmost open panel
 * and taps Z to accept a prompt or X to back out. After each step it checks GameStats.Instance.
 * Days pass only by clicking "Scan for Activity" in PassDays, so income, recruits, research and
 * missions are all reached through that one path. The tests share the single engine and GameStats
 * instance, which is why the assembly turns off parallel test runs.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using YCOM.Entities;
using YCOM.HQ;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using static YCOM.Tests.GameHarness;

namespace YCOM.Tests
{
    public class HeadquartersTests
    {
        /// <summary>
        /// Follows ChildPanel links down from the room's base panel to the deepest open one, which
        /// is where a click lands; returns hq.panel itself when nothing is open below it.
        /// </summary>
        private static Panel Top(HeadQuatersRoom hq)
        {
            Panel p = hq.panel;
            while (p.ChildPanel != null)
                p = p.ChildPanel;
            return p;
        }

        /// <summary>
        /// Clicks the entry with this text on the top panel and lets the menu take the change.
        /// </summary>
        private static void Click(HeadQuatersRoom hq, string text)
        {
            // GetScreenWithText gives null when no entry has this text, and the assert turns that
            // into a message naming the text instead of a null reference on OnClick.
            TextScreen screen = Top(hq).GetScreenWithText(text);
            Assert.True(screen != null, "no entry \"" + text + "\"");
            screen.OnClick();
            Run(hq, 1);
        }

        /// <summary>
        /// Scans until the given number of days has passed, closing every prompt on the way.
        /// </summary>
        private static void PassDays(HeadQuatersRoom hq, int days)
        {
            // The target is counted from the current day, so PassDays(hq, 1) always means one more
            // day, whatever came before.
            int target = GameStats.Instance.Days + days;
            // The 5000-step cap stops the loop if scanning ever stops moving the day on;
            // Assert.Equal then fails rather than the test hanging.
            for (int i = 0; i < 5000 && GameStats.Instance.Days < target; i++)
            {
                // X first closes any prompt the last scan raised. The scan entry is looked up on
                // the base panel, and "?." skips the click when it is not there.
                Tap(hq, Keys.X);
                hq.panel.GetScreenWithText("Scan for Activity")?.OnClick();
                Run(hq, 1);
            }
            // Equal rather than at-least, so a scan that jumps past the target day fails the test.
            Assert.Equal(target, GameStats.Instance.Days);
            // Two more X taps close prompts raised on the final day, so the next step starts from
            // the bare menu.
            Tap(hq, Keys.X);
            Tap(hq, Keys.X);
        }

        private static HeadQuatersRoom NewHeadquarters()
        {
            NewCampaign();
            HeadQuatersRoom hq = new HeadQuatersRoom();
            // Engine.Room is set to this room so code that goes through Engine.Room, such as a
            // mission launch, sees it; one frame then runs before any click.
            Engine.Room = hq;
            Run(hq, 1);
            return hq;
        }

        [Fact]
        public void ScanningPassesDaysAndPaysIncomeEveryTwentyDays()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            // Income is summed from MoneyRate over participating countries only, before any day
            // passes.
            int income = stats.Countries.Where(c => c.Participating).Sum(c => c.MoneyRate);
            // A new campaign holds exactly one event, the income one; Single fails if there are
            // more.
            Assert.Equal("Income", stats.Events.Single().SideBarNote);

            // After 19 days the start money of 200 is untouched; the twentieth day adds the income
            // once.
            PassDays(hq, 19);
            Assert.Equal(200, stats.Money);
            PassDays(hq, 1);
            Assert.Equal(200 + income, stats.Money);
            // After paying, the income event is still there with Days reading 20 again.
            Assert.Equal(20, stats.Events.Single(e => e.SideBarNote == "Income").Days);
        }

        [Fact]
        public void ScanningBringsAMissionThatLastsOneDay()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            // Scans up to ten days for a mission to appear, then one more day must remove it,
            // which shows it lasts a single day.
            for (int day = 0; day < 10 && hq.panel.GetScreenWithText("Start Mission") == null; day++)
                PassDays(hq, 1);
            Assert.NotNull(hq.panel.GetScreenWithText("Start Mission"));
            PassDays(hq, 1);
            Assert.Null(hq.panel.GetScreenWithText("Start Mission"));
        }

        [Fact]
        public void HiringCostsThirtyAndTheRecruitArrivesInThreeDays()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            Click(hq, "Barracks");
            Click(hq, "Hire New Soldier");
            Tap(hq, Keys.Z);
            // 200 minus the hire cost of 30 gives 170. The count is still the starting 4 because
            // the recruit only joins when its arrival event fires three days later.
            Assert.Equal(170, stats.Money);
            Assert.Equal(4, stats.Soldiers.Count);
            Tap(hq, Keys.X);
            Tap(hq, Keys.X);

            PassDays(hq, 3);
            Assert.Equal(5, stats.Soldiers.Count);
        }

        [Fact]
        public void WhatCannotBePaidForIsRefused()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            stats.Money = 20;
            // RunTransaction refuses a cost above the money and leaves it as it was; a cost equal
            // to the money is taken, leaving 0.
            Assert.False(hq.RunTransaction(30));
            Assert.Equal(20, stats.Money);
            Assert.True(hq.RunTransaction(20));
            Assert.Equal(0, stats.Money);

            Click(hq, "Barracks");
            Click(hq, "Hire New Soldier");
            Tap(hq, Keys.Z);
            // With no money the hire is refused, so no arrival event joins the income event.
            Assert.Single(stats.Events);
        }

        /// <summary>
        /// Opens Barracks, then View Soldiers, then the first soldier's entry, leaving that
        /// soldier's menu on top; returns the soldier for the checks.
        /// </summary>
        private static Soldier OpenFirstSoldier(HeadQuatersRoom hq)
        {
            Soldier soldier = GameStats.Instance.Soldiers[0];
            Click(hq, "Barracks");
            Click(hq, "View Soldiers");
            Click(hq, soldier.FullNameAndLevel);
            return soldier;
        }

        [Fact]
        public void PromotionSpendsPointsOnStatsAndBonuses()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            Soldier soldier = GameStats.Instance.Soldiers[0];
            // Four points are spent as 1 on aim, 2 on attack and 1 on patience, so 1 point is left
            // after attack and 0 at the end. Each stat choice takes effect with only an X tap
            // after the click, while bonuses below are accepted with Z.
            soldier.Points = 4;
            int aim = soldier.Aim, attack = soldier.BaseAttack, patience = soldier.Patience;
            float turn = new EntityStats(soldier).PatienceInMilliseconds;
            OpenFirstSoldier(hq);

            Click(hq, "Promote Soldier");
            Click(hq, "+5 Aim (1 Point)");
            Tap(hq, Keys.X);
            Assert.Equal(aim + 5, soldier.Aim);
            Click(hq, "Promote Soldier");
            Click(hq, "+1 Attack (2 Points)");
            Tap(hq, Keys.X);
            Assert.Equal(attack + 1, soldier.BaseAttack);
            Assert.Equal(1, soldier.Points);
            Click(hq, "Promote Soldier");
            Click(hq, "+10 Patience (1 Point)");
            Tap(hq, Keys.X);
            Assert.Equal(patience + 10, soldier.Patience);
            Assert.True(new EntityStats(soldier).PatienceInMilliseconds > turn);
            Assert.Equal(0, soldier.Points);
            // With no points left the promote entry is gone, and the soldier's entry on the list
            // below turns white.
            Assert.Null(Top(hq).GetScreenWithText("Promote Soldier"));
            Assert.Equal(Color.White, Top(hq).ParentPanel.GetScreenWithText(soldier.FullNameAndLevel).MyColor);

            soldier.Points = 2;
            // The bonus at index 3 is the one this test expects to add 2 to the walk distance.
            SoldierBonus runner = soldier.UnactivatedBonus[3];
            int walk = new EntityStats(soldier).WalkDistance;
            // X goes back to the soldier list and the click reopens the soldier, so the menu shows
            // the promote entry again now that points were given back.
            Tap(hq, Keys.X);
            Click(hq, soldier.FullNameAndLevel);
            Click(hq, "Promote Soldier");
            Click(hq, runner.ButtonString);
            Tap(hq, Keys.Z);
            Tap(hq, Keys.X);
            Assert.Contains(runner, soldier.Bonuses);
            Assert.DoesNotContain(runner, soldier.UnactivatedBonus);
            Assert.Equal(walk + 2, new EntityStats(soldier).WalkDistance);
        }

        [Fact]
        public void BonusesCostTheirPointsAndRaiseTheirStat()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            Soldier soldier = GameStats.Instance.Soldiers[0];
            soldier.Points = 1;
            EntityStats before = new EntityStats(soldier);
            OpenFirstSoldier(hq);
            Click(hq, "Promote Soldier");
            // One point is too few for the first bonus: after Z there are no bonuses and the point
            // is still there.
            SoldierBonus crit = soldier.UnactivatedBonus[0];
            Click(hq, crit.ButtonString);
            Tap(hq, Keys.Z);
            Assert.Empty(soldier.Bonuses);
            Assert.Equal(1, soldier.Points);
            Tap(hq, Keys.X);
            Tap(hq, Keys.X);

            soldier.Points = 8;
            // ToList copies the list, since buying a bonus takes it out of UnactivatedBonus while
            // the loop runs; eight points buy all four exactly.
            foreach (SoldierBonus bonus in soldier.UnactivatedBonus.ToList())
            {
                Click(hq, "Promote Soldier");
                Click(hq, bonus.ButtonString);
                Tap(hq, Keys.Z);
                Tap(hq, Keys.X);
            }
            Assert.Equal(0, soldier.Points);
            Assert.Equal(4, soldier.Bonuses.Count);
            EntityStats after = new EntityStats(soldier);
            Assert.True(after.CriticalHitLuck > before.CriticalHitLuck);
            Assert.True(after.Evasiveness > before.Evasiveness);
            // The health bonus raises the maximum and also fills current health up to it.
            Assert.True(after.MaxHealth > before.MaxHealth && after.Health == after.MaxHealth);
            Assert.True(after.WalkDistance > before.WalkDistance);
        }

        [Fact]
        public void EquippingMovesAnItemToTheSoldierAndIntoBattleStats()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            Soldier soldier = OpenFirstSoldier(hq);
            int attack = new EntityStats(soldier).Attack;
            Click(hq, "Equip Soldier");
            Click(hq, "Laser Rifle");
            Tap(hq, Keys.Z);
            // After Z the soldier's own menu is on top again, which is where the unequip entry is
            // found below.
            Assert.NotNull(Top(hq).GetScreenWithText("Equip Soldier"));

            // The stock held only the one laser rifle, so equipping empties it.
            Assert.Empty(stats.EquippableItems);
            Assert.Equal("Laser Rifle", soldier.EquippedItems.Single().Name);
            // EntityStats adds the rifle's 2 to attack while BaseAttack on the soldier stays as it
            // was, so item bonuses live only in the battle stats.
            Assert.Equal(attack + 2, new EntityStats(soldier).Attack);
            Assert.Equal(attack, soldier.BaseAttack);

            Click(hq, "Unequip Soldier");
            Assert.Empty(soldier.EquippedItems);
            Assert.Single(stats.EquippableItems);
        }

        [Fact]
        public void ItemsGiveWhatTheirBuildTextsPromise()
        {
            NewCampaign();
            Soldier soldier = GameStats.Instance.Soldiers[0];
            EntityStats bare = new EntityStats(soldier);
            // Items go straight onto the soldier here, with no menu: eye-patch gives 7 aim, alien
            // armour 5 maximum health, the plasma rifle 4 attack and light armour 2 health.
            soldier.EquippedItems.Add(Equippable.BuildEyePatch());
            soldier.EquippedItems.Add(Equippable.BuildAlienArmour());
            EntityStats first = new EntityStats(soldier);
            Assert.Equal(bare.Aim + 7, first.Aim);
            Assert.Equal(bare.MaxHealth + 5, first.MaxHealth);

            soldier.EquippedItems.Clear();
            soldier.EquippedItems.Add(Equippable.BuildPlasmaRifle());
            soldier.EquippedItems.Add(Equippable.BuildArmour());
            EntityStats second = new EntityStats(soldier);
            Assert.Equal(bare.Attack + 4, second.Attack);
            Assert.Equal(bare.Health + 2, second.Health);
        }

        [Fact]
        public void FiringAndUnequippingAllEmptyTheBarracks()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            // The second soldier holds two items, so Unequip All Soldiers has something to
            // collect.
            stats.Soldiers[1].EquippedItems.Add(Equippable.BuildEyePatch());
            stats.Soldiers[1].EquippedItems.Add(Equippable.BuildArmour());
            Soldier fired = OpenFirstSoldier(hq);
            Click(hq, "Fire Soldier");
            Tap(hq, Keys.Z);
            // One more frame runs after Z before the checks.
            Run(hq, 1);
            Assert.DoesNotContain(fired, stats.Soldiers);
            Assert.Null(Top(hq).GetScreenWithText(fired.FullNameAndLevel));

            Tap(hq, Keys.X);
            Click(hq, "Unequip All Soldiers");
            Tap(hq, Keys.Z);
            // After the firing, the soldier who was at index 1 is at index 0. A stock of 3 fits
            // the one starting item plus the two taken off that soldier.
            Assert.Empty(stats.Soldiers[0].EquippedItems);
            Assert.Equal(3, stats.EquippableItems.Count);
        }

        [Fact]
        public void SituationRoomSortsCountriesAndCalmsOrRecruitsThem()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            stats.Money = 400;
            Country worried = stats.Countries.First(c => c.Participating);
            // UpdatePanic is called until panic reaches 100; the three X taps then close the
            // warnings this raises.
            while (worried.Panic < 100)
                worried.UpdatePanic(hq);
            for (int warning = 0; warning < 3; warning++)
                Tap(hq, Keys.X);
            Click(hq, "Situation Room");
            // The countries list itself ends up sorted, with the two participating countries first
            // and every other one after them.
            Assert.True(stats.Countries[0].Participating && stats.Countries[1].Participating);
            Assert.All(stats.Countries.Skip(2), c => Assert.False(c.Participating));
            Assert.Equal(Color.Red, Top(hq).GetScreenWithText(worried.Name).MyColor);

            Click(hq, worried.Name);
            Click(hq, "Launch Advertising Campaign");
            // Advertising costs 100 and lowers panic by 100: money goes from 400 to 300.
            int panic = worried.Panic;
            Tap(hq, Keys.Z);
            Assert.Equal(panic - 100, worried.Panic);
            Assert.Equal(300, stats.Money);

            Country outsider = stats.Countries.Last();
            Tap(hq, Keys.X);
            Click(hq, outsider.Name);
            Click(hq, "Recruit for YCOM");
            // Recruiting costs 200, taking 300 down to 100; the country is only participating once
            // five days have been scanned.
            Tap(hq, Keys.Z);
            Assert.Equal(100, stats.Money);
            Assert.True(outsider.RecruitmentStarted);
            Tap(hq, Keys.X);
            Tap(hq, Keys.X);
            PassDays(hq, 5);
            Assert.True(outsider.Participating);
        }

        [Fact]
        public void ResearchRunsOneProjectAndUnlocksBuildsAndFollowUps()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            Click(hq, "Research Labs");
            Click(hq, "Research Laser Technology");
            Tap(hq, Keys.Z);
            Assert.True(stats.ResearchInProgress);
            Tap(hq, Keys.X);
            Click(hq, "Research Labs");
            // While research runs, the labs show the in-progress entry instead of the project
            // list.
            Assert.NotNull(Top(hq).GetScreenWithText("Research currently in progress..."));
            Tap(hq, Keys.X);

            // Eight days finish the laser research, which takes its project off the list and adds
            // the plasma one.
            PassDays(hq, 8);
            Assert.False(stats.ResearchInProgress);
            Assert.Contains(stats.ResearchProjects, p => p.ResearchTitle == "Research Plasma Technology");
            Assert.DoesNotContain(stats.ResearchProjects, p => p.ResearchTitle == "Research Laser Technology");

            Click(hq, "Workshop");
            Click(hq, "Build Laser Rifle");
            Tap(hq, Keys.Z);
            // After the research and one build, money is 120 from the starting 200, and the stock
            // has the starting rifle plus the built one.
            Assert.Equal(120, stats.Money);
            Assert.Equal(2, stats.EquippableItems.Count(e => e.Name == "Laser Rifle"));
        }

        [Fact]
        public void ResearchNeedsItsAlloysAndMoney()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            Click(hq, "Research Labs");
            Click(hq, "Research Xtreme Weight Loss Diet");
            // With the starting alloys this project is refused.
            Tap(hq, Keys.Z);
            Assert.False(stats.ResearchInProgress);

            stats.AlienAlloys = 100;
            Tap(hq, Keys.X);
            Click(hq, "Research Xtreme Weight Loss Diet");
            Tap(hq, Keys.Z);
            // With 100 alloys it is still refused, and neither the alloys nor the 200 money are
            // taken.
            Assert.False(stats.ResearchInProgress);
            Assert.Equal(100, stats.AlienAlloys);
            Assert.Equal(200, stats.Money);
        }

        [Fact]
        public void ResearchOnlyProjectsChangeTheSquadAndGrenades()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            stats.Money = 1000;
            stats.AlienAlloys = 300;
            foreach (string title in new[] { "Research Xtreme Weight Loss Diet", "Research Alien Grenades" })
            {
                Click(hq, "Research Labs");
                Click(hq, title);
                Tap(hq, Keys.Z);
                Tap(hq, Keys.X);
                // Twelve days are scanned for each project before the next one is started, so each
                // is done before the next begins.
                PassDays(hq, 12);
            }
            // The squad size goes from the 5 set by NewCampaign to 6 and grenade power from 3 to
            // 5; 250 of the 300 alloys are spent, and neither project adds anything to
            // BuildProjects.
            Assert.Equal(6, stats.MaxSoldiersPerMission);
            Assert.Equal(5, stats.GrenadePower);
            Assert.Equal(50, stats.AlienAlloys);
            Assert.Empty(stats.BuildProjects);
        }

        [Fact]
        public void WorkshopBuildsEachResearchedItem()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            stats.Money = 2000;
            stats.AlienAlloys = 100;
            stats.EquippableItems.Clear();
            stats.BuildProjects.AddRange(new[] { Project.CreateScopeProject(), Project.CreateArmourProject(), Project.CreateHeavyArmourProject(), Project.CreatePlasmaProject() });
            // The loop runs over a copy so a change to BuildProjects during a build cannot upset
            // it.
            foreach (Project project in stats.BuildProjects.ToList())
            {
                Click(hq, "Workshop");
                Click(hq, project.BuildTitle);
                Tap(hq, Keys.Z);
                Tap(hq, Keys.X);
            }
            Assert.Equal(new[] { "Eye-Patch", "Light Armour", "Alien Armour", "Plasma Rifle" }, stats.EquippableItems.Select(e => e.Name));
            // The builds cost 100, 100, 220 and 190, so 2000 falls to 1390, and 10 of the 100
            // alloys are used.
            Assert.Equal(2000 - 100 - 100 - 220 - 190, stats.Money);
            Assert.Equal(90, stats.AlienAlloys);
        }

        [Fact]
        public void MissionLoadoutIsEditedAndLaunchesTheBattleWithThoseSoldiers()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            while (hq.panel.GetScreenWithText("Start Mission") == null)
                PassDays(hq, 1);
            Click(hq, "Start Mission");
            Click(hq, "Launch Mission");
            Tap(hq, Keys.Z);
            // Launching before any soldier is added leaves the game in the headquarters.
            Assert.Same(hq, Engine.Room);

            Click(hq, "Edit Soldier Loadout");
            foreach (Soldier soldier in stats.Soldiers)
            {
                Click(hq, "Add Soldier To Mission");
                Click(hq, soldier.FullNameAndLevel);
            }
            // Adding all four soldiers stays under the maximum of 5, so the add entry is still
            // offered.
            Assert.NotNull(Top(hq).GetScreenWithText("Add Soldier To Mission"));
            Soldier left = stats.Soldiers[2];
            Click(hq, left.FullNameAndLevel);
            Click(hq, "Remove Soldier from Mission");
            // Clicking the third soldier and removing them takes their name off the loadout list.
            Assert.Null(Top(hq).GetScreenWithText(left.FullNameAndLevel));
            Tap(hq, Keys.X);

            Click(hq, "Launch Mission");
            Tap(hq, Keys.Z);
            // The launch goes through a TransferRoom, and the battle must begin within 200 frames.
            Assert.IsType<TransferRoom>(Engine.Room);
            RunUntil(Engine.Room, () => Engine.Room is BattleRoom, 200);
            BattleRoom battle = (BattleRoom)Engine.Room;
            // The battle team keeps the soldiers in list order, minus the one removed, and faces
            // three aliens.
            Assert.Equal(stats.Soldiers.Where(s => s != left), battle.YourTeam.TeamMembers.Select(m => m.Stats.MySoldier));
            Assert.Equal(3, battle.EnemyTeam.TeamMembers.Count);
        }

        [Fact]
        public void SquadIsLimitedToTheMissionMaximum()
        {
            HeadQuatersRoom hq = NewHeadquarters();
            GameStats stats = GameStats.Instance;
            // Two more recruits make six soldiers, one more than the maximum of 5 set by
            // NewCampaign.
            for (int i = 0; i < 2; i++)
                stats.Soldiers.Add(Soldier.CreateNewRecruit());
            while (hq.panel.GetScreenWithText("Start Mission") == null)
                PassDays(hq, 1);
            Click(hq, "Start Mission");
            Click(hq, "Edit Soldier Loadout");
            for (int i = 0; i < 5; i++)
            {
                Click(hq, "Add Soldier To Mission");
                Click(hq, stats.Soldiers[i].FullNameAndLevel);
            }
            // With five soldiers in, the add entry is gone; removing one brings it back.
            Assert.Null(Top(hq).GetScreenWithText("Add Soldier To Mission"));
            Click(hq, stats.Soldiers[0].FullNameAndLevel);
            Click(hq, "Remove Soldier from Mission");
            Assert.NotNull(Top(hq).GetScreenWithText("Add Soldier To Mission"));
        }
    }
}
