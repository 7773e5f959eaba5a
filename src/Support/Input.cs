/*
 * Holds one snapshot per device for the current frame and one for the frame before. Update shifts
 * current to previous and stores the new states, and each Tapped query is true when a button is
 * down now but was up before. Calling Update more than once per frame makes taps vanish, and
 * skipping it makes a tap report on several frames. Before the first Update all snapshots are
 * default states, with nothing pressed and the pad disconnected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace YCOM.Support
{
    /// <summary>
    /// Keyboard, first game pad and mouse, as they were last frame and as they are now.
    /// </summary>
    public static class Input
    {
        private static KeyboardState keyboard, keyboardPrev;
        private static GamePadState gamePad, gamePadPrev;
        private static MouseState mouse, mousePrev;

        /// <summary>
        /// Reads the devices; called once a frame.
        /// </summary>
        public static void Update()
        {
            Update(Keyboard.GetState(), GamePad.GetState(PlayerIndex.One), Mouse.GetState());
        }

        /// <summary>
        /// Takes the states as arguments so tests can feed chosen input without reading hardware.
        /// </summary>
        public static void Update(KeyboardState keyboardState, GamePadState gamePadState, MouseState mouseState)
        {
            // The previous snapshots must be saved before the current ones are overwritten, or
            // both would hold the same state and no tap could register.
            keyboardPrev = keyboard;
            gamePadPrev = gamePad;
            mousePrev = mouse;
            keyboard = keyboardState;
            gamePad = gamePadState;
            mouse = mouseState;
        }

        public static bool IsKeyDown(Keys key)
        {
            return keyboard.IsKeyDown(key);
        }

        /// <summary>
        /// True only on the frame the key goes down.
        /// </summary>
        public static bool IsKeyTapped(Keys key)
        {
            return keyboard.IsKeyDown(key) && !keyboardPrev.IsKeyDown(key);
        }

        public static bool IsGamePadButtonTapped(Buttons button)
        {
            return gamePad.IsButtonDown(button) && !gamePadPrev.IsButtonDown(button);
        }

        public static bool IsGamePadConnected { get { return gamePad.IsConnected; } }

        public static Vector2 LeftStick { get { return gamePad.ThumbSticks.Left; } }

        public static GamePadState GetGamePadState() { return gamePad; }

        public static GamePadState GetGamePadStatePrev() { return gamePadPrev; }

        public static Vector2 MousePosition { get { return new Vector2(mouse.X, mouse.Y); } }

        public static Vector2 MousePrevPosition { get { return new Vector2(mousePrev.X, mousePrev.Y); } }

        public static bool MouseLeftButtonTapped
        {
            get { return mouse.LeftButton == ButtonState.Pressed && mousePrev.LeftButton == ButtonState.Released; }
        }

        public static bool MouseRightButtonTapped
        {
            get { return mouse.RightButton == ButtonState.Pressed && mousePrev.RightButton == ButtonState.Released; }
        }

        public static bool MouseRightButtonDown { get { return mouse.RightButton == ButtonState.Pressed; } }
    }
}
