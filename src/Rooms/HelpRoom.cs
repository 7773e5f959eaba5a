/*
 * Shows the in-game help as a set of word-wrapped pages that the player moves through left and
 * right, wrapping around at both ends. The constructor picks the arcade or the standard control
 * pages, adds the shared pages, reverses the list and wraps every page once with ParseText, so
 * Update and Draw only handle finished strings. Update moves the page index and pushes a
 * horizontal offset that then shrinks a little each frame. Draw renders the current page and both
 * of its neighbours at that offset, so a page change plays as a slide. The back button switches
 * Engine.Room to the room held in Engine.BadProgrammingExtraRoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using YCOM.Support;

namespace YCOM.Rooms
{
    public class HelpRoom : IRoom
    {
        /// <summary>
        /// Uniform 2x transform passed to SpriteBatch.Begin in Draw. Positions and wrap widths in
        /// this class are in that scaled space, so half of Engine.SCREEN_WIDTH spans the full
        /// screen width.
        /// </summary>
        Matrix scaleMatrix;
        /// <summary>
        /// Holds the pages after wrapping, in reverse of the order they are added, so the
        /// first-added page sits at the last index.
        /// </summary>
        List<string> text = new List<string>();
        /// <summary>
        /// Index of the page drawn in the centre. It starts at text.Count - 1, the first-added
        /// page, and Update always wraps it within 0 to Count - 1.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Horizontal slide in scaled units. A page change sets it to plus or minus half the screen
        /// width, and Update then eases it back toward 0.
        /// </summary>
        float offset = 0;

        public HelpRoom()
        {
            scaleMatrix = Matrix.CreateScale(2f);

            // Arcade builds get two opening pages instead of the three standard ones, so there are
            // 7 pages in total instead of 8.
            if (!Engine.ARCADE) {
                text.Add("YCOM: Enemy Unlikely\n\nNOTE FROM THE AUTHOR:\n\nThis game is a parody/demake of XCOM - I created it mostly because I was obsessed with XCOM at the time, and it seemed like an interesting programming challenge. This game isn't trying to emulate 'XCOM: Enemy Unknown' or even one of the original titles. This game is just an extremely simplified version of XCOM I hope you'll enjoy trying. Please let me know if you catch any bugs or have suggestions.\n\nPress F2 (or BACK on the XBOX controller) to return to this help file at any time.\n\nPress left or right to change pages.");
                text.Add("XBOX CONTROLS:\nThe XBOX controller is the recommended control scheme.\n\nMENU CONTROLS:\nStart - Menu/Pause\nBack - Help Screen\nLeft Stick - Choose\nA - Select\nB - Cancel\n\nBATTLE CONTROLS:\nLeft Stick - Move Character\nDPad - Choose Action\nA - Select Action\nB - Cancel Action\nLB, RB - Switch Character\nY - Show more info when aiming.");
                text.Add("KEYBOARD CONTROLS:\nThey might take a little bit to get used to!\n\nMENU CONTROLS:\nF1 - Menu/Pause\nF2 - Help Screen\nARROW KEYS - Choose\nZ/ENTER - Select\nX/Escape - Cancel\n\nBATTLE CONTROLS:\nWASD - Move Character\nARROW KEYS - Choose Action\nENTER - Select Action\nSPACE/ESCAPE - Cancel Action\nQ, E - Switch Character\nI - Show more info when aiming.");
            } else {
                text.Add("YCOM: Enemy Unlikely\n\nNOTE FROM THE AUTHOR:\n\nThis game is a parody of XCOM - however, XCOM is a bit of a complicated game, and so is YCOM.\n\nUnfortunately, I ran out of time to include a nice tutorial, so I recommend you read this some of this help file before starting.\n\nPress BUTTON1 to start the game.\nPress the WHITE-BUTTON to return to this help file at any time.\n\nPress left or right to change pages.");
                text.Add("ARCADE CONTROLS:\nThis control scheme uses both joysticks for one player. P1 denotes the first set of controls, and P2 denotes the second set.\n\nMENU CONTROLS:\nP1_JOYSTICK - Choose\nP1_BUTTON1- Select\nP1_BUTTON2 - Cancel\n\nBATTLE CONTROLS:\nP1_JOYSTICK - Choose Action\nP1_BUTTON1 - Select Action\nP1_BUTTON2 - Cancel Action\nP1_BUTTON3 - Show more info when aiming.\nP2_JOYSTICK - Move Character\nP2_BUTTON1 - Jump\nP2_BUTTON2/BUTTON3 - Switch Character");
            }
            text.Add("GOAL OF YCOM:\n\nUltimate goal of the game is to defend the earth against alien attacks until you can successfully take down the boss alien.\n\nYou can \"Scan for Activity\" to search for signs of alien abductions. If activity is detected, then you can send soldiers to attack the aliens. If the mission is of \"Boss\" difficulty, then completing the mission wins the game.");
            text.Add("HOW TO LOSE YCOM:\n\nTo perform YCOM activities, you need to have money. Money comes from countries. You can recruit countries to take part in the YCOM project, and then collect income from them.\n\nHowever, all the countries are becoming more panicked from the alien invasion. If a country becomes overcome by panic, the government of the country will collapse and you can never collect income from it again.\n\nIf all countries fall into panic, you will lose.\nYou can manage countries in the situation room.");
            text.Add("BATTLE COMMANDS (1/2):\n\nThe missions are performed as turn-based combat. Each soldier on your team gets to move once per turn. You can move the soldier freely during their turn, and select an icon in the top-right corner to perform that action.\n\nATTACK\n(Crosshair Icon)\n\nAllows you to shoot an enemy. You can only shoot at enemies for which you can establish a line of sight. Press left or right to select the enemy you want shoot. Your chance of hitting is based on a number of conditions. These can be viewed by holding (Y on XBOX, I on KEYBOARD) while aiming.");
            text.Add("BATTLE COMMANDS (2/2):\n\nDASH\n(Arrow Icon)\n\nAllows you to make an extended walk during your turn- but you can't shoot.\n\nOVERWATCH\n(Eye Icon)\n\nEnds your turn, but allows you to take a free shot on your enemy's turn if they come into your line of sight. Overwatch shots take an aim penalty however.\n\nGRENADE\n(Grenade Icon)\n\nLets you throw a grenade to damage multiple enemies and destroy buildings. Each soldier only gets one grenade per mission, so use them wisely!");
            text.Add("CREDITS:\n\nProgrammed and Designed by\nJordan Vale\n\nClearly, this is a rip-off of 'XCOM: Enemy Unknown' - it's an awesome game, much better than this one, so make sure to play it!\n\nFeaturing Music by:\n> composer-one - Battle Music 'Sneaking into the Base'\n> composer-two - Battle Music 'Infiltrate'\n> composer-three - Battle Music 'Surrounded'\n> composer-four - Campaign Music 'The Divide'\n> composer-five - Campaign Music 'Opening Theme 6'\n> composer-six - Campaign Music 'Deep Think'\n> composer-seven - Campaign Music 'Silent Death'\n> composer-eight - Title Music 'Ludium Dare 22' \nEach are from the audio portal on www.newgrounds.com!\nUsed under the Creative Commons license.");
            
            // After the reversal, "right" means a lower index. Update decrements on right and Draw
            // shows text[index - 1] on the right, so pressing right walks forward through the
            // pages in the order they were added.
            text.Reverse();
            // Starts on the first-added page. With 8 pages the index is 7, and the counter in Draw
            // reads (1/8).
            index = text.Count - 1;

            // The wrap width leaves a 16-unit margin on each side, because Draw places the text at
            // x = 16 in the scaled space.
            for (int i = 0; i < text.Count; i++)
                text[i] = ParseText(text[i], TextureBin.MainFont, Engine.SCREEN_WIDTH / 2 - 32);
        }

        /// <summary>
        /// Greedy word wrap: splits on spaces only and keeps adding words to the current line until
        /// the next word would make it wider than width, then ends the line with a newline.
        /// Newlines already in the text stay attached to their word, and MeasureString reports the
        /// widest line of the candidate text. Every word gets a trailing space, so each line and
        /// the result end with a space.
        /// </summary>
        private static string ParseText(string text, SpriteFont font, int width)
        {
            string finishedText = String.Empty;
            string current = String.Empty;

            string[] strs = text.Split(new char[] { ' ' });

            foreach (String str in strs)
            {
                // Example: width 100, current "one two " and str "three", measuring 110 together.
                // "one two \n" is flushed and "three " starts the next line. If current is empty
                // and one word alone is too wide, an empty line is flushed and the word is still
                // placed, running past width.
                if (font.MeasureString(current + str).X > width)
                {
                    finishedText += current + '\n';
                    current = String.Empty;
                }

                current += str + ' ';
            }

            // The loop never flushes the last, unfinished line, so it is appended here.
            return finishedText + current;
        }

        public void Update()
        {
            // Moves offset 10% of the way to zero each frame: 320 becomes 288, then 259.2, so the
            // slide slows as it settles. Because this runs before the key checks, a page change
            // made this frame starts its slide from the full displacement.
            offset += (0-offset) / 10f;

            if (InputWrapper.IsRightTapped())
            {
                // Moves to the page that Draw shows on the right, wrapping from 0 to the last
                // index. The added offset puts that page back near where it was drawn as the right
                // neighbour (16 units to the left of it), and it then slides into the centre.
                index = index > 0 ? index - 1 : text.Count - 1;
                offset += Engine.SCREEN_WIDTH / 2;
            }
            if (InputWrapper.IsLeftTapped())
            {
                // Mirror of the right case: moves to the left neighbour, wrapping from the last
                // index to 0, and starts that page displaced to the left.
                index = index < text.Count - 1 ? index + 1 : 0;
                offset += -Engine.SCREEN_WIDTH / 2;
            }

            if (InputWrapper.IsBackButtonTapped())
            {
                // Only the active room changes here. The page index stays as it is on this
                // instance.
                Engine.Room = Engine.BadProgrammingExtraRoom;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);
            // PointClamp keeps the 2x-scaled bitmap font sharp. Because scaleMatrix is applied,
            // every position below is in scaled units.
            spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.AlphaBlend,
                        SamplerState.PointClamp,
                        DepthStencilState.Default,
                        RasterizerState.CullCounterClockwise, null, scaleMatrix);

            // Current page at the 16-unit margin, shifted by the slide offset.
            spriteBatch.DrawString(TextureBin.MainFont, text[index], Vector2.One * 16 + new Vector2(offset,0), Color.White);

            // The right neighbour is text[index - 1], or the last page when index is 0. It is
            // drawn half a screen plus a 16-unit gap to the right, so it is off screen once offset
            // reaches 0 and only visible during a slide.
            if (index > 0)
                spriteBatch.DrawString(TextureBin.MainFont, text[index - 1], Vector2.One * 16 + new Vector2(offset + Engine.SCREEN_WIDTH / 2 + 16, 0), Color.White);
            else
                spriteBatch.DrawString(TextureBin.MainFont, text[text.Count - 1], Vector2.One * 16 + new Vector2(offset + Engine.SCREEN_WIDTH / 2 + 16, 0), Color.White);


            // The left neighbour is text[index + 1], or page 0 when index is at the end, placed
            // the same distance to the left.
            if (index < text.Count - 1)
                spriteBatch.DrawString(TextureBin.MainFont, text[index + 1], Vector2.One * 16 + new Vector2(offset - Engine.SCREEN_WIDTH / 2 - 16, 0), Color.White);
            else
                spriteBatch.DrawString(TextureBin.MainFont, text[0], Vector2.One * 16 + new Vector2(offset - Engine.SCREEN_WIDTH / 2 - 16, 0), Color.White);

            // Counts from the first-added page: Count - index is 1 at the starting index Count - 1
            // and equals Count at index 0. Under the 2x matrix, Engine.Resolution / 2 maps to
            // Engine.Resolution on screen, and the label is placed 44 units left of and 32 up from
            // it.
            spriteBatch.DrawString(TextureBin.MainFont, "(" + (text.Count - index) + "/" + text.Count + ")", Engine.Resolution / 2 - Vector2.One * 32 - Vector2.UnitX * 12, Color.White);
            
            spriteBatch.End();
        }
    }
}
