using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using YCOM.Support;
using YCOM.BattleRoomElements;

namespace YCOM.Entities
{
    // demonstrates how to create an enemy
    public class Enemy : LivingEntity
    {
        // where we want to walk
        protected List<Vector2Int> moves = new List<Vector2Int>();

        // our current target
        private LivingEntity target = null;

        // sometimes we don't fire with our leftover AP and instead wait for an enemy
        private int OVERWATCH_CHANCE = 30;

        // basic constructor
        public Enemy(Vector2 Position, Team team, Rooms.BattleRoom room)
            : base (Position,team,
                    new LivingAnimationSet(AnimationCharacter.Alien),
                    room,null)
        {
            Stats.MaxHealth = HQ.Stats.Constants.Settings.GruntHealth; 
            Stats.Health = HQ.Stats.Constants.Settings.GruntHealth;
            Stats.Attack = HQ.Stats.Constants.Settings.GruntAttack;
        }

        // every frame called by battlecontrol,
        // assuming this enemy is active
        public override void RunAI()
        {
            base.RunAI();

            // if we have a list of places to walk to,
            // walk their
            if (moves != null && moves.Count > 0)
            {
                // aim at the middle of the next tile, e.g. grid (3,2) with 32-pixel tiles is pixel
                // (112,80)
                Vector2 dest = ((moves[0].ToVector2() + Vector2.One * 0.5f) * room.TILE_SIZE);
                // compare squared lengths so no square root is needed; within one step of the tile
                // we snap instead of overshooting
                if ((dest - Center).LengthSquared() > Stats.MoveSpeed * Stats.MoveSpeed)
                {
                    Velocity = Vector2.Normalize(dest - Center) * Stats.MoveSpeed;
                }
                else
                {
                    Velocity = Vector2.Zero;
                    // snapping to the exact tile center keeps rounding from piling up over a long
                    // path
                    Center = dest;
                    // the path is consumed from the front, so the last entry is the final
                    // destination
                    moves.RemoveAt(0);
                }
            }
            // when we've reached our destination, perform
            else RunAfterWalkingAI();
        }

        /// <summary>
        /// runs once the path is empty; every branch either schedules a shot or ends the turn
        /// through overwatch
        /// </summary>
        protected virtual void RunAfterWalkingAI()
        {
            // if we can see enemies
            if (enemiesInSight.Count > 0)
            {
                // find the enemy in sight with the best
                // odds of being hit
                int best = 0;
                // seeded with the first entry, so the loop's first pass compares it against itself
                // and changes nothing
                int maxAim = new ShootStats(enemiesInSight[best]).AimPercentage;
                for (int i = 0; i < enemiesInSight.Count; i++)
                {

                    ShootStats s = new ShootStats(enemiesInSight[i]);
                    if (s.AimPercentage > maxAim)
                    {
                        maxAim = s.AimPercentage;
                        best = i;
                    }
                }

                // keep best aim percentage, and shoot them,
                // with some random chance to go on overwatch instead
                if (maxAim > OVERWATCH_CHANCE + MathExtra.GetRandomInt(-5,20))
                {
                    target = enemiesInSight[best].You;
                    // target is kept so the camera can follow the shot
                    room.battleControl.ScheduleEvent(new BattleRoomElements.BattleEvents.BattleShoot(enemiesInSight[best],false,true));
                }
                // if we don't have anyone in our crosshairs, we wait for someone
                // to move in 
                else {StartOverwatch();}
            }

            // if we can't see anyone, we wait for someone
            else {StartOverwatch();}
        }

        // implement overwatch
        private void StartOverwatch()
        {
            room.battleControl.ScheduleEvent(
                new BattleRoomElements.BattleEvents.BattleNotice("OVERWATCH", this, 45));
            Overwatch = true;
            room.battleControl.EndEntityTurn();
        }

        // at the start of our turn, we formulate a plan for what
        // to do
        public override void TurnStart()
        {
            // cleared first so the camera does not follow last turn's target while this turn is
            // planned
            target = null;
            base.TurnStart();

            // formulate ai plan
            FormulateAIPlan();

            // move to where we should go
            if (moves.Count > 0 && 
                !room.CheckFogMap(GridPosition) &&
                !room.CheckFogMap(moves[moves.Count - 1]))
            {
                // when both the start and the end tile are outside fog the walk is skipped and we
                // teleport, since the player has no view of it
                GridPosition = moves[moves.Count - 1];
                // three times in four a non-hulk teleporting enemy also sets overwatch
                if(MathExtra.GetRandomInt(0,4) != 0 && this is HulkEnemy == false)

                    Overwatch = true;
                moves.Clear();
                room.battleControl.EndEntityTurn();
            }
        }

        // if we get stuck, we go for it
        protected override void HandleCollision(Entity e, Vector2 moveDir)
        {
            base.HandleCollision(e, moveDir);
            // a jump only starts from the ground, so repeated collisions in the air do not stack
            // upward speed
            if (Grounded) PixelHeightVelocity = Stats.JumpPower;
        }

        // this is taken into account when the battleControl fixes

        // the camera
        public override Vector2 GetCameraTarget()
        {
            if (target != null) return target.Center;
            return Center;
        }

        // we optimize our walking
        protected virtual void FormulateAIPlan()
        {
            // this algorithm stinks
            int tallyTop = 0;
            // stays null if no tile scores above zero, and then the old moves are kept
            Vector2Int? tallyPos = null;

            // one cover object is reused and re-pointed at each tile instead of being rebuilt
            EntityCover cover = new EntityCover(this);
            // we just brute force our way through each tile we can walk to
            foreach (Vector2Int p in walkingSet.GetEntireSet())
            {
                // tally the number of friendly entities supporting us, and
                // tally the number of enemeis we could see
                cover.UpdateCover(p);
                int tally = EvaluateTilePlausibility(p,cover);
                // store this to decide if this tile is the best tile
                if (tally > tallyTop)
                {
                    tallyPos = p;
                    tallyTop = tally;
                }
            }
            // if tallypos is somewhere not here
            if (tallyPos.HasValue)
                moves = walkingSet.GetPathToPosition(tallyPos.Value);
        }

