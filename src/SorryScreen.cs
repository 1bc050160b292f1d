/*
 * A game screen whose constructor sets its menu to a GameMenu with an empty title at position
 * zero, zero, adding no elements to it.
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
    public class SorryScreen : GameScreen
    {
        public SorryScreen() : base()
        {
            menu = new GameMenu("", 0, 0);
        }
    }
}
