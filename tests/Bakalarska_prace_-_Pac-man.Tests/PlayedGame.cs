using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

//the games share GameCore's static state and the working directory, so the tests run one by one
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bakalarska_prace___Pac_man.Tests
{
    /// <summary>
    /// The game started as a user starts it, in a folder of its own with map.txt and setting.cfg,
    /// one frame at a time; keys go in through MonoGame's keyboard, as SDL hands them on
    /// </summary>
    internal sealed class PlayedGame : IDisposable
    {
        #region Fields

        /// <summary>
        /// SetKeys is a non-public static method of MonoGame's Keyboard. If it is absent, GetMethod
        /// returns null and every Press throws.
        /// </summary>
        private static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);

        public readonly string folder = Directory.CreateTempSubdirectory("pac-man").FullName;
        private readonly GameCore game;

        #endregion

        #region Constructor

        /// <summary>
        /// map null for the shipped map.txt; settings are lines added to the shipped setting.cfg
        /// </summary>
        public PlayedGame(string map, params string[] settings)
        {
            File.WriteAllText(Path.Combine(folder, "map.txt"), map ?? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "map.txt")));
            // The extra settings go after every shipped line.
            File.WriteAllLines(Path.Combine(folder, "setting.cfg"), File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "setting.cfg")).Concat(settings));
            // Relative paths now resolve in this folder, which is where Read looks for the files
            // the game writes.
            Environment.CurrentDirectory = folder;
            // The error log is static and would otherwise carry over from the previous game.
            GameCore.errorLogString = "";

            game = new GameCore();
            game.RunOneFrame(); // Initialize, LoadContent, Update, Draw
        }

        #endregion

        public static Map Map => GameCore.map;

        /// <summary>
        /// Turns, cumulative survival of ghosts, fully expanded and generated, as a run of a measurement counts them
        /// </summary>
        public static int[] Figures => new[] { Map.turn, Map.ghostLifeLength, Map.expanded, Map.generated };

        /// <summary>
        /// Holds the key down for a frame, then lets it go for another
        /// </summary>
        public void Press(Keys key)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>() { key } });
            game.RunOneFrame();
            // Releasing every key means the next Press starts with no key held.
            setKeys.Invoke(null, new object[] { new List<Keys>() });
            game.RunOneFrame();
        }

        public string Read(string fileName) => File.ReadAllText(Path.Combine(folder, fileName));

        public void Dispose()
        {
            game.Dispose();
            // On Windows a folder cannot be deleted while it is the current directory, so this
            // must come before the delete.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Directory.Delete(folder, true);
        }
    }
}
