/*
 * Declares Vec2 and Vec1, which pass the effect, parameter name and texture name straight to
 * GpuVariable and add no behavior of their own.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class Vec2 : GpuVariable
    {
        public Vec2(Effect effect, string gpuParameterName, string textureName)
            : base(effect, gpuParameterName, textureName)
        {

        }
    }
    public class Vec1 : GpuVariable
    {
        public Vec1(Effect effect, string gpuParameterName, string textureName)
            : base(effect, gpuParameterName, textureName)
        {

        }

    }
}
