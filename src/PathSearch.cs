/*
 * Holds the shared state for one pacman's space-time path search: a priority queue of states and
 * per-time parent and cost grids indexed [t][y][x]. Subclasses override Path, and CreatePath
 * rebuilds a route by walking the parent grid backwards in time.
 */
using System;
using Microsoft.Xna.Framework;
using Priority_Queue;
using System.Collections.Generic;

namespace Bakalarska_prace___Pac_man
{
    //base for A* algorithms
    public class PathSearch
    {
        protected Map map;
        protected readonly Pacman pacman;
        protected MAPFSolver mAPFSolver;
        protected SimplePriorityQueue<SpaceTimeState> openList = new SimplePriorityQueue<SpaceTimeState>();  //priority queue
        protected List<List<List<Point>>> parentGrid = new List<List<List<Point>>>();    //parent table
        protected List<List<List<int>>> costGrid = new List<List<List<int>>>();        //actual cost function
        public PathSearch(Pacman pacman, MAPFSolver mAPFSolver, Map map)
        {
            this.pacman = pacman;
            this.mAPFSolver = mAPFSolver;
            this.map = map;
        }
        public virtual List<Point> Path(List<SpaceTimeState> freed)
        {
            return null;
        }

        //creates and returns path by following parents of start position (-1,-1)
        protected List<Point> CreatePath(Point position, int t)
        {
            List<Point> list = new List<Point>();
            Point point = position;
            // Stops at the (-1,-1) parent that marks the start, or once time drops below 0. Each
            // step moves back one time layer, so points are collected goal-first and then
            // reversed.
            while ((point.X != -1) && (t >= 0))
            {
                list.Add(point);
                point = parentGrid[t][point.Y][point.X];
                t--;
            }
            list.Reverse();
            return list;
        }
    }
}
