/*
 * Turns one player's controller input into movement, mana and health bookkeeping, elemental
 * attacks, shields, terrain edits and particle energy changes, and draws the character, its shadow
 * pass and its shield. Setup runs in order: the constructor attaches the Mass, LoadGame sets
 * physics values, creates the fire-rate stopwatch and takes a collision sensor, LoadLevel loads
 * the model, effect, textures and sound cues, and SpawnPlayer places the player and fills health
 * and mana. Each frame Update calls UpdateController, which reads the controllerInput struct
 * filled elsewhere, then advances the Mass and moves the sensor ahead of it. The LookAt methods
 * march a ray along the facing vector and leave what they hit in targetObject, which
 * UpdateController and StateChange read. All drawing goes through the one Effect that LoadLevel
 * attaches to every mesh part, so each draw method sets its own technique and parameters before
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml;
using Microsoft.Xna.Framework.Audio;


namespace ElementalGame
{
    public class Player : GameObject
    {
        /// <summary>
        /// Cap on velocity length applied at the end of UpdateController; it is static and
        /// writable, so changing it affects every player.
        /// </summary>
        public static float MAX_VELOCITY = 400;

        /// <summary>
        /// RGBA diffuse in 0..1 sent to the shader as coreMaterialDiffuse; Draw overwrites the
        /// alpha from health each time it draws, so only the RGB set through the SetDiffuse methods
        /// persists.
        /// </summary>
        protected float[] materialDiffuse = { 0.7f, 0.7f, 0.7f, 1.0f };
        protected float[] materialSpecular = { 0.1f, 0.1f, 0.1f, 1.0f };

        // Used for Mana Regeneration
        protected int MANNA_INCREMENT_RATE = 1000;
        /// <summary>
        /// Measures time since the last regeneration tick against MANNA_INCREMENT_RATE in
        /// milliseconds; LoadLevel and SpawnPlayer replace it with a freshly started stopwatch.
        /// </summary>
        protected Stopwatch mannaIncrement = new Stopwatch();

        // How fast players may walk/run around the game world in all directions.
        protected float playerSpeedOnTheGround = 3000f;
        /// <summary>
        /// Stick values from playerMotion are multiplied by one of these two speeds, chosen by
        /// CheckPlayerOnTerrain, before Move and Strafe.
        /// </summary>
        protected float playerSpeedInTheAir = 1000.0f;

        /// <summary>
        /// The jump force is this times 200, so 96000 upward, added on every frame the jump flag is
        /// set.
        /// </summary>
        protected float JUMP_CONSTANT = 480f;
        /// <summary>
        /// Used as the number of ray steps in the LookAt methods, so the reach is 200 times the
        /// length of the Mass normalVector.
        /// </summary>
        public const float terrainModRange = 200f;
        /// <summary>
        /// Only half of it, 20 by integer division, is added to the terrain height in
        /// CheckPlayerOnTerrain.
        /// </summary>
        public const int DEFAULT_PLAYER_HEIGHT = 40;
        /// <summary>
        /// Caps how far ahead of the player Update places the collision sensor.
        /// </summary>
        public const int MAX_SENSOR_DISTANCE = 50;

        // Manna Cost for each possible command
        protected const float ATTACK_MANNA_COST = 0.5f;
        /// <summary>
        /// Charged on every UpdateController call while defending, not per second, and also scales
        /// the terrain-mod cost by elementUse.
        /// </summary>
        public const float SHIELD_MANNA_COST = 0.1f;
        /// <summary>
        /// Charged when a jump is pressed while CheckPlayerOnTerrain reports the player above the
        /// ground band.
        /// </summary>
        public const float JUMP_MANNA_COST = 2.0f;

        // Rates of manna gain/loss (Attacking/taking damage does not follow normal rates)
        public const float SHIELD_MANNA_GAIN = 1.0f;    // Per Second
        
        // Damage profile for variations in damage
        public const float DIRECT_HEALTH_LOSS = 1.0f;
        public const float AREA_HEALTH_LOSS = 0.05f;
        /// <summary>
        /// Multiplied by Mass.fallingDamageMultiplier and subtracted from health in
        /// UpdateController.
        /// </summary>
        public const float FALLING_HEALTH_LOSS = 2.0f;

        /// <summary>
        /// Per-frame input snapshot written by the controller code and consumed by
        /// UpdateController; fields keep their values until written again, so a held value repeats
        /// each frame.
        /// </summary>
        public struct ControllerInput
        {
            public Vector2 playerRotation;
            public Vector2 playerMotion;

            /// <summary>
            /// Non-zero elementUse gates every attack, shield and terrain-mod action; its sign is
            /// passed to ModifyTerrain and its magnitude sets the terrain-mod cost.
            /// </summary>
            public float elementUse;
            public float attackAmount;
            public float defendAmount;
            public bool terrainModToggle;
            public bool jump;
            /// <summary>
            /// Uses GameController.ElementalMode, a separate enum from Player.ElementalMode;
            /// UpdateController maps it case by case.
            /// </summary>
            public GameController.ElementalMode modeSwitch;
            public GameController.AttackMode attackMode;
            public bool manualOverride;

            /// <summary>
            /// Resets every field except attackMode, which keeps its previous value.
            /// </summary>
            public void init()
            {
                playerRotation = Vector2.Zero;
                playerMotion = Vector2.Zero;
                elementUse = 0;
                attackAmount = 0;
                defendAmount = 0;
                terrainModToggle = false;
                jump = false;
                modeSwitch = GameController.ElementalMode.NONE;
                manualOverride = false;

                massChangeDelta = 0;
                thermalChangeDelta = 0;
            }

            /// <summary>
            /// Added to particleMassValue and particleThermalValue each frame before they are
            /// clamped.
            /// </summary>
            public int massChangeDelta;
            public int thermalChangeDelta;
        }

        /// <summary>
        /// Built in LoadGame from the next shared dark-matter Mass; Update moves it ahead of the
        /// player along the velocity.
        /// </summary>
        public Sensor collisionSensor;

        //********************************************************

        public enum PlayerState { ATTACK, SHIELD, NORMAL };
        public enum ShieldType { 
            EARTH_SHIELD, 
            FIRE_SHIELD, 
            WATER_SHIELD, 
            WIND_SHIELD, 
            NO_SHIELD }

        /// <summary>
        /// ATTACK is set by a successful Attack, SHIELD while defending with a mode selected,
        /// NORMAL when elementUse is zero.
        /// </summary>
        public PlayerState currentState = PlayerState.NORMAL;
        /// <summary>
        /// Chosen from lastModeSelected while defending; DrawShield picks textureList index 2 to 5
        /// from it and draws nothing for NO_SHIELD.
        /// </summary>
        public ShieldType activeShield;

        public enum CharacterType { SEPTASOUL1, SEPTASOUL2, SEPTASOUL3, SEPTASOUL4 }

        public CharacterType characterType;
        
        /// <summary>
        /// After LoadLevel and after any mode switch exactly one of these is true; UpdateController
        /// tests them in earth, fire, water, air order to pick the attack.
        /// </summary>
        protected bool fireElementSelected,
                       waterElementSelected,
                       earthElementSelected,
                       airElementSelected;
        public bool terrainModEnabled;
        public List<HitWhere> hitWhere = new List<HitWhere>();

        /// <summary>
        /// Created in LoadGame and restarted in LoadLevel and SpawnPlayer; Attack fires only after
        /// more than RATE_OF_FIRE milliseconds have passed, then restarts it.
        /// </summary>
        protected Stopwatch RateOfFire;
        protected float RATE_OF_FIRE = 500;

        protected Model eyesModel;
        protected Model shieldModel;

        /// <summary>
        /// Result of the most recent LookAtObject or LookAtTerrainPoint call; NONE when the ray hit
        /// nothing.
        /// </summary>
        private Mass.ObjectType targetObject;

        // Used for dodge/block positioning
        public Vector3 lookAtPoint = new Vector3();

        public float spawnTerrainHeight = 0;

        public enum ElementalMode { EARTH_MODE, FIRE_MODE, WATER_MODE, WIND_MODE, NONE, };
        /// <summary>
        /// Mirrors the selected element flag and decides the shield type; LoadLevel resets it to
        /// EARTH_MODE.
        /// </summary>
        public ElementalMode lastModeSelected = ElementalMode.NONE;

        // Sounds

        protected Cue earthAttack;
        protected Cue waterAttack;
        protected Cue airAttack;

        public ControllerInput controllerInput = new ControllerInput();
        public bool controlsInverted = false;

        // Scoring variables
        public int playerIndex;
        /// <summary>
        /// health and manna are held in 0..100 by ChangeHealth and ChangeManna; LoadGame sets both
        /// to 0, so the player counts as dead and is not drawn until SpawnPlayer sets them to 100.
        /// </summary>
        public float health;
        public float manna;
        public int kills;
        /// <summary>
        /// -1 means no killer; a fatal fall stores the player's own index.
        /// </summary>
        public int killedBy = -1;

        // Particle Values
        public int particleMassValue = 1;
        /// <summary>
        /// Clamped each frame to 1..100 for mass and 0..100 for thermal; they scale attack cost,
        /// terrain-mod strength and the energy change in StateChange.
        /// </summary>
        public int particleThermalValue = 1;

        //---------------------------

        public enum HitWhere { LEFT, RIGHT, UP, DOWN };

        private Human metaHuman;

        private int _id;
        public Mass _mass;
        private Model _model;
        private Effect _effect;
        private BasicEffect _basicEffect;
        public BoundingSphere _boundingSphere;
        private string _objectModelName;

        /// <summary>
        /// Rebuilt as scale, rotation, translation by each draw method before use.
        /// </summary>
        private Matrix _matrix = new Matrix();
        private List<Texture2D> _textureList = new List<Texture2D>();

        public Vector3 spawnPosition = new Vector3();

        /// <summary>
        /// Holds the particle owner found by the last StateChange and is kept between calls.
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// Leaves mass null; LoadGame and the other loaders dereference it, so a playable instance
        /// needs the other constructor.
        /// </summary>
        public Player() { }

        // Sets the player index for the player and the dark matter.
        // Setup for the dark matter will follow in the loop.
        public Player(int playerNumber, Mass darkMass)
        {
            // Setup the dark matter
            mass = darkMass;
            // playerIndex is passed to ObjectLibrary.Attack with each shot and stored in killedBy
            // on a fatal fall.
            playerIndex = playerNumber;
        }

        // Load if it's first time playing
        public virtual void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            // The Mass gets a fixed mass of 10, low static and higher dynamic friction and a
            // restitution just below 1.
            mass.velocity = new Vector3(0, 0, 0);
            mass.mass = 10;

            mass.staticFrictionCoefficient = .01f;
            mass.dynamicFrictionCoefficient = .3f;
            mass.COR = .99999f;
            mass.objectHeight = 35;
            _boundingSphere.Center = new Vector3(10, 20, 10);
            _boundingSphere.Radius = 10;
            activeShield = ShieldType.NO_SHIELD;
            characterType = CharacterType.SEPTASOUL1;
            controllerInput.manualOverride = false;

            // Weapon variables
            RateOfFire = new Stopwatch();

            // Zero health makes IsAlive false, so the draw methods skip this player until
            // SpawnPlayer.
            health = 0;
            manna = 0;

            terrainModEnabled = false;

            // The post-increment consumes one entry of the shared static dark-matter pool per
            // call, so calling LoadGame twice takes two entries.
            collisionSensor = new Sensor(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]);
            collisionSensor.playerPointer = this;
        }

        // Called any time to load model configurations (2 characters for shadow mapping)
        public void LoadXML(ContentManager content, ModelManager modelManager, XmlNode node)
        {
            // Registers the same model three times and the same texture twice under the name
            // Player in the model manager.
            effect = content.Load<Effect>("Shaders/ElementalGPU");

            // Model Changes
            modelManager.AddNewModel("Player",
                content.Load<Model>("_models/adams"),
                content.Load<Model>("_models/adams"),
                content.Load<Model>("_models/adams"),
                content.Load<Texture2D>("_textures/adams"),
                content.Load<Texture2D>("_textures/adams"),
                effect);
        }

        // Load resources
        public virtual void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            // This same effect object is attached below to every mesh part of both the body and
            // the shield model.
            effect = content.Load<Effect>("Shaders/ElementalGPU");

            model = content.Load<Model>("_models/ss2");
            
            // DrawShield reads shield textures at fixed indices 2 to 5, so without clearing, a
            // second LoadLevel would append after the old entries and those indices would keep
            // pointing at textures from the earlier load.
            textureList.Clear(); // Must be cleared!

            // Index 0 is the body texture and index 1 the bump map; LoadPlayer replaces these two
            // later.
            textureList.Add(content.Load<Texture2D>("_textures/adams"));
            textureList.Add(content.Load<Texture2D>("_textures/adams"));

            shieldModel = content.Load<Model>("_models/boulderHighPoly");

            // Load shield textures.
            textureList.Add(content.Load<Texture2D>("_textures/EarthActiveShield"));
            // Earth at index 2, then Fire, Water and Air at 3 to 5; this order must match the
            // fixed indices in DrawShield.
            textureList.Add(content.Load<Texture2D>("_textures/FireActiveShield"));
            textureList.Add(content.Load<Texture2D>("_textures/WaterActiveShield"));
            textureList.Add(content.Load<Texture2D>("_textures/AirActiveShield"));

            // Assign Model
            foreach (ModelMesh mesh in model.Meshes)
                for (int parts = 0; parts < mesh.MeshParts.Count; ++parts)
                    mesh.MeshParts[parts].Effect = effect;

            // Parameters set on effect in the draw methods reach both models only because their
            // mesh parts share this object.
            foreach (ModelMesh mesh in shieldModel.Meshes)
                for (int parts = 0; parts < mesh.MeshParts.Count; ++parts)
                    mesh.MeshParts[parts].Effect = effect;

            #region Player Movement Sounds
            //Attack Sounds
            earthAttack = Audio.GetCue("EarthBurst");
            // StopSoundsAsAuthored reads IsPlaying on all three cues without null checks, so they
            // must be assigned before UpdateController runs.
            waterAttack = Audio.GetCue("WaterBurst");
            airAttack = Audio.GetCue("AirBurst");
            #endregion

            // RateOfFire is created in LoadGame, so LoadGame must run before LoadLevel.
            RateOfFire.Reset();
            RateOfFire.Start();

            // A fresh stopwatch restarts the one-second regeneration timer.
            mannaIncrement = new Stopwatch();
            mannaIncrement.Start();

            // Reset player data (level/elements)
            kills = 0;
            killedBy = -1;

            // Only a living player is entered in the shared lookup map here; SpawnPlayer enters a
            // newly spawned one.
            if (health > 0)
                ObjectLibrary.lookupMap.SetPosition(mass);

            terrainModEnabled = false;
            earthElementSelected = true;
            fireElementSelected = false;
            waterElementSelected = false;
            airElementSelected = false;
            lastModeSelected = ElementalMode.EARTH_MODE;
        }

        public void LoadPlayer(GraphicsDeviceManager graphics, ContentManager content, string texFile, string bumpFile)
        {
            // Requires LoadLevel first, since it overwrites indices 0 and 1 that LoadLevel
            // created.
            textureList[0] = content.Load<Texture2D>(texFile);
            textureList[1] = content.Load<Texture2D>(bumpFile);
        }

        //Will check the terrain position against player position to see if player is on the terrain or not
        protected bool CheckPlayerOnTerrain(ObjectLibrary objectLibrary)
        {
            // The truncated position indexes the collision height map; indices are clamped into
            // 1..collisionMapSize-1, so row and column 0 are never read.
            int xIndex = (int)mass.currentPosition.X;
            int zIndex = (int)mass.currentPosition.Z;
            if (xIndex <= 0)
                xIndex = 1;
            if (zIndex <= 0)
                zIndex = 1;
            if (xIndex >= Terrain.collisionMapSize)
                xIndex = Terrain.collisionMapSize - 1;
            if (zIndex >= Terrain.collisionMapSize)
                zIndex = Terrain.collisionMapSize - 1;

            float terrainHeight = objectLibrary.terrain.collisionHeightData[xIndex, zIndex];
            // The ground band is terrain height plus 20. Example: terrain 50 and Y 75 gives 70 -
            // 75 < 0, so false (airborne); Y 65 gives true, as does any Y below the terrain.
            float playerHeight = terrainHeight + DEFAULT_PLAYER_HEIGHT / 2;
            if (playerHeight - mass.currentPosition.Y < 0)
                return false;
            return true;
        }
        
        // Called first in player update
        public void UpdateController(ObjectLibrary objectLibrary, float dt)
        {
            // Reset each frame; stays zero unless terrain mod is enabled below.
            lookAtPoint = new Vector3(0, 0, 0);

            // Regeneration is tied to the stopwatch, not to dt. About once per second (1000 ms)
            // mana rises by 2 units, and is capped at 100 by ChangeManna.
            if (mannaIncrement.ElapsedMilliseconds >= MANNA_INCREMENT_RATE)
            {
                // Restarting from zero drops any overshoot: a check at 1030 ms starts the next
                // interval from 0, not from 30 ms.
                mannaIncrement.Reset();
                mannaIncrement.Start();


                ChangeManna(2.0f);
            }

            // Update Fall Damage
            if (mass.fallingDamageMultiplier != 0)
            {
                // Example: a multiplier of 3 subtracts 6 health; the multiplier is zeroed so the
                // damage applies once.
                this.ChangeHealth(-mass.fallingDamageMultiplier * FALLING_HEALTH_LOSS);
                mass.fallingDamageMultiplier = 0;

                // A fatal fall credits the death to the player's own index.
                if (!IsAlive())
                    killedBy = this.playerIndex;
            }

            // Update particle values
            particleMassValue += controllerInput.massChangeDelta;
            // Deltas apply every frame, so a held delta keeps stepping the values until the clamps
            // below stop it.
            particleThermalValue += controllerInput.thermalChangeDelta;

            // Make sure particle values stay within bounds for both mass and thermal.
            if (particleMassValue < 1)
                particleMassValue = 1;
            else if (particleMassValue > 100)
                particleMassValue = 100;

            // Thermal may reach 0 while mass stops at 1, so the attack cost computed from their
            // sum stays above zero.
            if (particleThermalValue < 0)
                particleThermalValue = 0;
            else if (particleThermalValue > 100)
                particleThermalValue = 100;

            // Process rotation
            if (controllerInput.playerRotation != Vector2.Zero)
            {
                // Only the vertical component is negated when inverted; Rotate takes the Y
                // component first and the X component second.
                if (controlsInverted)
                    mass.Rotate(-controllerInput.playerRotation.Y, controllerInput.playerRotation.X);
                else
                    mass.Rotate(controllerInput.playerRotation.Y, controllerInput.playerRotation.X);
            }


            // Process motion
            if (controllerInput.playerMotion != Vector2.Zero)
            {
                // Player is on the ground.  Let him move at normal speed.
                if (CheckPlayerOnTerrain(objectLibrary))
                {
                    // Stick Y drives Move and stick X drives Strafe; ground speed is three times
                    // air speed.
                    mass.Move(controllerInput.playerMotion.Y * playerSpeedOnTheGround);
                    mass.Strafe(controllerInput.playerMotion.X * playerSpeedOnTheGround);
                }
                // Player is in air.  Drop speed, as Player is midair.
                else
                {
                    mass.Move(controllerInput.playerMotion.Y * playerSpeedInTheAir);
                    mass.Strafe(controllerInput.playerMotion.X * playerSpeedInTheAir);
                }
            }

            // Process Elemental Effects
            if (terrainModEnabled)
            {
                // Also sets targetObject, which the terrain-mod branch below reads; the returned X
                // and Z are divided by terrainScaleFactor.
                lookAtPoint = LookAtTerrainPoint(objectLibrary, mass);

                // LookAtTerrainPoint signals a miss by leaving X at -1.
                if (lookAtPoint.X < 0)
                {
                    lookAtPoint = new Vector3(0, 500, 0);
                }
            }

            // Any non-zero elementUse enters this branch; with manna at 0.5 or less, shield and
            // state keep their previous values.
            if (controllerInput.elementUse != 0)
            {
                if (manna > .5f)
                {
                    if (controllerInput.attackMode == GameController.AttackMode.TERRAIN_MOD)
                    {
                        // Cost is abs(elementUse) * 0.1 per frame, charged whether or not the ray
                        // landed on terrain. Example: elementUse -0.8 costs 0.08.
                        ChangeManna(-Math.Abs(controllerInput.elementUse) * SHIELD_MANNA_COST);
                        //If LookatObject (object = Terrain)
                        if (targetObject == Mass.ObjectType.TERRAIN)
                        {
                            Audio.TerrainMod();
                            // Integer division maps particleMassValue 1..100 to 0..4; for example
                            // 60 / 25 = 2.
                            int newValue = particleMassValue / 25;
                            objectLibrary.terrain.ModifyTerrain(controllerInput.elementUse, lookAtPoint, newValue);
                        }
                        StopSoundsAsAuthored();
                    }
                    else
                    {

                        // Attack needs a positive attackAmount and no defend input; manna is
                        // checked again here.
                        if ((controllerInput.attackAmount > 0 && manna > 0.5f) && controllerInput.defendAmount == 0)
                        {
                            if (earthElementSelected)
                            {
                                Attack(Particle.ParticleType.Earth, objectLibrary);
                            }
                            else if (fireElementSelected)
                            {
                                // Fire spawns no particle: it changes the energy of the particle
                                // the player looks at.
                                StateChange(objectLibrary, controllerInput.elementUse);
                                StopSoundsAsAuthored();
                            }
                            else if (waterElementSelected)
                            {
                                Attack(Particle.ParticleType.Water, objectLibrary);
                            }
                            else if (airElementSelected)
                            {
                                Attack(Particle.ParticleType.Air, objectLibrary);
                            }
                        }

                        // DEFENSE
                        if (controllerInput.defendAmount > 0 && manna > SHIELD_MANNA_COST)
                        {
                            // The 0.1 shield cost is charged each frame the shield is held with a
                            // mode selected.
                            if (lastModeSelected != ElementalMode.NONE)
                            {
                                ChangeManna(-SHIELD_MANNA_COST);
                                currentState = PlayerState.SHIELD;
                            }

                            // Maps each elemental mode to the matching shield; DrawShield then
                            // picks the texture from activeShield.
                            switch (lastModeSelected)
                            {
                                case ElementalMode.WIND_MODE:
                                    activeShield = ShieldType.WIND_SHIELD;
                                    break;
                                case ElementalMode.EARTH_MODE:
                                    activeShield = ShieldType.EARTH_SHIELD;
                                    break;
                                case ElementalMode.WATER_MODE:
                                    activeShield = ShieldType.WATER_SHIELD;
                                    break;
                                case ElementalMode.FIRE_MODE:
                                    activeShield = ShieldType.FIRE_SHIELD;
                                    break;
                                case ElementalMode.NONE:
                                    activeShield = ShieldType.NO_SHIELD;
                                    break;
                            }
                        }
                        else
                        {
                            // NO ELEMENTAL EFFECTS
                            activeShield = ShieldType.NO_SHIELD;
                        }
                    }
                }
            }
            else
            {
                // NO ELEMENTAL EFFECTS
                activeShield = ShieldType.NO_SHIELD;
                // Releasing elementUse returns to NORMAL and lets attack sounds fade as authored.
                currentState = PlayerState.NORMAL;
                StopSoundsAsAuthored();
            }

            // JUMP
            if (controllerInput.jump == true)
            {
                // The force is applied even in midair, and a jump off the ground is charged mana.
                mass.AddForce(new Vector3(0, JUMP_CONSTANT * 200, 0));
                // Airborne here means more than 20 units above the terrain, per
                // CheckPlayerOnTerrain.
                if (CheckPlayerOnTerrain(objectLibrary) == false)
                {
                    ChangeManna(-JUMP_MANNA_COST);
                }
            }
            
            // MODE SWITCH
            if (controllerInput.modeSwitch != GameController.ElementalMode.NONE)
            {
                // Each case sets one selected flag, clears the other three and records the
                // matching Player.ElementalMode, keeping exactly one element selected.
                switch (controllerInput.modeSwitch)
                {
                    case GameController.ElementalMode.WIND_MODE:
                        airElementSelected = true;
                        if (airElementSelected == true)
                        {
                            earthElementSelected = false;
                            waterElementSelected = false;
                            fireElementSelected = false;
                            lastModeSelected = ElementalMode.WIND_MODE;
                        } else
                        {
                            lastModeSelected = ElementalMode.NONE;
                        }
                        break;

                    case GameController.ElementalMode.EARTH_MODE:
                        earthElementSelected = true;
                        if (earthElementSelected == true)
                        {
                            airElementSelected = false;
                            waterElementSelected = false;
                            fireElementSelected = false;
                            lastModeSelected = ElementalMode.EARTH_MODE;
                        } else
                        {
                            lastModeSelected = ElementalMode.NONE;
                        }
                            break;

                    case GameController.ElementalMode.FIRE_MODE:
                        fireElementSelected = true;
                        airElementSelected = false;
                        waterElementSelected = false;
                        earthElementSelected = false;

                        if (fireElementSelected == true)
                        {
                            lastModeSelected = ElementalMode.FIRE_MODE;
                        } else
                        {
                            lastModeSelected = ElementalMode.NONE;
                        }

                            break;

                    case GameController.ElementalMode.WATER_MODE:
                        waterElementSelected = true;
                        if (waterElementSelected == true)
                        {
                            earthElementSelected = false;
                            airElementSelected = false;
                            fireElementSelected = false;
                            lastModeSelected = ElementalMode.WATER_MODE;
                        }
                        else
                        {
                            lastModeSelected = ElementalMode.NONE;
                        }

                            break;
                }
            }

            // Velocity Optimization
            if (mass.velocity.Length() > MAX_VELOCITY)
            {
                // Only motion dominated by a horizontal component is capped. Example: (500, 100,
                // 0) has length about 510 and abs(Y) < abs(X), so it becomes about (392, 78, 0)
                // with length 400; (300, -500, 0) is longer than 400 but Y is largest, so a fall
                // is not slowed.
                if (Math.Abs(mass.velocity.Y) < Math.Abs(mass.velocity.X) || Math.Abs(mass.velocity.Y) < Math.Abs(mass.velocity.Z))
                {
                    mass.velocity.Normalize();
                    mass.velocity = mass.velocity * MAX_VELOCITY;
                }
            }
        }

        // Update player stats and game data
        public virtual void Update(ObjectLibrary objectLibrary, float dt)
        {
            // Process Controller Input
            UpdateController(objectLibrary, dt);

            // Integration runs after input so this frame's forces, moves and rotation take effect
            // now.
            mass.UpdatePosition(dt);

            mass.isMoving = true;

            _boundingSphere.Center = mass.currentPosition;

            // This is for collision detection.
            Vector3 mod = mass.velocity + Vector3.Zero;
            // Vector3 is a value type, so mod is a copy and normalizing it leaves mass.velocity
            // unchanged. Example: velocity (0, 0, 200) is cut to (0, 0, 50).
            if (mod.Length() > MAX_SENSOR_DISTANCE)
            {
                mod.Normalize();
                mod *= MAX_SENSOR_DISTANCE;
            }
            // With that example the sensor receives position + (0, 0, 50) and position + (0, 0,
            // 75).
            collisionSensor.mass.SetPosition(mass.currentPosition + mod, mass.currentPosition + mod * 1.5f);

            // Any negative health is floored to 0, which keeps IsAlive false.
            if (health <= 0)
                health = 0;
        }

        // Draw Shadow Mapt using basic lighting
        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
            // Dead players cast no shadow.
            if (!IsAlive())
                return;

            matrix = Matrix.CreateScale(mass.scale) *
                           Matrix.CreateFromQuaternion(mass.currentRotation) *
                           Matrix.CreateTranslation(mass.currentPosition);

            // Only the LightWorldViewProj1 transform is set for this pass, built from
            // Renderer.lightView.
            effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView * Renderer.lightProj);

            // Render model to light sources.
            foreach (ModelMesh mesh in model.Meshes)
            {
                // mesh.Effects holds the shared effect assigned in LoadLevel, so this technique
                // stays in place until a later draw sets its own.
                foreach (Effect meshPart in mesh.Effects)
                {
                    // Within the meshPart, change effect to shadowing.
                    meshPart.CurrentTechnique = effect.Techniques["ShadowMap"];
                }

                mesh.Draw();
            }
        }

        // Drawing player for fight screen
        public void DrawPlayerDemo(Matrix matrixModelView, Matrix matrixProjection)
        {
            // The demo view draws with no alive check and an identity world, using the caller's
            // matrices directly.
            effect.Parameters["modelTexture1"].SetValue(textureList[0]);
            effect.Parameters["bumpTexture1"].SetValue(textureList[1]);
            effect.Parameters["coreShininess"].SetValue(7000f);

            effect.Parameters["WorldViewProj"].SetValue(matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(Matrix.Identity);

            // 255 gives alpha 1.0, undoing any health-based alpha left by Draw.
            SetDiffuseAlpha(255);

            effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect meshPart in mesh.Effects)
                {
                    meshPart.CurrentTechnique = effect.Techniques["BasicLightingNoShadowsShaderMain"];
                }

                mesh.Draw();
            }
        }

        // Draw Player
        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager)
        {
            if (!IsAlive())
                return;

            matrix = Matrix.CreateScale(mass.scale) *
                               Matrix.CreateFromQuaternion(mass.currentRotation) *
                               Matrix.CreateTranslation(mass.currentPosition);
            
            // energy level
            SetDiffuseAlpha((int)(health / 100 * 235) + 20  );

            // The alpha just set maps health 0..100 to 20..255: health 50 gives (int)117.5 = 117,
            // plus 20 = 137, about 0.54 after SetDiffuseAlpha.
            effect.Parameters["modelTexture1"].SetValue(textureList[0]);
            // Index 1 holds the bump map.
            effect.Parameters["bumpTexture1"].SetValue(textureList[1]);

            // Two light transforms feed the two shadow maps; matrix already holds this frame's
            // world transform.
            effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView1 * Renderer.lightProj);
            effect.Parameters["LightWorldViewProj2"].SetValue(matrix * Renderer.lightView2 * Renderer.lightProj);

            effect.Parameters["WorldViewProj"].SetValue(matrix * matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(matrix);

            effect.Parameters["coreShininess"].SetValue(7000f);
            effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect meshPart in mesh.Effects)
                {
                    meshPart.CurrentTechnique = effect.Techniques["BasicLightingShaderMain"];
                }

                mesh.Draw();
            }
        }

        // Draw shield
        public void DrawShield(Matrix matrixModelView, Matrix matrixProjection)
        {   
            // The shield gets its own white diffuse, so the health-based alpha does not fade it.
            if (activeShield != ShieldType.NO_SHIELD)
            {
                // Shield scale is twice the bounding radius, 20 with the radius of 10 set at
                // spawn.
                matrix = Matrix.CreateScale(boundingSphere.Radius * 2f) *
                               Matrix.CreateFromQuaternion(mass.currentRotation) *
                               Matrix.CreateTranslation(mass.currentPosition);

                float[] color = {1f, 1f, 1f, 1f};

                effect.Parameters["WorldViewProj"].SetValue(matrix * matrixModelView * matrixProjection);
                effect.Parameters["World"].SetValue(matrix);
                effect.Parameters["coreMaterialDiffuse"].SetValue(color);
                
                // Indices 2 to 5 follow the order in which LoadLevel added the shield textures.
                switch (activeShield)
                {
                    case ShieldType.EARTH_SHIELD:
                        effect.Parameters["modelTexture1"].SetValue(textureList[2]);
                        break;
                    case ShieldType.FIRE_SHIELD:
                        effect.Parameters["modelTexture1"].SetValue(textureList[3]);
                        break;
                    case ShieldType.WATER_SHIELD:
                        effect.Parameters["modelTexture1"].SetValue(textureList[4]);
                        break;
                    case ShieldType.WIND_SHIELD:
                        effect.Parameters["modelTexture1"].SetValue(textureList[5]);
                        break;
                }

                foreach (ModelMesh mesh in shieldModel.Meshes)
                {
                    foreach (Effect meshPart in mesh.Effects)
                        meshPart.CurrentTechnique = effect.Techniques["ShieldShaderMain"];

                    // Draw the model.
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Stores the spawn point and places the Mass there; the second SetPosition argument is the
        /// map center at height 0.
        /// </summary>
        public void SetSpawnPoint(Vector3 spawn)
        {
            spawnPosition = Vector3.Zero + spawn;
            mass.SetPosition(spawnPosition, new Vector3(Terrain.collisionMapSize/2, 0, Terrain.collisionMapSize/2));
        }

        public void SpawnPlayer()
        {
            // The Mass is removed from its previous and current lookup-map cells before moving and
            // re-entered at the end, so the map does not keep its old cell entry.
            ObjectLibrary.lookupMap.RemoveLast(mass);
            ObjectLibrary.lookupMap.RemoveCurrent(mass);
            mass.velocity = new Vector3(0, 0, 0);
            mass.SetPosition(spawnPosition, new Vector3(Terrain.collisionMapSize / 2, 0, Terrain.collisionMapSize / 2));

            // The sphere center uses a fixed height of 20 rather than the spawn Y.
            _boundingSphere.Center = new Vector3(spawnPosition.X, 20, spawnPosition.Z);

            _boundingSphere.Radius = 10;

            // Full health and manna make IsAlive true again, so drawing resumes.
            health = 100;
            manna = 100;

            killedBy = -1;

            activeShield = ShieldType.NO_SHIELD;

            // Cooldown and regeneration timers restart from zero on each spawn; kills are left as
            // they are.
            RateOfFire.Reset();
            RateOfFire.Start();

            mannaIncrement = new Stopwatch();
            mannaIncrement.Start();

            ObjectLibrary.lookupMap.SetPosition(mass);
        }

        public void SetDiffuseRed(int red)
        {
            // The channel takes 0..255 and stores it as 0..1; for example 128 becomes about 0.502.
            materialDiffuse[0] = red / 255.0f;
        }

        public void SetDiffuseGreen(int green)
        {
            materialDiffuse[1] = green / 255.0f;
        }

        public void SetDiffuseBlue(int blue)
        {
            materialDiffuse[2] = blue / 255.0f;
        }

        public void SetDiffuseAlpha(int alpha)
        {
            materialDiffuse[3] = alpha / 255.0f;
        }

        public float[] GetDiffuseColor()
        {
            // Returns the array itself, so writes by the caller change the material directly.
            return materialDiffuse;
        }

        public void SetDiffuseColor(float[] color)
        {
            // Copies the first four entries; color needs at least four elements.
            materialDiffuse[0] = color[0];
            materialDiffuse[1] = color[1];
            materialDiffuse[2] = color[2];
            materialDiffuse[3] = color[3];
        }

        // This function will look for an object in the direction the player if facing
        // This function will return the mass and position of the object.
        public Vector3 LookAtObject(ObjectLibrary objectLibrary, Mass mass, bool checkEverything)
        {
            // vec2 starts at (-1, -1, -1), which is returned as the miss value; callers test X <
            // 0.
            Vector3 ray = new Vector3();
            Vector3 ray2 = new Vector3(-1);
            Vector3 vec = new Vector3();
            Vector3 vec2 = new Vector3(-1);
            ray = (mass.currentPosition + Vector3.Zero);
            // Each step advances by normalVector, so the step length is that vector's length.
            vec = mass.normalVector + Vector3.Zero;

            // determines the range of which the player will toggle terrain effects.
            targetObject = Mass.ObjectType.NONE;
            // Up to 200 steps; samples outside the collision map are skipped but still counted.
            for (int i = 0; i < terrainModRange; i++)
            {
                ray = ray + vec;
                // terrain check
                if (ray.X >= 0 && ray.X < Terrain.collisionMapSize && ray.Z < Terrain.collisionMapSize && ray.Z >= 0)
                {
                    // ray2 keeps the last in-map sample for the fallback after the loop.
                    ray2 = ray;
                    if (checkEverything)
                    {
                        // lookupMap cells are addressed by position divided by terrainScaleFactor.
                        LinkedList<Mass> ListXZ = ObjectLibrary.lookupMap.GetListXZ(((int)ray.X) / Terrain.terrainScaleFactor, ((int)ray.Z) / Terrain.terrainScaleFactor);
                        if (ListXZ.Count != 0)
                        {
                            int index = 0;
                            foreach (Mass foundMass in ListXZ)
                            {
                                // The first mass within distance 1 of the sample wins.
                                if (Vector3.Distance(foundMass.currentPosition, ray) <= 1)
                                {
                                    targetObject = foundMass.objectType;

                                    // On an object hit, X and Z are raw world positions and Y
                                    // carries the mass's index in the cell list; StateChange uses
                                    // that index to find it again.
                                    vec2 = new Vector3(ray.X, index, ray.Z);

                                    return vec2;
                                }

                                index++;
                            }
                        }
                    }

                    // A terrain hit is the first sample below the height map; here X and Z are
                    // returned divided by terrainScaleFactor and Y is the terrain height.
                    if (ray.Y < objectLibrary.terrain.collisionHeightData[(int)ray.X, (int)ray.Z])
                    {
                        targetObject = Mass.ObjectType.TERRAIN;
                        vec2.X = ((int)ray.X / Terrain.terrainScaleFactor);
                        vec2.Z = ((int)ray.Z / Terrain.terrainScaleFactor);
                        vec2.Y = objectLibrary.terrain.collisionHeightData[(int)ray.X, (int)ray.Z];
                        return vec2;
                    }
                }
            }

            // Fallback when nothing was hit: only if the ray pointed downward and some sample lay
            // in the map with X above 0 is the last in-map sample treated as terrain.
            if (vec2.X < 0 && vec.Y < 0 && ray2.X > 0)   // Only hit the terrain if you're flying down.
            {
                targetObject = Mass.ObjectType.TERRAIN;
                vec2.X = ((int)ray2.X / Terrain.terrainScaleFactor);
                vec2.Z = ((int)ray2.Z / Terrain.terrainScaleFactor);
                vec2.Y = objectLibrary.terrain.collisionHeightData[(int)ray2.X, (int)ray2.Z];
            }

            return vec2;
        }

        // This function will look for an object in the direction the player if facing
        // This function will return the mass and position of the object.
        public Vector3 LookAtTerrainPoint(ObjectLibrary objectLibrary, Mass mass)
        {
            // Same ray march as LookAtObject without the object search, so only terrain can be
            // targeted.
            Vector3 ray = new Vector3();
            Vector3 ray2 = new Vector3(-1);
            Vector3 vec = new Vector3();
            Vector3 vec2 = new Vector3(-1);
            ray = (mass.currentPosition + Vector3.Zero);
            vec = mass.normalVector + Vector3.Zero;

            // determines the range of which the player will toggle terrain effects.
            targetObject = Mass.ObjectType.NONE;
            for (int i = 0; i < terrainModRange; i++)
            {
                ray = ray + vec;
                // terrain check
                if (ray.X >= 0 && ray.X < Terrain.collisionMapSize && ray.Z < Terrain.collisionMapSize && ray.Z >= 0)
                {
                    ray2 = ray;

                    if (ray.Y < objectLibrary.terrain.collisionHeightData[(int)ray.X, (int)ray.Z])
                    {
                        targetObject = Mass.ObjectType.TERRAIN;
                        vec2.X = ((int)ray.X / Terrain.terrainScaleFactor);
                        vec2.Z = ((int)ray.Z / Terrain.terrainScaleFactor);
                        vec2.Y = objectLibrary.terrain.collisionHeightData[(int)ray.X, (int)ray.Z];
                        return vec2;
                    }
                }
            }

            // This fallback accepts facing Y below 0.2, so a level or slightly upward look still
            // lands on the last in-map point; LookAtObject needs Y below 0.
            if (vec2.X < 0 && vec.Y < .2f && ray2.X > 0)   // Only hit the terrain if you're flying down.
            {
                targetObject = Mass.ObjectType.TERRAIN;
                vec2.X = ((int)ray2.X / Terrain.terrainScaleFactor);
                vec2.Z = ((int)ray2.Z / Terrain.terrainScaleFactor);
                vec2.Y = objectLibrary.terrain.collisionHeightData[(int)ray2.X, (int)ray2.Z];
            }

            return vec2;
        }

        public void ChangeManna(float diff)
        {
            // Example: manna 99 plus 2 gives 101, clamped to 100; a cost larger than the balance
            // leaves 0.
            this.manna += diff;

            if (this.manna < 0)
                this.manna = 0;
            else if (this.manna > 100)
                this.manna = 100;
        }

        public void ChangeHealth(float diff)
        {
            // The hit sound plays on every call, including positive changes, before clamping.
            Audio.SmackDownHit();

            this.health += diff;

            if (this.health < 0)
                this.health = 0;
            else if (this.health > 100)
                this.health = 100;
        }

        public bool IsAlive()
        {
            return health > 0;
        }

        public void StateChange(ObjectLibrary objectLibrary, float elementUse)
        {
            // Searches objects as well as terrain; targetObject is set by this call.
            Vector3 vec2 = LookAtObject(objectLibrary, mass, true);

            if (targetObject == Mass.ObjectType.PARTICLE)
            {
                // Recomputes the cell from the raw X and Z of the object hit and walks to the
                // index stored in Y, the position of the hit in the same list.
                LinkedList<Mass> ListXZ = ObjectLibrary.lookupMap.GetListXZ(((int)vec2.X) / Terrain.terrainScaleFactor, ((int)vec2.Z) / Terrain.terrainScaleFactor);
                int index = 0;
                foreach (Mass foundMass in ListXZ)
                {
                    if (index == (int)vec2.Y)
                    {
                        gameObject = foundMass.gameObjectPointer;
                        break;
                    }

                    index++;
                }

                // Half of elementUse is subtracted from manna.
                ChangeManna(-elementUse / 2);

                // The energy change is (thermal - 37) / 3: thermal 100 gives +21, 37 gives 0, 0
                // gives about -12.3.
                gameObject.mass.ChangeEnergy((particleThermalValue - 37) / 3.0f);

                gameObject.mass.isChanging = true;
            }
        }

        // Attack function (For Gun based element)
        public void Attack(Particle.ParticleType type, ObjectLibrary objectLibrary)
        {
            // Shots are limited to one per more than 500 ms.
            if (RateOfFire.Elapsed.TotalMilliseconds > RATE_OF_FIRE)
            {
                RateOfFire.Reset();
                RateOfFire.Start();

                currentState = PlayerState.ATTACK;
                // Cost is 0.5 * (mass + thermal) / 10. Example: mass 50 and thermal 30 cost 4
                // manna; the range is 0.05 to 10.
                ChangeManna(-ATTACK_MANNA_COST * ((particleMassValue + particleThermalValue) / 10.0f));
                // The projectile starts five normalVector lengths in front of the player and
                // travels along the facing direction.
                objectLibrary.Attack(playerIndex, type, mass.currentPosition + 5 * mass.normalVector, mass.normalVector, particleMassValue, particleThermalValue);

                if (type == Particle.ParticleType.Earth && !earthAttack.IsPlaying)
                {
                    // A fresh cue is fetched before playing because an XACT cue can be played only
                    // once; a cue that is still playing is not restarted.
                    earthAttack = Audio.GetCue("EarthBurst");
                    earthAttack.Play();
                }

                if (type == Particle.ParticleType.Water && !waterAttack.IsPlaying)
                {
                    waterAttack = Audio.GetCue("WaterBurst");
                    waterAttack.Play();
                }
                if (type == Particle.ParticleType.Air && !airAttack.IsPlaying)
                {
                    airAttack = Audio.GetCue("AirBurst");
                    airAttack.Play();
                }
            }
            else
            {
                // Inside the cooldown all three attack cues are cut immediately, so a held attack
                // stops the burst sound on the next frame that cannot fire.
                airAttack.Stop(AudioStopOptions.Immediate);
                waterAttack.Stop(AudioStopOptions.Immediate);
                earthAttack.Stop(AudioStopOptions.Immediate);
            }
        }

        /**
         * Shield changes the state of the player towards shield.
         */
        public void SetShield(ShieldType shield)
        {
            this.activeShield = shield;
        }

        // Functions for sound
        public void StopAllSounds()
        {
            // Null checks let this run before LoadLevel has assigned the cues.
            if (earthAttack != null)
                earthAttack.Stop(AudioStopOptions.Immediate);
            if (waterAttack != null)
                waterAttack.Stop(AudioStopOptions.Immediate);
            if (airAttack != null)
                airAttack.Stop(AudioStopOptions.Immediate);
        }
        /// <summary>
        /// No null checks here, so the cues from LoadLevel must exist; AsAuthored lets each cue
        /// finish its authored release.
        /// </summary>
        public void StopSoundsAsAuthored()
        {
            if (earthAttack.IsPlaying)
                earthAttack.Stop(AudioStopOptions.AsAuthored);
            if (waterAttack.IsPlaying)
                waterAttack.Stop(AudioStopOptions.AsAuthored);
            if (airAttack.IsPlaying)
                airAttack.Stop(AudioStopOptions.AsAuthored);
        }
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Wraps the public _mass field; both names refer to the same Mass.
        /// </summary>
        public Mass mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        public Model model
        {
            get { return _model; }
            set { _model = value; }
        }

        public Effect effect
        {
            get { return _effect; }
            set { _effect = value; }
        }

        public BasicEffect basicEffect
        {
            get { return _basicEffect; }
            set { _basicEffect = value; }
        }

        public Matrix matrix
        {
            get { return _matrix; }
            set { _matrix = value; }
        }

        public BoundingSphere boundingSphere
        {
            get { return _boundingSphere; }
            set { _boundingSphere = value; }
        }

        // Need a list of textures for shadowmapping.
        public List<Texture2D> textureList
        {
            // Layout: 0 body texture, 1 bump map, 2 to 5 the earth, fire, water and air shield
            // textures.
            get { return _textureList; }
            set { _textureList = value; }
        }

        public string objectModelName
        {
            get { return _objectModelName; }
            set { _objectModelName = value; }
        }
    }
}
