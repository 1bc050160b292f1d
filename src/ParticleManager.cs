/*
 * Loads, once per construction, the shader, the hot and cold texture pairs for earth, water and
 * air particles, and the particle model. It stores them in static fields so any code can read them
 * without an instance. Every mesh part of the particle model is switched to the shared effect.
 * Parameters set on ParticleManager.effect therefore reach every part when the model is drawn. The
 * fields are only set after the constructor has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ElementalGame
{
    /// <summary>
    /// Static holder for particle assets.
    /// </summary>
    public class ParticleManager
    {
        /// <summary>
        /// Every part of this model draws with the shared effect.
        /// </summary>
        public static Model particleModel;

        /// <summary>
        /// Each element has a hot and a cold colour texture, each with a bump map.
        /// </summary>
        public static Texture2D hotEarthTex;
        public static Texture2D hotEarthTexBump;
        public static Texture2D coldEarthTex;
        public static Texture2D coldEarthTexBump;

        public static Texture2D hotWaterTex;
        public static Texture2D hotWaterTexBump;
        public static Texture2D coldWaterTex;
        public static Texture2D coldWaterTexBump;

        public static Texture2D hotAirTex;
        public static Texture2D hotAirTexBump;
        public static Texture2D coldAirTex;
        public static Texture2D coldAirTexBump;

        /// <summary>
        /// The shader shared by the particle model's mesh parts.
        /// </summary>
        public static Effect effect;

        /// <summary>
        /// Building a second instance loads everything again and overwrites the static fields.
        /// </summary>
        public ParticleManager(ContentManager content)
        {
            effect = content.Load<Effect>(@"Shaders/ElementalGPU");

            hotAirTex = content.Load<Texture2D>(@"_textures/AirParticleFire");
            hotAirTexBump = content.Load<Texture2D>(@"_textures/AirParticleFire_bump");
            coldAirTex = content.Load<Texture2D>(@"_textures/AirParticleCold");
            coldAirTexBump = content.Load<Texture2D>(@"_textures/AirParticleCold_bump");

            hotEarthTex = content.Load<Texture2D>(@"_textures/EarthParticleLava");
            hotEarthTexBump = content.Load<Texture2D>(@"_textures/EarthParticleLava_bump");
            coldEarthTex = content.Load<Texture2D>(@"_textures/EarthParticleFrozen");
            coldEarthTexBump = content.Load<Texture2D>(@"_textures/EarthParticleFrozen_bump");

            hotWaterTex = content.Load<Texture2D>(@"_textures/WaterParticleBoiling");
            hotWaterTexBump = content.Load<Texture2D>(@"_textures/WaterParticleBoiling_bump");
            coldWaterTex = content.Load<Texture2D>(@"_textures/WaterParticleIce");
            coldWaterTexBump = content.Load<Texture2D>(@"_textures/WaterParticleIce_bump");

            particleModel = content.Load<Model>(@"_models/boulderHighPoly");

            // The loop replaces each part's built-in effect, so the shared effect's parameters and
            // technique control how particles draw.
            foreach (ModelMesh mesh in particleModel.Meshes)
            {
                for (int i = 0; i < mesh.MeshParts.Count; ++i)
                {
                    mesh.MeshParts[i].Effect = effect;
                }
            }
        }
        
        
    }
}
