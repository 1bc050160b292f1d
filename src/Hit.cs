using System.Linq;
using Microsoft.Xna.Framework;

namespace ElementalGame
{
    /// <summary>
    /// The structure is used to represent a 'hit' somewhere within the game universe.
    /// A hit is either created by the AI or the user weapon (basically anything
    /// that has the ability to alter the power core status).
    /// It is used to create a screen-space shock effect to simulate user immersion
    /// that they have been hit.
    /// </summary>
    public struct Hit
    {
        /// <summary>
        /// The exact point of impact of the object that has hit us.
        /// (e.g. AI animation ball collided with user, user bullet collided with AI, ...)
        /// </summary>
        public Vector3 POI;
        /// <summary>
        /// The type of hit we want to do.
        /// e.g. if the hit is from the AI, this value would be something like 0
        /// if it's from a player, pass in 1.
        /// etc, add an appropriate value for all hits.
        /// </summary>
        public int type;
        /// <summary>
        /// Gives the pitch and yaw of the player that was hit relative to the
        /// enemy that sent the hit.
        /// </summary>
        public Quaternion pitchyaw;
        /// <summary>
        /// Rate to do the reverse translation (points on sphere in opposite direction of hit).
        /// </summary>
        public float step;
    }
}
