using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace YCOM.Support
{
    /// <summary>
    /// One strip of frames in a single row of a texture, starting at startFrame; each frame shows
    /// for updatesPerFrame updates.
    /// </summary>
    public class Animation
    {
        private Texture2D texture;
        private int frameCount;
        private int updatesPerFrame;
        private int startFrame;

        private int frame = 0;
        private int timer = 0;

        public int FrameWidth { get; private set; }
        /// <summary>
        /// Set once the last frame has finished, until Reset.
        /// </summary>
        public bool HasRunOnce { get; private set; }

        public Animation(Texture2D texture, int frameCount, int frameWidth, int updatesPerFrame, int startFrame)
        {
            this.texture = texture;
            this.frameCount = frameCount;
            this.updatesPerFrame = updatesPerFrame;
            this.startFrame = startFrame;
            FrameWidth = frameWidth;
        }

        public void Update()
        {
            timer++;
            if (timer >= updatesPerFrame)
            {
                timer = 0;
                frame++;
                if (frame >= frameCount)
                {
                    frame = 0;
                    HasRunOnce = true;
                }
            }
        }

        public void Reset()
        {
            frame = 0;
            timer = 0;
            HasRunOnce = false;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        public Rectangle GetSourceRect()
        {
            return new Rectangle((startFrame + frame) * FrameWidth, 0, FrameWidth, texture.Height);
        }
    }
}
