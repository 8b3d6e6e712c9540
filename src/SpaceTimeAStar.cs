using System;
using Microsoft.Xna.Framework;
using Priority_Queue;
using System.Collections.Generic;
using System.Linq;

namespace Bakalarska_prace___Pac_man
{
    //implementation of UCS
    public class SpaceTimeAStar : PathSearch
    {
        /// <summary>
        /// Marks a state that has not been reached.
        /// </summary>
        private const int maxVal = 1000000;
        /// <summary>
        /// Layers for the first searchDepthLimit timesteps are built up front; deeper ones are
        /// added on demand and kept for later searches.
        /// </summary>
        public SpaceTimeAStar(Map map, Pacman pacman, MAPFSolver mAPFSolver) : base(pacman, mAPFSolver, map)         //initialize parent table and actual cost on maxVal
        {
            for (int i = 0; i < map.searchDepthLimit; i++)       // timesteps
            {
                parentGrid.Add(new List<List<Point>>());
                costGrid.Add(new List<List<int>>());
                for (int j = 0; j < map.mapSize.Y; j++)     // rows
                {
                    parentGrid[i].Add(new List<Point>());
                    costGrid[i].Add(new List<int>());
                    for (int k = 0; k < map.mapSize.X; k++)     // columns
                    {
                        parentGrid[i][j].Add(new Point(-1, -1));
                        costGrid[i][j].Add(maxVal);
                    }
                }
            }
        }
        //returns path
        public override List<Point> Path(List<SpaceTimeState> freed)
        {
            // freed is ignored, so every search starts from scratch.
            return FindPath();
        }
        //UCS
        private List<Point> FindPath()
        {
            AInit();                // (clears PQ) initialization of PQ 
            while (openList.Count > 0)     // sorting algorithm
            {
                SpaceTimeState u = openList.Dequeue();         // takes state with smallest cost (time is also included)
                if (u.time > map.searchDepthLimit + map.mapSize.X * map.mapSize.Y) continue;    // time check: past the reservations a reachable ghost is reached before this time
                map.expanded++;
                int time = u.time;                      // actual timestep
                // Expanding the last layer needs layer time + 1 for the successors written below.
                if (costGrid.Count == time + 1) AddNewTimeState();     // adding new timestep for (d,p tables) if there isn't any place for actual timestep
                List<Point> neighbors = AdjacentFreeSquares(u); //(actual pos of u, up, down, left, right) without WALL and reserved position
                // The goal is read from the ghost's current position on every use.
                if (u.position == map.ghosts[pacman.number].position)
                {
                    // An earlier arrival is not accepted, because the path must cover the whole
                    // reserved window; waiting on the goal costs 0.
                    if (time >= map.searchDepthLimit - 1)       // time check      
                        return CreatePath(u.position, time);    // algorithm finished successfully
                }
                for (int j = 0; j < neighbors.Count; j++) 
                {
                    int new_cost = costGrid[time][u.position.Y][u.position.X]            //cost function 
                        + CostFunction(u, neighbors[j]);
                    if (new_cost < costGrid[time + 1][(neighbors[j].Y)][(neighbors[j].X)]) //condition for updating d and p
                    {
                        parentGrid[time + 1][(neighbors[j].Y)][(neighbors[j].X)] = u.position;   //update parent table
                        costGrid[time + 1][(neighbors[j].Y)][(neighbors[j].X)] = new_cost;     //update actual cost function
                        SpaceTimeState stateWithNewHeuristic = new SpaceTimeState(time + 1, neighbors[j]);
                        // The priority is the cost so far plus the heuristic to the ghost.
                        if (openList.Contains(stateWithNewHeuristic))          //insertion into PQ...or update priority (must be decreased)            
                            openList.UpdatePriority(stateWithNewHeuristic, new_cost + mAPFSolver.heuristic(neighbors[j], map.ghosts[pacman.number].position));
                        else
                        {
                            openList.Enqueue(stateWithNewHeuristic, new_cost + mAPFSolver.heuristic(neighbors[j], map.ghosts[pacman.number].position));
                            map.generated++;
                        }
                    }
                }
            }
            return null;       // algorithm finished unsuccessfully (expdansion of new timestep (time check))                  
        }
        //cost function of action (actual position, neighbor position)
        private int CostFunction(SpaceTimeState u, Point neighbor)
        {
            // Waiting on the goal costs 0 and anything else costs 1; arriving at time 4 and
            // waiting until time 9 costs 4.
            if (u.position == map.ghosts[pacman.number].position && u.position == neighbor) return 0;
            else return 1;
        }
        //clears PQ and resets p,d tables 
        private void AInit()
        {           
            // Every layer, including those added by earlier searches, is reset on each search, so
            // this work grows with the number of layers.
            openList.Clear();
            for (int i = 0; i < costGrid.Count; i++)                     // timesteps
                for (int j = 0; j < costGrid[i].Count; j++)              // rows
                    for (int k = 0; k < costGrid[i][j].Count; k++)       // columns
                    {
                        parentGrid[i][j][k] = new Point(-1, -1);
                        costGrid[i][j][k] = maxVal;
                    }
            // The start's priority does not matter, since it is the only entry and is dequeued
            // first.
            openList.Enqueue(new SpaceTimeState(0, pacman.position), 0);
            // Set after the reset loop, which would overwrite it.
            costGrid[0][pacman.position.Y][pacman.position.X] = 0;
        }
        //adds new timestep to p,d
        private void AddNewTimeState()
        {
            int t = costGrid.Count;
            parentGrid.Add(new List<List<Point>>());
            costGrid.Add(new List<List<int>>());
            for (int i = 0; i < map.mapSize.Y; i++)                         // rows
            {
                parentGrid[t].Add(new List<Point>());
                costGrid[t].Add(new List<int>());
                for (int j = 0; j < map.mapSize.X; j++)                     // columns
                {
                    parentGrid[t][i].Add(new Point(-1, -1));
                    costGrid[t][i].Add(maxVal);
                }
            }
        }
        //creates list of next available neighbors (checks for walls and reservation)
        virtual protected List<Point> AdjacentFreeSquares(SpaceTimeState spaceTimeState)
        {
            List<Point> list = map.AdjacentSquaresWithoutWalls(spaceTimeState.position);
            list.Add(spaceTimeState.position);
            for (int i = 0; i < list.Count; i++)
            {
                SpaceTimeStateWithPacman nextState = new SpaceTimeStateWithPacman(spaceTimeState.time + 1, list[i], -1);
                SpaceTimeStateWithPacman sameState = new SpaceTimeStateWithPacman(spaceTimeState.time, list[i], -1);
                SpaceTimeStateWithPacman diffState = new SpaceTimeStateWithPacman(spaceTimeState.time + 1, spaceTimeState.position, -1);
                // Lookups pass -1 for the pacman, so a reservation is matched on time and position
                // alone.
                if (mAPFSolver.reservationTable.Contains(nextState))           //vertex collision
                {
                    list.Remove(nextState.spaceTimeState.position);
                    // The list shifted left, so the same index is checked again.
                    i--;
                }
                else if (mAPFSolver.reservationTable.Contains(sameState) && mAPFSolver.reservationTable.Contains(diffState))           //edge collision
                {
                    mAPFSolver.reservationTable.TryGetValue(sameState, out SpaceTimeStateWithPacman pacman1);
                    mAPFSolver.reservationTable.TryGetValue(diffState, out SpaceTimeStateWithPacman pacman2);
                    // One pacman sits in the target cell now and in our cell next step, so the two
                    // would swap cells.
                    if (pacman1.pacman == pacman2.pacman)       //edge collision: the same pacman swaps positions
                    {
                        list.Remove(list[i]);
                        i--;
                    }
                }
            }
            return list;
        }
    }
}
