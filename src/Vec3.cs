/*
 * Vec3 is a GpuVariable whose UnScale does nothing, so its properties keep their values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class Vec3 : GpuVariable
    {
        public Vec3(Effect effect, string gpuParameterName, string textureName) :
            base(effect, gpuParameterName, textureName)
        {
        }

        public override void UnScale()
        {
            // don't unscale for this type
        }
    }
}
