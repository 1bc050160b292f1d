/*
 * Fixed mass and COR values that Particle.LoadGame gives earth particles.
 */
namespace ElementalGame
{
    public struct EarthProperties
    {
        public static float EARTH_MASS = 3f;
        public static float EARTH_COR = 0.999f;
    }
}
