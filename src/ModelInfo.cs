/*
 * Groups a subtype name with two textures, current and bump, and three models named max, mid and
 * min.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
	public struct ModelInfo
	{
		public string subTypeName;
		
		public Texture2D currentTexture;
		public Texture2D bumpTexture;
				
		public Model maxModel;
		public Model midModel;
		public Model minModel;
		
	}
}
