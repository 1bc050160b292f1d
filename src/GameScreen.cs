/*
 * Base for full-screen menus that draws an optional background across the game window at a chosen
 * opacity, then the screen's menu. Subclasses must assign menu before Draw is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class GameScreen
    {
        protected GameMenu menu;
        protected Texture2D backgroundTexture;
        protected float backgroundAlpha = 1.0f;

        public GameScreen()
        {
        }

        public void SetBackground(Texture2D backgroundTexture)
        {
            this.backgroundTexture = backgroundTexture;
            // The one-argument form resets the opacity to fully opaque, so an alpha set by an
            // earlier call does not carry over.
            backgroundAlpha = 1.0f;
        }

        public void SetBackground(Texture2D backgroundTexture, float alpha)
        {
            this.backgroundTexture = backgroundTexture;
            this.backgroundAlpha = alpha;
        }

        /// <summary>
        /// Only queues sprites into a batch the caller has already begun. The background goes first
        /// so the menu lands on top, and alpha is scaled to a byte, so 0.5 gives 127.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (backgroundTexture != null)
            {
                // Draw background first
                spriteBatch.Draw(backgroundTexture,
                    new Rectangle(0, 0, ElementalGame.GAME_WINDOW_WIDTH, ElementalGame.GAME_WINDOW_HEIGHT),
                    new Color(255, 255, 255, (byte)(255 * backgroundAlpha)));
            }
            menu.Draw(spriteBatch);
        }

        public GameMenu GetMenu()
        {
            return menu;
        }
    }
}
