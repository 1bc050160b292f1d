/*
 * Bundles a sound cue with its own audio emitter, listener and position vector, so one sound
 * carries its own 3D placement data.
 */
namespace ElementalGame {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;

    public class Cue3D {
        /// <summary>
        /// Left null until an owner assigns a cue from the sound bank.
        /// </summary>
        public Cue cue;
        public AudioEmitter emitter = new AudioEmitter();
        public AudioListener listener = new AudioListener();

        public Vector3 entityPosition;
    }
}
