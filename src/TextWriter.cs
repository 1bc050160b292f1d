/*
 * Static holder for the shared fonts, two bitmap fonts and one SpriteFont, which initFont creates
 * from content files. initFont must run before any drawing that uses them, such as GameMenu.Draw,
 * which uses MeadBold16 and Ogilvie24.
 */
using ZalleLor;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ElementalGame
{
    static class TextWriter
    {
        public static BitmapFont MeadBold16, Ogilvie24;
        public static SpriteFont Arial;

        public static void initFont(GraphicsDevice device, ContentManager content)
        {
            // Blend mode and both file paths are set before Start is called on each bitmap font.
            MeadBold16 = new BitmapFont(device, content);
            MeadBold16.BlendMode = SpriteBlendMode.AlphaBlend;
            MeadBold16.DataFilename = "_fonts/MeadBold16.dat";
            MeadBold16.ImageFilename = "_fonts/MeadBold16";
            MeadBold16.Start();

            Ogilvie24 = new BitmapFont(device, content);
            Ogilvie24.BlendMode = SpriteBlendMode.AlphaBlend;
            Ogilvie24.DataFilename = "_fonts/Ogilvie24.dat";
            Ogilvie24.ImageFilename = "_fonts/Ogilvie24";
            Ogilvie24.Start();

            // Loaded through the content pipeline by asset name, unlike the two bitmap fonts.
            Arial = content.Load<SpriteFont>("_fonts/Arial");
        }
    }
}
