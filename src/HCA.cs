/*
 * Plans paths for all pacmen by prioritized space-time A*, with each heuristic taken from an RRAs
 * table built from the same-numbered ghost's position and the pacman's position. Each pass clears
 * the reservation table, plans pacmen in list order and reserves each path's first
 * searchDepthLimit states; when one pacman fails, it is moved to top priority and the pass
 * repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Priority_Queue;
using Microsoft.Xna.Framework;

namespace Bakalarska_prace___Pac_man
{
    class HCA : MAPFSolver
    {
        int currentPacmanNumber;

        private readonly List<RRAs> rRAs = new List<RRAs>();

        public HCA(Map map) : base(map)
        {
            this.heuristic = HeuristicHCA;

            for (int i = 0; i < map.pacmen.Count; i++)
            {
                map.pacmen[i].aStar = new SpaceTimeAStar(map, map.pacmen[i], this);
                rRAs.Add(new RRAs());
            }
        }

        public override bool Paths()
        {
            int times = 0, index;
            // Caps the passes at n! orderings for up to five pacmen (3 pacmen allow 6 passes) and
            // at 10n beyond that (7 pacmen allow 70).
            int factorialLimit = map.pacmen.Count > 5 ? map.pacmen.Count * 10 : GlobContent.Factorial(map.pacmen.Count);      

            //výpočet A* + pokud nelze nalezvnout volnou cestu pro Pacmana -> zprava priority
            while (times < factorialLimit)
            {
                reservationTable.Clear();
                index = -1;
                for (int i = 0; i < map.pacmen.Count; i++)
                {
                    // Set before Path so HeuristicHCA reads this pacman's table; the RRAs is
                    // rebuilt every pass from the current ghost and pacman positions.
                    currentPacmanNumber = map.pacmen[i].number;
                    rRAs[map.pacmen[i].number] = new RRAs(map, map.ghosts[map.pacmen[i].number].position, map.pacmen[i].position);
                    map.pacmen[i].path = map.pacmen[i].aStar.Path(null);

                    //není možné najít cestu pro Pacmana - totéž co u PP algoritmů při chybějící cestě
                    if (map.pacmen[i].path == null)
                    {
                        index = i;
                        break;
                    }

                    // Relies on a found path holding at least searchDepthLimit points.
                    for (int j = 0; j < map.searchDepthLimit; j++)
                    {
                        reservationTable.Add(new SpaceTimeStateWithPacman(j, map.pacmen[i].path[j], map.pacmen[i].number));
                    }
                }

                //nalezenou cestu pro všechny aktéry
                if (index == -1)
                    return true;

                MovePacmanToTopPriority(index);

                times++;
            }

            return false;
        }

        public int HeuristicHCA(Point toFind, Point goal)
        {
            return rRAs[currentPacmanNumber].AbstractDist(toFind);
        }
    }
}
