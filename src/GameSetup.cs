/*
 * Builds the game setup screen's menu at (100, 100) from a game type option, a label, two value
 * inputs and a difficulty option. The order of these calls fixes each element's index and the
 * order in which navigation visits them.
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
    public class GameSetup : GameScreen
    {
        public GameSetup() : base()
        {

           menu = new GameMenu("Game Setup", 100, 100);

            menu.AddMenuOption("Game type:", "Deathmatch", "Survival", "Last man standing");

            // Being a label, this entry is skipped when moving between the elements above and
            // below it.
            menu.AddLabel("Game options:");

            // The arguments are minimum, maximum, default and step: 1 to 10, starting at 1 and
            // moving by 1.
            menu.AddValueInput("Max kills:", 1, 10, 1, 1);
            menu.AddMenuOption("Difficulty:", "Lamer", "Average Joe", "Uber Mental");

            menu.AddValueInput("Bots:", 0, 10, 0, 1);
            menu.AddValueInput("Bot intelligence:", 1, 10, 8, 1);

        }

    }
}
