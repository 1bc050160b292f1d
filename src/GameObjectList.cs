/*
 * Places objects on the terrain from a colour-keyed location map and keeps their physics state on
 * the GPU. The constructor registers ten GPU variables. LoadGenerics then scans the map, takes a
 * pooled Mass for each matching pixel and either feeds it into gpuObject or keeps it in
 * gameObjectList. Each frame, Update drops dead masses and runs the GPU step. Draw then packs
 * every mass's objectValues into a per-instance vertex stream and renders the whole set with
 * hardware instancing. LoadGenerics must run before Draw or AddNewObject, because it sets the
 * model name both use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml;

namespace ElementalGame
{
    public class GameObjectList : GameObject
    {
        /// <summary>
        /// Model name from the node's "type" attribute. It is the key used with ModelManager, so
        /// Draw and AddNewObject find nothing until LoadGenerics has set it.
        /// </summary>
        public String type;

        /// <summary>
        /// Holds placed objects that are not GPU objects. Draw only tests whether it is empty, to
        /// choose the shader technique.
        /// </summary>
        List<GameObject> gameObjectList;

        /// <summary>
        /// Shared by every list. LoadParticleTextures fills them, and a particle list's Draw binds
        /// all twelve, so it must have run before any particle list is drawn.
        /// </summary>
        public static Texture2D particleHotAirTex, particleHotAirTexBump, particleColdAirTex, particleColdAirTexBump,
                         particleHotEarthTex, particleHotEarthTexBump, particleColdEarthTex, particleColdEarthTexBump,
                         particleHotWaterTex, particleHotWaterTexBump, particleColdWaterTex, particleColdWaterTexBump;

        /// <summary>
        /// One per-instance record per mass, rebuilt on every Draw.
        /// </summary>
        VertexFogBinormalTangent[] instanceData;
        public GpuProcessor gpu_Processor;
        public GpuObject gpuObject;

        /// <summary>
        /// Stream 0 carries mesh geometry: position, normal and texture coordinate at byte offsets
        /// 0, 12 and 24. Stream 1 carries per-instance data: Fog, Binormal and Tangent as Vector4s
        /// at offsets 0, 16 and 32. In this file Fog holds the scale and Binormal holds the
        /// rotation quaternion.
        /// </summary>
        private VertexElement[] Elements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),

            new VertexElement(1, 0, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Fog, 0),
            new VertexElement(1, sizeof(float) * 4, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Binormal, 0),
            new VertexElement(1, sizeof(float) * 8, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Tangent, 0)
        };

        public GameObjectList()
        {
            Effect gpuEffect = ElementalGame.content.Load<Effect>("PhysicsGPU/GpuCollisionPhysics");

            gpu_Processor = new GpuProcessor(gpuEffect);

            gpuObject = new GpuObject();
            gameObjectList = new List<GameObject>();
            // The order of these ten calls is fixed. LoadGenerics addresses variables[0] to
            // variables[9] by index and must add each mass's properties in this same order.
            gpuObject.AddVariable(new Vec3(gpuEffect, "TotalForce", "totalForce"));
            gpuObject.AddVariable(new Vec3(gpuEffect, "Acceleration", "acceleration"));
            gpuObject.AddVariable(new Vec3(gpuEffect, "Velocity", "velocity"));
            gpuObject.AddVariable(new Quat(gpuEffect, "Rotation", "rotation"));
            gpuObject.AddVariable(new Vec3(gpuEffect, "LastPosition", "lastPosition"));
            gpuObject.AddVariable(new Vec3(gpuEffect, "CurrentPosition", "position"));
            gpuObject.AddVariable(new Vec3(gpuEffect, "Dummy", "dummy"));
            gpuObject.AddVariable(new Vec1(gpuEffect, "Radius", "radius"));
            gpuObject.AddVariable(new Vec1(gpuEffect, "Scale", "scale"));
            gpuObject.AddVariable(new Vec1(gpuEffect, "Mass", "mass"));

        }

        public void LoadParticleTextures()
        {
            particleHotAirTex = ElementalGame.content.Load<Texture2D>("_textures/AirParticleFire");
            particleHotAirTexBump = ElementalGame.content.Load<Texture2D>("_textures/AirParticleFire_bump");

            particleColdAirTex = ElementalGame.content.Load<Texture2D>("_textures/AirParticleCold");
            particleColdAirTexBump = ElementalGame.content.Load<Texture2D>("_textures/AirParticleCold_bump");

            particleHotEarthTex = ElementalGame.content.Load<Texture2D>("_textures/EarthParticleLava");
            particleHotEarthTexBump = ElementalGame.content.Load<Texture2D>("_textures/EarthParticleLava_bump");

            particleColdEarthTex = ElementalGame.content.Load<Texture2D>("_textures/EarthParticleFrozen");
            particleColdEarthTexBump = ElementalGame.content.Load<Texture2D>("_textures/EarthParticleFrozen_bump");

            particleHotWaterTex = ElementalGame.content.Load<Texture2D>("_textures/WaterParticleBoiling");
            particleHotWaterTexBump = ElementalGame.content.Load<Texture2D>("_textures/WaterParticleBoiling_bump");

            particleColdWaterTex = ElementalGame.content.Load<Texture2D>("_textures/WaterParticleIce");
            particleColdWaterTexBump = ElementalGame.content.Load<Texture2D>("_textures/WaterParticleIce_bump");
        }

        public void LoadGenerics(XmlNode objectNode, ObjectLibrary objectLibrary, Mass.ObjectType objectType)
        {

            // Load objects onto the terrain
            Effect elementalGpu = ElementalGame.content.Load<Effect>("Shaders/ElementalGPU");

            // Every object placed by this call shares this one model name.
            type = objectNode.Attributes["type"].Value;

            // Load a map that represents object locations on the terrain
            Texture2D objLocMap = ElementalGame.content.Load<Texture2D>(objectNode.Attributes["locationMap"].Value);
            // The pixel count is the width squared, so the location map is taken to be square.
            int numPixels = objLocMap.Width * objLocMap.Width;
            Color[] pixelData = new Color[numPixels];
            objLocMap.GetData(pixelData);

            // Random object rotation
            Random randomNumGen = new Random();

            // A pixel spawns an object only when its R, G and B match these values exactly.
            int r = int.Parse(objectNode.Attributes["red"].Value);
            int g = int.Parse(objectNode.Attributes["green"].Value);
            int b = int.Parse(objectNode.Attributes["blue"].Value);

            // vm converts a location-map pixel into vertex-map units, and tsf converts it on into
            // world units for the X and Z coordinates.
            float vm = Terrain.vertexMapSize / objLocMap.Width;
            float tsf = Terrain.terrainScaleFactor * vm;

            // The model, its textures and the shared material are registered once per node, before
            // any object is placed.
            objectLibrary.modelManager.AddNewModel(type, ElementalGame.content.Load<Model>(objectNode.Attributes["model"].Value),
                               ElementalGame.content.Load<Texture2D>(objectNode.Attributes["texture"].Value),
                                                  ElementalGame.content.Load<Texture2D>(objectNode.Attributes["bumpTexture"].Value), elementalGpu, GameObject.materialDiffuse, GameObject.materialSpecular);

            // Example: with a 256-wide map, p = 513 gives x = 1 and y = 2. Height is sampled at
            // (2·vm, 1·vm) and the object sits at (2·tsf, height, 1·tsf). The row becomes world X
            // and the column becomes world Z.
            for (int p = 0; p < numPixels; p++)
            {
                if (pixelData[p].R == r && pixelData[p].G == g && pixelData[p].B == b)
                {
                    // Stays a plain GameObject when objectType matches no case below.
                    GameObject newObject = new GameObject();

                    switch (objectType)
                    {
                        // Each placed object uses up the next Mass in the shared
                        // ObjectLibrary.darkMatter pool by advancing its shared iterator.
                        case Mass.ObjectType.GPU_OBJECT: newObject = new MetaObject(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                        case Mass.ObjectType.PARTICLE: newObject = new Particle(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                        case Mass.ObjectType.PROP: newObject = new Prop(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                        case Mass.ObjectType.SKYSPHERE: newObject = new SkySphere(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                        case Mass.ObjectType.TERRAIN: newObject = new Terrain(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                        case Mass.ObjectType.PORTAL: newObject = new Portal(ObjectLibrary.darkMatter[ObjectLibrary.darkMatterIterator++]); break;
                    }

                    newObject.mass.objectType = objectType;
                    newObject.mass.gameObjectPointer = newObject;
                    newObject.objectModelName = type;

                    int x = p % objLocMap.Width;
                    int y = p / objLocMap.Width;
                    float terrainHeight = objectLibrary.terrain.GetTerrainHeight(y * vm, x * vm);
                    Vector3 position = new Vector3(y * tsf, terrainHeight, x * tsf);
                    // The last position is set one unit back along Z from the current one.
                    Vector3 lastPosition = new Vector3(y * tsf, terrainHeight, x * tsf - 1f);

                    newObject.mass.SetPosition(position, lastPosition);
                    // Random yaw in [0, 2π), so that objects placed on the same map do not all
                    // face the same way.
                    newObject.mass.Rotate(0, (float)(2 * Math.PI * randomNumGen.NextDouble()));
                    // maxScale is parsed as a float and then truncated, so "2.7" becomes 2.
                    newObject.mass.scale = (int)float.Parse(objectNode.Attributes["maxScale"].Value);
                    newObject.mass.mass = float.Parse(objectNode.Attributes["mass"].Value);
                    newObject.mass.isMoving = false;

                    newObject.isCollectable = bool.Parse(objectNode.Attributes["isCollectable"].Value);
                    newObject.isKey = bool.Parse(objectNode.Attributes["isKey"].Value);

                    // These values become this object's per-instance data in Draw: Fog.xyz =
                    // scale, Binormal = rotation quaternion. They are captured here, before the
                    // GPU-object adjustments below.
                    newObject.objectValues = new VertexFogBinormalTangent();
                    newObject.objectValues.Fog = new Vector4(new Vector3(newObject.mass.scale), 0);
                    newObject.objectValues.Binormal = new Vector4(newObject.mass.currentRotation.X, newObject.mass.currentRotation.Y, newObject.mass.currentRotation.Z, newObject.mass.currentRotation.W);

                    if (newObject.mass.objectType == Mass.ObjectType.GPU_OBJECT)
                    {
                        // GPU objects start 30 units above the sampled terrain height and get an
                        // extra π rotation about the first axis.
                        newObject.mass.currentPosition.Y += 30;
                        newObject.mass.Rotate((float)Math.PI, 0);

                        // Properties are added in the constructor's variable order: force,
                        // acceleration, velocity, rotation, last position, position, a zero dummy,
                        // radius, scale, mass.
                        gpuObject.AddMass(newObject.mass);
                        gpuObject.variables[0].AddProperty(newObject.mass.totalForce);
                        gpuObject.variables[1].AddProperty(newObject.mass.acceleration);
                        gpuObject.variables[2].AddProperty(newObject.mass.velocity);
                        gpuObject.variables[3].AddProperty(newObject.mass.currentRotation);
                        gpuObject.variables[4].AddProperty(newObject.mass.lastPosition);
                        gpuObject.variables[5].AddProperty(newObject.mass.currentPosition);
                        gpuObject.variables[6].AddProperty(Vector3.Zero);
                        gpuObject.variables[7].AddProperty(newObject.mass.boundingSphere.Radius);
                        gpuObject.variables[8].AddProperty(newObject.mass.scale);
                        gpuObject.variables[9].AddProperty(newObject.mass.mass);
                    }
                    else
                    {
                        // Non-GPU objects are kept only in this list and are never added to
                        // gpuObject.
                        gameObjectList.Add(newObject);
                    }
                }

            }

            // The gathered properties are converted once, after every pixel has been handled. This
            // happens only when the first mass is a GPU object.
            if (gpuObject.masses.Count > 0 && gpuObject.masses[0].objectType == Mass.ObjectType.GPU_OBJECT)
            {
                gpuObject.ConvertToVariables();
            }
        }

        /// <summary>
        /// Adds an object at run time. It gets the same instance values and model name as placed
        /// objects but goes in through AddNewMass, and it is never added to gameObjectList.
        /// </summary>
        public void AddNewObject(GameObject gameObject)
        {
            gameObject.objectValues = new VertexFogBinormalTangent();
            gameObject.objectValues.Fog = new Vector4(new Vector3(gameObject.mass.scale), 0);
            gameObject.objectValues.Binormal = new Vector4(gameObject.mass.currentRotation.X, gameObject.mass.currentRotation.Y, gameObject.mass.currentRotation.Z, gameObject.mass.currentRotation.W);
            gameObject.objectModelName = type;
            gpuObject.AddNewMass(gameObject.mass);
        }

        public override void Draw(ModelManager modelManager)
        {
            // Only gpuObject masses are drawn, so with none there is nothing to do.
            if (gpuObject.masses.Count == 0)
                return;

            ModelInfo modelInfo;

            modelInfo = new ModelInfo();
            modelInfo = modelManager.GetModelInfo(type);

            // Called on every frame before the instance data is gathered from the masses.
            gpu_Processor.SetCurrentPosition(gpuObject);

            // Particle lists bind all six hot and cold element textures and their bump maps. Every
            // other type binds only its own model texture.
            if (gpuObject.masses[0].objectType == Mass.ObjectType.PARTICLE)
            {
                ShaderParameters.modelTexture1.SetValue(particleColdAirTex);
                ShaderParameters.modelTexture2.SetValue(particleHotAirTex);
                ShaderParameters.modelTexture3.SetValue(particleColdEarthTex);
                ShaderParameters.modelTexture4.SetValue(particleHotEarthTex);
                ShaderParameters.modelTexture5.SetValue(particleColdWaterTex);
                ShaderParameters.modelTexture6.SetValue(particleHotWaterTex);

                ShaderParameters.bumpTexture1.SetValue(particleColdAirTexBump);
                ShaderParameters.bumpTexture2.SetValue(particleHotAirTexBump);
                ShaderParameters.bumpTexture3.SetValue(particleColdEarthTexBump);
                ShaderParameters.bumpTexture4.SetValue(particleHotEarthTexBump);
                ShaderParameters.bumpTexture5.SetValue(particleColdWaterTexBump);
                ShaderParameters.bumpTexture6.SetValue(particleHotWaterTexBump);
            }
            else
            {
                ShaderParameters.modelTexture1.SetValue(modelInfo.currentTexture);
                ShaderParameters.bumpTexture1.SetValue(modelInfo.bumpTexture);
            }

            ShaderParameters.coreShininess.SetValue(7000f);
            ShaderParameters.coreMaterialDiffuse.SetValue(modelInfo.materialDiffuse);
            ShaderParameters.coreMaterialSpecular.SetValue(modelInfo.materialSpecular);

            // Rebuilt each frame, so masses added or removed since the last frame are picked up.
            // Entry i comes from mass i's owning GameObject.
            instanceData = new VertexFogBinormalTangent[gpuObject.masses.Count];

            for (int objectLoop = 0; objectLoop < gpuObject.masses.Count; objectLoop++)
            {
                instanceData[objectLoop] = gpuObject.masses[objectLoop].gameObjectPointer.objectValues;
            }

            // A new vertex buffer and declaration are created on every Draw call, sized to the
            // current instance count; the previous frame's are released first.
            if (vertexBuffer != null) vertexBuffer.Dispose();
            if (vertexDeclaration != null) vertexDeclaration.Dispose();
            vertexBuffer = new VertexBuffer(ElementalGame.graphics.GraphicsDevice, typeof(VertexFogBinormalTangent), instanceData.Length, ResourceUsage.None, ResourceManagementMode.Automatic);
            vertexBuffer.SetData(instanceData);

            vertexDeclaration = new VertexDeclaration(ElementalGame.graphics.GraphicsDevice, Elements);

            ElementalGame.graphics.GraphicsDevice.VertexDeclaration = vertexDeclaration;
            // Stream 0 repeats the mesh once per instance. Stream 1 advances one record per
            // instance. For example, 40 masses draw the mesh 40 times, each copy with its own
            // scale and rotation.
            ElementalGame.graphics.GraphicsDevice.Vertices[0].SetFrequencyOfIndexData(instanceData.Length);
            ElementalGame.graphics.GraphicsDevice.Vertices[1].SetSource(vertexBuffer, 0, vertexDeclaration.GetVertexStrideSize(1));
            ElementalGame.graphics.GraphicsDevice.Vertices[1].SetFrequencyOfInstanceData(1);

            foreach (ModelMesh mesh in modelInfo.model.Meshes)
            {
                ElementalGame.graphics.GraphicsDevice.Indices = mesh.IndexBuffer;

                int maxIndex;

                if (mesh.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
                {
                    maxIndex = mesh.IndexBuffer.SizeInBytes / 2;
                }
                else
                {
                    maxIndex = mesh.IndexBuffer.SizeInBytes / 4;
                }

                maxIndex = maxIndex - 2;

                ElementalGame.graphics.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, vertexDeclaration.GetVertexStrideSize(0));

                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {

                    // An empty gameObjectList selects the GPU physics technique. Otherwise the
                    // instanced particle technique is used.
                    if (gameObjectList.Count == 0)
                    {
                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["GPUPhysixInstancedShaderMain"];
                    }
                    else
                    {
                        meshPart.Effect.CurrentTechnique = meshPart.Effect.Techniques["InstancedParticleShaderMain"];
                    }

                    meshPart.Effect.Begin();

                    for (int passLoop = 0; passLoop < meshPart.Effect.CurrentTechnique.Passes.Count; passLoop++)
                    {
                        EffectPass pass = meshPart.Effect.CurrentTechnique.Passes[passLoop];
                        pass.Begin();
                        // Each pass issues one indexed draw. The instance count comes from the
                        // stream-0 frequency set above.
                        ElementalGame.graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.BaseVertex, 0, meshPart.NumVertices,
                            meshPart.StartIndex, meshPart.PrimitiveCount);
                        pass.End();
                    }

                    meshPart.Effect.End();
                }

            }

        }

        /// <summary>
        /// Removes dead masses first and then advances the GPU simulation by dt. The GPU step is
        /// skipped when no masses remain.
        /// </summary>
        public void Update(ObjectLibrary objectLibrary, float dt)
        {
            for (int masses = 0; masses < gpuObject.masses.Count; masses++)
            {
                if (gpuObject.masses[masses].deadObject)
                {
                    // The flag is cleared before removal, so a pooled Mass does not come back
                    // already marked dead.
                    gpuObject.masses[masses].deadObject = false;
                    gpuObject.RemoveMass(gpuObject.masses[masses]);
                    masses--; // hack, otherwise we'd skip over an object
                }
            }

            if (gpuObject.masses.Count > 0)
            {
                gpu_Processor.ExecuteRTT(dt, gpuObject, objectLibrary);
            }
        }
    }
}
