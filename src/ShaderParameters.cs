/*
 * Loads the shared GPU effect from the content pipeline and copies handles to its named parameters
 * into public static fields, so drawing code anywhere can set shader inputs without looking them
 * up by string each time. The constructor loads the effect, and LoadParameters must then be called
 * before any static field holds a handle; until then they are all null. The fields are static, so
 * each LoadParameters call replaces the handles for every user with ones tied to that instance's
 * effect.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    /// <summary>
    /// A class for loading shader parameters from file from the content pipeline.
    /// Mainly so I don't have to make a long section of function calls. (It looks neater.)
    /// </summary>
    public class ShaderParameters
    {
        /// <summary>
        /// Every handle stored below belongs to this effect object, so values set through the
        /// handles only affect draws made with this same effect instance.
        /// </summary>
        Effect effect;

        /// <summary>
        /// Camera and object transforms shared by most draws; World and WorldInverseTranspose are
        /// normally set per object, while ViewProj changes per camera.
        /// </summary>
        public static EffectParameter ViewProj;
        public static EffectParameter World;
        public static EffectParameter WorldInverseTranspose;
        public static EffectParameter LightViewProj1;
        public static EffectParameter LightViewProj2;
        /// <summary>
        /// Four eye-position slots sit beside the base one; the field names only need to be valid
        /// C#, since the string given at lookup is what has to match the shader.
        /// </summary>
        public static EffectParameter EyePostion;
        public static EffectParameter EyePostion1;
        public static EffectParameter EyePostion2;
        public static EffectParameter EyePostion3;

        /// <summary>
        /// Screen size and the dead flag are per-frame or per-viewport values rather than
        /// per-object ones.
        /// </summary>
        public static EffectParameter ScreenWidth;
        public static EffectParameter ScreenHeight;
        public static EffectParameter playerIsDead;

        /// <summary>
        /// Colour, fog and two-light inputs, each bound to the shader variable of the same name.
        /// </summary>
        public static EffectParameter pixelColor1;
        public static EffectParameter pixelColor2;
        public static EffectParameter fogColor;
        public static EffectParameter fogDensity;
        public static EffectParameter zMaxDepth;
        public static EffectParameter light0;
        public static EffectParameter light1;
        public static EffectParameter coreShininess;
        public static EffectParameter WaveRadius;
        public static EffectParameter SphereRadius;
        public static EffectParameter particleType;
        public static EffectParameter particleLookVector;
        public static EffectParameter particleEnergyValue;

        /// <summary>
        /// Material and lighting terms for a two-light model, with a halfway vector, diffuse and
        /// specular handle for each light.
        /// </summary>
        public static EffectParameter coreMaterialDiffuse;
        public static EffectParameter coreMaterialSpecular;
        public static EffectParameter halfwayVector1;
        public static EffectParameter halfwayVector2;
        public static EffectParameter diffuse0;
        public static EffectParameter diffuse1;
        public static EffectParameter specular0;
        public static EffectParameter specular1;
        public static EffectParameter ambientColor;
        public static EffectParameter diffuseColor;
        public static EffectParameter specularColor;

        /// <summary>
        /// Sampling and world-range inputs; worldMinY and worldMaxY bound the height range the
        /// shader works in.
        /// </summary>
        public static EffectParameter textureValue;
        /// <summary>
        /// The minimum absolute height value in the world.
        /// </summary>
        public static EffectParameter worldMinY;
        /// <summary>
        /// The maximum absolute height value in the world.
        /// </summary>
        public static EffectParameter worldMaxY;
        /// <summary>
        /// Looked up by the same name in LoadParameters; a name the effect does not declare leaves
        /// this field null, so setting a value through it would throw.
        /// </summary>
        public static EffectParameter targetFeedbackArray;
        /// <summary>
        /// The current time, in seconds.
        /// </summary>
        public static EffectParameter btime;
        /// <summary>
        /// A texture holding a snapshot of the screen.
        /// </summary>
        public static EffectParameter ScreenTexture;

        //Advanced
        public static EffectParameter boulderRichtor;
        /// <summary>
        /// These three handles are read from shader variables named with a particle prefix, not the
        /// boulder prefix used by the field names.
        /// </summary>
        public static EffectParameter boulderAmplitude;
        public static EffectParameter boudlerRedShift;
        public static EffectParameter waveFormScaler;

        /// <summary>
        /// Terrain-editing inputs: the range and intersection point of the edit, a surface normal
        /// and the player position, plus the map size and scale used to place it.
        /// </summary>
        public static EffectParameter LightUpTerrainMod;
        public static EffectParameter PlaneRayIntersectionPoint;
        public static EffectParameter TerrainModRange;
        public static EffectParameter normal;
        public static EffectParameter playerPosition;
        public static EffectParameter terrainMapSize;
        public static EffectParameter terrainScaleFactor;
        /// <summary>
        /// For animated models: world matrix for each bone.
        /// </summary>
        public static EffectParameter matrixPalette;
        /// <summary>
        /// Six model and six bump texture slots, numbered to match the shader variables of the same
        /// names.
        /// </summary>
        public static EffectParameter modelTexture1;
        public static EffectParameter modelTexture2;
        public static EffectParameter modelTexture3;
        public static EffectParameter modelTexture4;
        public static EffectParameter modelTexture5;
        public static EffectParameter modelTexture6;
        public static EffectParameter bumpTexture1;
        public static EffectParameter bumpTexture2;
        public static EffectParameter bumpTexture3;
        public static EffectParameter bumpTexture4;
        public static EffectParameter bumpTexture5;
        public static EffectParameter bumpTexture6;
        /// <summary>
        /// Two shadow texture slots, matching the two light view-projection matrices.
        /// </summary>
        public static EffectParameter shadowTexture1;
        public static EffectParameter shadowTexture2;
        /// <summary>
        /// A texture that is used to keep track of the terrain modification.
        /// </summary>
        public static EffectParameter terrainModTexture;
        /// <summary>
        /// The texture used for the terrain height map.
        /// </summary>
        public static EffectParameter heightMapTexture;
        /// <summary>
        /// The texture used for the terrain normal map.
        /// </summary>
        public static EffectParameter terrainNormalMapTexture;
        /// <summary>
        /// The time a player was hit by either the AI or other players.
        /// Used to generate screen-space effects accordingly.
        /// </summary>
        public static EffectParameter hitTime;
        /// <summary>
        /// An array of hits.
        /// </summary>
        public static EffectParameter hits;
        /// <summary>
        /// A parameter that specifies the index of the player that is using the shader.
        /// </summary>
        public static EffectParameter playerIndex;
        /// <summary>
        /// Inputs for full-screen passes that rebuild world positions and for drawing per player.
        /// </summary>
        public static EffectParameter inverseViewProj;
        public static EffectParameter aiVisionTexture;
        public static EffectParameter numberOfPlayers;

        //===================================================================

        /// <summary>
        /// Constructor.
        /// </summary>
        public ShaderParameters()
        {
            // Loads through the game's static content manager; because a ContentManager caches
            // assets by name, a second instance may receive the same Effect object rather than a
            // new one.
            effect = ElementalGame.content.Load<Effect>("Shaders/ElementalGPU");
        }

        //===================================================================

        /// <summary>
        /// Loads all the shader parameters from file.
        /// </summary>
        public void LoadParameters()
        {
            // Each line is an independent name lookup, so their order has no effect; a field is
            // only usable after its line runs.
            ViewProj = effect.Parameters["ViewProj"];
            World = effect.Parameters["World"];
            WorldInverseTranspose = effect.Parameters["WorldInverseTranspose"];
            ScreenWidth = effect.Parameters["ScreenWidth"];
            ScreenHeight = effect.Parameters["ScreenHeight"];

            pixelColor1 = effect.Parameters["pixelColor1"];
            pixelColor2 = effect.Parameters["pixelColor2"];
            fogColor = effect.Parameters["fogColor"];
            fogDensity = effect.Parameters["fogDensity"];
            zMaxDepth = effect.Parameters["zMaxDepth"];
            light0 = effect.Parameters["light0"];
            light1 = effect.Parameters["light1"];
            coreShininess = effect.Parameters["coreShininess"];

            coreMaterialDiffuse = effect.Parameters["coreMaterialDiffuse"];
            coreMaterialSpecular = effect.Parameters["coreMaterialSpecular"];
            halfwayVector1 = effect.Parameters["halfwayVector1"];
            halfwayVector2 = effect.Parameters["halfwayVector2"];
            diffuse0 = effect.Parameters["diffuse0"];
            diffuse1 = effect.Parameters["diffuse1"];
            specular0 = effect.Parameters["specular0"];
            specular1 = effect.Parameters["specular1"];
            ambientColor = effect.Parameters["ambientColor"];
            diffuseColor = effect.Parameters["diffuseColor"];
            specularColor = effect.Parameters["specularColor"];

            // Light matrices and eye positions are grouped together here, apart from their
            // declarations.
            LightViewProj1 = effect.Parameters["LightViewProj1"];
            LightViewProj2 = effect.Parameters["LightViewProj2"];
            EyePostion = effect.Parameters["EyePostion"];
            EyePostion1 = effect.Parameters["EyePostion1"];
            EyePostion2 = effect.Parameters["EyePostion2"];
            EyePostion3 = effect.Parameters["EyePostion3"];

            //This stuff is advanced
            boulderRichtor = effect.Parameters["particleRichtor"];
            boulderAmplitude = effect.Parameters["particleAmplitude"];
            boudlerRedShift = effect.Parameters["particleRedShift"];
            waveFormScaler = effect.Parameters["waveFormScaler"];

            WaveRadius = effect.Parameters["WaveRadius"];
            SphereRadius = effect.Parameters["SphereRadius"];
            particleType = effect.Parameters["particleType"];
            particleLookVector = effect.Parameters["particleLookVector"];
            particleEnergyValue = effect.Parameters["particleEnergyValue"];
            // Texture handles only point at sampler variables; the textures themselves still have
            // to be assigned through these handles before drawing.
            modelTexture1 = effect.Parameters["modelTexture1"];
            modelTexture2 = effect.Parameters["modelTexture2"];
            modelTexture3 = effect.Parameters["modelTexture3"];
            modelTexture4 = effect.Parameters["modelTexture4"];
            modelTexture5 = effect.Parameters["modelTexture5"];
            modelTexture6 = effect.Parameters["modelTexture6"];
            bumpTexture1 = effect.Parameters["bumpTexture1"];
            bumpTexture2 = effect.Parameters["bumpTexture2"];
            bumpTexture3 = effect.Parameters["bumpTexture3"];
            bumpTexture4 = effect.Parameters["bumpTexture4"];
            bumpTexture5 = effect.Parameters["bumpTexture5"];
            bumpTexture6 = effect.Parameters["bumpTexture6"];
            shadowTexture1 = effect.Parameters["shadowTexture1"];
            shadowTexture2 = effect.Parameters["shadowTexture2"];

            // Height and normal maps come together with the map size and scale factor the shader
            // uses to sample them.
            heightMapTexture = effect.Parameters["heightMapTexture"];
            terrainMapSize = effect.Parameters["terrainMapSize"];
            terrainScaleFactor = effect.Parameters["terrainScaleFactor"];
            terrainNormalMapTexture = effect.Parameters["terrainNormalMapTexture"];

            TerrainModRange = effect.Parameters["TerrainModRange"];
            terrainModTexture = effect.Parameters["terrainModTexture"];
            LightUpTerrainMod = effect.Parameters["LightUpTerrainMod"];

            // From here on the lookups mix unrelated groups, so when adding a parameter, the
            // declaration and the lookup need to be added separately.
            playerIsDead = effect.Parameters["playerIsDead"];

            hitTime = effect.Parameters["hitTime"];
            hits = effect.Parameters["hits"];
            targetFeedbackArray = effect.Parameters["targetFeedbackArray"];
            btime = effect.Parameters["btime"];
            textureValue = effect.Parameters["textureValue"];
            worldMinY = effect.Parameters["worldMinY"];
            worldMaxY = effect.Parameters["worldMaxY"];
            ScreenTexture = effect.Parameters["ScreenTexture"];
            PlaneRayIntersectionPoint = effect.Parameters["PlaneRayIntersectionPoint"];
            normal = effect.Parameters["normal"];
            playerPosition = effect.Parameters["playerPosition"];
            // The string is capitalised differently from the field, and only the string must match
            // the effect's parameter name.
            matrixPalette = effect.Parameters["MatrixPalette"];
            aiVisionTexture = effect.Parameters["aiVisionTexture"];
            playerIndex = effect.Parameters["playerIndex"];
            inverseViewProj = effect.Parameters["inverseViewProj"];
            // After this line every static handle declared above has been assigned, null for any
            // name the effect lacks.
            numberOfPlayers = effect.Parameters["numberOfPlayers"];
        }
    }
}
