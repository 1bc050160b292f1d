using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ElementalGame
{
    public class ControlsScreen : GameScreen
    {
        public ControlsScreen()
        {
            menu = new GameMenu("", 0, 0);
        }
    }
}
