/*
 * The SkySphere is the backdrop of a level: one sphere model, textured from the level's <sky>
 * element, that is centred on the camera every time it is drawn, so the camera can never reach
 * its edge. It is drawn first and with the depth buffer off, so everything drawn after it lies in
 * front of it whatever its radius. It takes part in no collision and casts no shadow; its Mass
 * only marks the pool entry as the sky.
 *
 * The level file form is:
 *     <sky texture="_textures/EarthSky" />
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    /// <summary>
    /// The sky around the camera, loaded once per game and textured once per level.
    /// </summary>
    public class SkySphere : GameObject
    {
        /// <summary>
        /// Radius of the drawn sphere in world units: wider than the largest terrain, well inside
        /// the 100000 far plane of every projection the game uses.
        /// </summary>
        public const float SKY_RADIUS = 5000f;

        private const string SKY_MODEL = "_models/skysphere";
        private const string SKY_BUMP_TEXTURE = "_textures/SkyBump";
        private const string SKY_TECHNIQUE = "BasicLightingNoShadowsShaderMain";

        private Mass _mass;                         // our mass
        private Model _model;                       // The sphere this object draws
        private Effect _effect;                     // Effect file pointer for model
        private BasicEffect _basicEffect;

        private List<Texture2D> _textureList = new List<Texture2D>();
        private Texture2D skyTexture;
        private Texture2D skyBumpTexture;

        #region Shader Variables
        // The sky is lit fully and shows no highlight, so its colour comes from the texture alone.
        private float[] materialDiffuse = { 1.0f, 1.0f, 1.0f, 1.0f };
        private float[] materialSpecular = { 0.0f, 0.0f, 0.0f, 1.0f };

        private Matrix _matrix = new Matrix();      // our matrix for our position and orientation
        #endregion

        private BoundingSphere _boundingSphere;     // the sphere as last drawn
        private string _objectModelName = SKY_MODEL;

        #region Accessor Methods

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

        public List<Texture2D> textureList
        {
            get { return _textureList; }
            set { _textureList = value; }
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

        public string objectModelName
        {
            get { return _objectModelName; }
            set { _objectModelName = value; }
        }

        #endregion

        public SkySphere(Mass darkMass)
        {
            mass = darkMass;
            // Registers the sky in its Mass, as Terrain does, so code walking the pool can tell
            // the entry apart and reach this object through gameObjectPointer.
            mass.objectType = Mass.ObjectType.SKYSPHERE;
            mass.gameObjectPointer = this;
        }

        /// <summary>
        /// Loads what every level shares: the sphere model, the shared shader and a flat bump map.
        /// The model's mesh parts are given the shared shader, as the particle and player models
        /// are.
        /// </summary>
        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            effect = content.Load<Effect>("Shaders/ElementalGPU");
            model = content.Load<Model>(SKY_MODEL);
            skyBumpTexture = content.Load<Texture2D>(SKY_BUMP_TEXTURE);

            foreach (ModelMesh mesh in model.Meshes)
            {
                for (int parts = 0; parts < mesh.MeshParts.Count; ++parts)
                {
                    mesh.MeshParts[parts].Effect = effect;
                }
            }
        }

        /// <summary>
        /// Reads the level's sky element. ObjectLibrary calls this only when the level has one; a
        /// level without it keeps the sky of the level loaded before, as Terrain keeps its
        /// textures when its node is not named "terrain".
        /// </summary>
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            if (node.Name == "sky")
            {
                skyTexture = content.Load<Texture2D>(node.Attributes["texture"].Value);

                // Index 0 is the sky colour, 1 the bump map, in the order Terrain keeps.
                textureList.Clear();
                textureList.Add(skyTexture);
                textureList.Add(skyBumpTexture);
            }
        }

        /// <summary>
        /// The sky does not change while a level runs.
        /// </summary>
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
        }

        /// <summary>
        /// The sky casts no shadow: drawing it into the light's map would cover the whole level.
        /// </summary>
        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
        }

        /// <summary>
        /// Draws the sphere centred on the camera. The ModelManager is not used, since the previews
        /// pass a new, empty one; the frustum is not tested, since the camera is always inside.
        /// </summary>
        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager)
        {
            // Nothing to draw before LoadGame, or before any level has named a sky texture.
            if (effect == null || model == null || skyTexture == null)
            {
                return;
            }

            // The inverse of the view matrix is the camera's world matrix; its translation row is
            // the eye position.
            Vector3 eyePosition = Matrix.Invert(matrixModelView).Translation;

            // Scaled, then moved to the eye, so the sky follows the camera but not its rotation.
            matrix = Matrix.CreateScale(SKY_RADIUS) * Matrix.CreateTranslation(eyePosition);

            _boundingSphere.Center = eyePosition;
            _boundingSphere.Radius = SKY_RADIUS;

            effect.Parameters["WorldViewProj"].SetValue(matrix * matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(matrix);
            effect.Parameters["coreShininess"].SetValue(7000f);
            effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);
            effect.Parameters["modelTexture1"].SetValue(skyTexture);
            effect.Parameters["bumpTexture1"].SetValue(skyBumpTexture);

            // With the depth buffer off the sky neither hides nor is hidden by what was drawn, and
            // writes no depth, so the terrain and objects drawn next all land in front of it. The
            // camera is inside the sphere, so no face may be culled.
            graphicsDevice.RenderState.DepthBufferEnable = false;
            graphicsDevice.RenderState.CullMode = CullMode.None;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect e in mesh.Effects)
                {
                    // Lit without the shadow maps, the technique the player preview uses.
                    e.CurrentTechnique = effect.Techniques[SKY_TECHNIQUE];
                }
                mesh.Draw();
            }

            // The rest of the scene is drawn with depth testing, as DisableSpriteBatches leaves it.
            graphicsDevice.RenderState.DepthBufferEnable = true;
        }
    }
}
