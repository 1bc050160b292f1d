/*
 * Resolves contacts for every moving mass each frame and turns them into forces, particle merges,
 * player damage and terrain responses. UpdateCollision stores the frame time and then runs
 * GameObjectCollision. That method walks the lookup map's dynamic list and fetches nearby masses
 * for each entry. On a bounding-sphere overlap it hands the pair to ParticleInteraction,
 * ObjectObjectCollision or PlayerHitByParticle, then tests the mass against the terrain with
 * ObjectTerrainCollision. CalculateVelocityComponents writes its results into the shared
 * normalComponent and tangentialComponent fields, so every caller copies them before calling it
 * again. Masses touched for the first time in a frame are gathered separately and joined to the
 * dynamic list only after the loop.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Microsoft.Xna.Framework.Input;

namespace ElementalGame
{
    public class Collision
    {
        /// <summary>
        /// Frame duration copied in by UpdateCollision. Every impulse-to-force conversion divides
        /// by it, so it must be set to a non-zero value before any collision method runs, or float
        /// division yields infinite or NaN forces.
        /// </summary>
        private float timeInterval;
        /// <summary>
        /// Scratch outputs of CalculateVelocityComponents, overwritten on each call; read them
        /// immediately after the call that produced them.
        /// </summary>
        private Vector3 
            tangentialComponent = new Vector3(),
            normalComponent = new Vector3();


        /// <summary>
        /// Takes nothing from the library; timeInterval stays zero until the first UpdateCollision
        /// call.
        /// </summary>
        public Collision(ObjectLibrary objectLibrary)
        {      
        }

        public void UpdateCollision(ObjectLibrary objectLibrary, float dt)
        {
            // Stored before the collision pass because every force formula below divides by it.
            timeInterval = dt;

            GameObjectCollision(objectLibrary);


        }

        private void AssignKillCredit (Player killedPlayer, ObjectLibrary objectLibrary)
        {
            // A player whose killer index equals their own index killed themselves, which costs
            // them a kill instead of crediting anyone.
            if (killedPlayer.killedBy != killedPlayer.playerIndex)
            {
                // Indices below MAX_HUMANS belong to humans; any other index is looked up among the bots.
                if (killedPlayer.killedBy < ElementalGame.MAX_HUMANS)
                {
                    // Every human with the matching index gets the credit; if none matches, all
                    // counts stay unchanged.
                    for (int i = 0; i < objectLibrary.humans.Count; i++)
                        if (killedPlayer.killedBy == objectLibrary.humans[i].playerIndex)
                            objectLibrary.humans[i].kills++;
                }
                else
                {
                    // Bots are searched the same way by playerIndex.
                    for (int i = 0; i < objectLibrary.bots.Count; i++)
                        if (killedPlayer.killedBy == objectLibrary.bots[i].playerIndex)
                            objectLibrary.bots[i].kills++;
                }
            }
            else
                killedPlayer.kills--;
        }


        /// <summary>
        /// Resolves an overlap between two particles by pushing them apart or, for a slow meeting
        /// of two particles of the same type, by folding the second into the first. Returns true
        /// only when the second particle was merged and also taken out of the dynamic list, which
        /// tells GameObjectCollision that list indices have shifted.
        /// </summary>
        private bool ParticleInteraction(Mass mass1, Mass mass2)
        {
            Vector3
                normalChange1 = new Vector3(),
                normalChange2 = new Vector3(),
                changeComponent = new Vector3();
            float
                totalMass = mass1.mass + mass2.mass,
                cohesionAdhesion;
            Vector3
                normalVector = new Vector3();


            // Same-type particles use the average of their cohesion values and mixed pairs the
            // average adhesion; the result scales the forces below.
            if (((Particle)mass1.gameObjectPointer).particleType == ((Particle)mass2.gameObjectPointer).particleType)
                cohesionAdhesion = (mass1.cohesion + mass2.cohesion) / 2;
            else
                cohesionAdhesion = (mass1.adhesion + mass2.adhesion) / 2;


            // The faster particle is the reference: the normal runs from it toward the slower one,
            // and its velocity decides whether they are approaching.
            if (mass1.velocity.Length() >= mass2.velocity.Length())
            {
                normalVector = mass2.currentPosition - mass1.currentPosition;

                if (normalVector != Vector3.Zero)
                    normalVector.Normalize();

                // A negative cosine between the reference velocity and the normal means the
                // particles are already separating, so nothing happens; a motionless reference
                // skips this test.
                if (mass1.velocity.Length() != 0 && (Vector3.Dot(mass1.velocity, normalVector) / mass1.velocity.Length()) < 0)
                    return false;

                // Each normal part is copied out of the shared field straight after its call,
                // since the second call overwrites the first result.
                CalculateVelocityComponents(normalVector, mass1.velocity);
                normalChange1 = normalComponent;
                CalculateVelocityComponents(-normalVector, mass2.velocity);
                normalChange2 = normalComponent;
                // changeComponent is the relative normal velocity, and its length chooses below
                // between separating and merging.
                changeComponent = normalChange2 - normalChange1;
            }
            else
            {
                normalVector = mass1.currentPosition - mass2.currentPosition;

                if (normalVector != Vector3.Zero)
                    normalVector.Normalize();

                if (mass1.velocity.Length() != 0 && (Vector3.Dot(mass2.velocity, normalVector) / mass2.velocity.Length()) < 0)
                    return false;

                CalculateVelocityComponents(normalVector, mass1.velocity);
                normalChange1 = normalComponent;
                CalculateVelocityComponents(-normalVector, mass2.velocity);
                normalChange2 = normalComponent;
                changeComponent = normalChange2 - normalChange1;
            }

            // A relative normal speed of 15 or more is a hard hit and gives separating forces.
            // Anything slower either merges same-type particles or applies the opposite-signed
            // forces of the else branch.
            if (changeComponent.Length() >= 15)
            {
                // Each force is the two-body momentum change spread over one frame and scaled by
                // cohesionAdhesion. With masses 1 and 3, a change of (20,0,0), cohesionAdhesion
                // 0.5 and dt 0.02, force1 is 2*3*20*0.5/(0.02*4) = 750 along +X.
                Vector3 force1 = 2 * mass2.mass * changeComponent * cohesionAdhesion / (timeInterval * totalMass);
                Vector3 force2 = 2 * mass1.mass * -changeComponent * cohesionAdhesion / (timeInterval * totalMass);
                mass1.AddForce(force1);
                mass2.AddForce(force2);
                mass1.isMoving = true;
                mass2.isMoving = true;
            }
            else
            {
                if (((Particle)mass1.gameObjectPointer).particleType == ((Particle)mass2.gameObjectPointer).particleType)
                {
                    // Every merged quantity is a mass-weighted mean; with masses 2 and 1 and
                    // energies 10 and 4, the new energy is (20+4)/3 = 8.
                    mass1.energy = ((mass1.energy * mass1.mass) + (mass2.energy * mass2.mass)) / (mass1.mass + mass2.mass);
                    mass1.currentPosition = ((mass1.currentPosition * mass1.mass) + (mass2.currentPosition * mass2.mass)) / (mass1.mass + mass2.mass);
                    mass1.lastPosition = ((mass1.lastPosition * mass1.mass) + (mass2.lastPosition * mass2.mass)) / (mass1.mass + mass2.mass);
                    // Scale adds rather than averages, as does the bounding radius on the next
                    // line, so a merged particle grows.
                    mass1.scale = mass1.scale + mass2.scale;
                    mass1.totalForce = ((mass1.totalForce * mass1.mass) + (mass2.totalForce * mass2.mass)) / (mass1.mass + mass2.mass);
                    mass1.velocity = ((mass1.velocity * mass1.mass) + (mass2.velocity * mass2.mass)) / (mass1.mass + mass2.mass);
                    ((Particle)mass1.gameObjectPointer)._boundingSphere.Radius = ((Particle)mass1.gameObjectPointer)._boundingSphere.Radius + ((Particle)mass2.gameObjectPointer)._boundingSphere.Radius;
                    // The mass is summed last because every average above needs the original
                    // mass1.mass as its weight.
                    mass1.mass += mass2.mass;

                    // The absorbed particle leaves both the cell of its last position and that of
                    // its current one, so no grid query returns it again.
                    ObjectLibrary.lookupMap.RemoveLast(mass2);
                    ObjectLibrary.lookupMap.RemoveCurrent(mass2);
                    // Only a removal from the dynamic list shifts the caller's indices, so only
                    // that case reports true.
                    if (ObjectLibrary.lookupMap.DynamicContains(mass2))
                    {
                        ObjectLibrary.lookupMap.RemoveDynamic(mass2);
                        mass2.ClearValues();
                        return true;
                    }
                    else
                        mass2.ClearValues();
                }
                else
                {
                    // Slow contacts between different particle types get forces with the sign
                    // reversed from the hard-hit branch above.
                    Vector3 force1 = 2 * mass2.mass * -changeComponent * cohesionAdhesion / (timeInterval * totalMass);
                    Vector3 force2 = 2 * mass1.mass * changeComponent * cohesionAdhesion / (timeInterval * totalMass);
                    mass1.AddForce(force1);
                    mass2.AddForce(force2);
                    mass1.isMoving = true;
                    mass2.isMoving = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests every dynamic object against nearby objects and against the terrain.
        /// </summary> 
        private void GameObjectCollision(ObjectLibrary objectLibrary)
        {
            // This is the lookup map's own list, not a copy, so masses removed from it during the
            // loop shift the positions of later entries.
            List<Mass> oldDynamicList = ObjectLibrary.lookupMap.GetDynamicList();
            // Collects masses hit this frame that were not already dynamic; they are appended
            // after the loop so this pass does not walk them.
            List<Mass> newDynamicList = new List<Mass>();
            // Set when the current slot now holds a different mass after a removal, telling the
            // loop to revisit the same index instead of finishing work for it.
            bool removedThisFrame = false;

            // Hit sides are rebuilt from scratch each frame by PlayerHitByParticle.
            for (int i = 0; i < objectLibrary.humans.Count; i++)
                objectLibrary.humans[i].hitWhere.Clear();

            for (int i = 0; i < objectLibrary.bots.Count; i++)
                objectLibrary.bots[i].hitWhere.Clear();

            for (int i = 0; i < oldDynamicList.Count; i++)
            {
                // Terrain contact kinds for this mass are likewise recollected each frame by
                // ObjectTerrainCollision.
                oldDynamicList[i].objectHitBy.Clear();
                // The lookup map reuses the returned list on every query, so it is valid only
                // until the next GetCollisionObjects call.
                LinkedList<Mass> returnList = ObjectLibrary.lookupMap.GetCollisionObjects(oldDynamicList[i]);
                LinkedListNode<Mass> checkList = returnList.First;
                Mass checkMass;
                
               
                //Test dynamic object against other dynamic objects
                if (returnList.Count != 0 && oldDynamicList[i].gameObjectPointer != null)
                {
                    do
                    {
                        checkMass = checkList.Value;

                        // Masses already marked collisionChecked are skipped as partners, so a
                        // pair is not handled again from the other side once that side's pass has
                        // finished.
                        if (checkMass.collisionChecked == false && checkMass.gameObjectPointer != null)
                        {
                            if (oldDynamicList[i].gameObjectPointer.boundingSphere.Intersects(checkMass.gameObjectPointer.boundingSphere))
                            {
                                // A mass struck by a moving one joins the dynamic list; the double
                                // check keeps it from being queued twice.
                                if (oldDynamicList.Contains(checkMass) == false && newDynamicList.Contains(checkMass) == false)
                                    newDynamicList.Add(checkMass);
                                //If both objects are particles...
                                if (oldDynamicList[i].objectType == Mass.ObjectType.PARTICLE && checkMass.objectType == Mass.ObjectType.PARTICLE)
                                {
                                    //Try to interact...
                                    //If true, the second particle was merged into the first and removed
                                    Mass outerMass = oldDynamicList[i];
                                    // The merge can remove checkMass from oldDynamicList, which is
                                    // why the outer mass is remembered first.
                                    bool merged = ParticleInteraction(oldDynamicList[i], checkMass);
                                    // A merged particle that lay later in the list leaves this slot
                                    // holding the outer mass, so there is nothing to step back over.
                                    if (merged == true && !(i < oldDynamicList.Count && oldDynamicList[i] == outerMass))
                                    {
                                        // If slot i still exists, it now holds a different mass.
                                        // That mass is terrain-tested, and the decrement together
                                        // with removedThisFrame sends the loop back to slot i.
                                        if (i < oldDynamicList.Count)
                                        {
                                            removedThisFrame = true;
                                            ObjectTerrainCollision(oldDynamicList[i], oldDynamicList[i].objectHeight, objectLibrary.terrain);
                                            i--;
                                            break;
                                        }
                                        else
                                        {
                                            // When slot i fell past the end, the index steps back
                                            // to the outer mass's new slot before its terrain
                                            // test.
                                            i--;
                                            ObjectTerrainCollision(oldDynamicList[i], oldDynamicList[i].objectHeight, objectLibrary.terrain);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    ObjectObjectCollision(oldDynamicList[i], checkMass);
                                    // A player and a particle count in either order; all other
                                    // pairs get only the impulse above.
                                    if (((oldDynamicList[i].objectType == Mass.ObjectType.PLAYER) && (checkMass.objectType == Mass.ObjectType.PARTICLE)) || (oldDynamicList[i].objectType == Mass.ObjectType.PARTICLE) && (checkMass.objectType == Mass.ObjectType.PLAYER))
                                    {
                                        Player killedPlayer;
                                        
                                        if (oldDynamicList[i].objectType == Mass.ObjectType.PLAYER)
                                        {
                                            // Dead players neither take damage nor produce another
                                            // kill credit.
                                            if (((Player)oldDynamicList[i].gameObjectPointer).IsAlive())
                                            {
                                                PlayerHitByParticle((Player)oldDynamicList[i].gameObjectPointer, (Particle)checkMass.gameObjectPointer);

                                                killedPlayer = (Player)oldDynamicList[i].gameObjectPointer;

                                                // Credit is assigned only when this hit ends the
                                                // player's life, since the alive check above
                                                // excludes players already dead.
                                                if (!killedPlayer.IsAlive())
                                                    AssignKillCredit(killedPlayer, objectLibrary);
                                            }
                                        }
                                        else
                                        {
                                            if (((Player)checkMass.gameObjectPointer).IsAlive())
                                            {
                                                bool absorbed = PlayerHitByParticle((Player)checkMass.gameObjectPointer, (Particle)oldDynamicList[i].gameObjectPointer);
                                                killedPlayer = (Player)checkMass.gameObjectPointer;

                                                if (!killedPlayer.IsAlive())
                                                    AssignKillCredit(killedPlayer, objectLibrary);

                                                // An absorbed particle was the outer entry and has
                                                // left the dynamic list, so the index steps back and
                                                // the loop revisits the slot, as in the merge case.
                                                if (absorbed && i < oldDynamicList.Count)
                                                {
                                                    removedThisFrame = true;
                                                    ObjectTerrainCollision(oldDynamicList[i], oldDynamicList[i].objectHeight, objectLibrary.terrain);
                                                    i--;
                                                    break;
                                                }
                                                else if (absorbed)
                                                {
                                                    i--;
                                                    ObjectTerrainCollision(oldDynamicList[i], oldDynamicList[i].objectHeight, objectLibrary.terrain);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }// collision statement
                            }// intersection statement
                        }//collision checked

                        checkList = checkList.Next;
                    } while (checkList != null);

                    // After a removal the outer pass ends here: the entry is not marked checked
                    // and the ground tests below are skipped for it.
                    if (removedThisFrame)
                    {
                        removedThisFrame = false;
                        continue;
                    }
                    else
                        oldDynamicList[i].collisionChecked = true;
                }

                //Test dynamic object against the ground
                if (oldDynamicList[i].objectType == Mass.ObjectType.PLAYER)
                {
                    // A player's collision sensor is a SENSOR mass, so ObjectTerrainCollision only
                    // returns its depth and applies no forces.
                    float height = ObjectTerrainCollision(((Player)oldDynamicList[i].gameObjectPointer).collisionSensor.mass, oldDynamicList[i].objectHeight, objectLibrary.terrain);
                    if (height > 0)
                    {
                        // A sensor below the surface brakes the player in proportion to depth;
                        // with depth 3 and velocity (0,-10,0), the added force is (0,30,0).
                        oldDynamicList[i].AddForce(- oldDynamicList[i].velocity * height);
                    }
                }

                // Every dynamic entry reaching this point gets its own terrain response, including
                // entries with no neighbours.
                ObjectTerrainCollision(oldDynamicList[i], oldDynamicList[i].objectHeight, objectLibrary.terrain);
            }
            
            // Appending only here keeps this pass's loop over the list as it stood, apart from
            // removals.
            ObjectLibrary.lookupMap.AddRange(newDynamicList);
        }

        
        /// <summary>
        /// Applies one particle hit to a player. Returns true only when a matching shield absorbs
        /// the particle and removes it from the world.
        /// </summary>
        private bool PlayerHitByParticle(Player player, Particle particle)
        {
            // A particle hurts a given player only while hasCollided does not hold that player's
            // index, and it spares its owner unless hurtOwner is set.
            if ((particle.hasCollided != player.playerIndex && particle.ownerID != player.playerIndex) || (particle.hurtOwner && particle.ownerID == player.playerIndex))
            {
                // The hit side comes from horizontal vectors only, player-to-particle and the
                // player's normal, with Y zeroed in both.
                Vector3 hitVector = new Vector3(particle.mass.currentPosition.X - player.mass.currentPosition.X, 0, particle.mass.currentPosition.Z - player.mass.currentPosition.Z);
                hitVector.Normalize();
                Vector3 normalVector = new Vector3(player.mass.normalVector.X, 0, player.mass.normalVector.Z);
                normalVector.Normalize();
                Vector3 cross = Vector3.Cross(hitVector, normalVector);

                // The sign of the Y part of their cross product tells which side the particle
                // struck; zero counts as right.
                if (cross.Y < 0)
                    player.hitWhere.Add(Player.HitWhere.LEFT);
                else
                    player.hitWhere.Add(Player.HitWhere.RIGHT);

                // A matching shield turns the particle into mana and consumes it instead of dealing
                // damage.
                if ((player.activeShield == Player.ShieldType.WATER_SHIELD && particle.particleType == Particle.ParticleType.Water) ||
                    (player.activeShield == Player.ShieldType.WIND_SHIELD && particle.particleType == Particle.ParticleType.Air))
                {
                    // Mana gained equals the particle's scale, so merged particles give more.
                    player.ChangeManna(1 * particle.mass.scale);

                    ObjectLibrary.lookupMap.RemoveLast(particle.mass);
                    ObjectLibrary.lookupMap.RemoveCurrent(particle.mass);
                    if (ObjectLibrary.lookupMap.DynamicContains(particle.mass))
                    {
                        ObjectLibrary.lookupMap.RemoveDynamic(particle.mass);
                        particle.mass.ClearValues();
                    }
                    particle.mass.ClearValues();

                    return true;
                }
                else
                {
                    // Damage equals the particle's scale.
                    player.ChangeHealth(-1 * particle.mass.scale);
                    // Only the first lethal hit names the killer; -1 marks that no killer is
                    // recorded yet.
                    if (!player.IsAlive() && player.killedBy == -1)
                        player.killedBy = particle.ownerID;
                    // Recording the player and starting a timer keeps the same particle from
                    // damaging this player again while hasCollided still holds that index.
                    particle.hasCollided = player.playerIndex;
                    particle.hasCollidedTimer = Stopwatch.StartNew();
                }
            }
            return false;
        }

        /// <summary>
        /// Runs terrain collision for each prop still marked moving, using a fixed object height of
        /// 5.
        /// </summary>
        private void PropTerrain(List<Prop> props, Terrain terrain)
        {
            for (int i = 0; i < props.Count; i++)
            {
                //If the item hasn't already been marked as not moving...
                if (props[i].mass.isMoving == true)
                {
                    //If the prop is nearly at rest and not pushed upwards, it stops moving
                    ObjectTerrainCollision(props[i].mass, 5, terrain);
                    if ((props[i].mass.velocity.Length() <= 2) && (props[i].mass.totalForce.Y >= 0))
                        props[i].mass.isMoving = false;
                }
            }
        }

        /// <summary>
        /// Terrain-tests living humans only while they are moving, but tests living bots every
        /// time.
        /// </summary>
        private void PlayerTerrain(List<Human> humans, List<AI> bots, Terrain terrain)
        {
            for (int i = 0; i < humans.Count; i++)
            {
                //If the item hasn't already been marked as not moving...
                if ((humans[i].IsAlive()) && (humans[i].mass.isMoving == true))
                {
                    ObjectTerrainCollision(humans[i].mass, Player.DEFAULT_PLAYER_HEIGHT, terrain);
                }
            }

            for (int i = 0; i < bots.Count; i++)
            {
                if ((bots[i].IsAlive()))
                {
                    ObjectTerrainCollision(bots[i].mass, Player.DEFAULT_PLAYER_HEIGHT, terrain);
                }
            }
        }

        /// <summary>
        /// Applies impulse forces to an overlapping pair that is not two particles, provided the
        /// pair is approaching, and counts the contact on both masses.
        /// </summary>
        private void ObjectObjectCollision(Mass mass1, Mass mass2)
        {
            Vector3
                normalChange1 = new Vector3(),
                normalChange2 = new Vector3(),
                changeComponent = new Vector3();
            float totalMass = mass1.mass + mass2.mass;
            Vector3 normalVector = new Vector3();

            if (mass1.velocity.Length() >= mass2.velocity.Length())
            {
                normalVector = mass2.currentPosition - mass1.currentPosition;

                if (normalVector != Vector3.Zero)
                    normalVector.Normalize();

                // Same approach test as in ParticleInteraction: a reference mass moving away along
                // the normal leaves both masses untouched.
                if (mass1.velocity.Length() != 0 && (Vector3.Dot(mass1.velocity, normalVector) / mass1.velocity.Length()) < 0)
                    return;

                CalculateVelocityComponents(normalVector, mass1.velocity);
                normalChange1 = normalComponent;
                CalculateVelocityComponents(-normalVector, mass2.velocity);
                normalChange2 = normalComponent;
                changeComponent = normalChange1 - normalChange2;
                // Force is the two-body momentum change over one frame. With masses 2 and 2, a
                // change of (4,0,0) and dt 0.05, force1 is 2*2*(-4)/(0.05*4) = -80 along X.
                Vector3 force1 = 2 * mass2.mass * -changeComponent / (timeInterval * totalMass);
                Vector3 force2 = 2 * mass1.mass * changeComponent / (timeInterval * totalMass);
                mass1.AddForce(force1);
                mass2.AddForce(force2);
                mass1.numberOfCollision++;
                mass2.numberOfCollision++;
                mass1.isMoving = true;
                mass2.isMoving = true;
            }
            else
            {
                normalVector = mass1.currentPosition - mass2.currentPosition;

                if (normalVector != Vector3.Zero)
                    normalVector.Normalize();

                if (mass1.velocity.Length() != 0 && (Vector3.Dot(mass2.velocity, normalVector) / mass2.velocity.Length()) < 0)
                    return;
                
                CalculateVelocityComponents(normalVector, mass1.velocity);
                normalChange1 = normalComponent;
                CalculateVelocityComponents(-normalVector, mass2.velocity);
                normalChange2 = normalComponent;
                changeComponent = normalChange2 - normalChange1;
                Vector3 force1 = 2 * mass2.mass * changeComponent / (timeInterval * totalMass);
                Vector3 force2 = 2 * mass1.mass * -changeComponent / (timeInterval * totalMass);
                mass1.AddForce(force1);
                mass2.AddForce(force2);
                mass1.numberOfCollision++;
                mass2.numberOfCollision++;
                mass1.isMoving = true;
                mass2.isMoving = true;
            }
        }
        /// <summary>
        /// Tests an object against the surface to test for terrain collisions. If a collision occurs, it is calculated and acts as an external force on the mass.
        /// </summary>        
        public float ObjectTerrainCollision(Mass mass, int objectHeight, Terrain terrain)
        {
            #region Collision Test
            // Returns the depth diff, which is positive when the object's centre sits below the
            // terrain height plus half its height and negative when above. It also applies the
            // matching ground or gravity force.
            float height = 0;
            // The cast truncates toward zero, so -3.7 becomes -3, which the clamps below then
            // raise to 1.
            int translatedX = (int)mass.currentPosition.X;
            int translatedZ = (int)mass.currentPosition.Z;


            //Translate position into collision map coordinates
            if (translatedX <= 0)
                translatedX = 1;
            if (translatedZ <= 0)
                translatedZ = 1;

            // Indices stay between 1 and collisionMapSize - 1, so an object off the map samples
            // the nearest edge.
            if (translatedX >= Terrain.collisionMapSize)
                translatedX = Terrain.collisionMapSize - 1;
            if (translatedZ >= Terrain.collisionMapSize)
                translatedZ = Terrain.collisionMapSize - 1;


            height = terrain.collisionHeightData[translatedX, translatedZ];
            // objectHeight / 2 is integer division, so a height of 5 adds 2. With ground 100,
            // objectHeight 10 and Y 103, diff is 105 - 103 = 2, and the object is pushed out.
            float diff = (height + (objectHeight / 2)) - (mass.currentPosition.Y);
            #endregion
            // Local copies, so the clamping below does not alter the mass itself.
            Vector3 
                tempForce = mass.totalForce + Vector3.Zero,
                tempVelocity = mass.velocity + Vector3.Zero;

            // Sensors only measure depth and never receive forces.
            if (mass.objectType == Mass.ObjectType.SENSOR)
                return diff;

            // Above the surface the object feels gravity; with diff exactly 0 it gets no terrain
            // force at all.
            if (diff < 0)
            {
                mass.AddForce(mass.mass * Mass.accelDueToGravity);
            }
            else if (diff > 0)
            {
                // The normal comes from the vertex grid at terrainScaleFactor resolution, with X
                // selecting the row and Z the column.
                Vector3 surfaceNormal = Vector3.Zero + terrain.vertices[translatedZ / Terrain.terrainScaleFactor + (translatedX / Terrain.terrainScaleFactor) * Terrain.vertexMapSize].Normal;
                Vector3
                    normalComponentGravity = Vector3.Zero,
                    normalComponentVelocity = Vector3.Zero,
                    normalComponentForce = Vector3.Zero,
                    tangentComponentGravity = Vector3.Zero,
                    tangentComponentVelocity = Vector3.Zero,
                    tangentComponentForce = Vector3.Zero;

                // Gravity is split against the surface: the normal part serves as the friction
                // load, and the tangential part can be cancelled on slopes.
                CalculateVelocityComponents(surfaceNormal, Mass.accelDueToGravity);
                normalComponentGravity = normalComponent + Vector3.Zero;
                tangentComponentGravity = tangentialComponent + Vector3.Zero;

                mass.numberOfCollision++;
                //If the object is a particle...
                if (mass.objectType == Mass.ObjectType.PARTICLE)
                {
                    CalculateVelocityComponents(surfaceNormal, tempVelocity);
                    normalComponentVelocity = normalComponent + Vector3.Zero;
                    tangentComponentVelocity = tangentialComponent + Vector3.Zero;

                    CalculateVelocityComponents(surfaceNormal, tempForce);
                    normalComponentForce = normalComponent + Vector3.Zero;
                    tangentComponentForce = tangentialComponent + Vector3.Zero;

                    // fIn is the normal momentum per frame plus the normal part of the applied
                    // force, the total push into the ground. fInTangent is the same along the
                    // surface, including gravity's slope part.
                    Vector3 fIn = (mass.mass * normalComponentVelocity) / timeInterval + normalComponentForce;
                    Vector3 fInTangent = (mass.mass * tangentComponentVelocity) / timeInterval + tangentComponentForce + mass.mass * tangentComponentGravity;

                    // Only a push with a downward Y part is cancelled, so a particle already
                    // rebounding is not held down.
                    if (fIn.Y < 0)
                        mass.AddForce(-fIn);

                    mass.AddForce(-normalComponentVelocity);
                    // The restoring push grows with depth, with the terrain's particle tension and
                    // with the particle's COR.
                    mass.AddForce(diff * surfaceNormal * terrain.particleSurfaceTension * mass.COR);

                    // Below a tangential drive of 0.05, the particle gets neither slope-gravity
                    // cancellation nor friction.
                    if (fInTangent.Length() >= .05f)
                    {
                        mass.AddForce(mass.mass * -tangentComponentGravity);
                        mass.AddFriction(mass.dynamicFrictionCoefficient + terrain.mass.dynamicFrictionCoefficient, mass.mass * normalComponentGravity + normalComponentForce, fInTangent);
                    }
                }
                else
                {
                    // Upward parts are zeroed so the cancellation below removes only downward
                    // force and downward momentum.
                    if (tempForce.Y > 0)
                        tempForce.Y = 0;

                    if (tempVelocity.Y > 0)
                        tempVelocity.Y = 0;

                    if (mass.objectType == Mass.ObjectType.PLAYER || mass.objectType == Mass.ObjectType.SENSOR)
                    {
                        // A vertical speed above 70 percent of Player.MAX_VELOCITY counts as a
                        // ground impact and stores that ratio for fall damage. Slower contacts are
                        // classed by depth: under 20 is low, under 80 medium, otherwise high.
                        if (Math.Abs(mass.velocity.Y / Player.MAX_VELOCITY) > .7f)
                        {
                            mass.objectHitBy.Add(Mass.TerrainType.TERRAIN_GROUND);
                            mass.fallingDamageMultiplier = Math.Abs(mass.velocity.Y / Player.MAX_VELOCITY);
                        }
                        else if (diff < 20)
                            mass.objectHitBy.Add(Mass.TerrainType.TERRAIN_LOW);
                        else if (diff < 80)
                            mass.objectHitBy.Add(Mass.TerrainType.TERRAIN_MEDIUM);
                        else if (diff >= 80)
                            mass.objectHitBy.Add(Mass.TerrainType.TERRAIN_HIGH);

                        // Pushes out along the surface normal by depth times tension and cancels
                        // the downward parts. With tempVelocity.Y of -6, mass 2 and dt 0.02, the
                        // momentum term adds 600 upward.
                        mass.AddForce(diff * terrain.playerSurfaceTension * surfaceNormal - ((new Vector3(0, tempForce.Y, 0) + new Vector3(0, tempVelocity.Y * mass.mass / timeInterval, 0))));
                    }
                    else
                    {
                        // Props are pushed straight up rather than along the surface normal, using
                        // propSurfaceTension.
                        mass.AddForce(new Vector3(0, diff * terrain.propSurfaceTension, 0) - ((new Vector3(0, tempForce.Y, 0) + new Vector3(0, tempVelocity.Y * mass.mass / timeInterval, 0))));
                    }

                    // Only the tangential field from this split is used, as the direction handed
                    // to friction.
                    CalculateVelocityComponents(surfaceNormal, mass.velocity);

                    // Friction combines the object's and the terrain's dynamic coefficients, with
                    // the normal part of gravity times the mass as the load.
                    mass.AddFriction(mass.dynamicFrictionCoefficient + terrain.mass.dynamicFrictionCoefficient, normalComponentGravity * mass.mass, tangentialComponent);
                }
            }

            // Within this class the returned depth is used only for a player's sensor.
            return diff;
        }


        /// <summary>
        /// Takes a vector such as an object's total force and returns the tagential and normal components relative to a surface's normal vector.
        /// </summary>
        /// <param name="surfaceNormal">The surface normal that is used to mark change in direction.</param>
        /// <param name="objectVelocity">The force/velocity that is to be broken into components.</param>
        public void CalculateVelocityComponents(Vector3 surfaceNormal, Vector3 objectVelocity)
        {
            // Splits a vector into its part along surfaceNormal, taken to be unit length, and the
            // remainder, leaving both in the shared fields; vectors shorter than 0.01 give zero
            // components. Normal (0,1,0) and vector (3,-4,0) give a cosine of -0.8, a normal
            // magnitude of -4, normalComponent (0,-4,0) and tangentialComponent (-3,0,0).
            if (objectVelocity.Length() >= 0.01f)
            {
                float angle = (float)Math.Acos(Vector3.Dot(surfaceNormal, objectVelocity) / objectVelocity.Length());

                // Rounding can push the cosine just past ±1, where Acos returns NaN; past -1 the
                // velocity points against the normal, an angle of pi.
                if (float.IsNaN(angle))
                    angle = Vector3.Dot(surfaceNormal, objectVelocity) < 0 ? (float)Math.PI : 0;

                //Re-notate angle between force and normal vector
                float angleBetween = (float)(Math.PI / 2 - angle);
                //Resulting magnitude of the normal vector
                float magnitudeNormalComponent = objectVelocity.Length() * (float)Math.Sin(angleBetween);
                // Since sin(pi/2 - angle) equals cos(angle), the magnitude equals the dot product,
                // and this is the projection onto the normal.
                normalComponent = magnitudeNormalComponent * surfaceNormal;
                // The tangential field is negated: it holds normal minus vector, so it points
                // against the vector's motion along the surface.
                tangentialComponent = -(objectVelocity + -normalComponent);
            }
            else
            {
                normalComponent = Vector3.Zero;
                tangentialComponent = Vector3.Zero;
            }
        }

    } //class
} //namespace
