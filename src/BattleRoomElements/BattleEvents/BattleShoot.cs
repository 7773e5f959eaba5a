/*
 * Plays one attack between two units as a letterboxed side-view cutscene, and resolves the hit
 * roll, the critical roll and the damage along the way. The constructor lays out a row of terrain
 * columns from the line of sight, with the shooter at the left end and the target at the right.
 * Update is called once per frame and walks a Setup, Waiting, Shooting, Result, Closing sequence.
 * Each stage uses a countdown timer plus a one-shot timerAction, both as a delay and as a flag
 * that the stage's entry work has run. Draw renders the bars, terrain, sprites, bullet streak and
 * texts, fading most of them with the bar height. IsFinished reports completion once Closing ends,
 * or once a unit is found dead during Setup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;
using YCOM.Entities;

namespace YCOM.BattleRoomElements.BattleEvents
{
    /// <summary>
    /// Visual shooting event
    /// </summary>
    class BattleShoot : IBattleEvent
    {
        /// <summary>
        /// Damage numbers shown over the target; each float removes itself through BufferRemove,
        /// and Update applies those removals after it finishes iterating.
        /// </summary>
        private BufferedList<TextFloat> textFloats = new BufferedList<TextFloat>();

        private const int WAIT_TIME = 60;
        /// <summary>
        /// Full height in pixels of the top and bottom black bars; cinemaLine eases from underLine
        /// up to this value in Setup and back down in Closing.
        /// </summary>
        private const float CINEMA_LINE = 120f;
        /// <summary>
        /// Negative start height of the bars, four tiles below zero, so at tileWidth 96 the bars
        /// travel from -384 to 120.
        /// </summary>
        private float underLine = 0f;
        private float cinemaLine = 0f;
        /// <summary>
        /// Progress from 0 to 1 of the closing SmoothStep, advanced 0.025 per frame, so the exit
        /// lasts 40 frames unless it is skipped.
        /// </summary>
        private float tempCinemaLine = 0f;
        private bool complete = false;
        private LineOfSight lineOfSight;
        private bool endTurn;
        private ShootStats shootStats = null;
        private enum Stage
        {
            Setup,
            Waiting,
            Shooting,
            Result,
            Closing
        }
        private Stage stage = Stage.Setup;
        /// <summary>
        /// Runs when timer counts down to exactly 0; stages also read null here to mean their entry
        /// work has not run yet.
        /// </summary>
        private Action timerAction = null;
        /// <summary>
        /// Decremented on every Update before the stage logic; it starts at -1 so it cannot reach 0
        /// before a stage sets it.
        /// </summary>
        private int timer = -1;
        private string text = "SMOWZOW!";
        private Color textColor = Color.Yellow;
        /// <summary>
        /// Center of the big result text, 32 pixels above the screen center.
        /// </summary>
        private Vector2 textPos = Engine.Resolution / 2f - Vector2.UnitY * 32;
        /// <summary>
        /// Column heights in tiles along the line of fire; the constructor replaces the first and
        /// last entries with the units' own tile heights.
        /// </summary>
        private List<int> heightList;
        private int tiles;
        private float tileWidth;
        private float startX;
        private Vector2 playerPos;
        private Vector2 enemyPos;
        private List<Bullet> bullets = new List<Bullet>();
        /// <summary>
        /// Multiplied by tileWidth in the constructor, giving a quarter tile per frame, e.g. 24
        /// pixels at tileWidth 96.
        /// </summary>
        private float bulletSpeed = 0.25f;
        public bool Success
        {
            get;
            private set;
        }
        public bool Critical { get; private set; }
        /// <summary>
        /// Colors follow the good team's side: the shooter's name and the HIT text get goodColor,
        /// while the target's name and the MISS text get badColor.
        /// </summary>
        private Color goodColor;
        private Color badColor;
        private BattleAnimationSet MeAnimation;
        private BattleAnimationSet YouAnimation;
        private List<Vector2> colorList = new List<Vector2>();
        

        public BattleShoot(LineOfSight line, bool goodTeam, bool endTurnAfterShooting)
        {
            endTurn = endTurnAfterShooting;
            lineOfSight = line;
            heightList = line.GetHeightList();
            tiles = heightList.Count;

            // Tiles start 96 pixels wide and shrink only when the row would exceed the screen
            // width minus 96; e.g. 14 tiles with 1120 usable pixels gives 80 each.
            tileWidth = 96f;
            if (tiles * tileWidth > Engine.SCREEN_WIDTH - 96)
                tileWidth = (Engine.SCREEN_WIDTH - 96) / tiles;

            underLine = - tileWidth * 4;
            cinemaLine = underLine;

            shootStats = new ShootStats(line);
            text = shootStats.AimPercentage + "%";
            // Centers the row by starting half its width to the left of the screen center.
            startX = Engine.Resolution.X / 2f - tiles * tileWidth / 2f;

            // The sprite's top edge sits (height below + 1) tiles above the top of the bottom bar,
            // one tile above its column, so a one-tile sprite stands on the column; e.g. height 2
            // at tile 96 puts it 288 pixels up.
            float myHeight = tileWidth * (lineOfSight.Me.GetTileHeightBelowMe() + 1);
            Vector2 pos = new Vector2(startX, Engine.Resolution.Y - CINEMA_LINE);
            playerPos = pos - Vector2.UnitY * myHeight;
            // Overwrites the endpoints so that the columns drawn under each unit match the heights
            // used to place its sprite.
            heightList[0] = lineOfSight.Me.GetTileHeightBelowMe();

            float enemyHeight = tileWidth * (lineOfSight.You.GetTileHeightBelowMe() + 1);
            pos = new Vector2(startX + tileWidth * (tiles - 1), Engine.Resolution.Y - CINEMA_LINE);
            enemyPos = pos - Vector2.UnitY * enemyHeight;
            heightList[heightList.Count - 1] = lineOfSight.You.GetTileHeightBelowMe();

            bulletSpeed *= tileWidth;

            if (goodTeam)
            {
                goodColor = Color.LawnGreen;
                badColor = Color.Red;
            }
            else
            {
                goodColor = Color.Red;
                badColor = Color.LawnGreen;
            }

            MeAnimation = lineOfSight.Me.Animation.BattleSet;
            YouAnimation = lineOfSight.You.Animation.BattleSet;

            SetStartAnimation(MeAnimation, lineOfSight.MyCover);
            SetStartAnimation(YouAnimation, lineOfSight.YourCover);
        }


        /// <summary>
        /// Picks the idle pose from the cover value: below 0.2 is open, below 0.6 is half cover,
        /// anything higher is full cover; e.g. 0.5 gives BehindHalf.
        /// </summary>
        private void SetStartAnimation(BattleAnimationSet aniSet, float cover)
        {
            if (cover < 0.2f)
                aniSet.SetDefaultAnimation(BattleAnimation.Open);
            else if (cover < 0.6f)
                aniSet.SetDefaultAnimation(BattleAnimation.BehindHalf);
            else
                aniSet.SetDefaultAnimation(BattleAnimation.BehindFull);
        }


        public bool IsFinished()
        {
            return complete;
        }



        public void Update()
        {
            // The timer ticks before the stage switch, so a timer set to 1 fires on the next
            // frame.
            timer--;
            if (timer == 0)
                timerAction.Invoke();
            
            lineOfSight.Me.Animation.BattleSet.Update();
            lineOfSight.You.Animation.BattleSet.Update();

            // Every bullet gets the same Success result, which decides whether it stops at the
            // target or flies off screen.
            for (int i = 0; i < bullets.Count; i++ )
            {
                bullets[i].Update(Success, enemyPos, tileWidth, YouAnimation);
            }

            foreach (TextFloat tf in textFloats)
            {
                tf.Update();
            }
            textFloats.ApplyBuffers();

            switch (stage)
            {
                #region Setup
                case Stage.Setup:
                    {
                        // If either unit is already dead the event is marked complete, but the
                        // stage logic below still runs this frame.
                        if (lineOfSight.Me.Dead || lineOfSight.You.Dead)
                            complete = true;

                        // Moves the bars an eighth of the remaining gap each frame, e.g. the first
                        // step from -384 adds 63; within 1 pixel, or on a back tap, they snap to
                        // full and the stage moves to Waiting.
                        if (cinemaLine < CINEMA_LINE - 1f && !InputWrapper.IsBackButtonTapped())
                            cinemaLine += (CINEMA_LINE - cinemaLine) / 8f;
                        else
                        {
                            cinemaLine = CINEMA_LINE;

                            stage++;
                            // Waiting lasts 60 frames, or 90 when the stats panel is drawn during
                            // the attack.
                            timer = WAIT_TIME;
                            if (Engine.ShowInfoDuringAttack)
                                timer = 90;
                            timerAction = null;
                        }
                        break;
                    }
                #endregion
                #region Waiting
                case Stage.Waiting:
                    {
                        if (timerAction == null)
                        {
                            // Advances to Shooting when the countdown reaches 0; a back tap sets
                            // the timer to 1, so this runs on the next frame.
                            timerAction = () =>
                            {
                                stage++;
                                timerAction = null;
                            };
                        }

                        if (InputWrapper.IsBackButtonTapped())
                            timer = 1;
                        break;
                    }
                #endregion
                #region Shooting
                case Stage.Shooting:
                    {

                        // Entry work for Shooting; the empty timerAction assigned below only marks
                        // it as done, so the roll, the bullet and the sound each happen once.
                        if (timerAction == null)
                        {
                            MeAnimation.SetTemporaryAnimation(BattleAnimation.Shoot, 80, false);
                            // Roll 0 to 99 against the aim, e.g. 65% aim hits on rolls 0 to 64.
                            Success = MathExtra.GetRandomInt(0, 100) < shootStats.AimPercentage;
                            timerAction = () =>
                            {

                            };

                            // Starts the bullet at the center of the shooter's tile-sized cell.
                            Vector2 bullPos = playerPos + Vector2.One * tileWidth / 2f;
                            Vector2 bullVel = enemyPos - playerPos;
                            // The angle jitter is the random float minus 0.5, times this error, so
                            // a miss can stray three times as far from the line to the target as a
                            // hit.
                            float error = Success ? 0.1f : 0.3f;
                            bullVel = MathExtra.GetVectorFromAngle(MathExtra.GetAngleFromVector(bullVel) + (MathExtra.GetRandomFloat() - 0.5f) * error) * bulletSpeed;
                            bullets.Add(new Bullet(bullPos, bullVel, lineOfSight.Me.Stats.LaserColor));

                            // Plays one of the numbered shoot sounds, chosen at random.
                            SoundBin.PlaySound("shoot" + MathExtra.GetRandomInt(1, 4));
                        }

                        // WAIT for bullet to reach
                        if (bullets.Count > 0)
                        {
                            // Only the first bullet is checked; damage waits until the list is
                            // empty, that is, until the bullet has passed its end point and its
                            // tail has shrunk away.
                            if (bullets[0].Dead)
                                bullets.RemoveAt(0);
                        }
                        else
                        {
                            if (Success)
                            {
                                // Critical is rolled only on a hit, in the same way as the aim
                                // roll.
                                Critical = MathExtra.GetRandomInt(0, 100) < shootStats.CritPercentage;
                                int damage = CalculateDamage(Critical);


                                string damageText = "-" + damage;
                                SoundBin.PlaySound("hurt");

                                // The damage text starts half a tile right of and one tile above
                                // the target sprite's corner, and removes itself through the
                                // buffered list when it is done.
                                textFloats.Add(new TextFloat(enemyPos + new Vector2(tileWidth / 2f, -tileWidth), damageText, t => textFloats.BufferRemove(t)));

                                // Damage is dealt before Dead is checked, so a killing shot
                                // switches the target's default pose to Dead before the Hit
                                // animation is set for 50.
                                lineOfSight.You.Damage(damage, lineOfSight.Me);

                                if (lineOfSight.You.Dead)
                                {
                                    SoundBin.PlaySound("die");
                                    YouAnimation.SetDefaultAnimation(BattleAnimation.Dead);
                                }

                                YouAnimation.SetTemporaryAnimation(BattleAnimation.Hit, 50);
                            }
                            // Both hit and miss reach Result with timerAction null, so its entry
                            // block runs.
                            stage++;
                            timerAction = null;
                        }

                        break;
                    }
                #endregion
                #region Result
                case Stage.Result:
                    {
                        if (timerAction == null)
                        {
                            // Result holds for 60 frames, or only 1 if back is tapped on the entry
                            // frame, and then moves to Closing.
                            timer = WAIT_TIME;
                            if (InputWrapper.IsBackButtonTapped())
                                timer = 1;
                            timerAction = () =>
                            {
                                stage++;
                                timerAction = null;
                            };

                            if (Success)
                            {
                                text = "HIT!";
                                if (Critical)
                                    text = "CRITICAL HIT!";

                                textColor = goodColor;
                            }
                            else
                            {
                                text = "MISS!";
                                textColor = badColor;
                            }
                        }

                        break;
                    }
                #endregion
                #region Closing
                case Stage.Closing:
                    {
                        if (timerAction == null)
                        {
                            timerAction = () =>
                            {

                            };
                        }

                        // The bars retract along a SmoothStep from CINEMA_LINE down to underLine;
                        // reaching 1 or tapping back completes the event.
                        if (tempCinemaLine < 1f && !InputWrapper.IsBackButtonTapped())
                        {
                            tempCinemaLine += 0.025f;

                            cinemaLine = MathHelper.SmoothStep(CINEMA_LINE, underLine, tempCinemaLine);
                        }
                        else
                        {
                            complete = true;
                            
                            // Ends the unit's turn only when the caller asked for that in the
                            // constructor.
                            if (endTurn)
                                lineOfSight.Me.room.battleControl.EndEntityTurn();
                        }
                            break;
                    }
                default:
                    break;
                #endregion
            }
        }


        /// <summary>
        /// A critical hit deals double the shooter's Attack, e.g. 3 becomes 6.
        /// </summary>
        int CalculateDamage(bool critical)
        {
            if (critical)
                return lineOfSight.Me.Stats.Attack * 2;
            else
                return lineOfSight.Me.Stats.Attack;
        }

        public void Draw(SpriteBatch spr)
        {
            // fade is 1 when the bars are fully in, and it scales the dim overlay, stats, floats,
            // result text and names.
            float fade = cinemaLine / CINEMA_LINE;
            DrawHelper.DrawRectangle(spr, Vector2.Zero, Engine.Resolution, Color.Black * 0.6f * fade);
            // Top and bottom letterbox bars, each cinemaLine tall.
            DrawHelper.DrawRectangle(spr, Vector2.Zero, new Vector2(Engine.Resolution.X, cinemaLine), Color.Black);
            DrawHelper.DrawRectangle(spr, new Vector2(0, Engine.Resolution.Y - cinemaLine), new Vector2(Engine.Resolution.X, cinemaLine), Color.Black);

            if (Engine.ShowInfoDuringAttack)
                DrawStats(spr, fade);

            // Terrain columns are drawn upward from the top of the bottom bar, so they slide with
            // it.
            Vector2 drawPos = new Vector2(startX, Engine.Resolution.Y - cinemaLine);
            for (int i = 0; i < tiles; i++)
            {
                float height = heightList[i] * tileWidth;
                DrawHelper.DrawRectangle(spr, drawPos - Vector2.UnitY * height, new Vector2(tileWidth, height), Color.Black);

                drawPos.X += tileWidth;
            }

            // Cover blocks go on the second and second-to-last tiles, and only when at least three
            // tiles exist; their height in tiles is twice the cover plus the unit's height below,
            // e.g. 0.5 and 1 give 2 tiles.
            if (tiles > 2)
            {
                if (lineOfSight.MyCover > 0f)
                {
                    float height = tileWidth * (lineOfSight.MyCover * 2 + lineOfSight.Me.GetHeightBelowMe());
                    drawPos = new Vector2(startX + tileWidth, Engine.Resolution.Y - cinemaLine);
                    DrawHelper.DrawRectangle(spr, drawPos - Vector2.UnitY * height, new Vector2(tileWidth, height), Color.Black);
                }
                if (lineOfSight.YourCover > 0f)
                {
                    float height = tileWidth * (lineOfSight.YourCover * 2 + lineOfSight.You.GetHeightBelowMe());
                    drawPos = new Vector2(startX + tileWidth * (tiles - 2),Engine.Resolution.Y - cinemaLine);
                    DrawHelper.DrawRectangle(spr, drawPos - Vector2.UnitY * height, new Vector2(tileWidth, height), Color.Black);
                }
            }
            // t is 0 at underLine and 1 at CINEMA_LINE; cinOffset works out to CINEMA_LINE minus
            // cinemaLine, which keeps the sprites on their columns as the bar moves.
            float t = (cinemaLine - underLine) / (CINEMA_LINE - underLine);

            Vector2 cinOffset = Vector2.UnitY * (CINEMA_LINE - underLine) * (1f - t);
            // Each sprite is scaled by its own animation's width to one tile.
            float myScale = tileWidth / lineOfSight.Me.Animation.Width;
            LivingAnimationSet myAnimation = lineOfSight.Me.Animation;
            spr.Draw(myAnimation.BattleSet.GetTexture(), playerPos + cinOffset + Vector2.UnitY * lineOfSight.Me.PictureOffset * myScale, myAnimation.BattleSet.GetSourceRect(), myAnimation.MyColor, 0f, Vector2.Zero, myScale, SpriteEffects.None, 0f);
            float yourScale = tileWidth / lineOfSight.You.Animation.Width;
            LivingAnimationSet yourAnimation = lineOfSight.You.Animation;
            // The target sprite is drawn mirrored horizontally.
            spr.Draw(yourAnimation.BattleSet.GetTexture(), enemyPos + cinOffset + Vector2.UnitY * lineOfSight.You.PictureOffset * yourScale, yourAnimation.BattleSet.GetSourceRect(), yourAnimation.MyColor, 0f, Vector2.Zero, yourScale, SpriteEffects.FlipHorizontally, 0f);

            //bullets

            foreach (Bullet b in bullets)
                b.Draw(spr);

            //floats
            foreach (TextFloat tf in textFloats)
                tf.Draw(spr, fade);


            // The result text is drawn at 4x with its origin at half the unscaled size, so it
            // centers on textPos; a black copy offset by 4 pixels forms a shadow.
            Vector2 textSize = TextureBin.MainFont.MeasureString(text);
            spr.DrawString(TextureBin.MainFont, text, textPos + Vector2.One * 4f, Color.Black * fade, 0, textSize / 2f, 4f, SpriteEffects.None, 0f);
            spr.DrawString(TextureBin.MainFont, text, textPos, textColor * fade, 0, textSize / 2f, 4f, SpriteEffects.None, 0f);


            // Names go in the bottom corners at 2x, 12 pixels in from the edges; doubling the
            // measured size places the right-hand name flush against its margin.
            textSize = TextureBin.MainFont.MeasureString(lineOfSight.Me.Stats.FullName) * 2f;
            spr.DrawString(TextureBin.MainFont, lineOfSight.Me.Stats.FullName, new Vector2(12, Engine.Resolution.Y - textSize.Y - 12), goodColor * fade, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
            textSize = TextureBin.MainFont.MeasureString(lineOfSight.You.Stats.FullName) * 2f;
            spr.DrawString(TextureBin.MainFont, lineOfSight.You.Stats.FullName, new Vector2(Engine.Resolution.X - 12 - textSize.X, Engine.Resolution.Y - textSize.Y - 12), badColor * fade, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Draws the aim breakdown lines centered at 2x scale. They start one text box height plus
        /// 72 pixels above the screen center, and each line advances by its doubled height plus 4,
        /// with a 2-pixel black shadow.
        /// </summary>
        private void DrawStats(SpriteBatch spr, float alpha)
        {
            List<Tuple<string, Color>> results = shootStats.GetJustAimResults();

            Vector2 textBoxSize = DrawHelper.GetTextBoxSize(results, TextureBin.SmallFont, 4f);

            float yPos = Engine.SCREEN_HEIGHT / 2 - 72 - textBoxSize.Y;
            float middle = Engine.SCREEN_WIDTH / 2;

            foreach (Tuple<string, Color> line in results)
            {
                Vector2 size = TextureBin.SmallFont.MeasureString(line.Item1);

                spr.DrawString(TextureBin.SmallFont, line.Item1, new Vector2((int)(middle - size.X * 2 / 2), yPos) + Vector2.One * 2f, Color.Black * alpha, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);
                spr.DrawString(TextureBin.SmallFont, line.Item1, new Vector2((int)(middle - size.X * 2 / 2), yPos), line.Item2 * alpha, 0f, Vector2.Zero, 2f, SpriteEffects.None, 0f);

                yPos += 4f + size.Y * 2;
            }
        }

        /// <summary>
        /// Sets the camera to lock on something apropriate
        /// </summary>
        public void OverrideCamera()
        {

        }


        /// <summary>
        /// A single shot drawn as a fading streak of up to six recent positions; it counts as Dead
        /// only once its flag is set and its tail has shrunk to nothing.
        /// </summary>
        private class Bullet
        {
            public Vector2 bulletPosition;
            public Vector2 bulletVelocity;
            private Color color;
            public bool Dead
            {
                get
                {
                    return dead && tail.Count == 0;
                }
            }
            private List<Vector2> tail = new List<Vector2>();
            private const int tailLength = 6;
            public bool dead = false;

            public Bullet(Vector2 pos, Vector2 vel, Color color)
            {
                bulletPosition = pos;
                bulletVelocity = vel;
                this.color = color;
            }


            /// <summary>
            /// Each frame a live bullet moves and pushes its new position onto the tail head; the
            /// oldest point drops when the tail exceeds six points or the bullet is dead, so a dead
            /// bullet's tail empties one point per frame.
            /// </summary>
            public void Update(bool success, Vector2 enemyPos, float tileWidth, BattleAnimationSet enemy)
            {
                if (!dead)
                {
                    bulletPosition += bulletVelocity;

                    tail.Insert(0, bulletPosition);
                }

                if (tail.Count > 0 && (tail.Count > tailLength || dead))
                    tail.RemoveAt(tail.Count - 1);

                // A hit stops once it passes the target's center. A miss keeps going, sets the
                // target's Miss animation on every frame past that point, and dies beyond the
                // screen width.
                if (success)
                {
                    if (bulletPosition.X > enemyPos.X + tileWidth / 2f)
                        dead = true;
                }
                else
                {
                    if (bulletPosition.X > enemyPos.X + tileWidth / 2f)
                        enemy.SetTemporaryAnimation(BattleAnimation.Miss, 15);
                    if (bulletPosition.X > Engine.SCREEN_WIDTH)
                        dead = true;
                }
            }


            /// <summary>
            /// Joins consecutive tail points with 4-wide lines whose alpha is (7 - i)/6, e.g. 1 for
            /// the newest segment and 1/3 for the fifth.
            /// </summary>
            public void Draw(SpriteBatch spr)
            {
                for (int i = 1; i < tail.Count; i++)
                {

                    DrawHelper.DrawLine(spr, tail[i], tail[i - 1], color * ((7 - i) / 6f), 4);
                }
            }
        }
    }
}
