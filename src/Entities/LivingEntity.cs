using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.BattleRoomElements;
using YCOM.BattleRoomElements.BattleEvents;
using YCOM.Rooms;
using YCOM.Support;

namespace YCOM.Entities
{
    public class LivingEntity : Entity
    {
        public EntityStats Stats;       //The Stats belonging to this LivingEntity

        public LivingAnimationSet Animation { get; set;}  //The Animations for this LivingEntity
        protected Team team;            //The team this LivingEntity belongs to

        #region Grid&Position
        protected Vector2Int prevGridPosition;        //Used for checks for things such as changes in position/GridPosition
        protected Vector2 prevPosition;

        private int HEALTH_BAR_LENGTH = 4;                        //The amount of healhbar elements per row
        protected float PixelHeight = 0;
        protected float PixelHeightVelocity = 0;
        public Vector2 Velocity = Vector2.Zero;
        #endregion

        #region ActionStuff
        protected EntityWalkingSet walkingSet = null;
        protected List<LineOfSight> enemiesInSight = new List<LineOfSight>();
        #endregion

        #region HUD/Display
        protected Color healthBarColor = Color.Gray;
        protected Color selectorColor = Color.Gray;

        public float PictureOffset = 0;

        public bool Grounded { get; private set; }
        public bool Overwatch { get; protected set; }  //Whether or not the Entity is currently is currently on Overwatch using the willOverwatchSetting.
        public bool Dead { get; protected set; }
        #endregion

        #region Cover
        public EntityCover coverSet;
        #endregion
        public LivingEntity(Vector2 position, Team team, LivingAnimationSet animation, BattleRoom room, EntityStats stats = null) : base(position, room)
        {
            this.Animation = animation;
            this.team = team;
            Dead = false;

            PictureOffset = -(Animation.Height - (this.Size.Y+2));

            //If the stats are null then there has been no stat values passed to it, and standard values instead are used.
            if (stats == null)
                this.Stats = new EntityStats();
            else
                this.Stats = stats;

            if (this.team == room.YourTeam)
            {
                selectorColor = Color.Blue;
                healthBarColor = new Color(80,80, 255);
            }
            else if (this.team == room.EnemyTeam)
            {
                selectorColor = Color.Red;
                healthBarColor = Color.Red;
            }

            prevGridPosition = GridPosition;
            prevPosition = Position;

            coverSet = new EntityCover(this);
        }

        /// <summary>
        /// Updates the LivingEntity. Calls the Update Method in Entity as well.
        /// </summary>
        public override void Update()
        {
            // The parameterless update treats the entity as not in its turn, so it snaps to its
            // tile and runs no AI.
            Update(false);
            base.Update();
        }

        protected bool currentlyActivated = false;      //If this LivingEntity is currently activated (e.g. in the middle of a turn)
        /// <summary>
        /// Updates the LivingEntity. Calls the Update Method in Entity as well.
        /// </summary>
        /// <param name="activated">
        /// Whether or not this LivingEntity is activated (e.g. in the middle of a turn).
        /// </param>
        public void Update(bool activated)
        {
            // Gravity runs before movement, so Height is up to date for the collision and ground
            // checks below.
            HandleGravity();
            currentlyActivated = false;
            if (activated)
            {
                currentlyActivated = activated;
                RunAI();
                FreeMove(Velocity);
            }
            else
            {
                Velocity = Vector2.Zero;
                // Outside its own turn the entity is snapped to its tile centre and its drawn
                // height to its tile Height, discarding any sub-tile offset or fall.
                Vector2 GoalPosition = (GridPosition.ToVector2() + Vector2.One * 0.5f) * room.TILE_SIZE;
                PixelHeight = Height * room.HEIGHT_CHANGE;

                if (Center != GoalPosition)
                    Center = GoalPosition;
            }

            // Compared against the previous update's cell, so reactions such as overwatch fire
            // once per cell entered, not every frame.
            if (prevGridPosition != GridPosition)
                HandleNewGridPosition();
            prevGridPosition = GridPosition;
            prevPosition = Position;

            Animation.Update(this);
        }

        /// <summary>
        /// Called this method when the turn starts. Use for setting up things to start the turn.
        /// </summary>
        public virtual void TurnStart()
        {
            Overwatch = false;
            walkingSet = new EntityWalkingSet(room, this, Stats.WalkDistance);
            enemiesInSight = GetEnemiesInSight();

        }

        /// <summary>
        /// This Method is called when the turn is resumed (e.g. after walking). 
        /// </summary>
        public virtual void ResumeTurn()
        {
            enemiesInSight = GetEnemiesInSight();
            if (walkingSet != null)
            {
                // The new walking set must be built from where the turn started, so the position
                // is moved there temporarily and then restored. Without the restore the entity
                // would jump back.
                Vector2Int prevGrid = GridPosition;
                int prevHeight = Height;
                GridPosition = walkingSet.Start;
                Height = walkingSet.StartHeight;

                walkingSet = new EntityWalkingSet(room, this, Stats.WalkDistance);

                GridPosition = prevGrid;
                Height = prevHeight;
            }
        }

