using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml;

namespace ElementalGame
{
	/// <summary>
	/// Contract every world object meets so the level loader, update loop and renderer can treat
	/// them alike; LoadGame takes no level data, LoadLevel reads one XmlNode.
	/// </summary>
	public interface GameObject
	{
		Mass mass
		{ 
			get;
			set;
		}

		Model model
		{ 
			get;
			set;
		}

		Effect effect
		{ 
			get;
			set;
		}

		BasicEffect basicEffect
		{ 
			get;
			set;
		}

		Matrix matrix
		{ 
			get;
			set;
		}

		BoundingSphere boundingSphere
		{ 
			get;
			set;
		}

		List<Texture2D> textureList
		{ 
			get;
			set;
		}

		
		string objectModelName
		{ 
			get;
			set;
		}
		
		void LoadGame( GraphicsDeviceManager graphics, ContentManager content );
		void LoadLevel( GraphicsDeviceManager graphics, ContentManager content, XmlNode node ); 
		void Update( ObjectLibrary objectLibrary, float dt);
		void DrawShadow( GraphicsDevice graphicsDevice, ModelManager modelManager );
		/// <summary>
		/// Receives the view frustum alongside the camera matrices, so each object can test its own
		/// bounds against it before drawing.
		/// </summary>
		void Draw( GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager );
		
	
	}
}
