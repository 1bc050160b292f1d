/*
 * Defines the states an AI-driven object can be in: what it is doing overall and, while attacking,
 * how it pursues the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ElementalGame
{
    /// <summary>
    /// Overall behaviour of an AI object.
    /// </summary>
    public enum AIState
    {
        IDLE,           // idle
        GOTO,           // go to secified location
        ATTACK,         // is in attack mode, follow the player until player is reached or is dead
        START_EVADE,    // if player attacked this object, move start the a move away state
        EVADE,          // is currently in a moving away state
        SEARCH_MODE,    // is in a search mode
    };
    /// <summary>
    /// How an attacking object treats the player; NONE when no attack style applies.
    /// </summary>
    public enum AIAttackState
    {
        PURSUE,         // stay a medium distance away, keep attacking until attacked or is dead
        DESTROY,        // chase down player until player is dead
        NONE,
    };
    
}
