/*
 * A Prop is a scenery object that owns a Mass for its position, rotation and scale. LoadLevel sets
 * the collision sphere and physics defaults from propType and loads the shared shader. Update
 * steps the Mass. DrawShadow and Draw build the world matrix from the Mass. They get models and
 * textures from the ModelManager entry named by propSubType and pass matrices to the shader before
 * drawing each mesh. LoadLevel must run first, because both draw methods use the effect it loads.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace ElementalGame
{
    /// <summary>
    /// Renders and moves one piece of scenery.
    /// </summary>
    public class Prop : GameObject
    {
        /// <summary>
        /// Matched exactly in LoadLevel. Other values leave the bounding radius at its default.
        /// </summary>
        public string propType;
        /// <summary>
        /// Key used to look up models and textures in ModelManager.
        /// </summary>
        public string propSubType;

        // private calculations
        private int _id;
        /// <summary>
        /// Public as well as wrapped by the mass property; both reach the same Mass.
        /// </summary>
        public Mass _mass;
        private Model _model;
        private Effect _effect;
        private BasicEffect _basicEffect;
        private BoundingSphere _boundingSphere;
        private string _objectModelName;

        // other private propertities for rendering
        private Matrix _matrix = new Matrix();
        private List<Texture2D> _textureList = new List<Texture2D>();

        /// <summary>
        /// UpdatePosition recomputes COR from energy on every moving step, so this near-1 value
        /// lasts only until the prop first moves.
        /// </summary>
        public Prop(Mass darkMass)
        {
            this.mass = darkMass;
            mass.COR = .99999f;
        }

        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
        }

        /// <summary>
        /// Radius by type: object 10 * scale, tree scale, rock scale / 10. At scale 2 these are 20,
        /// 2 and 0.2.
        /// </summary>
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
            // each object type has it's own parameters to setup, hardcoded
            
            
            if (propType == "object")
            {
                mass.mass = 10f;
                _boundingSphere.Radius = 5 * mass.scale * 2;
            }
            if (propType == "tree")
            {
                _boundingSphere.Radius = mass.scale;
            }
            if (propType == "rock")
            {
                _boundingSphere.Radius = mass.scale / 10;
            }
            
            // The center is raised half a scale unit. Update later puts the center at
            // currentPosition itself, without this lift.
            this._boundingSphere.Center = mass.currentPosition + new Vector3(0, this.mass.scale/2, 0);
            
            mass.dynamicFrictionCoefficient = 0;
            // Marked as moving so it is treated as active before its first update.
            mass.isMoving = true;
            mass.objectType = Mass.ObjectType.PROP;
            mass.objectHeight = 5;
            
            this.effect = content.Load<Effect>(@"Shaders/ElementalGPU");
        }

        /// <summary>
        /// Steps the mass and moves the bounding sphere to its new position.
        /// </summary>
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
            mass.UpdatePosition(dt);
            _boundingSphere.Center = mass.currentPosition;
        }

        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
            ModelInfo modelInfo = new ModelInfo();
            // XNA matrices multiply left to right, so the model is scaled, then rotated, then
            // placed.
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation) *
                     Matrix.CreateTranslation(mass.currentPosition);

            // Shadows always use the lowest-detail model, whatever the distance.
            modelInfo = modelManager.GetModelInfo(propSubType);

            // Transforms the model into the light's clip space for the shadow map.
            effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView * Renderer.lightProj);

            foreach (ModelMesh mesh in modelInfo.minModel.Meshes)
            {
                foreach (Effect e in mesh.Effects)
                {
                    // Switches each mesh effect to the ShadowMap technique of the prop's effect
                    // before drawing.
                    e.CurrentTechnique = effect.Techniques["ShadowMap"];
                }
                mesh.Draw();
            }
        }

        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager)
        {
            ModelInfo modelInfo = new ModelInfo();

            // The inverse of the view matrix holds the camera's world position in its translation
            // row.
            matrix = Matrix.Invert(matrixModelView);
            Vector3 cameraPosition = new Vector3(matrix.M41, matrix.M42, matrix.M43);
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation) *
                     Matrix.CreateTranslation(mass.currentPosition);

            modelInfo = modelManager.GetModelInfo(propSubType);

            Model model;
            
            // Picks detail by camera distance. Above 500 uses the low model, above 300 and up to
            // 500 the middle one, and 300 or less the high one. At 400 the middle model is used.
            float dist = Vector3.Distance(mass.currentPosition, cameraPosition);
            if (dist > 500)
                model = modelInfo.minModel;
            else if (dist > 300)
                model = modelInfo.midModel;
            else
                model = modelInfo.maxModel;

            // Camera and world matrices for lighting; the next two lines give one light-space
            // transform per light.
            effect.Parameters["WorldViewProj"].SetValue(matrix * matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(matrix);
            effect.Parameters["LightWorldViewProj1"].SetValue(matrix * Renderer.lightView1 * Renderer.lightProj);
            effect.Parameters["LightWorldViewProj2"].SetValue(matrix * Renderer.lightView2 * Renderer.lightProj);

            // Material values are shared by all props through PropManager.
            effect.Parameters["coreShininess"].SetValue(7000f);
            effect.Parameters["coreMaterialDiffuse"].SetValue(PropManager.materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(PropManager.materialSpecular);

            // Texture and bump map come from the model entry, not from textureList.
            effect.Parameters["modelTexture1"].SetValue(modelInfo.currentTexture);
            effect.Parameters["bumpTexture1"].SetValue(modelInfo.bumpTexture);
            

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect e in mesh.Effects)
                {
                    // Switches each mesh effect to the lit technique before drawing.
                    e.CurrentTechnique = effect.Techniques["BasicLightingShaderMain"];
                }
                mesh.Draw();
            }


        }






        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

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