        /// <summary>
        /// scores a tile by standing on it for a moment; returns -1 for unreachable tiles, which
        /// never beats the starting tally of 0
        /// </summary>
        protected virtual int EvaluateTilePlausibility(Vector2Int pos, EntityCover cover)
        {
            if (!walkingSet.CanWalkToPosition(pos))
                return -1;
            Vector2Int startGrid = GridPosition;
            int startHeight = Height;

            // position and height are changed so cover and line of sight are measured from the
            // candidate tile; both must be restored before returning
            GridPosition = pos;
            Height = room.GetTileAtGrid(pos).Height;

            int tally = 0;

            foreach (LivingEntity e in room.GetOtherTeam(team).TeamMembers)
            {
                // we want cover
                float coverMax = cover.GetMaximumCoverFromOtherPos(e.GridPosition);
                // e.g. cover 0.7 adds 10, cover 0.4 adds 6, cover 0.2 adds nothing
                if (coverMax > 0.6f) tally += 10;
                else if (coverMax > 0.3f) tally += 6;
                
                // and see
                LineOfSight los = new LineOfSight(this, e);
                // if we can see people
                if (los.CanSeeOther)
                {
                    ShootStats stats = new ShootStats(los);

                    // we either add or subtract to go against people on overwatch
                    if (los.You.Overwatch) tally += -2;
                    else tally += 8;

                    // and we add in our general shooting stats

                    tally += stats.AimPercentage / 10;
                    // e.g. 70 aim and 40 crit add 7 + 1
                    tally += stats.CritPercentage / 40;
                }
                // if we can't see people, then we weakly want to get
                // further away from them
                else tally += Math.Max(0, 6 - (int)(pos - e.GridPosition).ToVector2().Length() / 2);

                // a hook for subclasses, added once per member of the other team
                tally += ExtraTallyPerOtherTeam(pos, e);
            }
            // we just add a random number on to our tally to get
            // some deviation
            tally += MathExtra.GetRandomInt(0, 5);

            // reset our position properties
            GridPosition = startGrid;
            // no early return sits between the swap and here, so the real position is always put
            // back
            Height = startHeight;
            return tally;
        }

        /// <summary>
        /// the base enemy adds nothing
        /// </summary>
        protected virtual int ExtraTallyPerOtherTeam(Vector2Int pos, LivingEntity e)
        {
            return 0;
        }
    }

    // this is an aggressive enemy
    public class AngryEnemy : Enemy
    {
        // we store how far we walked
        private int walkDistance;

        // here we overwrite the constructor, and alter stats
        public AngryEnemy(Vector2 position, Team team, Rooms.BattleRoom room)
            : base(position, team, room)
        {
            Stats.Health = HQ.Stats.Constants.Settings.AngryHealth;
            Stats.MaxHealth = HQ.Stats.Constants.Settings.AngryHealth;
            Stats.Attack = HQ.Stats.Constants.Settings.AngryAttack;

            Animation.MyColor = Color.Pink;
            Stats.LaserColor = Color.Purple;

            // e.g. a walk distance of 6 becomes 15, truncated
            Stats.WalkDistance = (int)(Stats.WalkDistance * 2.5f);
        }

        // we overwrite this, we demonstrate that we either 
        // attack (if we stayed put) or we do nothing else
        protected override void RunAfterWalkingAI()
        {
            // walkDistance counts path steps, so attacking is only allowed after a short walk
            if (walkDistance <= HQ.Stats.Constants.Settings.AngryWalkDistanceWithAttack)
                base.RunAfterWalkingAI();
            else
            {
                // end the enemy turn
                room.battleControl.EndEntityTurn();
            }
        }

        protected override void FormulateAIPlan()
        {
            base.FormulateAIPlan();
            // read after the base plan, so it holds the new path length, or the old one if no tile
            // scored above zero
            walkDistance = moves.Count;
        }

        // here we make them go closer to other people
        protected override int ExtraTallyPerOtherTeam(Vector2Int pos, LivingEntity e)
        {
            // basically if we can get closer to a target
            // tile, we go to it. otherwise we just
            // kinda go outwards 
            int gridDist = (int)(pos - e.GridPosition).ToVector2().Length();
            // closeness bonus: distance 0 gives 30, distance 10 gives 30 - 19 = 11, and it reaches
            // 0 at about distance 13
            int closeness =
                Math.Max(0, 30 - (int)(Math.Pow(gridDist, 1.3f)));
            // builds a whole path for every tile and every enemy; tiles within 6 steps get 10 more
            if (walkingSet.GetPathToPosition(pos).Count <= 6)
                closeness += 10;
            return base.ExtraTallyPerOtherTeam(pos, e) + closeness;
        }
    }
}

namespace YCOM.Entities
{
    // a big, slow and tough enemy
    public class HulkEnemy : Enemy
    {
        public HulkEnemy(Vector2 position, Team team, Rooms.BattleRoom room)
            : base(position, team, room)
        {
            Stats.Health = HQ.Stats.Constants.Settings.HulkHealth;
            Stats.MaxHealth = HQ.Stats.Constants.Settings.HulkHealth;
            Stats.Attack = HQ.Stats.Constants.Settings.HulkAttack;
            Stats.WalkDistance = HQ.Stats.Constants.Settings.HulkWalkDistance;

            Animation.MyColor = Color.DarkSeaGreen;
        }
    }
}
