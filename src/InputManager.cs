/*
 * Keeps a per-frame snapshot of the keyboard, the mouse and the first gamepad, with the current
 * and previous state of each. Update must run once per frame before any query. It moves current
 * into previous and reads fresh state, so the Pressed methods report an input that is held and the
 * Triggered methods report only the frame it went down.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LudumDareGame21
{
    class InputManager
    {
        private static KeyboardState currentKeyboardState;
        private static KeyboardState previousKeyboardState;

        private static MouseState currentMouseState;
        private static MouseState previousMouseState;

        private static GamePadState currentGamePadState;
        private static GamePadState previousGamePadState;

        public static KeyboardState CurrentKeyboardState
        {
            get { return currentKeyboardState; }
        }

        public static bool IsKeyPressed( Keys key )
        {
            return currentKeyboardState.IsKeyDown( key );
        }

        /// <summary>
        /// Returns true only on the first Update after the key went down, and false on later frames
        /// while it is held. Calling Update twice in one frame would hide the press.
        /// </summary>
        public static bool IsKeyTriggered( Keys key )
        {
            return ( currentKeyboardState.IsKeyDown( key ) && !previousKeyboardState.IsKeyDown( key ) );
        }

        public static MouseState CurrentMouseState
        {
            get { return currentMouseState; }
        }

        /// <summary>
        /// Any string other than exactly "Left" is read as the right button, including null or a
        /// different letter case.
        /// </summary>
        public static bool IsMouseButtonPressed( string button )
        {
            if ( button == "Left" )
            {
                return currentMouseState.LeftButton == ButtonState.Pressed;
            }

            return currentMouseState.RightButton == ButtonState.Pressed;
        }

        public static bool IsMouseButtonTriggered( string button )
        {
            if ( button == "Left" )
            {
                return ( currentMouseState.LeftButton == ButtonState.Pressed ) &&
                       ( previousMouseState.LeftButton != ButtonState.Pressed );
            }

            return ( currentMouseState.RightButton == ButtonState.Pressed ) &&
                   ( previousMouseState.RightButton != ButtonState.Pressed );
        }

        public static GamePadState CurrentGamePadState
        {
            get { return currentGamePadState; }
        }

        public static GamePadState PreviousGamePadState
        {
            get { return previousGamePadState; }
        }

        public static bool IsButtonPressed( Buttons button )
        {
            return currentGamePadState.IsButtonDown( button );
        }

        public static bool IsButtonTriggered( Buttons button )
        {
            return ( currentGamePadState.IsButtonDown( button ) &&
                     !previousGamePadState.IsButtonDown( button ) );
        }

        /// <summary>
        /// Uses exact floating-point equality, so a stick that has moved slightly does not match.
        /// </summary>
        public static bool IsGamePadLeftStickAtPosition( Vector2 checkPosition )
        {
            return CurrentGamePadState.ThumbSticks.Left == checkPosition;
        }

        public static bool IsGamePadRightStickAtPosition( Vector2 checkPosition )
        {
            return CurrentGamePadState.ThumbSticks.Right == checkPosition;
        }

        /// <summary>
        /// Each previous field must be copied before its current field is overwritten. Otherwise
        /// the two would match and no Triggered check could ever be true.
        /// </summary>
        public static void Update()
        {
            previousKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            previousMouseState = currentMouseState;
            currentMouseState = Mouse.GetState();

            previousGamePadState = currentGamePadState;
            currentGamePadState = GamePad.GetState( PlayerIndex.One );
        }
    }
}
