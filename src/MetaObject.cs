/*
 * A game object drawn from a Mass handed in at construction. Loading and updating defer entirely
 * to GameObject, no shadow is drawn, and Draw rebuilds the world matrix from the mass each frame
 * before drawing every part of the named model's richest mesh with the BasicLightingShaderMain
 * technique, taking textures from the model's ModelInfo and material values from this object.
 */
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xclna.Xna.Animation;
using Xclna.Xna.Animation.Mathematics;

namespace ElementalGame
{
    public class MetaObject : GameObject
    {
        public float[] materialDiffuse = new float[] {
               0.7f,
               0.7f,
               0.7f,
               1.0f,
      };
        public float[] materialSpecular = new float[] {
               0.1f,
               0.1f,
               0.1f,
               1.0f,
      };
        /// <summary>
        /// Keeps the caller's Mass instance itself, so changes made elsewhere, such as by
        /// GpuObject.RetrieveValues, show up in the next Draw.
        /// </summary>
        public MetaObject(Mass darkMass)
        {
            mass = darkMass;
        }

        public override void Load(XmlNode node)
        {
            base.Load(node);
        }

        public override void Update(ref ObjectLibrary objectLibrary, float dt)
        {
            base.Update(ref objectLibrary, dt);
        }

        /// <summary>
        /// Left empty so this object casts no shadow.
        /// </summary>
        public override void DrawShadow(ModelManager modelManager)
        {

        }

        public override void Draw(ModelManager modelManager)
        {
            ModelInfo modelInfo = default(ModelInfo);
            // XNA multiplies row vectors, so scale is applied first, then rotation, then
            // translation; a scale of 2 at position (0, 5, 0) doubles the mesh about its origin
            // before lifting it 5 units.
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation) * Matrix.CreateTranslation(mass.currentPosition);
            ShaderParameters.World.SetValue(matrix);
            modelInfo = modelManager.GetModelInfo(objectModelName);
            // Shader parameters are set once per object before the mesh loop, so every part shares
            // the same world matrix, textures and a shininess of 7000.
            ShaderParameters.coreShininess.SetValue(7000.0f);
            ShaderParameters.coreMaterialDiffuse.SetValue(materialDiffuse);
            ShaderParameters.coreMaterialSpecular.SetValue(materialSpecular);
            ShaderParameters.modelTexture1.SetValue(modelInfo.currentTexture);
            ShaderParameters.bumpTexture1.SetValue(modelInfo.bumpTexture);
            int passes;
            EffectPass currentPass;

            foreach (ModelMesh meshData in modelInfo.maxModel.Meshes)
            {
                // The index buffer is bound per mesh, while the vertex declaration and stream are
                // bound per part with that part's own offset and stride.
                ElementalGame.graphics.GraphicsDevice.Indices = meshData.IndexBuffer;
                foreach (ModelMeshPart meshPart in meshData.MeshParts)
                {
                    ElementalGame.graphics.GraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                    ElementalGame.graphics.GraphicsDevice.Vertices[0].SetSource(meshData.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                    meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["BasicLightingShaderMain"];

                    // Every pass must sit between Effect.Begin and End, and each draw between its
                    // pass's Begin and End, as XNA 3.1 requires.
                    meshPart.Effect.Begin();
                    for (passes = 0; passes < meshPart.Effect.CurrentTechnique.Passes.Count; passes++)
                    {
                        currentPass = meshPart.Effect.CurrentTechnique.Passes[passes];
                        currentPass.Begin();
                        ElementalGame.graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.BaseVertex, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
                        currentPass.End();
                    }
                    meshPart.Effect.End();
                }
            }
        }

        public void DrawRTT()
        {
            // Builds a camera at z = 1 looking at the origin and an orthographic projection the
            // size of the viewport with depth 0 to 10; DrawOrthographic does the same with depth 0
            // to 10000.
            Matrix view_ortho = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            Viewport quadViewport = ElementalGame.graphics.GraphicsDevice.Viewport;
            Matrix projection_ortho = Matrix.CreateOrthographic(quadViewport.Width, ElementalGame.graphics.GraphicsDevice.Viewport.Height, 0.0f, 10.0f);
        }

        public void DrawOrthographic()
        {
            Matrix view_ortho = Matrix.CreateLookAt(new Vector3(0, 0, 1), Vector3.Zero, Vector3.Up);
            Viewport quadViewport = ElementalGame.graphics.GraphicsDevice.Viewport;
            Matrix projection_ortho = Matrix.CreateOrthographic(quadViewport.Width, ElementalGame.graphics.GraphicsDevice.Viewport.Height, 0.0f, 10000.0f);

        }
    }
}
