/*
 * Keeps the current and previous keyboard states in static fields so input can be read as fresh
 * presses or holds.
 */
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Bakalarska_prace___Pac_man
{
    class KeyboardFce
    {
        public static KeyboardState keyboard;
        public static KeyboardState keyboardLast;

        /// <summary>
        /// Call once per frame before any query, so keyboardLast holds the previous frame's state.
        /// </summary>
        public static void Update()
        {
            keyboardLast = keyboard;
            keyboard = Keyboard.GetState();
        }

        /// <summary>
        /// True only on the frame the key goes from up to down.
        /// </summary>
        public static bool KeyClick(Keys key)
        {
            return keyboard.IsKeyDown(key) && keyboardLast.IsKeyUp(key);
        }

        public static bool KeyClickAnyFromList(List<Keys> keys)
        {
            foreach (Keys key in keys)
                if (keyboard.IsKeyDown(key) && keyboardLast.IsKeyUp(key))
                    return true;
            return false;
        }

        public static bool KeyHold(Keys key)
        {
            return keyboard.IsKeyDown(key);
        }
    }
}
