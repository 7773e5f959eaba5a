/*
 * Turns a named stat change into an item. The constructor keeps three display texts and an effect
 * delegate, and Apply runs that delegate on an EntityStats, as EntityStats does for each equipped
 * item when it is built from a soldier. The static builders each return a new item whose effect
 * adds a fixed amount to one stat, and the number in each description matches that amount.
 */
using System;
using YCOM.Entities;

namespace YCOM.HQ.Stats
{
    /// <summary>
    /// An item a soldier can carry; its effect is added to the soldier's battle stats.
    /// </summary>
    public class Equippable
    {
        public string Name;
        public string Description;
        public string ShortDescription;
        private Action<EntityStats> effect;

        public Equippable(string name, string description, string shortDescription, Action<EntityStats> effect)
        {
            Name = name;
            Description = description;
            ShortDescription = shortDescription;
            this.effect = effect;
        }

        public void Apply(EntityStats stats)
        {
            // Changes the stats in place, so applying one item twice adds its bonus twice.
            effect(stats);
        }

        public static Equippable BuildLaserRifle()
        {
            return new Equippable("Laser Rifle", "A rifle that fires focused light.\nIncreases Attack by 2.", "Attack +2", s => s.Attack += 2);
        }

        public static Equippable BuildEyePatch()
        {
            return new Equippable("Eye-Patch", "Keeps one eye shut- FOREVER.\nIncreases Aim by 7.", "Aim +7", s => s.Aim += 7);
        }

        public static Equippable BuildArmour()
        {
            // MaxHealth rises with Health so the fighter starts the battle at full health under
            // the higher cap.
            return new Equippable("Light Armour", "Padded with a special synthetic material.\nIncreases Health by 2.", "Health +2", s => { s.Health += 2; s.MaxHealth += 2; });
        }

        public static Equippable BuildAlienArmour()
        {
            return new Equippable("Alien Armour", "Soaked in alien tears.\nIncreases Health by 5.", "Health +5", s => { s.Health += 5; s.MaxHealth += 5; });
        }

        public static Equippable BuildPlasmaRifle()
        {
            return new Equippable("Plasma Rifle", "Alien weaponry and hygienic aid.\nIncreases Attack by 4.", "Attack +4", s => s.Attack += 4);
        }
    }
}
