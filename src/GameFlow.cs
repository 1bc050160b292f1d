/*
 * Runs one round of the game and the menu's preview screens. Update resolves collisions, then
 * advances positions, then checks whether the round has ended. That check can respawn players and
 * bots, fill in the game-over menu and switch the global state to GAME_OVER. The two preview draws
 * orbit a camera around the level or a player model, using a rotation angle they share. The static
 * fields and the ElementalGame globals carry the match settings. objectLibrary must be assigned
 * through its property before LoadGame, because nothing in this class creates it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ElementalGame
{
    /// <summary>
    /// Holds the Collision, Renderer and ObjectLibrary for the round; the static match settings
    /// below are shared by every instance.
    /// </summary>
    public class GameFlow
	{
        /// <summary>
        /// Private variables
        /// </summary>
        private Collision _collision;
        private Renderer _renderer;
        /// <summary>
        /// Only assigned through the objectLibrary property; the constructor leaves it null, so
        /// every Load, Update and Draw call needs it set first.
        /// </summary>
        private ObjectLibrary _objectLibrary;
        /// <summary>
        /// Search area
        /// </summary>
        public static int collisionSearchArea = 2;
        public static int drawSearchArea = 40;
        /// <summary>
        /// Selects which branch of CheckForGameOver decides the end of the round.
        /// </summary>
        public static GameType gameType;
        public static int botIntelligence;
        /// <summary>
        /// Kill threshold for POINT_DEATHMATCH; reaching it exactly is enough, since the check uses
        /// &gt;=.
        /// </summary>
        public static int maxNumberOfKills;
        /// <summary>
        /// LAST_MAN_STANDING walks bots by this count rather than bots.Count, so it must not exceed
        /// the size of the bots list.
        /// </summary>
        public static int numberOfBots;
        /// <summary>
        /// Rotation of the game screen
        /// </summary>
        public float gameScreenRotation;


        /// <summary>
        /// Information an a terrian object
        /// </summary>
        public struct LoadTerrainInfo
        {
            /// <summary>
            /// Graphics device
            /// </summary>
            public GraphicsDeviceManager graphics;
            /// <summary>
            /// XML file of the terrain
            /// </summary>
            public String xmlFileName;
            /// <summary>
            /// Content manager
            /// </summary>
            public ContentManager content;
        }

		/// <summary>
		/// Computed once when the object is built, from the window size constants at that moment.
		/// </summary>
		private Viewport viewPort;
        /// <summary>
        /// GameFlow class constructor.
        /// </summary>
        public GameFlow()
        {
            // SetupViewport reads ElementalGame.defaultViewport, so that must be initialized
            // before a GameFlow is constructed.
            viewPort = SetupViewport();
        }

        /// <summary>
        /// First load to occur on program executation. 
        /// Loads the game assets.
        /// </summary>
        /// <param name="graphics">Graphics device manager</param>
        /// <param name="content">Content manager</param>
        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Collision receives whatever _objectLibrary holds now, so the library has to be
            // assigned before this call.
            _collision = new Collision(_objectLibrary);
            _renderer = new Renderer(content, graphics.GraphicsDevice);
            // The global assets are loaded after the Collision and Renderer are built; a null
            // library throws here.
            _objectLibrary.LoadGame(graphics, content); //Load the global stuff
        }

        /// <summary>
        /// Loads everything that needs to be reloaded for each game
        /// </summary>
        /// <param name="graphics">Graphics device</param>
        /// <param name="content">Content manager</param>
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Per-round reload, separate from the one-time LoadGame assets.
            objectLibrary.LoadLevel(graphics, content);
        }

        /// <summary>
        /// Load the terrain of a demo
        /// </summary>
        /// <param name="info">Information about the terrain</param>
        public void LoadTerrainDemo(LoadTerrainInfo info)
        {
            // The struct only bundles the three arguments the library's terrain loader takes.
            objectLibrary.LoadTerrain(info.graphics, info.content, info.xmlFileName);
        }

        /// <summary>
        /// Update the game data objects.
        /// </summary>
        /// <param name="dt">XNA Game time</param>
        public void Update(float dt)
        {
            // Collisions are handled before positions advance. The game-over check then runs last,
            // so it sees the alive and dead state produced by this frame.
            collision.UpdateCollision(objectLibrary, dt);
            objectLibrary.UpdatePosition(dt);
            CheckForGameOver();
        }

        /// <summary>
        /// Draw an object
        /// </summary>
        /// <param name="graphicsDevice">Graphics device</param>
        /// <param name="spriteBatch">Sprite batch</param>
        /// <param name="viewportList">List object. (May remove)</param>
        public void Draw(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, List<Viewport> viewportList)
        {
            // All gameplay drawing is delegated to the renderer with the current object library.
            renderer.Draw(graphicsDevice, spriteBatch, objectLibrary, viewportList);
        }


        /// <summary>
        /// Displays the draw of the whole level. Takes precedence over all other displays.
        /// </summary>
        /// <param name="graphicsDevice">Graphics device manager</param>
        /// <param name="dt">XNA Game time</param>
		public void DrawLevelScreen(GraphicsDevice graphicsDevice, float dt)
		{
			// Both preview screens draw into the fixed sub-rectangle from SetupViewport, not the
			// full window.
			graphicsDevice.Viewport = viewPort;
			graphicsDevice.Clear(Color.Black);
			
			gameScreenRotation += dt;
			// One subtraction per call: 6.30 becomes about 0.017. A dt larger than a full turn
			// leaves the angle above 2π until later frames bring it down.
			if(gameScreenRotation > Math.PI * 2)
			{
				gameScreenRotation -= MathHelper.TwoPi;
			}
			//draw skysphere and terrain
			Matrix world = Matrix.Identity;
			
			// Orbit of radius half the map size around the map centre. With a map size of 1000 and
			// rotation 0, sin gives 0 and cos gives 1, so the eye sits at (500, 1000, 1000).
			float eyeX = (float)(Terrain.collisionMapSize/2f * Math.Sin(gameScreenRotation)) + Terrain.collisionMapSize/2f;
			float eyeZ = (float)(Terrain.collisionMapSize/2f * Math.Cos(gameScreenRotation)) + Terrain.collisionMapSize/2f;
			
			// Looks from height 1000 down at the map centre on the ground plane.
			Matrix view = Matrix.CreateLookAt(new Vector3(eyeX,1000,eyeZ), new Vector3(Terrain.collisionMapSize/2,0,Terrain.collisionMapSize/2), Vector3.Up   );
			// A 60 degree field of view, with the aspect ratio taken from the sub-viewport, a near
			// plane of 0.3 and a far plane of 100000.
			Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.Pi / 3f, (float)viewPort.Width / (float)viewPort.Height, 30f*.01f, 1000.0f*100f );
			
			// Passed to the sky sphere and terrain draws so they can test what is inside the
			// camera's view.
			BoundingFrustum boundingFrustum = new BoundingFrustum(view*projection);
			
			//Draw Terrain and skysphere
			objectLibrary.effect.Parameters["light0"].SetValue(ObjectLibrary.lightInfo1);
			objectLibrary.effect.Parameters["light1"].SetValue(ObjectLibrary.lightInfo2);
			objectLibrary.effect.Parameters["fogColor"].SetValue(ObjectLibrary.fogColor);
			// Density is reset to 0, then set to the fixed 0.0003 when the library's fogDensity is
			// non-zero. Only whether that value is zero matters here, not its size.
			objectLibrary.effect.Parameters["fogDensity"].SetValue(0f);
			if(ObjectLibrary.fogDensity != 0)
			{
				objectLibrary.effect.Parameters["fogDensity"].SetValue(.0003f);
			}
			// The inverse of the view matrix is the camera's world transform. The parameter name
			// must match the effect's spelling exactly, or the lookup fails.
			objectLibrary.effect.Parameters["EyePostion"].SetValue(Matrix.Invert(view));
			// A fresh ModelManager is created for each draw call.
			objectLibrary.skySphere.Draw(graphicsDevice, view, projection, boundingFrustum, new ModelManager());
			// world is the identity, so world*view equals view.
			objectLibrary.terrain.Draw(graphicsDevice, world*view, projection, boundingFrustum, new ModelManager());

		}

        /// <summary>
        /// Display a splash screen of the level in the background of the game
        /// </summary>
        /// <param name="graphicsDevice">Graphics device manager</param>
        /// <param name="dt">XNA Game time</param>
        /// <param name="playerIndex">Current player index</param>
        public void DrawPlayerScreen(GraphicsDevice graphicsDevice, float dt, int playerIndex)
		{
			graphicsDevice.Viewport = viewPort;
			graphicsDevice.Clear(Color.Black);
			
			gameScreenRotation += dt;
			if(gameScreenRotation > Math.PI * 2)
			{
				gameScreenRotation -= MathHelper.TwoPi;
			}
			
			// Orbit of radius 20 around the origin at height 5. At rotation π/2, sin gives 1 and
			// cos gives 0, so the eye is at (20, 5, 0).
			float eyeX = (float)(20 * Math.Sin(gameScreenRotation));
			float eyeZ = (float)(20 * Math.Cos(gameScreenRotation));
			
			Matrix view = Matrix.CreateLookAt(new Vector3(eyeX,5,eyeZ), new Vector3(0,5,0), Vector3.Up   );
			Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.Pi / 3f, (float)viewPort.Width / (float)viewPort.Height, 30f*.01f, 1000.0f*100f );
			
			BoundingFrustum boundingFrustum = new BoundingFrustum(view*projection);
			
			//Draw skysphere
			objectLibrary.effect.Parameters["light0"].SetValue(ObjectLibrary.lightInfo1);
			objectLibrary.effect.Parameters["light1"].SetValue(ObjectLibrary.lightInfo2);
			// Fog colour and density are both zeroed, so the player preview is drawn without fog
			// whatever the level's fog settings are.
			objectLibrary.effect.Parameters["fogColor"].SetValue(new Vector4(0,0,0,0));
			objectLibrary.effect.Parameters["fogDensity"].SetValue(0f);
			objectLibrary.skySphere.Draw(graphicsDevice, view, projection, boundingFrustum, new ModelManager());

			// playerIndex is a zero-based index into humans and must be below humans.Count.
			objectLibrary.humans[playerIndex].DrawPlayerDemo(view, projection);
        }

		/// <summary>
        /// Set ups the viewport for the main draw of the game.
        /// </summary>
        /// <returns>The set up view port</returns>
		private static Viewport SetupViewport()
		{			
			// Scales a layout designed for 800x600 to the real window. For 1600x1200 this gives X
			// 520, Y 192, Width 900, Height 678. Multiplying before dividing keeps the integer
			// result from truncating early.
			return new Viewport()
			{
				X = ElementalGame.GAME_WINDOW_WIDTH * 260/800,
				Y = ElementalGame.GAME_WINDOW_HEIGHT * 96/600,
				Width = ElementalGame.GAME_WINDOW_WIDTH * 450/800,
				Height = ElementalGame.GAME_WINDOW_HEIGHT * 339/600,
				MinDepth = ElementalGame.defaultViewport.MinDepth,
				MaxDepth = ElementalGame.defaultViewport.MaxDepth
			};
		}
		
		/// <summary>
        /// Display the end game screens if conditions are met.
        /// </summary>
        public void CheckForGameOver()
        {
            //Check for game over. If it is. Show screen and stop time.
            int totalLivingHumans = objectLibrary.humans.Count;
            // Both trackers hold one-based player or bot numbers as they appear in the titles; -1
            // means none was found.
            int keepTrackOfLivingHuman = -1;
            int keepTrackOfLivingBot = -1;
            int counter = 0;
            // Only a running game can end; in any other state the method just checks for GAME_OVER
            // at the bottom.
            if (ElementalGame.gameState == ElementalGame.GameState.GAME_MODE)
            {
                if (gameType == GameType.LAST_MAN_STANDING)
                {
                    for (int i = 0; i < objectLibrary.humans.Count; i++)
                    {
                        if (!objectLibrary.humans[i].IsAlive())
                        {
                            totalLivingHumans--;
                        }
                        else
                        {
                            // Ends up holding the highest-numbered living human, which is the
                            // winner's number when exactly one survives.
                            keepTrackOfLivingHuman = i + 1;
                        }

                    }
                    // The round can only end once fewer than two humans are alive; otherwise
                    // nothing changes this frame.
                    if (totalLivingHumans < 2)
                    {
                        int totalLivingBots = numberOfBots;
                        for (int i = 0; i < numberOfBots; i++)
                        {
                            if (!objectLibrary.bots[i].IsAlive())
                            {
                                totalLivingBots--;
                            }
                            else
                            {
                                keepTrackOfLivingBot = i + 1;
                            }

                        }

                        // One human left: a solo game with no bots keeps running, and living bots
                        // also keep it running. Only with every bot dead does that human win.
                        if (totalLivingHumans == 1)
                        {
                            if (ElementalGame.TOTAL_PLAYERS == 1 && numberOfBots == 0)
                            {
                                return;
                            }
                            else if (totalLivingBots == 0)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + keepTrackOfLivingHuman + " Wins!");
                                // Element 0 holds the headline; elements 2 onward hold one kill
                                // line per player, at index player + 2.
                                for (int i = 0; i < ElementalGame.TOTAL_PLAYERS; i++)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else if (totalLivingHumans == 0)
                        {
                            // The order of the checks matters. A single surviving bot wins first.
                            // If every bot is dead, the result is everybody dies, provided bots
                            // existed. Otherwise, with one player, the player killed themselves.
                            // Only more than one living bot gives a bots victory.
                            if (totalLivingBots == 1)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bot#" + keepTrackOfLivingBot + " Wins!");
                            }
                            else if (totalLivingBots == 0 && objectLibrary.bots.Count > 0)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Everybody dies!");
                            }
                            else if (ElementalGame.TOTAL_PLAYERS == 1)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Congratulations! You Killed Yourself!");
                            }
                            else if (totalLivingBots > 1)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bots Win!");
                            }

                            // Loops over all MAX_HUMANS slots so the kill lines of player slots
                            // not in use are hidden.
                            for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
                            {
                                if (i < ElementalGame.TOTAL_PLAYERS)
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                                }
                                else
                                {
                                    ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                                }
                            }

                        }

                        // Reached only when no branch above returned, so the round is over.
                        ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                    }
                }
                else if (gameType == GameType.POINT_DEATHMATCH)
                {
                    // The winner is the last human at or over the kill limit. Dead humans with a
                    // recorded killer are respawned in the same pass.
                    for (int i = 0; i < objectLibrary.humans.Count; i++)
                    {
                        if (objectLibrary.humans[i].kills >= maxNumberOfKills)
                        {
                            keepTrackOfLivingHuman = i + 1;
                        }
                        if (!_objectLibrary.humans[i].IsAlive() && _objectLibrary.humans[i].killedBy != -1)
                        {
                            _objectLibrary.humans[i].SpawnPlayer(); //Spawn the dead player
                        }


                    }
                    for (int i = 0; i < objectLibrary.bots.Count; i++)
                    {
                        if (objectLibrary.bots[i].kills >= maxNumberOfKills)
                        {
                            keepTrackOfLivingBot = i + 1;
                        }
                        // A bot with killedBy of -1 stays dead; only bots killed by someone come
                        // back.
                        if (!_objectLibrary.bots[i].IsAlive() && _objectLibrary.bots[i].killedBy != -1)
                        {
                            _objectLibrary.bots[i].SpawnPlayer(); //Spawn the dead bot
                        }
                    }
                    // Humans are checked before bots, so if a human and a bot both reach the limit
                    // in the same frame, the human is named winner.
                    if(keepTrackOfLivingHuman > 0)
                    {
                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + keepTrackOfLivingHuman + " Wins!");
                        for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
                        {
                            if (i < ElementalGame.TOTAL_PLAYERS)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                            }
                            else
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                        }
                        ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                    }
                    else if(keepTrackOfLivingBot > 0)
                    {
                    	ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Bot " + keepTrackOfLivingBot + " Wins!");
                        for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
                        {
                            if (i < ElementalGame.TOTAL_PLAYERS)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                            }
                            else
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                        }
                        ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;
                    }
                     

                      
                }
                else if (gameType == GameType.SURVIVAL)
                {
                    bool everyBotIsDead = true;
                    // A single living bot is enough to hold back the wave respawn below.
                    for (int i = 0; i < _objectLibrary.bots.Count; i++)
                    {
                        if (_objectLibrary.bots[i].IsAlive())
                        {
                            everyBotIsDead = false;
                        }
                    }
                    // Bots respawn only after the whole group is dead, which brings them back as a
                    // wave, also while a human lives. Bots whose killedBy is -1 stay down.
                    if (everyBotIsDead)
                    {
                        for (int i = 0; i < _objectLibrary.bots.Count; i++)
                        {
                            if (!_objectLibrary.bots[i].IsAlive() && _objectLibrary.bots[i].killedBy != -1)
                            {
                                _objectLibrary.bots[i].SpawnPlayer(); //Spawn the dead player
                            }
                        }
                    }
                    for (int i = 0; i < objectLibrary.humans.Count; i++)
                    {
                        // Survival ends only once every human is dead. One living human returns
                        // before the game-over part below.
                        if (objectLibrary.humans[i].IsAlive())
                            return;
                        // The >= lets later players win ties. With kills of 3 and 3, counter ends
                        // at 3 and Player 2 is named.
                        if (objectLibrary.humans[i].kills >= counter)
                        {
                            keepTrackOfLivingHuman = i + 1;
                            counter = objectLibrary.humans[i].kills;
                        }
                    }


                    // A counter still at 0 means no dead human scored a kill, so all kill lines
                    // are hidden.
                    if (counter == 0)
                    {
                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Zero kills? Are you kidding me?!");
                        for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
                        {
                            ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();

                        }
                    }
                    else
                    {
                        ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(0).SetTitle("Player " + keepTrackOfLivingHuman + " Wins!");
                        for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
                        {
                            if (i < ElementalGame.TOTAL_PLAYERS)
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).SetTitle("Player " + (i + 1) + " Kills = " + objectLibrary.humans[i].kills);
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Show();
                            }
                            
                            else
                            {
                                ElementalGame.menuSystem.gameOverScreen.GetMenu().GetMenuElement(i + 2).Hide();
                            }
                            
                        }
                    }
                    ElementalGame.gameState = ElementalGame.GameState.GAME_OVER;

                }
            }

            // Also true when the state was already GAME_OVER on entry, so sounds are stopped again
            // on every call in that state.
            if (ElementalGame.gameState == ElementalGame.GameState.GAME_OVER)
            {
                StopAllSoundsAndRumble();
            }
        }

        /// <summary>
        /// Stops all sounds and vibrations of game objects
        /// </summary>
		public void StopAllSoundsAndRumble()
		{
			// Humans stop both sound and rumble; bots only have their sounds stopped. Null entries
			// in either list are skipped.
			if(objectLibrary != null)
			{
			for(int i = 0; i < objectLibrary.humans.Count; i++)
			{
				if(objectLibrary.humans[i] != null)
					objectLibrary.humans[i].StopAllSoundsAndRumble();
				}
			
				for(int i = 0; i < objectLibrary.bots.Count; i++)
				{				
				if(objectLibrary.bots[i] != null)
					objectLibrary.bots[i].StopAllSounds();
				}
			}
		}
		
        /// <summary>
        /// Collision object
        /// </summary>
        public Collision collision
        {
            get { return _collision; }
            set { _collision = value; }
        }
        /// <summary>
        /// Renderer object
        /// </summary>
        public Renderer renderer
        {
            get { return _renderer; }
            set { _renderer = value; }
        }
        /// <summary>
        /// Object library
        /// </summary>
        public ObjectLibrary objectLibrary
        {
            // The setter is the only place _objectLibrary is assigned.
            get { return _objectLibrary; }
            set { _objectLibrary = value; }
        }

        /// <summary>
        /// The numbering starts at 0 and follows declaration order, giving POINT_DEATHMATCH 1 and
        /// SURVIVAL 2.
        /// </summary>
        public enum GameType
        {
            LAST_MAN_STANDING = 0,
            POINT_DEATHMATCH,
            SURVIVAL
        }

        private enum StoryState
        {
            Level1,
            Level2,
            Level3,
            CutScene1,
            CutScene2,
            CutScene3
        }
    }
}
