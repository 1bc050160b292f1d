using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public interface GpuVariableInterface
    {
        /// <summary>
        /// Texture.
        /// </summary>
        Texture2D _read { get; set; }
        Texture2D _write { get; set; }

        /// <summary>
        /// Texture handle for the shader to read.
        /// </summary>
        EffectParameter _gpuPointer { get; set; }
        /// <summary>
        /// Type of shader effect.
        /// </summary>
        Effect _thisEffect { get; set; }

        /// <summary>
        /// Render targets of buffer data.
        /// </summary>
        RenderTarget2D _writeRenderTarget { get; set; }
        RenderTarget2D _readRenderTarget { get; set; }

        /// <summary>
        /// Used to set the new property.
        /// </summary>
        /// <param name="property">The new value to be set.</param>
        /// 
        void AddProperty(float property);

        /// <summary>
        /// Used to set the new data with float values.
        /// </summary>
        void SetTexData(float minValue, float maxValue);

        /// <summary>
        /// Used to swap render target buffers.
        /// </summary>
        void SwapBuffers();

        /// <summary>
        /// Creates an image file of the texture.
        /// </summary>
        void WriteToFile();
    }
}
