/*
 * Level selection screen built from two menus: an untitled display menu holding one image
 * scroller, and the inherited menu holding a map label and a description label. Accessors reach
 * these elements by fixed index, so they rely on the order the constructor adds them. Draw renders
 * the display menu first and then calls the base Draw.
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
    public class LevelSetup : GameScreen
    {
        public GameMenu displayMenu;
        public LevelSetup() : base()
        {
            // Maps a 1280 by 1024 layout onto the window; a 640 pixel wide window gives scalex
            // 0.5, placing the display menu at x = 41.
            float scalex = ElementalGame.GAME_WINDOW_WIDTH / 1280f;
            float scaley = ElementalGame.GAME_WINDOW_HEIGHT / 1024f;
            displayMenu = new GameMenu( "", 82*scalex, 15*scaley );
            
            displayMenu.SetDrawMenuTitle(false);
            // The scroller shows at most 4 items at once and becomes element 0, which
            // GetLevelSelection casts back.
            displayMenu.AddImageScroller("",4);

            menu = new GameMenu("", 520*scalex, 780*scaley);

            menu.AddLabel("Map:");
            menu.AddLabel("Description goes here");
        }

        public GameMenu GetDisplayMenu() { return displayMenu; }
        public GameMenuImageScroller GetLevelSelection() { return (GameMenuImageScroller)displayMenu.GetMenuElement(0); }
        /// <summary>
        /// Element 0 is the map label and element 1 is the description label, matching the AddLabel
        /// order above.
        /// </summary>
        public GameMenuLabel GetMapNameLabel() { return (GameMenuLabel)menu.GetMenuElement(0); }
        public GameMenuLabel GetDescriptionLabel() { return (GameMenuLabel)menu.GetMenuElement(1); }

        public void Draw( SpriteBatch spriteBatch)
        {
            displayMenu.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }
    }
}
