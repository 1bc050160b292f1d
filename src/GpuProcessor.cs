/*
 * Advances simulation state held on the GPU by rendering into textures and swapping them.
 * ExecuteRTT first draws a 512-by-512 grid of points through the SpatialMain technique into the
 * location map. It then sets gravity, time step, the terrain height and normal maps and the force
 * map, and runs IndexedMain seven times, one quad per pass index, into the 128-by-128 targets of
 * gpuObject.variables[0] to [6]. After each render the owning GpuVariable swaps its buffers. The
 * draw effect receives the scale constants of variables[5] once, and SetCurrentPosition binds that
 * variable's texture for drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
	public class GpuProcessor
	{
        /// <summary>
        /// Side of each indexed variable texture, 128 giving 16384 texels; GpuVariable sizes its
        /// render targets from this value, so the two always match.
        /// </summary>
        public static int INDEXED_TARGET_SIZE = 128;
        /// <summary>
        /// Side of the location map; 512 squared gives 262144 points drawn per spatial pass.
        /// </summary>
        public static int SPATIAL_TARGET_SIZE = 512;

        // List variables
        Vec4 locationMap;

        Viewport IndexedViewport;
        Viewport SpatialViewport;

        VertexBuffer quad_vertexBuffer;
        VertexPositionNormalTexture[] quad_vertices;
        VertexDeclaration quad_vertexDeclaration;

        VertexBuffer point_vertexBuffer;
        VertexPositionNormalTexture[] point_vertices;
        VertexDeclaration point_vertexDeclaration;

        //
        // UPDATE STATE        
        //
        Effect effect_update;
        EffectParameter gpu_dt;
        EffectParameter gpu_Pass;
        EffectParameter gpu_Gravity;
        /// <summary>
        /// Adds the controller's gravity button value on every ExecuteRTT call and is not reset
        /// anywhere in this class.
        /// </summary>
        float gravity;
        EffectParameter gpu_HeightMap;
        EffectParameter gpu_NormalMap;
        Texture2D ForceMap;
        EffectParameter ForceMapPointer;

        //
        // DRAW STATE
        //
        Effect effect_draw;
        EffectParameter currentPositionParam;
        EffectParameter scaleRange;
        EffectParameter minimumValue;

        /// <summary>
        /// Stays true until the first ExecuteRTT copies the scale constants of variables[5] into
        /// the draw effect.
        /// </summary>
        bool initializeConstants = true;

        /// <summary>
        /// Effect parameters are looked up by name once here and kept, so the update effect is
        /// expected to define IndexedPass, dt, gravity, TerrainHeightMap, TerrainNormalMap,
        /// ForceMap and LocationMap.
        /// </summary>
        public GpuProcessor(Effect update_effect)
        {
            this.effect_update = update_effect;

            effect_draw = ElementalGame.content.Load<Effect>("Shaders/ElementalGPU");

            gpu_Pass = effect_update.Parameters["IndexedPass"];
            gpu_dt = effect_update.Parameters["dt"];

            gpu_Gravity = effect_update.Parameters["gravity"];

            currentPositionParam = effect_draw.Parameters["CurrentPosition"];
            scaleRange = effect_draw.Parameters["scaleRange"];
            minimumValue = effect_draw.Parameters["minimumValue"];
            gpu_HeightMap = effect_update.Parameters["TerrainHeightMap"];
            gpu_NormalMap = effect_update.Parameters["TerrainNormalMap"];

            locationMap = new Vec4(effect_update, "LocationMap", "locationMap");

            ForceMap = ElementalGame.content.Load<Texture2D>("PhysicsGPU/ForceMaps/ForceMap128");
            ForceMapPointer = effect_update.Parameters["ForceMap"];

            // Both builders create the viewports and vertex buffers that ExecuteIndexedRTT and
            // ExecuteSpatialRTT draw with.
            CreateQuad();
            CreatePoints();
        }

        private void CreateQuad()
        {
            //// MAP 
            IndexedViewport.X = 0;
            IndexedViewport.Y = 0;
            IndexedViewport.Width = INDEXED_TARGET_SIZE;
            IndexedViewport.Height = INDEXED_TARGET_SIZE;
            IndexedViewport.MinDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MinDepth;
            IndexedViewport.MaxDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MaxDepth;

            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;

            // Modeling
            quad_vertices = new VertexPositionNormalTexture[4];
            quad_vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            quad_vertexBuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * 4, ResourceUsage.None, ResourceManagementMode.Manual);

            // The quad spans -0.5 to 0.5, matching the 1-by-1 orthographic view in
            // ExecuteIndexedRTT so it fills the target; V is 1 at the bottom and 0 at the top.
            quad_vertices[0] = new VertexPositionNormalTexture(new Vector3(-0.5f, -0.5f, 0), new Vector3(-0.5f, -0.5f, 1), new Vector2(0, 1));
            quad_vertices[1] = new VertexPositionNormalTexture(new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 1), new Vector2(1, 1));
            quad_vertices[2] = new VertexPositionNormalTexture(new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 1), new Vector2(1, 0));
            quad_vertices[3] = new VertexPositionNormalTexture(new Vector3(-0.5f, 0.5f, 0), new Vector3(-0.0f, 1.0f, 1), new Vector2(0, 0));

            quad_vertexBuffer.SetData<VertexPositionNormalTexture>(quad_vertices);
        }

        private void CreatePoints()
        {
            //
            // UPDATE COLLISION MAPS
            //

            // Viewports
            SpatialViewport.X = 0;
            SpatialViewport.Y = 0;
            SpatialViewport.Width = SPATIAL_TARGET_SIZE;
            SpatialViewport.Height = SPATIAL_TARGET_SIZE;
            SpatialViewport.MinDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MinDepth;
            SpatialViewport.MaxDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MaxDepth;

            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;

            // Modeling
            point_vertices = new VertexPositionNormalTexture[SPATIAL_TARGET_SIZE * SPATIAL_TARGET_SIZE];
            point_vertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);


            point_vertexBuffer = new VertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * SPATIAL_TARGET_SIZE * SPATIAL_TARGET_SIZE, ResourceUsage.None, ResourceManagementMode.Manual);

            int count = 0;
            // The normalizer 511 places the points at j / 511, from 0 to 1.0 inclusive.
            float normalizer = SPATIAL_TARGET_SIZE - 1.0f;

            for (int i = 0; i <= normalizer; i++)
            {
                for (int j = 0; j <= normalizer; j++)
                {
                    Vector3 position = new Vector3(j / normalizer, i / normalizer, 0);
                    Vector3 normal = new Vector3(j / normalizer, i / normalizer, 1);
                    Vector2 uv = new Vector2(j / normalizer, i / normalizer);

                    point_vertices[count] = new VertexPositionNormalTexture(position, normal, uv);
                    count++;
                }
            }

            point_vertexBuffer.SetData<VertexPositionNormalTexture>(point_vertices);
        }

        public void ExecuteRTT(float dt, GpuObject gpuObject, ObjectLibrary objectLibrary)
        {
            // Do SpatialVariables update
            effect_update.CurrentTechnique = effect_update.Techniques["SpatialMain"];
            // Runs before the indexed passes, so the swapped locationMap is already bound to
            // LocationMap when they draw.
            ExecuteSpatialRTT(ref locationMap.writeRenderTarget, ref locationMap.write);
            locationMap.SwapBuffers();
            
            // Reads the first human's controller on each call, so humans needs at least one entry.
            gravity += objectLibrary.humans[0].playerController.GetGPUGravityButton();

            gpu_Gravity.SetValue(gravity);
            gpu_dt.SetValue(dt);
            gpu_HeightMap.SetValue(objectLibrary.terrain.heightMapTexture);
            gpu_NormalMap.SetValue(objectLibrary.terrain.normalMapTexture);
            ForceMapPointer.SetValue(ForceMap);


            // Do IndexedVariables update
            effect_update.CurrentTechnique = effect_update.Techniques["IndexedMain"];

            // Passes 0 to 6, seven in all: each sets IndexedPass to i, renders into the write
            // target of variables[i], then swaps so that result becomes read.
            for (int i = 0; i <= 6; i ++)
            {
                gpu_Pass.SetValue(i);
                ExecuteIndexedRTT(ref gpuObject.variables[i].writeRenderTarget, ref gpuObject.variables[i].write);
                gpuObject.variables[i].SwapBuffers();                
            }

            // we need to initialize out scaleRange and minimumValue for current Position at least once
            if (initializeConstants)
            {
                initializeConstants = false;

                // Only the constants of variables[5] are copied, and only on the first call, so
                // later SetTexData calls on it do not reach the draw effect.
                scaleRange.SetValue(gpuObject.variables[5].scaleRange);
                minimumValue.SetValue(gpuObject.variables[5].minimumValue);
            }

            // Puts the back buffer back as the render target after the last pass.
            ElementalGame.graphics.GraphicsDevice.SetRenderTarget(0, null);
        }

        public void SetCurrentPosition(GpuObject gpuObject)
        {
            // Binds the write texture of variables[5] as CurrentPosition in the draw effect,
            // matching the scaleRange and minimumValue copied from that same variable in
            // ExecuteRTT.
            currentPositionParam.SetValue(gpuObject.variables[5].write);
        }

        private void ExecuteIndexedRTT(ref RenderTarget2D renderTarget, ref Texture2D renderTargetTexture)
        {
            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;
            device.Viewport = this.IndexedViewport;

            device.RenderState.DepthBufferEnable = false;

            // A 1-by-1 orthographic view from (0, 0, 1) toward the origin, so the unit quad maps
            // onto the whole 128-square viewport.
            Matrix project = Matrix.CreateOrthographic(1, 1, 1, 5);
            Matrix view = Matrix.CreateLookAt(Vector3.Backward, Vector3.Zero, new Vector3(0, 1, 1));
            effect_update.Parameters["ViewProj"].SetValue(view * project);

            device.Vertices[0].SetSource(quad_vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            
            device.SetRenderTarget(0, renderTarget);

            // Transparent white clear before the quad overwrites the target.
            device.Clear(ClearOptions.Target, Color.TransparentWhite, 1, 0);

            effect_update.Begin();

            foreach (EffectPass pass in effect_update.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = quad_vertexDeclaration;

                // Two triangles fanned from vertex 0, 0-1-2 and 0-2-3, cover the quad.
                device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);

                pass.End();
            }

            effect_update.End();

            // The resolve copies the drawn target into its texture, so the caller's SwapBuffers
            // can expose it as read.
            device.ResolveRenderTarget(0);
        }

        private void ExecuteSpatialRTT(ref RenderTarget2D renderTarget, ref Texture2D renderTargetTexture)
        {
            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;
            device.Viewport = this.SpatialViewport;

            device.RenderState.DepthBufferEnable = false;

            // A 0.5-wide orthographic view centred on (0.75, 0.75), so it spans 0.5 to 1.0 in x
            // and y, with near 0 and far 5.
            Matrix project = Matrix.CreateOrthographic(0.5f, 0.5f, 0.0f, 5);
            Matrix view = Matrix.CreateLookAt(new Vector3(.75f, .75f, 1), new Vector3(.75f, .75f, 0), new Vector3(0,1,0));
            effect_update.Parameters["ViewProj"].SetValue(view * project);

            // The terrain collision map size is passed as gpuObjectScale for the point shader.
            effect_update.Parameters["gpuObjectScale"].SetValue(Terrain.collisionMapSize);

            device.Vertices[0].SetSource(point_vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);

            device.SetRenderTarget(0, renderTarget); 

            device.Clear(ClearOptions.Target, Color.TransparentWhite, 1, 0);

            effect_update.Begin();

            foreach (EffectPass pass in effect_update.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = point_vertexDeclaration;

                // One point per grid vertex, 262144 in all.
                device.DrawPrimitives(PrimitiveType.PointList, 0, SPATIAL_TARGET_SIZE * SPATIAL_TARGET_SIZE);

                pass.End();
            }

            effect_update.End();

            device.ResolveRenderTarget(0);
        }
    }
}
