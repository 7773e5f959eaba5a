/*
 * Shows one country's name, type, panic level and income as an info panel, rebuilding its lines
 * from the Country object on every Update so the values stay current. A country that is not
 * participating gets a gray note and gray income; any other country gets yellow income.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using YCOM.Support;

namespace YCOM.HQ.Stats
{
    public class CountryScreen : InfoScreen
    {
        private Country country;


        /// <summary>
        /// The lines are built before ResizeScreen, so the first size fits the text.
        /// </summary>
        public CountryScreen(Country c) : base(null)
        {
            country = c;

            UpdateInfoText();
            ResizeScreen();
        }

        public override bool Update(bool active)
        {
            UpdateInfoText();

            // Once linearWidth reaches 1, the panel is resized and forced to the new size on every
            // frame to follow text changes.
            if (linearWidth >= 1f)
            {
                ResizeScreen();
                ForceResize();
            }

            return base.Update(active);
        }

        private void UpdateInfoText()
        {
            info.Clear();
            info.Add(new InfoLine(country.Name, Color.White, TextureBin.MainFont, 0));
            info.Add(new InfoLine("Country Type: " + country.Type.ToString(), Color.White, TextureBin.SmallFont, 2));
            info.Add(new InfoLine("Panic Level: " + country.Panic + "%", Color.Red, TextureBin.SmallFont, 2));

            if (country.Participating == false)
            {
                info.Add(new InfoLine("Not participating in the YCOM project!", Color.Gray, TextureBin.SmallFont, 2 ));
                info.Add(new InfoLine("Country Income: " + country.MoneyRate.ToString() + "$", Color.Gray, TextureBin.SmallFont, 0));
            }
            else
            {
                info.Add(new InfoLine("Country Income: " + country.MoneyRate.ToString() + "$", Color.Yellow, TextureBin.SmallFont, 0));
            }
        }
    }
}
