/*
 * Runs the game as a state machine over GameState, with shared static fields holding the window
 * size, split-screen viewports, player count, render and audio settings and the current state.
 * Initialize picks a back-buffer size from the display mode, loads the menu textures and then
 * reads settings from an XML file. Each Update polls the first controller, advances GameFlow only
 * in GAME_MODE, polls gamepads in the setup and pause states, and hands menu changes to
 * MenuSystem. Draw renders the screen for the current state. Level loading spans two frames: Draw
 * shows the load screen and sets drewLoadScreen, and the next Update runs the load. When the state
 * becomes EXIT, CheckExit writes the settings back and exits.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;
using System.Xml;
#endregion
namespace ElementalGame {
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ElementalGame : Microsoft.Xna.Framework.Game {

        /// <summary>
        /// Read each frame by Update and Draw to choose what runs and what is drawn; NOT_SUPPORTED
        /// is chosen at start when an adapter lacks pixel shader 3.0, and EXIT makes CheckExit save
        /// and quit.
        /// </summary>
        public enum GameState { NOT_SUPPORTED, TITLE_SCREEN, GAME_SETUP, LEVEL_SETUP, LOAD_LEVEL, PLAYER_SETUP, GAME_MODE, GAME_PAUSE, GAME_OVER, EXIT }

        /// <summary>
        /// Set in the constructor when any adapter reports a pixel shader profile below PS_3_0; one
        /// such adapter is enough to start in NOT_SUPPORTED, where only the sorry screen is drawn.
        /// </summary>
        public static bool SHADER3_NOT_SUPPORTED = false;
        /// <summary>
        /// Kept in step with window activation by OnActivated and OnDeactivated.
        /// </summary>
        public static bool WINDOW_IN_FOCUS = true;
        /// <summary>
        /// Starting values only; Initialize replaces both with a size chosen from the display mode.
        /// </summary>
        public static int GAME_WINDOW_WIDTH = 800;
        public static int GAME_WINDOW_HEIGHT = 600;
        /// <summary>
        /// Full-window viewport built in Initialize from the client bounds; Draw restores it before
        /// menu screens because game and preview drawing leave their own viewport set on the
        /// device.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Viewport defaultViewport = new Viewport();
        /// <summary>
        /// One entry per player, rebuilt by ResetViewports and passed to gameFlow.Draw.
        /// </summary>
        public static List<Microsoft.Xna.Framework.Graphics.Viewport> viewportList = new List<Viewport>();

        public static int MAX_HUMANS = 4;
        /// <summary>
        /// Count of humans holding a controller; CheckForControllers raises it and a full graphics
        /// load resets it to 0.
        /// </summary>
        public static int TOTAL_PLAYERS = 0;
        /// <summary>
        /// Set by Draw once the load screen is on screen, cleared by the next Update, which then
        /// runs the level load.
        /// </summary>
        public static bool drewLoadScreen = false;

        public static GraphicsDeviceManager graphics;
        public static ContentManager content;
        /// <summary>
        /// Replaced in Initialize by a controller that reads both PC input and the PlayerIndex.One
        /// gamepad.
        /// </summary>
        GameController Player1Controller = new GameController();

        SpriteBatch spriteBatch;
        public static MenuSystem menuSystem;

        /// <summary>
        /// Measures the time between CalculateFPS calls; fps holds the last 20 per-frame rates and
        /// averageFPS their integer mean.
        /// </summary>
        Stopwatch framesPerSecond;
        float timePerFrame;
        Queue<int> fps;
        int averageFPS;
        public static bool enableFPSDisplay;
        FPS fpsScreen;
        /// <summary>
        /// Effect using the AntiBurn technique, applied to the title screen after 100 seconds and
        /// to the pause screen.
        /// </summary>
        Effect aburn;
        bool isFullScreen;
        int clientWidth;
        int clientHeight;
        float clientMinDepth;
        float clientMaxDepth;
        public static GameState gameState;
        GameFlow gameFlow;



        public static int playerThatPaused = -1;

        /// <summary>
        /// Started in Initialize; Draw switches the title screen to the AntiBurn effect once it
        /// passes 100000 ms.
        /// </summary>
        public static Stopwatch jiggler;

        
        
        /// <summary>
        /// Multiplies every viewport size in ResetViewports; at 1 the viewports exactly cover the
        /// client area.
        /// </summary>
        public static int samplingRateForFSAA = 1;
        /// <summary>
        /// Passed to gameFlow.DrawPlayerScreen while in PLAYER_SETUP.
        /// </summary>
        public static int currentPlayerIndex = 0;
        /// <summary>
        /// When set, the next Update loads dark matter and then matter once and clears the flag.
        /// </summary>
        public static bool loadDarkMatter = false;

        /// <summary>
        /// Defaults for the render and audio settings; LoadXMLSetting overwrites them from the file
        /// and SaveXMLSettings writes them back on exit.
        /// </summary>
        public static bool enableShadowMap1 = true;
        public static bool enableShadowMap2 = true;
        public static bool enableTerrainBumpMapping = true;
        public static bool enableTerrainMultiTexturing = true;
        /// <summary>
        /// Only 4, 3 or 2 can come from the settings file.
        /// </summary>
        public static int numberOfTerrainTextures = 4;
        public static bool singleLightSource = false;
        public static bool music = true;
        public static bool soundFX = true;

        #region GameFlow Stuff
        /// <summary>
        /// Creates the device and content managers, then checks the hardware caps of every graphics
        /// adapter for pixel shader 3.0 support.
        /// </summary>
        public ElementalGame() {
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            for (int i = 0; i < GraphicsAdapter.Adapters.Count; i++) {
                GraphicsDeviceCapabilities caps = GraphicsAdapter.Adapters[i].GetCapabilities(DeviceType.Hardware);
                if (caps.MaxPixelShaderProfile < ShaderProfile.PS_3_0) SHADER3_NOT_SUPPORTED = true;
            }
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        /// 
        protected override void Initialize() {
            int gameWidth;
            int gameHeight;
            DisplayMode displayMode = graphics.GraphicsDevice.DisplayMode;
            gameWidth = displayMode.Width;
            gameHeight = graphics.GraphicsDevice.DisplayMode.Height;
            jiggler = Stopwatch.StartNew();

            // Maps the display to a fixed window size: 1920x1080 gives 1280x720, 1280x1024 gives
            // 1280x1024, any width from 1024 to 1279 gives 1024x768, 800x600 gives 800x600 and
            // 640x480 gives 640x480.
            if (gameWidth >= 1280) {
                GAME_WINDOW_WIDTH = 1280;
                if (gameHeight >= 1024) GAME_WINDOW_HEIGHT = 1024;
                else GAME_WINDOW_HEIGHT = 720;
            }
            else if (gameWidth >= 1024) {
                GAME_WINDOW_WIDTH = 1024;
                GAME_WINDOW_HEIGHT = 768;
            }
            else {
                if (gameWidth > 700) GAME_WINDOW_WIDTH = 800;
                else GAME_WINDOW_WIDTH = 640;
                if (gameHeight >= 600) GAME_WINDOW_HEIGHT = 600;
                else GAME_WINDOW_HEIGHT = 480;
            }


            // The preferred sizes only take effect at ApplyChanges, and the client bounds read
            // below depend on them.
            graphics.PreferredBackBufferWidth = GAME_WINDOW_WIDTH;
            graphics.PreferredBackBufferHeight = GAME_WINDOW_HEIGHT;
            //DON'T COMMENT OUT THIS LINE UNLESS YOU WISH TO CRASH
            graphics.ApplyChanges();

            // Captured after ApplyChanges so they match the applied size; they feed the default
            // viewport, every GameController and the split-screen viewports.
            clientWidth = Window.ClientBounds.Width;
            clientHeight = Window.ClientBounds.Height;
            clientMinDepth = graphics.GraphicsDevice.Viewport.MinDepth;
            clientMaxDepth = graphics.GraphicsDevice.Viewport.MaxDepth;

            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            // Only the AntiBurn technique is used; Draw sets its btime parameter each time it is
            // applied.
            aburn = content.Load<Effect>("Shaders/ElementalGPU");
            aburn.CurrentTechnique = aburn.Techniques["AntiBurn"];
            
            TextWriter.initFont(graphics.GraphicsDevice, content);
            defaultViewport.X = defaultViewport.Y = 0;
            defaultViewport.Width = clientWidth;
            defaultViewport.Height = clientHeight;
            defaultViewport.MinDepth = clientMinDepth;
            defaultViewport.MaxDepth = clientMaxDepth;
            // The state is chosen from the shader check made in the constructor.
            if (!SHADER3_NOT_SUPPORTED) gameState = GameState.TITLE_SCREEN;
            else gameState = GameState.NOT_SUPPORTED;
            menuSystem = new MenuSystem();
            menuSystem.sorryScreen.SetBackground(content.Load<Texture2D>("_textures/Sorry"));
            // An aspect ratio above 1.5 selects the wide title image: 1280x720 gives 1.78 (wide),
            // while 1280x1024 gives 1.25 and 800x600 gives 1.33 (normal).
            if (((float)GAME_WINDOW_WIDTH / GAME_WINDOW_HEIGHT > 1.5)) menuSystem.titleScreen.SetBackground(content.Load<Texture2D>("_textures/TitleScreen_wide"));
            else menuSystem.titleScreen.SetBackground(content.Load<Texture2D>("_textures/TitleScreen"));
            menuSystem.deathMatchTexture = content.Load<Texture2D>("_textures/DMatch");
            menuSystem.survivalTexture = content.Load<Texture2D>("_textures/Survival");
            menuSystem.lastmanTexture = content.Load<Texture2D>("_textures/LMStanding");
            GameMenu.sliderBackground = content.Load<Texture2D>("_textures/sliderBackground");
            menuSystem.levelSetup.SetBackground(content.Load<Texture2D>("_textures/MenuScreen"));
            GameMenuImageScroller levelSelection = menuSystem.levelSetup.GetLevelSelection();
            // Each level entry takes its name, then the Neg texture, then the plain texture.
            levelSelection.AddNew("Earth", content.Load<Texture2D>("_textures/GSEarthNeg"), content.Load<Texture2D>("_textures/GSEarth"));
            levelSelection.AddNew("Fire", content.Load<Texture2D>("_textures/GSFireNeg"), content.Load<Texture2D>("_textures/GSFire"));
            levelSelection.AddNew("Water", content.Load<Texture2D>("_textures/GSWaterNeg"), content.Load<Texture2D>("_textures/GSWater"));
            levelSelection.AddNew("Air", content.Load<Texture2D>("_textures/GSAirNeg"), content.Load<Texture2D>("_textures/GSAir"));
            menuSystem.playerSetup.SetBackground(content.Load<Texture2D>("_textures/PlayerSelection"));
            GameMenuRandomImageDisplay diagnosisDisplays = menuSystem.playerSetup.GetDiagnosisDisplay();
            // Loads chart1 through chart8; RandomIndex then picks the image shown first.
            for (int i = 1; i <= 8; i++) {
                diagnosisDisplays.AddImage(content.Load<Texture2D>("_textures/chart" + i));
            }
            diagnosisDisplays.RandomIndex();
            menuSystem.pauseScreen.SetBackground(content.Load<Texture2D>("_textures/black"), .30f);
            menuSystem.loadScreen.SetBackground(content.Load<Texture2D>("_textures/Loading"));
            menuSystem.loadScreen.SetGlyph(content.Load<Texture2D>("GamePicture"));

            gameFlow = new GameFlow();
            // Height is passed before width, matching every other GameController construction
            // here.
            Player1Controller = new GameController(
                GameController.ControllerType.PC_AND_XBOX, PlayerIndex.One, clientHeight, clientWidth);
            Audio.Initialize();
            fpsScreen = new FPS();
            
            // CalculateFPS keeps up to 20 entries, so the queue grows past this starting capacity.
            fps = new Queue<int>(10);
            // On by default and flipped by Player1Controller's FPS toggle button in Update.
            enableFPSDisplay = true;
            framesPerSecond = new Stopwatch();
            framesPerSecond.Start();
            // Runs after menuSystem is built because the read ends by calling into its pause
            // screen.
            LoadXMLSetting();

            base.Initialize();
        }

        /// <summary>
        /// Walks the children of the GameSettings root and reads each known element's value
        /// attribute; elements with other names are ignored. For the flags only the exact text Yes
        /// gives true, so yes or any other text gives false.
        /// </summary>
        private void LoadXMLSetting() {
            #region XML
            // Any failure while reading or parsing the settings file stops the reading here, so
            // defaults are kept for every setting not already read, and pauseScreen.SetDefaults
            // below still shows the values in use.
            try {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load fetches no external resources such as DTDs referenced by
                // the file.
                doc.XmlResolver = null;
                // The path is relative to the working directory.
                doc.Load("_xml/GameSettings.xml");
                XmlNodeList list = doc.ChildNodes;
                foreach (XmlNode node in list) {
                    if (node.Name == "GameSettings") {
                        XmlNodeList components = node.ChildNodes;
                        foreach (XmlNode component in components) {
                            if (component.Name == "EnableShadowMap1") {
                                // A missing value attribute gives null here, and the exception
                                // that follows ends the read through the catch below.
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") enableShadowMap1 = true;
                                else enableShadowMap1 = false;
                            }
                            else if (component.Name == "EnableShadowMap2") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") enableShadowMap2 = true;
                                else enableShadowMap2 = false;
                            }
                            else if (component.Name == "EnableTerrainBumpMapping") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") enableTerrainBumpMapping = true;
                                else enableTerrainBumpMapping = false;
                            }
                            else if (component.Name == "EnableTerrainMultiTexturing") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") enableTerrainMultiTexturing = true;
                                else enableTerrainMultiTexturing = false;
                            }
                            else if (component.Name == "NumberOfTerrainTextures") {
                                // Text that is not an integer makes int.Parse throw and ends the
                                // read; any integer other than 4 or 3, for example 5 or 0, becomes
                                // 2.
                                int temp = int.Parse(component.Attributes["value"].Value);
                                if (temp == 4) numberOfTerrainTextures = 4;
                                else if (temp == 3) numberOfTerrainTextures = 3;
                                else numberOfTerrainTextures = 2;
                            }
                            else if (component.Name == "SingleLightSource") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") singleLightSource = true;
                                else singleLightSource = false;
                            }
                            else if (component.Name == "MusicEnabled") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") music = true;
                                else music = false;
                            }
                            else if (component.Name == "SoundEffects") {
                                string temp = component.Attributes["value"].Value;
                                if (temp == "Yes") soundFX = true;
                                else soundFX = false;
                            }
                        }
                    }                    

                }
            }
            catch {
            } 
            #endregion

            menuSystem.pauseScreen.SetDefaults();

        }
        protected override void LoadGraphicsContent(bool loadAllContent) {
            // Runs again whenever the device is reset; only a full load, at start, clears the
            // player count and starts the title song.
            if (loadAllContent) {
                TOTAL_PLAYERS = 0;
                Audio.PlayTitleSong();
            }
        }
        public void LoadGame(bool loadAllContent) {
        }
        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            // The load runs one Update after Draw showed the load screen, so that screen stays
            // visible while the load blocks.
            if (drewLoadScreen) {
                drewLoadScreen = false;
                menuSystem.DoLevelSetupLoad(gameFlow);
            }

            // Controllers are polled first so the FPS toggle and CheckMenuChange see this frame's
            // input.
            Player1Controller.UpdateControllers();
            if (Player1Controller.GetFPSToggleButton()) {
                enableFPSDisplay = !enableFPSDisplay;
            }
            // Dark matter is loaded before matter, and the flag is cleared first so the load runs
            // once.
            if (loadDarkMatter) {
                loadDarkMatter = false;
                gameFlow.objectLibrary.LoadDarkMatter();
                gameFlow.objectLibrary.LoadMatter();
            }

            // Audio is updated every frame whatever the state.
            Audio.Update();

            //Update Game
            if (gameState == GameState.GAME_MODE) {
                // Only GAME_MODE advances the game, by the frame's elapsed seconds; setup and
                // pause states poll for newly connected gamepads instead.
                gameFlow.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (gameState != GameState.NOT_SUPPORTED && gameState != GameState.TITLE_SCREEN && gameState != GameState.EXIT) {
                // Check for new player added without Input Change.
                CheckForControllers();
            }

            // Menu changes come after the game update, and CheckExit runs right after them, so an
            // EXIT state set during this Update is handled in the same frame.
            menuSystem.CheckMenuChange(graphics, content, gameTime, Player1Controller, gameFlow);
            CheckExit();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {

            // One sprite batch stays open for the whole frame; every screen and the FPS counter
            // draw into it before the final End.
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // GAME_PAUSE also draws the game, so the pause screen lies over the stopped scene.
            if (gameState == GameState.GAME_MODE || gameState == GameState.GAME_PAUSE) gameFlow.Draw(graphics.GraphicsDevice, spriteBatch, viewportList);
            if (gameState != GameState.GAME_MODE) {
                // Every state other than GAME_MODE draws its menu with the full-window viewport.
                graphics.GraphicsDevice.Viewport = defaultViewport;

                if (gameState == GameState.NOT_SUPPORTED) {
                    menuSystem.sorryScreen.Draw(spriteBatch);
                }
                else if (gameState == GameState.TITLE_SCREEN) {
                    // After 100 seconds the title is drawn through the effect: the batch is ended
                    // and restarted in Deferred mode without saving state so the sprites flush
                    // inside the effect pass at End; render states are then reset and a plain
                    // batch reopened for the rest of the frame.
                    if (jiggler.ElapsedMilliseconds > 100000) {
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        // TimeSpan.Seconds is only the 0 to 59 seconds part of the real time, so
                        // btime restarts every minute.
                        aburn.Parameters["btime"].SetValue(gameTime.TotalRealTime.Seconds);
                        aburn.Begin();
                        aburn.CurrentTechnique.Passes[0].Begin();

                        menuSystem.titleScreen.Draw(spriteBatch);

                        aburn.CurrentTechnique.Passes[0].End();
                        aburn.End();
                        spriteBatch.End();
                        DisableSpriteBatches(graphics.GraphicsDevice);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    }
                    else {
                        menuSystem.titleScreen.Draw(spriteBatch);
                    }

                }

                else if (gameState == GameState.GAME_SETUP) {
                    menuSystem.gameSetup.Draw(spriteBatch);
                }
                else if (gameState == GameState.LEVEL_SETUP) {
                    // The level preview is drawn by gameFlow under its own viewport, then the menu
                    // is drawn on top.
                    gameFlow.DrawLevelScreen(graphics.GraphicsDevice, (float)gameTime.ElapsedGameTime.TotalSeconds);
                    // since this is a static variable, reset it to prevent it being drawn in other screens
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    menuSystem.levelSetup.Draw(spriteBatch);
                }
                else if (gameState == GameState.LOAD_LEVEL) {
                    menuSystem.loadScreen.Draw(spriteBatch);
                    // Makes the next Update run the level load.
                    drewLoadScreen = true;
                }

                else if (gameState == GameState.PLAYER_SETUP) {
                    // The preview is for the player at currentPlayerIndex.
                    gameFlow.DrawPlayerScreen(graphics.GraphicsDevice, (float)gameTime.ElapsedGameTime.TotalSeconds, currentPlayerIndex);
                    // since this is a static variable, reset it to prevent it being drawn in other screens
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    menuSystem.playerSetup.Draw(spriteBatch);
                }

                else if (gameState == GameState.GAME_OVER) {
                    menuSystem.gameOverScreen.Draw(spriteBatch);
                }
                else if (gameState == GameState.GAME_PAUSE) {
                    // The pause screen always goes through the effect, using the same batch
                    // restart as the late title screen.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    aburn.Parameters["btime"].SetValue(gameTime.TotalRealTime.Seconds);
                    aburn.Begin();
                    aburn.CurrentTechnique.Passes[0].Begin();

                    menuSystem.pauseScreen.Draw(spriteBatch, graphics.GraphicsDevice);

                    aburn.CurrentTechnique.Passes[0].End();
                    aburn.End();
                    spriteBatch.End();
                    DisableSpriteBatches(graphics.GraphicsDevice);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                }
            }




            base.Draw(gameTime);
            // The FPS counter is drawn into the still-open batch, so it appears over every screen.
            CalculateFPS();

            spriteBatch.End();
            // Render states are reset after the batch so the next frame's 3D drawing starts from
            // known settings.
            DisableSpriteBatches(graphics.GraphicsDevice);

        }
        /// <summary>
        /// Puts back the state that 3D drawing needs after SpriteBatch: no culling, depth buffer
        /// on, blending and alpha test off, and wrap addressing on sampler 0.
        /// </summary>
        private void DisableSpriteBatches(GraphicsDevice graphicsDevice) {
            graphicsDevice.RenderState.CullMode = CullMode.None;
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;
            graphicsDevice.SamplerStates[0].AddressU =
                graphicsDevice.SamplerStates[0].AddressV = graphicsDevice.SamplerStates[0].AddressW = TextureAddressMode.Wrap;
        }



        /// <summary>
        /// Turns the milliseconds since the last call into a rate, for example 16 ms gives 0.016 s
        /// and 62.5, stored as 62. The shown value is the integer mean of the last 20 rates, such
        /// as 62 and 60 giving 61. The stopwatch is only restarted while the display is on, so the
        /// first sample after turning it back on covers the whole time it was off.
        /// </summary>
        private void CalculateFPS() {
            if (enableFPSDisplay) {
                timePerFrame = framesPerSecond.ElapsedMilliseconds;
                framesPerSecond.Reset();
                framesPerSecond.Start();

                timePerFrame /= (1000);
                timePerFrame = 1 / timePerFrame;

                fps.Enqueue((int)timePerFrame);
                if (fps.Count > 20) fps.Dequeue();

                // Calculate Average
                averageFPS = 0;
                foreach (int i in fps) {
                    averageFPS += i;
                }
                averageFPS /= fps.Count;
                fpsScreen.GetMenu().SetTitle(averageFPS.ToString());
                // Restores the full-window viewport so the counter is not placed in a player's
                // split-screen area.
                graphics.GraphicsDevice.Viewport = defaultViewport;
                fpsScreen.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Content is released only on a full unload; a device-only unload keeps it loaded.
        /// </summary>
        protected override void UnloadGraphicsContent(bool unloadAllContent) {
            if (unloadAllContent) {
                content.Unload();
            }
        }

        #endregion

        #region workInProgress
        // All work in progress stuff goes here.//
        private void CheckForControllers() {
            // Walks PlayerIndex One to Four with i as the matching humans index, so humans must
            // hold at least four entries. A connected gamepad whose human has no controller gets
            // an XBOX_ONLY controller, full health and manna, a player count increase and rebuilt
            // viewports. Afterwards human 0 always ends with a controller. For example, pads Two
            // and Three connected with nobody assigned give humans 1 and 2 gamepads, then human 0
            // gets PC_ONLY, for three players.
            int i = -1;
            List<int> loseController = new List<int>();
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++) {
                i++;
                if (GamePad.GetState(playerIndex).IsConnected) {
                    // Humans already holding a controller are skipped, so each poll adds only
                    // newly connected pads.
                    if (gameFlow.objectLibrary.humans[i].playerController.playerControllerType != GameController.ControllerType.NONE) {
                        // Update Player 1 to be PC & 360
                        if (i == 0 && gameFlow.objectLibrary.humans[i].playerController.playerControllerType == GameController.ControllerType.PC_ONLY) {
                            gameFlow.objectLibrary.humans[i].playerController = new GameController(
                                GameController.ControllerType.PC_AND_XBOX, playerIndex, clientHeight, clientWidth);
                        }
                        continue;
                    }
                    TOTAL_PLAYERS++;
                    ResetViewports(TOTAL_PLAYERS);
                    gameFlow.objectLibrary.humans[i].playerController = new GameController(
                        GameController.ControllerType.XBOX_ONLY, playerIndex, clientHeight, clientWidth);
                    gameFlow.objectLibrary.humans[i].health = 100;
                    gameFlow.objectLibrary.humans[i].manna = 100;
                }
                else {
                    loseController.Add(i);
                    continue;
                }
            }
            // With no players at all, human 0 gets a keyboard-and-mouse-only controller.
            if (TOTAL_PLAYERS == 0) {
                TOTAL_PLAYERS++;
                ResetViewports(TOTAL_PLAYERS);
                gameFlow.objectLibrary.humans[0].playerController = new GameController(
                        GameController.ControllerType.PC_ONLY, PlayerIndex.One, clientHeight, clientWidth);
                gameFlow.objectLibrary.humans[0].health = 100;
                gameFlow.objectLibrary.humans[0].manna = 100;
            }
            else if (TOTAL_PLAYERS >= 1) {
                // Update Player 1 to be PC & 360
                if (gameFlow.objectLibrary.humans[0].playerController.playerControllerType == GameController.ControllerType.XBOX_ONLY) {
                    gameFlow.objectLibrary.humans[0].playerController = new GameController(
                        GameController.ControllerType.PC_AND_XBOX, PlayerIndex.One, clientHeight, clientWidth);
                }
                else if (gameFlow.objectLibrary.humans[0].playerController.playerControllerType == GameController.ControllerType.NONE) {
                    TOTAL_PLAYERS++;
                    ResetViewports(TOTAL_PLAYERS);
                    gameFlow.objectLibrary.humans[0].playerController = new GameController(
                        GameController.ControllerType.PC_ONLY, PlayerIndex.One, clientHeight, clientWidth);
                    gameFlow.objectLibrary.humans[0].health = 100;
                    gameFlow.objectLibrary.humans[0].manna = 100;
                }
            }
        }

        /// <summary>
        /// Lays out one viewport per player: one fills the client area, two are stacked at full
        /// width and half height, and three or four form a 2x2 grid in the order top-left,
        /// top-right, bottom-left, bottom-right. For example, at 800x600 with three players each is
        /// 400x300, and index 2 sits at X 0, Y 300. Sizes use integer division, so a width of 801
        /// gives 400.
        /// </summary>
        public void ResetViewports(int numPlayers) {
            viewportList.Clear();
            // Viewport is a struct, so each Add stores its own copy and the one variable can be
            // reused for every player.
            Viewport viewport = new Viewport();
            int width;
            int height;
            if (numPlayers > 2) width = (samplingRateForFSAA * (clientWidth) / 2);
            else width = (samplingRateForFSAA * (clientWidth));
            if (numPlayers > 1) height = (samplingRateForFSAA * (clientHeight) / 2);
            else height = (samplingRateForFSAA * (clientHeight));

            for (int index = 0; index < numPlayers; index++) {
                if (numPlayers > 2) {
                    viewport.X = (index % 2) * width;
                    viewport.Y = (index / 2) * height;
                }
                else {
                    viewport.X = 0;
                    viewport.Y = (index % 2) * height;
                }
                viewport.Width = width;
                viewport.Height = height;
                viewport.MinDepth = clientMinDepth;
                viewport.MaxDepth = clientMaxDepth;

                // HUDs are created only while in GAME_SETUP, using each player's new viewport.
                if (gameState == GameState.GAME_SETUP) gameFlow.objectLibrary.humans[index].CreateHUD(viewport, content);
                viewportList.Add(viewport);
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Implement window focus control.
        /// When the game window is active, the game state will respond to input.
        /// When Inactive, there should be no response.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args) {
            base.OnDeactivated(sender, args);
            // The base handler runs first; this only records the loss of focus.
            WINDOW_IN_FOCUS = false;
        }
        /// <summary>
        /// Implement window focus control.
        /// </summary>

        protected override void OnActivated(object sender, EventArgs args) {
            base.OnActivated(sender, args);
            WINDOW_IN_FOCUS = true;
        }
        /// <summary>
        /// Writes the same element names and Yes or No values that LoadXMLSetting reads, so the
        /// saved file reads back to the same settings. A null encoding makes the writer use UTF-8,
        /// and an existing file is overwritten.
        /// </summary>
        private void SaveXMLSettings() {
            XmlTextWriter writer = new XmlTextWriter("_xml/GameSettings.xml", null);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("GameSettings");
            writer.WriteStartElement("EnableShadowMap1");
            if (enableShadowMap1) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("EnableShadowMap2");
            if (enableShadowMap2) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("EnableTerrainBumpMapping");
            if (enableTerrainBumpMapping) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("EnableTerrainMultiTexturing");
            if (enableTerrainMultiTexturing) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("NumberOfTerrainTextures");
            // Values other than 4 or 3 are saved as 2, the same mapping as on load.
            if (numberOfTerrainTextures == 4) writer.WriteAttributeString("value", "4");
            else if (numberOfTerrainTextures == 3) writer.WriteAttributeString("value", "3");
            else writer.WriteAttributeString("value", "2");
            writer.WriteEndElement();
            writer.WriteStartElement("SingleLightSource");
            if (singleLightSource) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("MusicEnabled");
            if (music) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteStartElement("SoundEffects");
            if (soundFX) writer.WriteAttributeString("value", "Yes");
            else writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            // Closes the GameSettings root element.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Flushed and closed here so the file is complete before CheckExit calls Exit.
            writer.Flush();
            writer.Close();
        }
        /// <summary>
        /// On EXIT the settings are saved, then sounds and rumble are stopped, and only then is
        /// Exit called, so no vibration or sound is left running.
        /// </summary>
        private void CheckExit() {
            if (gameState == GameState.EXIT) {
                SaveXMLSettings();
                gameFlow.StopAllSoundsAndRumble();
                Exit();
            }
        }
        #endregion
    }
}
