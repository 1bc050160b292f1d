/*
 * Keeps a per-player list of on-screen text labels, label-plus-number readouts and images, and
 * draws them with a SpriteBatch at an optional offset. Callers add each element once, keep the
 * returned index, and later change its text, value, colour, image scale, height, position or
 * visibility through that index. Draw renders all text, then all values, then the visible images,
 * and ends by ending and restarting the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ElementalGame;

namespace ElementalGame
{
    public class HeadsUpDisplay
    {
        public Viewport parentViewport;
        int playerIndex;
        private enum DisplayType { TEXT, VALUE, IMAGE, BASE }; 
        /// <summary>
        /// Fields shared by every element. type records the subclass, while Draw handles each kind
        /// through its own list.
        /// </summary>
        private class HUDDisplay
        {
            public DisplayType type = DisplayType.BASE;
            public Vector2 position = new Vector2();
            public string text;
            public int width, height;
            public Color color;
        }
        private class TextDisplay : HUDDisplay
        {
            public TextDisplay()
            {
                this.type = DisplayType.TEXT;
            }
        }
        private class ValueDisplay : HUDDisplay
        {
            public float value;
            public ValueDisplay()
            {
                this.type = DisplayType.VALUE;
            }
        }
        private class ImageDisplay : HUDDisplay
        {
            public Texture2D image;
            /// <summary>
            /// When false, the image is kept but skipped by Draw, so it can be hidden and shown
            /// again without adding it again.
            /// </summary>
            public bool draw;

            /// <summary>
            /// Fraction of the source texture to sample from its top-left corner, not a size on
            /// screen; 1.0 uses the whole texture.
            /// </summary>
            public float xScale;
            public float yScale;

            public ImageDisplay()
            {
                this.type = DisplayType.IMAGE;
                xScale = 1.0f;
                yScale = 1.0f;
            }
        }
        private const float SIDES_DEAD_ZONE_PERCENT = 0.05f;
        private const float TOP_BOTTOM_DEAD_ZONE_PERCENT = 0.03f;

        private List<TextDisplay> textDisplays = new List<TextDisplay>();
        private List<ValueDisplay> valueDisplays = new List<ValueDisplay>();
        private List<ImageDisplay> imageDisplays = new List<ImageDisplay>();

        public HeadsUpDisplay()
        {
            this.playerIndex = 0;
        }

        public HeadsUpDisplay(int index, Viewport viewport)
        {
            this.playerIndex = index;
            this.parentViewport = viewport;
        }

        private void AdjustForDeadZone(HUDDisplay element)
        {
        }

        //ADD methods return a handle to be used in update
        public int AddTextDisplay(string text, Vector2 position, Color color)
        {
            // Handles are indexes into a separate list for each element type, so a text handle and
            // an image handle can both be 0 and must be passed to the matching Update method.
            // Elements are never removed, so handles stay valid.
            TextDisplay textDisplay = new TextDisplay();
            textDisplay.text = text;
            // Width and height are measured from the first text with the MeadBold16 font;
            // UpdateText does not measure them again.
            textDisplay.width = TextWriter.MeadBold16.TextWidth(text);
            textDisplay.height = TextWriter.MeadBold16.LineHeight;
            textDisplay.position = position;
            AdjustForDeadZone(textDisplay);
            textDisplay.color = color;
            this.textDisplays.Add(textDisplay);
            return (this.textDisplays.Count - 1);
        }

        public int AddValueDisplay(string text, float value, Vector2 position, int width, int height, Color color)
        {
            ValueDisplay valueDisplay = new ValueDisplay();
            valueDisplay.text = text;
            valueDisplay.value = value;
            valueDisplay.width = width;
            valueDisplay.height = height;
            valueDisplay.position = position;
            AdjustForDeadZone(valueDisplay);
            valueDisplay.color = color;
            this.valueDisplays.Add(valueDisplay);
            return (this.valueDisplays.Count - 1);
        }

        public int AddImageDisplay(Texture2D image, Vector2 position, int width, int height, Color color, bool draw)
        {
            ImageDisplay imageDisplay = new ImageDisplay();
            imageDisplay.image = image;
            imageDisplay.width = width;
            imageDisplay.height = height;
            imageDisplay.position = position;
            AdjustForDeadZone(imageDisplay);
            imageDisplay.color = color;
            imageDisplay.draw = draw;
            this.imageDisplays.Add(imageDisplay);
            return (this.imageDisplays.Count - 1);
        }

        //UPDATE methods take in handle from AddDisplay and data to update
        public void UpdateText(int index, string newText)
        {
            // Out-of-range handles, including negative ones, are ignored rather than throwing.
            if (index < 0 || index >= this.textDisplays.Count)
                return;
            this.textDisplays[index].text = newText;
        }

        public void UpdateValue(int index, float newValue)
        {
            if (index < 0 || index >= this.valueDisplays.Count)
                return;
            this.valueDisplays[index].value = newValue;
        }

        public void UpdateImageScale(int index, float xScale, float yScale)
        {
            if (index < 0 || index >= this.imageDisplays.Count)
                return;
            this.imageDisplays[index].xScale = xScale;
            this.imageDisplays[index].yScale = yScale;
        }

        public void UpdateImageHeight(int index, int amount)
        {
            if (index < 0 || index >= this.imageDisplays.Count)
                return;
            // Changes only the on-screen height; the part of the texture that is sampled is set by
            // the scale.
            this.imageDisplays[index].height = amount;
        }

        public void UpdateImagePosition(int index, Vector2 newPosition)
        {
            if (index < 0 || index >= this.imageDisplays.Count)
                return;
            this.imageDisplays[index].position = newPosition;
        }

        public void UpdateImageDraw(int index, bool value)
        {
            if (index < 0 || index >= this.imageDisplays.Count)
                return;
            this.imageDisplays[index].draw = value;
        }

        public void UpdateTextColor(int index, Color color)
        {
            if (index < 0 || index >= this.textDisplays.Count)
                return;
            this.textDisplays[index].color = color;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            this.Draw(spriteBatch, 0, 0);
        }

        /// <summary>
        /// The batch must already be begun on entry. Before returning it is ended and begun again
        /// with AlphaBlend, so the caller gets an open batch that it must end, and any settings it
        /// began with are replaced.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int xoffset, int yoffset)
        {
            //TextDisplay draws
            foreach (TextDisplay textDisplay in textDisplays)
            {
                TextWriter.MeadBold16.Draw(textDisplay.position.X + xoffset, textDisplay.position.Y + yoffset,
                    textDisplay.text, ZalleLor.Alignment.Left, textDisplay.color, spriteBatch);
            }

            //ValueDisplay draws
            foreach (ValueDisplay valueDisplay in valueDisplays)
            {
                // The label is drawn in Ogilvie24 and the number in MeadBold16 right after it, at
                // the label's measured width. The float uses default string formatting, so 75.5
                // shows as 75.5.
                TextWriter.Ogilvie24.Draw(valueDisplay.position.X + xoffset, valueDisplay.position.Y + yoffset, valueDisplay.text, ZalleLor.Alignment.Left, valueDisplay.color, spriteBatch);
                int textWidth = TextWriter.Ogilvie24.TextWidth(valueDisplay.text);
                TextWriter.MeadBold16.Draw(valueDisplay.position.X + textWidth + xoffset, valueDisplay.position.Y + yoffset, "" + valueDisplay.value, ZalleLor.Alignment.Left, valueDisplay.color, spriteBatch);
            }

            //ImageDisplay draws
            foreach (ImageDisplay imageDisplay in imageDisplays)
            {
                if (imageDisplay.draw)
                {
                    // The destination is width by height at the position plus offset, and the
                    // source rectangle is the texture scaled from its top-left corner. Example: a
                    // 200 by 20 texture with xScale 0.5 samples the left 100 pixels and stretches
                    // them over the full destination width.
                    spriteBatch.Draw(imageDisplay.image,
                        new Rectangle((int)imageDisplay.position.X + xoffset, (int)imageDisplay.position.Y + yoffset,
                            imageDisplay.width, imageDisplay.height),
                        new Rectangle(0, 0, (int)(imageDisplay.image.Width * imageDisplay.xScale),
                            (int)(imageDisplay.image.Height * imageDisplay.yScale)),
                        imageDisplay.color);
                }
 

            }
            //spritebatch.end and begin so that the textures aren't affected by blendstate
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
        }
    }
}
