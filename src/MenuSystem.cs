/*
 * Runs the game's menu flow as a state machine keyed on ElementalGame.gameState. CheckMenuChange
 * reads Player 1's controller, takes a snapshot of the four directions, and hands control to one
 * Check…Screen handler for the current state. Each handler plays a sound, moves menu focus,
 * changes a menu value or moves gameState to another screen. When a screen is confirmed, its
 * …Commit method copies the chosen menu values into GameFlow statics, the ObjectLibrary humans or
 * ElementalGame flags. The level and model lists come from two XML files: levelInfo is filled when
 * Start is pressed in game setup, before level setup indexes it, and playerInfo is filled in
 * DoLevelSetupLoad, before player setup reads it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml;

namespace ElementalGame
{
    public class MenuSystem
    {
        public TitleScreen titleScreen;
        public GameSetup gameSetup;
        public LevelSetup levelSetup;
        public PlayerSetup playerSetup;
        public ControlsSetup controlsSetup;
        public GameOverScreen gameOverScreen;
        public PauseScreen pauseScreen;
        public LoadingScreen loadScreen;
        public SorryScreen sorryScreen;
        public Texture2D deathMatchTexture;
        public Texture2D survivalTexture;
        public Texture2D lastmanTexture;
        /// <summary>
        /// Caps how many level entries LoadLevelXML keeps; entries after the fourth are skipped.
        /// </summary>
        public const int MAX_LEVELS = 4;
        /// <summary>
        /// Index of the human who is choosing a model in player setup; it counts up with each
        /// confirmation and goes back to 0 after the last player confirms.
        /// </summary>
        public int playerNumber = 0;
        private List<LevelInfo> levelInfo;
        /// <summary>
        /// Index into levelInfo of the selected map; Up and Down in level setup wrap it at both
        /// ends, and it is kept when the level list is reloaded.
        /// </summary>
        private int currentLevelIter = 0;
        private List<PlayerInfo> playerInfo;
        /// <summary>
        /// Set from the model scroller's active index after each Left or Right in player setup; it
        /// stays -1 until the first move.
        /// </summary>
        private int currentPlayerIter = -1;
        /// <summary>
        /// Set when Start leads into LOAD_LEVEL or into GAME_MODE. Until Player 1's Start button
        /// reads as released and not pressed, Start is ignored in player setup and game mode, so
        /// one held press cannot confirm twice.
        /// </summary>
        private bool firstStartPressed = false;
        /// <summary>
        /// Direction snapshot for one call; the player-setup and pause handlers overwrite it with
        /// the acting player's own controller.
        /// </summary>
        private struct DirectionInput
        {
            public bool menuUp;
            public bool menuDown;
            public bool menuLeft;
            public bool menuRight;
        }

        /// <summary>
        /// One entry from Levels.xml; filepath is the level's own XML file, which is passed to
        /// terrain loading and stored by LevelSetupCommit.
        /// </summary>
        private struct LevelInfo
        {
            public string name;
            public string description;
            public string filepath;
        }

        /// <summary>
        /// One character-model entry; texPath and bumpPath are passed to LoadPlayer for the preview
        /// model.
        /// </summary>
        private struct PlayerInfo
        {
            public string name;
            public string texPath;
            public string bumpPath;
        }

        /// <summary>
        /// CheckMenuChange forces this true on every call while loadTerrainThread is null.
        /// </summary>
        public static volatile bool TERRAIN_DEMO_DONE = true;
        private Thread loadTerrainThread;

        /// <summary>
        /// The shader is loaded once here; PauseMenuCommit binds whiteTexture to its shadow texture
        /// parameters when a shadow map is turned off.
        /// </summary>
        private Effect effect;
        private Texture2D whiteTexture;
        
        /// <summary>
        /// Builds every screen and loads the shader and white texture through
        /// ElementalGame.content, so that content manager must exist before a MenuSystem is
        /// created.
        /// </summary>
        public MenuSystem() 
        {
            titleScreen = new TitleScreen();
            gameSetup = new GameSetup();
            levelSetup = new LevelSetup();
            playerSetup = new PlayerSetup();
            controlsSetup = new ControlsSetup();
            gameOverScreen = new GameOverScreen();
            pauseScreen = new PauseScreen();
            loadScreen = new LoadingScreen();
            sorryScreen = new SorryScreen();
            effect = ElementalGame.content.Load<Effect>("Shaders/ElementalGPU");
            whiteTexture = ElementalGame.content.Load<Texture2D>("_textures/whitesquare");
        }

        /// <summary>
        /// Rebuilds levelInfo from the level children of the top-level levels element, in file
        /// order. Any exception, such as a missing file or attribute, is swallowed, and the list
        /// keeps the entries read before the failure.
        /// </summary>
        public void LoadLevelXML()
        {
            string xmlFile = "_xml/Levels.xml";

            // A new list is made on each call, so going back to game setup and pressing Start
            // again does not add the levels twice.
            levelInfo = new List<LevelInfo>();

            try
            {
                //Load the XML info from directory
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load( xmlFile );
            
                XmlNodeList nodeList;
                XmlNodeList levelList;
           
                nodeList = xmlDoc.ChildNodes;

                //Get levels
                foreach (XmlNode level in nodeList)
                {
                    if (level.Name == "levels")
                    {
                        levelList = level.ChildNodes;
                        
                        foreach (XmlNode levelNode in levelList)
                        {
                            // This check comes before the name test, so the loop stops as soon as
                            // four levels are stored, whatever node comes next.
                            if (levelInfo.Count >= MAX_LEVELS)
                            {
                                break;
                            }

                            if (levelNode.Name == "level")
                            {
                                LevelInfo info = new LevelInfo();
                                // The name, xmlFile and description attributes are read without
                                // checks; if one is missing, the read throws and the catch below
                                // ends loading.
                                info.name = levelNode.Attributes["name"].Value;
                                info.filepath = levelNode.Attributes["xmlFile"].Value;
                                info.description = levelNode.Attributes["description"].Value;
                                levelInfo.Add(info);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds playerInfo and the player-setup image scroller from the Model children of
        /// CharacterModels. Each model adds one PlayerInfo and one scroller item, so scroller index
        /// i lines up with playerInfo[i]; CheckPlayerSetupScreen relies on this. Errors are
        /// swallowed the same way as in LoadLevelXML.
        /// </summary>
        public void LoadPlayerXML(ContentManager content)
        {
            string xmlFile = "_xml/PlayerModels.xml";

            List<string> charModels = new List<string>();
            playerInfo = new List<PlayerInfo>();

            int counter;
            counter = 0;

            GameMenuImageScroller scroller = (GameMenuImageScroller) playerSetup.GetMenu().GetMenuElement(0);
            // The scroller is cleared first, so repeated calls do not add duplicate items.
            scroller.Clear();

            try
            {
                //Load the XML info from directory
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load( xmlFile );


           
                XmlNodeList nodeList;
                XmlNodeList modelList;
           
                nodeList = xmlDoc.ChildNodes;

               
                //Get  Info
                foreach (XmlNode models in nodeList)
                {
                    if (models.Name == "CharacterModels")
                    {
                        modelList = models.ChildNodes;
                        
                        foreach (XmlNode modelNode in modelList)
                        {
                            if (modelNode.Name == "Model")
                            {
                                PlayerInfo info = new PlayerInfo();
                                info.name = modelNode.Attributes["name"].Value;
                                charModels.Add(info.name);
                                info.texPath = modelNode.Attributes["texFile"].Value;
                                info.bumpPath = modelNode.Attributes["bumpFile"].Value;
                                playerInfo.Add(info);

                                counter++;
                                // counter is 1-based, so the first model uses _textures/patient1
                                // and the second uses patient2. The image comes from the model's
                                // order in the file, not from the XML, and the same texture is
                                // passed for both images.
                                scroller.AddNew(info.name, content.Load<Texture2D>("_textures/patient" + counter), content.Load<Texture2D>("_textures/patient" + counter));
                            }
                        }
                    }
                }


               
            }
            catch {}
            
            
        }

        /// <summary>
        /// Entry point for menu input. It updates Player 1's controller once, reads the four
        /// directions and calls the handler for the current gameState. In EXIT, Back only keeps the
        /// state at EXIT. States not listed here, such as LOAD_LEVEL, do nothing.
        /// </summary>
        public void CheckMenuChange(GraphicsDeviceManager graphics, ContentManager content,
                                    GameTime gameTime, GameController Player1Controller,
                                    GameFlow gameFlow)
        {
            if (loadTerrainThread == null)
            {
                TERRAIN_DEMO_DONE = true;
            }
            // The update runs before the Get… reads below, so the snapshot uses the state just
            // polled.
            Player1Controller.UpdateControllers();

            DirectionInput input;
            input = new DirectionInput();
            input.menuUp = Player1Controller.GetMenuUp();
            input.menuDown = Player1Controller.GetMenuDown();
            input.menuLeft = Player1Controller.GetMenuLeft();
            input.menuRight = Player1Controller.GetMenuRight();

            if (ElementalGame.gameState == ElementalGame.GameState.EXIT) 
            {
                if (Player1Controller.GetBackPressed())
                {
                    Audio.MenuBack();
                    ElementalGame.gameState = ElementalGame.GameState.EXIT;
                    return;
                }
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.GAME_OVER)
            {
                CheckEndGameScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.GAME_PAUSE)
            {
                CheckPauseScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.GAME_SETUP)
            {
                CheckGameSetupScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.PLAYER_SETUP)
            {
                CheckPlayerSetupScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.LEVEL_SETUP)
            {
                CheckLevelSetupScreen(graphics, content, gameTime, Player1Controller,gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.TITLE_SCREEN) 
            {
                CheckTitleScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
                return;
            }
            else if (ElementalGame.gameState == ElementalGame.GameState.GAME_MODE)
            {
                CheckGameModeScreen(graphics, content, gameTime, Player1Controller, gameFlow, input);
            }

        }

        /// <summary>
        /// Back is checked first, so if both buttons read as pressed the game exits. Start builds a
        /// new ObjectLibrary sized for MAX_HUMANS, loads dark matter and matter into it, then opens
        /// game setup.
        /// </summary>
        private void CheckTitleScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            if (Player1Controller.GetBackPressed())
            {
                Audio.MenuBack();
                ElementalGame.gameState = ElementalGame.GameState.EXIT;
            }
            else if (Player1Controller.GetStartPressed())
            {
                Audio.MenuStart();
                gameFlow.objectLibrary = new ObjectLibrary(ElementalGame.MAX_HUMANS);
                gameFlow.objectLibrary.LoadDarkMatter();
                gameFlow.objectLibrary.LoadMatter();
                ElementalGame.gameState = ElementalGame.GameState.GAME_SETUP;
            }

            Player1Controller.AnyButtonPressed();
            
            
        }

        /// <summary>
        /// Game setup: Up and Down move focus, and Left and Right change the focused row. On Start
        /// the steps must run in this order: commit the settings, load the game, load the level
        /// list, show the current level's labels, start the terrain demo, then switch to
        /// LEVEL_SETUP. levelInfo is empty until LoadLevelXML runs.
        /// </summary>
        private void CheckGameSetupScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            if (Player1Controller.GetBackPressed())
            {
                Audio.MenuBack();
                ElementalGame.gameState = ElementalGame.GameState.TITLE_SCREEN;
            }
            else if (Player1Controller.GetStartPressed())
            {
                Audio.MenuStart();
                ElementalGame.TOTAL_PLAYERS = 0;
                GameSetupCommit(gameFlow.objectLibrary);

               
                gameFlow.LoadGame(graphics, content);
                LoadLevelXML();
                // currentLevelIter is not reset, so the map chosen on an earlier visit stays
                // selected.
                levelSetup.GetMapNameLabel().SetTitle("Map: " + levelInfo[currentLevelIter].name);
                levelSetup.GetDescriptionLabel().SetTitle(levelInfo[currentLevelIter].description);

                
                GameFlow.LoadTerrainInfo terrainInfo = new GameFlow.LoadTerrainInfo();
                
                terrainInfo.graphics = graphics;
                terrainInfo.xmlFileName = levelInfo[currentLevelIter].filepath;
                terrainInfo.content = content;
                
                gameFlow.LoadTerrainDemo(terrainInfo);
                ElementalGame.gameState = ElementalGame.GameState.LEVEL_SETUP;
            }
            else if (input.menuUp)
            {
                Audio.MenuUp();
                gameSetup.GetMenu().PreviousMenuElement();
            }
            else if (input.menuDown)
            {
                Audio.MenuDown();
                gameSetup.GetMenu().NextMenuElement();
            }
            else if (input.menuLeft)
            {
                CheckMenuDirectionals(gameSetup.GetMenu().GetActiveMenuElement(), gameFlow, input);
            }
            else if (input.menuRight)
            {
                CheckMenuDirectionals(gameSetup.GetMenu().GetActiveMenuElement(), gameFlow, input);
            }
            
            // This runs on every call after input is handled. While focus is on "Game type:", it
            // shows or hides the rows that depend on the type and changes the background. For
            // example, Survival hides Max kills and Bots and shows Difficulty, because
            // GameSetupCommit takes the Survival bot count from the difficulty.
            if (gameSetup.GetMenu().GetActiveMenuElement().GetTitle() == "Game type:")
            {
                GameMenuOption menuOption = (GameMenuOption) gameSetup.GetMenu().GetActiveMenuElement();

                if (menuOption.GetActiveOption() == "Last man standing")
                {
                    gameSetup.GetMenu().GetMenuElement("Max kills:").Hide();
                    gameSetup.GetMenu().GetMenuElement("Difficulty:").Hide();
                    gameSetup.GetMenu().GetMenuElement("Bots:").Show();
                    gameSetup.GetMenu().GetMenuElement("Bot intelligence:").Show();
                    gameSetup.SetBackground(lastmanTexture);
                }
                else if (menuOption.GetActiveOption() == "Deathmatch")
                {
                    gameSetup.GetMenu().GetMenuElement("Max kills:").Show();
                    gameSetup.GetMenu().GetMenuElement("Difficulty:").Hide();
                    gameSetup.GetMenu().GetMenuElement("Bots:").Show();
                    gameSetup.GetMenu().GetMenuElement("Bot intelligence:").Show();
                    gameSetup.SetBackground(deathMatchTexture);
                }
                else if (menuOption.GetActiveOption() == "Survival")
                {
                    gameSetup.GetMenu().GetMenuElement("Max kills:").Hide();
                    gameSetup.GetMenu().GetMenuElement("Difficulty:").Show();
                    gameSetup.GetMenu().GetMenuElement("Bots:").Hide();
                    gameSetup.GetMenu().GetMenuElement("Bot intelligence:").Show();
                    gameSetup.SetBackground(survivalTexture);
                }
            }           
        }

        /// <summary>
        /// Moves from level setup to player setup. It loads the model list, builds the terrain
        /// collision map, stores the chosen level file in currentLevelXmlFile before LoadLevel is
        /// called, and loads playerInfo[0] onto human 0 as the preview. playerInfo must have at
        /// least one entry when this runs.
        /// </summary>
        public void DoLevelSetupLoad(GameFlow gameFlow)
        {
            ElementalGame.TOTAL_PLAYERS = 0;
            LoadPlayerXML(ElementalGame.content);
            gameFlow.objectLibrary.terrain.GenerateCollisionMap();
            LevelSetupCommit(gameFlow.objectLibrary);

            gameFlow.LoadLevel(ElementalGame.graphics, ElementalGame.content);

            // Load human player in menu
            gameFlow.objectLibrary.humans[0].LoadPlayer(ElementalGame.graphics, ElementalGame.content,
                playerInfo[0].texPath, playerInfo[0].bumpPath);

            ElementalGame.gameState = ElementalGame.GameState.PLAYER_SETUP;
        }

        /// <summary>
        /// Level setup: Back returns to GAME_SETUP and sets loadDarkMatter. Start sets
        /// firstStartPressed, moves to LOAD_LEVEL and clears drewLoadScreen. Up and Down step
        /// currentLevelIter with wraparound, update both labels, step the preview scroller the same
        /// way and reload the terrain demo for the new level file.
        /// </summary>
        private void CheckLevelSetupScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                             GameFlow gameFlow, DirectionInput input)
        {
            // Player 1's controller is updated a second time in the same call.
            Player1Controller.UpdateControllers();
            if (Player1Controller.GetBackPressed())
            {
                Audio.MenuBack();
                ElementalGame.gameState = ElementalGame.GameState.GAME_SETUP;
                ElementalGame.loadDarkMatter = true;
                return;
            }
            else if (Player1Controller.GetStartPressed())
            {
                Audio.MenuStart();
                firstStartPressed = true;
                ElementalGame.gameState = ElementalGame.GameState.LOAD_LEVEL;
                ElementalGame.drewLoadScreen = false;
                return;
            }
            else if (input.menuUp)
            {
                Audio.MenuUp();
                currentLevelIter--;

                // Wraps from the first map to the last; with four levels, Up at index 0 gives
                // index 3.
                if (currentLevelIter < 0)
                {
                    currentLevelIter = levelInfo.Count - 1;
                }

                levelSetup.GetMapNameLabel().SetTitle("Map: " + levelInfo[currentLevelIter].name);
                levelSetup.GetDescriptionLabel().SetTitle(levelInfo[currentLevelIter].description);
                
                ((GameMenuImageScroller)levelSetup.GetDisplayMenu().GetMenuElement(0)).PreviousItem();
                

                GameFlow.LoadTerrainInfo terrainInfo = new GameFlow.LoadTerrainInfo();
                terrainInfo.graphics = graphics;
                terrainInfo.xmlFileName = levelInfo[currentLevelIter].filepath;
                terrainInfo.content = content;

                gameFlow.LoadTerrainDemo(terrainInfo);
            }
            else if (input.menuDown)
            {
                Audio.MenuDown();
                currentLevelIter++;

                // Wraps from the last map to the first; with four levels, Down at index 3 gives
                // index 0.
                if (currentLevelIter > levelInfo.Count - 1)
                {
                    currentLevelIter = 0;
                }

                levelSetup.GetMapNameLabel().SetTitle("Map: " + levelInfo[currentLevelIter].name);
                levelSetup.GetDescriptionLabel().SetTitle(levelInfo[currentLevelIter].description);

                ((GameMenuImageScroller)levelSetup.GetDisplayMenu().GetMenuElement(0)).NextItem();
                
                GameFlow.LoadTerrainInfo terrainInfo = new GameFlow.LoadTerrainInfo();

                terrainInfo.graphics = graphics;
                terrainInfo.xmlFileName = levelInfo[currentLevelIter].filepath;
                terrainInfo.content = content;

                gameFlow.LoadTerrainDemo(terrainInfo);
            }
        }

        /// <summary>
        /// Player setup handles one human at a time, chosen by playerNumber, and does nothing once
        /// playerNumber reaches TOTAL_PLAYERS. Directions, Back and Start are read from that
        /// human's controller. Clearing firstStartPressed, however, depends on Player 1's Start
        /// button.
        /// </summary>
        private void CheckPlayerSetupScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            if (playerNumber >= ElementalGame.TOTAL_PLAYERS)
            {
                return;
            }
          
            GameController controller;
            controller = gameFlow.objectLibrary.humans[playerNumber].playerController;
            controller.UpdateControllers();

            if (firstStartPressed == true)
            {
                // The flag clears only once Player 1's Start is up and reported as released, so
                // the press that left level setup is not taken as a model confirmation.
                if (Player1Controller.GetStartPressed() == false && Player1Controller.GetStartReleased())
                {
                    firstStartPressed = false;
                }
            }

            input.menuUp = controller.GetMenuUp();
            input.menuDown = controller.GetMenuDown();
            input.menuLeft = controller.GetMenuLeft();
            input.menuRight = controller.GetMenuRight();

            if (controller.GetBackPressed())
            {
                Audio.MenuBack();
                ElementalGame.gameState = ElementalGame.GameState.LEVEL_SETUP;
                return;
            }
            else if (controller.GetStartPressed() && firstStartPressed == false)
            {
                Audio.MenuUp();
                PlayerSetupCommit(gameFlow.objectLibrary, playerNumber);               
                return;
            }
            else if (input.menuLeft)
            {
                Audio.MenuPlayerShuffleLeft();
                CheckMenuDirectionals(playerSetup.GetMenu().GetActiveMenuElement(), gameFlow, input);

                // After the directional step, the scroller's active index picks which PlayerInfo
                // to load onto the current human as a preview. The Left branch checks for a
                // negative index, and the Right branch checks the upper bound.
                GameMenuImageScroller scroller = (GameMenuImageScroller)playerSetup.GetMenu().GetMenuElement(0);
                currentPlayerIter = scroller.GetActiveIndex();


                if (currentPlayerIter >= 0)
                {
                    // Load player in menu
                    gameFlow.objectLibrary.humans[playerNumber].LoadPlayer(graphics, content,
                        playerInfo[currentPlayerIter].texPath, playerInfo[currentPlayerIter].bumpPath);
                }

                // The diagnosis display gets a new random index after every model change.
                playerSetup.GetDiagnosisDisplay().RandomIndex();
            }
            else if (input.menuRight)
            {
                Audio.MenuPlayerShuffleRight();
                CheckMenuDirectionals(playerSetup.GetMenu().GetActiveMenuElement(), gameFlow, input);

                GameMenuImageScroller scroller = (GameMenuImageScroller)playerSetup.GetMenu().GetMenuElement(0);
                currentPlayerIter = scroller.GetActiveIndex();

                if (currentPlayerIter < playerInfo.Count)
                {
                    // Load player in menu
                    gameFlow.objectLibrary.humans[playerNumber].LoadPlayer(graphics, content,
                    playerInfo[currentPlayerIter].texPath, playerInfo[currentPlayerIter].bumpPath);
                }

                playerSetup.GetDiagnosisDisplay().RandomIndex();
            }

        }

        /// <summary>
        /// Game mode polls every human's controller in list order. Back from any human stops sounds
        /// and rumble, plays the title song and returns to LEVEL_SETUP. Start, once
        /// firstStartPressed is clear, pauses the game and records that player. The loop does not
        /// stop at the first hit, so a later human can overwrite it: if human 0 presses Back and
        /// human 2 presses Start, the result is GAME_PAUSE with playerThatPaused 2.
        /// </summary>
        private void CheckGameModeScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            if (firstStartPressed == true)
            {
                if (Player1Controller.GetStartPressed() == false && Player1Controller.GetStartReleased())
                {
                    firstStartPressed = false;
                }
            }

            for (int i = 0; i < gameFlow.objectLibrary.humans.Count; i++)
            {
                GameController controller = gameFlow.objectLibrary.humans[i].playerController;
                controller.UpdateControllers();

                if (controller.GetBackPressed())
                {
                    gameFlow.StopAllSoundsAndRumble();
                    Audio.MenuBack();
                    Audio.PlayTitleSong();
                    ElementalGame.gameState = ElementalGame.GameState.LEVEL_SETUP;
                }
                else if (controller.GetStartPressed() && firstStartPressed == false)
                {
                    Audio.MenuStart();
                    ElementalGame.gameState = ElementalGame.GameState.GAME_PAUSE;
                    ElementalGame.playerThatPaused = i;
                }
            }
        }

        /// <summary>
        /// Only the controller of the player who paused is read. Start commits the pause options
        /// for that player, resumes GAME_MODE and resets playerThatPaused to -1. Up and Down move
        /// focus in the pause menu, and Left and Right change the focused row.
        /// </summary>
        private void CheckPauseScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            GameController controller = gameFlow.objectLibrary.humans[ElementalGame.playerThatPaused].playerController;
            
            controller.UpdateControllers();

            input.menuUp = controller.GetMenuUp();
            input.menuDown = controller.GetMenuDown();
            input.menuLeft = controller.GetMenuLeft();
            input.menuRight = controller.GetMenuRight();

            if (controller.GetStartPressed())
            {
                Audio.MenuStart();
                PauseMenuCommit(gameFlow.objectLibrary, ElementalGame.playerThatPaused);
                ElementalGame.gameState = ElementalGame.GameState.GAME_MODE;
                ElementalGame.playerThatPaused = -1;
                return;
            }
            else if (input.menuUp)
            {
                Audio.MenuUp();
                pauseScreen.GetPlayerPauseMenu().PreviousMenuElement();
                return;
            }
            else if (input.menuDown)
            {
                Audio.MenuDown();
                pauseScreen.GetPlayerPauseMenu().NextMenuElement();
                return;
            }
            else if (input.menuLeft)
            {
                CheckMenuDirectionals(pauseScreen.GetPlayerPauseMenu().GetActiveMenuElement(), gameFlow, input);
                return;
            }
            else if (input.menuRight)
            {
                CheckMenuDirectionals(pauseScreen.GetPlayerPauseMenu().GetActiveMenuElement(), gameFlow, input);
            }
        }

        /// <summary>
        /// Start goes to GAME_SETUP with the title song, and Back goes to TITLE_SCREEN. Both are
        /// checked separately, so if both read as pressed in one call, Back decides the final
        /// state.
        /// </summary>
        private void CheckEndGameScreen(GraphicsDeviceManager graphics, ContentManager content,
                                             GameTime gameTime, GameController Player1Controller,
                                            GameFlow gameFlow, DirectionInput input)
        {
            if (Player1Controller.GetStartPressed())
            {
                Audio.PlayTitleSong();
                ElementalGame.gameState = ElementalGame.GameState.GAME_SETUP;
            }

            if (Player1Controller.GetBackPressed())
            {
                Audio.MenuBack();
                ElementalGame.gameState = ElementalGame.GameState.TITLE_SCREEN;
            }
        }

        /// <summary>
        /// Changes a menu element according to its type. OPTION rows cycle through their options,
        /// VALUE rows step down or up, and IMAGE_SCROLL rows move to the previous or next item.
        /// Other types are ignored, and Left wins when both Left and Right are set.
        /// </summary>
        private void CheckMenuDirectionals(GameMenuElement activeElement, GameFlow gameFlow, DirectionInput input)
        {
            if (activeElement.GetElementType() == MenuElementType.OPTION)
            {
                GameMenuOption menuOption = (GameMenuOption)activeElement;

                if (input.menuLeft)
                {
                    Audio.MenuLeft();
                    menuOption.PreviousOption();
                }
                else if (input.menuRight)
                {
                    Audio.MenuRight();
                    menuOption.NextOption();
                }
            }
            else if (activeElement.GetElementType() == MenuElementType.VALUE)
            {
                GameMenuValueInput menuOption = (GameMenuValueInput)activeElement;

                if (input.menuLeft)
                {
                    Audio.MenuLeft();
                    menuOption.Decrement();
                }
                else if (input.menuRight)
                {
                    Audio.MenuRight();
                    menuOption.Increment();
                }
            }
            else if (activeElement.GetElementType() == MenuElementType.IMAGE_SCROLL)
            {
                GameMenuImageScroller menuOption = (GameMenuImageScroller)activeElement;

                if (input.menuLeft)
                {
                    Audio.MenuLeft();
                    menuOption.PreviousItem();
                }
                else if (input.menuRight)
                {
                    Audio.MenuRight();
                    menuOption.NextItem();
                }
            }
        }

        /// <summary>
        /// Copies the game-setup menu into GameFlow statics. If no game type label matches,
        /// GameFlow.gameType is left as it was. Max kills and bot intelligence are stored even when
        /// their rows are hidden.
        /// </summary>
        private void GameSetupCommit(ObjectLibrary objectLibrary)
        {
            GameMenuOption gameType = (GameMenuOption) gameSetup.GetMenu().GetMenuElement("Game type:");

            if (gameType.GetActiveOption() == "Last man standing")
            {
                GameFlow.gameType = GameFlow.GameType.LAST_MAN_STANDING;
            }
            else if (gameType.GetActiveOption() == "Deathmatch")
            {
                GameFlow.gameType = GameFlow.GameType.POINT_DEATHMATCH;
            }
            else if (gameType.GetActiveOption() == "Survival")
            {
                GameFlow.gameType = GameFlow.GameType.SURVIVAL;
            }

            GameMenuValueInput valueInput = (GameMenuValueInput) gameSetup.GetMenu().GetMenuElement("Max kills:");
            GameFlow.maxNumberOfKills = valueInput.GetValue();

            // For game types other than Survival, the bot count comes from the Bots row. For
            // Survival it comes from the difficulty: Lamer gives 5, Average Joe 10 and Uber Mental
            // 15, and any other text leaves numberOfBots unchanged.
            if (gameType.GetActiveOption() != "Survival")
            {
                valueInput = (GameMenuValueInput)gameSetup.GetMenu().GetMenuElement("Bots:");
                GameFlow.numberOfBots = valueInput.GetValue();
            }

            else
            {
                GameMenuOption difficulty = (GameMenuOption)gameSetup.GetMenu().GetMenuElement("Difficulty:");
                string diff = difficulty.GetActiveOption();

                if (diff == "Lamer")
                {
                    GameFlow.numberOfBots = 5;
                }

                else if (diff == "Average Joe")
                {
                    GameFlow.numberOfBots = 10;
                }

                else if (diff == "Uber Mental") 
                {
                    GameFlow.numberOfBots = 15;
                }
            }

            valueInput = (GameMenuValueInput)gameSetup.GetMenu().GetMenuElement("Bot intelligence:");
            GameFlow.botIntelligence = valueInput.GetValue();
        }

        /// <summary>
        /// Stores the file path of the map chosen in level setup on the ObjectLibrary.
        /// </summary>
        private void LevelSetupCommit(ObjectLibrary objectLibrary)
        {
            objectLibrary.currentLevelXmlFile = levelInfo[currentLevelIter].filepath;
        }

        /// <summary>
        /// Applies the pause menu for one player. Invert rotation and rumble are set on that
        /// player's human only, while the graphics and sound rows set global ElementalGame flags.
        /// Any option text other than "Yes" or "On" counts as off.
        /// </summary>
        private void PauseMenuCommit(ObjectLibrary objectLibrary, int playerIndex)
        {
            GameMenuOption invertController;
            invertController = (GameMenuOption) pauseScreen.GetPlayerPauseMenu().GetMenuElement("Invert rotation");

            if (invertController.GetActiveOption() == "Yes")
            {
                objectLibrary.humans[playerIndex].controlsInverted = true;
            }
            else
            {
                objectLibrary.humans[playerIndex].controlsInverted = false;
            }

            GameMenuOption rumble = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Rumble");

            if (rumble.GetActiveOption() == "Yes")
            {
                objectLibrary.humans[playerIndex].rumbleEnabled = true;
            }
            else
            {
                objectLibrary.humans[playerIndex].rumbleEnabled = false;
            }

            GameMenuOption shadowMap1 = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("ShadowMap1");

            if (shadowMap1.GetActiveOption() == "Yes")
            {
                ElementalGame.enableShadowMap1 = true;
            }
            else
            {
                // With shadow map 1 off, the white texture is bound to its shadow sampler in place
                // of the shadow map.
                ElementalGame.enableShadowMap1 = false;
                // Load white texture instead
                effect.Parameters["shadowTexture1"].SetValue(whiteTexture);
                
            }

            GameMenuOption shadowMap2 = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("ShadowMap2");

            if (shadowMap2.GetActiveOption() == "Yes")
            {
                ElementalGame.enableShadowMap2 = true;
            }
            else
            {
                // With shadow map 2 off, the white texture is bound to its shadow sampler in the
                // same way.
                ElementalGame.enableShadowMap2 = false;
                // Load white texture instead
                effect.Parameters["shadowTexture2"].SetValue(whiteTexture);
            }

            GameMenuOption terrainBumpMapping = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Terrain Bump Mapping");

            if (terrainBumpMapping.GetActiveOption() == "Yes")
            {
                ElementalGame.enableTerrainBumpMapping = true;
            }
            else
            {
                ElementalGame.enableTerrainBumpMapping = false;
            }

            GameMenuOption terrainMultiTexturing = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Terrain Multi-Texturing");

            if (terrainMultiTexturing.GetActiveOption() == "Yes")
            {
                ElementalGame.enableTerrainMultiTexturing = true;
            }
            else
            {
                ElementalGame.enableTerrainMultiTexturing = false;
            }

            GameMenuOption lightSource = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Light Sources");
            // With one light source, the ShadowMap2 row is moved on by one option. This happens
            // after enableShadowMap2 has already been set above, so the flag only picks up the
            // row's new option at the next commit.
            if (lightSource.GetActiveOption() == "1")
            {
                ElementalGame.singleLightSource = true;
                //Disable shadowMap2
                shadowMap2 = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("ShadowMap2");
                shadowMap2.NextOption();
            }
            else
            {
                ElementalGame.singleLightSource = false;
            }

            GameMenuOption music = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Music");

            //Commit Music
            if (music.GetActiveOption() == "On")
            {
                ElementalGame.music = true;
            }
            else
            {
                ElementalGame.music = false;
            }

            GameMenuOption FX = (GameMenuOption)pauseScreen.GetPlayerPauseMenu().GetMenuElement("Sound Effects");
            if (FX.GetActiveOption() == "On")
            {
                ElementalGame.soundFX = true;
            }
            else
            {
                ElementalGame.soundFX = false;
            }
        }

        /// <summary>
        /// Runs when a human confirms a model. For indexes 0–3 it resets that human's diffuse
        /// colour to opaque white (255 on each channel) and, for 0–2, relabels the menu for the
        /// next player. With TOTAL_PLAYERS at 2, confirming player 0 moves playerNumber to 1 and
        /// shows "Player 2". Confirming player 1 then opens GAME_MODE and puts the title back to
        /// "Player 1".
        /// </summary>
        private void PlayerSetupCommit(ObjectLibrary objectLibrary, int playerIndex)
        {
            //Set player texture
            switch (playerIndex)
            {
                case (0):
                    // Reset player model color
                    objectLibrary.humans[0].SetDiffuseRed(255);
                    objectLibrary.humans[0].SetDiffuseGreen(255);
                    objectLibrary.humans[0].SetDiffuseBlue(255);
                    objectLibrary.humans[0].SetDiffuseAlpha(255);

                    playerSetup.GetMenu().SetTitle("Player 2");
                    break;
                case (1):
                    // Reset player model color
                    objectLibrary.humans[1].SetDiffuseRed(255);
                    objectLibrary.humans[1].SetDiffuseGreen(255);
                    objectLibrary.humans[1].SetDiffuseBlue(255);
                    objectLibrary.humans[1].SetDiffuseAlpha(255);

                    playerSetup.GetMenu().SetTitle("Player 3");
                    break;
                case (2):
                    // Reset player model color
                    objectLibrary.humans[2].SetDiffuseRed(255);
                    objectLibrary.humans[2].SetDiffuseGreen(255);
                    objectLibrary.humans[2].SetDiffuseBlue(255);
                    objectLibrary.humans[2].SetDiffuseAlpha(255);

                    playerSetup.GetMenu().SetTitle("Player 4");
                    break;
                case (3):
                    // Reset player model color
                    objectLibrary.humans[3].SetDiffuseRed(255);
                    objectLibrary.humans[3].SetDiffuseGreen(255);
                    objectLibrary.humans[3].SetDiffuseBlue(255);
                    objectLibrary.humans[3].SetDiffuseAlpha(255);
                    break;
            }

            if (playerNumber < ElementalGame.TOTAL_PLAYERS - 1)
            {
                // Load next player in list
                playerNumber++;
                ElementalGame.currentPlayerIndex = playerNumber;

                // Set current index
                playerSetup.GetPlayerSelection().SetCurrentIndex(0);              
            }
            else
            {
                ElementalGame.gameState = ElementalGame.GameState.GAME_MODE;
                // Set so that the Start press that finished setup is not read as a pause request
                // once game mode begins.
                firstStartPressed = true;
                playerNumber = 0;
                ElementalGame.currentPlayerIndex = playerNumber;
                playerSetup.GetMenu().SetTitle("Player 1");
            }
        }
    }
}
