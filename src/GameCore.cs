/*
 * Runs an XNA game window that reads optional settings from setting.cfg, builds a Map driven by a
 * chosen multi-agent path-finding solver, and lets keys either step the game or benchmark the
 * solver algorithms. Initialize applies the settings and builds the first map. Update routes key
 * presses to PlayOneTurn, ExecuteMesurement and WriteStatsToFile, and Draw renders the current
 * map. Static fields hold the configuration and the per-run result lists: ExecuteMesurement clears
 * and refills those lists, and WriteStatsToFile reads them. Before each run the shared Random is
 * rebuilt from a seed derived from randomSeed, so a seed list can be replayed and printed
 * identically.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Globalization;
#endregion




namespace Bakalarska_prace___Pac_man
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class GameCore : Microsoft.Xna.Framework.Game
    {
        
        /// <summary>
        /// Created in the constructor; Initialize later sets fullscreen and the back-buffer size on
        /// it and commits them with ApplyChanges.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Default window size; setting.cfg replaces each dimension only with a positive integer,
        /// before Initialize applies the size.
        /// </summary>
        public static int windowWidth = 1366;
        public static int windowHeight = 768;
        /// <summary>
        /// Drawn every frame at (20,20) in Draw, on top of the map.
        /// </summary>
        public static string errorLogString = "";
        /// <summary>
        /// Shared generator that is repeatedly replaced by new Random(seed): in Initialize, before
        /// each measurement run, before interactive map rebuilds, and in WriteStatsToFile.
        /// </summary>
        public static Random random = new Random();
        /// <summary>
        /// Base seed for reproducible runs; drawn at startup, overridable by "Seed:" in the config
        /// and redrawn by the X key.
        /// </summary>
        public static int randomSeed;
        /// <summary>
        /// Current game map; InitializeMap replaces it whole, and Update and Draw assume it is
        /// never null after Initialize.
        /// </summary>
        public static Map map;

        static string mapName = "map.txt";
        /// <summary>
        /// Countdown used by PlayOneTurn: when it reaches zero the ghosts move and it is reset to
        /// turnsToGhostMoveMax.
        /// </summary>
        static int turnsToGhostMove = 1;
        static int turnsToGhostMoveMax = 1;

        /// <summary>
        /// Passed to the Map constructor and printed in the results header as the search depth
        /// limit / window size.
        /// </summary>
        static int searchDepthLimit = 20;

        /// <summary>
        /// Passed to LoadMap; only a positive "NumberOfPac-men:" value replaces the -1 default.
        /// </summary>
        static int numberOfPacmen = -1;

        /// <summary>
        /// Times each measurement run in ExecuteMesurement; it is restarted after map setup, so
        /// only the turns are timed.
        /// </summary>
        public static Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Number of runs per algorithm, and also the divisor for every average written by
        /// WriteStatsToFile.
        /// </summary>
        public static int measurementsCount = 1;
        
        /// <summary>
        /// When true, ExecuteMesurement builds a one-seed list, so every run reuses randomSeed.
        /// </summary>
        public static bool repeatSameMeasurement = false;

        /// <summary>
        /// Results are appended to this file; Update deletes it before each measurement batch so
        /// every report starts from an empty file.
        /// </summary>
        static string resultFileName = "Results.txt";

        /// <summary>
        /// Initial map zoom; InitializeMap carries the live map.scale back into this field so +/-
        /// zoom survives map rebuilds.
        /// </summary>
        public static float scale = 1.0f;

        /// <summary>
        /// Per-run results, one entry per run in run order. ExecuteMesurement clears them at its
        /// start, so callers must copy them before measuring again.
        /// </summary>
        public static List<int> turns = new List<int>();
        public static List<int> generated = new List<int>();
        public static List<int> ghostsLifeLength = new List<int>();
        public static List<int> expanded = new List<int>();
        public static List<TimeSpan> times = new List<TimeSpan>();

        /// <summary>
        /// Wall-clock cutoff per run in seconds; zero or a negative value disables the cutoff.
        /// </summary>
        double terminateMeasurementTimeLimitInSec = 3.0;
        /// <summary>
        /// Number of runs in the current ExecuteMesurement call that hit the time limit.
        /// </summary>
        int measurementTerminated = 0;


        public GameCore()
            : base()
        {
            // The graphics manager must be created in the constructor so the framework can find it
            // when the game starts.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Picks a fresh base seed from the unseeded generator, then rebuilds the generator
            // from it so later runs can be replayed from randomSeed alone.
            randomSeed = random.Next();
            random = new Random(randomSeed);


            // Fixes the culture so float/double parsing of "Scale:" and the time limit expects '.'
            // as the decimal point, and numbers written to the results file use '.'.
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");

            graphics.IsFullScreen = false;

            // The settings file is optional; without it every field keeps its default.
            if (File.Exists("setting.cfg"))
            {
                using (StreamReader r = new StreamReader("setting.cfg"))
                {
                    // Each line is expected as "Key: value" split on single spaces. A double space
                    // makes the second item empty, so numeric keys keep their previous value.
                    char[] delimiter = new char[] { ' '};

                    string line;

                    while ((line = r.ReadLine()) != null)
                    {
                        string[] items = line.Split(delimiter);
                        if (items[0] == "ResolutionWidth:")
                        {
                            int param = 0;
                            // Non-numeric, zero or negative widths are ignored; the same
                            // positive-only rule applies to the height, ghost wait, depth limit,
                            // pac-man count, measurement count and scale.
                            if (Int32.TryParse(items[1], out param) && param > 0) windowWidth = param;
                        }
                        if (items[0] == "ResolutionHeight:")
                        {
                            int param = 0;
                            if (Int32.TryParse(items[1], out param) && param > 0) windowHeight = param;
                        }
                        if (items[0] == "Fullscreen:")
                        {
                            bool param = false;
                            // Boolean.TryParse accepts "true"/"false" in any letter case; anything
                            // else leaves fullscreen unchanged.
                            if (Boolean.TryParse(items[1], out param)) graphics.IsFullScreen = param;
                        }
                        if (items[0] == "Seed:")
                        {
                            int param = 0;
                            // Any int, including zero or a negative number, is accepted as the
                            // seed, and the generator is rebuilt from it at once.
                            if (Int32.TryParse(items[1], out param))
                            {
                                randomSeed = param;
                                random = new Random(randomSeed);
                            }
                        }
                        if (items[0] == "MapName:")
                        {
                            // Taken verbatim from the second item, so a map name containing a
                            // space is cut at the first space.
                            mapName = items[1];
                        }
                        if (items[0] == "GhostsWaitingTime:")
                        {
                            int param = 0;
                            // Ghosts then move once every (value + 1) turns; see InitializeMap for
                            // how the countdown is started.
                            if (Int32.TryParse(items[1], out param) && param > 0) turnsToGhostMoveMax = param;
                            turnsToGhostMove = turnsToGhostMoveMax;
                        }
                        if (items[0] == "SearchDepthLimit:")
                        {
                            int param = 0;
                            if (Int32.TryParse(items[1], out param) && param > 0) searchDepthLimit = param;
                        }
                        if (items[0] == "NumberOfPac-men:")
                        {
                            int param = 0;
                            if (Int32.TryParse(items[1], out param) && param > 0) numberOfPacmen = param;
                        }
                        if (items[0] == "PerformedMeasurements:")
                        {
                            int param = 0;
                            if (Int32.TryParse(items[1], out param) && param > 0) measurementsCount = param;
                        }
                        if (items[0] == "RepeatSameMeasurement:")
                        {
                            bool param = false;
                            if (Boolean.TryParse(items[1], out param)) repeatSameMeasurement = param;
                        }
                        if (items[0] == "Scale:")
                        {
                            float param = 0;
                            if (float.TryParse(items[1], out param) && param > 0) scale = param;
                        }
                        if (items[0] == "ResultFileName:")
                        {
                            resultFileName = items[1];
                        }
                        if (items[0] == "TerminateMeasurementTimeLimitInSec:")
                        {
                            double param = 0;
                            // No sign check here: zero or a negative value turns off the run
                            // cutoff in ExecuteMesurement.
                            if (double.TryParse(items[1], out param)) terminateMeasurementTimeLimitInSec = param;
                        }
                    }
                }
            }

            

            // The size is applied only after the config is read, so the resolution keys take
            // effect; ApplyChanges commits these values and the fullscreen flag.
            graphics.PreferredBackBufferWidth = windowWidth;
            graphics.PreferredBackBufferHeight = windowHeight;
            graphics.ApplyChanges();

            
          
            IsMouseVisible = true;
            MouseFce.Initialize();
            this.Window.AllowUserResizing = true;
            // Builds the startup map with CA before base.Initialize, which in XNA goes on to call
            // LoadContent. Update and Draw dereference map from the first frame.
            InitializeMap(GlobContent.AlgorithmNames.CA);
           
           


            base.Initialize();
   
        }


        /// <summary>
        /// Inicializuje mapu
        /// </summary>
        /// <param name="algorithmName">Jmeno pouzivaneho algoritmu</param>
        void InitializeMap(GlobContent.AlgorithmNames algorithmName)
        {
            // Keeps the user's live zoom: the old map's scale, changed by the +/- keys, is passed
            // to the new map.
            if (map != null) scale = map.scale;
            map = new Map(searchDepthLimit, scale);
            // The heuristic delegate is assigned before LoadMap and InitMAPFSolver run.
            map.heuristic = new Map.Heuristic(map.HeuristicManhattanForToroidMap); //inicializace heuristické funkce
            map.LoadMap(mapName, numberOfPacmen); // nacteni mapy z nazvu souboru
            //inicializace algoritmu
            map.InitMAPFSolver(algorithmName);
            // Starts the countdown one above the maximum. With a maximum of 1, the counter runs
            // 2→1→0 over turns 1–2, and the ghosts first move on turn 3 and then every second
            // turn.
            turnsToGhostMove = turnsToGhostMoveMax + 1;
        }



        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Loads shared content, including GlobContent.arialBold, which Draw uses for the log
            // text.
            GlobContent.LoadContent(this); //nacteni textur...
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            // Input state is refreshed before any KeyClick query below, so those queries see this
            // frame's keys.
            KeyboardFce.Update();
            MouseFce.Update();


            // Zoom changes in 0.1 steps. Shrinking is allowed only while the scale is above 0.15,
            // so starting from 1.0 it stops near 0.1 and never reaches zero.
            if (KeyboardFce.KeyClick(Keys.Add)) map.scale += 0.1f;
            if (KeyboardFce.KeyClick(Keys.Subtract) && map.scale > 0.15) map.scale -= 0.1f;

            // Space advances exactly one turn, and only while some ghost is alive.
            if (KeyboardFce.KeyClick(Keys.Space) && !map.AllGhostsDead())
            {
                PlayOneTurn();
            }

            // Enter plays the whole game inside this one Update call, with no time limit, so the
            // window does not redraw until every ghost is dead.
            if (KeyboardFce.KeyClick(Keys.Enter))
            {
                while (!map.AllGhostsDead())
                {
                    PlayOneTurn();
                }
            }

            // One-algorithm benchmark. If several of Q–Y are clicked in the same frame, the first
            // match in the chain below wins.
            if (KeyboardFce.KeyClickAnyFromList(new List<Keys>() {Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T, Keys.Y}))
            {
                GlobContent.AlgorithmNames algorithm = GlobContent.AlgorithmNames.CA;

                if (KeyboardFce.KeyClick(Keys.Q)) algorithm = GlobContent.AlgorithmNames.CA;
                else if (KeyboardFce.KeyClick(Keys.W)) algorithm = GlobContent.AlgorithmNames.CGAA;
                else if (KeyboardFce.KeyClick(Keys.E)) algorithm = GlobContent.AlgorithmNames.HCA;
                else if (KeyboardFce.KeyClick(Keys.R)) algorithm = GlobContent.AlgorithmNames.HCGAA;
                else if (KeyboardFce.KeyClick(Keys.T)) algorithm = GlobContent.AlgorithmNames.HpCA;
                else if (KeyboardFce.KeyClick(Keys.Y)) algorithm = GlobContent.AlgorithmNames.HpCGAA;

                measurementTerminated = 0;
                ExecuteMesurement(algorithm);

                // WriteStatsToFile only appends, so the old report is removed first.
                if (File.Exists(resultFileName)) File.Delete(resultFileName);

                // Each result list is wrapped as a one-row table, and the concrete algorithm is
                // passed so that row is labelled with it.
                WriteStatsToFile(new List<List<int>>() { turns },
                                 new List<List<int>>() { ghostsLifeLength },
                                 new List<List<int>>() { expanded },
                                 new List<List<int>>() { generated },
                                 new List<List<TimeSpan>>() { times },
                                 new List<int>(){measurementTerminated},
                                 algorithm);
            }
            // P benchmarks every algorithm except None, in enum order, and writes all of them into
            // one report.
            if (KeyboardFce.KeyClick(Keys.P))
            {
                if (File.Exists(resultFileName)) File.Delete(resultFileName);

                var turnsRes = new List<List<int>>();
                var ghostsLifeLengthRes = new List<List<int>>();
                var expandedRes = new List<List<int>>();
                var generatedRes = new List<List<int>>();
                var timeRes = new List<List<TimeSpan>>();
                var measurementTerminatedRes = new List<int>();

                foreach (GlobContent.AlgorithmNames algorithmName in Enum.GetValues(typeof(GlobContent.AlgorithmNames)))
                {
                    if (algorithmName == GlobContent.AlgorithmNames.None) continue;

                    measurementTerminated = 0;
                    ExecuteMesurement(algorithmName);

                    // Copies are needed because the next ExecuteMesurement call clears the shared
                    // static lists.
                    turnsRes.Add(new List<int>(turns));
                    ghostsLifeLengthRes.Add(new List<int>(ghostsLifeLength));
                    expandedRes.Add(new List<int>(expanded));
                    generatedRes.Add(new List<int>(generated));
                    timeRes.Add(new List<TimeSpan>(times));

                    measurementTerminatedRes.Add(measurementTerminated);
                }

                // None tells WriteStatsToFile to label row j with the enum value cast from j
                // instead of a single fixed algorithm.
                WriteStatsToFile(turnsRes, ghostsLifeLengthRes, expandedRes, generatedRes, timeRes, measurementTerminatedRes, GlobContent.AlgorithmNames.None);
            }



            // Rebuilds the map for interactive play with the chosen algorithm. The generator is
            // reset to randomSeed first, so the start matches the first run of a measurement.
            if (KeyboardFce.KeyClickAnyFromList(new List<Keys>() { Keys.A, Keys.S, Keys.D, Keys.F, Keys.G, Keys.H }))
            {
                random = new Random(randomSeed);

                if (KeyboardFce.KeyClick(Keys.A)) InitializeMap(GlobContent.AlgorithmNames.CA);
                else if (KeyboardFce.KeyClick(Keys.S)) InitializeMap(GlobContent.AlgorithmNames.CGAA);                
                else if (KeyboardFce.KeyClick(Keys.D)) InitializeMap(GlobContent.AlgorithmNames.HCA);
                else if (KeyboardFce.KeyClick(Keys.F)) InitializeMap(GlobContent.AlgorithmNames.HCGAA);                
                else if (KeyboardFce.KeyClick(Keys.G)) InitializeMap(GlobContent.AlgorithmNames.HpCA);
                else if (KeyboardFce.KeyClick(Keys.H)) InitializeMap(GlobContent.AlgorithmNames.HpCGAA);
               
            }

            if (KeyboardFce.KeyClick(Keys.X)) 
            {
                // A new base seed is drawn from the current generator; it affects the next
                // rebuild, measurement and printed seed list.
                randomSeed = random.Next();
                random = new Random(randomSeed);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Appends a text report: a settings header and the seed list, then for turns, ghost
        /// survival, expanded and generated nodes and time, one row of raw per-run values per
        /// algorithm followed by its sum, mean and interquartile mean. After that it writes the
        /// terminated-run counts, the sorted times in two graph formats and the median time. All
        /// row loops run over turnsRes.Count, and the other tables are indexed the same way.
        /// </summary>
        void WriteStatsToFile(List<List<int>> turnsRes, 
                              List<List<int>> ghostsLifeLengthRes,
                              List<List<int>> expandedRes,
                              List<List<int>> generatedRes,
                              List<List<TimeSpan>> timeRes,
                              List<int> measurementTerminatedRes,
                              GlobContent.AlgorithmNames algorithmName)
        {

            var text = "";

            // Number of values trimmed from each end for the "(Q1-Q3)" means. For example, 10 runs
            // give 2, so the 2 lowest and 2 highest are dropped and 6 remain; fewer than 4 runs
            // trim nothing.
            var quartileRemove = measurementsCount / 4;

            File.AppendAllText(resultFileName, "Map name: " + mapName + "\n");
            File.AppendAllText(resultFileName, "Number of Pac-Man: " + numberOfPacmen + "\n");
            File.AppendAllText(resultFileName, "Search Depth Limit / Window Size: " + searchDepthLimit + "\n");
            File.AppendAllText(resultFileName, "Performed Measurements: " + measurementsCount + "\n");
            File.AppendAllText(resultFileName, "Repeat Same Measurement: " + repeatSameMeasurement.ToString() + "\n");
            File.AppendAllText(resultFileName, "Terminate Measurement Time Limit In Sec: " + terminateMeasurementTimeLimitInSec + "\n");


            File.AppendAllText(resultFileName, "Seeds: \n");
            // Regenerates the seed list the same way ExecuteMesurement does (randomSeed first,
            // then draws from Random(randomSeed)), so the printed seeds match the runs. As a side
            // effect the shared generator is replaced.
            var seed = randomSeed;
            random = new Random(randomSeed);
            if (!repeatSameMeasurement)
            {
                for (int i = 0; i < measurementsCount; i++)
                {
                    text += seed.ToString() + "; ";
                    seed = random.Next();
                }
            }
            else text += seed.ToString();

            File.AppendAllText(resultFileName, text + "\n");

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Turns: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    // "000" zero-pads to at least three digits, e.g. 7 is written as "007".
                    text = turnsRes[j][i].ToString("000") + "; ";
                    File.AppendAllText(resultFileName, text);
                }
                // The label is the fixed algorithm, or, when None was passed, the enum value whose
                // number equals the row index j.
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "Sum Turns: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = turnsRes[j].Sum().ToString("0000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Turns: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // Integer division truncates the mean, e.g. a sum of 25 over 4 runs is written as
                // 006.
                text = (turnsRes[j].Sum() / measurementsCount).ToString("000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Turn (Q1-Q3): \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // Sorts a copy ascending so trimming removes the smallest values from the front
                // and the largest from the back.
                var turnsOutliersRemoved = new List<int>(turnsRes[j]);
                turnsOutliersRemoved.Sort();

                for (int i = 0; i < quartileRemove; i++)
                {
                    turnsOutliersRemoved.RemoveAt(0);
                    turnsOutliersRemoved.RemoveAt(turnsOutliersRemoved.Count - 1);
                }

                // The divisor is the number of values left after trimming: 10 runs with 2 trimmed
                // per side give 10 − 4 = 6. This is also integer division.
                text = (turnsOutliersRemoved.Sum() / (measurementsCount - (quartileRemove * 2))).ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Cumulative survival of ghosts: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    // Raw per-run values are read from ghostsLifeLengthRes but bounded by
                    // turnsRes[j].Count, so both tables must have equal row lengths.
                    text = ghostsLifeLengthRes[j][i].ToString() + "; ";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "Sum cumulative survival of ghosts: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = ghostsLifeLengthRes[j].Sum().ToString("0000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg cumulative survival of ghosts: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = (ghostsLifeLengthRes[j].Sum() / measurementsCount).ToString("0000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg cumulative survival of ghosts (Q1-Q3): \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                var ghostsLifeLengthOutliersRemoved = new List<int>(ghostsLifeLengthRes[j]);
                ghostsLifeLengthOutliersRemoved.Sort();

                for (int i = 0; i < quartileRemove; i++)
                {
                    ghostsLifeLengthOutliersRemoved.RemoveAt(0);
                    ghostsLifeLengthOutliersRemoved.RemoveAt(ghostsLifeLengthOutliersRemoved.Count - 1);
                }

                text = (ghostsLifeLengthOutliersRemoved.Sum() / (measurementsCount - (quartileRemove * 2))).ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }


            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Fully expanded: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    text = expandedRes[j][i].ToString() + "; ";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "Sum Fully expanded: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // Expanded and generated sums use seven-digit zero padding and their means six;
                // wider values print in full.
                text = expandedRes[j].Sum().ToString("0000000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Fully expanded: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = (expandedRes[j].Sum() / measurementsCount).ToString("000000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Fully expanded (Q1-Q3): \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                var expandedOutliersRemoved = new List<int>(expandedRes[j]);
                expandedOutliersRemoved.Sort();

                for (int i = 0; i < quartileRemove; i++)
                {
                    expandedOutliersRemoved.RemoveAt(0);
                    expandedOutliersRemoved.RemoveAt(expandedOutliersRemoved.Count - 1);
                }

                text = (expandedOutliersRemoved.Sum() / (measurementsCount - (quartileRemove * 2))).ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Generated: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    text = generatedRes[j][i].ToString() + "; ";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "Sum Generated: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = (generatedRes[j].Sum().ToString("0000000")) + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Generated: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = (generatedRes[j].Sum() / measurementsCount).ToString("000000") + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Generated (Q1-Q3): \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                var generatedOutliersRemoved = new List<int>(generatedRes[j]);
                generatedOutliersRemoved.Sort();

                for (int i = 0; i < quartileRemove; i++)
                {
                    generatedOutliersRemoved.RemoveAt(0);
                    generatedOutliersRemoved.RemoveAt(generatedOutliersRemoved.Count - 1);
                }

                text = (generatedOutliersRemoved.Sum() / (measurementsCount-(quartileRemove*2))).ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Time: \n");


            for (int j = 0; j < turnsRes.Count; j++)
            {
                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    // Each time is written in seconds with two decimals and at least two integer
                    // digits, e.g. 3.456 s is written as "03.46".
                    text = timeRes[j][i].TotalSeconds.ToString("00.00") + "; ";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "Sum Time: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // Sums the ticks into one TimeSpan, which prints in the default TimeSpan text
                // format rather than as seconds.
                text = new TimeSpan(timeRes[j].Sum(x => x.Ticks)) + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Time: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // The mean is computed on ticks with integer division, so it is truncated to whole
                // ticks.
                text = new TimeSpan(timeRes[j].Sum(x => x.Ticks) / measurementsCount) + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "Avg Time (Q1-Q3) [ms]: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                var timeOutliersRemoved = new List<TimeSpan>(timeRes[j]);
                timeOutliersRemoved.Sort();

                for (int i = 0; i < quartileRemove; i++)
                {
                    timeOutliersRemoved.RemoveAt(0);
                    timeOutliersRemoved.RemoveAt(timeOutliersRemoved.Count - 1);
                }

                // Unlike the other trimmed means, this one averages milliseconds as doubles, so
                // the result keeps its fraction.
                text = (timeOutliersRemoved.Sum(x => x.TotalMilliseconds) / (measurementsCount - (quartileRemove * 2))).ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Measurement Terminated: \n");
            for (int j = 0; j < turnsRes.Count; j++)
            {
                text = measurementTerminatedRes[j].ToString() + " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)) + "\n";
                File.AppendAllText(resultFileName, text);
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Formated for graphs: (index, time)\n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                // Sorts the caller's list in place, so after this point the per-run order of the
                // times is lost. With a single algorithm this is the shared static times list
                // itself. "0." rounds each time to whole milliseconds.
                timeRes[j].Sort();

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    text = "(" + i + "," + timeRes[j][i].TotalMilliseconds.ToString("0.") + ")";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Formated for graphs: time double backslash \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                timeRes[j].Sort();

                for (int i = 0; i < turnsRes[j].Count; i++)
                {
                    // The C# literal "\\\\" writes two backslash characters after each value.
                    text = timeRes[j][i].TotalMilliseconds.ToString("0.") + "\\\\";
                    File.AppendAllText(resultFileName, text);
                }
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "\n");
            File.AppendAllText(resultFileName, "Median: \n");

            for (int j = 0; j < turnsRes.Count; j++)
            {
                timeRes[j].Sort();

                // Times are truncated to whole milliseconds; the list is already sorted, which
                // FindMedian expects.
                var timeIntMS = timeRes[j].ConvertAll(x => (int)x.TotalMilliseconds);

                
                // FindMedian returns -1 for an empty list, so -1 is written when a table row has
                // no runs.
                text = FindMedian(timeIntMS).ToString();
                File.AppendAllText(resultFileName, text);
                File.AppendAllText(resultFileName, " - " + GlobContent.AlgorithmName((int)(algorithmName == GlobContent.AlgorithmNames.None ? (GlobContent.AlgorithmNames)j : algorithmName)));
                File.AppendAllText(resultFileName, "\n");
            }

            File.AppendAllText(resultFileName, "\n");
        }



        /// <summary>
        /// Plays measurementsCount complete games with one algorithm, each from its own seed, and
        /// records turns, ghost life length, expanded and generated counts and time for each run in
        /// the shared static lists.
        /// </summary>
        void ExecuteMesurement(GlobContent.AlgorithmNames algorithmName)
        {
            List<int> seeds = new List<int>();
            // Seed list for runs. For 3 runs it is [randomSeed, r1, r2], with r1 and r2 drawn from
            // Random(randomSeed), so every algorithm is measured on the same seeds.
            var seed = randomSeed;
            random = new Random(randomSeed);
            if (!repeatSameMeasurement)
            {
                for (int i = 0; i < measurementsCount; i++)
                {
                    seeds.Add(seed);
                    seed = random.Next();
                }
            }
            else seeds.Add(seed);

            turns.Clear();
            ghostsLifeLength.Clear();
            expanded.Clear();
            generated.Clear();

            times.Clear();

            measurementTerminated = 0;

            for (int j = 0; j < measurementsCount; j++)
            {
                // With repeatSameMeasurement the list holds only randomSeed; for later runs this
                // check fails and seed keeps that same value.
                if (seeds.Count > j) seed = seeds[j];

                // The shared generator is rebuilt before InitializeMap, so anything drawing from
                // GameCore.random during this run starts from the run's seed.
                random = new Random(seed);


                InitializeMap(algorithmName);

                stopwatch.Restart();
                
                while (!map.AllGhostsDead())
                {
                    PlayOneTurn();

                    // The limit is checked only after each whole turn, so a single slow turn can
                    // push the elapsed time past it.
                    if (terminateMeasurementTimeLimitInSec > 0 && stopwatch.Elapsed.TotalSeconds > terminateMeasurementTimeLimitInSec)
                    {
                        measurementTerminated++;
                        break;
                    }
                }
                stopwatch.Stop();
                

                // The counters are recorded even for runs that were cut off; they reflect the
                // state at the cutoff.
                turns.Add(map.turn);
                ghostsLifeLength.Add(map.ghostLifeLength);
                expanded.Add(map.expanded);
                generated.Add(map.generated);
                if (terminateMeasurementTimeLimitInSec > 0 && stopwatch.Elapsed.TotalSeconds > terminateMeasurementTimeLimitInSec)
                {
                    // Cut-off runs are recorded as exactly the limit. For example, 3.25 s gives 3
                    // seconds and 250 ms; the fraction is truncated, not rounded.
                    var milisec = (int) ((terminateMeasurementTimeLimitInSec - (int)terminateMeasurementTimeLimitInSec) * 1000);
                    var time = new TimeSpan(0, 0, 0, (int)terminateMeasurementTimeLimitInSec, milisec);
                    times.Add(time);
                }
                else times.Add(stopwatch.Elapsed);

            }
            stopwatch.Stop();
        }




        /// <summary>
        /// Advances one game turn: the pac-men move every turn, and when the countdown is at zero
        /// the ghosts move first and MovePacmenOnMap is passed true.
        /// </summary>
        void PlayOneTurn()
        {
            // An invalid map makes a turn do nothing, so the turn counter and ghost countdown stay
            // unchanged.
            if (map.invalidMap) return;

            if (turnsToGhostMove == 0)
            {
                map.MoveGhosts();
                turnsToGhostMove = turnsToGhostMoveMax;
                map.MovePacmenOnMap(true);
            }
            else
            {
                turnsToGhostMove--;
                map.MovePacmenOnMap(false);
            }
        }

        /// <summary>
        /// Returns the median of an already sorted list, or -1 for an empty one. For [10,20,30,40],
        /// position 2 selects 20 and 30, giving 25; for [10,20,30] it is list[1] = 20.
        /// </summary>
        public static double FindMedian(List<int> list)
        {
            const double error = -1;
            // Check for empty list
            if (list.Count == 0)
            {
                return error;
            }

            var elCount = list.Count;
            // Integer division puts medianPosition at the upper middle for even counts and the
            // exact middle for odd counts.
            var medianPosition = list.Count / 2;

            double median;

            /*
                EVEN
            */
            if ((elCount % 2) == 0)
            {
                double firstMiddle = list[medianPosition - 1];
                double lastMiddle = list[medianPosition];
                median = (firstMiddle + lastMiddle) / 2.0;
            }
            /*
                ODD
            */
            else
            {
                median = list[medianPosition];
            }

            return median;
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);

            // Deferred mode draws in call order; the null arguments leave the render states at
            // their defaults.
            spriteBatch.Begin(SpriteSortMode.Deferred,
                              null,
                              null, null, null, null, null);

            map.Draw(spriteBatch);


            // Drawn after the map, so the log text appears on top of it.
            spriteBatch.DrawString(GlobContent.arialBold, errorLogString, new Vector2(20, 20), Color.Black);

            spriteBatch.End();



            base.Draw(gameTime);
        }
    }

}
