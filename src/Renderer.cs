/*
 * Renders one frame in passes: up to two shadow maps from light positions into offscreen targets,
 * then each living player's viewport into one shared offscreen target, then a full-screen quad
 * through the effect's "FullScreenAntiAliasing" technique that samples that target, and finally
 * each living player's HUD directly on the back buffer. The static lightView is overwritten before
 * each DrawShadow call, and resolved textures reach the effect as named parameters, so each
 * resolve must happen before its texture is fetched.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ElementalGame
{
    public class Renderer
    {
        /// <summary>
        /// View matrix for the viewport being drawn, rebuilt for every living player in each frame.
        /// </summary>
        Matrix matrixModelView;
        /// <summary>
        /// Holds the projection of the last viewport drawn in the frame, with a π/4 field of view
        /// and that viewport's aspect ratio.
        /// </summary>
        public Matrix matrixProjection;

        /// <summary>
        /// All four targets are sized to the device viewport as it was when the constructor ran.
        /// </summary>
        RenderTarget2D renderTarget, shadowMapTarget1, shadowMapTarget2, depthBuffer;
        Effect AAEffect;
        Texture2D shadowMap1, shadowMap2;

        /// <summary>
        /// lightView holds whichever light is being rendered; it is set to lightView1, then
        /// lightView2, just before each shadow pass.
        /// </summary>
        public static Matrix lightView, lightView1, lightView2;
        public static Matrix lightProj;

        VertexBuffer vertexBuffer;
        public VertexPositionNormalTexture[] vertices;
        VertexDeclaration vertexDeclaration;
        const float LIGHT_TARGET_X1 = 0.25f, LIGHT_TARGET_Y1 = 0.25f, LIGHT_TARGET_X2 = 0.25f, LIGHT_TARGET_Y2 = 0.75f;

        /// <summary>
        /// When true, viewport 0 is drawn from the first bot's position instead of the first
        /// human's, provided that bot exists and is alive.
        /// </summary>
        public static bool HIJACK_VIEWPORT = false;

        public Renderer(ContentManager content, GraphicsDevice graphicsDevice)
        {
            shadowMapTarget1 = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            shadowMapTarget2 = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            renderTarget = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            depthBuffer = new RenderTarget2D(graphicsDevice, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 1, SurfaceFormat.Color);
            AAEffect = content.Load<Effect>("Shaders/ElementalGPU");

            vertexDeclaration = new VertexDeclaration(graphicsDevice, VertexPositionNormalTexture.VertexElements);

            // Room for exactly four vertices, the corners of the full-screen quad.
            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionNormalTexture.SizeInBytes * 4, ResourceUsage.Dynamic, ResourceManagementMode.Automatic);
            vertices = new VertexPositionNormalTexture[4];
            // Texture coordinates span only 0 to 1/samplingRate, so the quad samples the top-left
            // fraction of the render target; with a rate of 2 they run 0 to 0.5.
            vertices[0] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector2(0f, 1f / ElementalGame.samplingRateForFSAA));
            vertices[1] = new VertexPositionNormalTexture(new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector2(1f / ElementalGame.samplingRateForFSAA, 1f / ElementalGame.samplingRateForFSAA));
            vertices[2] = new VertexPositionNormalTexture(new Vector3(1, 1, 0), new Vector3(1, 1, 1), new Vector2(1f / ElementalGame.samplingRateForFSAA, 0f));
            vertices[3] = new VertexPositionNormalTexture(new Vector3(0, 1, 0), new Vector3(0, 1, 1), new Vector2(0f, 0f));
            vertexBuffer.SetData(vertices);
        }

        public void Draw(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, ObjectLibrary objectLibrary, List<Viewport> viewportList)
        {
            // Called first so the draw lists are current for both the shadow passes and the scene
            // pass.
            objectLibrary.GetDrawObjects();
            // Each light's position is taken from the M11–M13 entries of its info matrix.
            Vector3 cameraPosition1 = new Vector3(ObjectLibrary.lightInfo1.M11, ObjectLibrary.lightInfo1.M12, ObjectLibrary.lightInfo1.M13);
            // The light targets sit at quarter points of the terrain extent s = vertexMapSize ×
            // terrainScaleFactor; with s = 400 they are (100, 0, 100) and (300, 0, 100).
            Vector3 lightTarget1 = new Vector3(Terrain.vertexMapSize * Terrain.terrainScaleFactor / 4.0f, 0, Terrain.vertexMapSize * Terrain.terrainScaleFactor / 4.0f);
            Vector3 cameraPosition2 = new Vector3(ObjectLibrary.lightInfo2.M11, ObjectLibrary.lightInfo2.M12, ObjectLibrary.lightInfo2.M13);
            Vector3 lightTarget2 = new Vector3(Terrain.vertexMapSize * Terrain.terrainScaleFactor * 3.0f / 4.0f, 0, Terrain.vertexMapSize * Terrain.terrainScaleFactor / 4.0f);

            // The up vector comes from the first human, so humans must have at least one entry
            // even when shadows are off.
            lightView1 = Matrix.CreateLookAt(cameraPosition1, lightTarget1, objectLibrary.humans[0].mass.upVector);
            lightView2 = Matrix.CreateLookAt(cameraPosition2, lightTarget2, objectLibrary.humans[0].mass.upVector);
            // Shadow projection uses a 90° field of view and the default viewport's aspect ratio.
            lightProj = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, (float)ElementalGame.defaultViewport.Width / ElementalGame.defaultViewport.Height, 0.3f, 100000.0f);

            if (ElementalGame.enableShadowMap1)
            {
                graphicsDevice.SetRenderTarget(0, shadowMapTarget1);
                graphicsDevice.RenderState.DepthBufferEnable = true;
                graphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                // Resets the viewport so the shadow pass covers the whole target rather than the
                // last player's split-screen region.
                graphicsDevice.Viewport = ElementalGame.defaultViewport;
                AAEffect.Parameters["zMaxDepth"].SetValue(ObjectLibrary.zMaxDepth);
                graphicsDevice.Clear(Color.TransparentBlack);

                Renderer.lightView = lightView1;
                objectLibrary.DrawShadow(graphicsDevice);
                // The target must be resolved before GetTexture returns its contents.
                graphicsDevice.ResolveRenderTarget(0);

                shadowMap1 = shadowMapTarget1.GetTexture();
                AAEffect.Parameters["shadowTexture1"].SetValue(shadowMap1);
            }
            // The second shadow map uses lightView2 and lightProj, computed above whether or not
            // map 1 is enabled.
            if (ElementalGame.enableShadowMap2)
            {
                graphicsDevice.SetRenderTarget(0, shadowMapTarget2);
                graphicsDevice.Clear(Color.TransparentBlack);
                Renderer.lightView = lightView2;
                objectLibrary.DrawShadow(graphicsDevice);
                graphicsDevice.ResolveRenderTarget(0);
                shadowMap2 = shadowMapTarget2.GetTexture();
                AAEffect.Parameters["shadowTexture2"].SetValue(shadowMap2);
            }
            graphicsDevice.SetRenderTarget(0, renderTarget);
            graphicsDevice.Clear(Color.TransparentBlack);
            // Viewport k is paired with human k, so humans needs at least as many entries as
            // viewportList; a dead player's region keeps the transparent clear.
            for (int k = 0; k < viewportList.Count; k++)
            {
                if (objectLibrary.humans[k].IsAlive())
                {
                    graphicsDevice.Viewport = viewportList[k];
                    graphicsDevice.Clear(Color.TransparentBlack);
                    if (HIJACK_VIEWPORT && k == 0 && objectLibrary.bots.Count > 0 && objectLibrary.bots[0].IsAlive())
                    {
                        // Eye sits 2 units along the bot's normal and looks at a point 3 units
                        // along it.
                        matrixModelView = Matrix.CreateLookAt(objectLibrary.bots[0].mass.currentPosition + objectLibrary.bots[0].mass.normalVector * 2.0f, objectLibrary.bots[0].mass.currentPosition + objectLibrary.bots[0].mass.normalVector * 3.0f, objectLibrary.bots[0].mass.upVector);
                    }
                    else
                    {
                        // Eye is the human's position, looking one normal-vector step ahead.
                        matrixModelView = Matrix.CreateLookAt(objectLibrary.humans[k].mass.currentPosition, objectLibrary.humans[k].mass.currentPosition + objectLibrary.humans[k].mass.normalVector, objectLibrary.humans[k].mass.upVector);
                    }
                    matrixProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)viewportList[k].Width / viewportList[k].Height, 0.3f, 100000.0f);
                    objectLibrary.Draw(graphicsDevice, matrixModelView, matrixProjection, k);
                }
            }
            graphicsDevice.ResolveRenderTarget(0);
            AAEffect.Parameters["modelTexture1"].SetValue(renderTarget.GetTexture());

            // Switches back to the back buffer for the anti-aliasing pass.
            graphicsDevice.SetRenderTarget(0, null);
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);
            graphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);
            Matrix effectView = Matrix.CreateLookAt(Vector3.Backward, Vector3.Zero, Vector3.Up);
            Matrix effectProj = Matrix.CreateOrthographic(graphicsDevice.Viewport.Width / ElementalGame.samplingRateForFSAA, (float)(graphicsDevice.Viewport.Height / ElementalGame.samplingRateForFSAA), 1.0f, 10000.0f);
            // Scales the unit quad to viewport/samplingRate and shifts it by half that size,
            // centring it on the origin to match the orthographic box above; for a width of 1280
            // and rate 2 the scale is 640 and the shift −320.
            Matrix matrixWorld = Matrix.CreateScale(graphicsDevice.Viewport.Width / ElementalGame.samplingRateForFSAA, graphicsDevice.Viewport.Height / ElementalGame.samplingRateForFSAA, 1) * Matrix.CreateTranslation(-graphicsDevice.Viewport.Width / (2f * ElementalGame.samplingRateForFSAA), -graphicsDevice.Viewport.Height / (2f * ElementalGame.samplingRateForFSAA), 0);
            AAEffect.Parameters["WorldViewProj"].SetValue(matrixWorld * effectView * effectProj);
            AAEffect.Parameters["samplingRate"].SetValue(ElementalGame.samplingRateForFSAA);

            AAEffect.CurrentTechnique = AAEffect.Techniques["FullScreenAntiAliasing"];
            AAEffect.Begin();
            foreach (EffectPass pass in AAEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                graphicsDevice.VertexDeclaration = vertexDeclaration;
                // A triangle fan of two triangles uses all four quad vertices in order 0–1–2–3.
                graphicsDevice.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
                pass.End();
            }
            AAEffect.End();

            // HUDs go straight onto the back buffer after the anti-aliasing pass, so they are not
            // resampled.
            for (int viewportIndex = 0; viewportIndex < viewportList.Count; viewportIndex++)
            {
                if (objectLibrary.humans[viewportIndex].IsAlive())
                {
                    graphicsDevice.Viewport = viewportList[viewportIndex];
                    objectLibrary.humans[viewportIndex].HUD.Draw(spriteBatch);
                }
            }
        }
    }
}
