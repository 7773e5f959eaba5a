using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using YCOM.Support;

namespace YCOM.HQ
{
    /// <summary>
    /// This gui screen that will sit on the HQ screen.
    /// </summary>
    public class Screen
    {

        private const int DEFAULT_BORDER = 3;   //The default border between the boxes and the content in a screen

        protected float DesiredInnerHeight;     //The desired height of the content in the screen
        protected float actualInnerHeight;      //The actual height of the content in the screen
        protected float actualInnerWidth = 0;   //The acutal width of the content in the screen
        
        protected float DesiredInnerWidth;      //The desired width of the content in the screen
        private float widthIncreaseSpeed;   //The speed at which it increases
        protected float linearWidth = 0;        //The linearWidth of the width that moves smootly towards the desired width

        /// <summary>
        /// The total size of the screen.
        /// </summary>
        public Vector2 Size { get { return new Vector2(Width, Height); } }
        /// <summary>
        /// The total height of the screen
        /// </summary>
        public int Height { get { return (int)actualInnerHeight + (int)(actualBorder.Y * 2); } }
        /// <summary>
        /// The total width of the screen
        /// </summary>
        public int Width { get { return (int)actualInnerWidth + (int)(actualBorder.X * 2); } }
        /// <summary>
        /// The maximum possible hieght of the screen.
        /// </summary>
        public int MaxHeight { get { return (int)DesiredInnerHeight + (int)(DesiredBorder.Y * 2); } }

        /// <summary>
        /// The action that is run when the screen is clicked.
        /// </summary>
        public System.Action OnClick;

        /// <summary>
        /// The actual border the box has at the moment.
        /// </summary>
        private Vector2 actualBorder = Vector2.One * DEFAULT_BORDER;

        /// <summary>
        /// The desired border for the box
        /// </summary>
        protected Vector2 DesiredBorder = Vector2.One * DEFAULT_BORDER;

        /// <summary>
        /// The border that the box is built with
        /// </summary>
        protected Vector2 Border = new Vector2(7f, 4f);

        

        public Screen(System.Action onClick = null)
        {
            // Random starting size, replaced by subclasses that size themselves to their content
            // (InfoScreen.ResizeScreen).
            DesiredInnerWidth = MathExtra.GetRandomInt(80, 100);
            DesiredInnerHeight = MathExtra.GetRandomInt(40, 60);
            OnClick = onClick;

            // Random rate added to linearWidth each update: 0.0125 to about 0.01875, so the
            // opening animation takes roughly 54 to 80 updates to reach 1.
            widthIncreaseSpeed = (MathExtra.GetRandomFloat() * 0.005f + 0.01f) * 1.25f;
        }

        private bool active = false;
        /// <summary>
        /// Updates the screen content including the move towards the desired positions.
        /// </summary>
        /// <returns>
        /// Always false.
        /// </returns>
        public virtual bool Update(bool active)
        {
            // Stored so Draw, which takes no flag, can show the highlight for the same state.
            this.active = active;
            // Makes the borders bigger depending on what the player has pressed (used for animation).
            if (active) DesiredBorder = this.Border * 1.6f;
            else DesiredBorder = this.Border;

            // Moves the actual border to the desired borders
            actualBorder += (DesiredBorder - actualBorder) / 16;

            // Makes the box content grow width wise in size, however the height of the box always stay the same until the width has grown.
            if (linearWidth < 1)
            {
                // Height is held at its desired value while the width opens, so the box grows
                // sideways only.
                actualInnerHeight = DesiredInnerHeight;


                linearWidth += widthIncreaseSpeed;
                // SmoothStep eases in and out. With DesiredInnerWidth 90 and linearWidth 0.5 this
                // gives 45. linearWidth may pass 1, but SmoothStep clamps its amount, so the width
                // stops at the desired value.
                actualInnerWidth = (int)MathHelper.SmoothStep(0, DesiredInnerWidth, linearWidth);
            }

            // Or if the width is grown, resize smoothly.
            else
            {
                // Only approached by an eighth of the gap per update, so it never lands exactly on
                // the target. The inequality only skips the work once a later ForceResize makes
                // them equal.
                if (actualInnerHeight != DesiredInnerHeight)
                    actualInnerHeight += (DesiredInnerHeight - actualInnerHeight) / 8;
               
            }
            return false;
        }

        /// <summary>
        /// Forces the screen to resize according to the current elements in it.
        /// </summary>
        protected void ForceResize()
        {
            // Skips the running animation. linearWidth is left alone, so a screen still opening
            // will overwrite this width on its next Update.
            if (DesiredInnerWidth != actualInnerWidth)
                actualInnerWidth = DesiredInnerWidth;

            if (DesiredInnerHeight != actualInnerHeight)
                actualInnerHeight = DesiredInnerHeight;
        }

        /// <summary>
        /// Used to draw the content at the given positon and with the desired border.
        /// </summary>
        /// <param name="spriteBatch">
        /// The batch used to render the screen.
        /// </param>
        /// <param name="position">
        /// The position to render the box at.
        /// </param>
        public virtual void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            if (active)
            {
                // Filled tint first, then an inner outline one pixel in, so the active box reads
                // as a double frame inside the outer one.
                DrawHelper.DrawRectangle(spriteBatch, position, Size, Color.CornflowerBlue * 0.4f, 0f);
                DrawHelper.DrawRectangleOutline(spriteBatch, position + Vector2.One, Size - Vector2.One * 2, Color.CornflowerBlue, 0f, 1);
            }
            DrawHelper.DrawRectangleOutline(spriteBatch, position, Size, Color.CornflowerBlue, 0f, 1);

            // The content offset uses the animated border but the desired height, so content
            // height does not follow the eased actualInnerHeight. linearWidth is passed as alpha,
            // so content fades in from 0 to 1 while the width opens.
            DrawInnerContent(spriteBatch, position + actualBorder * Vector2.One, new Vector2(actualInnerWidth, DesiredInnerHeight), linearWidth, active);
        }

        /// <summary>
        /// Calles upon the inner content of the box.
        /// </summary>
        /// <param name="spriteBatch">
        /// The batch used to render all the box contents.
        /// </param>
        /// <param name="position">
        /// The position of the box on the screen (where the topleft corner is).
        /// </param>
        /// <param name="alpha">
        /// The amount of transparency the box should have.
        /// </param>
        public virtual void DrawInnerContent(SpriteBatch spriteBatch, Vector2 position, Vector2 size, float alpha, bool activated)
        {
        }
    }
}
