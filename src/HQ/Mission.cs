using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using YCOM.Support;

namespace YCOM.HQ
{
    /// <summary>
    /// A battle to fight: a campaign mission found by scanning, or a versus map.
    /// </summary>
    public class Mission
    {
        public enum Difficulty
        {
            Beginner,
            Easy,
            Medium,
            Challenging,
            Extreme,
            Boss
        }

        public Difficulty difficulty;
        public bool bossBattle;
        public Country country;
        public int moneyReward;
        public int alloyReward;
        public List<Soldier> soldiers = new List<Soldier>();
        /// <summary>
        /// A file in Content/Levels/ to load instead of generating terrain.
        /// </summary>
        public string loadMap;

        /// <summary>
        /// The first mission is a beginner one; after that the hardest possible difficulty rises
        /// with the highest soldier level, up to a boss mission from level 5.
        /// </summary>
        public Mission()
        {
            if (!GameStats.Instance.HadBeginnerMission)
                difficulty = Difficulty.Beginner;
            else
            {
                int level = GameStats.Instance.Soldiers.Count > 0 ? GameStats.Instance.GetHighestLevelSolider() : 1;
                int hardest = Math.Min((int)Difficulty.Boss, level);
                difficulty = (Difficulty)MathExtra.GetRandomInt((int)Difficulty.Easy, hardest + 1);
            }
            bossBattle = difficulty == Difficulty.Boss;

            var countries = GameStats.Instance.Countries;
            country = countries[MathExtra.GetRandomInt(0, countries.Count)];

            moneyReward = 50 + 50 * (int)difficulty;
            alloyReward = 5 + 10 * (int)difficulty;
        }

        public Mission(string loadMap)
        {
            this.loadMap = loadMap;
        }

        public Screen CreateMissionInfoScreen()
        {
            return new InfoScreen(new List<InfoLine>
            {
                new InfoLine(difficulty + " Mission", bossBattle ? Color.Red : Color.White),
                new InfoLine("Location: " + country.Name, Color.White, TextureBin.SmallFont, 4),
                new InfoLine("Reward: " + moneyReward + "$", Color.Yellow, TextureBin.SmallFont, 2),
                new InfoLine("Alien Alloys: " + alloyReward, Color.Yellow, TextureBin.SmallFont, 0),
            });
        }

        public void Launch()
        {
            Engine.Room = new TransferRoom(new BattleRoom(0, 0, this, soldiers), "Deploying to " + country.Name + "...");
        }
    }
}
