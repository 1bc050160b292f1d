/*
 * Wraps a Mass as a sensor game object. The constructor links the mass back to the sensor, tags it
 * as SENSOR and places a radius-1 bounding sphere at its current position. The load, update and
 * draw methods are empty, so the sensor has no model or drawing of its own; the remaining members
 * are plain properties over private fields.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace ElementalGame
{
    public class Sensor : GameObject
    {
        public Player playerPointer;
        private int _id;
        /// <summary>
        /// Public backing field of the mass property; both give the same Mass.
        /// </summary>
        public Mass  _mass;
        private Model _model;
        private Effect _effect;
        private BasicEffect _basicEffect;
        /// <summary>
        /// new Matrix() gives all zeros, not the identity.
        /// </summary>
        private Matrix _matrix = new Matrix();
        private BoundingSphere _boundingSphere;
        private List<Texture2D> _textureList = new List<Texture2D>();
        private string _objectModelName;

        /// <summary>
        /// darkMass must not be null, since its position is read right after the assignment. It is
        /// then marked as belonging to this sensor.
        /// </summary>
        public Sensor(Mass darkMass)
        {
            this.mass = darkMass;
            // The centre is set once here; nothing in this class moves it when the mass moves
            // later.
            this._boundingSphere.Center = (Vector3.Zero + mass.currentPosition);
            this._boundingSphere.Radius = 1.0f;
            this.mass.gameObjectPointer = this;
            this.mass.objectType = Mass.ObjectType.SENSOR;
        }

        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)

        {
        }


        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node)
        {
        }


        public void Update(ObjectLibrary objectLibrary, float dt)
        {
        }


        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
        }

        public void Draw(GraphicsDevice graphicsDevice,
                         Matrix matrixModelView, Matrix matrixProjection,
                         BoundingFrustum viewFrustum, ModelManager modelManager)
        {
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
        /// <summary>
        /// BoundingSphere is a struct, so the getter returns a copy; changing the centre takes a
        /// full assignment through the setter.
        /// </summary>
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
