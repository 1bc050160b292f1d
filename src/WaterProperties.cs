/*
 * Fixed mass and COR values that Particle.LoadGame gives water particles.
 */
namespace ElementalGame
{
    public struct WaterProperties
    {
        public static float WATER_MASS = 2f;
        public static float WATER_COR = 0.1f;
    }
}
