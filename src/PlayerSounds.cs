/*
 * Builds the player's sound set by fetching named cues from the shared sound bank into Cue3D
 * holders, and starts two stopwatches at construction. Audio.soundBank must be loaded before an
 * instance is created.
 */
namespace ElementalGame {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;

    using System.Diagnostics;

    public class PlayerSounds {

        public Cue3D jump = new Cue3D();
        public Cue3D smackDownHit = new Cue3D();
        public Cue3D walking = new Cue3D();
        public Cue3D terrainMod = new Cue3D();


        public Cue3D fireAttack = new Cue3D();

        public Stopwatch walkingSoundTimer = new Stopwatch();
        public Stopwatch terrainModSoundTimer = new Stopwatch();


        public PlayerSounds() {

            // Each cue is fetched once, here, so every Cue3D keeps the single instance it gets at
            // construction.
            jump.cue = Audio.soundBank.GetCue("Jump");
            smackDownHit.cue = Audio.soundBank.GetCue("Hit");
            walking.cue = Audio.soundBank.GetCue("Walking");
            terrainMod.cue = Audio.soundBank.GetCue("TerrainMod");

            fireAttack.cue = Audio.soundBank.GetCue("FireBurst");
            // Starting the timers here makes elapsed time count from construction, not from first
            // use.
            walkingSoundTimer.Start();
            terrainModSoundTimer.Start();


        }

    }

}
