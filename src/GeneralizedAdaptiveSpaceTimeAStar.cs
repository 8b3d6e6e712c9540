using System;
using Microsoft.Xna.Framework;
using Priority_Queue;
using System.Collections.Generic;
using System.Linq;

namespace Bakalarska_prace___Pac_man
{
    //implementation of GAA* algorithm
    class GeneralizedAdaptiveSpaceTimeAStar : PathSearch
    {
        /// <summary>
        /// Search number; it starts at 1 because 0 in search marks a state that was never
        /// initialized.
        /// </summary>
        private int counter;                                        // counter for search numbers
        private Point goalState;                                    // actual position of ghost
        /// <summary>
        /// Per time, row and column: the number of the last search that initialized the state.
        /// </summary>
        private List<List<List<int>>> search = new List<List<List<int>>>();     //stores search number of state
        /// <summary>
        /// pathCost[k] is the goal cost found by search k; index 0 is a placeholder so indexes line
        /// up with counter.
        /// </summary>
        private List<int> pathCost = new List<int>();                    //stores path cost of every algorithm
        /// <summary>
        /// deltah[k] counts goal changes before search k; deltah[0] is a placeholder and deltah[1]
        /// = 0 belongs to the first search.
        /// </summary>
        private List<int> deltah = new List<int>();
        private List<List<List<int>>> heuristics = new List<List<List<int>>>();    //stores dynamically changing heuristics
        /// <summary>
        /// Marks an unreached cost and is also the recorded cost of a failed search.
        /// </summary>
        private const int maxVal = 1000000;
        private bool firstSearch = true;
        public GeneralizedAdaptiveSpaceTimeAStar(Map map, Pacman pacman, MAPFSolver mAPFSolver) : base(pacman, mAPFSolver, map)        //initialize variables
        {
            counter = 1;
            deltah.Add(-1);
            deltah.Add(0);
            pathCost.Add(-1);
            for (int i = 0; i < map.searchDepthLimit; i++)
            {
                AddNewTimeState();
            }
            goalState = map.ghosts[pacman.number].position;
        }

        //returns path
        public override List<Point> Path(List<SpaceTimeState> freed)
        {
            return FindPath(freed);
        }

        //GA-A*
        List<Point> FindPath(List<SpaceTimeState> freed)
        {
            // The first search has no earlier search to adapt from, and its goal was set in the
            // constructor.
            if (!firstSearch)           // not on the first search
            {
                // Must come first: it advances counter and appends to deltah, so the
                // InitializeState calls that follow see the new search number.
                ChangeGoalState();
                // Runs before AInit because both use openList and AInit clears it.
                UpdateHeuristicBecauseActionCostDecreased(freed);
            }
            else firstSearch = false;
            AInit();                // (clears PQ) initialization of PQ 
            while (openList.Count > 0)     // sorting algorithm
            {
                SpaceTimeState u = openList.Dequeue();         // takes state with smallest cost (time is also included)
                if (u.time > map.searchDepthLimit + map.mapSize.X * map.mapSize.Y) continue;    // time check: past the reservations a reachable ghost is reached before this time
                map.expanded++;
                int time = u.time;                      // actual timestep
                // Expanding the last layer needs layer time + 1 for the successors; its goal state
                // is initialized so that every layer holds an initialized goal state.
                if (costGrid.Count == time + 1)                // condition when added new timestep for (d,p tables) 
                {
                    AddNewTimeState();
                    InitializeState(new SpaceTimeState(costGrid.Count - 1, goalState));    //only initialization for new goalstate variable (check top)
                }
                List<Point> neighbors = AdjacentFreeSquares(u);     // finding neighbors of selected state
                if (u.position == goalState)           //condition for best path checking timesteps for future collisions with other pacmen
                {
                    // An earlier arrival is not accepted, because the path must cover the whole
                    // reserved window; waiting on the goal costs 0, so the extra steps add
                    // nothing.
                    if (time >= map.searchDepthLimit - 1)       // time check      
                    {
                        // Stored so that rule 1 of later searches can use this cost.
                        pathCost.Add(costGrid[time][u.position.Y][u.position.X]); 
                        return CreatePath(u.position, time);    // algorithm finished successfully
                    }
                }
                for (int j = 0; j < neighbors.Count; j++)           
                {
                    // Must precede the read of the neighbour's cost below, because stale values
                    // from earlier searches are reset only in InitializeState.
                    InitializeState(new SpaceTimeState(time + 1, neighbors[j])); // initialization of GA state (only new states will change variables) 

                    int new_cost = costGrid[time][u.position.Y][u.position.X]   // cost function
                        + CostFunction(u, neighbors[j]);
                    if (new_cost < costGrid[time + 1][(neighbors[j].Y)][(neighbors[j].X)]) //condition for updating d and p
                    {
                        parentGrid[time + 1][neighbors[j].Y][neighbors[j].X] = u.position;   //update parent table
                        costGrid[time + 1][neighbors[j].Y][neighbors[j].X] = new_cost;     // update actual cost function
                        SpaceTimeState stateWithNewHeuristic = new SpaceTimeState(time + 1, neighbors[j]);
                        if (openList.Contains(stateWithNewHeuristic))          //insertion into PQ...or update priority (must be decreased)
                            openList.UpdatePriority(stateWithNewHeuristic, new_cost + heuristics[time + 1][(neighbors[j].Y)][(neighbors[j].X)]);
                        else
                        {
                            openList.Enqueue(stateWithNewHeuristic, new_cost + heuristics[time + 1][(neighbors[j].Y)][(neighbors[j].X)]);
                            map.generated++;
                        }
                    }
                }
            }
            // A failed search also appends an entry, which keeps pathCost aligned with counter.
            pathCost.Add(maxVal);
            return null;       // algorithm finished unsuccessfully (expansion of new timestep)                  
        }
        //cost function of action (actual position, neighbor position)
        private int CostFunction(SpaceTimeState u, Point neighbor)
        {
            // Waiting on the goal costs 0 and every other step costs 1; arriving at time 3 and
            // waiting until time 9 costs 3.
            if (u.position == goalState && u.position == neighbor) return 0;
            else return 1;
        }

