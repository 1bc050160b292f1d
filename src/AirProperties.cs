/*
 * Fixed mass and COR values that Particle.LoadGame gives air particles.
 */
namespace ElementalGame
{
    public struct AirProperties
    {
        public static float WIND_MASS = 1f;
        public static float WIND_COR = 0.8f;
    }
}
