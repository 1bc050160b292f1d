/*
 * Draws the pause overlay in two parts. First comes the inherited full-window background. Then,
 * for the player recorded as having paused, a hints image and a settings menu are drawn inside
 * that player's own viewport. The settings menu is built once with nine two-choice options.
 * SetDefaults copies the current global flags into seven of them by position, so the order in
 * which options are added must stay in step with the indices it uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/**************************************************************************
 * PauseScreen - displays the PAUSE menu when in-game
**************************************************************************/

namespace ElementalGame
{
    public class PauseScreen : GameScreen
    {
        private Texture2D hintsTexture;
        private GameMenu playerPauseMenu;

        public PauseScreen()
        {
            // Empty menu so the inherited Draw, which always draws menu, has one to draw.
            menu = new GameMenu("", 0, 0);

            // SetDefaults addresses these by position: elements 2 to 8 are the shadow map,
            // terrain, light, music and sound options, while Invert rotation (0) and Rumble (1)
            // are not set there.
            playerPauseMenu = new GameMenu("Paused", 100, 100);
            playerPauseMenu.AddMenuOption("Invert rotation", new string[]{"No","Yes"});
            playerPauseMenu.AddMenuOption("Rumble", new string[] { "Yes","No" } );
            playerPauseMenu.AddMenuOption("ShadowMap1", new string[] { "Yes", "No" });
            playerPauseMenu.AddMenuOption("ShadowMap2", new string[] { "Yes", "No" });
            playerPauseMenu.AddMenuOption("Terrain Bump Mapping", new string[] { "Yes", "No" });
            playerPauseMenu.AddMenuOption("Terrain Multi-Texturing", new string[] { "Yes", "No" });
            playerPauseMenu.AddMenuOption("Light Sources", new string[] { "2", "1" });
            playerPauseMenu.AddMenuOption("Music", new string[] { "On", "Off" });
            playerPauseMenu.AddMenuOption("Sound Effects", new string[] { "On", "Off" });
        }

        public GameMenu GetPlayerPauseMenu()
        {
            return playerPauseMenu;
        }

        public void SetHintsTexture(Texture2D hints)
        {
            hintsTexture = hints;
        }

        /// <summary>
        /// Sets each option from its global flag, with true selecting index 0 ("Yes" or "On") and
        /// false index 1. The casts assume GetMenuElement returns elements in the order the
        /// constructor added them.
        /// </summary>
        public void SetDefaults()
        {
            if (ElementalGame.enableShadowMap1)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(2)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(2)).SetCurrentIndex(1);

            if (ElementalGame.enableShadowMap2)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(3)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(3)).SetCurrentIndex(1);

            if (ElementalGame.enableTerrainBumpMapping)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(4)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(4)).SetCurrentIndex(1);

            if (ElementalGame.enableTerrainMultiTexturing)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(5)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(5)).SetCurrentIndex(1);

            // singleLightSource true selects index 1, which is labelled "1".
            if (ElementalGame.singleLightSource)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(6)).SetCurrentIndex(1);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(6)).SetCurrentIndex(0);

            if (ElementalGame.music)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(7)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(7)).SetCurrentIndex(1);

            if (ElementalGame.soundFX)
                ((GameMenuOption)playerPauseMenu.GetMenuElement(8)).SetCurrentIndex(0);
            else
                ((GameMenuOption)playerPauseMenu.GetMenuElement(8)).SetCurrentIndex(1);
        }

        /// <summary>
        /// The full-window viewport is set first so the background covers the whole screen rather
        /// than one player's area.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice)
        {
            graphicsDevice.Viewport = ElementalGame.defaultViewport;
            this.Draw(spriteBatch);
            // -1 means no player is recorded as having paused, so only the full-window part is
            // drawn.
            if (ElementalGame.playerThatPaused != -1)
            {
                // Ending the batch flushes the sprites queued so far while the full viewport is
                // still set, before the viewport changes.
                spriteBatch.End();
                graphicsDevice.Viewport = ElementalGame.viewportList[ElementalGame.playerThatPaused];
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                //Draw hints texture
                if (hintsTexture != null)
                {
                    // Stretched over the paused player's viewport, not the whole window.
                    spriteBatch.Draw(hintsTexture,
                        new Rectangle(0, 0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height),
                        Color.White);
                }
                playerPauseMenu.Draw(spriteBatch);
                spriteBatch.End();
                // Reopens the batch so the caller's own End still has a matching Begin; the device
                // is left on the player's viewport.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            }
        }
    }
}
