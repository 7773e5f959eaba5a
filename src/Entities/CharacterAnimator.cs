/*
 * Defines the battle animations a character can play, and the two kinds of character, soldier or
 * alien, that play them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;

namespace YCOM.Entities
{
    public enum BattleAnimation
    {
        BehindFull,
        BehindHalf,
        Open,
        Shoot,        // hold weapon
        Hit,          // damage taken
        Dead,         // dead
        Miss,         
    }

    public enum AnimationCharacter
    {
        Soldier,
        Alien,
    }
}