        /// <summary>
        /// Damages this LivingEntity and calls for death if the health goes <= 0.
        /// </summary>
        /// <param name="damage">The amount of damage delt</param>
        /// <param name="attacker">The LivingEntity responsible for the damage.</param>
        public virtual void Damage(int damage, LivingEntity attacker)
        {
            room.SplatterBlood(GridPosition, Height);
            // Health can go below zero. The health bar loop then draws nothing.
            Stats.Health -= damage;
            if (Stats.Health <= 0)
                Death(attacker);
        }

        /// <summary>
        /// This method is called when the LivingEntity has to die.
        /// </summary>
        public virtual void Death(LivingEntity attacker)
        {
            // Requires a non-null attacker.
            attacker.Stats.AmIAKiller = true;
            if (attacker is Player)
                Tutorial.Show("Promotion");

            room.battleControl.ScheduleEvent(new BattleNotice(Stats.FullName + " died!", this, 45));
            room.SplatterDecal(GridPosition, Height, Animation.DeadSprite);
            // Taken out of the turn order and its team before Dead is set. The active turn is
            // ended last, so the turn logic no longer sees it as a member.
            room.battleControl.UnscheduleEntityTurn(this);
            team.RemoveTeamMember(this);
            Dead = true;

            if (room.battleControl.ActiveEntity == this)
                room.battleControl.EndEntityTurn();
        }

        /// <summary>
        /// Method used when the LivingEntity enters a new GridPosition in order to update GridPosition specefic mechanics.
        /// </summary>
        protected virtual void HandleNewGridPosition()
        {
            coverSet.UpdateCover();
            enemiesInSight = GetEnemiesInSight();

            foreach (LineOfSight line in enemiesInSight)
            {
                // Only enemies this entity can see, that are on overwatch and in a cell visible
                // through the fog map, may react.
                if (line.You.Overwatch && room.CheckFogMap(line.You.GridPosition))
                {
                    List<LineOfSight> linesForOther = line.You.GetEnemiesInSight();
                    // Sight is recomputed from the watcher's side, because seeing is not assumed
                    // to go both ways. If the watcher has no line back, its overwatch is cancelled
                    // and an error title is shown instead.
                    LineOfSight shotLine = linesForOther.Find((LineOfSight l) => { return l.You == this; });
                    if (shotLine != null)
                    {
                        ShootStats reactionShootStats = new ShootStats(shotLine);
                        // No shot is scheduled at 0% aim. Overwatch stays on, so it can fire on a
                        // later step.
                        if (reactionShootStats.AimPercentage > 0)
                        {
                           

                            room.battleControl.ScheduleEvent(new BattleNotice(shotLine.Me.Stats.FullName + " takes a reaction shot!", line.You, 45));
                            room.battleControl.ScheduleEvent(new BattleShoot(shotLine, shotLine.Me.team == room.YourTeam, false));
                            // Overwatch is cleared by a scheduled event after the shot rather than
                            // now, so each watcher fires at most one reaction shot. Other watchers
                            // in this loop can still each fire.
                            room.battleControl.ScheduleEvent(new BattleDelegate(1, () => { shotLine.Me.Overwatch = false; }));
                        }
                    }
                    else
                    {
                        room.battleControl.ScheduleEvent(new BattleTitle(20, new List<string> { "OVERWATCH", "ERROR" }, new List<Color> { Color.Red, Color.Red }));
                        line.You.Overwatch = false;
                    }


                }
            }

           
        }

        /// <summary>
        /// This method is used for the AI to figure out which move to make next. 
        /// </summary>
        public virtual void RunAI() { }

        /// <summary>
        /// Called when this LivingEntity collides with another entity while moving.
        /// </summary>
        /// <param name="e">The entity being collided with</param>
        /// <param name="moveDir">The direction of movement.</param>
        protected virtual void HandleCollision(Entity e, Vector2 moveDir)
        {
        }

        /// <summary>
        /// Used in drawing. Wherever the camera should be.
        /// </summary>
        /// <returns></returns>
        public virtual Vector2 GetCameraTarget()
        {
            return Center;
        }

