/*
 * Runs the title screen: a drifting starfield, a title that fades in and slides up, and a main
 * menu that opens campaign, versus and option submenus. The same room also serves as a pause menu
 * when built in resume mode. Update first waits for a select press, then sends input to either the
 * main menu or the open submenu. It also moves submenuAmount toward 1 or 0. Draw uses
 * submenuAmount to tilt and shrink the main scene while the submenu layer settles in over a dimmed
 * backdrop. lastSubmenu keeps a closed submenu visible while it fades out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using YCOM.Support;

using YCOM.Room;
using YCOM.Rooms;
using YCOM.BattleRoomElements;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace YCOM.Rooms {
    public class TitleRoom : IRoom {
        private const float OFFSET_AMOUNT = -180f;

        private Submenu menu;
        private bool resumeMenu;

        /// <summary>
        /// The song restarts only for a fresh title screen, so resuming from pause leaves the
        /// current music playing.
        /// </summary>
        public TitleRoom(bool resume) {
            if (!resume)
                SoundBin.PlaySong("ludium", -1);
            resumeMenu = resume;

            List<string> names = GenerateMainMenuItemList();
            List<System.Action> actions = GenerateMainMenuActionList();

            // Names and actions must be edited identically because Submenu pairs them by index.
            // Play Campaign and Play Versus become RESUME GAME and Exit becomes END GAME, leaving
            // RESUME GAME, Options, Help, END GAME.
            if (resume) {
                names.RemoveAt(0);
                names.RemoveAt(0);
                actions.RemoveAt(0);
                actions.RemoveAt(0);
                names.Insert(0, "RESUME GAME");
                actions.Insert(0, () => {
                    Engine.Room = Engine.PausedRoom;
                });
                names.RemoveAt(names.Count - 1);
                actions.RemoveAt(actions.Count - 1);
                names.Add("END GAME");
                // END GAME restarts the song and swaps in a fresh full main menu; the room itself
                // stays this instance, with resumeMenu unchanged.
                actions.Add(() => {
                    SoundBin.PlaySong("ludium", -1);
                    menu = new Submenu(GenerateMainMenuItemList(), GenerateMainMenuActionList(), Engine.Resolution / 2f + Vector2.UnitY * 145);
                });
                // Skips the intro in resume mode: the menu takes input at once and the title sits
                // at its final offset, fully faded in.
                offsetMove = true;
                offset = OFFSET_AMOUNT;
                amount = 1;
                increaseAmount = 0.01f;
            }

            for (int i = 0; i < 100; i++)
                stars.Add(new Star());

            // The main menu is centred 145 pixels below the screen centre, below where the title
            // comes to rest.
            menu = new Submenu(names, actions, Engine.Resolution / 2f + Vector2.UnitY * 145);
            // Without this, items start at staggered negative amounts and fade in; in resume mode
            // they appear fully shown at once.
            if (resume) {
                foreach (var item in menu.items)
                    item.amount = 1;
            }
        }

        /// <summary>
        /// Labels show each setting's current state through bool.ToString, so they read True or
        /// False.
        /// </summary>
        public string MusicMenuString() {
            return "MUSIC: " + (!MediaPlayer.IsMuted);
        }

        public string ShootMenuString() {
            return "SHOOT-STATS: " + Engine.ShowInfoDuringAttack;
        }

        public string ControllerMenuString() {
            return "USE CONTROLLER HUD: " + Engine.UsingController;
        }

        public string FullscreenMenuString() {
            return "FULLSCREEN: " + Engine.Fullscreen;
        }

        public string TutorialMenuString() {
            return "SHOW TUTORIAL: " + Tutorial.TutorialsActivated;
        }

        public string DifficultyMenuString() {
            return "DIFFICULTY: " + HQ.Stats.Constants.Settings.GameDifficulty;
        }

        #region Menu descriptions
        public List<string> GenerateMainMenuItemList() {
            return new List<string> {
                "Play Campaign",
                "Play Versus",
                "Options",
                "Help",
                "Exit"
            };
        }

        /// <summary>
        /// The lambda captures mapName, so each versus entry opens its own map, with tutorials
        /// switched off first.
        /// </summary>
        public System.Action CreateVersusAction(string mapName) {
            return delegate {
                Tutorial.TutorialsActivated = false;
                Engine.Room = new VersusRoom(mapName);
            };
        }

        /// <summary>
        /// The order must match GenerateMainMenuItemList, since Submenu runs the action at the
        /// highlighted index.
        /// </summary>
        public List<System.Action> GenerateMainMenuActionList() {
            return new List<System.Action> {
                delegate {// Play campaign
                    // Setting the submenu field is enough to open it: Update then sends input to
                    // it and animates submenuAmount up.
                    submenu = new Submenu(
                        new List<string> {
                            "Play With Keyboard",
                            "Play With 360 Controller"
                        },
                        new List<System.Action> {
                            delegate {
                                Engine.UsingController = false;
                                Engine.Room = IntroRoom.ConstructIntroductionRoom();
                            },
                            delegate {
                                Engine.UsingController = true;
                                Engine.Room = IntroRoom.ConstructIntroductionRoom();
                            }
                        },
                        Engine.Resolution / 2);
                },
                delegate {// Play Versus
                    submenu = new Submenu(
                        new List<string> {
                            "3-3 Blitz Map",
                            "4-4 Small Map",
                            "5-5 Large Map",
                            "6-6 Larger Map",
                            "6-6 Labyrinth Map"
                        },
                        new List<System.Action> {
                            CreateVersusAction("versus3v3.map"),
                            CreateVersusAction("versus4v4.map"),
                            CreateVersusAction("versus5v5.map"),
                            CreateVersusAction("versus6v6.map"),
                            CreateVersusAction("labyrinth.map")
                        },
                        Engine.Resolution / 2);
                },
                delegate {// Options
                    submenu = new Submenu(
                        new List<string> {
                            MusicMenuString(),
                            ShootMenuString(),
                            ControllerMenuString(),
                            FullscreenMenuString(),
                            TutorialMenuString(),
                            DifficultyMenuString()
                        },
                        new List<System.Action> {
                            delegate {
                                MediaPlayer.IsMuted = !MediaPlayer.IsMuted;
                                submenu.items[0].name = MusicMenuString();
                            },
                            delegate {
                                Engine.ShowInfoDuringAttack = !Engine.ShowInfoDuringAttack;
                                submenu.items[1].name = ShootMenuString();
                            },
                            delegate {
                                Engine.UsingController = !Engine.UsingController;
                                submenu.items[2].name = ControllerMenuString();
                            },
                            delegate {
                                Engine.Fullscreen = !Engine.Fullscreen;
                                submenu.items[3].name = FullscreenMenuString();
                                #region Changes the selectable menu items
                                // Outside resume mode, the main menu is rebuilt from
                                // Engine.Resolution, which also resets its fade-in values.
                                if (!resumeMenu) {
                                    menu = new Submenu(GenerateMainMenuItemList(), GenerateMainMenuActionList(), Engine.Resolution / 2f + Vector2.UnitY * 145);
                                    resumeMenu = false;
                                }
                                #endregion
                            },
                            delegate {
                                Tutorial.TutorialsActivated = !Tutorial.TutorialsActivated;
                                submenu.items[4].name = TutorialMenuString();
                            },
                            delegate {
                                HQ.Stats.Constants.ToggleGameDifficulty();
                                submenu.items[5].name = DifficultyMenuString();
                            },
                        },
                        Engine.Resolution / 2);
                },
                delegate {// Help
                    Engine.BadProgrammingExtraRoom = Engine.Room;
                    Engine.Room = Engine.HelpRoom;
                },
                delegate {// Exit
                    Engine.engineInstance.Exit();
                },
            };
        }
        #endregion

        #region Submenu classes
        /// <summary>
        /// amount is fade-in progress, and it may start negative to stagger items. Index 3 starts
        /// at -0.3, needs 50 updates at 0.006 to reach 0, then about 167 more to reach 1.
        /// SmoothStep clamps, so a negative amount draws invisible.
        /// </summary>
        class MenuItem {
            public string name;
            Vector2 position;
            public float amount;
            bool on;
            float angle = 0;

            public MenuItem(string name, Vector2 position, float amount = 0) {
                this.name = name;
                this.position = position;
                this.amount = amount;
            }

            /// <summary>
            /// angle advances only while the item is selected, so the sideways wobble resumes where
            /// it stopped.
            /// </summary>
            internal void Update(bool inputOn) {
                on = inputOn;

                if (amount < 1)
                    amount += 0.006f;

                if (on)
                    angle += 0.04f;
            }

            internal void Draw(SpriteBatch spriteBatch, float extraAlpha) {
                var font = TextureBin.TitleFont;
                float amountS = MathHelper.SmoothStep(0, 1, amount);
                // The origin is half the measured text size, so the text is centred on position
                // and scales about its centre.
                Vector2 origin = font.MeasureString(name);
                spriteBatch.DrawString(
                    font, name,
                    position + (on ? 10 * (float)System.Math.Sin(angle) * Vector2.UnitX : Vector2.Zero),
                    (on ? Color.CornflowerBlue : Color.White) * amountS * extraAlpha, 0,
                    origin / 2,
                    MathHelper.Lerp(2, 3, amountS) + (on ? 0.4f : 0),
                    SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Items are laid out vertically SEP pixels apart and centred on the given point. With 5
        /// items the first sits 110 above the centre and the last 110 below. With 4 items the
        /// offsets are ±82.5 and ±27.5.
        /// </summary>
        class Submenu {
            const int SEP = 55;
            public List<MenuItem> items = new List<MenuItem>();
            int menuItem = 0;
            public List<System.Action> actions;

            public Submenu(List<string> inputItems, List<System.Action> actions, Vector2 center) {
                this.actions = actions;

                center -= Vector2.UnitY * (inputItems.Count - 1) / 2 * SEP;

                for (int i = 0; i < inputItems.Count; i++) {
                    items.Add(new MenuItem(inputItems[i], center, i * -0.1f));
                    center += Vector2.UnitY * SEP;
                }
            }

            /// <summary>
            /// The select action runs before navigation, so it acts on the item that was
            /// highlighted when the press came. The index is kept between 0 and Count-1.
            /// </summary>
            public void Update() {

                if (InputWrapper.IsSelectButtonTapped())
                    actions[menuItem]();

                if (InputWrapper.IsUpTapped() && menuItem > 0)
                    menuItem--;

                if (InputWrapper.IsDownTapped() && menuItem < items.Count - 1)
                    menuItem++;


                for (int i = 0; i < items.Count; i++)
                    items[i].Update(menuItem == i);
            }

            public void Draw(SpriteBatch spriteBatch, float extraAlpha) {
                foreach (var item in items)
                    item.Draw(spriteBatch, extraAlpha);
            }
        }
        #endregion

        /// <summary>
        /// A single raw random value sets both size and brightness: size is raw*4+2 and alpha is
        /// raw+0.3, capped at 1. A raw value of 0.5 gives size 4 and alpha 0.8, so larger stars are
        /// brighter.
        /// </summary>
        class Star {
            Vector2 position;
            float size;
            float alpha;
            Vector2 velocity;

            public Star() {
                position = new Vector2(MathExtra.GetRandomFloat(), MathExtra.GetRandomFloat()) * Engine.Resolution;
                alpha = MathExtra.GetRandomFloat();
                size = alpha * 4 + 2;
                alpha = System.Math.Min(1, alpha + 0.3f);
                velocity = new Vector2(MathExtra.GetRandomFloat() * 3 + 1, 0);
            }

            public void Update() {
                position += velocity;
                // A star that passes the right edge reappears just off the left edge at its same
                // height and speed.
                if (position.X > Engine.Resolution.X)
                    position.X = -5;
            }

            internal void Draw(SpriteBatch spriteBatch, float extraAlpha) {
                spriteBatch.Draw(TextureBin.Pixel, position, null, Color.White * alpha * extraAlpha, 0, Vector2.Zero, size, SpriteEffects.None, 0);
            }
        }

        #region Main Variables
        /// <summary>
        /// amount drives the title fade, offset its vertical shift, and offsetMove whether the menu
        /// is active.
        /// </summary>
        List<Star> stars = new List<Star>();

        int timer = 0;
        float amount = 0;

        float offset = 0;
        bool offsetMove = false;
        float increaseAmount = 0.005f;

        float submenuAmount = 0;
        Submenu submenu = null;
        Submenu lastSubmenu = null;
        #endregion

        #region Main Methods
        public void Update() {
            timer++;
            // The title begins fading in after 50 updates. At 0.005 per update it takes 200 more
            // to reach full strength.
            if (timer >= 50 && amount < 1)
                amount += increaseAmount;

            if (offsetMove) {
                // The offset eases toward -180 by 1/32 of the remaining distance each update; from
                // 0 the first step is -5.625.
                offset += (OFFSET_AMOUNT - offset) / 32;

                // Only one menu receives input at a time. Going back keeps the closed submenu in
                // lastSubmenu so Draw can fade it out.
                if (submenu == null) {
                    menu.Update();
                } else {
                    submenu.Update();

                    if (InputWrapper.IsBackButtonTapped()) {
                        lastSubmenu = submenu;
                        submenu = null;
                    }
                }
            } else {
                // Before the first select, only the title and stars respond. The press that starts
                // the slide is not passed to the menu, because menu.Update runs only in the other
                // branch.
                if (InputWrapper.IsSelectButtonTapped())
                    offsetMove = true;
            }


            // Updates the submenu moving off screen
            if (submenu == null && submenuAmount > 0) {
                // At 0.008 per update, a full open or close of the submenu takes 125 updates; the
                // clamp stops overshoot.
                submenuAmount -= 0.008f;
                if (submenuAmount < 0)
                    submenuAmount = 0;
            }

            // Updates the submenu moving on screen
            if (submenu != null && submenuAmount < 1) {
                submenuAmount += 0.008f;
                if (submenuAmount > 1)
                    submenuAmount = 1;
            }

            foreach (var star in stars)
                star.Update();
        }

        public void Draw(SpriteBatch spriteBatch) {
            // The translations shift the pivot for the rotations and scaling to a quarter of the
            // resolution. As the submenu opens, the main scene tilts and shrinks to 0.35. The last
            // scale zeroes z, so only the projected X and Y of the rotated sprites remain.
            float submenuAmountS = MathHelper.SmoothStep(0, 1, submenuAmount);
            Matrix matrix =
                Matrix.CreateTranslation(new Vector3(-Engine.Resolution / 4, 0)) *
                Matrix.CreateRotationZ(MathHelper.Lerp(0, -0.2f, submenuAmountS)) *
                Matrix.CreateRotationY(MathHelper.Lerp(0, 0.4f, submenuAmountS)) *
                Matrix.CreateRotationX(MathHelper.Lerp(0, 0.4f, submenuAmountS)) *
                Matrix.CreateScale(MathHelper.Lerp(1, 0.35f, submenuAmountS)) *
                Matrix.CreateTranslation(new Vector3(Engine.Resolution / 4, 0)) *
                Matrix.CreateScale(1,1,0);

            spriteBatch.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, matrix);

            foreach (var star in stars)
                star.Draw(spriteBatch, 1);
            menu.Draw(spriteBatch, 1);

            float amountS = MathHelper.SmoothStep(0, 1, amount);
            Texture2D title = TextureBin.GetTexture("title");
            // The source rectangle's width grows with amountS, revealing the title from left to
            // right as it fades in and grows from scale 3 to 4.
            spriteBatch.Draw(title, Engine.Resolution / 2 + Vector2.UnitY * offset, new Rectangle(0, 0, (int)(title.Width * amountS), title.Height), Color.White * amountS, 0, new Vector2(title.Width, title.Height) / 2, MathHelper.Lerp(3, 4, amountS), SpriteEffects.None, 0);
            spriteBatch.End();

            if (submenuAmount > 0) {
                spriteBatch.Begin();
                // The overlay darkens the main scene by up to 70% as the submenu opens.
                spriteBatch.Draw(TextureBin.Pixel, new Rectangle(0, 0, Engine.SCREEN_WIDTH, Engine.SCREEN_HEIGHT), Color.Black * (0.7f * submenuAmountS));
                spriteBatch.End();

                // minusSubAmount falls from 1 to 0 as submenuAmount rises. The submenu layer
                // therefore starts enlarged to 1.7 and tilted the opposite way, and reaches an
                // identity transform when fully open.
                float minusSubAmount = MathHelper.SmoothStep(1, 0, submenuAmount);
                matrix =
                    Matrix.CreateTranslation(new Vector3(-Engine.Resolution / 4, 0)) *
                    Matrix.CreateRotationZ(MathHelper.Lerp(0, 0.3f, minusSubAmount)) *
                    Matrix.CreateRotationY(MathHelper.Lerp(0, -0.3f, minusSubAmount)) *
                    Matrix.CreateRotationX(MathHelper.Lerp(0, -0.3f, minusSubAmount)) *
                    Matrix.CreateScale(MathHelper.Lerp(1, 1.7f, minusSubAmount)) *
                    Matrix.CreateTranslation(new Vector3(Engine.Resolution / 4, 0)) *
                    Matrix.CreateScale(1, 1, 0);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, matrix);
                // Stars are drawn again inside the submenu layer, fading in with it, so the tilted
                // layer keeps a starfield behind it.
                foreach (var star in stars)
                    star.Draw(spriteBatch, MathHelper.Lerp(0, 1, submenuAmountS));

                if (submenu != null)
                    submenu.Draw(spriteBatch, submenuAmountS);
                else if (lastSubmenu != null)
                    lastSubmenu.Draw(spriteBatch, submenuAmountS * submenuAmountS);
                spriteBatch.End();
            }
        }
        #endregion
    }
}
