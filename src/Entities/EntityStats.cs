using Microsoft.Xna.Framework;
using YCOM.BattleRoomElements;
using YCOM.HQ.Stats;
using YCOM.Support;

namespace YCOM.Entities
{
    /// <summary>
    /// A fighter's battle stats. Built from a soldier they carry its stats, equipped items and
    /// active bonuses; the soldier itself is left unchanged.
    /// </summary>
    public class EntityStats
    {
        /// <summary>
        /// Turn clock per point of patience: the versus soldiers' 25 patience gives TURN_TIME.
        /// </summary>
        private const float MILLISECONDS_PER_PATIENCE = BattleControl.TURN_TIME / 25;

        public Soldier MySoldier;
        public string FirstName;
        public string LastName;
        public string FullName { get { return FirstName + " " + LastName; } }

        public int Aim = 65;
        public int Health = 5;
        public int MaxHealth = 5;
        public int Attack = 3;
        public int Evasiveness = 0;
        public int CriticalHitLuck = 10;
        public int CriticalHitDefense = 0;
        public int WalkDistance = 6;
        /// <summary>
        /// Pixels per frame.
        /// </summary>
        public float MoveSpeed = 1.5f;
        /// <summary>
        /// Upward pixel speed of a jump; against gravity of 0.2 per frame it rises about 14 pixels,
        /// clearing one height step of 8 but not two.
        /// </summary>
        public float JumpPower = 2.5f;
        public float PatienceInMilliseconds = BattleControl.TURN_TIME;
        public Color LaserColor = Color.Red;
        public bool AmIAKiller = false;

        /// <summary>
        /// An alien's stats; Enemy and its subclasses set health and attack.
        /// </summary>
        public EntityStats()
        {
            FirstName = "Alien";
            LastName = Soldier.LastNames[MathExtra.GetRandomInt(0, Soldier.LastNames.Count)];
        }

        public EntityStats(Soldier soldier)
        {
            MySoldier = soldier;
            FirstName = soldier.FirstName;
            LastName = soldier.LastName;
            Aim = soldier.Aim;
            Health = soldier.Health;
            MaxHealth = soldier.Health;
            Attack = soldier.BaseAttack;
            Evasiveness = soldier.Evasiveness;
            CriticalHitLuck = soldier.CriticalHitLuck;
            CriticalHitDefense = soldier.CriticalHitDefense;
            WalkDistance = soldier.WalkDistance;
            PatienceInMilliseconds = soldier.Patience * MILLISECONDS_PER_PATIENCE;

            foreach (Equippable item in soldier.EquippedItems)
                item.Apply(this);
            foreach (SoldierBonus bonus in soldier.Bonuses)
                bonus.Apply(this);
        }
    }
}
