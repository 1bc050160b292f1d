/*
 * Holds a dialog background's image texture and audio string, all private.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalGame
{
    public class Background
    {
        private Texture2D image;
        private String audio;


        public Background()
        {

        }
    }
}
