/*
 * Builds the game-over menu once at construction: a title, a winner label, an empty label, four
 * per-player kill labels and one button. Drawing and the background come from GameScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/**************************************************************************
 * GameOverScreen
**************************************************************************/

namespace ElementalGame
{
    public class GameOverScreen : GameScreen
    {
        public GameOverScreen()
        {
            menu = new GameMenu("Game Over!", 100, 100);
            menu.AddLabel("Player # Wins!");
            menu.AddLabel("");
            menu.AddLabel("Player 1 Kills");
            menu.AddLabel("Player 2 Kills");
            menu.AddLabel("Player 3 Kills");
            menu.AddLabel("Player 4 Kills");
            menu.AddMenuButton("Press Start");
        }
    }
}
