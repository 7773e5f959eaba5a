/*
 * Runs the player-controlled soldier in a turn-based battle room: each frame RunAI reads input and
 * acts according to the current mode. Walk mode moves the soldier and cycles an action bar, shoot
 * mode cycles the enemies in sight, and grenade mode steers a target point kept within a fixed
 * radius. Chosen actions are usually wrapped in a Confirm, and while one is pending RunAI handles
 * only select (run it) or back (drop it). Movement is bounded by walkingSet: leaving it snaps the
 * soldier back and sets a backup point it is pulled toward over later frames. DrawHUDInfo and Draw
 * render the stats panel, shot odds, action bar or confirmation dialog, and world-space markers
 * from this same shared state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using YCOM.BattleRoomElements;
using YCOM.BattleRoomElements.BattleEvents;
using YCOM.HQ.Stats;
using YCOM.Rooms;
using YCOM.Support;

namespace YCOM.Entities
{
    public class Player : LivingEntity
    {
        /// <summary>
        /// Pixel distance within which the backup point counts as reached; it also sets the retreat
        /// step, since each frame moves 1/(2*4) = 1/8 of the remaining offset.
        /// </summary>
        private const float BACKUP_THRESH = 4;
        /// <summary>
        /// Grenade range in tiles; multiplied by room.TILE_SIZE to get the pixel radius that
        /// grenadeSelector is clamped to.
        /// </summary>
        private const float MAX_GRENADE_DIST = 8;


        #region Nested

        /// <summary>
        /// One entry of the action bar; name is matched when the Grenade entry is removed after a
        /// throw.
        /// </summary>
        private class ActionIcon
        {
            public string name;
            public Texture2D icon;
            public Action action;

            public ActionIcon(string name, Texture2D icon, Action action)
            {
                this.name = name;
                this.icon = icon;
                this.action = action;
            }

        }

        /// <summary>
        /// A pending action waiting for the select button; animation eases from 0 toward 1 and
        /// drives the dialog's slide-in.
        /// </summary>
        private class Confirm
        {
            public string dialog;
            public Action action;
            public float animation = 0;

            public Confirm(string dialog, Action action)
            {
                this.dialog = dialog;
                this.action = action;
            }

            public void UpdateAnimation()
            {
                // Each call closes 20% of the remaining gap (0, 0.2, 0.36, 0.488, ...), which
                // never reaches 1, so growth stops once past 0.99, after 21 calls from 0.
                if (animation < 0.99f)
                {
                    animation += (1 - animation) * 0.2f;
                }
            }

        }

        private enum PlayerMode
        {
            WalkMode,
            ShootMode,
            GrenadeMode,
        }

        #endregion

        /// <summary>
        /// Pixel centre of the last tile inside walkingSet after the soldier stepped outside it;
        /// null when no retreat is in progress.
        /// </summary>
        private Vector2? backup = null;

        PlayerMode mode = PlayerMode.WalkMode;

        List<ActionIcon> icons = new List<ActionIcon>();
        /// <summary>
        /// Index into icons; it is wrapped on both ends and reset to 0 when the list shrinks.
        /// </summary>
        int selectedIcon = 0;
        /// <summary>
        /// Eased copy of selectedIcon that the bar cursor is drawn at, so it slides between slots.
        /// </summary>
        float selectedIconFloat = 0;
        Confirm confirm = null;
        /// <summary>
        /// Set by a confirmed Dash; it dims the bar and turns the next select into an end-turn
        /// prompt.
        /// </summary>
        bool dashed = false;
        /// <summary>
        /// Reveal fraction (0 to 1) for the bottom-right shot panel; reset to 0 to make it slide in
        /// again.
        /// </summary>
        float enemyAimPanelFloat = 0;
        /// <summary>
        /// Index into enemiesInSight; readers check it against Count before use.
        /// </summary>
        int selectedEnemy = 0;


        /// <summary>
        /// Phase in radians for the sine bob of the bubbles over seen enemies, kept within one turn
        /// of 2π.
        /// </summary>
        float bubbleFloatValue = 0;

        /// <summary>
        /// Grenade target in pixels.
        /// </summary>
        Vector2 grenadeSelector = Vector2.Zero;

        /// <summary>
        /// Lines and colours for the bottom-left stats panel.
        /// </summary>
        private List<Tuple<String, Color>> playerInfoText = new List<Tuple<string, Color>>();

        /// <summary>
        /// Keeps the promotion line from being appended more than once.
        /// </summary>
        private bool foundPromo = false;

        /// <summary>
        /// Builds the action bar, and when stats are given, fills the stats panel text from them.
        /// </summary>
        public Player(Vector2 Position, BattleRoomElements.Team team, BattleRoom room, EntityStats stats = null)
            : base(Position, team, new LivingAnimationSet(AnimationCharacter.Soldier), room, stats)
        {
            SetUpIcons();
            if (stats != null)
            {
                playerInfoText.Add(new Tuple<string, Color>(stats.FullName, Color.White));
                playerInfoText.Add(new Tuple<string, Color>("Level: " + stats.MySoldier.Level, Color.White));
                // Aim 50 maps to OrangeRed and 135 to LawnGreen, e.g. Aim 92.5 gives the midpoint;
                // Attack below uses 3 to 10 the same way.
                playerInfoText.Add(new Tuple<string, Color>("Aim: " + stats.Aim, Color.Lerp(Color.OrangeRed, Color.LawnGreen,
                                                                                 (stats.Aim - 50f) / 85f)));
                playerInfoText.Add(new Tuple<string, Color>("Attack: " + stats.Attack, Color.Lerp(Color.OrangeRed, Color.LawnGreen,
                                                                                 (stats.Attack - 3f) / 7f)));
                foreach (var bonus in stats.MySoldier.Bonuses)
                    playerInfoText.Add(new Tuple<string, Color>(bonus.StatString, Color.LightSeaGreen));
                foreach (var equippedItem in stats.MySoldier.EquippedItems)
                    playerInfoText.Add(new Tuple<string, Color>(equippedItem.Name + " Equipped", Color.PaleVioletRed));

            }
        }

        /// <summary>
        /// Clears per-turn state before the base turn start, so a new turn begins in walk mode with
        /// no dash and no pending prompt.
        /// </summary>
        public override void TurnStart()
        {
            dashed = false;
            mode = PlayerMode.WalkMode;
            confirm = null;
            base.TurnStart();

            // The promotion line is appended at most once, at the first turn start where the stats
            // report it.
            if (Stats.AmIAKiller && !foundPromo)
            {
                playerInfoText.Add(new Tuple<string, Color>("Eligible For Promotion!", Color.Yellow));
                foundPromo = true;
            }
        }

        /// <summary>
        /// Points the target index back at the first entry of enemiesInSight before the turn
        /// continues.
        /// </summary>
        public override void ResumeTurn()
        {
            selectedEnemy = 0;
            base.ResumeTurn();
        }


        public override void RunAI()
        {

            Tutorial.Show("BattleStart");

            base.RunAI();
            // Zeroed first so that the early returns below for a pending prompt or a retreat leave
            // the soldier standing still.
            Velocity = Vector2.Zero;

            // While a prompt is pending, nothing else in this method runs, including the icon and
            // bubble animation at the end.
            if (confirm != null)
            {
                confirm.UpdateAnimation();

                if (InputWrapper.IsSelectButtonTapped())
                {
                    confirm.action();
                    // Cleared after the action runs, so an action that assigned a new confirm
                    // would have it discarded here.
                    confirm = null;
                }
                else if (InputWrapper.IsBackButtonTapped())
                {
                    confirm = null;
                }

                return;
            }

            // Retreat after stepping outside walkingSet: input is ignored until the soldier is
            // within BACKUP_THRESH of the point.
            if (backup.HasValue)
            {
                if ((Center - backup).Value.LengthSquared() < BACKUP_THRESH * BACKUP_THRESH)
                {
                    backup = null;
                }
                else
                {
                    // Moves 1/8 of the remaining offset per frame, e.g. 16 px away gives a 2 px
                    // step, then 1.75 px, and so on.
                    Position += ((backup.Value - Center) / (BACKUP_THRESH * 2));
                    // Height is only raised to the target tile's height, never lowered here, so
                    // the soldier is not left below a higher tile.
                    float newHeight = room.GetTileAtGrid(room.GetGridFromPixel(backup.Value)).Height * room.HEIGHT_CHANGE;
                    if (PixelHeight < newHeight)
                        PixelHeight = newHeight;
                    return;
                }
            }


            switch (mode)
            {
                case PlayerMode.WalkMode:

                    Velocity = InputWrapper.GetMovementInput() * Stats.MoveSpeed;
                    if (InputWrapper.IsJumpButtonTapped() && Grounded)
                        PixelHeightVelocity = Stats.JumpPower;

                    if (InputWrapper.IsSelectNextTapped())
                    {
                        // Wraps in both directions, e.g. with four icons, next from index 3 goes
                        // to 0 and last from 0 goes to 3.
                        selectedIcon = (selectedIcon < icons.Count - 1) ? selectedIcon + 1 : 0;
                        SoundBin.PlaySound("menu");
                    }

                    if (InputWrapper.IsSelectLastTapped())
                    {
                        selectedIcon = (selectedIcon > 0) ? selectedIcon - 1 : icons.Count - 1;
                        SoundBin.PlaySound("menu");
                    }

                    if (InputWrapper.IsLastSoilderTapped())
                        room.battleControl.ChangeToPreviousEntity();

                    if (InputWrapper.IsNextSoilderTapped())
                        room.battleControl.ChangeToNextEntity();

                    if (InputWrapper.IsSelectButtonTapped())
                    {
                        SoundBin.PlaySound("menu");
                        // Once dashed, select no longer runs the highlighted action and instead
                        // asks to end the turn.
                        if (!dashed) icons[selectedIcon].action();
                        else confirm = new Confirm("Confirm END TURN?",()=> room.battleControl.EndEntityTurn());
                    }


                    break;


                case PlayerMode.ShootMode:

                    if (enemiesInSight.Count > 0)
                    {
                        // When Tutorial.Show returns true, the shot panel is set fully revealed at
                        // once instead of sliding in.
                        if (Tutorial.Show("ShootMove"))
                        {
                            enemyAimPanelFloat = 1;
                        }
                        if (InputWrapper.IsSelectNextTapped() && enemiesInSight.Count > 1)
                        {
                            selectedEnemy = (selectedEnemy < enemiesInSight.Count - 1) ? selectedEnemy + 1 : 0;
                            // Changing target resets the panel to 0, so it slides in again with
                            // the new target's odds.
                            enemyAimPanelFloat = 0;
                        }
                        if (InputWrapper.IsSelectLastTapped() && enemiesInSight.Count > 1)
                        {
                            selectedEnemy = (selectedEnemy > 0) ? selectedEnemy - 1 : enemiesInSight.Count - 1;
                            enemyAimPanelFloat = 0;
                        }
                        if (InputWrapper.IsSelectButtonTapped())
                        {
                            // The lambda reads selectedEnemy when confirmed; it cannot change
                            // meanwhile because RunAI returns early while confirm is set.
                            confirm = new Confirm("Confirm SHOOT " + enemiesInSight[selectedEnemy].You.Stats.FullName + "?",
                                                     () =>
                                                     {
                                                         Tutorial.Show("CheckStats");
                                                         room.battleControl.ScheduleEvent(
                                                             new BattleShoot(
                                                                 enemiesInSight[selectedEnemy],
                                                                 true, true));
                                                     });
                        }
                    }
                    else
                    {
                        Tutorial.Show("NoShoot");
                    }
                    // Same easing as Confirm: 20% of the remaining gap per frame.
                    if (enemyAimPanelFloat < 1)
                        enemyAimPanelFloat += (1 - enemyAimPanelFloat) * 0.2f;


                    if (InputWrapper.IsBackButtonTapped())
                        mode = PlayerMode.WalkMode;

                    break;


                case PlayerMode.GrenadeMode:

                    if (InputWrapper.IsBackButtonTapped())
                        mode = PlayerMode.WalkMode;

                    // Two pixels per frame of movement input.
                    grenadeSelector += InputWrapper.GetMovementInput() * 2;
                    // Past the range, the point is pulled back onto the circle in the same
                    // direction, e.g. with a 16 px tile the radius is 128 px.
                    if ((grenadeSelector - Center).Length() > MAX_GRENADE_DIST * room.TILE_SIZE)
                        grenadeSelector = Center + Vector2.Normalize(grenadeSelector - Center) * MAX_GRENADE_DIST * room.TILE_SIZE;


                    if (InputWrapper.IsSelectButtonTapped())
                    {
                        confirm = new Confirm("Confirm use GRENADE?",
                                                    () =>
                                                    {
                                                        room.battleControl.ScheduleEvent(
                                                            new BattleGrenade(
                                                                new GrenadeStats(this, grenadeSelector, room)));
                                                        // The grenade is single use: its icon is removed,
                                                        // and selectedIcon goes to 0 so it stays inside the
                                                        // shorter list.
                                                        icons.RemoveAll(ai => ai.name == "Grenade");
                                                        selectedIcon = 0;
                                                    });
                    }


                    break;


            }

            bubbleFloatValue += 0.1f;
            // Subtracting one full turn keeps the phase small without changing the sine.
            if (bubbleFloatValue > Math.PI * 2)
                bubbleFloatValue -= (float)Math.PI * 2;

            // Moves halfway toward the target each frame, e.g. from 0 toward 3: 1.5, 2.25, 2.625.
            if (selectedIcon != selectedIconFloat)
                selectedIconFloat = (selectedIconFloat + selectedIcon) / 2;
        }

        /// <summary>
        /// Adds Shoot, Dash, Overwatch and Grenade in that order; this order sets both the bar
        /// layout and the selectedIcon indices.
        /// </summary>
        private void SetUpIcons()
        {

            icons.Add(
                new ActionIcon(
                    "Shoot",
                    TextureBin.GetTexture("sign1"),
                    () =>
                    {
                        // Enters shoot mode and preselects the enemy with the highest
                        // AimPercentage from ShootStats.
                        mode = PlayerMode.ShootMode;
                        selectedEnemy = 0;
                        enemyAimPanelFloat = 0;
                        if (enemiesInSight.Count > 0)
                        {
                            // Starts from index 0 and switches only on a strictly higher chance,
                            // so on a tie the earlier enemy stays selected.
                            int bestChance = new ShootStats(enemiesInSight[selectedEnemy]).AimPercentage;
                            for (int i = 0; i < enemiesInSight.Count; i++)
                            {
                                ShootStats current = new ShootStats(enemiesInSight[i]);
                                if (current.AimPercentage > bestChance)
                                {
                                    bestChance = current.AimPercentage;
                                    selectedEnemy = i;
                                }
                            }
                        }
                    }));


            icons.Add(
                new ActionIcon(
                    "Dash",
                    TextureBin.GetTexture("sign2"),
                    () =>
                    {
                        Tutorial.Show("DashMove");
                        // A confirmed dash rebuilds walkingSet with WalkDistance + 3 tiles and
                        // sets dashed, so no other bar action can follow.
                        confirm = new Confirm("Confirm DASH?",
                            () =>
                            {
                                dashed = true;
                                walkingSet = new EntityWalkingSet(room,
                                                                  this,
                                                                  Stats.WalkDistance + 3);
                            });
                    }));

            icons.Add(
                new ActionIcon(
                    "Overwatch",
                    TextureBin.GetTexture("sign3"),
                    () =>
                    {
                        Tutorial.Show("OverwatchMove");
                        // A confirmed overwatch schedules a notice, sets the Overwatch flag and
                        // ends this entity's turn at once.
                        confirm = new Confirm("Confirm OVERWATCH?",
                                              () =>
                                              {
                                                  room.battleControl.ScheduleEvent(
                                                      new BattleNotice("OVERWATCH", this, 45));
                                                  Overwatch = true;
                                                  room.battleControl.EndEntityTurn();
                                              });
                    }));

            icons.Add(
                new ActionIcon(
                    "Grenade",
                    TextureBin.GetTexture("sign4"),
                    () =>
                    {
                        Tutorial.Show("GrenadeMove");
                        mode = PlayerMode.GrenadeMode;
                        // The target starts at Position and is then moved by input and clamped
                        // around Center.
                        grenadeSelector = Position;
                    }));

        }

        /// <summary>
        /// In shoot mode with an enemy in sight, the camera follows the selected enemy instead of
        /// the soldier.
        /// </summary>
        public override Vector2 GetCameraTarget()
        {
            if (mode == PlayerMode.ShootMode && enemiesInSight.Count > 0)
            {
                return enemiesInSight[selectedEnemy].You.Center;
            }
            return base.GetCameraTarget();
        }

        protected override void HandleNewGridPosition()
        {
            base.HandleNewGridPosition();

            // Fog is cleared at every new tile the soldier enters, including one that is then
            // rejected below.
            room.IlluminateFogMap(GridPosition);

            // Stepping outside the allowed set reverts to the previous position and aims the
            // retreat at the centre of the previous tile (its pixel corner plus half a tile on
            // each axis).
            if (!walkingSet.IsPositionInSet(GridPosition))
            {
                Position = prevPosition;
                backup = room.GetPixelFromGrid(prevGridPosition) + Vector2.One * room.TILE_SIZE / 2;
                
                // Cover and sight are recomputed from the reverted position so the markers and
                // shot list match where the soldier really stands.
                coverSet.UpdateCover();
                enemiesInSight = GetEnemiesInSight();
                Tutorial.Show("HitBorder");
            }
        }

        protected override void HandleCollision(Entity e, Vector2 moveDir)
        {
            base.HandleCollision(e, moveDir);
            // Auto-jump: when grounded and bumping a reachable tile entity whose ground height is
            // at most one above the soldier's Height, the jump velocity is applied.
            if (Grounded && walkingSet.CanWalkToPosition(e.GridPosition) && e is TileEntity && ((TileEntity)e).groundHeight <= this.Height + 1)
                PixelHeightVelocity = Stats.JumpPower;
        }


        public override void DrawHUDInfo(SpriteBatch spr)
        {
            base.DrawHUDInfo(spr);

            SpriteFont font = TextureBin.MainFont;
            float spacing = 2;
            // Box padding of 16 px horizontally and 8 px vertically.
            Vector2 boxborder = new Vector2(12 + 4, 4 + 4);

            // The stats panel is capped at 330 px wide; longer lines are squeezed by DrawInfoBox.
            DrawInfoBoxBottomLeft(spr, playerInfoText, TextureBin.SmallFont, spacing, boxborder, 330);


            if (mode == PlayerMode.ShootMode)
            {
                List<Tuple<string, Color>> shootLines;
                // Guards against an index past the list, showing a fixed message instead; the info
                // button switches to the detailed breakdown.
                if (selectedEnemy < enemiesInSight.Count)
                {
                    ShootStats shootStats = new ShootStats(enemiesInSight[selectedEnemy]);
                    shootLines = InputWrapper.IsInfoButtonDown() ? shootStats.GetResults() : shootStats.GetBriefResults();
                }
                else
                {
                    shootLines = new List<Tuple<string, Color>>
                                 {
                                     new Tuple<string, Color>("No enemies in sight!", Color.White)
                                 };
                }
                DrawInfoBoxBottomRight(spr, shootLines, font, spacing, boxborder, enemyAimPanelFloat, 300);
            }

            if (confirm == null)
            {
                // Icons dim to 40% after a dash or outside walk mode, when the bar cannot be used.
                float transparency = dashed || mode != PlayerMode.WalkMode ? 0.4f : 1;
                Vector2 iconBoxSize = Vector2.One * 8 * 2;
                float iconMargin = 12;

                // Right-aligned: each slot is 16*2 + 12 = 44 px, so four icons start 176 px left
                // of the right edge.
                float iconStart = Engine.Resolution.X - ((iconMargin + iconBoxSize.X * 2)) * icons.Count;

                for (int i = 0; i < icons.Count; i++)
                {
                    var icon = icons[i].icon;
                    spr.Draw(
                        icon,
                        new Vector2(iconStart + (iconBoxSize.X * 2 + iconMargin) * i, iconMargin),
                        null,
                        Color.White * transparency,
                        0, Vector2.Zero,
                        2, SpriteEffects.None, 0);
                }

                Texture2D cursor = TextureBin.GetTexture("target");
                Vector2 offset = new Vector2(cursor.Width, cursor.Height);
                // Drawn at the eased selectedIconFloat, so the cursor glides between slots, and
                // shifted by the cursor size minus the 16 px box.
                spr.Draw(cursor, new Vector2(iconStart + (iconBoxSize.X * 2 + iconMargin) * selectedIconFloat, iconMargin) - (offset - iconBoxSize), null, Color.Black * transparency, 0,
                         Vector2.Zero, 2, SpriteEffects.None, 0);
            }
            else
            {
                DrawConfirmation(spr);
            }
        }

        /// <summary>
        /// Measures each line at scale 2, caps the width at maxSize and sums heights plus spacing,
        /// adds the border on both sides, then anchors the box HUD_SPACING from the bottom-left
        /// corner.
        /// </summary>
        private Vector2 DrawInfoBoxBottomLeft(SpriteBatch spr,List<Tuple<string,Color>> list,SpriteFont font,float spacing, Vector2 border,float maxSize = (1<<8))
        {
            Vector2 MaxSizeV2 = new Vector2();
            foreach (var infoTup in list)
            {
                Vector2 sizeVect = font.MeasureString(infoTup.Item1) * 2;
                MaxSizeV2.X = Math.Max(MaxSizeV2.X, Math.Min(maxSize, sizeVect.X));
                MaxSizeV2.Y += sizeVect.Y + spacing;
            }
            MaxSizeV2 += border * 2;

            Vector2 start = new Vector2(BattleControl.HUD_SPACING, Engine.Resolution.Y - (MaxSizeV2.Y + BattleControl.HUD_SPACING));
            return DrawInfoBox(spr, start, MaxSizeV2, list, font, spacing, border,maxSize);
        }

        /// <summary>
        /// Same measuring as the bottom-left box, but anchored to the bottom-right corner.
        /// </summary>
        private Vector2 DrawInfoBoxBottomRight(SpriteBatch spr, List<Tuple<string, Color>> list, SpriteFont font, float spacing, Vector2 border, float percentRevealed = 1.0f, float maxSize = (1 << 8))
        {
            Vector2 MaxSizeV2 = new Vector2();
            foreach (var infoTup in list)
            {
                Vector2 sizeVect = font.MeasureString(infoTup.Item1) * 2;
                MaxSizeV2.X = Math.Max(MaxSizeV2.X, Math.Min(maxSize, sizeVect.X));
                MaxSizeV2.Y += sizeVect.Y + spacing;
            }
            MaxSizeV2 += border * 2;

            // percentRevealed slides the box in from the bottom-right corner: at 0 its top-left is
            // at the screen corner, at 1 it sits HUD_SPACING px inside.
            Vector2 start = Engine.Resolution - (MaxSizeV2 + BattleControl.HUD_SPACING * Vector2.One) * percentRevealed;
            return DrawInfoBox(spr, start, MaxSizeV2, list, font, spacing, border, maxSize);
        }

        /// <summary>
        /// Draws a half-transparent box with an outline, then each line twice: a black copy offset
        /// by 2 px as a shadow, then the line's own colour.
        /// </summary>
        private Vector2 DrawInfoBox(SpriteBatch spr, Vector2 topLeft, Vector2 textBoxSize, List<Tuple<String,Color>> list, SpriteFont font, float spacing, Vector2 border, float maxSize)
        {
            DrawHelper.DrawRectangle(spr, topLeft, textBoxSize, Color.Black * 0.5f, 0);
            DrawHelper.DrawRectangleOutline(spr, topLeft, textBoxSize, new Color(30, 30, 30), 0, 2);
            Vector2 littleSpot = topLeft + border;
            foreach (var infoTup in list)
            {
                Vector2 sizeVect = font.MeasureString(infoTup.Item1) * 2;
                float lineSizeFactor = 2;
                // Lines wider than maxSize are squeezed horizontally only, e.g. a 600 px line with
                // maxSize 300 gets an x scale of 1 instead of 2.
                if (sizeVect.X > maxSize) lineSizeFactor = maxSize * 2 / sizeVect.X;
                spr.DrawString(
                    font,
                    infoTup.Item1,
                    littleSpot + Vector2.One * 2,
                    Color.Black,
                    0, Vector2.Zero,
                    new Vector2(lineSizeFactor, 2), SpriteEffects.None, 0);
                spr.DrawString(
                    font,
                    infoTup.Item1,
                    littleSpot,
                    infoTup.Item2,
                    0, Vector2.Zero,
                    new Vector2(lineSizeFactor, 2), SpriteEffects.None, 0);
                // Advances by the unsqueezed height, matching the height summed when the box was
                // sized.
                littleSpot.Y += spacing + sizeVect.Y;
            }

            return border;
        }

        private void DrawConfirmation(SpriteBatch spr)
        {
            // Box and text are sized from the dialog text at scale 2, with 8 px side and 4 px
            // top/bottom padding.
            Vector2 size = TextureBin.MainFont.MeasureString(confirm.dialog) * 2;
            float borderx = 8;
            float bordery = 4;

            // confirm.animation slides the dialog in from the right edge; at 1 it ends HUD_SPACING
            // px from the right.
            DrawHelper.DrawRectangle(
                 spr,
                 new Vector2(Engine.Resolution.X - (BattleControl.HUD_SPACING + borderx * 2 + size.X) * confirm.animation, BattleControl.HUD_SPACING),
                 size + new Vector2(borderx * 2, bordery * 2),
                 Color.Black * 0.3f,
                 0);

            DrawHelper.DrawRectangleOutline(
                 spr,
                 new Vector2(Engine.Resolution.X - (BattleControl.HUD_SPACING + borderx * 2 + size.X) * confirm.animation, BattleControl.HUD_SPACING),
                 size + new Vector2(borderx * 2, bordery * 2),
                 new Color(30, 30, 30),
                 0, 2);


            // Text is offset by one borderx inside the box, drawn first as a black shadow 2 px
            // down-right and then in white on top.
            spr.DrawString(
                TextureBin.MainFont,
                confirm.dialog,
                new Vector2(Engine.Resolution.X - (size.X + BattleControl.HUD_SPACING + borderx) * confirm.animation, BattleControl.HUD_SPACING + bordery) + Vector2.One * 2,
                Color.Black,
                0, Vector2.Zero,
                2, SpriteEffects.None, 0);

            spr.DrawString(
                TextureBin.MainFont,
                confirm.dialog,
                new Vector2(Engine.Resolution.X - (size.X + BattleControl.HUD_SPACING + borderx) * confirm.animation, BattleControl.HUD_SPACING + bordery),
                Color.White,
                0, Vector2.Zero,
                2, SpriteEffects.None, 0);
        }

        /// <summary>
        /// World-space overlays are drawn only for the activated entity, on top of the base
        /// drawing.
        /// </summary>
        public override void Draw(SpriteBatch spr)
        {
            base.Draw(spr);

            if (currentlyActivated)
            {
                Texture2D cursor;

                if (mode == PlayerMode.ShootMode)
                {
                    cursor = TextureBin.GetTexture("target");
                    // The red reticle is centred on the middle of the selected enemy's tile.
                    if (selectedEnemy < enemiesInSight.Count)
                        spr.Draw(
                            cursor,
                            DrawHelper.GetDrawPositionForEntity(enemiesInSight[selectedEnemy].You) + Vector2.One * room.TILE_SIZE / 2,
                            null,
                            Color.Red, 0,
                            new Vector2(cursor.Width, cursor.Height) / 2,
                            1, SpriteEffects.None, 0);
                }

                if (mode == PlayerMode.GrenadeMode)
                {

                    // The grenade preview is rebuilt each frame from the current target, so the
                    // area and arc follow the selector.
                    GrenadeStats grenade = new GrenadeStats(this, grenadeSelector, room);

                    grenade.DrawEffectArea(spr);

                    // About 21 dots along the arc; alpha = 1 - (s - 1)^2 rises from about 0.1 at s
                    // = 0.05 to 1 at s = 1, so the arc fades in from the thrower.
                    for (float s = 0.05f; s <= 1.05; s += 0.05f)
                    {
                        float alpha = -((s - 1) * (s - 1)) + 1;
                        spr.Draw(
                            TextureBin.Pixel,
                            grenade.GetArcPosition(s),
                            null,
                            Color.Red * alpha,
                            0,
                            Vector2.One * 0.5f,
                            2.4f,
                            SpriteEffects.None,0);

                    }
                }

                foreach (var coverSetting in coverSet.GetAllCoverDirections())
                {
                    // Any cover above 0 is marked: above 0.6 uses the full-cover icon, otherwise
                    // half cover.
                    if (coverSetting.Item2 > 0)
                    {
                        Tutorial.Show("Cover");
                        // Markers are raised by the height of the tile below so they sit on the
                        // soldier's level.
                        int myHeight = GetTileHeightBelowMe() * room.HEIGHT_CHANGE;
                        Vector2 pos = (GridPosition.ToVector2() + coverSetting.Item1.ToVector2()) * room.TILE_SIZE -
                                      Vector2.UnitY * myHeight;
                        Color col = Color.DarkBlue;
                        cursor = coverSetting.Item2 > 0.6f
                                     ? TextureBin.GetTexture("fullCover")
                                     : TextureBin.GetTexture("halfCover");
                        spr.Draw(cursor, pos, col);
                    }
                }

                foreach (LineOfSight sight in enemiesInSight)
                    DrawHelper.DrawBubbleOverEntity(spr, sight.You, TextureBin.GetTexture("speechAlien"), (float)Math.Sin(bubbleFloatValue) * 2f);

                // Debug view: sight lines and stats per seen enemy, plus peek tiles (purple) and
                // cover directions (orange) measured from the first enemy team member.
                if (Engine.Debug)
                {
                    foreach (LineOfSight sight in enemiesInSight)
                    {
                        sight.DrawVisibleLine(spr);
                        spr.DrawString(TextureBin.MainFont, sight.GetStatString(), Vector2.One * 64f, Color.Red, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    }

                    foreach (Vector2Int peekPosition in
                        coverSet.GetCoverPeekPositionsFromOtherPos(room.EnemyTeam.TeamMembers[0].GridPosition))
                    {
                        DrawHelper.DrawRectangle(
                            spr,
                            Vector2.One + peekPosition.ToVector2() * room.TILE_SIZE,
                            Vector2.One * room.TILE_SIZE,
                            Color.Purple,
                            0.025f);
                    }
                    foreach (Vector2Int coverDirection in
                        coverSet.GetCoverDirectionsFromOtherPos(room.EnemyTeam.TeamMembers[0].GridPosition))
                    {
                        DrawHelper.DrawRectangle(
                            spr,
                            Vector2.One * 2 + (GridPosition + coverDirection).ToVector2() * room.TILE_SIZE,
                            Vector2.One * room.TILE_SIZE,
                            Color.Orange,
                            0);
                    }

                }
            }
        }
    }
}
