/*
 * Abstract base for multi-agent path solvers working on a shared Map: subclasses override Paths to
 * plan every pac-man's route, a reservation table of space-time states is kept here, and a helper
 * reorders the Map's pac-man list to change which pac-man comes first.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Bakalarska_prace___Pac_man
{
    public abstract class MAPFSolver
    {
        protected Map map;

        public Map.Heuristic heuristic;

        public HashSet<SpaceTimeStateWithPacman> reservationTable = new HashSet<SpaceTimeStateWithPacman>();

        #region Constructor
        protected MAPFSolver(Map map)
        {
            this.map = map;
        }
        #endregion

        /// <summary>
        /// The base version plans nothing and returns false, which Map.MovePacmenOnMap treats as
        /// running out of paths.
        /// </summary>
        public virtual bool Paths()
        {
            return false; 
        }

        #region Others
        /// <summary>
        /// A pac-man whose ghost is alive jumps to the front of the list. A pac-man whose ghost is
        /// dead only swaps with the entry before it, so it moves up one place.
        /// </summary>
        protected void MovePacmanToTopPriority(int pacman)
        {
            if (!map.ghosts[map.pacmen[pacman].number].dead)
            {
                Pacman hold = map.pacmen[pacman];
                map.pacmen.RemoveAt(pacman);
                map.pacmen.Insert(0, hold);
            }
            else
            {
                var hold = map.pacmen[pacman - 1];
                map.pacmen[pacman - 1] = map.pacmen[pacman];
                map.pacmen[pacman] = hold;
            }
        }
        #endregion
    }
}
