/*
 * Computes hit and critical chances for a shot between two living entities taken from a
 * line-of-sight object. The constructor runs the whole evaluation once, so the percentages and the
 * breakdown are fixed when it returns. Each aim modifier adds to a running total and records a
 * signed, coloured label in a shared list, which the getters and DrawResults expose. The aim total
 * is clamped to 0–100, and the critical chance is then built from that clamped aim plus its own
 * modifiers and clamped the same way.
 */
using System.Collections.Generic;
using YCOM.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace YCOM.BattleRoomElements
{
    public class ShootStats
    {
        LivingEntity Me { get { return lineOfSight.Me; } }
        LivingEntity You {get { return lineOfSight.You; }}

        LineOfSight lineOfSight;
        public int AimPercentage { get; private set; }
        public int CritPercentage { get; private set; }

        const int CLOSE_DISTANCE = 4, ULTRA_CLOSE_DISTANCE = 3, DIMINISHING_DISTANCE = 7, FAR_DISTANCE = 15;

        List<Tuple<string, Color>> shortBreakdown = new List<Tuple<string, Color>>();
        public ShootStats(LineOfSight los)
        {
            lineOfSight = los;

            EvaluateSituation();
        }

        void EvaluateSituation()
        {
            // Cover is refreshed on both entities before any line-of-sight cover value is read
            // below.
            Me.coverSet.UpdateCover();
            You.coverSet.UpdateCover();

            int aim = 0;
            AdjustAim(ref aim, "Base Aim", Me.Stats.Aim);

            int newHeight = MathHelper.Clamp(Me.GetTileHeightBelowMe() - You.GetTileHeightBelowMe(), -2, 2);
            // The height difference is clamped to -2..2: a step of 1 is worth ±5, and 2 or more is
            // worth ±20.
            if (newHeight != 0) AdjustAim(ref aim, "Height " + (newHeight > 0 ? "Advantage" : "Disadvantage"), Math.Sign(newHeight) * (newHeight == 1 || newHeight == -1 ? 5 : 20));

            // ConsiderAim drops zero values, so optional modifiers add no breakdown line, while
            // AdjustAim always records one.
            ConsiderAim(ref aim, "Enemy Evasiveness", -You.Stats.Evasiveness);

            // Cover fraction times -40, truncated: 0.5 gives -20 labelled half cover, and above
            // 0.6 the label says high cover.
            ConsiderAim(ref aim,lineOfSight.YourCover > .6f ? "Enemy High Cover" : "Enemy Half Cover", (int)(lineOfSight.YourCover * -40));

            
            // Distance bands: under 3 gives +40, 3 gives +10, 4–7 nothing, 8–15 half the distance
            // (10 gives -5), and over 15 twice it (16 gives -32).
            if (lineOfSight.Distance < ULTRA_CLOSE_DISTANCE) AdjustAim(ref aim, "Ultra Close Quaters", 40);
            else if (lineOfSight.Distance < CLOSE_DISTANCE) AdjustAim(ref aim, "Close Quaters", 10);
            else if (lineOfSight.Distance > FAR_DISTANCE) AdjustAim(ref aim, "Far Distance", lineOfSight.Distance * -2);
            else if (lineOfSight.Distance > DIMINISHING_DISTANCE) AdjustAim(ref aim, "Distance", (int)(lineOfSight.Distance * -0.5f));

            if (lineOfSight.MePeeking) AdjustAim(ref aim, "Requires Player To Peek", -3);
            if (lineOfSight.YouPeeking) AdjustAim(ref aim, "Requires Enemy To Peek", -12);

            // The +10 applies only with no peeking on either side and no half cover in the way.
            ConsiderAim(ref aim, "Clear Shot", lineOfSight.MePeeking || lineOfSight.YouPeeking || lineOfSight.HalfCoverInWay ? 0 : 10);

            // Costs 50 unless both the target's and the shooter's grid positions pass CheckFogMap.
            ConsiderAim(ref aim, "Beyond The Mist", !(You.room.CheckFogMap(You.GridPosition) && Me.room.CheckFogMap(Me.GridPosition)) ? -50 : 0);

            ConsiderAim(ref aim, "Overwatch Fire", Me.Overwatch ? -10 : 0);

            // The breakdown lines keep their unclamped values, so they can sum past the clamped
            // total shown.
            AimPercentage = MathHelper.Clamp(aim, 0, 100);

            CritPercentage = Me.Stats.CriticalHitLuck;
            // Adds a tenth of the clamped aim, truncated: aim 75 adds 7.
            CritPercentage += (int)(AimPercentage * 0.1f);
            CritPercentage -= You.Stats.CriticalHitDefense;

            // The same clear-shot conditions as the aim bonus add 25 here.
            if (!lineOfSight.MePeeking && !lineOfSight.YouPeeking && !lineOfSight.HalfCoverInWay) CritPercentage += 25;

            CritPercentage += (int)(lineOfSight.MyCover * 10);
            // Own cover adds up to 10, while target cover subtracts up to 70: target cover 0.5
            // costs 35.
            CritPercentage -= (int)(lineOfSight.YourCover * 70);

            CritPercentage -= (int)(lineOfSight.Distance * 1.5);

            if (Me.Overwatch)
            {
                CritPercentage -= 50;
            }

            // compacting
            CritPercentage = MathHelper.Clamp(CritPercentage, 0, 100);
        }
        private void ConsiderAim(ref int aim, string why, int value)
        {
            if (value == 0) return;

            AdjustAim(ref aim, why, value);
        }
        private void AdjustAim(ref int aim, string why, int value)
        {
            aim += value;
            // A -12 modifier becomes "- 12% Requires Enemy To Peek" in red, and positive values
            // are green.
            shortBreakdown.Add(new Tuple<string, Color>((value > 0 ? "+ " : "- ") + Math.Abs(value).ToString() + "% " + why, value < 0 ? Color.Red : Color.LawnGreen));
        }

        public List<Tuple<string, Color>> GetResults()
        {
            // Copies the breakdown before appending the total line, so the stored list stays
            // unchanged.
            return new List<Tuple<string, Color>>(shortBreakdown) { new Tuple<string, Color>("Total Aim: " + AimPercentage + "%", Color.Yellow) };
        }
        public List<Tuple<string, Color>> GetJustAimResults()
        {
            // Hands out the stored list itself, so changes made by a caller show up in later
            // GetResults and DrawResults calls.
            return shortBreakdown;
        }
        public List<Tuple<string, Color>> GetBriefResults()
        {
            List<Tuple<string, Color>> result = new List<Tuple<string, Color>>();
            result.Add(new Tuple<string, Color>("Enemy: " + You.Stats.FirstName[0] + ". " + You.Stats.LastName, Color.Red));
            result.Add(new Tuple<string, Color>("Enemy Health: " + You.Stats.Health + "/" + You.Stats.MaxHealth, Color.Red));
            result.Add(new Tuple<string, Color>("Max Damage: " + Me.Stats.Attack, Color.LawnGreen));
            result.Add(new Tuple<string, Color>("Aim: " + AimPercentage + "%", Color.Yellow));
            result.Add(new Tuple<string, Color>("Critical Hit Chance: " + CritPercentage + "%", Color.LightGray));

            return result;
        }
        public void DrawResults(SpriteBatch spr, Vector2 position)
        {
            Vector2 start = position;
            // Draws only the modifier lines, without the total, 16 pixels apart.
            foreach (Tuple<string, Color> line in shortBreakdown)
            {
                spr.DrawString(Support.TextureBin.MainFont, line.Item1, start, line.Item2);
                start.Y += 16;
            }
        }
    }
}
