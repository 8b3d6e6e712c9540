/*
 * Loads the game's fonts and textures into static fields and offers shared helpers for drawing
 * lines, factorials and algorithm names. LoadContent must run before anything reads those fields,
 * because DrawLine draws with spr_pixel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Bakalarska_prace___Pac_man
{
    class GlobContent
    {
        public static SpriteFont arial;
        public static SpriteFont arialBold;

        public static Texture2D spr_empty;
        public static Texture2D spr_wall;
        public static Texture2D spr_start;
        public static Texture2D spr_ghost;
        public static Texture2D spr_pacman;
        public static Texture2D spr_pixel;

        internal static void LoadContent(GameCore gameCore)
        {
            arialBold = gameCore.Content.Load<SpriteFont>("ArialBold");
            arial = gameCore.Content.Load<SpriteFont>("Arial");

            spr_empty = gameCore.Content.Load<Texture2D>("sprites\\empty");
            spr_wall = gameCore.Content.Load<Texture2D>("sprites\\wall");
            spr_pacman = gameCore.Content.Load<Texture2D>("sprites\\pac-man");
            spr_start = gameCore.Content.Load<Texture2D>("sprites\\start");
            spr_ghost = gameCore.Content.Load<Texture2D>("sprites\\ghost");
            spr_pixel = gameCore.Content.Load<Texture2D>("sprites\\pixel");
        }

        /// <summary>
        /// Stretches spr_pixel into a rectangle as long as the start-to-end distance and width
        /// high, centred on the midpoint; the texture-centre origin makes rotation pivot there.
        /// </summary>
        public static void DrawLine(SpriteBatch spriteBatch, Vector2 start, Vector2 end, Color color, int width = 1)
        {
            var texture = spr_pixel;

            // VectorToAngle measures from straight up, so subtracting a quarter turn measures from
            // the x axis: for end - start = (5, 0), Atan2(5, 0) is π/2 and rotation is 0, a
            // horizontal line.
            float rotation = VectorToAngle(end - start) - (float)(Math.PI / 2);
            Vector2 center = (end + start) / 2;
            int length = (int)(end - start).Length();
            Rectangle r = new Rectangle((int)center.X, (int)center.Y, length, width);

            spriteBatch.Draw(texture, r, null, color,
                rotation, new Vector2(texture.Width / 2f, texture.Height / 2f), SpriteEffects.None, 0);
        }

        private static float VectorToAngle(Vector2 vector)
        {
            return (float)Math.Atan2(vector.X, -vector.Y);
        }

        /// <summary>
        /// Returns 1 for zero or negative counts; the solvers call it only with five or fewer
        /// pacmen, so the result is at most 120.
        /// </summary>
        internal static int Factorial(int count)
        {
            int result = 1;
            for (int i = count; i > 0; i--)
                result *= i;
            return result;
        }

        public enum AlgorithmNames
        {
            None = -1,
            CA = 0,
            CGAA = 1,
            HCA = 2,
            HCGAA = 3,
            HpCA = 4,
            HpCGAA = 5
        }

        internal static string AlgorithmName(int i)
        {
            // Enum.GetValues sorts by unsigned value, so None (-1) comes last: index 0 gives "CA",
            // 5 gives "HpCGAA" and 6 gives "None".
            return ((AlgorithmNames)AlgorithmNames.GetValues(typeof(AlgorithmNames)).GetValue(i)).ToString();
        }
    }
}