        /// <summary>
        /// The drawing method of this LivingEntity.
        /// </summary>
        /// <param name="spr">
        /// The spritebatch with which to draw the Entity.
        /// </param>
        public override void Draw(SpriteBatch spr)
        {
            // Hidden by the fog map: the shadow, selector and health bar are skipped too.
            if (!room.CheckFogMap(GridPosition))
                return;
            float entityDrawLayer = GetDrawLayer(0f);
            // The shadow uses the lowest ground under the shrunken box, so it stays on the floor
            // next to a ledge.
            float shadowsDrawLayerYPosition = GetLowestHeightBelowMe(4f);
            float shadowsDrawLayer = room.GetGridDrawLayer(GridPosition, (int)shadowsDrawLayerYPosition, 1f / 40);
            
            int tileHeightBelowMe = room.GetTileAtGridSafe(GridPosition).Height;

            // The shadow only shows while the drawn height differs from the tile height, that is,
            // while falling or moving.
            if (PixelHeight != Height * room.HEIGHT_CHANGE)
            {

                spr.Draw(TextureBin.GetTexture("shadow"), new Rectangle((int)Position.X, (int)(Position.Y - shadowsDrawLayerYPosition * room.HEIGHT_CHANGE), (int)Size.X, (int)Size.Y), null, Color.Wheat * 0.5f, 0f, Vector2.Zero, SpriteEffects.None, shadowsDrawLayer);
            }

           

            DrawCharacter(spr, entityDrawLayer);
            // Drawn just in front of the character, at the height of the tile under the centre
            // rather than the entity's own height.
            spr.Draw(TextureBin.GetTexture("selector"), new Rectangle(GridPosition.X * room.TILE_SIZE, GridPosition.Y * room.TILE_SIZE - tileHeightBelowMe * room.HEIGHT_CHANGE, room.TILE_SIZE, room.TILE_SIZE), null, selectorColor, 0f, Vector2.Zero, SpriteEffects.None, entityDrawLayer + 0.01f);


            

            #region healthBar
            Texture2D healthUnitTexture = TextureBin.GetTexture("healthUnit");
            Vector2 startHealthHBPosition = Position + new Vector2(Size.X + 1, -PixelHeight - healthUnitTexture.Height * 2);

            for (int i = 0; i < Stats.Health; i++)
            {
               // Units are laid out in rows of HEALTH_BAR_LENGTH (four), stacked
               // upward. Neighbours overlap by one pixel. 6 health gives a row of 4 and then 2
               // above it.
               spr.Draw(healthUnitTexture, startHealthHBPosition + new Vector2((healthUnitTexture.Width - 1) * (i % HEALTH_BAR_LENGTH), -healthUnitTexture.Height * (i / HEALTH_BAR_LENGTH)), healthBarColor);
            }
            // The underline width covers at most one full row: min(4, health) units.
            spr.Draw(TextureBin.GetTexture("darkPixel"), startHealthHBPosition + Vector2.UnitY * (healthUnitTexture.Height + 1), null, healthBarColor, 0f, Vector2.Zero, new Vector2(Math.Min(HEALTH_BAR_LENGTH, Stats.Health) * (healthUnitTexture.Width - 1), 1), SpriteEffects.None, 0f);
            #endregion

            if (currentlyActivated && walkingSet != null)
                walkingSet.DrawSet(spr, selectorColor);
        }

        protected void DrawCharacter(SpriteBatch spr, float layer)
        {
            spr.Draw(Animation.GetTexture(), this.Position + new Vector2(-1, -1 + PictureOffset - PixelHeight), Animation.GetSourceRect(), Animation.MyColor, 0f, Vector2.Zero, 1f, Animation.SpriteFlip, layer);
        }

        /// <summary>
        /// Meant to be overwritten. Used for drawing stuff that indicate something specefically unique.
        /// </summary>
        /// <param name="spr">
        /// The SpriteBatch used for drawing.
        /// </param>
        public virtual void DrawHUDInfo(SpriteBatch spr)
        {
        }





        /// <summary>
        /// Calculates the lines of sights between "This" LivingEntity and the other teams LivingEntities.
        /// </summary>
        /// <returns>
        /// Returns the lines of sight between "This" LivingEntity and the other team's LivingEntities.
        /// </returns>
        protected List<LineOfSight> GetEnemiesInSight()
        {
            List<LineOfSight> toReturn = new List<LineOfSight>();
            foreach (LivingEntity enemy in room.GetOtherTeam(team).TeamMembers)
            {
                LineOfSight line = new LineOfSight(this, enemy);
                if (line.CanSeeOther)
                {
                    toReturn.Add(line);
                }
            }
            return toReturn;
        }





        //Below is all the grid and movement specefic Mechanics

