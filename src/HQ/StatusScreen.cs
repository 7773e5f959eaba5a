/*
 * Side panel listing the day, money, alien alloys and upcoming dated events, rebuilt from
 * GameStats.Instance on every Update. Its width eases toward the size the text needs, and Draw
 * puts a 70% black backdrop under the base rendering.
 */
using System;
using System.Collections.Generic;
using YCOM.Support;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace YCOM.HQ
{
    public class StatusScreen : InfoScreen
    {
        /// <summary>
        /// The height is set straight to the desired value, so the panel opens at full height.
        /// </summary>
        public StatusScreen() : base(null)
        {
            Border = new Vector2(10, 10);
            UpdateText();
            ResizeScreen();
            actualInnerHeight = DesiredInnerHeight;
            MAX_WIDTH = 180f;
        }

        public override bool Update(bool active)
        {
            UpdateText();

            if (linearWidth >= 1f)
            {
                ResizeScreen();
                // The width closes an eighth of the gap per frame, e.g. 120 moving toward 160
                // becomes 125.
                if(DesiredInnerWidth != actualInnerWidth && linearWidth >= 1f)
                actualInnerWidth += (DesiredInnerWidth - actualInnerWidth) / 8f;
            }

            return base.Update(active);
        }



        private void UpdateText()
        {
            #region creating text
            info.Clear();

            info.Add(new InfoLine("DAY " + GameStats.Instance.Days, Color.White, TextureBin.TitleFont, 5f));
            info.Add(new InfoLine("Money: " + GameStats.Instance.Money + "$", Color.White, TextureBin.SmallFont, 2f));
            // The alloys line gets an 8 spacing only when event lines follow.
            info.Add(new InfoLine("Alien Alloys: " + GameStats.Instance.AlienAlloys, Color.White, TextureBin.SmallFont, GameStats.Instance.Events.Count > 0 ? 8 : 0));

            // Sorts the shared event list in place by Days, ascending; hidden events are left out
            // of the panel.
            GameStats.Instance.Events.Sort((e1, e2) => e1.Days - e2.Days);
            for (int i = 0; i < GameStats.Instance.Events.Count; i++)
            {
                DatedEvent e = GameStats.Instance.Events[i];
                if (e.Hidden == false)
                {
                    info.Add(new InfoLine(e.Days.ToString() + " Days: " + e.SideBarNote, Color.Gray, TextureBin.SmallFont, i == GameStats.Instance.Events.Count - 1 ? 0 : 2));
                }
            }
            #endregion
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            DrawHelper.DrawRectangle(spriteBatch, position, Size, Color.Black * 0.7f, 0f);

            base.Draw(spriteBatch, position);
        }
    }
}
