using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace YCOM.Support
{
    // a set of animations
    public class AnimationSet
    {
        // the current animation
        protected int currentAnimation;
        // an all animations this is
        protected List<Animation> animations = new List<Animation>();
        // flip our sprite, use like Flipflop.Spriteflip = 
        //             SpriteEffects.FlipHorizontally;
        public SpriteEffects SpriteFlip = SpriteEffects.None;

        /// <summary>
        /// the animation played whenever no temporary one is running
        /// </summary>
        private int defaultAnimation;

        // when we get a temporary animation, we revert to our default
        // one after this timer runs out
        private int timer;
        // stop if the animation stops
        private bool resetOnAnimationEnd = false;

        /// <summary>
        /// frame width of the current animation; height is the whole texture height, so frames must
        /// sit in a single row
        /// </summary>
        public int Width { get { return animations[currentAnimation].FrameWidth; } }
        public int Height { get { return GetTexture().Height; } }
        
        // run all the logic for our animations, and the reset stuff
        public virtual void Update()
        {
            // the current animation advances before the timer check, so a finished temporary
            // animation still gets its last frame
            animations[currentAnimation].Update();

            // if we should reset on animation end, we
            // reset our timer if we should
            if (timer > 0 && 
                animations[currentAnimation].HasRunOnce &&
                resetOnAnimationEnd)
                timer = 0;

            // a timer of 0 means no temporary animation, and each update puts the default back
            if (timer > 0) timer--;
            else currentAnimation = defaultAnimation;
        }

        /// <summary>
        /// drops any temporary animation right away, for example when walking starts
        /// </summary>
        public void ClearTemporaryAnimation()
        {
            currentAnimation = defaultAnimation;
            timer = 0;
            resetOnAnimationEnd = false;
        }

        // set a temporary animation out of the default range
        // which last for a certain amount of time, until we
        // reset to the default animation. set reset on end meaning
        // we reset when the animation loops (if the animation has a fixed
        // number of loops)
        public void SetTemporaryAnimation(int tempAnimation, int timer, bool resetOnEnd)
        {
            // no bounds check; the index must be less than the number of animations added
            currentAnimation = tempAnimation;
            // restarted so HasRunOnce starts false and reset-on-end does not fire at once
            animations[currentAnimation].Reset();
            this.timer = timer;
            this.resetOnAnimationEnd = resetOnEnd;
        }

        // set the default animation, the one to revert to
        public void SetDefaultAnimation(int defaultAnimation)
        {
            this.defaultAnimation = defaultAnimation;
            // while a temporary animation runs, only the fallback changes and the current one
            // keeps playing
            if (timer == 0)
                currentAnimation = defaultAnimation;
        }

        public Texture2D GetTexture() { return animations[currentAnimation].GetTexture(); }
        public Rectangle GetSourceRect() { return animations[currentAnimation].GetSourceRect(); }
        
        // default draw
        public virtual void Draw(SpriteBatch spr, Vector2 Position, Color color,
                SpriteEffects spriteEffect = SpriteEffects.None)
        {
            spr.Draw(GetTexture(), Position, GetSourceRect(),
                    color, 0, Vector2.Zero, 1,
                    spriteEffect
                    , 0);
        }

    }
}
