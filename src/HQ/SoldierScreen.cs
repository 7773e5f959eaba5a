/*
 * Shows one soldier's details as lines on an info screen: name, nationality, level, promotion
 * points, stats, attack, equipped items and any bonuses. The lines are rebuilt from the soldier on
 * construction and on every Update, so stat or equipment changes appear without recreating the
 * screen. Once linearWidth reaches 1, the screen is also resized on each update before the base
 * update runs.
 */
using Microsoft.Xna.Framework;
using YCOM.HQ.Stats;
using YCOM.Support;

namespace YCOM.HQ
{
    /// <summary>
    /// pass along a soldier, and we display the relevant stats
    /// </summary>
    public class SoldierScreen : InfoScreen
    {
        private Soldier soldier;

        public SoldierScreen(Soldier soldier, System.Action onClick = null) : base(onClick)
        {
            this.soldier = soldier;
            UpdateInfoText();
            ResizeScreen();
        }

        public override bool Update(bool active)
        {
            UpdateInfoText();
            
            // Resizing waits until linearWidth reaches 1.0; from then on, ResizeScreen and
            // ForceResize run on every update.
            if (this.linearWidth >= 1.0f)
            {
                ResizeScreen();
                ForceResize();
            }

            return base.Update(active);
        }

        private void UpdateInfoText()
        {
            // This runs every update, so clearing first stops the lines from piling up as
            // duplicates.
            info.Clear();
            info.Add(new InfoLine(soldier.FirstName + " " + soldier.LastName, Color.White, TextureBin.MainFont, 0f));
            info.Add(new InfoLine("Nationality: " + soldier.MyCountry.Name, Color.Gray, TextureBin.SmallFont, 4));
            info.Add(new InfoLine("Level: " + soldier.Level, Color.Yellow, TextureBin.SmallFont, 0f));
            // Green when Points is above zero, gray at zero or below.
            info.Add(new InfoLine("Promotion Points: " + soldier.Points, soldier.Points > 0 ? Color.LawnGreen : Color.Gray, TextureBin.SmallFont, 4));
            info.Add(new InfoLine("Aim: " + soldier.Aim, Color.White, TextureBin.SmallFont, 0f));
            info.Add(new InfoLine("Patience: " + soldier.Patience, Color.White, TextureBin.SmallFont, 0f));
            info.Add(new InfoLine("Health: " + soldier.Health, Color.White, TextureBin.SmallFont, 0f));
            
            info.Add(new InfoLine("Attack: " + soldier.BaseAttack, Color.White, TextureBin.SmallFont, 4));

            // equipment
            info.Add(new InfoLine("Equipped with: ", Color.Yellow, TextureBin.SmallFont, 0f));
            foreach(Equippable item in soldier.EquippedItems)
                info.Add(new InfoLine(item.Name + ": " + item.ShortDescription, Color.White, TextureBin.SmallFont, 0f));
            // A soldier with no items gets a single Basic Equipment line, so the heading is never
            // left empty.
            if (soldier.EquippedItems.Count == 0)
                info.Add(new InfoLine("Basic Equipment", Color.Gray, TextureBin.SmallFont, 0f));

            // bonuses
            if(soldier.Bonuses.Count > 0)
            {
                // An empty line separates the bonuses from the equipment; the whole block is
                // skipped when there are no bonuses.
                info.Add(new InfoLine("", Color.Yellow, TextureBin.SmallFont, 4));
                foreach (SoldierBonus bonus in soldier.Bonuses)
                    info.Add(new InfoLine(bonus.StatString, Color.LightSeaGreen, TextureBin.SmallFont, 0f));
            }
        }

    }
}
