/*
 * Runs the headquarters screen between missions, where menu panels built from TextScreen buttons
 * open sub-panels, queue confirmation prompts and change the shared GameStats.Instance data. Each
 * Update first lets the front OverlayWindow prompt take input. Then, while scanning, it advances
 * one in-game day every SCAN_TIME frames through IncrementDay, which ticks dated events and
 * country panic and may offer a mission. Panel input is accepted only when no prompt is queued and
 * no scan is running. Draw renders the pulsing world map, the sweeping scan line with its fading
 * tail, the status screen, the panels and the front prompt, and every purchase goes through
 * RunTransaction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using YCOM.BattleRoomElements;
using YCOM.Rooms;
using YCOM.Support;
using YCOM.HQ.Stats;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS0108
namespace YCOM.HQ
{
    /// <summary>
    /// Keeps only view state (camera, root panel, prompt queue, scan animation); the button
    /// callbacks built here read and change GameStats.Instance at the moment they are invoked.
    /// </summary>
    public class HeadQuatersRoom : IRoom
    {
        public static Color BUTTON_COLOR = new Color(51, 76, 114);
        public static Color OUTLINE_COLOR = Color.CornflowerBlue;
        /// <summary>
        /// The mission currently on offer, or null when there is none. SetMissionAvailable sets it
        /// and the next IncrementDay clears it, so an offer lasts only until one more day passes;
        /// the fire and loadout code also edit its soldier list.
        /// </summary>
        Mission pendingMission = null;

        Camera2D camera;

        public Panel panel;
        /// <summary>
        /// Prompts are handled first in, first out: only prompts[0] is updated and drawn, and later
        /// prompts wait until the ones ahead of them are dismissed.
        /// </summary>
        List<OverlayWindow> prompts;

        StatusScreen infoScreen;

        TextScreen missionButton;
        TextScreen scanButton;

        bool scanning = false;
        /// <summary>
        /// Number of frames per in-game day while scanning; it also caps the length of the scan
        /// line's trail.
        /// </summary>
        const int SCAN_TIME = 30;
        int scanTimer = SCAN_TIME;

        /// <summary>
        /// Horizontal position, in viewport pixels, of the sweep line drawn over the map;
        /// backgroundScanTail keeps its most recent positions, oldest first, for the fading trail.
        /// </summary>
        float backgroundScan = 0;
        List<float> backgroundScanTail = new List<float>();

        string scanButtonNormalText = "Scan for Activity";

        /// <summary>
        /// Gains one dot per scanned day; on the fifth day it is reset, so it shows between zero
        /// and four dots.
        /// </summary>
        string scanningText = "Scanning";
        int scanDots = 0;

        /// <summary>
        /// Phase fed to Math.Sin in Draw to pulse the map colour; it grows by .01 each frame.
        /// </summary>
        float colorGlow = 0;

        /// <summary>
        /// Counts frames since the room was created, so the Intro tutorial fires once, when the
        /// counter passes exactly 100.
        /// </summary>
        int tutorialTimer = 0;

        public HeadQuatersRoom()
        {
            camera = new Camera2D(Engine.Resolution);
            camera.Zoom = 2;
            camera.TopLeftCorner = Vector2.Zero;

            // Root of the panel stack, given the viewport height; every menu level below is pushed
            // onto it with PushNewPanel.
            panel = new Panel(null, (int)camera.CameraViewportSize.Y);

            prompts = new List<OverlayWindow>();

            infoScreen = new StatusScreen();

            // Must run after panel is created, because it adds the top-level buttons to it.
            SetUpMenu();

            List<string> songs = new List<string>() { "deepthink", "divide", "silentdeath", "opening" };
            // The random int is used directly as an index, so this relies on the upper bound
            // passed to GetRandomInt being exclusive.
            SoundBin.PlaySong(songs[MathExtra.GetRandomInt(0, songs.Count)], -1);
        }

        /// <summary>
        /// Builds the top-level buttons in this order: scan, Barracks, Situation Room, Research
        /// Labs, Workshop. The mission button is appended later by SetMissionAvailable.
        /// </summary>
        void SetUpMenu()
        {
            int spacing = (int)camera.CameraViewportSize.Y;

            // The label is not fixed here; Update rewrites scanButton.Text every frame depending
            // on whether a scan is running.
            scanButton = new TextScreen(scanButtonNormalText, () =>
            {
                scanning = true;
                SoundBin.PlaySound("scan");
            });
            panel.AddScreen(scanButton);

            panel.AddScreen(new TextScreen("Barracks", () =>
            {
                Tutorial.Show("Barracks");
                // Each sub-menu is filled when its button is clicked, so the listing matches
                // GameStats at that moment.
                Panel barracksPanel = panel.PushNewPanel();
                barracksPanel.AddScreen(new TextScreen("View Soldiers", () => ViewSoilders()));
                barracksPanel.AddScreen(new TextScreen("Hire New Soldier",
                                                            () =>
                                                            {
                                                                prompts.Add(new OverlayWindow("Are you sure you want to hire a new soldier?\nA new troop takes 3 days to arrive and costs $30.", () =>
                                                                {
                                                                    // Money is taken only when the player confirms. The
                                                                    // recruit is created now but joins Soldiers only
                                                                    // when the DatedEvent fires, and the 3 passed to it
                                                                    // matches the three days promised in the prompt.
                                                                    if (RunTransaction(30))
                                                                    {
                                                                        Soldier newbie = Soldier.CreateNewRecruit();

                                                                        GameStats.Instance.Events.Add(new DatedEvent("Your new recruit, " + newbie.FullName + ", has arrived!",
                                                                            "New solider arrives", 3, () => GameStats.Instance.Soldiers.Add(newbie)));
                                                                    }
                                                                }));
                                                            }));
                barracksPanel.AddScreen(new TextScreen("Unequip All Soldiers",
    () =>
    {
        prompts.Add(new OverlayWindow("Are you sure you want to unequip all items from all soldiers?", () =>
        {
            foreach (Soldier sol in GameStats.Instance.Soldiers)
            {
                // The count is read once because the list shrinks on each pass. Always taking
                // index 0 empties the list without enumerating it while it changes, and each item
                // goes back into the shared inventory.
                int numItems = sol.EquippedItems.Count;
                for (int i = 0; i < numItems; i++)
                {
                    Equippable item = sol.EquippedItems[0];
                    sol.EquippedItems.RemoveAt(0);
                    GameStats.Instance.EquippableItems.Add(item);
                }
            }
        }));
    }
));
            }));

            panel.AddScreen(new TextScreen("Situation Room", () =>
            {
                Tutorial.Show("SituationRoom");
                ListCountries();
            }));

            panel.AddScreen(new TextScreen("Research Labs", () =>
            {
                Tutorial.Show("ResearchLabs");
                Panel research = panel.PushNewPanel();

                // While research runs, only an inert notice is shown (null action); otherwise
                // there is one button per available project, and each project gets this room.
                if (GameStats.Instance.ResearchInProgress)
                    research.AddScreen(new TextScreen("Research currently in progress...", null));
                else
                {
                    foreach (Project localProject in GameStats.Instance.ResearchProjects)
                        research.AddScreen(new TextScreen(localProject.ResearchTitle, () => localProject.ResearchProject(this)));
                    if (GameStats.Instance.ResearchProjects.Count == 0)
                        research.AddScreen(new TextScreen("No research projects available.", null));
                }
            }));

            panel.AddScreen(new TextScreen("Workshop", () =>
            {
                Tutorial.Show("Workshop");
                Panel workshop = panel.PushNewPanel();

                // Same pattern as the research menu, but it uses the build titles and
                // BuildProject.
                foreach (Project localProject in GameStats.Instance.BuildProjects)
                    workshop.AddScreen(new TextScreen(localProject.BuildTitle, () => localProject.BuildProject(this)));
                if (GameStats.Instance.BuildProjects.Count == 0)
                    workshop.AddScreen(new TextScreen("No workshop projects available.", null));
            }));
        }

        /// <summary>
        /// Lists the roster, with soldiers who have unspent promotion points in LawnGreen. Clicking
        /// one opens a detail panel with their stats, equip/unequip, an optional promote button and
        /// a fire button.
        /// </summary>
        void ViewSoilders()
        {
            Panel soldierPanel = panel.PushNewPanel();
            if (GameStats.Instance.Soldiers.Count > 0)
            {
                foreach (Soldier localSoilder in GameStats.Instance.Soldiers)
                {
                    soldierPanel.AddScreen(new TextScreen(localSoilder.FirstName + " " + localSoilder.LastName + " (Lvl " + localSoilder.Level + ")",
                        localSoilder.Points > 0 ? Color.LawnGreen : Color.White,
                            () =>
                            {
                                Panel p2 = panel.PushNewPanel();
                                p2.AddScreen(new SoldierScreen(localSoilder));
                                AddEquipAndUnequipButtonsToPanel(p2, localSoilder);
                                AddPromoteButton(p2, localSoilder);
                                p2.AddScreen(new TextScreen("Fire Soldier", () =>
                                                                        {
                                                                            prompts.Add(new OverlayWindow("Confirm fire " + localSoilder.FirstName + " " + localSoilder.LastName + "?",
                                                                                                        () =>
                                                                                                        {
                                                                                                            // Firing removes the soldier from the roster,
                                                                                                            // removes their list entry by text, restores the
                                                                                                            // empty-roster notice if needed and removes them
                                                                                                            // from any pending mission. It then pops the detail
                                                                                                            // panel. Removing the entry by text relies on
                                                                                                            // FullNameAndLevel matching the label built above.
                                                                                                            GameStats.Instance.Soldiers.Remove(localSoilder);
                                                                                                            soldierPanel.RemoveScreenWithText(localSoilder.FullNameAndLevel);
                                                                                                            if (GameStats.Instance.Soldiers.Count == 0)
                                                                                                                soldierPanel.AddScreen(new TextScreen("You have no soldiers!", null));
                                                                                                            if (pendingMission != null)
                                                                                                                pendingMission.soldiers.Remove(localSoilder);
                                                                                                            panel.PopHighestPanel();
                                                                                                        }));
                                                                        }));
                            }));
                }
            }
            else
                soldierPanel.AddScreen(new TextScreen("You have no soldiers!", null));
        }

        /// <summary>
        /// The order matters: the prompt queue first, then the scan animation and day ticking, then
        /// panel input, which is enabled only when nothing else claims input.
        /// </summary>
        public void Update()
        {
            tutorialTimer++;
            if (tutorialTimer == 100)
                Tutorial.Show("Intro");
            colorGlow += .01f;
            if (prompts.Count > 0)
                if (prompts[0].Update())
                {
                    SoundBin.PlaySound("back");
                    prompts.RemoveAt(0);
                    return;
                }
            if (scanning)
            {
                // The sweep moves 7 px per frame while scanning and 1 px otherwise, wrapping to 0
                // once it passes the viewport width. For example, with a 400 px wide view a scan
                // sweep crosses it in about 58 frames.
                backgroundScan += 7;
                scanButton.Text = scanningText;
            }
            else
            {
                backgroundScan += 1;
                scanButton.Text = scanButtonNormalText;
            }
            if (backgroundScan > camera.CameraViewportSize.X)
                backgroundScan = 0;

            backgroundScanTail.Add(backgroundScan);
            // Keeps at most SCAN_TIME past positions by dropping the oldest, which Draw relies on
            // for the fade.
            if (backgroundScanTail.Count > SCAN_TIME)
                backgroundScanTail.RemoveAt(0);

            infoScreen.Update(false);
            if (scanning)
            {
                // One in-game day passes every SCAN_TIME frames. For example, with 30, a scan that
                // runs 90 frames advances three days and adds three dots.
                scanTimer--;
                if (scanTimer <= 0)
                {
                    scanTimer = SCAN_TIME;
                    IncrementDay();

                    scanningText += ".";
                    scanDots++;
                    if (scanDots == 5)
                    {
                        scanDots = 0;
                        scanningText = "Scanning";
                    }
                }
                // Select or back stops the scan. The return keeps that same tap from reaching
                // panel.Update, which would otherwise run with input enabled now that scanning is
                // false.
                if (InputWrapper.IsSelectButtonTapped() || InputWrapper.IsBackButtonTapped())
                {
                    scanning = false;
                    SoundBin.PlaySound("back");
                    return;
                }
            }
            // Buttons respond only when there is no prompt and no scan in progress.
            panel.Update(prompts.Count <= 0 && !scanning);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.GraphicsDevice.Clear(Color.Black);

            // A single batch uses the camera's translation for everything; PointClamp keeps scaled
            // pixel art sharp.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullCounterClockwise, null, camera.ComputeTranslation());
            Texture2D map = TextureBin.GetTexture("worldMap");
            // The map is centred on the camera position at 3x scale. Its tint swings between half
            // and full CornflowerBlue because (sin + 1) / 2 maps the sine's -1..1 range onto 0..1.
            spriteBatch.Draw(map, camera.Position, null, Color.Lerp(Color.CornflowerBlue * .5f, Color.CornflowerBlue, (float)(Math.Sin(colorGlow) + 1) / 2), 0, new Vector2(map.Width, map.Height) / 2, 3, SpriteEffects.None, 0);

            // Older tail entries sit at lower indices and are fainter. With 30 entries, index 0 is
            // invisible and index 29 is drawn at about 0.48 opacity; the literal 30 equals
            // SCAN_TIME.
            for (int i = 0; i < backgroundScanTail.Count; i++)
                spriteBatch.Draw(TextureBin.Pixel, new Rectangle((int)backgroundScanTail[i], 0, 1, (int)camera.CameraViewportSize.Y), Color.CornflowerBlue * (i / 30f) * .5f);
            spriteBatch.Draw(TextureBin.Pixel, new Rectangle((int)backgroundScan, 0, 1, (int)camera.CameraViewportSize.Y), Color.CornflowerBlue);

            // Anchors the status screen to the top-right corner with an 8 px margin.
            infoScreen.Draw(spriteBatch, new Vector2(camera.CameraViewportSize.X - infoScreen.Width - 8, 8));

            panel.Draw(spriteBatch, Vector2.Zero);

            // The front prompt is drawn last so it sits above the panels.
            if (prompts.Count > 0)
                prompts[0].Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Advances the calendar by one day. Any dated event that completes, or any country whose
        /// panic update reports something, stops the scan so the player can react.
        /// </summary>
        void IncrementDay()
        {
            GameStats.Instance.Days++;
            foreach (DatedEvent evnt in GameStats.Instance.Events)
                if (evnt.IncrementDay(this))
                {
                    // Removal is buffered and applied after the loop, so the event collection is
                    // not changed while it is being enumerated.
                    GameStats.Instance.Events.BufferRemove(evnt);
                    scanning = false;
                }
            GameStats.Instance.Events.ApplyBuffers();

            foreach (Stats.Country country in GameStats.Instance.Countries)
                if (country.UpdatePanic(this))
                    scanning = false;
            // Commits any changes to the country collection that were buffered during the panic
            // updates.
            GameStats.Instance.Countries.ApplyBuffers();

            if (pendingMission == null)
            {
                // A mission is offered when the random roll hits 0 or on any day ending in 9 (9,
                // 19, 29, ...). Either way the alarm prompt appears and the scan stops.
                if (MathExtra.GetRandomInt(0, 7) == 0 || GameStats.Instance.Days % 10 == 9)
                {
                    SoundBin.PlaySound("alarm");
                    prompts.Add(new OverlayWindow("Warning! Alien activity detected!", null));
                    SetMissionAvailable();
                    scanning = false;
                }
            }
            else
            {
                // A mission that was already on offer expires on the next day, and its button is
                // taken off the root panel.
                pendingMission = null;
                panel.RemoveScreen(missionButton);
            }
        }

        /// <summary>
        /// Replaces pendingMission and missionButton with a new offer. The green button opens a
        /// panel showing the mission info, a launch button and a loadout editor.
        /// </summary>
        void SetMissionAvailable()
        {
            pendingMission = new Mission();
            missionButton = new TextScreen("Start Mission",
                                        Color.LawnGreen, () =>
                                        {
                                            Tutorial.Show("Mission");

                                            Panel missionPanel = panel.PushNewPanel();
                                            missionPanel.AddScreen(pendingMission.CreateMissionInfoScreen());
                                            missionPanel.AddScreen(new TextScreen("Launch Mission", LaunchMission));
                                            missionPanel.AddScreen(new TextScreen("Edit Soldier Loadout", ListMissionSoldiers));
                                        });
            panel.AddScreen(missionButton);
        }

        void LaunchMission()
        {
            // Launching needs at least one soldier. The confirmation text differs for the boss
            // battle, and Launch runs only if the player confirms.
            if (pendingMission.soldiers.Count == 0)
                prompts.Add(new OverlayWindow("Cannot start mission without soldiers!", null));
            else
            {
                string prompt = "";
                if (pendingMission.bossBattle)
                {
                    prompt = "This is the boss battle.\nYou should not attempt this mission\nif your soldiers are not well levelled.";
                }
                else
                {
                    prompt = "This is a \"" + pendingMission.difficulty + "\" mission.\nAre you sure you want to accept it?";
                }
                AddPrompt(new OverlayWindow(prompt, () => pendingMission.Launch()));
            }
        }

        /// <summary>
        /// Shows the soldiers already assigned, plus an add button only while the team is below
        /// MaxSoldiersPerMission.
        /// </summary>
        void ListMissionSoldiers()
        {
            Panel missionPanel = panel.PushNewPanel();
            foreach (Soldier localSoldier in pendingMission.soldiers)
                missionPanel.AddScreen(new TextScreen(localSoldier.FullNameAndLevel, localSoldier.Points > 0 ? Color.LawnGreen : Color.White, () => ShowMissionSoilderInfo(localSoldier)));
            if (pendingMission.soldiers.Count < GameStats.Instance.MaxSoldiersPerMission)
            {
                AddSoilderToMissionButton(missionPanel);
            }
        }

        /// <summary>
        /// After a soldier is added, the button removes itself by text and re-adds itself at the
        /// bottom while the cap is not reached, so it always stays last. Popping the top panel
        /// closes the eligible-soldier list and returns to the loadout.
        /// </summary>
        void AddSoilderToMissionButton(Panel p)
        {
            p.AddScreen(new TextScreen("Add Soldier To Mission", Color.Yellow, () =>
            {
                ListEligibleSoldiers((s) =>
                {
                    pendingMission.soldiers.Add(s);
                    p.AddScreen(new TextScreen(s.FullNameAndLevel, () => ShowMissionSoilderInfo(s)));
                    p.RemoveScreenWithText("Add Soldier To Mission");
                    panel.PopHighestPanel();
                    if (pendingMission.soldiers.Count < GameStats.Instance.MaxSoldiersPerMission)
                        AddSoilderToMissionButton(p);
                });
            }));
        }

        /// <summary>
        /// Add TextScreens to this panel relating to equipping and unequipping gear
        /// </summary>
        void AddEquipAndUnequipButtonsToPanel(Panel p2, Soldier localSoilder)
        {
            // Equipping is refused once EquippedItems reaches MaxItems; the item picked is moved
            // from the shared inventory to the soldier.
            p2.AddScreen(new TextScreen("Equip Soldier", () =>
            {
                //if there is space to equip something
                if (localSoilder.EquippedItems.Count < localSoilder.MaxItems)
                {
                    ListEquippables(equip =>
                    {
                        GameStats.Instance.EquippableItems.Remove(equip);
                        localSoilder.EquippedItems.Add(equip);
                    });
                }
                else
                    prompts.Add(new OverlayWindow("This solder is already carrying too many items.", null));
            }));
            p2.AddScreen(new TextScreen("Unequip Soldier", () =>
            {
                // Returns all of this soldier's items to the shared inventory, using the same
                // front-removal loop as Unequip All.
                int numItems = localSoilder.EquippedItems.Count;
                for (int i = 0; i < numItems; i++)
                {
                    Equippable item = localSoilder.EquippedItems[0];
                    localSoilder.EquippedItems.RemoveAt(0);
                    GameStats.Instance.EquippableItems.Add(item);
                }
            }));
        }

        void ShowMissionSoilderInfo(Soldier s)
        {
            Panel p3 = panel.PushNewPanel();

            p3.AddScreen(new SoldierScreen(s));

            p3.AddScreen(new TextScreen("Remove Soldier from Mission", () =>
                                {
                                    // Removing a soldier pops this panel and deletes their loadout
                                    // entry. The add button is restored only when the count has
                                    // just dropped from the cap: with a cap of 4, going from 4 to
                                    // 3 re-adds it, but going from 3 to 2 does not, since it is
                                    // already there.
                                    pendingMission.soldiers.Remove(s);
                                    panel.PopHighestPanel();
                                    p3.ParentPanel.RemoveScreenWithText(s.FullNameAndLevel);
                                    if (pendingMission.soldiers.Count == GameStats.Instance.MaxSoldiersPerMission - 1)
                                        AddSoilderToMissionButton(p3.ParentPanel);
                                }));

            AddEquipAndUnequipButtonsToPanel(p3, s);

            AddPromoteButton(p3, s);
        }

        void ListEligibleSoldiers(Action<Soldier> actionOnSoldier)
        {
            Panel soldierPanel = panel.PushNewPanel();
            // Works on a copy so that excluding assigned soldiers leaves the real roster
            // untouched.
            var possibleSoldiers = new List<Soldier>(GameStats.Instance.Soldiers);
            possibleSoldiers.RemoveAll((s) => pendingMission.soldiers.Contains(s));
            foreach (Soldier localSoldier in possibleSoldiers)
                soldierPanel.AddScreen(new TextScreen(localSoldier.FullNameAndLevel, () => { actionOnSoldier(localSoldier); }));
            if (possibleSoldiers.Count == 0)
                soldierPanel.AddScreen(new TextScreen("No soldiers available!", null));
        }
        /// <summary>
        /// The selection is two panels deep, a list and then an info screen. Confirming runs the
        /// callback and pops both panels, returning to the soldier's panel.
        /// </summary>
        void ListEquippables(Action<Equippable> actionOnSelect)
        {
            Panel equippablesPanel = panel.PushNewPanel();
            foreach (Equippable elocal in GameStats.Instance.EquippableItems)
            {
                equippablesPanel.AddScreen(new TextScreen(elocal.Name, () =>
                {
                    Panel p2 = panel.PushNewPanel();
                    p2.AddScreen(new InfoScreen(new List<InfoLine>
                                                                                        {
                                                                                            new InfoLine(elocal.Name),
                                                                                            new InfoLine(elocal.Description, Color.White, TextureBin.SmallFont, 0),
                                                                                        },
                                                                            () =>
                                                                            {
                                                                                actionOnSelect(elocal);
                                                                                panel.PopHighestPanel();
                                                                                panel.PopHighestPanel();
                                                                            }));
                }));
            }
            if (GameStats.Instance.EquippableItems.Count == 0)
                equippablesPanel.AddScreen(new TextScreen("No items available!", null));
        }

        void AddPromoteButton(Panel startPanel, Soldier soldier)
        {
            // The button appears only while the soldier has points. Each upgrade message is built
            // when the promote panel opens; for example, with Health 5 the text says "upgraded to
            // 6".
            if (soldier.Points > 0)
                startPanel.AddScreen(new TextScreen("Promote Soldier", Color.LawnGreen, () =>
                {
                    Panel levelPanel = panel.PushNewPanel();
                    levelPanel.AddScreen(new TextScreen("+1 Health (1 Point)", TryPromote(1, soldier, soldier.FullName + "'s health has been upgraded to " + (soldier.Health + 1) + ".", () => soldier.Health++)));
                    levelPanel.AddScreen(new TextScreen("+5 Aim (1 Point)", TryPromote(1, soldier, soldier.FullName + "'s aim has been upgraded to " + (soldier.Aim + 5) + ".", () => soldier.Aim += 5)));
                    levelPanel.AddScreen(new TextScreen("+10 Patience (1 Point)", TryPromote(1, soldier, soldier.FullName + "'s patience has been upgraded to " + (soldier.Patience + 10) + ".", () => soldier.Patience += 10)));
                    levelPanel.AddScreen(new TextScreen("+1 Attack (2 Points)", TryPromote(2, soldier, soldier.FullName + "'s attack has been upgraded to " + (soldier.BaseAttack + 1) + ".", () => soldier.BaseAttack += 1)));

                    // Unactivated bonuses ask for confirmation first. Paying for one moves it from
                    // UnactivatedBonus to Bonuses.
                    foreach (SoldierBonus localB in soldier.UnactivatedBonus)
                        levelPanel.AddScreen(new TextScreen(localB.ButtonString, () => AddPrompt(new OverlayWindow(localB.PromptString, TryPromote(localB.Cost, soldier, localB.GetString,
                                                                                                 () =>
                                                                                                 {
                                                                                                     soldier.UnactivatedBonus.Remove(localB);
                                                                                                     soldier.Bonuses.Add(localB);
                                                                                                 })))));
                }));
        }

        /// <returns>An Action that handles soldier upgrades: deducting points, invoking result, etc.</returns>
        Action TryPromote(int cost, Soldier soldier, string prompt, Action result)
        {
            // Returns a deferred action, so the point check happens on click. On success it
            // deducts the cost, applies the change, queues the message and pops the promote panel.
            return () =>
            {
                //if the soldier has enough points, continue
                if (soldier.Points >= cost)
                {
                    soldier.Points -= cost;
                    result();
                    AddPrompt(new OverlayWindow(prompt, null));
                    Panel previousLevelPanel = panel.PopHighestPanel();
                    // Once points are spent, this climbs the ParentPanel chain to remove Promote
                    // from the soldier panel and set the soldier's list entry back to white. It
                    // assumes the promote panel sits two levels above the list panel. For example,
                    // with 2 points, buying +1 Attack leaves 0 and triggers this.
                    if (soldier.Points <= 0)
                    {
                        previousLevelPanel.ParentPanel.RemoveScreenWithText("Promote Soldier");
                        previousLevelPanel.ParentPanel.ParentPanel.GetScreenWithText(soldier.FullNameAndLevel).MyColor = Color.White;
                    }
                }
                else
                {
                    AddPrompt(new OverlayWindow("This soilder does not have enough promotion points!", null));
                }
            };
        }

        void ListCountries()
        {
            Panel countriesPanel = panel.PushNewPanel();
            // Negating CompareTo sorts participating countries (true) ahead of the others.
            GameStats.Instance.Countries.Sort((c1, c2) => -c1.Participating.CompareTo(c2.Participating));
            foreach (Stats.Country localC in GameStats.Instance.Countries)
            {
                // Panic maps to the lerp amount as (Panic - 50) / 50. For example, panic 75 gives
                // 0.5, halfway from white to red, and non-participating countries use gray to dark
                // red instead.
                Color lerpPanicColor = Color.Lerp(Color.White, Color.Red, (localC.Panic - 50) / 50f);
                if (!localC.Participating)
                    lerpPanicColor = Color.Lerp(Color.Gray, Color.DarkRed, (localC.Panic - 50) / 50f);
                countriesPanel.AddScreen(new TextScreen(localC.Name, lerpPanicColor, () =>
                {
                    Panel p2 = panel.PushNewPanel();
                    p2.AddScreen(new YCOM.HQ.Stats.CountryScreen(localC));

                    // present additional buttons
                    if (localC.Participating)
                        p2.AddScreen(new TextScreen("Launch Advertising Campaign", () =>
                                                            {
                                                                AddPrompt(new OverlayWindow("Confirm \"Launch Advertising Campaign?\"\n> Is your country in a panic? If so - WHY?!\n> Keep citizens calm by lying to them!\n> Costs 100$.",
                                                                                                () =>
                                                                                                {
                                                                                                    // After paying 100, panic is reduced and the
                                                                                                    // country's entry in the list panel is reset to
                                                                                                    // white.
                                                                                                    if (RunTransaction(100))
                                                                                                    {
                                                                                                        localC.ReducePanic(100);
                                                                                                        var countryScreen = p2.ParentPanel.GetScreenWithText(localC.Name);
                                                                                                        if (countryScreen != null)
                                                                                                            countryScreen.MyColor = Color.White;
                                                                                                    }
                                                                                                }));
                                                            }));
                    else if (!localC.RecruitmentStarted)
                        p2.AddScreen(new TextScreen("Recruit for YCOM", () =>
                        {
                            AddPrompt(new OverlayWindow("Confirm \"Recruit for YCOM?\"\n> Recruit a country to collect its income.\n> Recruiting also lowers country panic.\n> After recruiting, panic rises more quickly.\n> Costs 200$ and takes 5 days.",
                                                            () =>
                                                            {
                                                                if (RunTransaction(200))
                                                                {
                                                                    // The flag is set at once, so the recruit button is
                                                                    // not offered again during the five days before the
                                                                    // event makes the country participate and lowers its
                                                                    // panic.
                                                                    localC.RecruitmentStarted = true;
                                                                    GameStats.Instance.Events.Add(new DatedEvent(localC.Name + " has been recruited!", "Recruit " + localC.Name, 5, () =>
                                                                                                                    {
                                                                                                                        localC.ReducePanic(100);
                                                                                                                        localC.Participating = true;
                                                                                                                    }));
                                                                }
                                                            }));
                        }));
                }));
            }
            // Shown only when the country list is empty.
            if (GameStats.Instance.Countries.Count == 0)
                countriesPanel.AddScreen(new TextScreen("LAWL THEY'RE ALL GONE.", null));
        }

        /// <summary>
        /// Money is deducted only when the balance covers the cost; equal amounts pass, so 30
        /// dollars buys a 30-dollar recruit and leaves 0. Otherwise a prompt is queued and false is
        /// returned, and callers skip their effect.
        /// </summary>
        public bool RunTransaction(int money)
        {
            // lulz is there enough money for this,
            // if yes: proceed. else: show prompt
            if (GameStats.Instance.Money >= money)
            {
                GameStats.Instance.Money -= money;
                return true;
            }
            else
                AddPrompt(new OverlayWindow("You are too poor.", null));
            return false;
        }

        /// <summary>
        /// Appends to the prompt queue, so the new prompt shows only after any earlier prompts are
        /// dismissed.
        /// </summary>
        public void AddPrompt(OverlayWindow prompt)
        {
            prompts.Add(prompt);
        }
    }
}
