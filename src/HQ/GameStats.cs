/*
 * Holds the whole campaign state as one shared object reached through Instance: soldiers,
 * countries, items, research and build projects, resources and a dated event queue.
 * InitalizeNewGame fills a fresh state with shuffled countries (two participating), four recruits,
 * five research projects, a laser rifle and a recurring income event. That setup should run before
 * GetHighestLevelSolider, which needs at least one soldier.
 */
using System.Collections.Generic;
using System.Linq;
using YCOM.HQ.Stats;
using YCOM.Support;

namespace YCOM.HQ
{
    public class GameStats
    {
        /// <summary>
        /// Created once on first use of the class; the constructor is still public, but
        /// GetHighestLevelSolider always reads this instance rather than the one it is called on.
        /// </summary>
        private static readonly GameStats instance = new GameStats();
        public static GameStats Instance
        {
            get { return instance; }
        }

        // VARIABLES
        public List<Soldier>        Soldiers;
        public BufferedList<Country> Countries;
        public List<Equippable>     EquippableItems;
        public BufferedList<DatedEvent> Events;

        public List<Project>        HiddenProjects;
        public List<Project>        ResearchProjects;
        public bool                 ResearchInProgress;

        public List<Project>        BuildProjects;

        public int                  Money;
        public int                  AlienAlloys;
        public int                  Days;

        // import values we set once upon unlock
        public bool                 HadBeginnerMission = false;
        public int                  MaxSoldiersPerMission = 5;
        public int                  GrenadePower = 3;


        public GameStats()
        {
            Countries = new BufferedList<Country>();
            Soldiers = new List<Soldier>();
            Events = new BufferedList<DatedEvent>();
            EquippableItems = new List<Equippable>();

            BuildProjects = new List<Project>();
            ResearchProjects = new List<Project>();
            HiddenProjects = new List<Project>();
        }

        public void InitalizeNewGame()
        {
            List<string> countryNames = new List<string>()
            {
                "Canada",
                "Argentina",
                "Madagascar",
                "Thailand",
                "Australia",
                "Greenland",
                "Mexico",
                "Russia",
                "China",
            };
            // After Shuffle, the first two entries become participating countries and the
            // remaining seven do not.
            countryNames.Shuffle();

            for (int i = 0; i < 2; i++)
                Countries.Add(new Country(countryNames[i], true));
 
            for (int i = 2; i < countryNames.Count; i++)
                Countries.Add(new Country(countryNames[i], false));


            for(int i = 0; i < 4; i++)
                Soldiers.Add(Soldier.CreateNewRecruit());

            ResearchProjects.Add(Project.CreateLaserProject());
            ResearchProjects.Add(Project.CreateScopeProject());
            ResearchProjects.Add(Project.CreateArmourProject());
            ResearchProjects.Add(Project.AdditionalMemberProject());
            ResearchProjects.Add(Project.BetterGrenadesProject());
            ResearchInProgress = false;

            EquippableItems.Add(Equippable.BuildLaserRifle());


            ScheduleIncomeEvent();
            // ScheduleIncomeEvent only buffers the event, so ApplyBuffers is needed here for it to
            // appear in Events.
            Events.ApplyBuffers();

            Money = 200;
            AlienAlloys = 0;
            Days = 0;
        }

        private void ScheduleIncomeEvent()
        {
            // When fired, the callback adds each participating country's MoneyRate to Money, then
            // buffers a fresh copy of this event, so income keeps recurring.
            Events.BufferAdd(new DatedEvent("Income from participating countries has arrived!", "Income", 20, () =>
            {
                 foreach (Country country in Countries) 
                     if (country.Participating) Money += country.MoneyRate;
                 ScheduleIncomeEvent();
            }));
        }

        public int GetHighestLevelSolider()
        {
            // Max over an empty list throws, so the roster must hold at least one soldier when
            // this is called.
            return instance.Soldiers.Max(soldier => soldier.Level);
        }
        
    }
}
