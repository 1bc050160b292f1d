using System.Collections.Generic;
using System.Globalization;

using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElementalGame;

namespace ElementalGame
{
    public static class XML
    {
        //xmlnode used for holding system settings before store in global variables
        public static XmlNode[] botNodes;

        //info structures and lists for storing level and player info after loading xml
        public static List<LevelInfo> levelInfo;
        public static List<PlayerInfo> playerInfo;

        /*************************************
         * load settings in the XML file for the game system
         * 
         * 
         * ***********************************/
        public static void LoadSystem()
        {
            try
            {
                XmlDocument systemDoc = new XmlDocument();
                systemDoc.XmlResolver = null;
                systemDoc.Load("_xml/SystemSettings/SystemSettings.xml");
                XmlNodeList systemList = systemDoc.ChildNodes;
                foreach (XmlNode levels in systemList)
                {
                    if (levels.Name == "GameSettings" || levels.Name == "SystemSettings")
                    {
                        XmlNodeList settings = levels.ChildNodes;
                        foreach (XmlNode set in settings)
                        {
                            //SET EACH VARIABLE TO THE VALUE GIVEN IN SYSTEM SETTING XML
                            if (set.Name == "EnableShadowMap1")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.enableShadowMap1 = true;
                                else
                                    SystemSettings.enableShadowMap1 = false;
                            }
                            else if (set.Name == "EnableShadowMap2")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.enableShadowMap2 = true;
                                else
                                    SystemSettings.enableShadowMap2 = false;
                            }
                            else if (set.Name == "EnableTerrainBumpMapping")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.enableTerrainBumpMapping = true;
                                else
                                    SystemSettings.enableTerrainBumpMapping = false;
                            }
                            else if (set.Name == "EnableTerrainMultiTexturing")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.enableTerrainMultiTexturing = true;
                                else
                                    SystemSettings.enableTerrainMultiTexturing = false;
                            }
                            else if (set.Name == "NumberOfTerrainTextures")
                            {
                                int tmp = int.Parse(set.Attributes["value"].Value);
                                if (tmp == 4)
                                    SystemSettings.numberOfTerrainTextures = 4;
                                else if (tmp == 3)
                                    SystemSettings.numberOfTerrainTextures = 3;
                                else
                                    SystemSettings.numberOfTerrainTextures = 2;
                            }
                            else if (set.Name == "SingleLightSource")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.singleLightSource = true;
                                else
                                    SystemSettings.singleLightSource = false;
                            }
                            else if (set.Name == "MusicEnabled")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.music = true;
                                else
                                    SystemSettings.music = false;
                            }
                            else if (set.Name == "SoundEffects")
                            {
                                string tmp = set.Attributes["value"].Value;
                                if (tmp == "Yes")
                                    SystemSettings.soundFX = true;
                                else
                                    SystemSettings.soundFX = false;
                            }
                        }
                    }
                }
            }
            catch 
            {  
            }

            //set all values for the the system settings menu to the value given in the system settings xml
            ElementalGame.menuSystem.pauseScreen.SetDefaults();
        }

        /***********************************
         * save settings in from the game to the system settings XML
         * 
         * 
         * **********************************/
        public static void SaveSystem()
        {
            XmlTextWriter writer = new XmlTextWriter("_xml/SystemSettings/SystemSettings.xml", null);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("SystemSettings");

            writer.WriteStartElement("EnableShadowMap1");
            if (SystemSettings.enableShadowMap1)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("EnableShadowMap2");
            if (SystemSettings.enableShadowMap2)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("EnableTerrainBumpMapping");
            if (SystemSettings.enableTerrainBumpMapping)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("EnableTerrainMultiTexturing");
            if (SystemSettings.enableTerrainMultiTexturing)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("NumberOfTerrainTextures");
            if (SystemSettings.numberOfTerrainTextures == 4)
                writer.WriteAttributeString("value", "4");
            else if (SystemSettings.numberOfTerrainTextures == 3)
                writer.WriteAttributeString("value", "3");
            else
                writer.WriteAttributeString("value", "2");
            writer.WriteEndElement();

            writer.WriteStartElement("SingleLightSource");
            if (SystemSettings.singleLightSource)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("MusicEnabled");
            if (SystemSettings.music)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteStartElement("SoundEffects");
            if (SystemSettings.soundFX)
                writer.WriteAttributeString("value", "Yes");
            else
                writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
        }

        /*****************************************
         * fill the global variable with the values from the game XML
         * may no longer apply since the game settings are directly 
         * loaded through the XML file from the hard drive
         * again not dependent on the game state
         * 
         * 
         * **************************************/
        public static void LoadGame()
        {

        }

        /******************************************
         * we need to load all levels from the level XML and add them to the 
         * levels list, so when we go to the select level screen we can set
         * the appropriate XML file name if the user has chosen to load from XML file
         * is not dependent on any particular game state
         * 
         * 
         * *******************************************/
        public static void LoadLevelIndex()
        {

            string levelIndexFileName = "_xml/LevelSettings/Levels.xml";
            levelInfo = new List<LevelInfo>();

            try 
            {

                XmlDocument levels = new XmlDocument();
                levels.XmlResolver = null;
                levels.Load(levelIndexFileName);

                XmlNodeList levelList = levels.ChildNodes;
                foreach (XmlNode lev in levelList)
                {
                    if (lev.Name == "levels")
                    {
                        XmlNodeList levelInformation = lev.ChildNodes;

                        foreach (XmlNode li in levelInformation)
                        {
                            if (levelInfo.Count >= GameSettings.MAX_LEVELS)
                                break;

                            if (li.Name == "level")
                            {
                                LevelInfo newLevel = new LevelInfo();
                                newLevel.name = li.Attributes["name"].Value;
                                newLevel.filepath = li.Attributes["xmlFile"].Value;
                                newLevel.description = li.Attributes["description"].Value;
                                levelInfo.Add(newLevel);
                            }
                        }
                    }
                }

            }
            catch { }

        }

        /*************************************
         * ok, this method takes an file name as its parameter. the filename is a 
         * level in the XML library. after that, we need to get all the 
         * level data and fill the global variables accordingly
         * 
         * *************************************/
        static public XmlNode terrainNode = null;
        static public XmlNode physicsNode = null;
        static public XmlNode skyNode = null;
        static public XmlNode fogNode = null;
        static public XmlNode portalNode = null;
        static public XmlNode musicNode = null;
        static public XmlNode propsNode = null;
        static public XmlNode particlesNode = null;
        static public XmlNode gpuObjectNode = null;

        static public XmlNode[] humanNodes = new XmlNode[SystemSettings.MAX_HUMANS];


        static public void LoadLevel(string xmlFileName, ObjectLibrary objectLibrary)
        {
            // Nothing is kept from the level loaded before.
            terrainNode = physicsNode = skyNode = fogNode = portalNode = musicNode = propsNode = particlesNode = gpuObjectNode = null;
            humanNodes = new XmlNode[SystemSettings.MAX_HUMANS];
            botNodes = null;

            //load in the xml level
            try
            {

                XmlDocument level = new XmlDocument();
                level.XmlResolver = null;
                level.Load(xmlFileName);

                //where the nodes are relative to the new document.
                XmlNodeList levels = level.ChildNodes;

                foreach (XmlNode lev in levels)
                {
                    if (lev.Name == "level")
                    {
                        _ = lev.Attributes["name"].Value;
                        XmlNodeList levelInformation = lev.ChildNodes;

                        foreach (XmlNode node in levelInformation)
                        {
                            // Get Info for each component
                            if (node.Name == "physics")
                            {
                                physicsNode = node;
                            }

                            else if (node.Name == "terrain")
                            {
                                terrainNode = node;
                            }

                            else if (node.Name == "sky")
                            {
                                skyNode = node;
                            }

                            else if (node.Name == "fog")
                            {
                                fogNode = node;
                            }

                            else if (node.Name == "portals")
                            {
                                portalNode = node;
                            }

                            if (node.Name == "music")
                            {
                                musicNode = node;
                            }

                            else if (node.Name == "humans")
                            {

                                //loop through the nodes, storing them in an array in order of the id tags
                                foreach (XmlNode humNode in node.ChildNodes)
                                {

                                    try
                                    {
                                        int tmp = int.Parse(humNode.Attributes["id"].Value);
                                        humanNodes[tmp] = humNode;
                                    }
                                    catch { throw; }
                                }
                            }

                            else if (node.Name == "props")
                            {
                                propsNode = node;
                            }

                            else if (node.Name == "bots")
                            {

                                ////store the bot nodes into the array the size of the maxbots in the game
                                botNodes = new XmlNode[LevelSettings.MAX_NUMBER_OF_BOTS];

                                //loop through the nodes, storing them in an array in order of the id tags
                                foreach (XmlNode botNode in node.ChildNodes)
                                {

                                    try
                                    {
                                        int tmp = int.Parse(botNode.Attributes["id"].Value);
                                        botNodes[tmp] = botNode;
                                    }
                                    catch { throw; }

                                }
                            }

                            else if (node.Name == "particles")
                            {
                                particlesNode = node;
                            }

                            else if (node.Name == "gpuObjects")
                            {
                                gpuObjectNode = node;
                            }
                        }
                    }
                }

            }
            catch { throw; }


            //now set the gravity and friction given in the level xml
            if (physicsNode != null)
            {
                Mass.gravityForce = float.Parse(physicsNode.Attributes["gravity"].Value, CultureInfo.InvariantCulture);
                Mass.accelDueToGravity = new Vector3(0f, Mass.gravityForce, 0f);
                PlayerSettings.JUMP_CONSTANT = Mass.gravityForce;   //only give enough force to jump up with gravity in tact
                PlayerSettings.IN_AIR_JUMP_CONSTANT = PlayerSettings.JUMP_CONSTANT * 1.5f;
                LevelSettings.TERRAIN_FRICTION   = float.Parse(physicsNode.Attributes["friction"].Value, CultureInfo.InvariantCulture);
            }

            if (fogNode != null)
            {
                LevelSettings.fogDensity = float.Parse(fogNode.Attributes["density"].Value, CultureInfo.InvariantCulture);
                LevelSettings.zMaxDepth = float.Parse(fogNode.Attributes["depth"].Value, CultureInfo.InvariantCulture);
                LevelSettings.fogColor[0] = float.Parse(fogNode.Attributes["red"].Value, CultureInfo.InvariantCulture);
                LevelSettings.fogColor[1] = float.Parse(fogNode.Attributes["green"].Value, CultureInfo.InvariantCulture);
                LevelSettings.fogColor[2] = float.Parse(fogNode.Attributes["blue"].Value, CultureInfo.InvariantCulture);
                LevelSettings.fogColor[3] = float.Parse(fogNode.Attributes["alpha"].Value, CultureInfo.InvariantCulture);
            }
        }



        /******************************************
         * we need to load all player models from the player XML and add them to the 
         * playerInfo List, so when we go to the select model screen we can set
         * the appropriate XML file name if the user has chosen that model
         * 
         * 
         * *******************************************/
        public static void LoadPlayerIndex(MenuSystem menuSystem)
        {

            string playerModelsIndex = "_xml/PlayerSettings/PlayerModels.xml";

            List<string> playerModels = new List<string>();
            playerInfo = new List<PlayerInfo>();
            int playerCount = 0;
            GameMenuImageScroller temp = (GameMenuImageScroller)menuSystem.playerSetup.GetMenu().GetMenuElement(0);
            temp.Clear();


            
            try
            {

                //load in the playermodels
                XmlDocument playerModelList = new XmlDocument();
                playerModelList.XmlResolver = null;
                playerModelList.Load(playerModelsIndex);

                XmlNodeList modelList = playerModelList.ChildNodes;

                //start looping through the document
                foreach (XmlNode lev in modelList)
                {
                    if (lev.Name == "CharacterModels")
                    {
                        XmlNodeList playerModelInfo = lev.ChildNodes;

                        foreach (XmlNode li in playerModelInfo)
                        {
                            if (li.Name == "Model")
                            {
                                PlayerInfo newPlayerModel = new PlayerInfo();
                                newPlayerModel.name = li.Attributes["name"].Value;
                                playerModels.Add(newPlayerModel.name);
                                newPlayerModel.modelPath = li.Attributes["modelFile"].Value;
                                newPlayerModel.texPath = li.Attributes["texFile"].Value;
                                newPlayerModel.bumpPath = li.Attributes["bumpFile"].Value;
                                newPlayerModel.scale = float.Parse(li.Attributes["scale"].Value, CultureInfo.InvariantCulture);
                                playerInfo.Add(newPlayerModel);


                                playerCount++;
                                temp.AddNew(newPlayerModel.name, ElementalGame.content.Load<Texture2D>("_textures/patient" + playerCount), ElementalGame.content.Load<Texture2D>("_textures/patient" + playerCount));

                            }
                        }

                    }
                }

            }
            catch { return; }



        }

        /******************************************
         * just call load player from the levelSelect class
         * 
         * 
         * *******************************************/
        public static void LoadPlayer()
        {
            
        }

        /******************************************
         * select level calls the load level method to load the appropriate xml file
         * the XML file then loads all the stuff in the global variables
         * most of the code from the select level will be combined into this method
         * because we need to reload all of the level if we want to change it
         * 
         * 
         * 
         * *******************************************/
        public static void LoadScene(string xmlFileName)
        {

        }

        /**************************************
         * structure containing system settings
         * can be changed by editing XML tags
         * 
         * 
         *************************************/
        public struct SystemSettings
        {
            public static int GAME_WINDOW_WIDTH = 800;
            public static int GAME_WINDOW_HEIGHT = 600;



            public static int ANTI_BURN_TIMER = 60000;
            public static int MAX_HUMANS = 4;
            public static int TOTAL_PLAYERS = 0;


            public static bool enableShadowMap1 = true;
            public static bool enableShadowMap2 = true;
            public static bool enableTerrainBumpMapping = true;
            public static bool enableTerrainMultiTexturing = true;
            public static int numberOfTerrainTextures = 4;
            public static bool singleLightSource = false;

            public static bool music = true;
            public static bool soundFX = true;
        }

        /*************************************
         * structure containing data for game
         * can be changed by editing XML tags
         * 
         * 
         * ************************************/
        public struct GameSettings
        {
            public static int collisionSearchArea = 2;
            public static int drawSearchArea = 40;
            public static int MAX_LEVELS = 4;

            //storymode specific variables
            public static int STORYMODE_NUM_KEYS_TO_COLLECT = 10;
            public static float HEALTH_BOOST_FOR_KEY = 5.0f;



            //reward for sound effects related to the amount of particles currently existing
            public static float PARTICLE_SOUND_TIME_LIMIT = 10000f;

        }

        /****************************************************
         * structure containing level specific variables
         * can be changed by editing XML tags
         * 
         * 
         * *************************************************/
        public struct LevelSettings
        {
            public static int numberOfHumans = 0;
            public static List<Mass> darkMatter;
            static public float TERRAIN_FRICTION = 0f;   //now defined in level xmls

            public static float fogDensity = 0f;
            public static float[] fogColor = new float[] { 1f, 1f, 1f, 0.1f };   //alpha value must not be taken at face value
            public static float zMaxDepth = 1000.0f;     //max depth the camera can see.  beyond this the terrain will not draw

            //max number of bots that can be in the level at any one time
            public static int MAX_NUMBER_OF_BOTS = 50;

            public static double lightMoveAngle1 = 0; // only the first light orbits for med quality
            public static double lightMoveAngle2 = 0;
            public static float lightDistance1 = 0;
            public static float lightDistance2 = 0;
            public static float LIGHT_MOVE_SPEED1 = 0f;
            public static float LIGHT_MOVE_SPEED2 = 0f;
            public static int darkMatterCount = 100000;
            public static int darkMatterIterator = 0;

            public static float PARTICLE_START_DISTANCE = 20.0f;
            public static float DIRECT_ATTACK_FORCE = 150000f;


            public static Matrix lightInfo1 = new Matrix(512, 3072, 512, 0,
                                                0.3f, 0.3f, 0.3f, 1.0f,
                                                0.5f, 0.5f, 0.5f, 1,
                                                0.5f, 0.5f, 0.5f, 1);      //ambient direction specular

            public static Matrix lightInfo2 = new Matrix(7680, 3072, 7680, 0,
                                                0.3f, 0.3f, 0.3f, 1.0f,
                                                0.5f, 0.5f, 0.5f, 1,
                                                0.5f, 0.5f, 0.5f, 1);      //ambient direction specular
        }

        /***********************************************
         * structure containing player variables
         * can be changed by editing XML tags
         * 
         * 
         * *********************************************/
        public struct PlayerSettings
        {
            public static float[] materialDiffuse = new float[] { 0.7f, 0.7f, 0.7f, 1.0f };
            public static float[] materialSpecular = new float[] { 0.1f, 0.1f, 0.1f, 1.0f };

            public static float PLAYER_SPEED_ON_THE_GROUND = 4000.0f;
            public static float PLAYER_SPEED_IN_THE_AIR = 5500.0f;
            public static float PLAYER_WALK_SPEED = 5.0f;

            public static float TERRAIN_MOD_RANGE = 1000f;

            public static int DEFAULT_PLAYER_HEIGHT = 40;
            public static int MAX_SENSOR_DISTANCE = 50;  //the farthest away a player can pick up "mass" units
            public static float ATTACK_MANNA_COST = 0.5f;
            public static float SHIELD_MANNA_COST = 0.2f;
            public static float JUMP_MANNA_COST = 4f;
            public static float SHIELD_MANNA_GAIN = 5f;

            public static float DIRECT_HEALTH_LOSS = 1.0f;
            public static float AREA_HEALTH_LOSS = 0.05f;
            public static float FALLING_HEALTH_LOSS = 1f;

            public static float MAX_VELOCITY = 500.0f;

            public static int MANNA_INCREMENT_RATE = 1000; // 1000msecs == 1 second

            public static float JUMP_CONSTANT = 600f;
            public static float IN_AIR_JUMP_CONSTANT = 1000f;

            public static float RATE_OF_FIRE = 500f;

            public static int RESPAWN_DELAY = 5000; //of msec
            public static int SPAWN_DONE_DELAY = 5000; //of msec

            //for HUD marker
            public static float ENEMY_MARKER_MIN_DISTANCE = 750f;   // distance marker is at game screen registration point
            public static float ENEMY_MARKER_MAX_DISTANCE = 7000f;  // distance from player camera that enemy is released from marker

            //for player abosrbtion effect
            public static float PLAYER_ABSORB_MANNA_COST = 1f;
            public static float PLAYER_ABSORB_HEALTH_GAIN = 0.5f;

            //for particle absorption effect
            public static float PARTICLE_ABSORB_MANNA_COST = 1f;
            public static float PARTICLE_ABSORB_MANNA_GAIN = 3f;

            //for expel effect
            public static float EXPEL_MANNA_COST = 0.2f;
            public static float EXPEL_HEALTH_LOSS = 0.5f;

            //for energy beam effect
            public static float ENERGY_BEAM_MANNA_COST = 0.05f;

        }

        /// <summary>
        /// structure for game level
        /// </summary>
        public struct LevelInfo
        {
            public string name;
            public string description;
            public string filepath;
        }

        /// <summary>
        /// structure for player model
        /// </summary>
        public struct PlayerInfo
        {
            public string name;
            public string modelPath;
            public string texPath;
            public string bumpPath;
            public float scale;
        }
    }

}
