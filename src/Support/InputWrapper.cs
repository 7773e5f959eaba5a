/*
 * Maps game actions to keyboard keys, gamepad buttons and stick movements stored in static fields,
 * on top of the Input class. Most checks fire once per press: keys and buttons use Input's tap
 * checks, and sticks count when they cross THUMB_STICK_TAP between the previous and current pad
 * state. GetMovementInput, IsInfoButtonDown and the jump triggers read held state instead. Every
 * check reads the fields on each call, so SetArcadeControls takes effect at once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using YCOM.Entities;
using YCOM.BattleRoomElements;
using YCOM.BattleRoomElements.BattleEvents;

namespace YCOM.Support
{
    /// <summary>
    /// Convenient class for recalibrating controls mid-session and execution in all gameplay situations
    /// </summary>
    public static class InputWrapper
    {
        //Standards
        #region Input Bindings
        private static Keys upKey = Keys.W;
        private static Keys downKey = Keys.S;
        private static Keys leftKey = Keys.A;
        private static Keys rightKey = Keys.D;
        private static Keys jumpKey = Keys.Space;
        /// <summary>
        /// Either key of a pair counts, and both are tested in every select check.
        /// </summary>
        private static Keys selectKey1 = Keys.Enter, selectKey2 = Keys.Z;
        private static Keys backKey1 = Keys.Escape, backKey2 = Keys.X;
        /// <summary>
        /// Arrow keys for cycling choices; IsLeftTapped and IsRightTapped build on these checks.
        /// </summary>
        private static Keys lastKey = Keys.Left, nextKey = Keys.Right;
        private static Keys selectUpKey = Keys.Up, selectDownKey = Keys.Down;
        private static Keys nextSoilderKey = Keys.Q, lastSoilderKey = Keys.E;
        private static Keys infoKey = Keys.I;

        private static Buttons jumpButton = Buttons.X;
        private static Buttons selectButton = Buttons.A;
        private static Buttons backButton = Buttons.B;
        private static Buttons lastButton = Buttons.DPadLeft, nextButton = Buttons.DPadRight;
        private static Buttons lastSoilderButton = Buttons.LeftShoulder;
        private static Buttons nextSoilderButton = Buttons.RightShoulder;
        private static Buttons selectUpButton = Buttons.DPadUp, selectDownButton = Buttons.DPadDown;
        private static Buttons infoButton = Buttons.Y;

        /// <summary>
        /// A stick counts as tapped when it crosses this value between frames, e.g. previous 0.5
        /// and now 0.8 fires, while staying at 0.8 does not repeat.
        /// </summary>
        private const float THUMB_STICK_TAP = 0.7f;
        #endregion

        #region Bindings

        /// <summary>
        /// Rebinds only keyboard keys. The second select and back keys keep their values, so select
        /// becomes Z alone and back X alone; gamepad bindings stay unchanged.
        /// </summary>
        public static void SetArcadeControls()
        {
            upKey = Keys.F;
            downKey = Keys.R;
            leftKey = Keys.G;
            rightKey = Keys.D;
            jumpKey = Keys.A;
            nextSoilderKey = Keys.S;
            lastSoilderKey = Keys.Q;

            lastKey = Keys.Left;
            nextKey = Keys.Right;
            selectUpKey = Keys.Up;
            selectDownKey = Keys.Down;

            selectKey1 = Keys.Z;
            backKey1 = Keys.X;
            infoKey = Keys.C;
        }

        #endregion

        #region Checks

        

        /// <summary>
        /// quickie gets input controls for movement
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetMovementInput()
        {
            //If the left stick has some movement use it
            if (Input.IsGamePadConnected)
                if (Input.LeftStick != Vector2.Zero)
                    return new Vector2(Input.LeftStick.X, -Input.LeftStick.Y);

            // Keyboard fallback, used when no pad is connected or the left stick is centred; the
            // stick Y above is negated to match this up-is-minus-Y convention.
            Vector2 v = Vector2.Zero;

            if (Input.IsKeyDown(upKey))
                v += -Vector2.UnitY;
            if (Input.IsKeyDown(downKey))
                v += Vector2.UnitY;
            if (Input.IsKeyDown(leftKey))
                v += -Vector2.UnitX;
            if (Input.IsKeyDown(rightKey))
                v += Vector2.UnitX;
            //Normalize for a one unit circle value
            if (v != Vector2.Zero)
                v.Normalize();

            // Diagonals are normalized, so W+D gives about (0.707, -0.707); opposite keys cancel
            // to zero, which skips normalizing.
            return v;
        }

        public static bool IsSelectNextTapped()
        {
            // Next can come from the key, the D-pad or the right stick crossing rightward.
            return Input.IsKeyTapped(nextKey) ||
                (Input.IsGamePadConnected &&
                (Input.IsGamePadButtonTapped(nextButton) ||
                (Input.GetGamePadState().ThumbSticks.Right.X > THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Right.X <= THUMB_STICK_TAP)));
        }

        public static bool IsSelectLastTapped()
        {
            return Input.IsKeyTapped(lastKey) ||
                (Input.IsGamePadConnected &&
                (Input.IsGamePadButtonTapped(lastButton) ||
                (Input.GetGamePadState().ThumbSticks.Right.X < -THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Right.X >= -THUMB_STICK_TAP)));
        }

        /// <summary>
        /// Unlike GetMovementInput, stick Y is not flipped here, so pushing the stick up (positive
        /// Y) means up.
        /// </summary>
        public static bool IsUpTapped()
        {
            return Input.IsKeyTapped(selectUpKey) ||
                (Input.IsGamePadConnected &&
                (Input.IsGamePadButtonTapped(selectUpButton) ||
                (Input.GetGamePadState().ThumbSticks.Left.Y > THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Left.Y <= THUMB_STICK_TAP)));
        }

        public static bool IsDownTapped()
        {
            return Input.IsKeyTapped(selectDownKey) ||
                (Input.IsGamePadConnected &&
                (Input.IsGamePadButtonTapped(selectDownButton) ||
                (Input.GetGamePadState().ThumbSticks.Left.Y < -THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Left.Y >= -THUMB_STICK_TAP)));
        }

        public static bool IsLeftTapped()
        {
            // Adds a left-stick crossing to everything IsSelectLastTapped accepts.
            return IsSelectLastTapped() ||
                (Input.GetGamePadState().ThumbSticks.Left.X < -THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Left.X >= -THUMB_STICK_TAP);
        }

        public static bool IsRightTapped()
        {
            return IsSelectNextTapped() ||
                (Input.GetGamePadState().ThumbSticks.Left.X > THUMB_STICK_TAP &&
                Input.GetGamePadStatePrev().ThumbSticks.Left.X <= THUMB_STICK_TAP);
        }

        /// <summary>
        /// Check to see if we are selecting the currently chosen tile.
        /// </summary>
        /// <returns></returns>
        public static bool IsSelectButtonTapped()
        {
            //Or we are using gamepad controls and that key is pressed it counts too
            return Input.IsKeyTapped(selectKey1) ||
                Input.IsKeyTapped(selectKey2) ||
                (Input.IsGamePadButtonTapped(selectButton) && Input.IsGamePadConnected);
        }

        /// <summary>
        /// Detects if the player wants to jump with the entities.
        /// </summary>
        /// <returns></returns>
        public static bool IsJumpButtonTapped()
        {
            // Triggers are compared against their current value only, so a trigger held past 0.9
            // reports true on every update, unlike the tapped button.
            return Input.IsKeyTapped(jumpKey) || ((Input.IsGamePadButtonTapped(jumpButton)
                || Input.GetGamePadState().Triggers.Left > 0.9f ||
                Input.GetGamePadState().Triggers.Right > 0.9f) && Input.IsGamePadConnected);
        }

        internal static bool IsBackButtonTapped()
        {
            //Or we are using gamepad controls and that key is pressed it counts too
            return Input.IsKeyTapped(backKey1) ||
                Input.IsKeyTapped(backKey2) ||
                (Input.IsGamePadButtonTapped(backButton) && Input.IsGamePadConnected);
        }

        /// <summary>
        /// A held check, true on every update while the key or button stays down.
        /// </summary>
        internal static bool IsInfoButtonDown()
        {
            //Or we are using gamepad controls and that key is pressed it counts too
            return Input.IsKeyDown(infoKey) ||
                (Input.GetGamePadState().IsButtonDown(infoButton) && Input.IsGamePadConnected);
        }

        /// <summary>
        /// Shoulder buttons cycle soldiers on the pad.
        /// </summary>
        public static bool IsNextSoilderTapped()
        {
            //Or we are using gamepad controls and that key is pressed it counts too
            return Input.IsKeyTapped(nextSoilderKey) ||
                (Input.IsGamePadConnected && Input.IsGamePadButtonTapped(nextSoilderButton));
        }

        public static bool IsLastSoilderTapped()
        {
            //Or we are using gamepad controls and that key is pressed it counts too
            return Input.IsKeyTapped(lastSoilderKey) ||
                (Input.IsGamePadConnected && Input.IsGamePadButtonTapped(lastSoilderButton));
        }

        #endregion

    }
}
