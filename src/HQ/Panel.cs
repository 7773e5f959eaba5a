using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using YCOM.Support;

namespace YCOM.HQ
{
    /// <summary>
    /// the panel contains many screens stacked ontop of eachother, panels can also contain other panels, so panles can get filled up
    /// thought of as ui "draw" layers that can be nested
    /// </summary>
    public class Panel
    {

        /// <summary>
        /// Gap in px around and between screens, applied on both sides when sizing the panel width.
        /// </summary>
        private const int   SPACING                   = 10;
        /// <summary>
        /// Used as the panel width when it holds no screens, so an empty panel still shows.
        /// </summary>
        private const float PANEL_BACKUP              = 100;   // the base width in px
        /// <summary>
        /// A root panel shifts left by this fraction of the nested panels' widths, so about 13% of
        /// each parent stays visible.
        /// </summary>
        private const float PANEL_OFFSET_PERCENTAGE   = 0.87f; // the fractional distance into the next panel


        /// <summary>
        /// Adds and removes are buffered and only take effect at ApplyBuffers, so screens can be
        /// removed while iterating.
        /// </summary>
        BufferedList<Screen>    screens = new BufferedList<Screen>(); // the screens that we display
        int                     activeScreen = 0;                     // the currently selected screen
        int                     width = 0;                            // horizontal width in px that we need to display our screens
        int                     height = 0;                           // vertical height in px
        Vector2                 offset = Vector2.Zero;                // our current offset, interpolates towards desiredOffset
        Vector2                 desiredOffset = Vector2.Zero;         // the ideal offset position

        public Panel            ParentPanel = null;
        public Panel            ChildPanel = null;

        public Panel(Panel parent, int height)
        {
            this.ParentPanel = parent;
            this.height = height;
        }

        // ADD/REMOVE SCREENS
        public void AddScreen(Screen screen) { screens.BufferAdd(screen); }
        /// <summary>
        /// Selection resets to the top because the removed screen may sit before or at the active
        /// index.
        /// </summary>
        public void RemoveScreen(Screen screen) { this.activeScreen = 0; this.screens.BufferRemove(screen); }

        public void RemoveScreenWithText(string text)
        {
            // Removal is buffered, so calling RemoveScreen inside this loop does not disturb the
            // enumeration.
            foreach (Screen s in screens)
                if (s is TextScreen)
                    if ((s as TextScreen).Text == text) RemoveScreen(s);
        }

        public TextScreen GetScreenWithText(string text)
        {
            foreach (Screen s in screens)
                if (s is TextScreen)
                    if ((s as TextScreen).Text == text) return s as TextScreen;

            return null;
        }

