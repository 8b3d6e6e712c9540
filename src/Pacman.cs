/*
 * Holds one pac-man's tile, its number pairing it with ghosts[number], and its planned path.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Bakalarska_prace___Pac_man
{
    public class Pacman
    {
        public Point position;
        public int number;
        public PathSearch aStar;

        public List<Point> path;

        public Pacman(Point position, int number)
        {
            this.position = position;
            this.number = number;
        }
    }
}
