/*
 * Reverse resumable search that starts from goalState (Map passes the ghost's tile) and keeps the
 * best known step count per tile in costGrid. The constructor seeds the goal at cost 0 and
 * searches until startState is dequeued. AbstractDist then either returns a settled cost directly
 * or resumes the same open list toward another tile. Every step costs 1, and the search adds to
 * the Map's expanded and generated counters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Priority_Queue;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bakalarska_prace___Pac_man
{
    class RRAs
    {
        public RRAs()
        {
        }
        private Map map;

        private Point goalState;
        private Point startState;
        SimplePriorityQueue<Point> openList = new SimplePriorityQueue<Point>();
        List<List<int>> costGrid = new List<List<int>>();

        public RRAs(Map map, Point goalState, Point startState)
        {
            this.map = map;
            this.goalState = goalState;
            this.startState = startState;

            for(int y = 0; y < map.mapSize.Y; y++)
            {
                costGrid.Add(new List<int>());
                for(int x = 0; x < map.mapSize.X; x++)
                {
                    // Int32.MaxValue marks tiles not reached yet.
                    costGrid[y].Add(Int32.MaxValue);
                }
            }
            costGrid[goalState.Y][goalState.X] = 0;
            openList.Enqueue(goalState, 0);
            ResumeRRA(startState);
        }

        bool ResumeRRA(Point stateToFind)
        {
            while (openList.Count > 0)
            {
                var u = openList.Dequeue();
                map.expanded++;
                List<Point> neighbors = ReversedNeighbors(u);
                for (int i = 0; i < neighbors.Count; i++)
                {
                    // u was given a finite cost before it was queued, so alt stays finite.
                    int alt = costGrid[u.Y][u.X] + CostFunction(u, neighbors[i]);
                    if (alt < costGrid[neighbors[i].Y][neighbors[i].X])
                    {
                        costGrid[neighbors[i].Y][neighbors[i].X] = alt;
                        if (openList.Contains(neighbors[i]))
                        {
                            openList.UpdatePriority(neighbors[i], alt + map.heuristic(neighbors[i], goalState));
                        }
                        else
                        {
                            openList.Enqueue(neighbors[i], alt + map.heuristic(neighbors[i], goalState));
                            map.generated++;
                        }
                    }
                }
                // The test comes after u's neighbours are relaxed, so a later resume continues
                // from a complete open list.
                if (u == stateToFind)
                    return true;
            }
            return false;
        }

        private int CostFunction(Point u, Point neighbor)
        {
            return 1;
        }

        private List<Point> ReversedNeighbors(Point u)
        {
            List<Point> neighbors = map.AdjacentSquaresWithoutWalls(u);
            // Gives up, left, down, right, the reverse of the Map's order.
            neighbors.Reverse();
            return neighbors;
        }

        public int AbstractDist(Point stateToFind)
        {
            // A tile counts as closed when it has a cost and is no longer queued; its cost is then
            // returned without searching further.
            if (IsClosed(stateToFind))
                return costGrid[stateToFind.Y][stateToFind.X];
            else if (ResumeRRA(stateToFind))
                return costGrid[stateToFind.Y][stateToFind.X];
            else
                return Int32.MaxValue;
        }

        bool IsClosed(Point state)
        {
            return (costGrid[state.Y][state.X] != Int32.MaxValue && !openList.Contains(state));
        }
    }
}
