/*
 * Static mouse tracker for the game loop. Update must run once per frame: it shifts the current
 * state into mouseLast and polls a new one, so the click queries compare two consecutive frames. A
 * double click is a press that starts while the countdown opened by an earlier press, 15 updates
 * long, is still running. Initialize reads the same state into both fields, so nothing registers
 * as a click on the first frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bakalarska_prace___Pac_man
{
    internal class MouseFce
    {
        public static MouseState mouse;
        public static MouseState mouseLast;
        private static int mouseLeftDoubleClickTime = 0;
        private static int mouseLeftDoubleClickTolerance = 15;
        private static int mouseRightDoubleClickTime = 0;
        private static int mouseRightDoubleClickTolerance = 15;

        public static void Initialize()
        {
            mouseLast = Mouse.GetState();
            mouse = Mouse.GetState();
        }

        public static void Update()
        {
            // The countdowns are measured in Update calls.
            if (mouseLeftDoubleClickTime > 0) 
                mouseLeftDoubleClickTime--;

            if (mouseRightDoubleClickTime > 0)
                mouseRightDoubleClickTime--;

            if (MouseLeftClick())           //the click of the previous update opens the time for a double click
                mouseLeftDoubleClickTime = mouseLeftDoubleClickTolerance;

            if (MouseRightClick())
                mouseRightDoubleClickTime = mouseRightDoubleClickTolerance;

            // Order matters: the click checks above must see the previous pair of states before
            // they are replaced.
            mouseLast = mouse;
            mouse = Mouse.GetState();
        }

        public static Vector2 MouseGetPositionVector2()
        {
            return new Vector2(mouse.X, mouse.Y);
        }

        public static bool MouseLeftDoubleClick()
        {
            // The first press does not qualify, because its countdown is only opened in the
            // following Update.
            return mouse.LeftButton == ButtonState.Pressed && mouseLast.LeftButton == ButtonState.Released && mouseLeftDoubleClickTime > 0;
        }

        public static bool MouseRightDoubleClick()
        {
            return mouse.RightButton == ButtonState.Pressed && mouseLast.RightButton == ButtonState.Released && mouseRightDoubleClickTime > 0;
        }

        public static bool MouseLeftHold()
        {
            return mouse.LeftButton == ButtonState.Pressed;
        }

        public static bool MouseLeftUnhold()
        {
            // True only on the frame the button is released.
            return mouse.LeftButton == ButtonState.Released && mouseLast.LeftButton == ButtonState.Pressed;
        }

        public static bool MouseRightHold()
        {
            return mouse.RightButton == ButtonState.Pressed;
        }

        public static bool MouseLeftClick()
        {
            return mouse.LeftButton == ButtonState.Pressed && mouseLast.LeftButton == ButtonState.Released;
        }

        public static bool MouseRightClick()
        {
            return mouse.RightButton == ButtonState.Pressed && mouseLast.RightButton == ButtonState.Released;
        }

        public static int ScrollWheelValueDiferenceFromLast()
        {
            // Positive when the wheel value decreased since the previous Update.
            return mouseLast.ScrollWheelValue - mouse.ScrollWheelValue;
        }
    }
}
