namespace ElementalGame {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;

    using System.Diagnostics;
    
    public class ParticleSounds {

        public Cue3D earthAttack = new Cue3D();
        public Cue3D waterAttack = new Cue3D();
        public Cue3D airAttack = new Cue3D();

        //used for controlling the intensity of the sounds relative to the number of particles
        //prevents too many sound effects from the particles, which could be thousands, from overlapping.
        public Stopwatch particleSoundTimer = new Stopwatch();

        public ParticleSounds() {

            earthAttack.cue = Audio.soundBank.GetCue("EarthBurst");
            waterAttack.cue = Audio.soundBank.GetCue("WaterBurst");
            airAttack.cue = Audio.soundBank.GetCue("AirBurst");

            particleSoundTimer.Start();
        }

    }
}