        //initialization of state
        void InitializeState(SpaceTimeState sTS)
        {
            int search_number = search[sTS.time][sTS.position.Y][sTS.position.X];
            // The state was last touched by an older search, so its old cost and heuristic are
            // turned into a heuristic for this search.
            if (search_number != counter && search_number != 0)         //initialization for new time
            {
                // Rule 1 reads the cost left by the older search, so it must run before that cost
                // is reset to maxVal below.
                if (costGrid[sTS.time][sTS.position.Y][sTS.position.X] +        // rule 1
                    heuristics[sTS.time][sTS.position.Y][sTS.position.X] < pathCost[search_number])
                    heuristics[sTS.time][sTS.position.Y][sTS.position.X] =
                        pathCost[search_number] - costGrid[sTS.time][sTS.position.Y][sTS.position.X];
                // Each goal change since that search lowers h by one; a state touched in search 2
                // with deltah 0, now at deltah 2, loses 2.
                heuristics[sTS.time][sTS.position.Y][sTS.position.X] =  // rule 2
                    heuristics[sTS.time][sTS.position.Y][sTS.position.X]
                    - (deltah[counter] - deltah[search_number]);
                // The heuristic never falls below the base heuristic to goalState.
                heuristics[sTS.time][sTS.position.Y][sTS.position.X] =      // max between h^MD
                    Math.Max(heuristics[sTS.time][sTS.position.Y][sTS.position.X],
                    mAPFSolver.heuristic(sTS.position, goalState));
                costGrid[sTS.time][sTS.position.Y][sTS.position.X] = maxVal;
            }
            else if (search_number == 0)     // initialization for new timestep
            {
                costGrid[sTS.time][sTS.position.Y][sTS.position.X] = maxVal;
                heuristics[sTS.time][sTS.position.Y][sTS.position.X] = mAPFSolver.heuristic(sTS.position, goalState);
            }
            // From here on the stored cost and heuristic count as current for this search.
            search[sTS.time][sTS.position.Y][sTS.position.X] = counter;            //set search number of state
            
        }
        //clears PQ, increase counters, resets d,p tables and initailize all states which are already known
        private void AInit()
        {
            // Only the start and the goal in every layer are initialized up front; other states
            // are initialized when reached.
            InitializeState(new SpaceTimeState(0, pacman.position));    //initial state
            for (int i = 0; i < costGrid.Count; i++)                             // timesteps
                InitializeState(new SpaceTimeState(i, goalState));      //initialization all states... goal state was updated at the Path function
            // Set after InitializeState, which would overwrite it with maxVal.
            costGrid[0][pacman.position.Y][pacman.position.X] = 0;
            openList.Clear();
            openList.Enqueue(new SpaceTimeState(0, pacman.position), heuristics[0][pacman.position.Y][pacman.position.X]);        
        }
        //method for changing goal state and increasing deltah
        public void ChangeGoalState()
        {
            Point newGoalState = map.ghosts[pacman.number].position;    // actual position of ghost
            // An unchanged goal still gets a deltah entry, so deltah[counter] exists after
            // counter++.
            if (goalState != newGoalState)                      // condition when VIP changed or not
            {
                // Runs while counter is still the finished search's number, so pathCost[counter]
                // is that search's cost, and while goalState is still the old goal.
                for (int i = 0; i < costGrid.Count; i++)               // initialization of new goal state
                {
                    InitializeState(new SpaceTimeState(i, newGoalState));
                    if (costGrid[i][newGoalState.Y][newGoalState.X] +        // rule 1
                        heuristics[i][newGoalState.Y][newGoalState.X] < pathCost[counter])
                    
                        heuristics[i][newGoalState.Y][newGoalState.X] =
                            pathCost[counter] - costGrid[i][newGoalState.Y][newGoalState.X];
                }
                // Each goal change adds 1 to the amount subtracted in rule 2.
                deltah.Add(deltah[counter] + 1);        // increasing delta h
                goalState = map.ghosts[pacman.number].position;     // updating goal state
            }
            else deltah.Add(deltah[counter]);       // no change in deltah
            counter++;                          // always increasing counter
        }
        //adds new timestep to p,d,search,heuristics
        private void AddNewTimeState()
        {
            int t = costGrid.Count;
            parentGrid.Add(new List<List<Point>>());
            costGrid.Add(new List<List<int>>());
            search.Add(new List<List<int>>());
            heuristics.Add(new List<List<int>>());
            for (int i = 0; i < map.mapSize.Y; i++)                         // rows 
            {
                parentGrid[t].Add(new List<Point>());
                costGrid[t].Add(new List<int>());
                search[t].Add(new List<int>());
                heuristics[t].Add(new List<int>());
                for (int j = 0; j < map.mapSize.X; j++)                     // columns
                {
                    // A parent of (-1, -1), a maxVal cost, search 0 and heuristic -1 mark an
                    // untouched state.
                    parentGrid[t][i].Add(new Point(-1, -1));
                    costGrid[t][i].Add(maxVal);
                    search[t][i].Add(0);
                    heuristics[t][i].Add(-1);
                }
            }
        }
        //deletes first timestep from every list
        private void DeleteFirstTimeState()
        {
            parentGrid.RemoveAt(0);
            costGrid.RemoveAt(0);
            search.RemoveAt(0);
            heuristics.RemoveAt(0);
        }
        //method used for finding freed states after shortening goal reservation up to shortest distance
        internal void UpdateHeuristicBecauseActionCostDecreased(List<SpaceTimeState> freed)
        {
            // Backward pass: heuristics are lowered from each freed state to its predecessors one
            // timestep earlier.
            openList.Clear();
            for (int i = 0; i < freed.Count; i++)
            {
                // Freed states lie below searchDepthLimit, and those layers exist from the
                // constructor on.
                InitializeState(freed[i]);      //initialization of actual freed state
                List<Point> nS = map.AdjacentSquaresWithoutWalls(freed[i].position);
                nS.Add(freed[i].position);
                for (int j = 0; j < nS.Count; j++)
                {
                    SpaceTimeState nST = new SpaceTimeState(freed[i].time - 1, nS[j]);
                    // A state at time 0 has no predecessor.
                    if (nST.time < 0) continue;
                    InitializeState(nST);
                    // A predecessor's heuristic may not exceed the cost of stepping into this
                    // state plus this state's heuristic.
                    if (heuristics[nST.time][nST.position.Y][nST.position.X] > CostFunction(nST, freed[i].position)
                                        + heuristics[freed[i].time][freed[i].position.Y][freed[i].position.X])
                    {
                        heuristics[nST.time][nST.position.Y][nST.position.X] = CostFunction(nST, freed[i].position)
                                        + heuristics[freed[i].time][freed[i].position.Y][freed[i].position.X];
                        if (openList.Contains(nST)) openList.UpdatePriority(nST, heuristics[nST.time][nST.position.Y][nST.position.X]);
                        else openList.Enqueue(nST, heuristics[nST.time][nST.position.Y][nST.position.X]);
                    }
                }
            }
            while (openList.Count > 0)     // sorting algorithm
            {
                SpaceTimeState state = openList.Dequeue();
                List<Point> nS = map.AdjacentSquaresWithoutWalls(state.position);
                nS.Add(state.position);
                for (int j = 0; j < nS.Count; j++)
                {
                    SpaceTimeState nST = new SpaceTimeState(state.time - 1, nS[j]);
                    if (nST.time < 0) continue;
                    InitializeState(nST);
                    if (heuristics[nST.time][nST.position.Y][nST.position.X] > CostFunction(nST, state.position)
                                        + heuristics[state.time][state.position.Y][state.position.X])
                    {
                        heuristics[nST.time][nST.position.Y][nST.position.X] = CostFunction(nST, state.position)
                                        + heuristics[state.time][state.position.Y][state.position.X];
                        if (openList.Contains(nST)) openList.UpdatePriority(nST, heuristics[nST.time][nST.position.Y][nST.position.X]);
                        else openList.Enqueue(nST, heuristics[nST.time][nST.position.Y][nST.position.X]);
                    }
                }
            }
        }
        //creates list of next available neighbors (checks for walls and reservation)
        protected List<Point> AdjacentFreeSquares(SpaceTimeState spaceTimeState)
        {
            // The candidates are the wall-free adjacent squares plus staying in place.
            List<Point> list = map.AdjacentSquaresWithoutWalls(spaceTimeState.position);
            list.Add(spaceTimeState.position);
            for (int i = 0; i < list.Count; i++)
            {
                SpaceTimeStateWithPacman nextState = new SpaceTimeStateWithPacman(spaceTimeState.time + 1, list[i], -1);
                SpaceTimeStateWithPacman sameState = new SpaceTimeStateWithPacman(spaceTimeState.time, list[i], -1);
                SpaceTimeStateWithPacman diffState = new SpaceTimeStateWithPacman(spaceTimeState.time + 1, spaceTimeState.position, -1);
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
