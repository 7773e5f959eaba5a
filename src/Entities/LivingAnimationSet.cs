using YCOM.Support;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using YCOM.BattleRoomElements;


namespace YCOM.Entities
{
    // this is the animation for a living entity.
    // contains methods which alter the animation based on whether
    // the entity is walking.
    public class LivingAnimationSet : AnimationSet
    {
        /// <summary>
        /// tint used for this character; subclasses can change it
        /// </summary>
        public Color MyColor;
        public BattleAnimationSet BattleSet;
        public Texture2D DeadSprite;

        /// <summary>
        /// the order added fixes the indices: 0 stand, 1 run, 2 to 7 idle variants used as
        /// temporary animations
        /// </summary>
        public LivingAnimationSet(AnimationCharacter a)          
        {
            switch (a)
            {
                // each case is for each type of special entity
                case AnimationCharacter.Alien:
                    MyColor = Color.White;
                    BattleSet = new BattleAnimationSet(a);

                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Stand"), 1,16,10,0));
                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Run"), 4, 16, 4, 0));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"), 1, 16, 10, 0));
                   
                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"), 1, 16, 60, 1));
                   
                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"), 1,16, 60, 2));
                    
                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"),1, 16, 60, 3));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"), 1, 16, 60, 4));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("enemy1Idle"), 1, 16, 100, 5));

                    // one of five death sprites, suffix 0 to 4, picked at random
                    DeadSprite = TextureBin.GetTexture("enemy1Dead" +
                             MathExtra.GetRandomInt(0, 5).ToString());

                    break;
                default:
                    MyColor = Color.White;
                    BattleSet = new BattleAnimationSet(a);

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Stand"), 1, 16, 10, 0));
                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Run"), 4, 16, 4, 0));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 10, 0));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 60, 1));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 60, 2));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 60, 3));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 60, 4));

                    animations.Add(new Animation(
                        TextureBin.GetTexture("player1Idle"), 1, 16, 100, 5));

                    DeadSprite = TextureBin.GetTexture("player1Dead" +
                             MathExtra.GetRandomInt(0, 5).ToString());

                    break;
            }

            // stand is the starting animation
            SetDefaultAnimation(0);
        }

        // every tick, we update, which set flips
        // the direction we face, and animates our movement
        public void Update(LivingEntity entity)
        {
            // if we're moving, tell our animation we're walking
            if (entity.Velocity != Vector2.Zero)
            {
                // walking cancels any idle variant so the run shows at once
                ClearTemporaryAnimation();
                SetDefaultAnimation(1);
                // we also tell it which way we're facing
                if (entity.Velocity.X > 0)
                    SpriteFlip = SpriteEffects.None;
                else if (entity.Velocity.X < 0)
                    SpriteFlip = SpriteEffects.FlipHorizontally;
            }
            // otherwise, we idle, which has a few options. most of the time
            // we idle with a normal animation, but occasionally we wave,
            // scratch, etc.
            else
            {
                // about one chance in 170 per tick to start an idle variant
                if (MathExtra.GetRandomInt(0, 170) == 0)
                    SetTemporaryAnimation(MathExtra.GetRandomInt(0, 6) + 2,
                            100, true);
                SetDefaultAnimation(0);
            }

            base.Update();
        }
    }
}
