using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ZalleLor
{
    /// <summary>
    /// A font drawn from one image that holds every character, with the position and size of each
    /// character in a plain text data file.
    /// </summary>
    /// <remarks>
    /// The data file is read line by line, empty lines skipped. The first line holds the line
    /// height in pixels. Every line after it describes one
    /// character with five whole numbers separated by spaces:
    /// <code>
    /// code x y width height
    /// </code>
    /// where code is the character's number (65 for 'A') and x, y, width, height is its rectangle
    /// in the image. Drawing a character moves the pen right by its width. A character that is not
    /// in the file draws nothing and moves the pen by the width of the space character (0 when the
    /// file has no space).
    /// </remarks>
    public class BitmapFont
    {
        /// <summary>
        /// Each character's rectangle in the image, by character, read by Start.
        /// </summary>
        private Dictionary<char, Rectangle> glyphs;
        private ContentManager content;
        private Texture2D image;
        private int spaceWidth;

        /// <summary>
        /// The blend mode this font's image is meant to be drawn with. Draw uses the caller's open
        /// SpriteBatch, so the caller's Begin sets the blend mode actually used.
        /// </summary>
        public SpriteBlendMode BlendMode = SpriteBlendMode.AlphaBlend;

        /// <summary>
        /// Path of the data file, relative to the working directory (e.g. "_fonts/MeadBold16.dat").
        /// </summary>
        public string DataFilename;

        /// <summary>
        /// Asset name of the image, loaded through the ContentManager (e.g. "_fonts/MeadBold16").
        /// </summary>
        public string ImageFilename;

        /// <summary>
        /// Height of one line of text in pixels, read from the data file by Start.
        /// </summary>
        public int LineHeight
        {
            get { return lineHeight; }
        }
        private int lineHeight;

        /// <summary>
        /// Set DataFilename and ImageFilename, then call Start before drawing or measuring text.
        /// The device is not needed: text is drawn through the caller's SpriteBatch.
        /// </summary>
        public BitmapFont(GraphicsDevice device, ContentManager content)
        {
            this.content = content;
        }

        /// <summary>
        /// Reads the data file and loads the image.
        /// </summary>
        public void Start()
        {
            ReadData(DataFilename);
            image = content.Load<Texture2D>(ImageFilename);
        }

        /// <summary>
        /// Width in pixels of the text drawn in this font.
        /// </summary>
        public int TextWidth(string text)
        {
            int width = 0;
            foreach (char c in text)
            {
                width += Advance(c);
            }
            return width;
        }

        /// <summary>
        /// Draws the text into a SpriteBatch that is already open. y is the top of the line; x is
        /// the left end of the text for Left, its middle for Center and its right end for Right.
        /// </summary>
        public void Draw(float x, float y, string text, Alignment alignment, Color color, SpriteBatch spriteBatch)
        {
            float penX = x;
            if (alignment == Alignment.Center)
                penX = x - TextWidth(text) / 2;
            else if (alignment == Alignment.Right)
                penX = x - TextWidth(text);

            foreach (char c in text)
            {
                Rectangle source;
                if (glyphs.TryGetValue(c, out source))
                {
                    spriteBatch.Draw(image, new Vector2(penX, y), source, color);
                    penX += source.Width;
                }
                else
                    penX += spaceWidth;
            }
        }

        /// <summary>
        /// How far the pen moves for one character.
        /// </summary>
        private int Advance(char c)
        {
            Rectangle source;
            if (glyphs.TryGetValue(c, out source))
                return source.Width;
            return spaceWidth;
        }

        /// <summary>
        /// Reads the line height and the character rectangles from the data file.
        /// </summary>
        private void ReadData(string filename)
        {
            glyphs = new Dictionary<char, Rectangle>();
            bool haveLineHeight = false;
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                    continue;
                int[] numbers = Array.ConvertAll(fields, field => int.Parse(field, CultureInfo.InvariantCulture));
                if (!haveLineHeight)
                {
                    lineHeight = numbers[0];
                    haveLineHeight = true;
                }
                else
                    glyphs[(char)numbers[0]] = new Rectangle(numbers[1], numbers[2], numbers[3], numbers[4]);
            }

            Rectangle space;
            spaceWidth = glyphs.TryGetValue(' ', out space) ? space.Width : 0;
        }
    }
}