        // UPDATE
        /// <summary>
        /// iterate over our active screen, check inputs, update offsets, etc
        /// </summary>
        /// <param name="activated"> this panel is newly created and we should start taking inputs</param>
        /// <returns> we should delete this panel</returns>
        public bool Update(bool activated)
        {
            // if there is someone that is up the stack of panels, let them handle inputs
            if (ChildPanel != null)
            {
                // A child returning true asked to be closed; dropping the reference returns input
                // to this panel on the next update.
                if (ChildPanel.Update(activated))
                    ChildPanel = null;
            }
            else if (activated)
            {
                // NAVIGATE
                if (YCOM.Support.InputWrapper.IsUpTapped())
                {
                    // Wraps to the last screen; with no screens this gives -1, which the range
                    // check below resets to 0.
                    activeScreen = (activeScreen > 0) ? activeScreen - 1 : screens.Count - 1;
                    SoundBin.PlaySound("menu");
                }
                if (YCOM.Support.InputWrapper.IsDownTapped())
                {
                    activeScreen = (activeScreen < screens.Count - 1) ? activeScreen + 1 : 0;
                    SoundBin.PlaySound("menu");
                }

                // BACK / SELECT
                if (YCOM.Support.InputWrapper.IsBackButtonTapped() || YCOM.Support.InputWrapper.IsSelectLastTapped())
                {
                    SoundBin.PlaySound("back");
                    // Returning true tells the parent to drop this panel; the root has no parent,
                    // so its caller must handle it.
                    return true; // destroy the panel after doing so
                }
                else if (YCOM.Support.InputWrapper.IsSelectButtonTapped() || YCOM.Support.InputWrapper.IsSelectNextTapped())
                {
                    // The count check avoids indexing an empty list.
                    if (screens.Count > 0 && screens[activeScreen].OnClick != null)
                    {
                        SoundBin.PlaySound("menu");
                        screens[activeScreen].OnClick();
                    }
                }

            }

            // UPDATE SCREENS
            for (int i = 0; i < screens.Count; i++)
                if (screens[i].Update(i == activeScreen))
                    screens.BufferRemove(screens[i]);

            // Buffered removals from the loop above only take effect here, so the sizing below
            // sees the final list.
            screens.ApplyBuffers();

            // Selection can fall out of range after removals or wrapping on an empty list.
            if (activeScreen < 0 || activeScreen >= screens.Count)
                activeScreen = 0;

            // UPDATE WIDTH
            if (screens.Count > 0) width = SPACING * 2 + screens.Max(s => s.Width);
            else width = (int)PANEL_BACKUP;

            // Only the root slides horizontally; children are drawn relative to it, so the whole
            // stack moves together.
            if (ParentPanel == null)
                desiredOffset.X = -GetNestedPanelWidth() * PANEL_OFFSET_PERCENTAGE;

            // UPDATE OFFSET
            float activeScreenOffset = SPACING;
            // Sums the heights of screens above the selection, e.g. two screens of max height 30
            // give 10 + 40 + 40 = 90.
            if (activeScreen < screens.Count)
            {
                for (int i = 0; i < activeScreen; i++)
                    activeScreenOffset += screens[i].MaxHeight + SPACING;

                // Scrolls up just enough to keep the selected screen's bottom edge inside the
                // panel.
                if (activeScreenOffset + screens[activeScreen].Height + desiredOffset.Y > height - SPACING)
                    desiredOffset.Y = height - SPACING - activeScreenOffset - screens[activeScreen].Height;
            }

            // Scrolls down when the selected screen would go above the top margin.
            if (activeScreenOffset + desiredOffset.Y < SPACING)
                desiredOffset.Y = SPACING - activeScreenOffset - 1;

            // Eases one eighth of the remaining distance each update, so motion slows as it nears
            // the target.
            offset += (desiredOffset - offset) / 8f;

            return false;
        }


        // OTHER
        /// <summary>
        /// on click, we may want to send the player to a different menu,
        /// nest the active panel and add a new one on top
        /// </summary>
        public Panel PushNewPanel()
        {
            // New panels always go on top of the deepest one, so calling this on the root still
            // stacks correctly.
            if (ChildPanel == null)
            {
                ChildPanel = new Panel(this, height);
                return ChildPanel;
            }
            else
                return ChildPanel.PushNewPanel();
        }


        /// <summary>
        /// on exit we find the highest panel and kill it
        /// </summary>
        public Panel PopHighestPanel()
        {
            // Needs a parent; calling this on a root with no children would dereference null.
            if (ChildPanel == null)
            {
                ParentPanel.ChildPanel = null;
                return this;
            }
            else
                return ChildPanel.PopHighestPanel();
        }

        /// <summary>
        /// add up all the horizontal dimensions from the current panel to the last
        /// </summary>
        private int GetNestedPanelWidth()
        {
            if (ChildPanel == null) return 0;
            // Sums widths of this panel and every descendant except the deepest, which is the one
            // on screen.
            return ChildPanel.GetNestedPanelWidth() + width;
        }

        // DRAW
        public void Draw(SpriteBatch sb, Vector2 position)
        {
            // Children are drawn first, so this panel's background and screens are painted over
            // them where they overlap.
            if (ChildPanel != null)
                ChildPanel.Draw(sb, new Vector2(position.X + offset.X + width, 0));

            YCOM.Support.DrawHelper.DrawRectangle(sb, position + new Vector2(offset.X, 0), new Vector2(width, height), Color.Black * 0.8f, 0);

            Vector2 screenPosition = SPACING * Vector2.One + position + offset;
            for (int i = 0; i < screens.Count; i++)
            {
                screens[i].Draw(sb, screenPosition);

                screenPosition.Y += screens[i].Height + SPACING;
            }

            // draw the border to the right of our panel, with vertical dimensions that match the height of the game screen
            YCOM.Support.DrawHelper.DrawVerticleLine(
                sb, 
                new Support.Vector2Int((int)(position.X + offset.X + width), 0),
                Engine.SCREEN_HEIGHT,
                Color.CornflowerBlue,
                0f,
                1
                );

        }

    }
}
