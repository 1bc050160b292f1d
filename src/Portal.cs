/*
 * Draws a portal: a very large object fed from the shared Mass pool. Draw renders it directly with
 * the basic lighting technique, and DrawShadow renders it with the shadow-map technique. Load,
 * Update and TriggerResponse only pass through to GameObject.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace ElementalGame
{
    public class Portal : GameObject
    {
        protected float[] materialDiffuse = { .7f, .7f, .7f, 1f };
        protected float[] materialSpecular = { 0f, 0f, 0f, 1f };
        public String portalTexture;
        public String portalTextureBump;
        bool isLocked = true;

        public Portal(Mass darkMass)
        {
            // The pooled Mass is linked back to this portal so that collision code can reach the
            // owning object.
            mass = darkMass;
            mass.gameObjectPointer = this;

            mass.objectType = Mass.ObjectType.NONE;
            mass.mass = 100;
            // With scale 1000, the bounding radius is 10000 and the sphere centre sits 500 units
            // above the current position.
            mass.scale = 1000; // BIG!!!            
            mass.boundingSphere.Radius = 10 * mass.scale;
            mass.boundingSphere.Center = mass.currentPosition + new Vector3(0, mass.scale / 2, 0);
            mass.dynamicFrictionCoefficient = 0;
            mass.isMoving = true;

            // The object type is set to PORTAL after the mass settings above. It is the final
            // value.
            mass.objectType = Mass.ObjectType.PORTAL;
            mass.objectHeight = 5;
            effect = ElementalGame.content.Load<Effect>("Shaders/ElementalGPU");

        }

        public override void Load(XmlNode node)
        {
            base.Load(node);
        }

        public override void Update(ref ObjectLibrary objectLibrary, float dt)
        {
            base.Update(ref objectLibrary, dt);
        }

        public override void TriggerResponse(GameObject collidedObject)
        {            
            base.TriggerResponse(collidedObject);
        }

        public override void Draw(ModelManager modelManager)
        {
            ModelInfo modelInfo;

            modelInfo = new ModelInfo();

            // XNA multiplies row vectors, so the model is scaled first, then rotated, then moved
            // to its position.
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation) *
                          Matrix.CreateTranslation(mass.currentPosition);

            ShaderParameters.World.SetValue(matrix);

            modelInfo = modelManager.GetModelInfo(objectModelName);

            ShaderParameters.coreShininess.SetValue(7000f);
            ShaderParameters.coreMaterialDiffuse.SetValue(modelInfo.materialDiffuse);
            ShaderParameters.coreMaterialSpecular.SetValue(modelInfo.materialSpecular);
            ShaderParameters.modelTexture1.SetValue(modelInfo.currentTexture);
            ShaderParameters.bumpTexture1.SetValue(modelInfo.bumpTexture);

            foreach (ModelMesh mesh in modelInfo.model.Meshes)
            {
                ElementalGame.graphics.GraphicsDevice.Indices = mesh.IndexBuffer;

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Unlike the instanced path, the declaration and vertex source are set for
                    // each mesh part from the part's own layout.
                    ElementalGame.graphics.GraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                    ElementalGame.graphics.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                    // The technique is set on every draw. This restores lighting after DrawShadow
                    // has switched the same effects to ShadowMap.
                    meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["BasicLightingShaderMain"];
                    meshPart.Effect.Begin();
                    for (int passLoop = 0; passLoop < meshPart.Effect.CurrentTechnique.Passes.Count; passLoop++)
                    {
                        EffectPass pass = meshPart.Effect.CurrentTechnique.Passes[passLoop];
                        pass.Begin();
                        ElementalGame.graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.BaseVertex, 0, meshPart.NumVertices,
                            meshPart.StartIndex, meshPart.PrimitiveCount);
                        pass.End();
                    }

                    meshPart.Effect.End();
                }
            }
            }

        public override void DrawShadow(ModelManager modelManager)
        {
            ModelInfo modelInfo;
            modelInfo = new ModelInfo();
            // Same world matrix as Draw, so the shadow lines up with the drawn portal.
            matrix = Matrix.CreateScale(mass.scale) * Matrix.CreateFromQuaternion(mass.currentRotation) * Matrix.CreateTranslation(mass.currentPosition);
            modelInfo = modelManager.GetModelInfo(objectModelName);

            ShaderParameters.World.SetValue(matrix);

            foreach (ModelMesh mesh in modelInfo.model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Every effect on the mesh is switched to ShadowMap, and mesh.Draw then
                    // renders the mesh with it.
                    effect.CurrentTechnique = effect.Techniques["ShadowMap"];
                }

                mesh.Draw();
            }
        }
    }
}
