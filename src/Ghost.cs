/*
 * Stores a ghost's current and previous grid cell and a dead flag; the constructor sets only the
 * two positions, so dead starts false.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bakalarska_prace___Pac_man
{
    public class Ghost
    {
        public Point position;
        public Point lastPosition;
        public bool dead = false;

        public Ghost(Point position, Point lastPosition, int number)
        {
            this.position = position;
            this.lastPosition = lastPosition;
        }
    }
}
