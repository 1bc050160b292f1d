/*
 * Draws the loading screen with a spinning glyph on top of the base screen. Each Draw call first
 * turns the glyph by 0.2 radians, then draws the base screen, then draws the glyph over it. The
 * glyph's place and size are set for an 800x600 layout and scaled to the real window size.
 * SetGlyph must be called before the first Draw, because Draw reads the texture's width and
 * height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ElementalGame
{
    public class LoadingScreen : GameScreen
    {
        /// <summary>
        /// These are in 800x600 layout units, and Draw rescales them with integer math; at
        /// 1280x720, x becomes 537*1280/800 = 859 and y becomes 242*720/600 = 290.
        /// </summary>
        private const int glyphPositionX = 537;
        private const int glyphPositionY = 242;
        private const int glyphSize = 64;

        private Texture2D glyphTexture;
        private float rotation;

        public LoadingScreen()
        {
            menu = new GameMenu("", 0, 0);
        }

        public void SetGlyph(Texture2D glyph)
        {
            glyphTexture = glyph;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            RotateGlyph();
            base.Draw(spriteBatch);
            // The origin is the texture's centre, so the glyph spins in place, and the rectangle's
            // X and Y mark where that centre lands.
            spriteBatch.Draw(glyphTexture, new Rectangle(glyphPositionX * ElementalGame.GAME_WINDOW_WIDTH / 800,
                                                         glyphPositionY * ElementalGame.GAME_WINDOW_HEIGHT / 600, 
                                                         glyphSize * ElementalGame.GAME_WINDOW_WIDTH / 800, 
                                                         glyphSize * ElementalGame.GAME_WINDOW_HEIGHT / 600), 
                                                         (Rectangle?) null, Color.White, rotation, 
                                                         new Vector2(glyphTexture.Width / 2, glyphTexture.Height / 2),
                                                         SpriteEffects.None, 0);                                                         
        }

        private void RotateGlyph()
        {
            rotation += 0.2f;
            // The value wraps to 0 once it passes 2π, so one full turn takes 32 draws (31 steps
            // reach 6.2, and the 32nd step reaches 6.4 and resets).
            if (rotation > Math.PI * 2)
            {
                rotation = 0;
            }
        }
    }
}
