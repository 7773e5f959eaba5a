using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.Support;
using YCOM.Entities;

namespace YCOM.BattleRoomElements.BattleEvents
{
    /// <summary>
    /// A battle event that animates a thrown grenade and applies its explosion
    /// </summary>
    public class BattleGrenade : IBattleEvent
    {
        /// <summary>
        /// The stats of the grenade being thrown
        /// </summary>
        private GrenadeStats stats;
        /// <summary>
        /// Guards the throw sound so it plays once per grenade instead of every frame after the
        /// threshold.
        /// </summary>
        private bool throwSound = false;

        //Progress of the grenade along its arc
        private float time;
        /// <summary>
        /// frame cycles 0 to 11, advancing every third update; it selects the 8-pixel-wide grenade
        /// sprite column and alternates the blast texture.
        /// </summary>
        private int frame, timer;
        private Vector2 grenadePos;

        /// <summary>
        /// Basic overflow timer to make sure that the explosion has time to happen
        /// before ending
        /// </summary>
        private int overTimer;

        /// <summary>
        /// A set of floatin pieces of text to inform the player on when life and
        /// abilities are removed
        /// </summary>
        private BufferedList<TextFloat> floatingText = new BufferedList<TextFloat>();

        /// <summary>
        /// Basic default construct to build the action packet
        /// </summary>
        /// <param name="stats">The stats of the thrown grenade</param>
        public BattleGrenade(GrenadeStats stats)
        {
            this.stats = stats;

            //Set the initial time
            time = 0;
            // Zero marks that the explosion has not yet been applied; the first update with time
            // at or past 1 applies damage and moves it to 1.
            overTimer = 0;

            //Update the position of the grenade and start up the animations
            grenadePos = stats.GetArcPosition(0);
        }

        public bool IsFinished()
        {
            // The event ends once overTimer passes 60, giving the explosion and floating text
            // about 60 updates after impact.
            return overTimer > 60;
        }

        /// <summary>
        /// Allows the event lay claim with the camera so it can function properly
        /// </summary>
        public void OverrideCamera()
        {
            stats.room.Camera.Target = grenadePos;
        }

        /// <summary>
        /// Perform a single update, usually a function of a main update function.
        /// Also updates the status of the skill overall.
        /// </summary>
        public void Update()
        {
            // floatingText is iterated here while the removal callbacks only buffer their
            // removals, which are applied afterwards.
            foreach (TextFloat floater in floatingText)
            {
                floater.Update();
            }

            //Aggregate buffers manually because we arent calling true update method
            floatingText.ApplyBuffers();

            //Update animations
            timer += 1;

            if (timer > 2)
            {
                frame++;
                if (frame > 11)
                    frame = 0;

                timer = 0;
            }

            //Update arc funtions
            grenadePos = stats.GetArcPosition(time);

            //Yay sounds
            if (time > 0.2)
            {
                if (!throwSound)
                {
                    SoundBin.PlaySound("throw");
                    throwSound = true;
                }
            }

            // time grows by 0.01 per update, so the arc lasts about 100 updates; float rounding
            // decides whether the last step lands just below or at 1.
            if (time < 1)
            {
                //Keep it rolling
                time += 0.01f;
            }
            else
            {
                // This branch runs exactly once: damage, ash tiles and turn end happen on the
                // first impact update, and the increment stops it from repeating.
                if (overTimer == 0)
                {
                    SoundBin.PlaySound("explode");
                    //After the grenade reaches its finish it starts an overtimer
                    //which assures that the explosion continues and the score keeping
                    //doesnt skip a beat

                    //Decrement life points of all soldiers on grenade range
                    foreach (Vector2Int effectGrid in stats.GetEffectArea())
                    {
                        // Every tile in the effect area is ashed, whether or not an entity stands
                        // on it.
                        stats.room.GetTileAtGrid(effectGrid).SetToAshTexture();

                        var ent = stats.room.FindEntityAtGrid(effectGrid);
                        if (ent != null)
                            if (ent is LivingEntity)
                            {
                                // The number is placed in screen space by transforming the entity
                                // centre with the camera matrix, since the floaters are drawn
                                // without a camera transform.
                                floatingText.Add(new TextFloat(Vector2.Transform(
                                    ent.Center - Vector2.One * 10,
                                    stats.room.Camera.GetTranslation()),
                                    "-" + stats.GrenadeDamage,
                                    (TextFloat t) =>
                                    {
                                        floatingText.BufferRemove(t);
                                    }));
                                (ent as LivingEntity).Damage(stats.GrenadeDamage,
                                stats.thrower);
                            }
                    }

                    //End the turn immediately
                    stats.room.battleControl.EndEntityTurn();

                    // Ending the turn happens before overTimer leaves zero, so it is called only
                    // once per grenade.
                    overTimer++;
                }
                else       
                {
                    overTimer++;

                    // At 40 the blast drawing stops, tiles are flattened and smog is added, so the
                    // visible fireball matches the terrain change.
                    if (overTimer == 40)
                    {
                        //Flatten all area grids
                        foreach (Vector2Int effectGrid in stats.GetEffectArea())
                        {
                            stats.room.GetTileAtGrid(effectGrid).Height = 0;
                        }

                        //Make sure the smog starts to cover the battlefield appropriately
                        stats.room.smog.AddPoof(stats.destGrid, stats.room);
                    }
                }

            }
        }

        /// <summary>
        /// Draw the effect onto the object collection that gives allowance to draw at different depths
        /// </summary>
        /// <param name="spr"></param>
        public void Draw(SpriteBatch spr)
        {
            var mat = stats.room.Camera.GetTranslation();

            //Draw the fireballs
            if (overTimer < 40 && time > 1)
            {
                // frame / 3 swaps the texture every three frames, e.g. frames 0 to 2 use blast0
                // and 3 to 5 use blast1.
                var tex = (frame / 3) % 2 == 0 ? TextureBin.GetTexture("blast0") : TextureBin.GetTexture("blast1");
                var origin = new Vector2(tex.Width, tex.Height);
                // The blast is drawn at the arc end point rather than grenadePos, so it stays
                // fixed at the destination.
                var pos = Vector2.Transform(stats.GetArcPosition(1f), mat);
                spr.Draw(
                    tex,
                    pos,
                    null,
                    Color.White,
                    0,
                    new Vector2(origin.X / 2, origin.Y * 0.67f),
                    stats.room.Camera.Zoom * 1.3f,
                    SpriteEffects.None,
                    0);
            }

            //Draw the grenade
            if (time <= 1)
            {
                var tex = TextureBin.GetTexture("grenade");
                // The origin is halved again in the call, giving (4, 4), the centre of one 8 by 8
                // sprite cell.
                var origin = new Vector2(8, 8);
                var pos = Vector2.Transform(grenadePos, mat);
                spr.Draw(
                    tex,
                    pos,
                    new Rectangle(8 * frame, 0, 8, 8),
                    Color.White,
                    0,
                    origin / 2,
                    stats.room.Camera.Zoom,
                    SpriteEffects.None,
                    0);
            }

            //draw text floaters
            foreach (TextFloat floater in floatingText)
            {
                floater.Draw(spr, 1f);
            }
        }
    }
}
