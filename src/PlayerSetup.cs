using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ElementalGame
{
    /// <summary>
    /// Summary description for PlayerSetup.
    /// </summary>
    public class PlayerSetup : GameScreen
    {
        //This is used to select the user's portrait according to their personality.
        private GameMenu diagnosisMenu;

        public PlayerSetup()
        {
			// Layout constants are authored for a 1280x1024 window and scaled to the actual window
			// size, so a window of 640 wide gives scalex 0.5.
			float scalex = ElementalGame.GAME_WINDOW_WIDTH / 1280f;
    		float scaley = ElementalGame.GAME_WINDOW_HEIGHT / 1024f;
            menu = new GameMenu("Player 1", 60 * scalex, 48 * scaley);
            // Element 0 of this menu must stay the image scroller, because GetPlayerSelection
            // casts element 0 to GameMenuImageScroller.
            menu.AddImageScroller("", 1);

            diagnosisMenu = new GameMenu("Diagnosis", 60 * scalex, 500 * scaley);
            // Starts with an empty texture array; element 0 must stay the random image display,
            // because GetDiagnosisDisplay casts element 0 to it.
            diagnosisMenu.AddRandomImageDisplay("", new Texture2D[0]);

            menu.GetMenuElement(0).SetScale(1.6f, 1.7f);
            diagnosisMenu.GetMenuElement(0).SetScale(1.6f, 1.7f);
        }

        /// <summary>
        /// Get the image scroller so the user can select their avatar.
        /// </summary>
        /// <returns></returns>
        public GameMenuImageScroller GetPlayerSelection()
        {
            return (GameMenuImageScroller) menu.GetMenuElement(0);
        }

        /// <summary>
        /// Get the image display that displays which avatar the player should select
        /// according to their personality.
        /// </summary>
        /// <returns></returns>
        public GameMenuRandomImageDisplay GetDiagnosisDisplay()
        {
            return (GameMenuRandomImageDisplay)diagnosisMenu.GetMenuElement(0);
        }

        /// <summary>
        /// Allow drawing the diagnosisMenu, in addition to GameScreen.Draw().
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The base screen draws the main menu first, so the diagnosis menu is drawn over it.
            base.Draw(spriteBatch);
            this.diagnosisMenu.Draw(spriteBatch);
        }

    }
}
