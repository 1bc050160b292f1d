using Microsoft.Xna.Framework;

namespace ElementalGame
{
    /// <summary>
    /// Custom vertex structure with Fog + Binormal + Tangent.
    /// </summary>
    public struct VertexFogBinormalTangent
    {
        public Vector4 Fog;
        public Vector4 Binormal;
        public Vector4 Tangent;
    }
}