        /// <summary>
        /// Applies gravity to the pixel height of the LivingEntity and updates its height in tiles.
        /// </summary>
        public void HandleGravity()
        {
            Grounded = false;
            // Converts the ground under the entity into pixels to compare with PixelHeight. It
            // falls at 0.2 px per update squared, and landing stops the fall and sets Grounded.
            int heightBelowMe = GetHeightBelowMe()*room.HEIGHT_CHANGE;
            PixelHeightVelocity -= 0.2f;
            PixelHeight += PixelHeightVelocity;
            if (PixelHeight < heightBelowMe)
            {
                PixelHeight = heightBelowMe;
                PixelHeightVelocity = 0;
                Grounded = true;
            }
            // Floor, so Height only rises once PixelHeight reaches a full step.
            Height = (int)Math.Floor(PixelHeight / room.HEIGHT_CHANGE);
        }

        /// <summary>
        /// Freely Moves the LivingEntity according to the velocity given.
        /// </summary>
        /// <param name="velocity">
        /// The direction to move the LivingEntity free in.
        /// </param>
        public void FreeMove(Vector2 velocity)
        {
            // X and Y are resolved separately so a diagonal move slides along a wall instead of
            // stopping on both axes.
            Position.X += velocity.X;
            if (IntersectsWithGround() != null)
            {
                Tile tile = room.GetTileAtGridSafe((Vector2Int)IntersectsWithGround());
                // The blocking tile is wrapped as a temporary entity. extra 0.99 stops the box
                // just short of the tile edge when moving in the positive direction, so its last
                // pixel does not fall into the tile.
                HandleMoveXCollision(new TileEntity(room.GetPixelFromGrid((Vector2Int)IntersectsWithGround()), tile.MyType, room, tile.Height), velocity, 0.99f);
            }
                

            foreach (Entity entity in room.Entities)
            {

                if (entity != this)
                    if (IntersectsWith(entity))
                        HandleMoveXCollision(entity, velocity, 0f);
            }


            Position.Y += velocity.Y;
            if (IntersectsWithGround() != null)
            {
                Tile tile = room.GetTileAtGridSafe((Vector2Int)IntersectsWithGround());
                HandleMoveYCollision(new TileEntity(room.GetPixelFromGrid((Vector2Int)IntersectsWithGround()), tile.MyType, room, tile.Height), velocity, 0.99f);
            }
            foreach (Entity entity in room.Entities)
            {
                if (entity != this)
                    if (IntersectsWith(entity))
                        HandleMoveYCollision(entity, velocity, 0f);
            }


            if (!room.IsGridOnMap(GridPosition))
            {
                // Clamps the cell back onto the map, which recentres the entity in that edge tile.
                GridPosition = new Vector2Int(Math.Min(room.Width - 1, Math.Max(0, GridPosition.X)), Math.Min(room.Height - 1, Math.Max(0, GridPosition.Y)));
            }



            // Any remaining overlap with taller ground lifts the entity onto it at tile height +
            // 1.
            if ((IntersectsWithGround() != null))
                Height = room.GetTileAtGrid((Vector2Int)IntersectsWithGround()).Height + 1;
        }

        /// <summary>
        /// Handles if the velocity is in positive y direction, and otherwise. 
        /// </summary>
        /// <param name="entity"> The entity collided with</param>
        /// <param name="velocity">The velocity which we are moving into.</param>
        /// <param name="extra">Supposedly this is to compensate for changes in pixel exact values.</param>
        private void HandleMoveYCollision(Entity entity, Vector2 velocity, float extra)
        {
            HandleCollision(entity, new Vector2(0, velocity.Y));
            if (velocity.Y > 0)
                Position.Y = entity.Position.Y - this.Size.Y + extra;
            else if (velocity.Y < 0)
                Position.Y = entity.Position.Y + entity.Size.Y;
        }

        /// <summary>
        /// Handles if the velocity is in positive x direction, and otherwise. 
        /// </summary>
        /// <param name="entity"> The entity collided with</param>
        /// <param name="velocity">The velocity which we are moving into.</param>
        /// <param name="extra">Supposedly this is to compensate for changes in pixel exact values.</param>
        private void HandleMoveXCollision(Entity entity, Vector2 velocity, float extra)
        {
            HandleCollision(entity, new Vector2(velocity.X, 0));
            if (velocity.X > 0)
            {
                Position.X = entity.Position.X - this.Size.X + extra;
            }
            else if (velocity.X < 0)
            {
                Position.X = entity.Position.X + entity.Size.X;
            }
        }
        
        /// <summary>
        /// Moves the LivingEntity to the given position.
        /// </summary>
        /// <param name="pos">The gridposition of where the LivingEntity is to move to.</param>
        public void GridMove(Vector2Int pos)
        {
            
            // Moves straight to the cell and takes its tile height if reachable. Otherwise
            // whatever stands there gets a collision call, and this entity stays put.
            if (room.IsGridReachable(pos, Height))
            {
                GridPosition = pos;
                Height = room.GetTileAtGrid(pos).Height;
            }
            else
            {
                Entity other = room.FindEntityAtGrid(pos);
                if (other != null)
                    other.ReactToCollision(this);
            }
        }
    }
}
