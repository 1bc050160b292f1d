/*
 * A screen whose only setup is a GameMenu built with an empty string and two zeros; everything
 * else comes from GameScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ElementalGame
{
    public class ConfirmExitScreen : GameScreen
    {
        public ConfirmExitScreen()
        {
            menu = new GameMenu("", 0, 0);            
        }
    }
}
