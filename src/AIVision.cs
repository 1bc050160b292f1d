/*
 * Finds where other units appear in a unit's view by rendering on the GPU and reading the result
 * back. GetVisiblePlayers draws the living bots other than the searcher, the living humans and the
 * terrain from the mass's position and facing into a 256-square Vector4 target. It then draws a
 * 32-by-32 grid of points through the AI_Vision_TextureScan technique, which reads that image,
 * into a 5-square target. Each of the 25 read-back texels whose W is nonzero is unprojected into
 * world space and collected. The constructor runs CreatePoints, which loads the effect and builds
 * the buffers and targets that GetVisiblePlayers uses.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xclna.Xna.Animation;
using Xclna.Xna.Animation.Utilities;

namespace ElementalGame
{
    public class AIVision
    {
        // VIEWPORT VARIABLES
        Viewport AI_Vision_Viewport;
        /// <summary>
        /// Second-stage viewport, the same size as renderTarget2, so each of its 25 pixels becomes
        /// one read-back result.
        /// </summary>
        Viewport AI_Vision_FinalViewport;
        int AI_ViewportSize = 256;
        int AI_FinalViewportSize = 5;
        /// <summary>
        /// Side of the point grid that is scanned over the first image; 32 gives 1024 points.
        /// </summary>
        int AI_Vision_Vertices = 32;

        // VERTEX VARIABLES
        int VISION_VERTEX_COUNT;
        int OUTPUT_VERTEX_COUNT;
        VertexDeclaration vertexDeclaration;
        VertexBuffer vertexBuffer;
        VertexPositionTexture[] vertices;

        // RENDER TARGET VARIABLES
        RenderTarget2D renderTarget1; //MAIN VISION RENDER TARGET
        RenderTarget2D renderTarget2; //SCANNING RENDER TARGET

        // EFFECTS
        Effect aiVisionEffect;

        // WHERE ALL FOUND UNITS WILL BE STORED BEFORE PASSED ON TO AI MANAGER
        List<Vector3> foundPlayers;

        // WE NEED TO KNOW WHAT UNIT IS DOING THE SEARCHING
        Mass mass;

        // CONSTRUCTOR
        public AIVision(Mass AIMass)
        {
            // The searching unit: its position, normalVector and upVector place the vision camera,
            // and its gameObjectPointer keeps it from seeing itself.
            mass = AIMass;

            AI_Vision_Viewport.X = 0;
            AI_Vision_Viewport.Y = 0;
            AI_Vision_Viewport.Width = AI_ViewportSize;
            AI_Vision_Viewport.Height = AI_ViewportSize;
            // Both vision viewports copy the depth range of the device's viewport as it stands at
            // construction.
            AI_Vision_Viewport.MinDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MinDepth;
            AI_Vision_Viewport.MaxDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MaxDepth;

            AI_Vision_FinalViewport.X = 0;
            AI_Vision_FinalViewport.Y = 0;
            AI_Vision_FinalViewport.Width = AI_FinalViewportSize;
            AI_Vision_FinalViewport.Height = AI_FinalViewportSize;
            AI_Vision_FinalViewport.MinDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MinDepth;
            AI_Vision_FinalViewport.MaxDepth = ElementalGame.graphics.GraphicsDevice.Viewport.MaxDepth;

            foundPlayers = new List<Vector3>();

            CreatePoints();
        }

        private void CreatePoints()
        {
            aiVisionEffect = ElementalGame.content.Load<Effect>("GameObjects/AIVision");

            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;

            // 32 * 32 = 1024 scan points, one per vertex, while OUTPUT_VERTEX_COUNT is 5 * 5 = 25
            // read-back texels.
            VISION_VERTEX_COUNT = AI_Vision_Vertices * AI_Vision_Vertices;
            OUTPUT_VERTEX_COUNT = AI_FinalViewportSize * AI_FinalViewportSize;

            vertices = new VertexPositionTexture[VISION_VERTEX_COUNT];
            vertexDeclaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);
            vertexBuffer = new VertexBuffer(device, 
                VertexPositionTexture.SizeInBytes * VISION_VERTEX_COUNT, ResourceUsage.None, ResourceManagementMode.Manual);

            // Vector4 format stores four 32-bit floats per texel, so values read back are not
            // rounded to bytes.
            renderTarget1 = new RenderTarget2D(
                device,
                AI_ViewportSize,
                AI_ViewportSize,
                1,
                SurfaceFormat.Vector4);

            renderTarget2 = new RenderTarget2D(
                device,
                AI_FinalViewportSize,
                AI_FinalViewportSize,
                1,
                SurfaceFormat.Vector4);
    
            int count = 0;
            // With 32 vertices per side the normalizer is 31, so j / 31 runs from 0 to 1.0 and the
            // grid covers the unit square edge to edge, with i and j running 0 to 31.
            float normalizer = AI_Vision_Vertices - 1.0f;

            for (int i = 0; i <= normalizer; i++)
            {
                for (int j = 0; j <= normalizer; j++)
                {
                    Vector3 position = new Vector3(j / normalizer, i / normalizer, 0);
                    Vector3 normal = new Vector3(j / normalizer, i / normalizer, 1);
                    Vector2 uv = new Vector2(j / normalizer, i / normalizer);

                    vertices[count] = new VertexPositionTexture(position, uv);
                    count++;
                }
            }

            // The grid never changes, so it is uploaded once here and reused by every scan.
            vertexBuffer.SetData<VertexPositionTexture>(vertices);
        }

        public List<Vector3> GetVisiblePlayers(ObjectLibrary objectLibrary)
        {
            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;
            device.Viewport = this.AI_Vision_Viewport;

            // Depth testing lets nearer bots, humans and terrain hide farther ones in the first
            // image.
            device.RenderState.DepthBufferEnable = true;

            // The camera sits at the unit and looks one normalVector ahead along its facing.
            Matrix projectionView = Matrix.CreateLookAt(
                mass.currentPosition,
                mass.currentPosition + mass.normalVector,
                mass.upVector);

            // view and proj keep this camera, because projectionView and project are reassigned
            // for the scan pass and the final Unproject needs the original pair.
            Matrix view = projectionView;

            // 45-degree field of view, aspect 1 for the square viewport, near plane 0.3, far plane
            // 10000.
            Matrix project = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45),
                AI_Vision_Viewport.Width / (float)AI_Vision_Viewport.Height,
                .3f, // near
                10000); // far
            Matrix proj = project;

            int totalUnits = XML.SystemSettings.TOTAL_PLAYERS + GameFlow.numberOfBots;
            
            // These shared ShaderParameters are set before any unit draws, so every DrawAIVision
            // call below uses this camera.
            ShaderParameters.ViewProj.SetValue(projectionView * project);
            ShaderParameters.numberOfPlayers.SetValue(totalUnits);

            device.SetRenderTarget(0, renderTarget1);

            // Clearing to transparent black leaves W at 0 wherever nothing is drawn, and depth at
            // 1 so the first surface drawn passes the test.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.TransparentBlack, 1, 0);

            // SEE BOTS
            int totalBots = objectLibrary.bots.Count;
            for (int i = 0; i < totalBots; i++)
            {
                if (objectLibrary.bots[i].IsAlive() && objectLibrary.bots[i] != mass.gameObjectPointer)
                {
                    // Each bot passes a value in (0, 1]: with TOTAL_PLAYERS 2 and 4 bots, bot 0
                    // passes (2 + 0 + 1) / 6 = 0.5 and bot 3 passes 1.0.
                    objectLibrary.bots[i].DrawAIVision(projectionView, project, (XML.SystemSettings.TOTAL_PLAYERS + i + 1) / (float)(XML.SystemSettings.TOTAL_PLAYERS + GameFlow.numberOfBots)); 
                }
            }

            // SEE HUMANS
            int totalHumans = objectLibrary.humans.Count;
            for (int i = 0; i < totalHumans; i++)
            {
                if (objectLibrary.humans[i].IsAlive())
                {
                    // Humans pass (i + 1) / 14, so the first human passes about 0.071.
                    objectLibrary.humans[i].DrawAIVision(projectionView, project, ((i + 1) / 14.0f));
                }
            }
                        
            //  SEE TERRAIN
            objectLibrary.terrain.DrawAIVision(new Vector2(mass.currentPosition.X / Terrain.terrainScaleFactor, mass.currentPosition.Z / Terrain.terrainScaleFactor));

            // Resolving makes the first image readable as a texture, which is then bound as
            // aiVisionTexture for the scan.
            device.ResolveRenderTarget(0);
            Texture2D renderTargetTexture = renderTarget1.GetTexture();

            aiVisionEffect.Parameters["aiVisionTexture"].SetValue(renderTargetTexture);

            // STEP2
            device.Viewport = this.AI_Vision_FinalViewport;

            device.RenderState.DepthBufferEnable = false;

            device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);
            // The inverse is taken from the vision camera before projectionView and project are
            // overwritten below.
            aiVisionEffect.Parameters["inverseViewProj"].SetValue(Matrix.Invert(projectionView * project));
            

            device.SetRenderTarget(0, renderTarget2);

            // Cleared to transparent black, so any output texel the scan leaves untouched reads
            // back with W 0 and is skipped.
            device.Clear(ClearOptions.Target, Color.TransparentBlack, 1, 0);

            Matrix transUp = Matrix.CreateTranslation(new Vector3(0, .5f, 0));
            projectionView = Matrix.CreateLookAt(new Vector3(.5f, .5f, 1), new Vector3(.5f, .5f, 0), new Vector3(0, 1, 0));
            // The camera is centred over (0.5, 0.5) and looks down -Z at the unit-square grid
            // through a 2-wide orthographic view.
            project = Matrix.CreateOrthographic(2, 2, 0, 5);
            aiVisionEffect.Parameters["ViewProj"].SetValue(projectionView * project);

            aiVisionEffect.CurrentTechnique = aiVisionEffect.Techniques["AI_Vision_TextureScan"];

            aiVisionEffect.Begin();

            foreach (EffectPass pass in aiVisionEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = vertexDeclaration;

                // One point per grid vertex, 1024 points in all.
                device.DrawPrimitives(PrimitiveType.PointList, 0, VISION_VERTEX_COUNT);

                pass.End();
            }

            aiVisionEffect.End();

            device.ResolveRenderTarget(0);
            renderTargetTexture = renderTarget2.GetTexture();

            Vector4[] data = new Vector4[OUTPUT_VERTEX_COUNT];
            // Copies the 25 Vector4 results from the GPU into CPU memory.
            renderTargetTexture.GetData<Vector4>(data);

            // The same list instance is cleared and refilled on each call, so a list returned
            // earlier changes on the next call.
            foundPlayers.Clear();

            for (int i = 0; i < OUTPUT_VERTEX_COUNT; i++)
            {

                if (data[i].W != 0)  //when W is different than 0, than something was found!

                {
                    // Unproject reads X and Y as pixel coordinates in the 256-pixel vision
                    // viewport and Z as depth, and maps them back through the saved projection and
                    // view into world space.
                    Vector3 worldSpace = this.AI_Vision_Viewport.Unproject(
                                            new Vector3(data[i].X, data[i].Y, data[i].Z),
                                            proj,
                                            view, 
                                            Matrix.Identity);

                    foundPlayers.Add(worldSpace);
                }
            }

            // WE'RE DONE!!!
            device.SetRenderTarget(0, null);
            return foundPlayers;
        }        
    }
}
