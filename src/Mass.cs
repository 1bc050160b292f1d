/*
 * Each Mass is one simulated point. Callers add forces, or a pending energy change, between
 * frames. UpdatePosition then turns the summed force into acceleration, moves the point one time
 * step and clears the force sum. It then calls EnforceBoundary, which pushes the point back inside
 * the terrain square and re-registers it in ObjectLibrary.lookupMap. Energy stays within -1 to 1
 * and sets the bounce coefficient COR. Rotate turns the facing axes, which Move and Strafe use to
 * choose force directions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ElementalGame
{
    /// <summary>
    /// Holds the state of one simulated body; the owning object is reached through
    /// gameObjectPointer.
    /// </summary>
    public class Mass
    {
        public static int MASS_LENGTH = 8;
        public static float MASS_NORMALIZER = 0;

        // physical properties

        public static Vector3 accelDueToGravity = Vector3.Zero;
        public static float gravityForce = -400f; // fps gravitational force (negative is down)

        /// <summary>
        /// Sides an object can be touching; entries go into hitWhere.
        /// </summary>
        public enum HitWhere { LEFT, RIGHT, UP, DOWN };

        public GameObject gameObjectPointer;
        public ObjectType objectType;
        public enum ObjectType { PARTICLE, PADDEDROOM, PROP, PLAYER, TERRAIN, SKYSPHERE, SENSOR, NONE };

        public List<HitWhere> hitWhere = new List<HitWhere>(); //for determining if the object is against a wall
        /// <summary>
        /// Terrain kinds that touched this mass; ClearValues empties it.
        /// </summary>
        public List<TerrainType> objectHitBy = new List<TerrainType>();
        public enum TerrainType { TERRAIN_GROUND, TERRAIN_HIGH, TERRAIN_MEDIUM, TERRAIN_LOW, NONE };

        /// <summary>
        /// UpdatePosition divides totalForce by this value, so it must not be zero; ClearValues
        /// sets it to 1.
        /// </summary>
        public float mass = 0f;
        /// <summary>
        /// Kept between -1 and 1 by UpdateEnergy; UpdatePosition derives COR from it.
        /// </summary>
        public float energy = 0f;
        /// <summary>
        /// Pending change added by ChangeEnergy and applied by UpdateEnergy at the end of
        /// UpdatePosition.
        /// </summary>
        public float newEnergy = 0f;
        public float stateChangeThreshold = 0f;
        /// <summary>
        /// Overwritten on every moving step of UpdatePosition as 0.5 - energy / 2, so any value set
        /// elsewhere lasts only until the next move.
        /// </summary>
        public float COR = 0f;
        public float staticFrictionCoefficient = 0f;
        public float dynamicFrictionCoefficient = 0f;
        public Quaternion currentRotation = new Quaternion();
        public bool isChanging = false;

        public Vector3 normalVector = new Vector3();
        public Vector3 upVector = new Vector3();
        public Vector3 perpVector = new Vector3();

        public Vector3 currentPosition = new Vector3();
        public Vector3 lastPosition = new Vector3();
        public Vector3 acceleration = new Vector3();
        public Vector3 velocity = new Vector3();
        public Vector3 totalForce = new Vector3();

        public bool isMoving = false;
        /// <summary>
        /// Reset to false at the start of every UpdatePosition call.
        /// </summary>
        public bool collisionChecked = false;
        public float fallingDamageMultiplier = 0f;
        public int numberOfCollision = 0;

        public float scale = 1f;
        public float adhesion = 0.1f;
        public float cohesion = 0.5f;
        public int objectHeight;

        public Mass()
        {
            this.totalForce = Vector3.Zero;
            velocity = Vector3.Zero;
        }

        /// <summary>
        /// Returns the mass to a blank state for reuse. Mass and scale go to 1. Adhesion and
        /// cohesion go to 0, not to their field initial values of 0.1 and 0.5.
        /// </summary>
        public void ClearValues()
        {
            this.objectType = Mass.ObjectType.NONE;
            this.objectHeight = 0;
            this.gameObjectPointer = null;
            this.currentRotation = Quaternion.Identity;
            this.normalVector = Vector3.Zero;
            this.upVector = Vector3.Zero;
            this.perpVector = Vector3.Zero;
            this.numberOfCollision = 0;

            this.currentPosition = Vector3.Zero;
            this.lastPosition = Vector3.Zero;
            this.acceleration = Vector3.Zero;
            this.velocity = Vector3.Zero;
            this.totalForce = Vector3.Zero;

            this.mass = 1f;
            this.scale = 1f;
            this.adhesion = 0f;
            this.cohesion = 0f;

            this.energy = 0f;
            this.newEnergy = 0f;
            this.stateChangeThreshold = 0f;
            this.COR = 0f;
            this.staticFrictionCoefficient = 0f;
            this.dynamicFrictionCoefficient = 0f;
            this.isChanging = false;
            this.isMoving = false;
            this.collisionChecked = false;
            objectHitBy.Clear();
            this.fallingDamageMultiplier = 0f;
        }

        /// <summary>
        /// Set the default 3D position for this Mass
        /// </summary>
        /// <param name="position"></param>
        /// <param name="reference"></param>
        public void SetPosition(Vector3 position, Vector3 reference)
        {
            // Resets the facing to +Z, the up axis to +Y and the side axis to -X before turning
            // toward the reference point.
            this.normalVector = new Vector3(0, 0, 1);
            this.normalVector.Normalize(); //normalizeed
            this.upVector = new Vector3(0, 1, 0);
            this.perpVector = new Vector3(-1, 0, 0);
            

            // The negated identity quaternion gives the same orientation as the identity.
            currentRotation = -Quaternion.Identity;

            Vector2 e = new Vector2(0, 1);
            Vector2 u = new Vector2(1, 0);

            // Unit direction from the position to the reference point.
            Vector3 positionToReference = reference - position;
            positionToReference.Normalize();

            // The direction's X and Z parts. They are not renormalized after Y is dropped, so the
            // acos below is exact only for level directions.
            Vector2 posToRefXY = new Vector2(positionToReference.X, positionToReference.Z);
            Vector2 posToRefZY = new Vector2(positionToReference.Z, positionToReference.Y);

            // The angle between +Z and that horizontal direction is acos of the Z part, which lies
            // in 0 to pi.
            float angleXY = (float)Math.Acos(Vector2.Dot(e, posToRefXY));
            float angleZY = 0;

            Vector3 f = Vector3.Cross(Vector3.UnitZ, positionToReference);
            // The Y part of UnitZ cross the direction equals the direction's X part. A reference
            // at or toward -X makes the turn negative, and one toward +X makes it positive.
            if (f.Y <= 0)
                angleXY = -Math.Abs(angleXY);
            else
                angleXY = Math.Abs(angleXY);
            // Example: the reference lies straight along +X, so the direction is (1,0,0). The
            // angle is pi/2 and the sign is positive. Rotate receives -pi/2, which turns the
            // horizontal quaternion by +pi/2 about Y, and the facing goes from (0,0,1) to (1,0,0).
            Rotate(angleZY, -angleXY);

            this.currentPosition = Vector3.Zero + position;
            // Putting lastPosition one unit behind the facing makes it differ from
            // currentPosition, so the first UpdatePosition takes the moving branch.
            this.lastPosition = position - this.normalVector;
        }

        public void AddGravity()
        {
            // This field is static, so setting it changes gravity for every Mass; the value is (0,
            // -400, 0).
            accelDueToGravity = new Vector3(0, Mass.gravityForce, 0);
        }

        public void RemoveGravity()
        {
            accelDueToGravity = Vector3.Zero;
        }

        public void AddFriction(float totalFriction, Vector3 perpendicularForce, Vector3 tangentialDirection)
        {
            // Zero-length directions are left as they are, so no division by zero happens and the
            // friction force becomes zero.
            if (tangentialDirection.Length() != 0)
                tangentialDirection.Normalize();
            // The added force is the coefficient times the size of the perpendicular force, along
            // the unit tangential direction.
            this.totalForce = this.totalForce + (totalFriction) * (Math.Abs(perpendicularForce.Length())) * (tangentialDirection);
        }

        public void AddForce(Vector3 force)
        {
            this.totalForce = this.totalForce + force;
        }

        public void UpdatePosition(float dt)
        {
            // Cleared each step so collision code can mark the mass again this frame.
            this.collisionChecked = false;
            //block to update position
            if (currentPosition != lastPosition || totalForce != Vector3.Zero)
            {
                // Reached when the mass moved last step or has a pending force.
                this.isMoving = true;
                // Maps energy -1..1 onto COR 1..0; energy 0 gives 0.5, and energy 0.4 gives 0.3.
                this.COR = 0.5f - this.energy / 2;
                this.lastPosition = this.currentPosition;
                // Forces are used once and cleared, so callers must add them again before each
                // step.
                this.acceleration = totalForce / mass;
                this.totalForce = Vector3.Zero;
                // Constant-acceleration step measured from the position just saved.
                this.currentPosition = this.lastPosition + (velocity * dt) + .5f * this.acceleration * dt * dt;
                // A NaN position ends the step early. Velocity, the boundary check and the pending
                // energy change are then all skipped.
                if (float.IsNaN(this.currentPosition.X))
                {
                    return;
                }
                // Velocity is updated after the position, so the position step used the old
                // velocity.
                this.velocity = this.velocity + this.acceleration * dt;
                EnforceBoundary(dt);
            }
            else
            {
                this.isMoving = false;
            }

            // Pending energy is applied whether or not the mass moved.
            if (this.newEnergy != 0)
                UpdateEnergy();
        }
        /// <summary>
        /// Sets energy directly, without the -1..1 clamp applied by UpdateEnergy.
        /// </summary>
        public void SetEnergy(float newEnergyValue)
        {
            this.energy = newEnergyValue;
            // Truncation toward zero snaps any value between -0.1 and 0.1 to 0; for example 0.09
            // gives 0.9, then 0.
            if ((int)(this.energy * 10) == 0)
            {
                this.energy = 0;
            }

        }

        /// <summary>
        /// Each correction is wrapped in RemoveLast and SetPosition on the lookup map. Edges run
        /// from 0 to (vertexMapSize - 1) * terrainScaleFactor on X and Z; on Y only the upper edge
        /// is checked for currentPosition.
        /// </summary>
        public void EnforceBoundary(float dt)
        {
            // For all in boundry changes, it's required that the mass move it self in the hashmap 
            if (this.currentPosition.X < 0)
            {
                // Snaps the point to 1 and its previous position to 0, so the two still differ and
                // the mass keeps moving.
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.X = 1;
                this.lastPosition.X = 0;
                // This force is applied on the next step as a velocity change of -2 * v * COR.
                // With v = 10 and COR 0.5 the change is -10 and X velocity stops; with COR 1 the
                // velocity reverses.
                AddForce(new Vector3(-2 * mass * this.velocity.X * COR / dt, 0, 0));
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            // At the far edge the point goes 1 unit inside it and the previous position 2 units
            // inside it.
            if (this.currentPosition.X > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.X = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 1;
                this.lastPosition.X = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                AddForce(new Vector3(-2 * mass * this.velocity.X * COR / dt, 0, 0));
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.currentPosition.Y > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.Y = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 1;
                this.lastPosition.Y = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                AddForce(new Vector3(0, -2 * mass * this.velocity.Y * COR / dt, 0));
                ObjectLibrary.lookupMap.SetPosition(this);
            }

            if (this.currentPosition.Z < 0)
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.Z = 1;
                this.lastPosition.Z = 0;
                AddForce(new Vector3(0, 0, -2 * mass * this.velocity.Z * COR / dt));
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.currentPosition.Z > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.Z = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 1;
                this.lastPosition.Z = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                AddForce(new Vector3(0, 0, -2 * mass * this.velocity.Z * COR / dt));
                ObjectLibrary.lookupMap.SetPosition(this);
            }

            // NaN coordinates are reset to 1, and the previous value to 0, except on X where it is
            // also 1. No bounce force is added.
            if (float.IsNaN(this.currentPosition.X))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.X = 1;
                this.lastPosition.X = 1;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (float.IsNaN(this.currentPosition.Y))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.Y = 1;
                this.lastPosition.Y = 0;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (float.IsNaN(this.currentPosition.Z))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.currentPosition.Z = 1;
                this.lastPosition.Z = 0;
                ObjectLibrary.lookupMap.SetPosition(this);
            }

            // The previous position is also kept within the edges, with Y checked at both ends
            // here.
            if (this.lastPosition.X < 0)
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.X = 0;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.lastPosition.X > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.X = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.lastPosition.Y < 0)
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.Y = 0;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.lastPosition.Y > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.Y = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                ObjectLibrary.lookupMap.SetPosition(this);
            }

            if (this.lastPosition.Z < 0)
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.Z = 0;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
            if (this.lastPosition.Z > (((float)Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor))
            {
                ObjectLibrary.lookupMap.RemoveLast(this);
                this.lastPosition.Z = (Terrain.vertexMapSize - 1) * Terrain.terrainScaleFactor - 2;
                ObjectLibrary.lookupMap.SetPosition(this);
            }
        }

        /// <summary>
        /// Applies the pending change, then clamps. For example, 0.95 + 0.2 = 1.15 becomes 1, and
        /// 0.05 + 0.03 = 0.08 snaps to 0.
        /// </summary>
        public void UpdateEnergy()
        {
            this.energy += this.newEnergy;
            newEnergy = 0;
            if (this.energy > 1)
            {
                this.energy = 1;
            }
            else if (this.energy < -1)
            {
                this.energy = -1;
            }
            if ((int)(this.energy * 10) == 0)
            {
                this.energy = 0;
            }
        }

        /// <summary>
        /// Changes add up until the next UpdatePosition applies them.
        /// </summary>
        public void ChangeEnergy(float amount)
        {
            this.newEnergy = this.newEnergy + amount;

            
        }

        /// <summary>
        /// Pushes sideways along perpVector, which Rotate keeps in line with the facing.
        /// </summary>
        public void Strafe(float dx)
        {
            AddForce((this.perpVector) * dx);
        }

        public void Move(float dn)
        {
            AddForce((this.normalVector) * dn);
        }

        /// <summary>
        /// Rotate the axis
        /// </summary>
        /// <param name="dVert"></param>
        /// <param name="dHoriz"></param>
        public void Rotate(float dVert, float dHoriz)
        {
            // The vertical turn is about the current side axis; the horizontal turn is about
            // upVector, which Rotate never changes.
            Quaternion vert = Quaternion.CreateFromAxisAngle(this.perpVector, dVert);
            Quaternion horiz = Quaternion.CreateFromAxisAngle(this.upVector, -dHoriz);
            Quaternion used;

            // Facing as it would be after both turns.
            Vector3 tempDir = Vector3.Transform(this.normalVector, Matrix.CreateFromQuaternion(horiz * vert));
            // Angle in radians between the current facing and world up.
            double currentAngle = Math.Acos(Vector3.Dot(this.normalVector,new Vector3(0,1,0)));
            double tempAngle = Math.Acos(Vector3.Dot(this.normalVector, tempDir));
            double diff;
            // Estimates the new angle from world up by adding or removing the size of the turn,
            // according to the sign of dVert.
            if (dVert > 0)
                diff = currentAngle - tempAngle;
            else
                diff = currentAngle + tempAngle;

            // If the result would fall under 0.5 radians or over 3 radians from up, the pitch is
            // dropped and only the yaw is used. For example, a facing 0.6 from up with dVert 0.2
            // gives 0.4, so only the yaw applies.
            if (diff < 0.5 || diff > 3)
                used = horiz;
            else
                used = horiz*vert;

            // compute change to make to rotation quaternion
            this.currentRotation = Quaternion.Normalize(used * currentRotation);

            // update vertical and horizontal axis
            this.normalVector = Vector3.Transform(this.normalVector, Matrix.CreateFromQuaternion(used));
            // Facing and side axis turn by the same quaternion, so they stay perpendicular.
            this.perpVector = Vector3.Transform(this.perpVector, Matrix.CreateFromQuaternion(used));
        }
    }
}
