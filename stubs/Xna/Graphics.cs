// A stand-in for the XNA Framework's graphics: it draws nothing and keeps what the code reads
// back (viewport, back-buffer size, render states, texture sizes and pixels, render targets).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile { PS_1_1, PS_1_2, PS_1_3, PS_1_4, PS_2_0, PS_2_A, PS_2_B, PS_3_0 }
    public enum DeviceType { Hardware }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }
    public enum SurfaceFormat { Color }
    public enum PrimitiveType { TriangleStrip, TriangleFan }
    public enum ResourceUsage { Dynamic }
    public enum ResourceManagementMode { Automatic, Manual }
    public enum IndexElementSize { ThirtyTwoBits }
    public enum CullMode { None }
    public enum TextureAddressMode { Wrap }
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }

    public struct Color
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }
    }

    public class DisplayMode
    {
        /// <summary>
        /// This stub always reports 1280 by 1024, whatever the screen. XNA reports the adapter's
        /// current display mode.
        /// </summary>
        public int Width { get { return 1280; } }
        public int Height { get { return 1024; } }
    }

    public class GraphicsDeviceCapabilities
    {
        public ShaderProfile MaxPixelShaderProfile { get; internal set; }
    }

    /// <summary>
    /// The one adapter: pixel shader 3.0 unless XNA_PIXEL_SHADER names another profile.
    /// </summary>
    public class GraphicsAdapter
    {
        public static readonly List<GraphicsAdapter> Adapters = new List<GraphicsAdapter> { new GraphicsAdapter() };

        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType)
        {
            GraphicsDeviceCapabilities caps = new GraphicsDeviceCapabilities();
            string profile = Environment.GetEnvironmentVariable("XNA_PIXEL_SHADER");
            // This stub reads the profile from XNA_PIXEL_SHADER rather than from the hardware, and
            // Enum.Parse throws on a name that is not a ShaderProfile member.
            caps.MaxPixelShaderProfile = string.IsNullOrEmpty(profile) ? ShaderProfile.PS_3_0
                : (ShaderProfile)Enum.Parse(typeof(ShaderProfile), profile);
            return caps;
        }
    }

    public class RenderState
    {
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
    }

    public class SamplerState
    {
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureAddressMode AddressW { get; set; }
    }

    public class SamplerStateCollection
    {
        private readonly SamplerState[] states = { new SamplerState(), new SamplerState(), new SamplerState(), new SamplerState() };
        public SamplerState this[int index] { get { return states[index]; } }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream stream = new VertexStream();
        /// <summary>
        /// This stub returns one shared stream for every index. XNA keeps a separate stream per
        /// index.
        /// </summary>
        public VertexStream this[int index] { get { return stream; } }
    }

    public class GraphicsDevice
    {
        public DisplayMode DisplayMode { get; } = new DisplayMode();
        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; } = new RenderState();
        public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }

        internal int backBufferWidth, backBufferHeight;

        internal void ResetBackBuffer(int width, int height)
        {
            backBufferWidth = width;
            backBufferHeight = height;
            Viewport = new Viewport { X = 0, Y = 0, Width = width, Height = height, MinDepth = 0, MaxDepth = 1 };
        }

        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }

        public void ResolveRenderTarget(int renderTargetIndex) { }
    }

    public abstract class Texture { }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Texture2D(int width, int height, Color[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = pixels;
        }

        public void GetData<T>(T[] data) where T : struct
        {
            // This stub gives a render target's texture, made with no pixels, all zero colours.
            // XNA reads back what was drawn into the target.
            if (pixels == null) pixels = new Color[Width * Height];
            Array.Copy(pixels, data, Math.Min(pixels.Length, data.Length));
        }
    }

    public class RenderTarget2D
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(width, height, null);
        }

        public Texture2D GetTexture() { return texture; }
    }

    public struct VertexElement { }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public const int SizeInBytes = 32;
        public static readonly VertexElement[] VertexElements = new VertexElement[3];

        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode mode) { }
        public void SetData<T>(T[] data) where T : struct { }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode mode, IndexElementSize elementSize) { }
        public void SetData<T>(T[] data) where T : struct { }
    }

    /// <summary>
    /// Draws nothing; throws on Begin twice, or Draw or End without Begin, as XNA does.
    /// </summary>
    public class SpriteBatch
    {
        private bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin(SpriteBlendMode blendMode)
        {
            if (begun) throw new InvalidOperationException("Begin cannot be called again until End has been successfully called.");
            begun = true;
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { Begin(blendMode); }

        public void End()
        {
            if (!begun) throw new InvalidOperationException("Begin must be called successfully before End can be called.");
            begun = false;
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { CheckBegun(); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { CheckBegun(); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { CheckBegun(); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) { CheckBegun(); }

        private void CheckBegun()
        {
            if (!begun) throw new InvalidOperationException("Begin must be called successfully before a Draw can be called.");
        }
    }

    public class SpriteFont { }

    /// <summary>
    /// A parameter or technique is made on its first lookup by name and keeps the last value set.
    /// </summary>
    public class Effect
    {
        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; }

        public Effect()
        {
            // This stub makes a technique named "" the current one. XNA starts with the first
            // technique the effect file declares.
            CurrentTechnique = Techniques[""];
        }

        public void Begin() { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool) { }
    }

    public class EffectPool { }

    public class EffectParameter
    {
        public object Value { get; private set; }
        public void SetValue(bool value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(float[] value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // This stub makes a parameter for any name. XNA's collection gives null for a name
                // the effect does not declare, so a misspelt name passes here unnoticed.
                if (!parameters.TryGetValue(name, out parameter)) parameters[name] = parameter = new EffectParameter();
                return parameter;
            }
        }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes { get; } = new List<EffectPass> { new EffectPass() };
    }

    public class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                // As with parameters, this stub makes a technique for any name, where XNA gives
                // null for a technique the effect lacks.
                if (!techniques.TryGetValue(name, out technique)) techniques[name] = technique = new EffectTechnique();
                return technique;
            }
        }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    /// <summary>
    /// A blank model: it has no meshes.
    /// </summary>
    public class Model
    {
        public List<ModelMesh> Meshes { get; } = new List<ModelMesh>();
    }

    public class ModelMesh
    {
        public List<ModelMeshPart> MeshParts { get; } = new List<ModelMeshPart>();
        public List<Effect> Effects { get; } = new List<Effect>();
        /// <summary>
        /// This stub draws nothing and so never reads the effects or techniques set on the mesh.
        /// XNA renders each part with its effect's current technique.
        /// </summary>
        public void Draw() { }
    }

    public class ModelMeshPart
    {
        public Effect Effect { get; set; }
    }
}
