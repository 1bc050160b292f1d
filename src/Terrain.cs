/*
 * Builds a heightmap terrain from the red channel of a texture named in the level XML, draws it
 * through a shared shader effect as one indexed triangle strip scaled by terrainScaleFactor on X
 * and Z, and keeps a finer collision height grid beside it. LoadLevel loads the textures, effect
 * and heightmap, then calls CreateTerrain, which fills the vertex array, normals and strip indices
 * and sets the collision height at each vertex. The ModifyTerrain overloads raise vertices in the
 * CPU array, rebuild nearby normals and collision heights, and set terrainChanged so the next
 * Update copies the array into the vertex buffer. The draw methods bind the same buffers and
 * differ in the shader parameters and technique they choose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml;
using System.Threading;

namespace ElementalGame
{
    /// <summary>
    /// Registers itself as the game object of the terrain mass it is given; the vertex grid is
    /// stored row by row, with vertex (x, z) at index z + x * vertexMapSize.
    /// </summary>
    public class Terrain : GameObject
    {
        private int _id;                            // our unique id
        private Mass _mass;                          // our mass
        private Model _model;                       // The model this object uses
        private Effect _effect;                     // Effect file pointer for model
        private BasicEffect _basicEffect;

        /// <summary>
        /// LoadLevel fills this in a fixed order that the shader bindings index into: 0 to 3 are
        /// the low, mid, high and slope textures, 4 to 7 the matching bump textures, and 8 the
        /// terrain-mod texture.
        /// </summary>
        private List<Texture2D> _textureList = new List<Texture2D>();
        private Texture2D heightMapTexture;

        /// <summary>
        /// World units per vertex step on X and Z, and also collision cells per vertex step. It is
        /// static, so all Terrain objects share it, and each LoadLevel with a terrain node
        /// overwrites it. CreateTerrain sizes the collision grid from it.
        /// </summary>
        public static int terrainScaleFactor = 8;

        /// <summary>
        /// Side length of the vertex grid, taken from the heightmap's height in CreateTerrain;
        /// static and shared like terrainScaleFactor.
        /// </summary>
        public static int vertexMapSize;
        VertexBuffer vertexBuffer;
        /// <summary>
        /// CPU copy of the mesh. ModifyTerrain edits it in place, and Update copies it to
        /// vertexBuffer when terrainChanged is set.
        /// </summary>
        public VertexPositionNormalTexture[] vertices;
        VertexDeclaration vertexDeclaration;

        IndexBuffer meshIndexBuffer;
        /// <summary>
        /// Strip indices built once in CreateTerrain; every draw call uses its length minus two as
        /// the primitive count.
        /// </summary>
        int[] meshIndices;

        /// <summary>
        /// Heights as loaded from the heightmap. Edits move vertices but leave this array alone, so
        /// GenerateCollisionMap works from the loaded heights.
        /// </summary>
        float[,] vertexHeightData;
        /// <summary>
        /// Collision heights with terrainScaleFactor samples per vertex step, indexed [x, z]; cell
        /// (x * terrainScaleFactor, z * terrainScaleFactor) matches vertex (x, z).
        /// </summary>
        public float[,] collisionHeightData;
		/// <summary>
		/// Side of collisionHeightData, vertexMapSize * terrainScaleFactor; a 256-pixel heightmap
		/// at factor 8 gives 2048.
		/// </summary>
		public static int collisionMapSize;

        /// <summary>
        /// Both ModifyTerrain overloads set this and Update clears it after the upload, so several
        /// edits in one frame cost a single SetData.
        /// </summary>
        bool terrainChanged = false;


        #region Shader Variables
        /// <summary>
        /// RGBA values sent to the shader on every draw.
        /// </summary>
        private float[] materialDiffuse = { 0.5f, 0.5f, 0.5f, 1.0f };
        private float[] materialSpecular = { 0.1f, 0.1f, 0.1f, 1.0f };

        private Matrix _matrix = new Matrix();                  // our matrix for our position and orientation
        #endregion

        public string heightMapFile;
        /// <summary>
        /// Multiplies the 0 to 255 red channel into vertex heights; at 1, heights run from 0 to
        /// 255.
        /// </summary>
        private float terrainHeightScale = 1;

        public float playerSurfaceTension = 1200;
        public float propSurfaceTension = 200;
		public float particleSurfaceTension = 600;
        /// <summary>
        /// LoadGame and LoadLevel copy this into the mass's dynamic friction coefficient; a later
        /// change does not reach a mass that has already been set up.
        /// </summary>
        public static float frictionConstant = 0.3f;

        public float TerrainModRange;
        /// <summary>
        /// Shader inputs for the terrain-mod highlight. Draw sends both on every call, and
        /// DrawLevelSelectionScreen forces the highlight off.
        /// </summary>
        public bool LightUpTerrainMod = true;
        public Vector3 PlaneRayIntersectionPoint = new Vector3();
        
        private BoundingSphere _boundingSphere;             // our bounding box for collision detection
        private string _objectModelName;

        #region Accessor Methods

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

        /// <summary>
        /// Marks the mass as terrain and links it back to this object; the mass must not be null.
        /// </summary>
        public Terrain(Mass darkMass)
        {
            mass = darkMass;
            mass.objectType = Mass.ObjectType.TERRAIN;
            mass.gameObjectPointer = this;
        }

        /// <summary>
        /// Only sets friction on the mass and loads no content; LoadLevel sets the same dynamic
        /// coefficient again.
        /// </summary>
        public void LoadGame(GraphicsDeviceManager graphics, ContentManager content)
        {
            mass.staticFrictionCoefficient = 0.05f;
            mass.dynamicFrictionCoefficient = frictionConstant;
        }

        // This data is set from the xml file for the level
        public void LoadLevel(GraphicsDeviceManager graphics, ContentManager content, XmlNode node) 
        {
            // Only a terrain node replaces the heightmap path, textures and scale. For any other
            // node the code below reuses the values from an earlier call, so textureList must
            // already hold nine entries and heightMapFile must be set.
            if (node.Name == "terrain")
            {
                heightMapFile = node.Attributes["heightmap"].Value;
                // Clearing keeps the nine-entry order stable when a level is reloaded, because the
                // shader bindings use fixed indices.
                textureList.Clear();

                textureList.Add(content.Load<Texture2D>(node.Attributes["textureLow"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureMid"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureHigh"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureSlope"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureBumpLow"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureBumpMid"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureBumpHigh"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureBumpSlope"].Value));
                textureList.Add(content.Load<Texture2D>(node.Attributes["textureTerrainMod"].Value));
                // Parsed before CreateTerrain runs below, because the collision grid size depends
                // on it; int.Parse throws if the attribute is not an integer.
                terrainScaleFactor = int.Parse(node.Attributes["scale"].Value);
            }

            // Here the effect gets the fixed height range and the textures Draw never rebinds: the
            // high, slope and mod textures and their bumps. Draw binds indices 0, 1, 4 and 5 on
            // each call.
            effect = content.Load<Effect>("Shaders/ElementalGPU");
            effect.Parameters["worldMinY"].SetValue(0f);
            effect.Parameters["worldMaxY"].SetValue(250f);
            effect.Parameters["terrainModTexture"].SetValue(textureList[8]);
            effect.Parameters["modelTexture3"].SetValue(textureList[2]);
            effect.Parameters["modelTexture4"].SetValue(textureList[3]);
            effect.Parameters["bumpTexture3"].SetValue(textureList[6]);
            effect.Parameters["bumpTexture4"].SetValue(textureList[7]);
            
            // CreateTerrain reads this texture's pixels and takes vertexMapSize from its height.
            heightMapTexture = content.Load<Texture2D>(heightMapFile);
            basicEffect = new BasicEffect(graphics.GraphicsDevice, null);

            mass.dynamicFrictionCoefficient = frictionConstant;

            // A ThreadAbortException raised while building the terrain is caught, and nothing else
            // is done with it; other exceptions reach the caller.
            try
            {
                CreateTerrain(graphics);
            }
            catch (ThreadAbortException e)
            {
            }
        }
        
        /// <summary>
        /// Fills every collision cell from vertexHeightData, so CreateTerrain must already have
        /// allocated both arrays. Vertex (x, z) owns the terrainScaleFactor by terrainScaleFactor
        /// block that starts at (x * factor, z * factor), and together the blocks tile the whole
        /// grid. The method reads the loaded heights, not the edited vertex positions.
        /// </summary>
        public void GenerateCollisionMap()
        {
			for (int x = 0; x < vertexMapSize; x++)
				for (int z = 0; z < vertexMapSize; z++)
				{
					float XChange = 0.0f;
					float ZChange = 0.0f;

					// Take the deltas between the distance between one vertex and it's neighbor
					// // This is to determine how much the beginning height and the height at the end of this square
					if (x != (vertexMapSize - 1) && z != (vertexMapSize - 1))
					{
						XChange = (vertexHeightData[x + 1, z] - vertexHeightData[x, z]);
						ZChange = (vertexHeightData[x, z + 1] - vertexHeightData[x, z]);

					}
					else if (x == (vertexMapSize - 1) && z == (vertexMapSize - 1))
					{
					}
					else if (x == (vertexMapSize - 1))
					{
						ZChange = (vertexHeightData[x, z + 1] - vertexHeightData[x, z]);
					}
					else if (z == (vertexMapSize - 1))
					{
						XChange = (vertexHeightData[x + 1, z] - vertexHeightData[x, z]);
					}


					// Each cell averages a ramp along X (by steps) and a ramp along Z (bx steps).
					// Example: factor 8, height 10 at (x, z), 18 at (x + 1, z) and 10 at (x, z +
					// 1). Cell by = 4, bx = 0 gets TempXHeight 14 and TempZHeight 10, so it stores
					// 12. Cell (0, 0) always equals the vertex height.
					for (int by = 0; by < terrainScaleFactor; by++)
						for (int bx = 0; bx < terrainScaleFactor; bx++)
						{
							float TempPercentHeightChange = 1.0f * by / terrainScaleFactor;
							float TempPercentWidthChange = 1.0f * bx / terrainScaleFactor;
							float TempXHeight = vertexHeightData[x, z] + (TempPercentHeightChange * XChange);
							float TempZHeight = vertexHeightData[x, z] + (TempPercentWidthChange * ZChange);
							collisionHeightData[x * terrainScaleFactor + by, z * terrainScaleFactor + bx] = (TempXHeight + TempZHeight) / 2.0f;
						}
				}
        }
   
        // Game Play Update
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
            // Uploading here instead of in ModifyTerrain groups all edits since the last frame
            // into one copy of the whole array.
            if (terrainChanged)
            {
                vertexBuffer.SetData(vertices);
                terrainChanged = false;
            }
           
        }


        public void DrawShadow(GraphicsDevice graphicsDevice, ModelManager modelManager)
        {
            // Binds the same buffers as the other draw paths. The shadow pass builds
            // LightWorldViewProj1 from Renderer.lightView, while Draw uses lightView1 and
            // lightView2.
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            graphicsDevice.Indices = meshIndexBuffer;

            // Scales the unit-spaced grid on X and Z only, since heights are already in world
            // units; at factor 8, vertex (3, h, 5) lands at (24, h, 40).
            Matrix worldMatrix = Matrix.CreateScale(new Vector3((float)terrainScaleFactor, 1.0f, (float)terrainScaleFactor));

            effect.Parameters["LightWorldViewProj1"].SetValue(worldMatrix * Renderer.lightView * Renderer.lightProj);
            effect.CurrentTechnique = effect.Techniques["ShadowMap"];
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // A strip of n indices gives n - 2 triangles, counting the zero-area ones at row
                // turns; the vertex range covers the whole grid.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertexMapSize * vertexMapSize, 0, meshIndices.Length - 2);


                pass.End();
            }
            effect.End();
        }
      
        public void Draw(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection, BoundingFrustum viewFrustum, ModelManager modelManager)
        {
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            graphicsDevice.Indices = meshIndexBuffer;


            Matrix worldMatrix = Matrix.CreateScale(new Vector3((float)terrainScaleFactor, 1.0f, (float)terrainScaleFactor));
            // Parameters persist on the shared effect, so this pass sets every value it relies on
            // again, even if another draw path changed it.
            effect.Parameters["WorldViewProj"].SetValue(worldMatrix * matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(worldMatrix);
            effect.Parameters["coreShininess"].SetValue(7000f);
            effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);
            effect.Parameters["LightWorldViewProj1"].SetValue(worldMatrix  * Renderer.lightView1 * Renderer.lightProj);
            effect.Parameters["LightWorldViewProj2"].SetValue(worldMatrix  * Renderer.lightView2 * Renderer.lightProj);

            // Textures 2, 3, 6 and 7 stay bound from LoadLevel or DrawLevelSelectionScreen; only
            // the low and mid colour and bump textures are set on each draw.
            effect.Parameters["modelTexture1"].SetValue(textureList[0]);
            effect.Parameters["modelTexture2"].SetValue(textureList[1]);
            effect.Parameters["bumpTexture1"].SetValue(textureList[4]);
            effect.Parameters["bumpTexture2"].SetValue(textureList[5]);
            effect.Parameters["LightUpTerrainMod"].SetValue(LightUpTerrainMod);
            effect.Parameters["PlaneRayIntersectionPoint"].SetValue(PlaneRayIntersectionPoint);
            // The shader gets the range in world units: TerrainModRange 3 at factor 8 sends 32.
            effect.Parameters["TerrainModRange"].SetValue((TerrainModRange + 1) * terrainScaleFactor);

            // The two static flags pick one of four techniques; with multitexturing off, the
            // terrain falls back to basic lighting with or without bumps.
            if (ElementalGame.enableTerrainMultiTexturing)
            {
                if (ElementalGame.enableTerrainBumpMapping == true)
                {
                    effect.CurrentTechnique = effect.Techniques["TerrainShaderMain"];
                }
                else
                {
                    effect.CurrentTechnique = effect.Techniques["TerrainNoBumpsShaderMain"];
                }
            }
            else
            {
                if (ElementalGame.enableTerrainBumpMapping == true)
                {
                    effect.CurrentTechnique = effect.Techniques["BasicLightingShaderMain"];
                }
                else
                {
                    effect.CurrentTechnique = effect.Techniques["BasicLightingNoBumpsShaderMain"];
                }
            }
            effect.Begin();
            
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertexMapSize * vertexMapSize, 0, meshIndices.Length - 2);
                pass.End();
            }
            effect.End();


        }
      
        /// <summary>
        /// Always uses the no-bump multitexture technique with the highlight off, whatever the
        /// global flags say. It binds all four colour textures itself, so it does not depend on
        /// what Draw left bound. PlaneRayIntersectionPoint and TerrainModRange keep whatever values
        /// they were last given.
        /// </summary>
        public void DrawLevelSelectionScreen(GraphicsDevice graphicsDevice, Matrix matrixModelView, Matrix matrixProjection)
        {
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            graphicsDevice.Indices = meshIndexBuffer;

            Matrix worldMatrix = Matrix.CreateScale(new Vector3((float)terrainScaleFactor, 1.0f, (float)terrainScaleFactor));

            effect.Parameters["WorldViewProj"].SetValue(worldMatrix * matrixModelView * matrixProjection);
            effect.Parameters["World"].SetValue(worldMatrix);
            effect.Parameters["coreShininess"].SetValue(7000f);
            effect.Parameters["coreMaterialDiffuse"].SetValue(materialDiffuse);
            effect.Parameters["coreMaterialSpecular"].SetValue(materialSpecular);
            effect.Parameters["LightWorldViewProj1"].SetValue(worldMatrix * Renderer.lightView1 * Renderer.lightProj);
            effect.Parameters["LightWorldViewProj2"].SetValue(worldMatrix * Renderer.lightView2 * Renderer.lightProj);
            effect.Parameters["modelTexture1"].SetValue(textureList[0]);
            effect.Parameters["modelTexture2"].SetValue(textureList[1]);
            effect.Parameters["modelTexture3"].SetValue(textureList[2]);
            effect.Parameters["modelTexture4"].SetValue(textureList[3]);
            effect.Parameters["LightUpTerrainMod"].SetValue(false);
            effect.CurrentTechnique = effect.Techniques["TerrainNoBumpsShaderMain"];
            
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, vertexMapSize * vertexMapSize, 0, meshIndices.Length - 2);
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Raises a square of vertices around lookAtPoint, whose X and Z are grid coordinates
        /// truncated to int, then rebuilds normals and collision heights in boxes that grow step by
        /// step. Example: point (50.7, y, 20.2), radius 2 and modFactor 0.5 give x 48..52 and z
        /// 18..22, so 25 vertices each rise by 5. The GPU sees the change only after the next
        /// Update.
        /// </summary>
        public void ModifyTerrain(float modFactor, Vector3 lookAtPoint, int modRadius)
        {
            int minX = (int)lookAtPoint.X - modRadius;
            int maxX = (int)lookAtPoint.X + modRadius;
            int minZ = (int)lookAtPoint.Z - modRadius;
            int maxZ = (int)lookAtPoint.Z + modRadius;

            
            // The raised square is clamped to 0..vertexMapSize - 2, so the last row and column
            // never move. A point far off the map leaves an empty range, and no vertex changes.
            if (maxX >= vertexMapSize - 1) maxX = vertexMapSize - 2;
            if (minX < 0) minX = 0;
            if (maxZ >= vertexMapSize - 1) maxZ = vertexMapSize - 2;
            if (minZ < 0) minZ = 0;

            
            for (int x = minX; x <= maxX; x++)
            {
                for (int z = minZ; z <= maxZ; z++)
                {
                    if (x >= 0 && z >= 0)
                    {
                        vertices[z + (x * vertexMapSize)].Position.Y += 10 * modFactor;
                        // Zeroing the normal lets the quad loop below rebuild it entirely from the
                        // surrounding face normals.
                        vertices[z + (x * vertexMapSize)].Normal = new Vector3(0, 0, 0);
                    }
                }
            }


            // One step wider, because each quad that touches a raised vertex gets new face
            // normals, and those change the normals of its other corners.
            minX--;
            maxX++;
            minZ--;
            maxZ++;
            
            // The quad loop uses exclusive upper bounds, so x + 1 and z + 1 stay inside the grid
            // even when maxX or maxZ is vertexMapSize - 1.
            if (maxX >= vertexMapSize) maxX = vertexMapSize - 2;
            if (minX < 0) minX = 0;
            if (maxZ >= vertexMapSize) maxZ = vertexMapSize - 2;
            if (minZ < 0) minZ = 0;

            
            // Each quad is split along its (x, z) to (x + 1, z + 1) diagonal into two triangles,
            // and each triangle's unit face normal is added to its three corners, as in
            // CreateTerrain. Vertices in the ring around the raised square were not zeroed, so
            // their old normal is blended with the new contributions before renormalising.
            for (int x = minX; x < maxX; x++)
            {
                for (int z = minZ; z < maxZ; z++)
                {
                    Vector3 v1 = vertices[(z + 1) + (x * vertexMapSize)].Position - vertices[z + (x * vertexMapSize)].Position;
                    Vector3 v2 = vertices[z + (x * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                    Vector3 cross = Vector3.Cross(v2, v1);
                    cross.Normalize();
                    vertices[z + (x * vertexMapSize)].Normal += cross;
                    vertices[(z + 1) + (x * vertexMapSize)].Normal += cross;
                    vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += cross;

                    v1 = vertices[z + (x * vertexMapSize)].Position - vertices[z + ((x + 1) * vertexMapSize)].Position;
                    v2 = vertices[z + ((x + 1) * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                    cross = Vector3.Cross(v2, v1);
                    cross.Normalize();
                    vertices[z + ((x + 1) * vertexMapSize)].Normal += cross;
                    vertices[z + (x * vertexMapSize)].Normal += cross;
                    vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += cross;
                }
            }
            
            // Inclusive bounds so the far corners of the last quads are renormalised too.
            for (int x = minX; x <= maxX; x++)
                for (int z = minZ; z <= maxZ; z++)
                    vertices[z + (x * vertexMapSize)].Normal.Normalize();

            // Widened once more so the collision blocks of the quads around the edit are rebuilt
            // as well; UpdateCollisionMap treats maxX and maxZ as exclusive.
            minX--;
            maxX++;
            minZ--;
            maxZ++;
            if (maxX >= vertexMapSize) maxX = vertexMapSize - 2;
            if (minX < 0) minX = 0;
            if (maxZ >= vertexMapSize) maxZ = vertexMapSize - 2;
            if (minZ < 0) minZ = 0;

            // Collision heights come from the edited vertex positions, so this call must come
            // after the height change above.
            UpdateCollisionMap(minX, maxX, minZ, maxZ);

            terrainChanged = true;
        }

        /// <summary>
        /// Raises the single vertex at the truncated grid position, then rebuilds collision and
        /// normals for the quads in the box one step around it.
        /// </summary>
        public void ModifyTerrain(float modFactor, Vector3 lookAtPoint)
        {
            Vector3 cross = new Vector3();
            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();

            // Coordinates off the map, or on its last row or column, are ignored, as the radius
            // edit never raises those.
            if (lookAtPoint.X >= 0 && lookAtPoint.Z >= 0 && lookAtPoint.X < vertexMapSize - 1 && lookAtPoint.Z < vertexMapSize - 1)
            {
                vertices[(int)lookAtPoint.Z + ((int)lookAtPoint.X * vertexMapSize)].Position.Y += 10 * modFactor;
                vertices[(int)lookAtPoint.Z + ((int)lookAtPoint.X * vertexMapSize)].Normal = new Vector3(0, 0, 0);

                // With the range check above, maxX and maxZ never exceed vertexMapSize - 1, so
                // only the lower clamps can take effect, when X or Z is below 1.
                int minX = (int)lookAtPoint.X - 1;
                int maxX = (int)lookAtPoint.X + 1;
                int minZ = (int)lookAtPoint.Z - 1;
                int maxZ = (int)lookAtPoint.Z + 1;

                if (maxX >= vertexMapSize) maxX = vertexMapSize - 2;
                if (minX < 0) minX = 0;
                if (maxZ >= vertexMapSize) maxZ = vertexMapSize - 2;
                if (minZ < 0) minZ = 0;

                // Called before the normals are rebuilt, which is fine because it reads only
                // positions, and those are already final. Its exclusive bounds cover quads X -
                // 1..X and Z - 1..Z.
                UpdateCollisionMap(minX, maxX, minZ, maxZ);

                for (int x = minX; x < maxX; x++)
                {
                    for (int z = minZ; z < maxZ; z++)
                    {
                        if (!(x > lookAtPoint.X && z < lookAtPoint.Z) && !(x < lookAtPoint.X && z > lookAtPoint.Z))
                        {
                            v1 = vertices[(z + 1) + (x * vertexMapSize)].Position - vertices[z + (x * vertexMapSize)].Position;
                            v2 = vertices[z + (x * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                            cross = Vector3.Cross(v2, v1);
                            cross.Normalize();
                            vertices[z + (x * vertexMapSize)].Normal += cross;
                            vertices[(z + 1) + (x * vertexMapSize)].Normal += cross;
                            vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += cross;

                            v1 = vertices[z + (x * vertexMapSize)].Position - vertices[z + ((x + 1) * vertexMapSize)].Position;
                            v2 = vertices[z + ((x + 1) * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                            cross = Vector3.Cross(v2, v1);
                            cross.Normalize();
                            vertices[z + ((x + 1) * vertexMapSize)].Normal += cross;
                            vertices[z + (x * vertexMapSize)].Normal += cross;
                            vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += cross;
                        }
                    }
                }

                // Renormalises the whole inclusive box, which holds the raised vertex and every
                // corner touched above.
                for (int x = minX; x <= maxX; x++)
                    for (int z = minZ; z <= maxZ; z++)
                        vertices[z + (x * vertexMapSize)].Normal.Normalize();

                terrainChanged = true;
            }
        }


        /// <summary>
        /// Needs heightMapTexture and terrainScaleFactor to be set first, which LoadLevel does.
        /// Builds the CPU arrays, normals and a snaking triangle strip, then uploads the vertex and
        /// index buffers, replacing any arrays and buffers from an earlier call.
        /// </summary>
        public void CreateTerrain(GraphicsDeviceManager graphics)
        {
            // Only the height is read, and vertexMapSize squared pixels are fetched below, so the
            // heightmap is treated as square.
            vertexMapSize = heightMapTexture.Height;
			collisionMapSize = vertexMapSize * terrainScaleFactor;

            vertexHeightData = new float[vertexMapSize, vertexMapSize];
            collisionHeightData = new float[collisionMapSize, collisionMapSize];

            int i = 0;
            float scale = 1.0f / vertexMapSize;

            Color[] texturePixelData = new Color[vertexMapSize * vertexMapSize];
            // Pixels arrive row by row. Because i advances with the inner z loop, pixel i maps to
            // vertex index z + x * vertexMapSize, so texture rows run along X and columns along Z.
            heightMapTexture.GetData<Color>(texturePixelData);

            vertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice, VertexPositionNormalTexture.VertexElements);

            vertexBuffer = new VertexBuffer(graphics.GraphicsDevice, VertexPositionNormalTexture.SizeInBytes * vertexMapSize * vertexMapSize, ResourceUsage.Dynamic, ResourceManagementMode.Manual);

            vertices = new VertexPositionNormalTexture[vertexMapSize * vertexMapSize];

            for (int x = 0; x < vertexMapSize; x++)
            {
                for (int z = 0; z < vertexMapSize; z++)
                {
                    // Create the vertex you will use to create the terrain with all sorts of goodies.
                    // Normal is set to 0 right now,
                    // Texture Coordinate is determined by position in height and width of terrain
                    vertexHeightData[x, z] = (float)texturePixelData[i].R * terrainHeightScale;

                    vertices[z + (x * vertexMapSize)].Position = new Vector3(x, vertexHeightData[x, z], z);
                    vertices[z + (x * vertexMapSize)].Normal = new Vector3(0, 0, 0);
                    // Texture coordinates run from 0 up to (vertexMapSize - 1) / vertexMapSize
                    // across the map.
                    vertices[z + (x * vertexMapSize)].TextureCoordinate = new Vector2(x * scale, z * scale);

                    i++;

                    // Only the cell at each vertex is set here; the cells between vertices stay 0
                    // until GenerateCollisionMap or UpdateCollisionMap fills them.
                    collisionHeightData[x * terrainScaleFactor, z * terrainScaleFactor] = vertexHeightData[x, z];
                }
            }

            #region VertexCalcs
           /*
            * Pseude code for calculating the vertex norms
            *  for each triangle.
             * 1. Pick vertices a,b,c from triangle in counter-clockwise order.
             * 2. Compute vector ab by subtracting b from a.
             * 3. Compute vector ac by subtracting c from a.
             * 4. Compute the cross product of vectors ab and ac --> v.
			 * 6. Normalize v.

			1 ---- 2
			|	   |
			|	   |
			3 ---- 4

*/
            #endregion
            Vector3 norm = new Vector3();
            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();

            // On flat ground the first triangle has v1 = (0, 0, 1) and v2 = (-1, 0, -1), so
            // Cross(v2, v1) = (0, 1, 0). The second triangle also gives (0, 1, 0), so normals
            // point up the Y axis.
            for (int x = 0; x < vertexMapSize - 1; x++)
            {
                for (int z = 0; z < vertexMapSize - 1; z++)
                {
                    v1 = vertices[(z + 1) + (x * vertexMapSize)].Position - vertices[z + (x * vertexMapSize)].Position;
                    v2 = vertices[z + (x * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                    norm = Vector3.Cross(v2, v1);
                    norm.Normalize();
                    vertices[z + (x * vertexMapSize)].Normal += norm;
                    vertices[(z + 1) + (x * vertexMapSize)].Normal += norm;
                    vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += norm;

                    v1 = vertices[z + (x * vertexMapSize)].Position - vertices[z + ((x + 1) * vertexMapSize)].Position;
                    v2 = vertices[z + ((x + 1) * vertexMapSize)].Position - vertices[(z + 1) + ((x + 1) * vertexMapSize)].Position;
                    norm = Vector3.Cross(v2, v1);
                    norm.Normalize();
                    vertices[z + ((x + 1) * vertexMapSize)].Normal += norm;
                    vertices[z + (x * vertexMapSize)].Normal += norm;
                    vertices[(z + 1) + ((x + 1) * vertexMapSize)].Normal += norm;
                }
            }

            // Normalising the sums gives each vertex the direction of the average of its face
            // normals; an interior vertex gets six contributions.
            for (int index = 0; index < vertexMapSize * vertexMapSize; index++)
            {
                vertices[index].Normal.Normalize();
            }

            // Add index array to write it in a clockwise manner so
            // it will not draw over triangle
            meshIndices = new int[vertexMapSize * 2 * (vertexMapSize - 1) + (vertexMapSize - 2)];
            // Each of the vertexMapSize - 1 rows emits two indices per column, plus one joining
            // index between consecutive rows. A 4-vertex map gives 3 * 8 + 2 = 26 indices and 24
            // strip triangles. The buffer allows 4 bytes per 32-bit index.
            meshIndexBuffer = new IndexBuffer(graphics.GraphicsDevice, 4 * meshIndices.Length, ResourceUsage.Dynamic, ResourceManagementMode.Manual, IndexElementSize.ThirtyTwoBits);

            i = 0;
            // Rows alternate direction, even rows walking z upward and odd rows downward, so each
            // row starts where the previous one ended.
            for (int x = 0; x < vertexMapSize - 1; x++)
            {
                if ((x % 2) == 0)
                {
                    int z = 0;
                    for (; z < vertexMapSize; z++)
                    {
                        meshIndices[i++] = z + (x * vertexMapSize);
                        meshIndices[i++] = z + (x * vertexMapSize) + vertexMapSize;
                    }
                    // After the loop z equals vertexMapSize, so --z points back at the row's last
                    // upper vertex. Repeating it makes the turn produce only zero-area triangles.
                    // The last row needs no join.
                    if (x != vertexMapSize - 2)
                        meshIndices[i++] = --z + (x * vertexMapSize);
                }
                else
                {
                    int z = vertexMapSize - 1;
                    for (; z >= 0; z--)
                    {
                        meshIndices[i++] = z + (x * vertexMapSize);
                        meshIndices[i++] = z + (x * vertexMapSize) + vertexMapSize;
                    }
                    // After the downward loop z is -1, so ++z is 0, the row's first upper vertex.
                    if (x != vertexMapSize - 2)
                        meshIndices[i++] = ++z + (x * vertexMapSize);
                }
            }

            // Uploaded once here; later edits reach the GPU through terrainChanged and Update.
            vertexBuffer.SetData<VertexPositionNormalTexture>(vertices);
            meshIndexBuffer.SetData(meshIndices);

        }

        /// <summary>
        /// Same interpolation as GenerateCollisionMap, but taken from current vertex positions so
        /// edits show up in collision. Bounds are exclusive, and each quad reads x + 1 and z + 1,
        /// so callers must keep maxX and maxZ at most vertexMapSize - 1. Example: quad (10, 5) at
        /// factor 8 rewrites cells 80..87 by 40..47.
        /// </summary>
        private void UpdateCollisionMap(int minX, int maxX, int minZ, int maxZ)
        {
            for (int x = minX; x < maxX; x++)
                for (int z = minZ; z < maxZ; z++)
                {
                    float XChange = 0.0f;
                    float ZChange = 0.0f;

                    // Take the deltas between the distance between one vertex and it's neighbor
                    // This is to determine how much the beginning height and the height at the end of this square
                    XChange = (vertices[z + ((x + 1) * vertexMapSize)].Position.Y - vertices[z + (x * vertexMapSize)].Position.Y);
                    ZChange = (vertices[z + 1 + (x * vertexMapSize)].Position.Y - vertices[z + (x * vertexMapSize)].Position.Y);


                    // by walks along X and bx along Z, matching the [x, z] order of
                    // collisionHeightData.
                    for (int by = 0; by < terrainScaleFactor; by++)
                        for (int bx = 0; bx < terrainScaleFactor; bx++)
                        {
                            float TempPercentHeightChange = 1.0f * by / terrainScaleFactor;
                            float TempPercentWidthChange = 1.0f * bx / terrainScaleFactor;
                            float TempXHeight = vertices[z + (x * vertexMapSize)].Position.Y + (TempPercentHeightChange * XChange);
                            float TempZHeight = vertices[z + (x * vertexMapSize)].Position.Y + (TempPercentWidthChange * ZChange);
                            collisionHeightData[x * terrainScaleFactor + by, z * terrainScaleFactor + bx] = (TempXHeight + TempZHeight) / 2.0f;
                        }
                }
        }

        private void AdjustHeightValueByBrush(int x, int z, float modFactor, int brushSize) 
        {
        }
    }
}
