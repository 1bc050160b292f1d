/*
 * Owns one level's world and a shared pool of preallocated Mass objects that objects draw from
 * through darkMatterIterator. Loading runs in order: LoadDarkMatter resets the pool, LoadMatter
 * puts the sky and terrain on the next two masses and builds the humans, and LoadGame loads
 * content and bots. LoadTerrain reads physics, fog, terrain and sky from an XML file, and
 * LoadLevel reads music, props and start points and adds each spawned mass to a new lookupMap.
 * Each frame, UpdatePosition moves everything, GetDrawObjects fills per-human draw lists, and
 * DrawShadow and Draw render from them; Attack fires shots from the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using System.Globalization;

namespace ElementalGame
{
    public class ObjectLibrary
    {
        /// <summary>
        /// Length of botNodeList in LoadLevel, so bot ids in a level file must be below this; an id
        /// of 50 or more fails the load.
        /// </summary>
        public static int MAX_NUMBER_OF_BOTS = 50;

        /// <summary>
        /// Distance along the shot direction, scaled by that vector's length, at which Attack
        /// places a new particle ahead of the shooter.
        /// </summary>
        private const float PARTICLE_START_DISTANCE = 20;

        /// <summary>
        /// Read from the name attribute of the level element by both LoadTerrain and LoadLevel;
        /// whichever runs last sets it.
        /// </summary>
        public string levelName;

        /// <summary>
        /// Built in LoadMatter on the pool mass at darkMatterIterator, which is slot 0 when
        /// LoadDarkMatter ran just before; the terrain takes the next slot.
        /// </summary>
        public SkySphere skySphere;

        public Terrain terrain;

        /// <summary>
        /// Created anew in each LoadLevel call, after the humans and bots are placed.
        /// </summary>
        public ParticleManager particleManager;

        public PropManager propManager;

        /// <summary>
        /// Built in LoadMatter with numberOfHumans entries; list index i is also the human's id and
        /// its drawList slot.
        /// </summary>
        public List<Human> humans;

        /// <summary>
        /// Rebuilt from scratch by both LoadGame and LoadLevel; bot ids start after the human ids.
        /// </summary>
        public List<AI> bots = new List<AI>();

        public ModelManager modelManager;

        /// <summary>
        /// Static spatial map of dynamic masses, replaced with a new instance on every LoadLevel
        /// before any mass for that level is added to it.
        /// </summary>
        public static LookupMap lookupMap;

        /// <summary>
        /// One list of props per terrain vertex cell; allocated only when the level file has a
        /// props element.
        /// </summary>
        public List<Prop>[,] propMap;

        public int mapSize;

        /// <summary>
        /// Set by the constructor and used to size humans; LoadLevel and Draw use humans.Count
        /// instead.
        /// </summary>
        public int numberOfHumans;

        /// <summary>
        /// Path that LoadLevel reads, so it must be set before that call.
        /// </summary>
        public string currentLevelXmlFile = "";

        private double lightMoveAngle1;

        private double lightMoveAngle2;

        private float lightDistance1;

        private float lightDistance2;

        private float LIGHT_MOVE_SPEED1;

        private float LIGHT_MOVE_SPEED2;

        /// <summary>
        /// Scales the unnormalized shot direction into the force Attack applies, so a direction of
        /// length 2 gives twice the force.
        /// </summary>
        private float DIRECT_ATTACK_FORCE = 100000.0f;

        private Stopwatch timer = new Stopwatch();

        /// <summary>
        /// Size of the shared pool of preallocated masses; every object takes the next one through
        /// darkMatterIterator. Past the end, shots reuse the masses that were cleared.
        /// </summary>
        public static int darkMatterCount = 5000;

        /// <summary>
        /// Index of the next pool mass to hand out; reset to 0 by LoadDarkMatter, advanced by
        /// LoadMatter and Attack, and parked at darkMatterCount when no mass is free.
        /// </summary>
        public static int darkMatterIterator = 0;

        /// <summary>
        /// Shader loaded at the end of LoadTerrain; Draw sets its lights, fog and eye matrix on
        /// every call.
        /// </summary>
        public Effect effect;

        /// <summary>
        /// Created once with darkMatterCount masses and reused across levels; Attack treats a mass
        /// whose gameObjectPointer is null as free.
        /// </summary>
        public static List<Mass> darkMatter;

        /// <summary>
        /// One list per possible human slot, MAX_HUMANS long, filled by GetDrawObjects for the
        /// human at the same index.
        /// </summary>
        public List<LinkedList<Mass>> drawList;

        /// <summary>
        /// Holds each human's position as it stands at the end of LoadLevel.
        /// </summary>
        private List<Vector3> lastGetDrawList;

        /// <summary>
        /// The most recent particle created by Attack; each shot overwrites it.
        /// </summary>
        public Particle particle;


        /// <summary>
        /// Packed light parameters sent unchanged to the shader as light0, and also as light1 when
        /// ElementalGame.singleLightSource is set.
        /// </summary>
        public static Matrix lightInfo1 = new Matrix(0, 3 * 1024, 0, 0, .3f, .3f, .3f, 1f, .5f, .5f, .5f, .5f, .5f, .5f, .5f, .5f);
        /// <summary>
        /// Sent as light1 when ElementalGame.singleLightSource is false.
        /// </summary>
        public static Matrix lightInfo2 = new Matrix(4 * 1024, 3 * 1024, 0, 0, .3f, .3f, .3f, 1f, .5f, .5f, .5f, .5f, .5f, .5f, .5f, .5f);

        /// <summary>
        /// Static fog values set from the fog element in LoadTerrain; a level file without one
        /// leaves the previous values in place.
        /// </summary>
        public static float fogDensity = 0f;
        /// <summary>
        /// Red, green, blue and alpha in that order, written in place from the fog attributes.
        /// </summary>
        public static float[] fogColor = new float[] { 1f, 1f, 1f, .1f };
        /// <summary>
        /// Set from the fog element's depth attribute and passed to the shader as zMaxDepth.
        /// </summary>
        public static float zMaxDepth = 1000;

        /// <summary>
        /// Pairs the library with a time step for one update; LoadMatter stores an empty instance
        /// in updateThreadStruct.
        /// </summary>
        public class UpdateThreadStruct
        {
            public ObjectLibrary objectLibrary;
            public float dt;
        }

        public UpdateThreadStruct updateThreadStruct;

        /// <summary>
        /// Only records the human count; LoadDarkMatter, LoadMatter and LoadGame must follow before
        /// the library can be drawn or updated.
        /// </summary>
        public ObjectLibrary(int numHumans)
        {
            this.numberOfHumans = numHumans;
        }

        /// <summary>
        /// Prepares the pool for a new level. The first call allocates darkMatterCount masses;
        /// later calls clear each existing mass and zero the static gravity, so a level loaded
        /// afterwards without a physics element runs with no gravity.
        /// </summary>
        public void LoadDarkMatter()
        {
            // Restarting at 0 lets LoadMatter place the sky and terrain in the first two slots.
            ObjectLibrary.darkMatterIterator = 0;
            if (ObjectLibrary.darkMatter == null)
            {
                ObjectLibrary.darkMatter = new List<Mass>(ObjectLibrary.darkMatterCount);
                for (int i = 0; i < ObjectLibrary.darkMatterCount; i++)
                {
                    ObjectLibrary.darkMatter.Add(new Mass());
                }
            }
            else
            {
                for (int i = 0; i < ObjectLibrary.darkMatterCount; i++)
                {
                    ObjectLibrary.darkMatter[i].ClearValues();
                }
                // Gravity is cleared only on the reuse path; on the first call it keeps whatever
                // values Mass holds.
                Mass.accelDueToGravity = Vector3.Zero;
                Mass.gravityForce = 0;
            }
        }

        public void LoadMatter()
        {
            // Needs LoadDarkMatter first, since it indexes darkMatter directly; the sky takes the
            // current slot and the terrain the next.
            this.skySphere = new SkySphere(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]);
            this.terrain = new Terrain(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]);
            this.propManager = new PropManager();
            
            // Reset before any human is constructed.
            ElementalGame.TOTAL_PLAYERS = 0;
            this.humans = new List<Human>(this.numberOfHumans);

            for (int i = 0; i < this.numberOfHumans; i++)
            {
                // Each human's id equals its index in the list.
                this.humans.Add(new Human(i));
            }

            this.modelManager = new ModelManager();
            this.updateThreadStruct = new UpdateThreadStruct();
        }

        /// <summary>
        /// Loads content for models, sky, terrain, props and humans, then builds
        /// GameFlow.numberOfBots bots whose ids continue after the humans; for example, 2 humans
        /// and 3 bots give bot ids 2, 3 and 4.
        /// </summary>
        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            this.modelManager.LoadGame(graphics, content);
            this.skySphere.LoadGame(graphics, content);
            this.terrain.LoadGame(graphics, content);
            this.propManager.LoadGame(graphics, content);

            for (int i = 0; i < this.numberOfHumans; i++)
            {
                this.humans[i].LoadGame(graphics, content);
            }
            
            this.bots=new List<AI>();
            for (int i = 0; i < GameFlow.numberOfBots; i++)
            {
                bots.Add(new AI(i + this.numberOfHumans));
                bots[i].LoadGame(graphics, content);
            }
        }

        /// <summary>
        /// If the file is missing or malformed, the load fails before any physics, fog, terrain or
        /// sky setup and before the shader loads.
        /// </summary>
        public void LoadTerrain(GraphicsDeviceManager graphics, ContentManager content, string xmlFileName)
        {
            // Each element is remembered here and applied only after the whole file is parsed, so
            // attribute errors surface in the order physics, fog, terrain, sky.
            XmlNode terrainNode = null;
            XmlNode physicsNode = null;
            XmlNode skyNode = null;
            XmlNode fogNode = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlFileName);
                XmlNodeList nodeList = doc.ChildNodes;
                foreach (XmlNode node in nodeList)
                {
                    // Only a top-level level element is read, so other top-level nodes such as an
                    // XML declaration are skipped; a repeated child element keeps its last
                    // occurrence.
                    if (node.Name == "level")
                    {
                        // A level element without a name attribute throws here and ends the load.
                        this.levelName = node.Attributes["name"].Value;

                        XmlNodeList childList = node.ChildNodes;
                        foreach (XmlNode child in childList)
                        {
                            if (child.Name == "physics")
                            {
                                physicsNode = child;
                            }
                            else if (child.Name == "terrain")
                            {
                                terrainNode = child;
                            }
                            else if (child.Name == "sky")
                            {
                                skyNode = child;
                            }
                            else if (child.Name == "fog")
                            {
                                fogNode = child;
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            if (physicsNode != null)
            {
                // Gravity goes only into the Y axis with the sign as written, so gravity="-9.8"
                // gives an acceleration of (0, -9.8, 0). Numbers are parsed with the invariant
                // culture, so a decimal point reads the same under any locale.
                Mass.gravityForce = float.Parse(physicsNode.Attributes["gravity"].Value, CultureInfo.InvariantCulture);
                Mass.accelDueToGravity = new Vector3(0, Mass.gravityForce, 0);
                Terrain.frictionConstant = float.Parse(physicsNode.Attributes["friction"].Value, CultureInfo.InvariantCulture);
            }

            if (fogNode != null)
            {
                // All six fog attributes are required; a missing one throws after the values
                // before it have already been written.
                ObjectLibrary.fogDensity = float.Parse(fogNode.Attributes["density"].Value, CultureInfo.InvariantCulture);
                ObjectLibrary.zMaxDepth = float.Parse(fogNode.Attributes["depth"].Value, CultureInfo.InvariantCulture);
                ObjectLibrary.fogColor[0] = float.Parse(fogNode.Attributes["red"].Value, CultureInfo.InvariantCulture);
                ObjectLibrary.fogColor[1] = float.Parse(fogNode.Attributes["green"].Value, CultureInfo.InvariantCulture);
                ObjectLibrary.fogColor[2] = float.Parse(fogNode.Attributes["blue"].Value, CultureInfo.InvariantCulture);
                ObjectLibrary.fogColor[3] = float.Parse(fogNode.Attributes["alpha"].Value, CultureInfo.InvariantCulture);
            }

            if (terrainNode != null)
            {
                // The terrain loads before the sky; LoadLevel later reads Terrain's map sizes and
                // collisionHeightData.
                this.terrain.LoadLevel(graphics, content, terrainNode);
            }

            if (skyNode != null)
            {
                this.skySphere.LoadLevel(graphics, content, skyNode);
            }

            // The shader is loaded even when the file has no terrain or sky element.
            this.effect = content.Load<Effect>(@"Shaders/ElementalGPU");
        }

        /// <summary>
        /// Load a level from an XML file.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="content"></param>
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Parsing only fills these slots; objects are built afterwards, so a file that fails
            // to parse stops the load before any prop, human or bot is touched.
            XmlNode musicNode = null;
            XmlNode propsNode = null;
            // Human ids 0-3 index this array directly; any other id or bad attribute fails the
            // whole load.
            XmlNode[] humanNodeList = new XmlNode[ElementalGame.MAX_HUMANS];
            // Indexed by bot id; a slot left null gives that bot a random start.
            XmlNode[] botNodeList = new XmlNode[ObjectLibrary.MAX_NUMBER_OF_BOTS];

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(currentLevelXmlFile);
                XmlNodeList nodeList = doc.ChildNodes;
                foreach (XmlNode node in nodeList)
                {
                    if (node.Name == "level")
                    {
                        this.levelName = node.Attributes["name"].Value;

                        XmlNodeList childList = node.ChildNodes;
                        foreach (XmlNode child in childList)
                        {
                            if (child.Name == "music")
                            {
                                musicNode = child;
                            }
                            else if (child.Name == "humans")
                            {
                                foreach (XmlNode nextChild in child.ChildNodes)
                                {
                                    try
                                    {
                                        // A bad id or a missing attribute fails LoadLevel, rather
                                        // than leave the props, bots and draw lists unbuilt.
                                        int index = int.Parse(nextChild.Attributes["id"].Value);
                                        // A repeated id keeps the last element; an id at or above
                                        // MAX_HUMANS throws.
                                        humanNodeList[index] = nextChild;
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }
                            else if (child.Name == "props")
                            {
                                propsNode = child;
                            }
                            else if (child.Name == "bots")
                            {
                                foreach (XmlNode nextChild in child.ChildNodes)
                                {
                                    try
                                    {
                                        int index = int.Parse(nextChild.Attributes["id"].Value);
                                        // A repeated id keeps the last element; ids at or above
                                        // GameFlow.numberOfBots are stored but never read below.
                                        botNodeList[index] = nextChild;
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            if (musicNode != null)
            {
                // Music is loaded before anything else in the level is built.
                Audio.LoadXML(musicNode);
            }

            // A new map for this level, sized by the terrain's vertex map; every placed human, bot
            // and later shot is added to it.
            lookupMap = new LookupMap(Terrain.vertexMapSize, Terrain.vertexMapSize);

            //***********************
            //LOAD PROPS FROM XML FILE
            //***********************
            if (propsNode != null)
            {
                // Prop definitions are read before propMap is allocated and before the props are
                // placed.
                this.propManager.LoadXML(content, modelManager, propsNode);
                this.propMap = new List<Prop>[Terrain.vertexMapSize, Terrain.vertexMapSize];
                this.propManager.LoadLevel(graphics, content, propsNode);

                //Initialize the 2D prop map.
                for (int i = 0; i < Terrain.vertexMapSize; i++)
                {
                    for (int j = 0; j < Terrain.vertexMapSize; j++)
                    {
                        this.propMap[i, j] = new List<Prop>();
                    }
                }
            }

            //******************************
            //LOAD HUMANS (& BOTS) FROM FILE
            //******************************     
            for (int i = 0; i < this.humans.Count; i++)
            {
                // Humans with no matching id in the file are not loaded for the level and not
                // added to lookupMap.
                if (humanNodeList[i] != null)
                {
                    // Start positions are fractions of the collision map; for example, 0.5 on a
                    // map of 256 gives cell 128. A fraction of 1.0 reads the last cell.
                    int humanX = (int)(Terrain.collisionMapSize * float.Parse(humanNodeList[i].Attributes["startx"].Value, CultureInfo.InvariantCulture));
                    // Z uses the same scaling as X; the clamp on the next line limits only the
                    // upper end of each index.
                    int humanZ = (int)(Terrain.collisionMapSize * float.Parse(humanNodeList[i].Attributes["startz"].Value, CultureInfo.InvariantCulture));
                    this.humans[i].spawnTerrainHeight = this.terrain.collisionHeightData[Math.Min(humanX, Terrain.collisionMapSize - 1), Math.Min(humanZ, Terrain.collisionMapSize - 1)];
                    this.humans[i].LoadLevel(graphics, content, humanNodeList[i]);
                    lookupMap.AddDynamic(this.humans[i].mass);
                }
            }

            // Replaces the bots built in LoadGame; each new bot loads its content again here.
            this.bots=new List<AI>();
            Random rnd = new Random();
            for (int i = 0; i < GameFlow.numberOfBots; i++)
            {
                int botX = 0;
                int botZ = 0;

                // File start points use the same fraction scaling as humans; for example, startx
                // 0.25 on a map of 256 gives cell 64.
                if (botNodeList[i] != null)
                {
                    botX = (int)(Terrain.collisionMapSize * float.Parse(botNodeList[i].Attributes["startx"].Value, CultureInfo.InvariantCulture));
                    botZ = (int)(Terrain.collisionMapSize * float.Parse(botNodeList[i].Attributes["startz"].Value, CultureInfo.InvariantCulture));
                }
                else //random
                {
                    // Random cells cover 0 to collisionMapSize - 1, since Random.Next excludes its
                    // upper bound.
                    botX = rnd.Next(0, Terrain.collisionMapSize);
                    botZ = rnd.Next(0, Terrain.collisionMapSize);
                }
                bots.Add(new AI(i + this.humans.Count));
                bots[i].LoadGame(graphics, content);
                this.bots[i].spawnTerrainHeight = this.terrain.collisionHeightData[Math.Min(botX, Terrain.collisionMapSize - 1), Math.Min(botZ, Terrain.collisionMapSize - 1)];
                // A bot with no element in the file receives a null node here.
                this.bots[i].LoadLevel(graphics, content, botNodeList[i]);
                this.bots[i].intelligence = GameFlow.botIntelligence;
                // Bots spawn BOT_SPAWN_HEIGHT units above the terrain height and fall to the ground.
                this.bots[i].SetSpawnPoint(new Vector3(botX, this.bots[i].spawnTerrainHeight + AI.BOT_SPAWN_HEIGHT, botZ));
                lookupMap.AddDynamic(this.bots[i].mass);
            }

            this.particleManager = new ParticleManager(content);

            // Every MAX_HUMANS slot gets a list, even past humans.Count, so drawList[i] exists for
            // any human index.
            this.drawList = new List<LinkedList<Mass>>(ElementalGame.MAX_HUMANS);

            for (int i = 0; i < ElementalGame.MAX_HUMANS; i++)
            {
                this.drawList.Add(new LinkedList<Mass>());
            }

            this.lastGetDrawList = new List<Vector3>(ElementalGame.MAX_HUMANS);

            for (int i = 0; i < humans.Count; i++)
            {
                this.lastGetDrawList.Add(humans[i].mass.currentPosition + Vector3.Zero);
            }
        }

        /// <summary>
        /// Asks lookupMap for the masses to draw around each living human's mass, writing into that
        /// human's list; a dead human's list is not touched.
        /// </summary>
        public void GetDrawObjects()
        {
            for (int i = 0; i < humans.Count; i++)
            {
                if (humans[i].IsAlive())
                {
                    ObjectLibrary.lookupMap.GetDrawObjects(humans[i].mass, this.drawList[i]);
                }
            }
        }

        /// <summary>
        /// Draws the terrain shadow, then the shadow of every mass in each human's draw list; a
        /// mass listed for two humans has its shadow drawn twice.
        /// </summary>
        public void DrawShadow(GraphicsDevice graphicsDevice)
        {
            this.terrain.DrawShadow(graphicsDevice, modelManager);
            for (int j = 0; j < humans.Count; j++)
            {
                foreach (Mass mass in this.drawList[j])
                {
                    if (mass.gameObjectPointer != null)
                    {
                        mass.gameObjectPointer.DrawShadow(graphicsDevice, modelManager);
                    }
                }
            }
        }

        /// <summary>
        /// Renders one human's view in this order: shader lights and fog, sky, terrain with that
        /// human's modification highlight, non-player masses from that human's draw list, other
        /// living humans, living bots with their shields, then every living human's shield.
        /// </summary>
        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, int currentPlayerIndex)
        {
            effect.Parameters["light0"].SetValue(lightInfo1);
            // With a single light source both shader lights carry lightInfo1.
            if (ElementalGame.singleLightSource)
            {
                effect.Parameters["light1"].SetValue(lightInfo1);
            }
            else
            {
                effect.Parameters["light1"].SetValue(lightInfo2);
            }
            effect.Parameters["fogColor"].SetValue(fogColor);
            effect.Parameters["fogDensity"].SetValue(fogDensity);
            effect.Parameters["zMaxDepth"].SetValue(zMaxDepth);
            // The shader receives the inverse of the view matrix, whose translation part is the
            // camera position.
            effect.Parameters["EyePostion"].SetValue(Matrix.Invert(matrixModelView));

            //Need this for shader
            BoundingFrustum viewFrustum;
            // Culling builds its own projection instead of using matrixProjection: a 45-degree
            // field of view, the viewport's aspect (1280 by 720 gives about 1.78), near 0.3 and
            // far 1000.
            Matrix projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)ElementalGame.viewportList[currentPlayerIndex].Width / ElementalGame.viewportList[currentPlayerIndex].Height,
                    0.3f, 1000f);
            viewFrustum = new BoundingFrustum(matrixModelView * projMatrix);

            //Draw the sky.
            this.skySphere.Draw(graphicsDevice, matrixModelView, matrixProjection, viewFrustum, modelManager);

            //Draw the terrain
            this.terrain.PlaneRayIntersectionPoint = this.humans[currentPlayerIndex].lookAtPoint;
            // The highlighted range is one twenty-fifth of the viewing human's particle mass
            // value.
            this.terrain.TerrainModRange = this.humans[currentPlayerIndex].particleMassValue / 25;
            this.terrain.LightUpTerrainMod = this.humans[currentPlayerIndex].terrainModEnabled;
            this.terrain.Draw(graphicsDevice, matrixModelView, matrixProjection, viewFrustum, modelManager);

            //Draw other objects.
            foreach (Mass mass in this.drawList[currentPlayerIndex])
            {
                // Player masses are skipped here because humans and bots are drawn in their own
                // loops below.
                if (mass.objectType != Mass.ObjectType.PLAYER)
                {
                    if (mass.gameObjectPointer != null) //only draw objects if they are in the drawlist of player
                    {
                        mass.gameObjectPointer.Draw(graphicsDevice, matrixModelView, matrixProjection, viewFrustum, modelManager);
                    }
                }
            }

            //Draw the humans
            foreach (Human alivehuman in this.humans)
            {
                // The viewing human is left out of their own view.
                if (alivehuman.IsAlive() && alivehuman != humans[currentPlayerIndex])
                {
                    alivehuman.Draw(graphicsDevice, matrixModelView, matrixProjection, viewFrustum, modelManager);
                }
            }

            //Draw the bots.
            foreach (AI aliveBot in this.bots)
            {
                if (aliveBot.IsAlive())
                {
                    aliveBot.Draw(graphicsDevice, matrixModelView, matrixProjection, viewFrustum, modelManager);
                    // Each bot's shield is drawn right after that bot, so before later bots and
                    // before any human.
                    aliveBot.DrawShield(matrixModelView, matrixProjection);
                }
            }
			
            //Draw the front shield after all character models are drawn in order to be effective.
            foreach (Human alivehuman in this.humans)
            {
                if (alivehuman.IsAlive())
                {
                    alivehuman.DrawShield(matrixModelView, matrixProjection);
                }
            }
        }

        /// <summary>
        /// Update the position and velocity of all objects in the object library.
        /// </summary>
        /// <param name="dt"></param>
        public void UpdatePosition(float dt)
        {
            // Terrain first, then the sky, then every dynamic mass in lookupMap, which includes
            // characters and shots.
            this.terrain.Update(this, dt);
            this.skySphere.Update(this, dt);
            lookupMap.UpdateDynamic(this, dt);
        }

        /// <summary>
        /// Creates a new particle with given parameters.
        /// </summary>
        /// <param name="playerID">the id value of the player casting the spell</param>
        /// <param name="type">whether this particle is a boulder, icicle or a wind</param>
        /// <param name="initialPosition">the starting point of the particle(besides the particle mass)</param>
        /// <param name="direction">the direction to shoot the particle</param>
        /// <param name="particleMassValue">the mass property of the particle</param>
        /// <param name="particleThermalValue">the energy property of the particle</param>
        public void Attack(int playerID, Particle.ParticleType type, Vector3 initialPosition, Vector3 direction,
            int particleMassValue, int particleThermalValue)
        {
            // Passed as the level node to the particle, whose LoadLevel does not read it.
            XmlNode node = null;

            // Each shot takes a fresh mass from the shared pool and advances the iterator. Once the
            // pool is used up, a shot takes a mass that was cleared for reuse, or is not fired when
            // every mass is in use.
            if (darkMatterIterator >= darkMatterCount || darkMatter[darkMatterIterator].gameObjectPointer != null)
                darkMatterIterator = darkMatter.FindIndex(mass => mass.gameObjectPointer == null);
            // FindIndex returns -1 when no mass is free; parking the iterator at darkMatterCount
            // makes the next shot search again.
            if (darkMatterIterator < 0)
            {
                darkMatterIterator = darkMatterCount;
                return;
            }
            // The Particle constructor claims the mass by pointing its gameObjectPointer at the
            // new particle.
            particle = new Particle(darkMatter[darkMatterIterator++]);
            particle.particleType = type;

            // LoadGame sets COR by particle type; the mass value it sets is overwritten further
            // down.
            particle.LoadGame(ElementalGame.graphics, ElementalGame.content);
            particle.LoadLevel(ElementalGame.graphics, ElementalGame.content, node);

            // The force uses the direction before it is normalized, so the vector's length scales
            // the push.
            particle.mass.AddForce(direction * DIRECT_ATTACK_FORCE);
            // Both positions lie ahead of the shooter along the same direction, 20 and 30
            // direction-lengths out.
            particle.mass.SetPosition(initialPosition + PARTICLE_START_DISTANCE * direction, initialPosition + 30 * direction);
            particle.mass.lastPosition = Vector3.Zero + initialPosition; //prevent particle from colliding with human on first frame

            particle._boundingSphere.Center = particle.mass.currentPosition;
            particle.ownerID = playerID; //don't allow the player to hurt himself
            particle.distanceTravelled = 0f;
            particle.waveRadius = 1f;
            // Normalize changes only this local copy, after the force and positions have already
            // used the original length.
            direction.Normalize();
            particle.mass.normalVector = Vector3.Zero + direction;
            particle.mass.isMoving = true;
            particle.hasCollided = -1; //prevent collision code from ignore the first frame of particle
            particle.hurtOwner = false; //prevent user from hurting themselves for a bit.
            particle.hurtOwnerTimer = Stopwatch.StartNew();
            particle.hasBeenShot = true;
            // The thermal value goes through integer arithmetic before the divide: 75 gives 1, 0
            // gives -1, and 37 gives (74 - 75) / 75, about -0.013.
            particle.mass.energy = ((particleThermalValue * 2) - 75) / 75f;
            if (particle.mass.energy != 0)
            {
                particle.mass.isChanging = true;
            }
            // A mass value of 50 gives scale 25 and mass 2; a value of 25 gives mass 1, which the
            // next check raises to 1.5.
            particle.mass.scale = particleMassValue / 2f;
            particle.mass.mass = particleMassValue / 25f;
            if (particle.mass.mass < 1.5f)
            {
                particle.mass.mass = 1.5f;
            }

            // The collision sphere radius matches the drawn scale.
            particle._boundingSphere.Radius = particle.mass.scale;

            // The mass is positioned in the map before it is registered as dynamic.
            lookupMap.SetPosition(particle.mass);
            lookupMap.AddDynamic(particle.mass);
        }
    }
}
