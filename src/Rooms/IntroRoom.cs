/*
 * Plays a typewriter-style introduction: script entries are revealed one character every two
 * updates into the last on-screen line. "[PAUSE]n" entries set a delay of n updates before the
 * next line, and only the newest 13 lines are kept. Select finishes the current entry at once;
 * after the script runs out, Select calls onFinish, and Back calls it at any time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.HQ;
using YCOM.Support;

namespace YCOM.Rooms
{
    internal class IntroRoom : IRoom
    {
        /// <summary>
        /// The finish action swaps Engine.Room for a new HeadQuatersRoom.
        /// </summary>
        public static IntroRoom ConstructIntroductionRoom()
        {
            var list = new List<string>
            {
                "It is the year 3037.\n",
                "[PAUSE]70",
                "Mysterious abductions have occured around the globe.\n",
                "[PAUSE]70",
                "Aliens are infiltrating and terrorizing our citizens...",
                "[PAUSE]30",
                "They are performing human experiments...",
                "[PAUSE]30",
                "Stealing our natural resources...",
                "[PAUSE]30",
                "And in general are just acting like major assholes.\n\n",
                "[PAUSE]70",
                "As the leader of the new YCOM anti-alien defense force,",
                "It is up to you to build an elite team of soliders to combat the aliens",
                "and destroy their leader when he rears his ugly head.\n",
                "[PAUSE]50",
                "The fate of the world is on your shoulders...",
                "[PAUSE]50",
                "So stop slouching GODDAMMIT!"
            };

            return new IntroRoom(() => Engine.Room =
                new HeadQuatersRoom(), list);
        }



        private Action onFinish;
        private List<string> info;

        private List<string> onScreen = new List<string>();
        /// <summary>
        /// Starts at 1, so the first update types straight away.
        /// </summary>
        private int counter = 1;

        public IntroRoom(Action onFinish, List<string> info)
        {
            this.info = info;
            this.onFinish = onFinish;

            // The single empty line that typed characters are appended to.
            onScreen.Add("");
            SoundBin.FadeOutMusic();
        }

        public void Update()
        {
            if (info.Count > 0)
            {
                if (InputWrapper.IsSelectButtonTapped())
                {
                    // Dumps the rest of the entry and zeroes counter, so the same update takes the
                    // else branch and moves to the next entry.
                    onScreen[onScreen.Count - 1] += info[0];
                    info[0] = "";
                    counter = 0;
                }

                counter--;
                if (counter <= 0)
                {
                    // Example: counter 2 types one character every two updates; "[PAUSE]70" below
                    // instead waits 70 updates.
                    counter = 2;
                    SoundBin.PlaySound("type");

                    if (info[0].Length > 0)
                    {
                        onScreen[onScreen.Count - 1] += info[0][0];
                        info[0] = info[0].Substring(1);
                    }
                    else
                    {
                        info.RemoveAt(0);

                        if (info.Count > 0)
                        {
                            onScreen.Add("");

                            // A pause entry is consumed right after its empty line is added, so
                            // its text is never shown.
                            if (info[0].StartsWith("[PAUSE]"))
                            {
                                counter = int.Parse(info[0].Substring(7));
                                info.RemoveAt(0);
                            }
                        }

                        // Trimmed after each new line, which keeps at most 13 lines on screen.
                        if (onScreen.Count > 13)
                            onScreen.RemoveAt(0);
                    }
                }
            }
            else //Done!
            {
                if (InputWrapper.IsSelectButtonTapped())
                {
                    onFinish();
                }
            }

            if (InputWrapper.IsBackButtonTapped())
                onFinish();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);

            var pos = Vector2.One * 32;

            foreach (string t in onScreen)
            {
                // Measured at scale 2 to match the draw, so each line moves down by 4 pixels plus
                // its full height, including any embedded newlines.
                var size = TextureBin.MainFont.MeasureString(t) * 2;
                spriteBatch.DrawString(TextureBin.MainFont, t, pos, Color.White, 0, Vector2.Zero, 2, 0, 0);
                pos.Y += 4 + size.Y;
            }

            spriteBatch.End();
        }
    }
}
