/*
 * Drives a computer-controlled player by setting the controllerInput fields inherited from Player
 * and then handing off to Player.Update. Each frame, Update clears the inputs and rebuilds a
 * percept snapshot: particle hits on each side, terrain contact, players inside a view frustum,
 * and health and manna bands. It then picks a high-level aiState from those percepts and from
 * random rolls weighted by intelligence, and UpdateState turns that state into rotation, motion,
 * attack and jump inputs. The states wander to random points, spin after a hit, chase and fire at
 * the nearest visible player, or back away from it. turnDirection, the chosen targets and the two
 * stopwatches carry over between frames and are reset at state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

using ElementalGame;

namespace ElementalGame
{
    public class AI : Player
    {
        /// <summary>
        /// The existing comment puts this on a 0 to 10 scale. It sets the odds in DoSmarterThing
        /// and DoDumberThing and the frustum's far plane: at 8 the bot sees 1000 * 8 / 2 = 4000
        /// units ahead.
        /// </summary>
        public int intelligence = 8;
        /// <summary>
        /// Snapshot of what the bot senses this frame. Update resets it with init and refills it
        /// through UpdatePercepts at the start of every call, so no field carries over between
        /// frames.
        /// </summary>
        private class PerceptInterface
        {
            public Mass.TerrainType hitTerrain;
            public Mass.ObjectType upcomingTerrain;
            public bool hitLeftByParticle;
            public bool hitRightByParticle;
            public List<Player> playersInView = new List<Player>();
            public AmountType mannaAmount;
            public AmountType healthAmount;

            public void init()
            {
                this.hitTerrain = Mass.TerrainType.NONE;
                this.hitLeftByParticle = false;
                this.hitRightByParticle = false;

                // Clearing affects only the previous list, because UpdatePercepts then replaces
                // playersInView with a freshly built one.
                this.playersInView.Clear();
                this.mannaAmount = AmountType.NEUTRAL;
                this.healthAmount = AmountType.NEUTRAL;

                this.upcomingTerrain = Mass.ObjectType.NONE;
            }
        }
        /// <summary>
        /// Bands for health and manna: below 20 is LOW, above 30 is HIGH, and 20 to 30 inclusive is
        /// NEUTRAL, which leaves the current state alone in Update.
        /// </summary>
        private enum AmountType { LOW, HIGH, NEUTRAL };

        /// <summary>
        /// Distance within which the bot stops chasing and fires; it is also the centre of the
        /// evade band.
        /// </summary>
        public const int ATTACK_RADIUS = 100;
        /// <summary>
        /// Margin around ATTACK_RADIUS in START_EVADE. The bot flees below 95 units, gives up above
        /// 105, and stays undecided between the two, so it does not flip between them each frame.
        /// </summary>
        public const float HYSTERESIS_AMOUNT = 5.0f;
        public const int BOT_SPAWN_HEIGHT = 500;

        public const int LOWHEALTH = 25;
        public const int LOWMANNA = 25;

        /// <summary>
        /// High-level behaviour, chosen by Update from percepts and advanced by UpdateState.
        /// aiAttackState is the sub-state used only while aiState is ATTACK, and it keeps its value
        /// after ATTACK ends.
        /// </summary>
        private AIState aiState;
        private AIAttackState aiAttackState;

        private Random rand = new Random();
        private PerceptInterface percept = new PerceptInterface();

        /// <summary>
        /// Side chosen for the current turn. NOT_SET makes MoveTowardDirection pick a side on its
        /// next call, and states set it when the goal changes.
        /// </summary>
        private TurnDirection turnDirection = TurnDirection.NOT_SET;

        private Vector3 randomDestination = new Vector3();
        /// <summary>
        /// Time since the bot entered SEARCH_MODE; it is restarted on each new particle hit outside
        /// ATTACK and EVADE.
        /// </summary>
        private System.Diagnostics.Stopwatch searchTimer = new System.Diagnostics.Stopwatch();
        private const int MAX_SEARCH_SECONDS = 5;
        /// <summary>
        /// Null until the bot is first hit while evading. After that it times the gap since the
        /// last jump or that first hit, and a jump needs JUMP_DELAY seconds.
        /// </summary>
        private System.Diagnostics.Stopwatch jumpTimer;
        private const int JUMP_DELAY = 3;

        private enum TurnDirection
        {
            LEFT,
            RIGHT,
            NOT_SET
        }

        /// <summary>
        /// Target chosen as the closest visible player on each frame that someone is in view.
        /// playerToAvoid is copied from it when START_EVADE commits to fleeing, so the fled-from
        /// player stays fixed even if the target changes.
        /// </summary>
        private Player playerToAttack, playerToAvoid;

        public static int AI_MAX_HEALTH = 100;

        /// <summary>
        /// Each AI takes the next entry of ObjectLibrary.darkMatter and advances the shared
        /// iterator, so bots built in order get consecutive entries. The mass is tagged as a player
        /// and points back to this bot.
        /// </summary>
        public AI(int playerNumber) : base(playerNumber, ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++])
        {
            this.mass.objectType = Mass.ObjectType.PLAYER;
            this.mass.gameObjectPointer = this;
        }

        /// <summary>
        /// Hides Player.SpawnPlayer rather than overriding it, so the reset to AI_MAX_HEALTH
        /// happens only when the call is made through an AI-typed reference.
        /// </summary>
        public new void SpawnPlayer()
        {
            base.SpawnPlayer();
            this.health = AI_MAX_HEALTH;
        }

        public override void LoadGame(GraphicsDeviceManager graphics, Microsoft.Xna.Framework.Content.ContentManager content)
        {
            base.LoadGame(graphics, content);
        }
        /// <summary>
        /// Health and manna are set before the base load, and characterType after it. Survival
        /// starts the bot in SEARCH_MODE with its timer running and no turn side, so it stands
        /// still until the timer runs out and it drops to IDLE; other game types start in IDLE.
        /// </summary>
        public override void LoadLevel(GraphicsDeviceManager graphics, Microsoft.Xna.Framework.Content.ContentManager content, XmlNode node)
        {
            this.health = AI_MAX_HEALTH;
            this.manna = 100.0f;

            base.LoadLevel(graphics, content, node);

            this.characterType = CharacterType.SEPTASOUL1;

            if (GameFlow.gameType == GameFlow.GameType.SURVIVAL)
            {
                this.aiState = AIState.SEARCH_MODE;
                this.searchTimer = System.Diagnostics.Stopwatch.StartNew();
            }
            else
                this.aiState = AIState.IDLE;

            this.aiAttackState = AIAttackState.NONE;

            this.SetSpawnPoint(Vector3.Zero);
        }

        /// <summary>
        /// Returns the unsigned angle in radians between the facing vector and direction, both
        /// flattened onto the XZ plane, as the acos of the dot product of the unit vectors. It
        /// ranges from 0 to pi and does not tell the side. A zero-length direction normalises to
        /// NaN, which callers treat as already facing the goal.
        /// </summary>
        private float AngleToDirection(Vector3 direction)
        {
            Vector2 target = new Vector2(direction.X, direction.Z);
            target.Normalize();

            Vector2 direct = new Vector2(this.mass.normalVector.X, this.mass.normalVector.Z);
            direct.Normalize();
            return (float)Math.Acos(Vector2.Dot(target, direct));
        }

        /// <summary>
        /// Example: facing +X with the target along +Z, the cross product is (0,1,0), so the result
        /// is RIGHT and a positive rotation input. A target exactly ahead or behind gives a Y of 0,
        /// which also maps to RIGHT.
        /// </summary>
        private TurnDirection DirectionToOrientation(Vector3 direction)
        {
            Vector3 target = new Vector3(direction.X, 0, direction.Z);
            target.Normalize();

            Vector3 direct = new Vector3(this.mass.normalVector.X, 0, this.mass.normalVector.Z);
            direct.Normalize();

            // The Y of the cross product gives which side the target lies on.
            Vector3 compare = Vector3.Cross(target, direct);
            if (compare.Y < 0)
                return TurnDirection.LEFT;
            return TurnDirection.RIGHT;
        }

        /// <summary>
        /// Turns in place until within 0.1 radians (about 5.7 degrees) of direction, then drives
        /// forward with zero rotation. While turning, this method sets no forward motion, so the
        /// bot rotates without advancing.
        /// </summary>
        private void MoveTowardDirection(Vector3 direction)
        {
            float angle = this.AngleToDirection(direction);
            if (Single.IsNaN(angle) || angle < 0.1)
            {
                //Move forward
                this.controllerInput.playerRotation.X = 0.0f;
                this.controllerInput.playerMotion.Y = 1.0f;
            }
            else
            {
                // Turn side is chosen once and kept until some state resets it to NOT_SET. This
                // stops the bot flipping sides while it rotates.
                if (this.turnDirection == TurnDirection.NOT_SET)
                    this.turnDirection = this.DirectionToOrientation(direction);

                if (this.turnDirection == TurnDirection.LEFT)
                    this.controllerInput.playerRotation.X = -0.05f;
                else
                    this.controllerInput.playerRotation.X = 0.05f;
            }
        }

        /// <summary>
        /// Builds a camera-like frustum from the bot's position, facing and up vectors, with a
        /// 45-degree field of view, the game window's aspect ratio, a near plane of 0.3 and a far
        /// plane of 500 * intelligence. It returns living humans whose bounding sphere is inside or
        /// touching the frustum. Living bots are added too, except in survival mode, and the bot
        /// never includes itself.
        /// </summary>
        private List<Player> GetPlayersInView(ObjectLibrary objectLibrary)
        {
            //Build the frustum
            List<Player> playersInView = new List<Player>();

            BoundingFrustum frustum;
            Matrix cameraView = Matrix.CreateLookAt(this.mass.currentPosition, this.mass.currentPosition + this.mass.normalVector, this.mass.upVector);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView((float)(45.0f * (Math.PI / 180.0f)), 1.0f * ElementalGame.GAME_WINDOW_WIDTH / ElementalGame.GAME_WINDOW_HEIGHT, 0.3f, 1000.0f * ((1.0f * intelligence) / 2.0f));
            frustum = new BoundingFrustum(cameraView * projection);

            //Find the players inside the view

            //Humans
            for (int i = 0; i < objectLibrary.humans.Count; i++)
            {
                if (objectLibrary.humans[i].IsAlive())
                {
                    if (frustum.Contains(objectLibrary.humans[i].boundingSphere) == ContainmentType.Contains ||
                        frustum.Contains(objectLibrary.humans[i].boundingSphere) == ContainmentType.Intersects)
                        playersInView.Add(objectLibrary.humans[i]);
                }
            }

            //Bots
            if (GameFlow.gameType != GameFlow.GameType.SURVIVAL)
            {
                for (int i = 0; i < objectLibrary.bots.Count; i++)
                {
                    if (objectLibrary.bots[i].IsAlive() && objectLibrary.bots[i] != this)
                    {
                        if (frustum.Contains(objectLibrary.bots[i].boundingSphere) == ContainmentType.Contains ||
                            frustum.Contains(objectLibrary.bots[i].boundingSphere) == ContainmentType.Intersects)
                            playersInView.Add(objectLibrary.bots[i]);
                    }
                }
            }

            return playersInView;
        }

        /// <summary>
        /// Linear scan for the nearest visible player by straight-line distance. A player 100000 or
        /// more units away is never picked, so the result can be null even when the list is not
        /// empty; on equal distances the earlier entry wins.
        /// </summary>
        private Player GetClosestPlayerInView()
        {
            if (this.percept.playersInView.Count == 0)
                return null;

            Player closestPlayer = null;
            float smallestDistance = 100000.0f;
            for (int i = 0; i < this.percept.playersInView.Count; i++)
            {
                float distance = (this.percept.playersInView[i].mass.currentPosition - this.mass.currentPosition).Length();
                if (distance < smallestDistance)
                {
                    closestPlayer = this.percept.playersInView[i];
                    smallestDistance = distance;
                }
            }

            return closestPlayer;
        }

        //1000 is correct
        private bool DoSmarterThing()
        {
            //xIntelligence is on scale of (0 - 10)
            int ChanceToDoGoodMove = rand.Next(1000);
            // rand.Next(1000) gives 0 to 999. With intelligence 8 the threshold is 795, so rolls 0
            // to 794 succeed, 795 chances in 1000. At intelligence 0 it never succeeds, and at 10
            // it succeeds 995 times in 1000.
            if (ChanceToDoGoodMove < this.intelligence * 100 - 5.0f)
                return true;
            return false;
        }

        /// <summary>
        /// Mirror of DoSmarterThing: it succeeds on rolls above intelligence * 100 + 5, which at
        /// intelligence 8 means 806 to 999, 194 chances in 1000. Update calls it only after
        /// DoSmarterThing failed, and with a fresh roll. So at intelligence 8 the dumb choice is
        /// taken on about 0.205 × 0.194 ≈ 4% of decisions, and about 17% change nothing.
        /// </summary>
        private bool DoDumberThing()
        {
            //xIntelligence is on scale of (0 - 10)
            int ChanceToDoGoodMove = rand.Next(1000);
            if (ChanceToDoGoodMove > this.intelligence * 100 + 5.0f)
                return true;
            return false;
        }

        /// <summary>
        /// Rebuilds the snapshot from this frame's collisions and stats. Particle hits come from
        /// hitWhere for each side. Terrain contact checks both the body mass and the
        /// collisionSensor mass and keeps one type, in the priority GROUND, HIGH, MEDIUM, LOW, so a
        /// bot touching ground and high terrain reports GROUND. It must run before the decision
        /// logic in Update, which reads this snapshot.
        /// </summary>
        public void UpdatePercepts(ObjectLibrary objectLibrary)
        {
            this.percept.init();

            if (this.hitWhere.Contains(HitWhere.LEFT))
            {
                this.percept.hitLeftByParticle = true;
            }

            if (this.hitWhere.Contains(HitWhere.RIGHT))
            {
                this.percept.hitRightByParticle = true;
            }

            if (this.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_GROUND) || this.collisionSensor.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_GROUND))
            {
                this.percept.hitTerrain = Mass.TerrainType.TERRAIN_GROUND;
            }

            else if (this.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_HIGH) || this.collisionSensor.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_HIGH))
            {
                this.percept.hitTerrain = Mass.TerrainType.TERRAIN_HIGH;
            }

            else if (this.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_MEDIUM) || this.collisionSensor.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_MEDIUM))
            {
                this.percept.hitTerrain = Mass.TerrainType.TERRAIN_MEDIUM;
            }

            else if (this.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_LOW) || this.collisionSensor.mass.objectHitBy.Contains(Mass.TerrainType.TERRAIN_LOW))
            {
                this.percept.hitTerrain = Mass.TerrainType.TERRAIN_LOW;
            }

            this.percept.playersInView = this.GetPlayersInView(objectLibrary);

            // The comparisons are strict, so a value of exactly 20 or 30 is NEUTRAL.
            if (this.health < 20.0f)
                this.percept.healthAmount = AmountType.LOW;
            else if (this.health > 30.0f)
                this.percept.healthAmount = AmountType.HIGH;
            else
                this.percept.healthAmount = AmountType.NEUTRAL;

            if (this.manna < 20.0f)
                this.percept.mannaAmount = AmountType.LOW;
            else if (this.manna > 30.0f)
                this.percept.mannaAmount = AmountType.HIGH;
            else
                this.percept.mannaAmount = AmountType.NEUTRAL;
        }

        /// <summary>
        /// Turns the current aiState into controller inputs for this frame and makes the
        /// transitions that depend on position, distance or timers. A transition made here shows
        /// its effect next frame, after Update has had the chance to override it from the percepts.
        /// </summary>
        private void UpdateState()
        {
            if (this.aiState == AIState.IDLE)
            {
                // Random point with X and Z each in [0, Terrain.collisionMapSize) at height 40;
                // GOTO ignores the height and compares only X and Z. IDLE lasts a single frame
                // before GOTO starts walking.
                this.randomDestination = new Vector3(this.rand.Next(0, Terrain.collisionMapSize), 40, this.rand.Next(0, Terrain.collisionMapSize));
                this.turnDirection = TurnDirection.NOT_SET;
                this.aiState = AIState.GOTO;
            }
            else if (this.aiState == AIState.GOTO)
            {
                Vector3 direction = new Vector3(this.randomDestination.X - this.mass.currentPosition.X, 0, this.randomDestination.Z - this.mass.currentPosition.Z);
                this.MoveTowardDirection(direction);
                // Arrival means within 5 units on both X and Z, a square rather than a circle; the
                // bot then goes IDLE and picks a new point on the next frame.
                if (Math.Abs(direction.X) < 5.0f && Math.Abs(direction.Z) < 5.0f)
                    this.aiState = AIState.IDLE;
            }
            else if (this.aiState == AIState.SEARCH_MODE)
            {
                // Spins toward the side that was hit, at twice the walking turn rate. With
                // NOT_SET, as after a survival level load, it does not rotate.
                if (this.turnDirection == TurnDirection.LEFT)
                    this.controllerInput.playerRotation.X = -0.1f;
                else if (this.turnDirection == TurnDirection.RIGHT)
                    this.controllerInput.playerRotation.X = 0.1f;

                TimeSpan ts = this.searchTimer.Elapsed;
                // Seconds is the seconds component of the elapsed time, so the search ends once it
                // reads 6, about six seconds after the timer was last restarted.
                if (ts.Seconds > MAX_SEARCH_SECONDS)
                    this.aiState = AIState.IDLE;
            } 
            else if (this.aiState == AIState.ATTACK)
            {
                if (this.playerToAttack != null && this.playerToAttack.IsAlive())
                {
                    Vector3 direction = this.playerToAttack.mass.currentPosition - this.mass.currentPosition;

                    // NONE is a one-frame entry step that clears the turn side, so pursuit picks a
                    // fresh side for this target.
                    if (this.aiAttackState == AIAttackState.NONE)
                    {
                        this.turnDirection = TurnDirection.NOT_SET;
                        this.aiAttackState = AIAttackState.PURSUE;
                    }
                    else if (this.aiAttackState == AIAttackState.PURSUE)
                    {
                        this.MoveTowardDirection(direction);
                        float angle = this.AngleToDirection(direction);
                        // Fires only when facing within 0.1 radians and within ATTACK_RADIUS. One
                        // element mode out of earth, water and wind is rolled once per approach
                        // and kept through DESTROY.
                        if ((Single.IsNaN(angle) || angle < 0.1) && direction.Length() <= ATTACK_RADIUS)
                        {
                            int randomMode = rand.Next(3);
                            switch (randomMode)
                            {
                                case 0:
                                    this.controllerInput.modeSwitch = GameController.ElementalMode.EARTH_MODE;
                                    break;
                                case 1:
                                    this.controllerInput.modeSwitch = GameController.ElementalMode.WATER_MODE;
                                    break;
                                case 2:
                                    this.controllerInput.modeSwitch = GameController.ElementalMode.WIND_MODE;
                                    break;
                            }

                            int randomAttackMode = rand.Next(2);
                            if (randomAttackMode == 0)
                                this.controllerInput.attackMode = GameController.AttackMode.ATTACK;
                            else
                                this.controllerInput.attackMode = GameController.AttackMode.ATTACK;

                            this.aiAttackState = AIAttackState.DESTROY;
                        }
                    }
                    else if (this.aiAttackState == AIAttackState.DESTROY)
                    {
                        // Stands still and fires at full strength while re-choosing the turn side
                        // every frame, unlike MoveTowardDirection, so it follows a target that
                        // moves across its front. Rotation is set to zero once the bot is aligned.
                        this.controllerInput.attackAmount = 1.0f;
                        this.controllerInput.playerMotion.Y = 0.0f;
                        this.turnDirection = DirectionToOrientation(direction);

                        if (this.turnDirection == TurnDirection.LEFT)
                            this.controllerInput.playerRotation.X = -0.1f;
                        else if (this.turnDirection == TurnDirection.RIGHT)
                            this.controllerInput.playerRotation.X = 0.1f;

                        float angle = this.AngleToDirection(direction);
                        if (Single.IsNaN(angle) || angle < 0.1f)
                            this.controllerInput.playerRotation.X = 0.0f;

                        // The target has left the radius, so the bot clears the side and chases
                        // again; the element mode is rolled again on the next approach.
                        if (direction.Length() > ATTACK_RADIUS)
                        {
                            this.turnDirection = TurnDirection.NOT_SET;
                            this.aiAttackState = AIAttackState.PURSUE;
                        }
                    }
                    // A particle hit overrides the forward or stopped motion with a full backward
                    // step, in any attack sub-state.
                    if (this.percept.hitLeftByParticle || this.percept.hitRightByParticle)
                    {
                        this.controllerInput.playerMotion.Y = -1.0f;
                    }
                }
                else
                {
                    // Target gone or dead: every input is cleared so the bot does not keep firing
                    // or moving on the frame it drops to IDLE.
                    this.controllerInput.playerMotion = Vector2.Zero;
                    this.controllerInput.playerRotation = Vector2.Zero;
                    this.controllerInput.attackAmount = 0;
                    this.controllerInput.defendAmount = 0;
                    this.controllerInput.elementUse = 0;

                    this.aiState = AIState.IDLE;
                }
            }
            else if (this.aiState == AIState.START_EVADE)
            {
                if (this.playerToAttack != null)
                {
                    Vector3 distFromPlayer = this.playerToAttack.mass.currentPosition - this.mass.currentPosition;

                    // Example: at 90 units the bot flees, at 110 it gives up, and at 100 it stays
                    // in START_EVADE and checks again next frame.
                    if (distFromPlayer.Length() < ATTACK_RADIUS - HYSTERESIS_AMOUNT)
                    {
                        this.turnDirection = TurnDirection.NOT_SET;
                        this.playerToAvoid = this.playerToAttack;
                        this.aiState = AIState.EVADE;
                    }
                    else if (distFromPlayer.Length() > ATTACK_RADIUS + HYSTERESIS_AMOUNT)
                    {
                        this.aiState = AIState.IDLE;
                    }
                }
                else
                    this.aiState = AIState.IDLE;
            }
            else if (this.aiState == AIState.EVADE)
            {
                if (this.playerToAvoid != null)
                {
                    Vector3 distFromPlayer = this.playerToAvoid.mass.currentPosition - this.mass.currentPosition;
                    // Negating the offset points away from the avoided player, so
                    // MoveTowardDirection turns and runs from them. Getting farther than
                    // ATTACK_RADIUS (100) ends the evade.
                    this.MoveTowardDirection(-distFromPlayer);

                    if (distFromPlayer.Length() > ATTACK_RADIUS)
                        this.aiState = AIState.IDLE;

                    if (this.percept.hitLeftByParticle || this.percept.hitRightByParticle)
                    {
                        // Jumps at most once per JUMP_DELAY (3) seconds while being hit. The first
                        // hit only starts the timer, so the earliest jump comes on a hit at least
                        // three seconds later.
                        if (this.jumpTimer == null)
                            this.jumpTimer = System.Diagnostics.Stopwatch.StartNew();

                        TimeSpan ts = this.jumpTimer.Elapsed;
                        if (ts.TotalSeconds >= JUMP_DELAY)
                        {
                            this.controllerInput.jump = true;
                            this.jumpTimer = System.Diagnostics.Stopwatch.StartNew();
                        }
                    }
                }
                else
                    this.aiState = AIState.IDLE;
            }
        }

        /// <summary>
        /// Per-frame entry point, and its order matters. Inputs are cleared, percepts rebuilt, the
        /// state chosen, UpdateState fills the inputs, elementUse is derived, and only then does
        /// Player.Update use them.
        /// </summary>
        public override void Update(ObjectLibrary objectLibrary, float dt)
        {
            this.controllerInput.init();

            this.UpdatePercepts(objectLibrary);

            if (this.percept.hitLeftByParticle || this.percept.hitRightByParticle)
            {
                // A hit while not fighting or fleeing sends the bot to SEARCH_MODE, spinning
                // toward the hit side, and restarts its timer; a right hit wins when both sides
                // are hit. In ATTACK or EVADE the hit is handled inside UpdateState instead.
                if (this.aiState != AIState.ATTACK && this.aiState != AIState.EVADE)
                {
                    if (this.percept.hitRightByParticle)
                        this.turnDirection = TurnDirection.RIGHT;
                    else
                        this.turnDirection = TurnDirection.LEFT;
                    this.aiState = AIState.SEARCH_MODE;
                    this.searchTimer = System.Diagnostics.Stopwatch.StartNew();
                }
            }
            else
            {
                if (this.percept.playersInView.Count > 0)
                {
                    // The target is chosen again every frame, so it switches whenever a different
                    // visible player becomes closer.
                    this.playerToAttack = this.GetClosestPlayerInView();

                    // UpdateState sets this rotation again. Low health favours evading, high
                    // health with low manna favours evading, and high health with high manna
                    // favours attacking. NEUTRAL health, or high health with NEUTRAL manna, leaves
                    // aiState as it was.
                    this.controllerInput.playerRotation = Vector2.Zero;

                    //Low health
                    if (this.percept.healthAmount == AmountType.LOW)
                    {
                        if (this.DoSmarterThing())
                            this.aiState = AIState.START_EVADE;
                        else if (this.DoDumberThing())
                            this.aiState = AIState.ATTACK;
                    }

                    //High health
                    else if (this.percept.healthAmount == AmountType.HIGH)
                    {
                        if (this.percept.mannaAmount == AmountType.LOW)
                        {
                            if (this.DoSmarterThing())
                                this.aiState = AIState.START_EVADE;
                            else if (this.DoDumberThing())
                                this.aiState = AIState.ATTACK;
                        }

                        else if (this.percept.mannaAmount == AmountType.HIGH)
                        {
                            if (this.DoSmarterThing())
                                this.aiState = AIState.ATTACK;
                            else if (this.DoDumberThing())
                                this.aiState = AIState.START_EVADE;
                        }
                    }
                }

                else if (this.percept.hitTerrain == Mass.TerrainType.NONE)
                {
                    // With nobody in view and no terrain contact, the bot drops to IDLE, and
                    // UpdateState picks a new random destination. With terrain contact the current
                    // state continues.
                    this.aiState = AIState.IDLE;
                }
            }

            this.UpdateState();

            // elementUse is the sum of the attack and defend amounts set this frame, for example
            // 1.0 in DESTROY with no defence.
            this.controllerInput.elementUse = this.controllerInput.attackAmount + this.controllerInput.defendAmount;
            base.Update(objectLibrary, dt);
        }
    }
}
