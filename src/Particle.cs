/*
 * A fired projectile of earth, water or air that lives on a Mass taken from the shared pool in
 * ObjectLibrary. The constructor claims the mass and links it back to the particle; Attack sets
 * the type, then LoadGame picks mass and COR by type. Each Update releases the owner-hurt and
 * re-collision locks once their timers run out, moves the mass, animates waveRadius or spin by
 * type, and frees the mass after repeated collisions when it is light. Draw and DrawShadow set
 * parameters on ParticleManager's shared effect and draw the shared particle model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ElementalGame
{
    public class Particle : GameObject
    {
        /// <summary>
        /// Milliseconds after the shot after which Update sets hurtOwner, letting the particle harm
        /// its shooter.
        /// </summary>
        public const int HURT_OWNER_TIME_MILLISEC = 5000;
        /// <summary>
        /// Milliseconds of hasCollidedTimer after which Update resets hasCollided to -1.
        /// </summary>
        public const int TIME_TO_COLLIDE_AGAIN_MILLISEC = 500;

        public enum ParticleType
        {
            /// <summary>
            /// Draw sends Earth as 0, Water as 1 and Air as 2 in particleType.Y, set explicitly
            /// rather than from the enum value.
            /// </summary>
            Earth,
            Water,
            Air
        }

        public enum State
        {
            Solid,
            Liquid,
            Gas
        }
        /// <summary>
        /// Set by Attack after construction and before LoadGame, which picks mass and COR from it.
        /// </summary>
        public ParticleType particleType;

        /// <summary>
        /// False for the first HURT_OWNER_TIME_MILLISEC after a shot, so the shooter cannot be hurt
        /// by it during that time.
        /// </summary>
        public bool hurtOwner;

        public bool hasBeenShot;

        public float distanceTravelled;

        /// <summary>
        /// Animated in Update and passed to the shader as WaveRadius; its bounds depend on the
        /// particle type.
        /// </summary>
        public float waveRadius;

        /// <summary>
        /// Starts false, so the first Update steps waveRadius downward unless it is already below
        /// that type's lower bound.
        /// </summary>
        public bool waveIncreasing;

        //for disallowing prop particle collisions for a certain time.
        public int hasCollided = -1;

        //the gameObject
        private int _id;
        /// <summary>
        /// Same storage as the mass property; Draw reads energy through this field.
        /// </summary>
        public Mass _mass;
        private Model _model;
        private Effect _effect;
        private BasicEffect _basicEffect;

        /// <summary>
        /// Centered on the mass in LoadGame and after each move in Update; Attack sets its radius
        /// to the mass scale.
        /// </summary>
        public BoundingSphere _boundingSphere;

        //the textures to use for the gameObject
        private List<Texture2D> _textureList = new List<Texture2D>();
        private string _objectModelName;

        /// <summary>
        /// The world-view-projection transformation matrix.
        /// </summary>
        private Matrix _matrix = new Matrix();

        
        
        /// <summary>
        /// This is the shininess of the target in the scene. Specular lighting will
        /// be more spread out with a low Shininess value. The same is true of
        /// a darker lighting environment.
        /// </summary>
        public float materialShininess = 7000.0f;

        /// <summary>
        /// Used to help represent material "color" via diffuse lighting.
        ///  </summary>
        private float[] materialDiffuse = new float[] { 0.3f, 0.3f, 0.3f, 1.0f };
       
        /// <summary>
        /// Used to help represent material "color" via specular highlights.
        /// </summary>
        private float[] materialSpecular = new float[] { 0.3f, 0.3f, 0.3f, 1.0f };

        //source: user id that shot the particle
        public int ownerID = -1;

        //answers the question: is enough time elapsed for owner to be hurt by the particle?
        public Stopwatch hurtOwnerTimer = new Stopwatch();

        public Stopwatch hasCollidedTimer = new Stopwatch();

        /// <summary>
        /// Claims a pool mass: a non-null gameObjectPointer is what Attack's search treats as
        /// taken.
        /// </summary>
        public Particle(Mass darkMass)
        {
            mass = darkMass;
            this.mass.objectType = Mass.ObjectType.PARTICLE;
            hasBeenShot = true;
            mass.gameObjectPointer = this;
        }

        /// <summary>
        /// Resets the bounding sphere to radius 1 and sets mass and COR by type; Attack later
        /// overwrites the mass and the radius, so COR is the value from here that lasts.
        /// </summary>
        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            this._boundingSphere.Center = Vector3.Zero + mass.currentPosition;
            this._boundingSphere.Radius = 1.0f;
            mass.objectHeight = 2;


            switch (particleType)
            {
                case ParticleType.Earth:
                    {
                        mass.mass = EarthProperties.EARTH_MASS;
                        mass.COR = EarthProperties.EARTH_COR;
                        break;
                    }
                case ParticleType.Water:
                    {
                        mass.mass = WaterProperties.WATER_MASS;
                        mass.COR = WaterProperties.WATER_COR;
                        break;
                    }
                case ParticleType.Air:
                    {
                        mass.mass = AirProperties.WIND_MASS;
                        mass.COR = AirProperties.WIND_COR;
                        break;
                    }

            }

        }

        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            // Water gets a shininess of 70 instead of the default 7000, which spreads its
            // highlight; the node is not read.
            if (particleType == ParticleType.Water)
            {
                materialShininess = 70f;
            }
        }

        /// <summary>
        /// Runs once per frame: clears the two timed flags, moves the mass, animates by type, and
        /// frees the mass after repeated collisions.
        /// </summary>
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
            // The Stopwatch keeps running from Attack, so the check measures time since the shot.
            if (hurtOwner == false && hurtOwnerTimer.ElapsedMilliseconds >= HURT_OWNER_TIME_MILLISEC)
            {
                hurtOwner = true;
                hurtOwnerTimer.Stop();
            }

            if (hasCollided > -1 && hasCollidedTimer.ElapsedMilliseconds >= TIME_TO_COLLIDE_AGAIN_MILLISEC)
            {
                hasCollided = -1;
                hasCollidedTimer.Stop();
            }

            // The sphere follows the mass only after the move.
            mass.UpdatePosition(dt);
            this._boundingSphere.Center = Vector3.Zero + mass.currentPosition;
            switch (particleType)
            {
                case ParticleType.Water:
                    {

                        // Water swings waveRadius between about pi and 2 pi in steps of 0.005 per
                        // update, not scaled by dt; from Attack's start of 1 it first turns upward
                        // and takes about 1057 updates to pass 2 pi.
                        if (waveIncreasing)
                        {
                            if (waveRadius > 2 * Math.PI)
                            {
                                waveIncreasing = false;
                            }
                            else
                            {
                                waveRadius += 0.005f;
                            }
                        }
                        else
                        {
                            if (waveRadius < Math.PI)
                            {
                                waveIncreasing = true;
                            }
                            else
                            {
                                waveRadius -= 0.005f;
                            }
                        }
                        break;
                    }
                case ParticleType.Earth:
                    {
                        // Earth swings waveRadius between 0.5 and 2 in steps of 0.001; from a
                        // start of 1 it first falls, reaching 0.5 after about 500 updates.
                        if (waveIncreasing)
                        {
                            if (waveRadius > 2)
                            {
                                waveIncreasing = false;
                            }
                            else
                            {
                                waveRadius += 0.001f;
                            }
                        }
                        else
                        {
                            if (waveRadius < 0.5f)
                            {
                                waveIncreasing = true;
                            }
                            else
                            {
                                waveRadius -= 0.001f;
                            }
                        }
                        break;
                    }
                case ParticleType.Air:
                    {
                        // Air particles spin by a fixed amount every update instead of animating
                        // waveRadius.
                        mass.Rotate(0f, .2f);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Attack floors mass at 1.5, so only shots with a mass value of 42 or less (42 / 25 =
            // 1.68) end this way; the mass is removed from both its last and current lookupMap
            // cells and then cleared.
            if (mass.numberOfCollision > 5 && mass.mass <= 1.7f)
            {
                ObjectLibrary.lookupMap.RemoveLast(mass);
                ObjectLibrary.lookupMap.RemoveCurrent(mass);
                mass.ClearValues();
            }
        }

        /// <summary>
        /// Draws the particle's shadow.
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="modelManager"></param>
        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
            // The world matrix scales, then rotates, then translates, so the scale applies in
            // model space.
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation)
                * Matrix.CreateTranslation(mass.currentPosition);

            // The shadow pass uses Renderer.lightView and only the first light matrix, while Draw
            // uses separate views for two lights.
            ParticleManager.effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView * Renderer.lightProj);

            //In case this is suitable for earth particles, but not water particles, only draw
            //shadows for each model mesh, not model meshpart.
            foreach (ModelMesh modelMesh in ParticleManager.particleModel.Meshes)
            {
                foreach (Effect effect in modelMesh.Effects)
                {
                    // The particle model is shared, so the technique is set on every call; Draw
                    // sets it back to ParticleShaderMain.
                    effect.CurrentTechnique = ParticleManager.effect.Techniques["ShadowMap"];
                }
                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Draws the particle
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="matrixModelView"></param>
        /// <param name="matrixProjection"></param>
        /// <param name="modelManager"></param>
        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager)
        {
            // All particles share ParticleManager.effect, so each draw sets every parameter it
            // relies on.
            ParticleManager.effect.Parameters["coreShininess"].SetValue(materialShininess);
            ParticleManager.effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            ParticleManager.effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);

            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation)
                * Matrix.CreateTranslation(mass.currentPosition);

            
            // X and W stay 0; Y carries the type code and Z the energy.
            Vector4 type = new Vector4(0f);
            if (this.particleType == ParticleType.Earth)
            {
                type.Y = 0;
            }
            if (this.particleType == ParticleType.Water)
            {
                type.Y = 1;
            }
            if (this.particleType == ParticleType.Air)
            {
                type.Y = 2;
            }
            type.Z = this._mass.energy;

            ParticleManager.effect.Parameters["particleType"].SetValue(type);
            ParticleManager.effect.Parameters["WorldViewProj"].SetValue(matrix * matrixModelView * matrixProjection);
            ParticleManager.effect.Parameters["World"].SetValue(matrix);
            ParticleManager.effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView1 * Renderer.lightProj);
            ParticleManager.effect.Parameters["LightWorldViewProj2"].SetValue(matrix * Renderer.lightView2 * Renderer.lightProj);
            // Maps energy from -1..1 onto 0..1: energy 1 gives 1, 0 gives 0.5 and -1 gives 0.
            ParticleManager.effect.Parameters["boulderEnergyValue"].SetValue(this.mass.energy / 2 + .5f);

            ParticleManager.effect.Parameters["WaveRadius"].SetValue(waveRadius);

            switch (particleType)
            {
                case ParticleType.Air:
                    {
                        // Each type puts its hot texture pair in slot 2 and its cold pair in slot
                        // 1.
                        ParticleManager.effect.Parameters["modelTexture2"].SetValue(ParticleManager.hotAirTex);                        
                        ParticleManager.effect.Parameters["bumpTexture2"].SetValue(ParticleManager.hotAirTexBump);
                        ParticleManager.effect.Parameters["modelTexture1"].SetValue(ParticleManager.coldAirTex);
                        ParticleManager.effect.Parameters["bumpTexture1"].SetValue(ParticleManager.coldAirTexBump);
                        break;
                    }
                case ParticleType.Earth:
                    {
                        ParticleManager.effect.Parameters["modelTexture2"].SetValue(ParticleManager.hotEarthTex);
                        ParticleManager.effect.Parameters["bumpTexture2"].SetValue(ParticleManager.hotEarthTexBump);
                        ParticleManager.effect.Parameters["modelTexture1"].SetValue(ParticleManager.coldEarthTex);
                        ParticleManager.effect.Parameters["bumpTexture1"].SetValue(ParticleManager.coldEarthTexBump);
                        break;
                    }
                case ParticleType.Water:
                    {
                        ParticleManager.effect.Parameters["modelTexture2"].SetValue(ParticleManager.hotWaterTex);
                        ParticleManager.effect.Parameters["bumpTexture2"].SetValue(ParticleManager.hotWaterTexBump);
                        ParticleManager.effect.Parameters["modelTexture1"].SetValue(ParticleManager.coldWaterTex);
                        ParticleManager.effect.Parameters["bumpTexture1"].SetValue(ParticleManager.coldWaterTexBump);
                        break;
                    }
            }

            //Draw each mesh of each model individually, so change the material parameters accordingly
            foreach (ModelMesh modelMesh in ParticleManager.particleModel.Meshes)
            {
                foreach (Effect effect in modelMesh.Effects)
                {
                    effect.CurrentTechnique = ParticleManager.effect.Techniques["ParticleShaderMain"];
                }
                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Moves energy 0.001 toward zero per call and marks the mass as no longer changing only
        /// when energy is exactly 0; the particle argument is not read.
        /// </summary>
        private void DissipateHeat(Particle particle)
        {
            if (this.mass.energy > 0)
                this.mass.ChangeEnergy(-.001f);
            else if (this.mass.energy < 0)
                this.mass.ChangeEnergy(.001f);
            else
                this.mass.isChanging = false;
        }

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Property over _mass; both names reach the same Mass.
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


        /// <summary>
        /// Holds the scale-rotation-translation matrix rebuilt by Draw and DrawShadow.
        /// </summary>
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

        public List<Texture2D> textureList
        {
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
