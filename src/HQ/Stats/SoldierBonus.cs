/*
 * Builds perks whose cost, button label, confirm prompt, activation message and stat line all come
 * from a name and an effect text. The constructor is private, so the four factories are the only
 * way to make one. Apply runs the effect on an EntityStats, after the equipped items when
 * EntityStats is built from a soldier.
 */
using System;
using YCOM.Entities;

namespace YCOM.HQ.Stats
{
    /// <summary>
    /// A perk bought with promotion points; once active it is added to the soldier's battle
    /// stats.
    /// </summary>
    public class SoldierBonus
    {
        private const int BONUS_COST = 2;

        public int Cost;
        public string ButtonString;
        public string PromptString;
        public string GetString;
        public string StatString;
        private Action<EntityStats> effect;

        private SoldierBonus(string name, string effectText, Action<EntityStats> effect)
        {
            Cost = BONUS_COST;
            // For CreateRunnerBonus this gives "Runner Bonus (2 Points)", and StatString below
            // gives "Runner: +2 Walk Distance".
            ButtonString = name + " Bonus (" + Cost + " Points)";
            PromptString = "Confirm \"" + name + " Bonus\"?\n> " + effectText + ".\n> Costs " + Cost + " promotion points.";
            GetString = "The " + name + " bonus is now active!";
            StatString = name + ": " + effectText;
            this.effect = effect;
        }

        public void Apply(EntityStats stats)
        {
            effect(stats);
        }

        public static SoldierBonus CreateCritBonus()
        {
            return new SoldierBonus("Deadeye", "+15 Critical Hit Luck", s => s.CriticalHitLuck += 15);
        }

        public static SoldierBonus CreateEvasiveBonus()
        {
            return new SoldierBonus("Evasive", "+10 Evasiveness", s => s.Evasiveness += 10);
        }

        public static SoldierBonus CreateToughBonus()
        {
            // Both values rise together, as with armour, so the bonus does not leave the fighter
            // wounded at the start.
            return new SoldierBonus("Tough", "+2 Health", s => { s.Health += 2; s.MaxHealth += 2; });
        }

        public static SoldierBonus CreateRunnerBonus()
        {
            return new SoldierBonus("Runner", "+2 Walk Distance", s => s.WalkDistance += 2);
        }
    }
}
