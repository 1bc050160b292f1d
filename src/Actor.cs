/*
 * Holds an actor's image texture, line text and audio string, all private.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class Actor
    {
        private Texture2D image;
        private String line;
        private String audio;


        public Actor()
        {

        }
    }
}
