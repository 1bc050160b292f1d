using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ElementalGame
{
    /// <summary>
    /// Used for drawing strings on screen.
    /// Only at the script level!
    /// </summary>
    static class FontWriter
    {
        public static SpriteFont Arial;
        public static SpriteFont ComicSans;
        public static SpriteFont ComicSansSmall;

        public static void initFont(GraphicsDevice device, ContentManager content)
        {
            Arial = content.Load<SpriteFont>("_fonts/Arial");
            ComicSans = content.Load<SpriteFont>("_fonts/ComicSansMS");
            ComicSansSmall = content.Load<SpriteFont>("_fonts/ComicSansSmall");
        }
    }
}
