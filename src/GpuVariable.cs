/*
 * Holds one quantity per object as a pair of 128-by-128 float textures on the GPU. Values are
 * collected on the CPU with AddProperty, then normalized and uploaded by SetTexData. SwapBuffers
 * then alternates the pair: a pass renders into write, and the swap makes that result read and
 * rebinds it to the effect parameter. UnScale copies write back to the CPU and undoes the
 * normalization into properties.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class GpuVariable : GpuVariableInterface
    {
        public Texture2D read;
        public Texture2D write;

        public Texture2D _read
        {
            get { return this.read; }
            set { this.read = value; }
        }

        public Texture2D _write
        {
            get { return this.write; }
            set { this.write = value; }
        }

        public EffectParameter gpuPointer;
        public Effect thisEffect;

        public EffectParameter _gpuPointer
        {
            get { return this.gpuPointer; }
            set { this.gpuPointer = value; }
        }

        public Effect _thisEffect
        {
            get { return this.thisEffect; }
            set { this.thisEffect = value; }
        }

        public RenderTarget2D writeRenderTarget;
        public RenderTarget2D readRenderTarget;

        public RenderTarget2D _writeRenderTarget
        {
            get { return this.writeRenderTarget; }
            set { this.writeRenderTarget = value; }
        }

        public RenderTarget2D _readRenderTarget
        {
            get { return this.readRenderTarget; }
            set { this.readRenderTarget = value; }
        }

        public string outTexName;
        public int count;

        public float minimumValue;
        public float scaleRange;

        /// <summary>
        /// CPU copy with one Vector4 per object, where the property at index i goes to texel i.
        /// </summary>
        public System.Collections.Generic.List<Vector4> properties = new System.Collections.Generic.List<Vector4>();
        
        public GpuVariable(Effect effect, string gpuParameterName, string debugTextureName)
        {
            this.outTexName = debugTextureName;
            this.thisEffect = effect;

            // Initialize all VARIABLES
            GraphicsDevice device = ElementalGame.graphics.GraphicsDevice;

            // Initialize RenderTargets
            writeRenderTarget = new RenderTarget2D(
                device,
                GpuProcessor.INDEXED_TARGET_SIZE,
                GpuProcessor.INDEXED_TARGET_SIZE,
                1,
                SurfaceFormat.Vector4);

            readRenderTarget = new RenderTarget2D(
                device,
                GpuProcessor.INDEXED_TARGET_SIZE,
                GpuProcessor.INDEXED_TARGET_SIZE,
                1,
                SurfaceFormat.Vector4);

            // Initalize Textures
            device.SetRenderTarget(0, readRenderTarget);
            // Resolving each target once before any draw provides texture objects for read and
            // write that SetTexData can upload into.
            device.ResolveRenderTarget(0);
            read = readRenderTarget.GetTexture();

            device.SetRenderTarget(0, writeRenderTarget);
            device.ResolveRenderTarget(0);
            write = writeRenderTarget.GetTexture();

            // Unset RenderTarget to be cautious. 
            device.SetRenderTarget(0, null);

            // SET HARDWARE PARAMETERS
            try
            {
                // Any exception raised by the lookup is rethrown as InvalidOperationException.
                gpuPointer = thisEffect.Parameters[gpuParameterName];
            }
            catch
            {
                throw new InvalidOperationException("Parameter not found.");
            }
            
        }

        public virtual void AddProperty(float value)
        {
            // Unused components are padded with 1.0, and SetTexData normalizes them like the
            // others.
            properties.Add(new Vector4(value, 1.0f, 1.0f, 1.0f));
        }

        public virtual void AddProperty(Vector2 value)
        {
            properties.Add(new Vector4(value.X, value.Y, 1.0f, 1.0f));
        }

        public virtual void AddProperty(Vector3 value)
        {
            properties.Add(new Vector4(value.X, value.Y, value.Z, 1.0f));
        }

        public virtual void AddProperty(Vector4 value)
        {
            properties.Add(new Vector4(value.X, value.Y, value.Z, value.W));
        }

        public virtual void AddProperty(Quaternion value)
        {
            properties.Add(new Vector4(value.X, value.Y, value.Z, value.W));
        }

        public virtual void SetTexData(float minValue, float maxValue)
        {
            this.minimumValue = minValue;
            // scaleRange is max minus min; equal bounds make it zero, and the float divisions
            // below then give infinity or NaN.
            this.scaleRange = maxValue - minValue;

            // A full 16384-texel array: texels past properties.Count stay zero, and more than
            // 16384 properties overrun it.
            Vector4[] data = new Vector4[GpuProcessor.INDEXED_TARGET_SIZE * GpuProcessor.INDEXED_TARGET_SIZE];
            for (int i = 0; i < properties.Count; i++)
            {
                // Example: with min -10 and max 10, a value of 5 gives (5 + 10) / 20 = 0.75.
                data[i].X = (properties[i].X - minValue) / scaleRange;
                data[i].Y = (properties[i].Y - minValue) / scaleRange;
                data[i].Z = (properties[i].Z - minValue) / scaleRange;
                data[i].W = (properties[i].W - minValue) / scaleRange;
            }

            read.SetData<Vector4>(data);
            // Both textures get the same data, so the first pass reads the initial values
            // whichever buffer it uses.
            write.SetData<Vector4>(data);
            gpuPointer.SetValue(read);
        }

        public virtual void UnScale()
        {
            Vector4[] data = new Vector4[GpuProcessor.INDEXED_TARGET_SIZE * GpuProcessor.INDEXED_TARGET_SIZE];
            write.GetData<Vector4>(data);

            for (int i = 0; i < properties.Count; i++)
            {                
                // Reverses SetTexData using write, not read: 0.75 * 20 + (-10) = 5 for the example
                // above.
                properties[i] = (data[i] * scaleRange) + new Vector4(minimumValue);
            }
        }


        public void SwapBuffers()
        {

            Texture2D temp1 = read;
            read = write;
            write = temp1;

            RenderTarget2D temp2 = readRenderTarget;
            readRenderTarget = writeRenderTarget;
            writeRenderTarget = temp2;

            // Rebinds the parameter, because the texture object behind read has just changed.
            gpuPointer.SetValue(read);
        }

        public void WriteToFile()
        {
            // Saves both buffers as PNG files named from outTexName with _Write and _Read
            // suffixes.
            write.Save(outTexName + "_Write.png", ImageFileFormat.Png);
            read.Save(outTexName + "_Read.png", ImageFileFormat.Png);
        }
    }


    public class Quat : GpuVariable
    {
        public Quat(Effect effect, string gpuParameterName, string textureName) :
            base(effect, gpuParameterName, textureName)
        {
        }
    }

    public class Vec4 : GpuVariable
    {
        public Vec4(Effect effect, string gpuParameterName, string textureName) :
            base(effect, gpuParameterName, textureName)
        {
        }
    }
}
